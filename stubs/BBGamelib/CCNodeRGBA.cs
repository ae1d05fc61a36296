// Stand-in for BBGamelib's CCNodeRGBA, ColorTransform and OpacityTransform (cocos2d v2.1 CCNodeRGBA): real and displayed color/opacity.
using UnityEngine;

namespace BBGamelib
{
	public struct ColorTransform
	{
		public Color32 tint;

		public ColorTransform(Color32 tint)
		{
			this.tint = tint;
		}
	}

	public struct OpacityTransform
	{
		public byte tint;

		public OpacityTransform(byte tint)
		{
			this.tint = tint;
		}
	}

	public class CCNodeRGBA : CCNode
	{
		protected Color32 _realColor = new Color32(255, 255, 255, 255);
		protected byte _realOpacity = 255;
		protected ColorTransform _displayedColor = new ColorTransform(new Color32(255, 255, 255, 255));
		protected OpacityTransform _displayedOpacity = new OpacityTransform(255);

		public CCNodeRGBA()
			: base()
		{
		}

		public virtual Color32 color
		{
			get { return _realColor; }
			set
			{
				_realColor = value;
				_displayedColor.tint = value;
			}
		}

		public virtual byte opacity
		{
			get { return _realOpacity; }
			set
			{
				_realOpacity = value;
				_displayedOpacity.tint = value;
			}
		}

		// As cocos2d's CCNodeRGBA: no premultiplied alpha here; CCSprite keeps the flag.
		public virtual bool opacityModifyRGB
		{
			get { return false; }
			set { }
		}

		// displayed = real * parent's displayed
		public virtual void updateDisplayedColor(ColorTransform parentColor)
		{
			// Only this node's displayed value changes here; in cocos2d, updateDisplayedColor and
			// updateDisplayedOpacity also pass the result on to the children when cascading is
			// enabled.
			Color32 p = parentColor.tint;
			_displayedColor.tint = new Color32(
				(byte)(_realColor.r * p.r / 255), (byte)(_realColor.g * p.g / 255),
				(byte)(_realColor.b * p.b / 255), (byte)(_realColor.a * p.a / 255));
		}

		public virtual void updateDisplayedOpacity(OpacityTransform parentOpacity)
		{
			_displayedOpacity.tint = (byte)(_realOpacity * parentOpacity.tint / 255);
		}
	}
}
