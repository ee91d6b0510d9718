/*
 * Tests of how the music and sound players set a source's volume and pitch, each run against a
 * save file of its own. WithAudio builds an AudioManager with one preloaded clip, steps the loop
 * so it starts, and hands each test the manager and the pooled source Audio_0. The tests then
 * advance time with EngineLoop.Run and read that source back.
 */
using System;
using System.IO;
using PreviewLabs;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class AudioTests
	{
		[Fact]
		public void MusicPlaysAtTheMusicSlidersVolumeNotTheSoundSliders()
		{
			// A new Guid gives each run a save path that no other run uses.
			PlayerPrefs.FilePath = Path.Combine(Path.GetTempPath(), "game-audio-" + Guid.NewGuid().ToString("N") + ".txt");
			// Music 0.3 and sound 0.8 differ, so the volume read back shows which slider was
			// applied.
			GameData.SetMusic(0.3f);
			GameData.SetSound(0.8f);
			MusicManager music = new GameObject("MusicManager").AddComponent<MusicManager>();
			try
			{
				music.Play();
				AudioSource source = GameObject.Find("Audio_m").GetComponent<AudioSource>();
				Assert.Equal(0.3f, source.volume);
			}
			finally
			{
				UnityEngine.Object.DestroyImmediate(GameObject.Find("Audio_m"));
				UnityEngine.Object.DestroyImmediate(music.gameObject);
			}
		}

		// An AudioManager at sound volume 0.5 with one 3 s clip "s_test", started; the pooled
		// source that a play takes first is Audio_0.
		static void WithAudio(Action<AudioManager, AudioSource> test)
		{
			PlayerPrefs.FilePath = Path.Combine(Path.GetTempPath(), "game-audio-" + Guid.NewGuid().ToString("N") + ".txt");
			GameData.SetMusic(1f);
			GameData.SetSound(0.5f);
			GameObject go = new GameObject("AudioManager");
			// The object stays inactive while preLoadClip is set, so the component's Awake, which
			// Unity holds back until activation, already sees the clip.
			go.SetActive(false);
			AudioManager audio = go.AddComponent<AudioManager>();
			audio.preLoadClip = new[] { new AudioClip { name = "s_test", length = 3f } };
			go.SetActive(true);
			EngineLoop.Step(0.1f);
			try
			{
				test(audio, GameObject.Find("Audio_0").GetComponent<AudioSource>());
			}
			finally
			{
				UnityEngine.Object.DestroyImmediate(go);
				for (int i = 0; i < 10; i++)
					UnityEngine.Object.DestroyImmediate(GameObject.Find("Audio_" + i));
			}
		}

		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void AFadeInRaisesTheVolumeFromSilenceToTheSoundVolumeBeforeAFadeOut(bool music)
		{
			WithAudio((audio, source) =>
			{
				if (music)
					audio.PlayMusic("s_test", false, 1f, 1f);
				else
					audio.PlaySound("s_test", 1f, 1f);
				// A 1 s fade-in to sound volume 0.5 is about 0.25 halfway through, hence the 0.2
				// to 0.3 range; after 1.5 s in all it has reached 0.5.
				EngineLoop.Run(0.5f, 0.1f);
				Assert.InRange(source.volume, 0.2f, 0.3f);
				EngineLoop.Run(1f, 0.1f);
				Assert.Equal(0.5f, source.volume);
			});
		}

		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void AFadeOutLowersTheVolumeOverTheClipsLastSecondsAndStopsItAtItsEnd(bool music)
		{
			WithAudio((audio, source) =>
			{
				if (music)
					audio.PlayMusic("s_test", false, 0f, 1f);
				else
					audio.PlaySound("s_test", 0f, 1f);
				// The 3 s clip fades over its last second: at 1.5 s it is still at 0.5, at 2.5 s
				// it is about halfway down near 0.25, and by 3.1 s it has stopped.
				EngineLoop.Run(1.5f, 0.1f);
				Assert.Equal(0.5f, source.volume);
				EngineLoop.Run(1f, 0.1f);
				Assert.True(source.isPlaying);
				Assert.InRange(source.volume, 0.15f, 0.35f);
				EngineLoop.Run(0.6f, 0.1f);
				Assert.False(source.isPlaying);
			});
		}

		[Fact]
		public void AOneShotPlaysAtTheSoundVolume()
		{
			WithAudio((audio, source) =>
			{
				// The 0.8 passed here does not show in the source's volume, which stays at the
				// sound volume.
				audio.PlaySoundOneShot("s_test", 1f, 0.8f);
				Assert.Equal(0.5f, source.volume);
			});
		}

		[Fact]
		public void ASoundAfterAPitchedOneShotOnTheSameSourcePlaysAtNormalPitch()
		{
			WithAudio((audio, source) =>
			{
				audio.PlaySoundOneShot("s_test", 2f, 1f);
				// At pitch 2 the 3 s clip ends after 1.5 s, so by 2 s Audio_0 is free and the next
				// play takes it again.
				EngineLoop.Run(2f, 0.1f);
				audio.PlaySound("s_test");
				Assert.True(source.isPlaying);
				Assert.Equal(1f, source.pitch);
			});
		}
	}
}
