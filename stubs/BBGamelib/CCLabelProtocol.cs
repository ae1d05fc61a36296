// Stand-in for BBGamelib's CCLabelProtocol and the text alignment enums (cocos2d's CCTextAlignment, CCVerticalTextAlignment).
namespace BBGamelib
{
	public interface CCLabelProtocol
	{
		string text { get; set; }
	}

	public enum CCTextAlignment
	{
		Left,
		Center,
		Right,
	}

	public enum CCVerticalTextAlignment
	{
		Top,
		Center,
		Bottom,
	}
}
