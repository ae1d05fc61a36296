// Stand-in for BBGamelib's CCSprite, CCSpriteFrame, CCSpriteFrameCache and CCTileSprite: placeholder images of the art's size (100x100 when there is no art).
using System.Collections.Generic;
using UnityEngine;

namespace BBGamelib
{
	public class CCSpriteFrame
	{
		internal const float kPlaceholderSize = 100;

		readonly Texture2D _texture;
		internal readonly string name;
		internal readonly Rect rect;

		internal CCSpriteFrame(string name, Texture2D texture, Rect rect)
		{
			this.name = name;
			_texture = texture;
			this.rect = rect;
		}

		public Texture2D texture { get { return _texture; } }
	}

	public class CCSpriteFrameCache
	{
		static CCSpriteFrameCache _shared;

		public static CCSpriteFrameCache sharedSpriteFrameCache
		{
			get
			{
				if (_shared == null)
					_shared = new CCSpriteFrameCache();
				return _shared;
			}
		}

		readonly Dictionary<string, CCSpriteFrame> _frames = new Dictionary<string, CCSpriteFrame>();
		readonly List<string> _sheetFolders = new List<string>();

		// A sheet ("Textures/game"): its frames are looked up as PNGs in the sheet's folder under Resources
		// (there are no plist atlases here).
		public void addSpriteFramesWithFile(string path)
		{
			if (string.IsNullOrEmpty(path))
				return;
			string p = FileUtils.ResourcePath(path);
			int slash = p.LastIndexOf('/');
			string folder = slash >= 0 ? p.Substring(0, slash) : "";
			if (!_sheetFolders.Contains(folder))
				_sheetFolders.Add(folder);
		}

		// The frame of that name: the size of the PNG in Resources (by the name, or in a sheet's folder),
		// else a 100x100 placeholder. Frames are cached.
		public CCSpriteFrame spriteFrameByName(string name)
		{
			if (name == null)
				return null;
			CCSpriteFrame frame;
			if (_frames.TryGetValue(name, out frame))
				return frame;
			string path = FileUtils.ResourcePath(name);
			Texture2D tex = Resources.Load<Texture2D>(path);
			for (int i = 0; tex == null && i < _sheetFolders.Count; i++)
			{
				if (_sheetFolders[i].Length > 0)
					tex = Resources.Load<Texture2D>(_sheetFolders[i] + "/" + path);
			}
			if (tex == null)
				tex = new Texture2D((int)CCSpriteFrame.kPlaceholderSize, (int)CCSpriteFrame.kPlaceholderSize);
			frame = new CCSpriteFrame(name, tex, new Rect(0, 0, tex.width, tex.height));
			_frames[name] = frame;
			return frame;
		}
	}

	public class CCSprite : CCNodeRGBA
	{
		CCSpriteFrame _displayedFrame;
		bool _flipY;
		bool _opacityModifyRGB = true;

		// The image (frame name or Resources path) shown now (stand-in extra, for the Player's show).
		public string imageName;

		// A frame name ("ice.png") or a Resources path ("ResGUI/Textures/bg-01", "Textures/bg-bottom.png").
		public CCSprite(string imageName)
			: base()
		{
			displayedFrame = CCSpriteFrameCache.sharedSpriteFrameCache.spriteFrameByName(imageName);
		}

		public CCSprite(CCSpriteFrame frame)
			: base()
		{
			displayedFrame = frame;
		}

		internal override string gearCategory { get { return CCFactory.kSpriteCategory; } }

		protected override void init()
		{
			base.init();
			anchorPoint = new Vector2(0.5f, 0.5f);
		}

		// Setting a frame sets the content size to the frame's size.
		public CCSpriteFrame displayedFrame
		{
			get { return _displayedFrame; }
			set
			{
				_displayedFrame = value;
				if (value != null)
				{
					imageName = value.name;
					contentSize = new Vector2(value.rect.width, value.rect.height);
				}
			}
		}

		public bool flipY
		{
			get { return _flipY; }
			set { _flipY = value; }
		}

		public override bool opacityModifyRGB
		{
			get { return _opacityModifyRGB; }
			set { _opacityModifyRGB = value; }
		}
	}

	// Many frames drawn as one node; here it keeps the list of its tiles.
	public class CCTileSprite : CCNode
	{
		struct Tile
		{
			public string frameName;
			public Vector2 position;
			public Vector2 scale;
		}

		readonly Texture2D _texture;
		readonly List<Tile> _tiles = new List<Tile>();

		public CCTileSprite(Texture2D texture)
			: base()
		{
			_texture = texture;
		}

		public void addTile(string frameName, Vector2 position, float scaleX, float scaleY)
		{
			Tile t;
			t.frameName = frameName;
			t.position = position;
			t.scale = new Vector2(scaleX, scaleY);
			_tiles.Add(t);
		}
	}
}
