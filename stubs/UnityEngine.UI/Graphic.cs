// Stand-in for UnityEngine.UI's Graphic, MaskableGraphic, Image and Text (no engine here, nothing is drawn): color, sprite, text; a RectTransform comes with them.
using UnityEngine;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public abstract class Graphic : MonoBehaviour
	{
		public Color color { get; set; } = Color.white;
		public bool raycastTarget { get; set; } = true;
		public RectTransform rectTransform { get { return transform as RectTransform; } }
	}

	public abstract class MaskableGraphic : Graphic { }

	public class Image : MaskableGraphic
	{
		public Sprite sprite { get; set; }
	}

	public class Text : MaskableGraphic
	{
		public string text { get; set; } = "";
	}
}
