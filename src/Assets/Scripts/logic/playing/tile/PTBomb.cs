/*
 * A bomb tile whose blast covers a square of 3 by 3 cells at range 1, or 5 by 5 at range 2. Tile
 * collisions and fireballs go straight to showRectAndBomb. A bullet hit while the bomb is moving
 * is held until the tile stops acting, which is checked every frame. showRect previews the blast
 * square and stops the bomb from moving; bomb plays the blast and calls onBombed on each tile
 * within range in the columns it spans.
 */
using BBGamelib;
using VALVIDOR.Shared;
using UnityEngine;

namespace valvidor.piggy.carrot.logic.playing
{
    /// <summary>
    /// Bomb that goes off when hit by bullets, fire balls or other tiles, and hits every tile within its range.
    /// </summary>
    public partial class PTBomb : PTDynamic
    {
        /// <summary>
        /// Blast half-width in cells. It also picks the sprite, the preview size and the blast
        /// particle.
        /// </summary>
        int _range;
        /// <summary>
        /// Set by showRect; once it is true the bomb can no longer be moved.
        /// </summary>
        bool _isToBomb;
        /// <summary>
        /// Marks a bullet hit that arrived while the bomb was moving.
        /// </summary>
        bool _isToBombAfterActing;

        /**
         * range==1: 3*3
         * range==2: 5*5
         */
        public PTBomb(Grid grid, int range) : base(grid, kType.bomb)
        {
            _range = range;
            if (_range == 1)
            {
                _view = PTUtils.CtImageView("bomb.png", grid);
            }
            else
            {
                _view = PTUtils.CtImageView("bomb2.png", grid);
            }
            _view.zOrder = 1;
            _isToBomb = false;
            _isToBombAfterActing = false;
        }

        public override bool isMovable
        {
            get { return !_isToBomb; }
        }

        protected override void onTileCollidedAfterBreakIce(PTile tile)
        {
            showRectAndBomb();
        }

        protected override void onFireballAfterBreakIce()
        {
            showRectAndBomb();
        }

        public override bool isBulletCollidable
        {
            get
            {
                return true;
            }
        }

        protected override void onBulletCollidedAfterBreakIce(PBullet bullet)
        {
            // A bullet can hit while the bomb is sliding; the blast then waits until the bomb
            // comes to rest.
            if(isActing)
            {
                _isToBombAfterActing = true;
                // An interval of 0 runs the check every frame, repeating until
                // checkBombAfterActing unschedules it.
                _view.schedule(checkBombAfterActing, 0, uint.MaxValue - 1, 0);
            }
            else
            {
                showRectAndBomb();
            }
        }

        private void checkBombAfterActing(float dt)
        {
            if(!isActing && _isToBombAfterActing)
            {
                showRectAndBomb();
                _view.unschedule(checkBombAfterActing);
            }
        }

        public override void onTouched()
        {
            // On top of the base choose rect and arrows, shows the blast square sized to 3 or 5
            // tile widths relative to the sprite's own width, fading in over 0.3 s.
            // CleanTileTouches clears it along with the rest of the ui layer.
            base.onTouched();
            PMap map = PMain.Shared.map;
            Vector2 ts = PMap.TileSize;
            float tWidth = ts.x;
            float tHeight = ts.y;
            CCSprite fxBombRect = new CCSprite("bomb-rect.png");
            fxBombRect.opacityModifyRGB = false;
            fxBombRect.position = _view.position + new Vector2(0, tHeight / 2);
            map.uiLayer.addChild(fxBombRect);
            if (_range == 1)
            {
                fxBombRect.scale = tWidth * 3 / fxBombRect.contentSize.x;
            }
            else if (_range == 2)
            {
                fxBombRect.scale = tWidth * 5 / fxBombRect.contentSize.x;
            }
            fxBombRect.opacity = 0;
            CCActionFiniteTime actionFadeIn = new CCFadeIn(0.3f);
            fxBombRect.runAction(actionFadeIn);
        }

        /// <summary>
        /// Same square as in onTouched, but it fades in and then to opacity 180, and it sets
        /// _isToBomb so the bomb stops being movable.
        /// </summary>
        private void showRect()
        {
            PMap map = PMain.Shared.map;
            Vector2 ts = PMap.TileSize;
            float tWidth = ts.x;
            float tHeight = ts.y;
            CCSprite fxBombRect = new CCSprite("bomb-rect.png");
            fxBombRect.position = _view.position + new Vector2(0, tHeight / 2);
            map.uiLayer.addChild(fxBombRect);
            if (_range == 1)
            {
                fxBombRect.scale = tWidth * 3 / fxBombRect.contentSize.x;
            }
            else if (_range == 2)
            {
                fxBombRect.scale = tWidth * 5 / fxBombRect.contentSize.x;
            }
            fxBombRect.opacity = 0;
            CCActionFiniteTime actionFadeIn = new CCFadeIn(0.3f);
            CCActionFiniteTime actionFadeTo = new CCFadeTo(0.6f, 180);
            CCActionFiniteTime actionSequence = CCSequence.Actions(actionFadeIn, actionFadeTo);
            fxBombRect.runAction(actionSequence);
            _isToBomb = true;
        }

        private void bomb()
        {
            // Guard against a second blast. isToRemove is set below before any tile is hit, so a
            // chain that comes back to this bomb stops here.
            if (isToRemove)
                return;
            PMap map = PMain.Shared.map;
            CC3Particle fx = null;
            if (_range == 1)
            {
                fx = new CC3Particle("prefabs/BombHitSmall");
            }
            else
            {
                fx = new CC3Particle("prefabs/BombHitBig");
            }
            fx.position = _view.position + new Vector2(0, _view.contentSize.y / 2 * _view.scaleY);
            fx.setUnityLayerRecursively("Fx");
            fx.play();
            map.fxLayer.addChild(fx);
            SimpleAudioEngine.sharedEngine.playEffect("Sounds/fireballHit");
            isToRemove = true;
            float tWidth = PMap.TileSize.x;
            // Walks columns col - range to col + range, skipping those below 0 and stopping at the
            // last column; for example, range 1 at column 0 visits columns 0 and 1.
            for (int i = 0; i <= _range * 2 && _grid.col + i - _range < map.tileCols.Length; i++)
            {
                if (_grid.col + i - _range < 0)
                    continue;
                // A copy of the column, so changes to the column during onBombed do not affect
                // this loop.
                PTile[] tiles = map.tileCols[_grid.col + i - _range].ToArray();
                foreach (PTile tile in tiles)
                {
                    // A tile is hit when its floored distance on both axes passes the
                    // FloatUtils.ES test against range tile widths; the tile width is used for the
                    // vertical limit as well.
                    float maxX = _range * tWidth;
                    float maxY = _range * tWidth;
                    int x = Mathf.FloorToInt(Mathf.Abs(tile.view.position.x - _view.position.x));
                    int y = Mathf.FloorToInt(Mathf.Abs(tile.view.position.y - _view.position.y));
                    if (FloatUtils.ES(x, maxX) && FloatUtils.ES(y, maxY))
                    {
                        tile.onBombed(this);
                    }
                }
            }
        }
    }
}
