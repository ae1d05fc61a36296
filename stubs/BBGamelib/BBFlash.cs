// Stand-in for BBGamelib's BBFlashFactory, BBFlashMovie and BBFlashGraphic (exported Flash animations): placeholder nodes that keep their frame state.
using System.Collections.Generic;

namespace BBGamelib
{
	// The data of one exported .swf; it makes the movies and graphics of its classes.
	public class BBFlashFile
	{
		readonly string _file;

		internal BBFlashFile(string file)
		{
			_file = file;
		}

		public BBFlashMovie ctMovie(string className)
		{
			return new BBFlashMovie(_file, className);
		}

		public BBFlashGraphic ctGraphic(string className)
		{
			return new BBFlashGraphic(_file, className);
		}
	}

	public static class BBFlashFactory
	{
		static readonly Dictionary<string, BBFlashFile> s_cache = new Dictionary<string, BBFlashFile>();

		public static BBFlashFile LoadFlash(string file, bool cache)
		{
			BBFlashFile data;
			if (file != null && s_cache.TryGetValue(file, out data))
				return data;
			data = new BBFlashFile(file);
			if (cache && file != null)
				s_cache[file] = data;
			return data;
		}

		public static void RemoveCacheData(string file)
		{
			if (file != null)
				s_cache.Remove(file);
		}
	}

	// A still symbol of a flash file.
	public class BBFlashGraphic : CCNode
	{
		// "file/className" (stand-in extra, for the Player's show)
		public string imageName;

		internal BBFlashGraphic(string file, string className)
			: base()
		{
			imageName = file + "/" + className;
			nameInHierarchy = className;
		}
	}

	// A movie clip of a flash file. There is no exported timeline here: each clip is a placeholder of kPlaceholderFrames
	// frames at kPlaceholderFps; the current frame advances by game time while the clip plays and its node runs.
	public class BBFlashMovie : CCNode
	{
		const int kPlaceholderFrames = 24;
		const float kPlaceholderFps = 24;

		// "file/className" (stand-in extra, for the Player's show)
		public string imageName;

		readonly int _totalFrames = kPlaceholderFrames;
		float _fps = kPlaceholderFps;
		bool _loop = true;
		int _currentFrame;
		bool _isPlaying;
		bool _isPaused;
		float _frameTime;

		internal BBFlashMovie(string file, string className)
			: base()
		{
			imageName = file + "/" + className;
			nameInHierarchy = className;
			schedule(tick);
		}

		public int totalFrames { get { return _totalFrames; } }

		public float fps
		{
			get { return _fps; }
			set { _fps = value; }
		}

		public bool loop
		{
			get { return _loop; }
			set { _loop = value; }
		}

		// Plays from the current frame (from the first when a clip without loop stands at its end).
		public void play()
		{
			if (!_loop && _currentFrame >= _totalFrames - 1)
				_currentFrame = 0;
			_isPlaying = true;
			_isPaused = false;
			_frameTime = 0;
		}

		public void stop()
		{
			_isPlaying = false;
			_isPaused = false;
		}

		public void pause()
		{
			_isPaused = true;
		}

		public void resume()
		{
			_isPaused = false;
		}

		public void gotoAndStop(int frame)
		{
			_currentFrame = frame < 0 ? 0 : (frame >= _totalFrames ? _totalFrames - 1 : frame);
			_isPlaying = false;
			_isPaused = false;
			_frameTime = 0;
		}

		void tick(float dt)
		{
			if (!_isPlaying || _isPaused || _fps <= 0)
				return;
			_frameTime += dt;
			float frameDuration = 1 / _fps;
			while (_frameTime >= frameDuration && _isPlaying)
			{
				_frameTime -= frameDuration;
				if (_currentFrame < _totalFrames - 1)
				{
					_currentFrame++;
				}
				else if (_loop)
				{
					_currentFrame = 0;
				}
				else
				{
					_isPlaying = false;
				}
			}
		}
	}
}
