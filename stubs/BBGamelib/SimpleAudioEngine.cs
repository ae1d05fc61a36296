// Stand-in for BBGamelib's SimpleAudioEngine (CocosDenshion): keeps the volumes and the current music; plays no sound.
namespace BBGamelib
{
	public class SimpleAudioEngine
	{
		static SimpleAudioEngine _sharedEngine;
		public static SimpleAudioEngine sharedEngine
		{
			get
			{
				if (_sharedEngine == null)
					_sharedEngine = new SimpleAudioEngine();
				return _sharedEngine;
			}
		}

		float _effectsVolume = 1;
		float _backgroundMusicVolume = 1;
		string _backgroundMusic;

		public float effectsVolume
		{
			get { return _effectsVolume; }
			set { _effectsVolume = value < 0 ? 0 : (value > 1 ? 1 : value); }
		}

		public float backgroundMusicVolume
		{
			get { return _backgroundMusicVolume; }
			set
			{
				float v = value < 0 ? 0 : (value > 1 ? 1 : value);
				if (v != _backgroundMusicVolume)
					System.Console.WriteLine("Audio: music volume " + v.ToString(System.Globalization.CultureInfo.InvariantCulture));
				_backgroundMusicVolume = v;
			}
		}

		// Resource path of the music playing now (stand-in extra, for tests), null when none.
		public string backgroundMusic { get { return _backgroundMusic; } }

		public void playBackgroundMusic(string path, bool loop)
		{
			_backgroundMusic = path;
			System.Console.WriteLine("Audio: play music " + path);
		}

		public void playEffect(string path)
		{
			// no audio device here: an effect has nothing to keep
		}
	}
}
