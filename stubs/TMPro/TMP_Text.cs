// Stand-in for TextMesh Pro's TMP_Text, TextMeshPro and TextContainer (no engine here, nothing is drawn): text and style values; sizes measured as a plain font would.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
	public abstract class TMP_Text : MaskableGraphic
	{
		static TMP_FontAsset _defaultFont;
		TMP_FontAsset _font;
		Material _sharedMaterial;
		string _text = "";

		public string text { get { return _text; } set { _text = value ?? ""; } }
		public float fontSize { get; set; } = 36f;
		public FontStyles fontStyle { get; set; }
		public TextAlignmentOptions alignment { get; set; } = TextAlignmentOptions.TopLeft;
		public bool enableVertexGradient { get; set; }
		public VertexGradient colorGradient { get; set; } = new VertexGradient(Color.white);
		public float outlineWidth { get; set; }
		public Color32 outlineColor { get; set; } = new Color32(0, 0, 0, 255);

		// TMP's default font asset until another is set; setting a font takes its material
		public TMP_FontAsset font
		{
			get
			{
				if (_font is null)
				{
					if (_defaultFont is null) _defaultFont = new TMP_FontAsset { name = "LiberationSans SDF" };
					_font = _defaultFont;
				}
				return _font;
			}
			set
			{
				_font = value;
				if (!(value is null)) fontSharedMaterial = value.material;
			}
		}

		public virtual Material fontSharedMaterial
		{
			get { return _sharedMaterial ?? font.material; }
			set { _sharedMaterial = value; }
		}

		// own copy of the shared material, as TMP makes one
		public Material fontMaterial
		{
			get
			{
				var m = new Material(fontSharedMaterial);
				fontSharedMaterial = m;
				return m;
			}
			set { fontSharedMaterial = value; }
		}

		public void UpdateMeshPadding() { }

		// TMP's size scale: 1 in the UI (pixels), 0.1 for a 3D text (world units)
		internal virtual float unitScale { get { return 1f; } }

		// Measured as a plain font: a character is half the font size wide (a wide CJK one the whole size), a line 1.2 times high.
		public float preferredWidth
		{
			get
			{
				float widest = 0;
				foreach (var line in _text.Split('\n'))
				{
					float w = 0;
					foreach (var ch in line) w += ch >= 0x1100 ? fontSize : fontSize / 2;
					if (w > widest) widest = w;
				}
				return widest * unitScale;
			}
		}

		public float preferredHeight { get { return _text.Length == 0 ? 0 : _text.Split('\n').Length * fontSize * 1.2f * unitScale; } }
	}

	[RequireComponent(typeof(MeshRenderer))]
	[RequireComponent(typeof(TextContainer))]
	public class TextMeshPro : TMP_Text
	{
		public Renderer renderer { get { return GetComponent<Renderer>(); } }

		internal override float unitScale { get { return 0.1f; } }

		void Awake()
		{
			var r = renderer;
			if (!(r is null) && r.sharedMaterial is null) r.sharedMaterial = font.material;
		}

		public TextContainer textContainer { get { return GetComponent<TextContainer>(); } }

		// a 3D text draws with its renderer's material
		public override Material fontSharedMaterial
		{
			get
			{
				var r = renderer;
				if (r is null) return base.fontSharedMaterial;
				if (r.sharedMaterial is null) r.sharedMaterial = font.material;
				return r.sharedMaterial;
			}
			set
			{
				var r = renderer;
				if (r is null) base.fontSharedMaterial = value;
				else r.sharedMaterial = value;
			}
		}
	}

	[RequireComponent(typeof(RectTransform))]
	public class TextContainer : MonoBehaviour
	{
		public float width { get; set; } = 20f;
		public float height { get; set; } = 5f;
	}
}
