/*
 * Plays one looping background track loaded from Resources, following the saved music on/off
 * setting and volume. The audio source and clip are created in Awake when music is on, or later by
 * SetVolume and Play, so the other methods allow for a null source. Play and SetVolume reread the
 * saved volume on each call. UnloadUnusedAssets drops the clip only when music is off, and Play
 * reloads it later.
 */
using UnityEngine;

public class MusicManager : Singleton<MusicManager>
{
    public static readonly string MUSIC = "music";
    private UnityEngine.AudioSource mAudioSource;
    private UnityEngine.AudioClip mAudioClip;
    private bool isPause = false;

    private float volumeScale = 1;

    /// <summary>
    /// Small phones have music switched off in the saved settings before the check, so nothing is
    /// created for them.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        if (Performance.IsSmallPhone) {
            GameData.SetMusic(0);
        }
        if (!GameData.GetMusic()) {
            return;
        }
        InitSource();
        InitClip();
    }

    public void SetVolumeScale(float volumeScale) {
        this.volumeScale = volumeScale;
    }

    private void InitSource()
    {
        // The source sits on a new GameObject of its own, looping and not starting by itself.
        GameObject sourceObj = new GameObject();
        sourceObj.name = "Audio_m";
        mAudioSource = sourceObj.AddComponent<UnityEngine.AudioSource>();
        mAudioSource.playOnAwake = false;
        mAudioSource.volume = 1.0f;
        mAudioSource.loop = true;
    }

    private void InitClip()
    {
        mAudioClip = LoadAsset(MUSIC);
        mAudioSource.clip = mAudioClip;
    }

    private AudioClip LoadAsset(string assetName)
    {
        return Resources.Load("Audio/music/" + assetName) as AudioClip;
    }

    /// <summary>
    /// Unlike Play, this starts playback only when nothing is playing, so it can change the volume
    /// without calling Play on a running track.
    /// </summary>
    public void SetVolume()
    {
        if (!GameData.GetMusic()) {
            return;
        }
        if (mAudioSource == null) {
            InitSource();
        }
        if (mAudioClip == null) {
            InitClip();
        }
        SetVolumeScale(GameData.GetMusicVolume());
        mAudioSource.volume = volumeScale;

        if(!mAudioSource.isPlaying) {
            mAudioSource.Play();
        }
    }

    public void Play()
    {
        if (!GameData.GetMusic()) {
            return;
        }
        SetVolumeScale(GameData.GetMusicVolume());

        if (mAudioSource == null) {
            InitSource();
        }
        if (mAudioClip == null) {
            InitClip();
        }
        mAudioSource.volume = volumeScale;
        mAudioSource.Play();
    }

    public void Pause()
    {
        if(!GameData.GetMusic() || mAudioSource == null) {
            return;
        }
        // isPause is set only when something was actually playing.
        if(mAudioSource.isPlaying) {
            mAudioSource.Pause();
            isPause = true;
        }
    }

    public void Resume()
    {
        if (!GameData.GetMusic() || mAudioSource == null) {
            return;
        }
        // Resume restarts through Play, so the volume is reset from the music volume setting.
        isPause = false;

        this.Play();
    }

    public void Stop()
    {
        if(mAudioSource == null) {
            return;
        }
        if (mAudioSource.isPlaying) {
            mAudioSource.Stop();
        }
    }

    /// <summary>
    /// Nothing is released while music is on. With music off, the clip references are cleared
    /// before Unity is asked to unload unreferenced assets.
    /// </summary>
    public void UnloadUnusedAssets()
    {
        if (mAudioSource == null || mAudioClip == null) {
            return;
        }
        if (GameData.GetMusic() == false) {
            mAudioClip = null;
            mAudioSource.clip = null;
            Resources.UnloadUnusedAssets();
        }
    }
}
