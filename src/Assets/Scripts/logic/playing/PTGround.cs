/*
 * A fixed, non-movable ground tile whose view is an invisible, empty node one tile in size;
 * freezing and collisions leave it unchanged.
 */
using UnityEngine;

using BBGamelib;

namespace valvidor.piggy.carrot.logic.playing
{
    public class PTGround : PTile
    {
        public PTGround(Grid grid) : base(grid, kType.grond)
        {            
            _view = new CCNode();
            _view.contentSize = PMap.TileSize;
            _view.anchorPoint = new Vector2(0.5f, 0);
            // With the bottom-centre anchor, this puts the node's bottom edge half a tile width
            // below the grid cell's centre.
            _view.position = Grid.GridCenterToPixels(grid) - new Vector2(0, PMap.TileWidth / 2);

            _view.visible = false;
        }

        public override bool isMovable { get {return false;} }

        public override void onFrozen()
        {

        }

        public override void onTileCollided(PTile tile)
        {

        }
	}
}
