// Stand-in for BBGamelib's CCScene (cocos2d v2): the full-window root node that CCDirector presents.
using UnityEngine;

namespace BBGamelib
{
	public class CCScene : CCNode
	{
		public CCScene()
			: base()
		{
		}

		protected override void init()
		{
			base.init();
			_ignoreAnchorPointForPosition = true;
			anchorPoint = new Vector2(0.5f, 0.5f);
			contentSize = CCDirector.sharedDirector.winSize;
		}
	}
}
