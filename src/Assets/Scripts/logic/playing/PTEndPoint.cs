/*
 * An end-point map tile: a sprite at a grid cell with two randomly chosen eye animations, idle
 * shown and crying hidden. A hero tile colliding with it after ice breaks, or a call to showCry,
 * switches it once to the crying eyes; the shared _isEaten flag blocks any repeat. Touching plays
 * a sound and a squash-stretch-settle scale sequence, and freezing stops both eye animations.
 * CtView builds a separate sprite with idle eyes that is not tied to any tile.
 */
using UnityEngine;

using BBGamelib;

namespace valvidor.piggy.carrot.logic.playing
{
    public class PTEndPoint : PTile
    {



        public PTEndPoint(Grid grid) : base(grid, kType.endPoint)
        {           
            _view = new CCNode();
            _view.contentSize = PMap.TileSize;
            _view.anchorPoint = new Vector2(0.5f, 0);
            // The anchor is bottom-centre, so moving the node down half a tile width from the cell
            // centre puts its base below that centre.
            _view.position = Grid.GridCenterToPixels(grid) - new Vector2(0, PMap.TileWidth / 2);
            _view.zOrder = 2;

            CCSprite node = new CCSprite("end_01.png");
            // Scales the sprite so its width equals one tile width.
            node.scale = PMap.TileWidth / node.contentSize.x;
            node.position = _view.contentSize / 2;
            _view.addChild(node);

            // Unity's integer Random.Range excludes the upper bound, so the idle eyes are one of
            // eye01 to eye05, and the crying eyes below are one of eye06 to eye08.
            _idleView = Flash.GetMovie("ResFlashs/eyes-swf", string.Format("eye{0:00}", Random.Range(1, 6)));
            _idleView.play();
            _idleView.positionX = view.contentSize.x / 2;
            _idleView.positionY = view.contentSize.y / 2;
            view.addChild(_idleView);

            _cryView = Flash.GetMovie("ResFlashs/eyes-swf", string.Format("eye{0:00}", Random.Range(6, 9)));
            _cryView.play();
            _cryView.visible = false;
            _cryView.positionX = view.contentSize.x / 2;
            _cryView.positionY = view.contentSize.y / 2;
            view.addChild(_cryView);

            _isEaten = false;
        }

        public static CCNode CtView(string endViewFile, int eyeIndex)
        {
            CCSprite spEnd = new CCSprite(endViewFile);

            BBFlashMovie eyesIdle = Flash.GetMovie("ResFlashs/eyes-swf", string.Format("eye{0:00}", eyeIndex));
            eyesIdle.play();
            eyesIdle.positionX = spEnd.contentSize.x / 2;
            eyesIdle.positionY = spEnd.contentSize.y / 2;
            spEnd.addChild(eyesIdle);

            return spEnd;
        }

        public override bool isMovable { get {return true;} }


        public override void onTouched()
        {
            SimpleAudioEngine.sharedEngine.playEffect("Sounds/touch");

            CCActionInterval squash = new CCScaleTo(0.1f, 0.8f, 1.2f);
            CCActionInterval stretch = new CCScaleTo(0.18f, 1.2f, 0.8f);
            CCActionInterval settle = new CCScaleTo(0.6f, 1f);
            // The elastic ease makes the return to scale 1 overshoot and wobble, with period 0.33.
            settle = new CCEaseElasticOut(settle, 0.33f);

            CCActionFiniteTime action = CCSequence.Actions(squash, stretch, settle);
            _view.runAction(action);
        }

        public void showCry()
        {
            if (!_isEaten)
            {
                _isEaten = true;

                _idleView.visible = false;
                _cryView.visible = true;
            }
        }

        protected override void onTileCollidedAfterBreakIce(PTile tile)
        {
            // This shares the once-only _isEaten guard with showCry, but only this path restarts
            // the cry movie.
            if (tile.type == kType.hero && !_isEaten)
            {
                _isEaten = true;
                _idleView.visible = false;
                _cryView.visible = true;
                _cryView.play();
            }
        }

        public override void onFrozen()
        {
            base.onFrozen();
            _idleView.stop();
            _cryView.stop();
        }




		private BBFlashMovie _idleView;
		private BBFlashMovie _cryView;
		private bool _isEaten;
	}
}
