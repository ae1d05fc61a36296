/*
 * Keeps one shared background music track and sets the effect and music volumes from the sound
 * setting. The last path played is kept in a static field, so asking for the same track again does
 * not restart it. UpdateBgmVolume reads that field to pick a volume, so it has to run after the
 * path is stored.
 */
using UnityEngine;
using System;
using BBGamelib;
using valvidor.piggy.carrot.logic.data;
using valvidor.piggy.carrot.logic.playing;

using Random = UnityEngine.Random;

namespace valvidor.piggy.carrot
{
	public class Sounds
	{
		private const string BgmHome = "Bgm/home";
		private const string BgmLoop = "Bgm/loop";

		/// <summary>
		/// Null until the first PlayBgm call, and UpdateBgmVolume mutes music while it is null.
		/// </summary>
		private static string _CurrentBgm = null;

		public Sounds()
		{
		}

		public static void UpdateSounds()
		{
			if (Setting.IsSoundOn)
			{
				SimpleAudioEngine.sharedEngine.effectsVolume = 1;
			}
			else
			{
				SimpleAudioEngine.sharedEngine.effectsVolume = 0;
			}

			UpdateBgmVolume();
		}

		/// <summary>
		/// Stores the path before updating the volume, so the volume is chosen for the new track.
		/// </summary>
		public static void PlayBgm(string path)
		{
			if (_CurrentBgm != path)
			{
				// 不是同一首背景音乐
				_CurrentBgm = path;
				SimpleAudioEngine.sharedEngine.playBackgroundMusic(path, true);

				UpdateBgmVolume();
			}
		}

		public static void PlayBgmHome()
		{
			PlayBgm(BgmHome);
		}

		/// <summary>
		/// The index is added to the base path, so 2 plays "Bgm/loop2".
		/// </summary>
		public static void PlayBgmLoop(int index)
		{
			PlayBgm(BgmLoop + index);
		}

		/// <summary>
		/// Any path other than home or a loop track keeps whatever volume it already had.
		/// </summary>
		private static void UpdateBgmVolume()
		{
			if (Setting.IsSoundOn && _CurrentBgm != null && GameConst.HasBgm)
			{
				if (_CurrentBgm == BgmHome)
				{
					SimpleAudioEngine.sharedEngine.backgroundMusicVolume = 0.3f;
				}
				else if (_CurrentBgm.StartsWith(BgmLoop))
				{
					SimpleAudioEngine.sharedEngine.backgroundMusicVolume = 1f;
				}
			}
			else
			{
				SimpleAudioEngine.sharedEngine.backgroundMusicVolume = 0f;
			}
		}
	}
}
