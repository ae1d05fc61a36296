// Stand-in for TextMesh Pro's TMP_FontAsset, TextAlignmentOptions, FontStyles, VertexGradient and ShaderUtilities (no engine here): the same names and values.
using System;
using UnityEngine;

namespace TMPro
{
	public class TMP_FontAsset : ScriptableObject
	{
		public Material material;

		public TMP_FontAsset() { material = new Material((Shader)null) { name = "Font Material" }; }
	}

	public enum TextAlignmentOptions
	{
		TopLeft = 257, Top = 258, TopRight = 260, TopJustified = 264,
		Left = 513, Center = 514, Right = 516, Justified = 520,
		BottomLeft = 1025, Bottom = 1026, BottomRight = 1028, BottomJustified = 1032,
		BaselineLeft = 2049, Baseline = 2050, BaselineRight = 2052,
		MidlineLeft = 4097, Midline = 4098, MidlineRight = 4100,
		CaplineLeft = 8193, Capline = 8194, CaplineRight = 8196,
	}

	[Flags]
	public enum FontStyles
	{
		Normal = 0, Bold = 1, Italic = 2, Underline = 4, LowerCase = 8, UpperCase = 16, SmallCaps = 32,
		Strikethrough = 64, Superscript = 128, Subscript = 256, Highlight = 512,
	}

	[Serializable]
	public struct VertexGradient
	{
		public Color topLeft;
		public Color topRight;
		public Color bottomLeft;
		public Color bottomRight;

		public VertexGradient(Color color) { topLeft = topRight = bottomLeft = bottomRight = color; }
	}

	public static class ShaderUtilities
	{
		public static int ID_FaceDilate = Shader.PropertyToID("_FaceDilate");
		public static int ID_UnderlayColor = Shader.PropertyToID("_UnderlayColor");
		public static int ID_UnderlayDilate = Shader.PropertyToID("_UnderlayDilate");
		public static int ID_UnderlayOffsetX = Shader.PropertyToID("_UnderlayOffsetX");
		public static int ID_UnderlayOffsetY = Shader.PropertyToID("_UnderlayOffsetY");
		public static int ID_UnderlaySoftness = Shader.PropertyToID("_UnderlaySoftness");
	}
}
