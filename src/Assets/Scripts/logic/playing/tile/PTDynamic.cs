/*
 * Base for tiles the player can slide sideways by one tile. Touching one clears every earlier
 * selection, marks this tile as touched, and draws a pulsing choose rect plus an arrow for each
 * free, in-bounds side neighbour on the map's ui layer. Tapping an arrow clears the ui layer,
 * counts a step and animates the tile. The tile is taken off the map for the move and re-added at
 * its new grid cell when the move ends, and isActing stays true in between.
 */
using BBGamelib;
using VALVIDOR.Shared;
using System.Collections.Generic;
using UnityEngine;

namespace valvidor.piggy.carrot.logic.playing
{
    public abstract class PTDynamic : PTile
    {
        /// <summary>
        /// True while this tile's selection is showing; cleared by CleanTileTouches or when one of
        /// its arrows is tapped.
        /// </summary>
        bool _isOnTouched;

        public PTDynamic(Grid grid, kType type) : base(grid, type)
        {
        }

        public override bool isMovable
        {
            get
            {
                return true;
            }
        }

        public bool isOnTouched
        {
            get { return _isOnTouched; }
        }

        public override void onTouched()
        {
            playTouchSound();
            // CleanTileTouches must come first: it clears the flag on every dynamic tile, this one
            // included, and wipes the ui layer before the new rect and arrows are added.
            CleanTileTouches(); //clean all before
            _isOnTouched = true;
            showTouchChooseRect();
            updateChooseArrow();
        }

        public void updateChooseArrow()
        {
            PMap map = PMain.Shared.map;
            float tWidth = PMap.TileSize.x;
            float tHeight = PMap.TileSize.y;
            // The arrow positions sit one tile width to each side, raised by half a tile height.
            Vector2 vLeft = _view.position + new Vector2(-tWidth, tHeight / 2);
            // The left bound is the centre of minCol; for example, minCol 2 gives 2.5 tile widths.
            float minX = (map.minCol + 0.5f) * PMap.TileWidth;
            if (FloatUtils.EB(vLeft.x, minX))
            {
                PTile oldTile = map.findTile(vLeft);
                // Only an empty neighbour cell gets an arrow.
                if (oldTile == null)
                {
                    CCSprite arrow = new CCSprite("arrow-left.png");
                    // The arrow's touch, at game button priority, clears the selection and every
                    // ui child before moving.
                    BBUITouch touch = BBUITouchBase.AddTouchBeganToNode(arrow, () =>
                    {
                        _isOnTouched = false;
                        map.uiLayer.removeAllChildrenAndCleanup(true);
                        move(-tWidth);
                    });
                    touch.touchPriority = PMap.TH_PRIORITY_GAME_BTN;
                    arrow.position = vLeft;
                    map.uiLayer.addChild(arrow);
                }
            }

            Vector2 vRight = _view.position + new Vector2(tWidth, tHeight / 2);
            // The right bound uses maxCol + 1.5; for example, maxCol 5 gives 6.5 tile widths.
            float maxX = (map.maxCol + 1.5f) * PMap.TileWidth;

            if (FloatUtils.ES(vRight.x, maxX))
            {
                PTile tile = map.findTile(vRight);
                if (tile == null)
                {
                    // The down-arrow sprite, rotated by -90 degrees, serves as the right arrow.
                    CCSprite arrow = new CCSprite("arrow-down.png");
                    arrow.rotation = -90;
                    BBUITouch touch = BBUITouchBase.AddTouchBeganToNode(arrow, () =>
                    {
                        _isOnTouched = false;
                        map.uiLayer.removeAllChildrenAndCleanup(true);
                        move(tWidth);
                    });
                    touch.touchPriority = PMap.TH_PRIORITY_GAME_BTN;
                    arrow.position = vRight;
                    map.uiLayer.addChild(arrow);
                }
            }
        }

        protected virtual void showTouchChooseRect()
        {
            PMap map = PMain.Shared.map;
            float tHeight = PMap.TileSize.y;
            CCSprite fxChooseRect = new CCSprite("choose.png");
            fxChooseRect.position = _view.position + new Vector2(0, tHeight / 2);
            map.uiLayer.addChild(fxChooseRect, 10);
            // The rect pulses forever: it shrinks to 0.84 in 0.2 s, holds for 0.9 s, then grows
            // back to 0.94 in 0.2 s.
            fxChooseRect.scale = 0.94f;
            CCActionInterval scaleLess = new CCScaleTo(0.2f, 0.84f);
            CCActionInterval easeLess = new CCEaseSineIn(scaleLess);
            CCActionInterval scaleMore = new CCScaleTo(0.2f, 0.94f);
            CCActionInterval easeMore = new CCEaseSineIn(scaleMore);
            CCActionInterval delay = new CCDelayTime(0.9f);
            CCActionInterval eScale = CCSequence.Actions(easeLess, delay, easeMore) as CCActionInterval;
            CCAction eAction = new CCRepeatForever(eScale);
            fxChooseRect.runAction(eAction);
        }

        protected virtual void playTouchSound()
        {
            SimpleAudioEngine.sharedEngine.playEffect("Sounds/se-touchwood");
        }

        private void move(float dx)
        {
            SimpleAudioEngine.sharedEngine.playEffect("Sounds/touch");
            // isActing stays true until the move ends; PTBomb relies on it to hold back a bullet
            // blast during the move.
            isActing = true;

            //step count
            PMain.Shared.session.stepCount++;
            PMain.Shared.updateStepsUI();

            //animated
            PMap map = PMain.Shared.map;
            // The tile leaves the map for the move and is put back by reAddTile in the end
            // callback.
            map.removeTile(this, false);
            float tHeight = PMap.TileSize.y;
            Vector2 target = _view.position + new Vector2(dx, 0);
            float speed = 600f;
            // The duration comes from the distance at a speed of 600 units per second; for
            // example, a 90-unit step takes 0.15 s.
            float interval = Mathf.Abs(target.x - _view.position.x) / speed;
            CCActionInterval actionMove = new CCMoveTo(interval, target);
            CCActionFiniteTime actionDone = new CCCallBlock(()=> {
                isActing = false;
                // The grid cell is recomputed from the final view position, raised by half a tile
                // height.
                _grid = Grid.PixelsToGrid(_view.position + new Vector2(0, tHeight / 2));
                map.reAddTile(this);
            });
            actionMove = CCSequence.ActionWithOneTwo(actionMove, actionDone) as CCActionInterval;
            _view.runAction(actionMove);
        }

        /// <summary>
        /// Removes every child of the ui layer (choose rects, arrows and bomb previews) and clears
        /// the touched flag on each dynamic tile that is not marked for removal. Because it is in
        /// this class, it can set the private field directly.
        /// </summary>
        static public void CleanTileTouches()
        {
            PMap map = PMain.Shared.map;
            map.uiLayer.removeAllChildrenAndCleanup(true);
            for (int i = 0; i < PMain.Shared.map.tileCols.Length; i++)
            {
                List<PTile> tiles = PMain.Shared.map.tileCols[i];
                foreach (PTile tile in tiles)
                {
                    if (tile.isToRemove)
                    {
                        continue;
                    }
                    if (tile is PTDynamic)
                    {
                        (tile as PTDynamic)._isOnTouched = false;
                    }
                }
            }
        }
    }
}
