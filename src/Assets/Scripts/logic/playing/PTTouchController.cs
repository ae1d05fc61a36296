/*
 * Catches touches and mouse presses on the game layer, converts them to the map's node space and
 * calls onTouched on the tile hit. A press is claimed only when a tile is hit. No tile is taken
 * once the game is finished or while the map reports acting tiles.
 */
using UnityEngine;

using BBGamelib;

namespace valvidor.piggy.carrot.logic.playing
{
    public class PTTouchController : CCLayer
    {
        PTile _touchingTile;

        public PTTouchController() {
           
        }

        public override void onEnter() {
            base.onEnter();

            isTouchEnabled = true;
            isMouseEnabled = true;
            touchMode = kCCTouchesMode.kCCTouchesOneByOne;
            touchPriority = PMap.TH_PRIORITY_GAME;
            mousePriority = PMap.TH_PRIORITY_GAME;
        }

        public override bool ccTouchBegan(UITouch touch) {
            _touchingTile = touchPosition(touch.location);
            return _touchingTile != null;
        }

        public override bool ccMouseDown(NSEvent theEvent) {
            _touchingTile = touchPosition(theEvent.mouseLocation);
            return _touchingTile != null;
        }

        /// <summary>
        /// Both ccTouchBegan and ccMouseDown use this, so the tile's onTouched runs as part of the
        /// lookup.
        /// </summary>
        private PTile touchPosition(Vector2 wPosition) {
            if (PMain.Shared.session.isGameFinished)
                return null;

            PTile tile = null;
            if (!PMain.Shared.map.hasActingTiles()) {
                tile = findTile(wPosition);
                if (tile != null)
                    tile.onTouched();
            }
            return tile;
        }

        private PTile findTile(Vector2 wPosition) {
            Vector2 local = PMain.Shared.map.view.convertToNodeSpace(wPosition);

            return PMain.Shared.map.findTile(local);
        }
    }
}
