/*
 * Binds the settings panel to GameData. Each enable reloads both sliders and the notification
 * label from stored values. Slider changes are written back and applied to the audio and music
 * managers, and the button toggles notifications.
 */
using UnityEngine;

public class UISetting : MonoBehaviour {

  public UISlider soundSlider;
  public UISlider musicSlider;
  public GameObject notificationButton;
  public UILabel notificationLabel;

  private string ON_STR = "ON";
  private string OFF_STR = "OFF";

  private void Awake() {
    UIEventListener.Get(notificationButton).onClick += OnClickNotificationButton;

    EventDelegate.Add(soundSlider.onChange, OnSoundSliderChange);
    EventDelegate.Add(musicSlider.onChange, OnMusicSliderChange);
  }

  private void OnEnable() {
    RestoreVal();
  }

  private void RestoreVal() {
    soundSlider.value = GameData.GetSoundVolume();
    musicSlider.value = GameData.GetMusicVolume();
    if (GameData.GetNotification()) {
      notificationLabel.text = ON_STR;
    } else {
      notificationLabel.text = OFF_STR;
    }
  }

  private void OnSoundSliderChange() {
    GameData.SetSound(soundSlider.value);
    Singleton<AudioManager>.Instance.SetVolumeScale(GameData.GetSoundVolume());
  }

  private void OnMusicSliderChange() {
    GameData.SetMusic(musicSlider.value);
    // After the new slider value is stored, music is stopped instead of having its volume set when
    // GetMusic reports it off.
    if (GameData.GetMusic()) {
      Singleton<MusicManager>.Instance.SetVolume();
    } else {
      Singleton<MusicManager>.Instance.Stop();
    }
  }
  
  private void OnClickNotificationButton(GameObject button) {
    Singleton<AudioManager>.Instance.PlaySound(AudioManager.BUTTON);

    if (GameData.GetNotification()) {
      GameData.SetNotification(false);
      notificationLabel.text = OFF_STR;
      // Turning notifications off also cancels them through Platform; turning them on only stores
      // the flag and label.
      Platform.CancelNotification();
    } else {
      GameData.SetNotification(true);
      notificationLabel.text = ON_STR;
    }
  }
}
