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
			PlayerPrefs.FilePath = Path.Combine(Path.GetTempPath(), "game-audio-" + Guid.NewGuid().ToString("N") + ".txt");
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
	}
}
