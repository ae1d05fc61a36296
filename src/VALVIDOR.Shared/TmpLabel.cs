/*
 * Draws text through a TextMeshPro component inside a node of the scene-graph library this game
 * uses. TmpLabelContent takes a pooled gear whose first component is the TextMeshPro and resets it
 * to neutral defaults. TmpLabel creates that content as a child in initWithGear and forwards text,
 * font, size and alignment to it. Each change calls updateTexture, which sizes the text container
 * and sets contentSize. updateTransform then places and flips the child when _isContentDirty is
 * set. Colour and opacity changes all go through updateColor. Underlay and dilate effects edit the
 * renderer's material instance and assign it back to fontMaterial. recycleGear undoes the
 * per-label changes before returning the content gear to the pool.
 */
using System;
using TMPro;
using UnityEngine;
using BBGamelib;
using System.IO;

namespace VALVIDOR.Shared
{
	public class TmpLabelContent
	{
		public BBGamelib.CCFactoryGear gear;
		public Material defaultMaterial;
		public TmpLabelContent ()
		{
			// The gear's components[0] must be a TextMeshPro, because mesh casts it with "as" and
			// every other member dereferences the result.
			this.gear = BBGamelib.CCFactory.Instance.takeGear("TmpLabelContent");
			this.gear.gameObject.name = "content";
			this.mesh.enableVertexGradient = false;
			this.mesh.outlineWidth = 0;
			this.mesh.color = Color.white;
			this.mesh.alignment = TextAlignmentOptions.Center;
			this.renderer.sortingLayerName = "Default";
			// The material is captured before any label edits it, so recycleGear can restore it.
			this.defaultMaterial = this.renderer.material;
		}

		public GameObject gameObject{get{return this.gear.gameObject;}}
		public TextMeshPro mesh{get{return this.gear.components[0] as TextMeshPro;}}
		public Renderer renderer{get{return this.mesh.renderer;}}
		public Transform transform{get{return this.gameObject.transform;}}
	}

	[AddComponentMenu("")]
	public class TmpLabel : CCNodeRGBA, CCLabelProtocol
	{
		public const string CCFactoryGearCategory = "TmpLabelContent";

		/// <summary>
		/// Created in initWithGear; every property setter dereferences it, so those setters rely on
		/// initWithGear having run first.
		/// </summary>
		private TmpLabelContent _content;

		/// <summary>
		/// Converts node font sizes and offsets into TextMeshPro units; for example, fontSize 20
		/// becomes mesh size 2.
		/// </summary>
		private const float kFontSizeToPixel = 0.1f;

		public TmpLabel(string text, string fontName, float fontSize)
		{
			this.init(text, fontName, fontSize, Vector2.zero, CCTextAlignment.Left, CCVerticalTextAlignment.Center);
		}
		
		public TmpLabel(string text, string fontName, float fontSize, Vector2 dimensions, CCTextAlignment hAlignment = CCTextAlignment.Left, CCVerticalTextAlignment vAlignment = CCVerticalTextAlignment.Top)
		{
			this.init(text, fontName, fontSize, dimensions, hAlignment, vAlignment);
		}
		
		protected void init(string text, string fontName, float fontSize, Vector2 dimensions, 
		                    CCTextAlignment hAlignment, CCVerticalTextAlignment vAlignment)
		{
			// The fields are written directly here rather than through setters. The setters for
			// dimensions, alignment, font and size run next, and text is set last.
			_opacityModifyRGB = true;
			_flipY = _flipX = false;
			_anchorPoint = new Vector2(0.5f, 0.5f);
			_hAlignment = CCTextAlignment.Center;
            _vAlignment = CCVerticalTextAlignment.Center;
			_ignoreZOrder = false;

			this.dimensions = dimensions;
            this.horizontalAlignment = hAlignment;
			this.verticalAlignment = vAlignment;
			
            this.fontName = getFontName(fontName);
			this.fontSize = fontSize;
	        this.text = text;
	    }

		protected override void initWithGear(CCFactoryGear gear)
		{
			base.initWithGear(gear);
			
			this.gear.gameObject.name = "LabelTTF";

			this._content = new TmpLabelContent();
			this._content.gameObject.transform.SetParent(this.gameObject.transform);
		}

		public TmpLabelContent content{get{return this._content;}}
				
		public string text
		{
			get
			{
				return _text;
			}
			set
			{
				NSUtils.Assert(value != null, "Invalid string");
				if(_text != value)
				{
					_text = value;
					// Turns a literal backslash-n in the input into a real line break; for
					// example, "A\\nB" renders on two lines.
					_text = _text.Replace("\\n", "\n");
					updateTexture();
				}
			}
		}
		
		public string getFontName(string fontName)
		{
			return fontName;
		}
		public string fontName
		{
			get
			{
				return _fontName;
			}
			set
			{
				// The value stored in _fontName keeps its extension, but the lookup strips it; for
				// example, "Title.asset" loads the resource "Title". If no font asset is found,
				// the previous font and material stay in place.
				if (_fontName != value)
				{ 
					_fontName = value;

					//光用value去load，加载不到asset!
					//cut掉拓展名
					string nameOnly = _fontName;
					string extension = Path.GetExtension(nameOnly);
					if (extension != null && extension.Length > 0) {
						nameOnly = nameOnly.Replace(extension, string.Empty);
					}

					TMP_FontAsset fontAsset = Resources.Load<TMP_FontAsset>(nameOnly);
					if (fontAsset != null){
						this._content.mesh.font = fontAsset;
						this._content.renderer.material = fontAsset.material;
					}

					if(_text != null){
						updateTexture();
					}
				}
			}
		}
		
		public float fontSize
		{
			get
			{
				return _fontSize;
			}
			set
			{
				if (_fontSize != value)
				{
					_fontSize = value;
					this._content.mesh.fontSize = _fontSize * kFontSizeToPixel;
					if(_text != null){
						updateTexture();
					}
				}
			}
		}
		
		public Vector2 dimensions
		{
			get
			{
				return _dimensions;
			}
			set
			{
				if(value != _dimensions)
				{
					_dimensions = value;
					if(_text != null)
					{
						updateTexture();
					}
				}
			}
		}
		
		public CCTextAlignment horizontalAlignment
		{
			get
			{
				return _hAlignment;
			}
			set
			{
				// Alignments other than Left, Center and Right update _hAlignment but leave the
				// mesh alignment unchanged.
				_hAlignment = value;
				if (_hAlignment == CCTextAlignment.Left) {
					this._content.mesh.alignment = TextAlignmentOptions.Left;
				}else if (_hAlignment == CCTextAlignment.Center) {
					this._content.mesh.alignment = TextAlignmentOptions.Center;
				}else if (_hAlignment == CCTextAlignment.Right) {
					this._content.mesh.alignment = TextAlignmentOptions.Right;
				}

				if(_text != null){
					updateTexture();
				}
			}
		}
		
		public CCVerticalTextAlignment verticalAlignment
		{
			get
			{
				return _vAlignment;
			}
			set
			{
				// Only stored here; updateTransform applies it when placing the content child.
				_vAlignment = value;
				if(_text != null)
				{
					updateTexture();
				}
			}
		}
		
		public override string ToString()
		{
			return string.Format("<{0} = {1} | FontSize = {2:0.0}>", GetType().Name, GetHashCode(), _fontSize);
		}
		
		protected override void recycleGear()
		{
			// Resets the effects these properties changed, so the next label that takes this
			// pooled gear starts plain. The content gear goes back to its own category before
			// base.recycleGear.
			this.enableGradient = false;
			this.colorGradient = new TMPro.VertexGradient(Color.white);
			this.color = Color.white;
			this.outlineWidth = 0;
			this.outlineColor = Color.black;
			this._content.renderer.sortingLayerName = "Default";
			this._content.renderer.material = this._content.defaultMaterial;
			this._content.renderer.gameObject.layer = LayerMask.NameToLayer("Default");
			BBGamelib.CCFactory.Instance.recycleGear(CCFactoryGearCategory, _content.gear);
			base.recycleGear();
		}


		protected void updateTexture()
		{
			// A zero dimensions.x means auto width, using the mesh's preferred width; otherwise
			// pixels become units by dividing by 100, so 300 gives width 3. The height always
			// follows the preferred height.
			this._content.mesh.text = this._text;
			if(FloatUtils.EQ(this._dimensions.x, 0))
            {
				this._content.mesh.textContainer.width = this._content.mesh.preferredWidth;
            }else{
				this._content.mesh.textContainer.width = this._dimensions.x / 100;
			}
			//totally free on height
			this._content.mesh.textContainer.height = this._content.mesh.preferredHeight;
            Bounds contentBounds = this.getLocalbounds();
			//the size is all text's size
            this.contentSize = ccUtils.UnitsToPixels(contentBounds.size);
			this._isContentDirty = true;
        }
		
        protected override void draw()
        {
            ccUtils.CC_INCREMENT_GL_DRAWS(1);
            // Each draw takes the next value of the director's global counter, so labels drawn
            // later sort above earlier ones unless ignoreZOrder is set.
            if(!this._ignoreZOrder)
                this._content.renderer.sortingOrder = CCDirector.sharedDirector.globolRendererSortingOrder++;
        }

		
        public virtual bool flipX
        {
            get
            {
                return this._flipX;
            }
            set
            {
                if(this._flipX != value)
                {
                    this._flipX = value;
                    this._isContentDirty = true;
                }
            }
        }
		
        public virtual bool flipY
        {
            get
            {
                return this._flipY;
            }
            set
            {
                if(this._flipY != value)
                {
                    this._flipY = value;
                    this._isContentDirty = true;
                }
            }
        }
		
		public override Vector2 anchorPoint
		{
			set
			{
				base.anchorPoint = value;
				this._isContentDirty = true;
			}
		}
		
        public virtual bool ignoreZOrder
        {
            get
            {
                return this._ignoreZOrder;
            }
            set
            {
                this._ignoreZOrder = value;
            }
        }
		
        //for child label, given its parent's transform, we update our transform in our way
        //widthout using hierachy mechanism
        public override void updateTransform()
        {         
            base.updateTransform();
            
            if (this._isContentDirty)
            {
                // Starts centred in contentSize, then moves the text box to one edge per
                // alignment. For example, with contentSize 200x50 and bounds 120x30, Left and Top
                // give (60,35) before the anchor offset is subtracted.
                Vector2 centerPos = this._contentSize / 2;
                
                Bounds b = this.getLocalbounds();
                Vector2 bSize = ccUtils.UnitsToPixels(b.size);
                if(this.verticalAlignment == CCVerticalTextAlignment.Top)
                  centerPos.y = this._contentSize.y - bSize.y / 2;
                else if(this.verticalAlignment == CCVerticalTextAlignment.Bottom)
                    centerPos.y = bSize.y / 2;
                
                if(this.horizontalAlignment == CCTextAlignment.Right)
                    centerPos.x = this._contentSize.x - bSize.x / 2;
                else if(this.horizontalAlignment == CCTextAlignment.Left)
                    centerPos.x = bSize.x / 2;
                
                centerPos -= this._anchorPointInPixels; 
                Vector2 centerPosInUnits = ccUtils.PixelsToUnits(centerPos);
                //For textMeshPro, position is placed at the anchor point
                this._content.transform.localPosition = new Vector3(centerPosInUnits.x, centerPosInUnits.y, this._content.transform.localPosition.z);
                
                // The flips are applied as rotations: flipX alone gives Y=180; flipY alone gives
                // Y=180 and Z=180; both together give Y=0 and Z=180.
                Vector3 euler = this._content.transform.localEulerAngles;
                euler.y = 0;
                euler.z = 0;
                if(this._flipX)
                    euler.y = 180;
                if(this._flipY)
                {
                    euler.y = this._flipX ? 0 : 180;
                    euler.z = 180;
                }
                this._content.transform.localEulerAngles = euler;
                this._isContentDirty = false;
            }
            
        }
		
        public void updateColor()
        {
            // The mesh colour combines the displayed colour's tint with the displayed opacity's
            // tint as alpha, so inherited parent colour and opacity reach the text.
            Color32 col = this._displayedColor.tint;
            col.a = this._displayedOpacity.tint;
            this._content.mesh.color = col;
         }
        
        public override Color32 color
        {
            set
            {
                base.color = value;
                this.updateColor();
            }
        }
        
        public override void updateDisplayedColor(ColorTransform parentColor)
        {
            base.updateDisplayedColor(parentColor);
            this.updateColor();
        }
        
        public override byte opacity
        {
            set
            {
                base.opacity = value;
                this.updateColor();
            }
        }
        
        public override bool opacityModifyRGB
        {
            get
            {
                return this._opacityModifyRGB;
            }
            set
            {
                if(this._opacityModifyRGB != value)
                {
                    this._opacityModifyRGB = value;
                    this.updateColor();
                }
            }
        }
        
        public override void updateDisplayedOpacity(OpacityTransform parentOpacity)
        {
            base.updateDisplayedOpacity(parentOpacity);
            this.updateColor();
        }

		public TMPro.FontStyles fontStyle{
			get{
				return this._content.mesh.fontStyle;
			}
			set{
				this._content.mesh.fontStyle = value;
			}
		}
        
		public float outlineWidth{
			get{
				return this._content.mesh.outlineWidth;
			}
			set{
				this._content.mesh.outlineWidth = value;
				// The face is dilated with the outline; for example, width 0.2 gives dilate 0.25.
				this.faceDilate = value * 1.25f;
			}
		}

        public float faceDilate
        {
            get
            {
                // Returns 0 when the mesh has no shared material instead of reading from it.
                float result = 0;
                if (this._content.mesh.fontSharedMaterial != null)
                {
                    result = this._content.mesh.fontSharedMaterial.GetFloat(TMPro.ShaderUtilities.ID_FaceDilate);
                }
                return result;
            }
            set
            {
                setMatProperty(TMPro.ShaderUtilities.ID_FaceDilate, value);
            }
        }

        public Color outlineColor
        {
            get
            {
                return this._content.mesh.outlineColor;
            }
            set
            {
                this._content.mesh.outlineColor = value;
            }
        }        

        public bool enableGradient
        {
            get
            {
                return this._content.mesh.enableVertexGradient;
            }
            set
            {
                this._content.mesh.enableVertexGradient = value;
            }
        }

        public TMPro.VertexGradient colorGradient{
            get
            {
                return this._content.mesh.colorGradient;
            }
            set
            {
                this._content.mesh.colorGradient = value;
            }
        }

		public Color underlayColor{
			get{
				return this._content.mesh.fontSharedMaterial.GetColor(TMPro.ShaderUtilities.ID_UnderlayColor);
            }
            set{
				this._content.mesh.renderer.material.SetColor(TMPro.ShaderUtilities.ID_UnderlayColor, value);
                //必须重新赋值！使得上面的修改立即生效
                //updateMaterial是不好使的。
                //在textMeshPro的custom editor里，_isPropertyMaterialIsChanging的时候才调用
                this._content.mesh.fontMaterial = this._content.mesh.renderer.material;
            }
        }

        public float underlayDilate{
			get{
				return this._content.mesh.fontSharedMaterial.GetFloat(TMPro.ShaderUtilities.ID_UnderlayDilate);
            }
            set{
                setMatProperty(TMPro.ShaderUtilities.ID_UnderlayDilate, value);
            }
        }

        public float underlayOffsetX{
			get{
				//这里是用ui单位定义的，所以转一下
				return this._content.mesh.fontSharedMaterial.GetFloat(TMPro.ShaderUtilities.ID_UnderlayOffsetX) / kFontSizeToPixel;
            }
            set{
                setMatProperty(TMPro.ShaderUtilities.ID_UnderlayOffsetX, value * kFontSizeToPixel);
            }
        }

        public float underlayOffsetY{
			get{
				//这里是用ui单位定义的，所以转一下
				return this._content.mesh.fontSharedMaterial.GetFloat(TMPro.ShaderUtilities.ID_UnderlayOffsetY) / kFontSizeToPixel;
            }
            set{
                setMatProperty(TMPro.ShaderUtilities.ID_UnderlayOffsetY, value * kFontSizeToPixel);
            }
        }

        public float underlaySoftness{
			get{
				return this._content.mesh.fontSharedMaterial.GetFloat(TMPro.ShaderUtilities.ID_UnderlaySoftness);
            }
            set{
                setMatProperty(TMPro.ShaderUtilities.ID_UnderlaySoftness, value);
			}
		}
        
		/// <summary>
		/// Assigning the edited renderer material back to fontMaterial makes the change visible.
		/// UpdateMeshPadding then recomputes padding, so larger dilate or underlay values are not
		/// clipped.
		/// </summary>
		private void setMatProperty(int id, float val){
			this._content.mesh.renderer.material.SetFloat(id, val);
			this._content.mesh.fontMaterial = this._content.mesh.renderer.material;
			this._content.mesh.UpdateMeshPadding();
		}

		/// <summary>
		/// The colour variant skips the padding update.
		/// </summary>
		private void setMatProperty(int id, Color val){
			this._content.mesh.renderer.material.SetColor(id, val);
			this._content.mesh.fontMaterial = this._content.mesh.renderer.material;
		}

        /// <summary>
        /// The box is centred at the origin, in world units, and sized by the text container that
        /// updateTexture set.
        /// </summary>
        public Bounds getLocalbounds()
        {
            float w = this._content.mesh.textContainer.width;
            float h = this._content.mesh.textContainer.height;
            
            return new Bounds(Vector3.zero, new Vector3(w, h, 0));
		}

		//用来替换预定义gear类型用的
		public static System.Type[] GetGearTypes(){
			return new[]{
				typeof(TextMeshPro),
			};
		}

        private Vector2 _dimensions;
        private CCTextAlignment _hAlignment;
        private CCVerticalTextAlignment _vAlignment;
        private string _fontName;
        private float _fontSize;
        private string _text;
        private Color32 _textFillColor;
        private bool _opacityModifyRGB;
        private bool _flipX;
        private bool _flipY;
        /// <summary>
        /// Set by text layout, flip and anchor changes, and cleared once updateTransform has
        /// repositioned the content.
        /// </summary>
        private bool _isContentDirty;
        private bool _ignoreZOrder;

    }
}
