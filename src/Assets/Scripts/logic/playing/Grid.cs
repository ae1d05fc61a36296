using UnityEngine;

namespace valvidor.piggy.carrot.logic.playing
{
    /// <summary>
    /// A cell of the map: row counted from the bottom (-1 is the ground row), col from the left.
    /// Cells outside the map are valid values too.
    /// </summary>
    public struct Grid
    {
        /// <summary>
        /// 120x120 by default, which matches PMap.TileWidth. PMap.ResetMap sets it through
        /// SetTileSize.
        /// </summary>
        static Vector2 _TileSize = new Vector2(120f, 120f);

        public int row;
        public int col;

        public Grid(int row, int col)
        {
            this.row = row;
            this.col = col;
        }

        public static void SetTileSize(Vector2 tileSize)
        {
            _TileSize = tileSize;
        }

        public static Vector2 GridCenterToPixels(Grid grid)
        {
            return new Vector2((grid.col + 0.5f) * _TileSize.x, (grid.row + 0.5f) * _TileSize.y);
        }

        public static Grid PixelsToGrid(Vector2 pixels)
        {
            // FloorToInt sends negative pixels to negative cells. With 120-unit tiles, y = -10
            // gives row -1, the ground row.
            return new Grid(Mathf.FloorToInt(pixels.y / _TileSize.y), Mathf.FloorToInt(pixels.x / _TileSize.x));
        }
    }
}
