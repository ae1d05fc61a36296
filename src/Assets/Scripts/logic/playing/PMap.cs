/*
 * Loads a level from a parsed map file, turns its objects into tile objects kept in per-column
 * lists, and builds the map's view hierarchy with its hidden grid backdrop and its bullet, effect
 * and UI layers. The static constructor sets the aspect type and tile size from the window once,
 * while IsMapDirty is true. Each column gets a ground tile at row -1, and columns are kept sorted
 * by view y. removeTile can park a tile in tmpTiles without cleanup, and reAddTile moves it back.
 * cleanup and hasActingTiles walk PMain.Shared.map, so they assume this map is the current one.
 */
using System;
using System.Collections.Generic;
using BBGamelib;
using BBGamelib.scheduler;
using UnityEngine;

namespace valvidor.piggy.carrot.logic.playing
{
    public class PMap
    {
        public enum kAspectType
        {
            pad,
            normal,
        }

        /// <summary>
        /// These touch priorities run from 900 down to 390.
        /// </summary>
        public static readonly int TH_PRIORITY_GAME = 900;
        public static readonly int TH_PRIORITY_GAME_TOUCH = 800;
        public static readonly int TH_PRIORITY_GAME_TILE = 700;
        public static readonly int TH_PRIORITY_GAME_BTN = 600;
        public static readonly int TH_PRIORITY_HELP = 500;
        public static readonly int TH_PRIORITY_HELP_BTN = 400;
        public static readonly int TH_PRIORITY_HELP_BTN_2 = 390;



        public static PMap.kAspectType AspectType;
        public static Vector2 TileSize;
        public static float TileWidth;
        public static bool IsMapDirty = true;

        private int _stageId;
        private int _level;
        private Vector2 _mapWindowSize;
        private CCTMXMap _map;
        private int _perfectStep;

        private int _minCol;
        private int _maxCol;
        private int _maxRow;
        private List<PTile>[] _tileCols;
        private List<PTile> _tmpTiles;
        private CCNode _view;
        private CCNode _tileRects;
        private CCNode _bulletLayer;
        private CCNode _fxLayer;
        private CCNode _uiLayer;
        private PMapTicker _ticker;

        static PMap()
        {
            ResetMap();
        }

        /// <summary>
        /// The method runs only while IsMapDirty is true and clears it on entry. A window aspect
        /// below 1.5 counts as pad: 1024x768 (1.33) is pad, while 1920x1080 (1.78) is normal. The
        /// tile width is fixed at 120 and passed on to Grid.
        /// </summary>
        static void ResetMap()
        {
            if (!IsMapDirty)
                return;
            IsMapDirty = false;
            Vector2 winSize = CCDirector.sharedDirector.winSize;
            float aspect = winSize.x / winSize.y;
            float maxPadAspect = 1.5f;

            if (aspect < maxPadAspect)
            {
                AspectType = kAspectType.pad; // ipad
            }
            else
            {
                AspectType = kAspectType.normal;
            }

            TileWidth = 120f;
            TileSize = new Vector2(TileWidth, TileWidth);
            Grid.SetTileSize(TileSize);
        }

        public int stageId
        {
            get { return this._stageId; }
        }

        public int level
        {
            get { return this._level; }
        }

        public Vector2 mapWindowSize
        {
            get { return this._mapWindowSize; }
        }

        public int perfectStep
        {
            get { return this._perfectStep; }
        }

        public int minCol
        {
            get { return this._minCol; }
        }

        public int maxCol
        {
            get { return this._maxCol; }
        }

        public int maxRow
        {
            get { return this._maxRow; }
        }

        public List<PTile>[] tileCols
        {
            get { return this._tileCols; }
        }

        public List<PTile> tmpTiles
        {
            get { return this._tmpTiles; }
        }

        public CCNode view
        {
            get { return this._view; }
        }

        public CCNode tileRects
        {
            get { return this._tileRects; }
        }

        public CCNode bulletLayer
        {
            get { return this._bulletLayer; }
        }

        public CCNode fxLayer
        {
            get { return this._fxLayer; }
        }

        public CCNode uiLayer
        {
            get { return this._uiLayer; }
        }

        public void load(int stageId, int level, Vector2 wSize)
        {
            this._stageId = stageId;
            this._level = level;
            this._mapWindowSize = wSize;

            // parse map
            int minCol = 10;
            int maxCol = 0;
            int maxRow = 0;
            // The file name is based on the level only, offset by one: level 0 loads Maps/1.txt.
            // stageId plays no part.
            var map = this._map = CCTMXParser.Parse(string.Format("Maps/{0}.txt", level+1));
            var tiles = map.getObjectGroup("tupian");
            foreach (var tmxTile in tiles.objects)
            {
                minCol = Mathf.Min(minCol, tmxTile.col);
                maxCol = Mathf.Max(maxCol, tmxTile.col);
                // The file's rows count downward, so this measures height from the bottom: with 8
                // rows, file row 0 becomes 7.
                maxRow = Mathf.Max(maxRow, (map.rows - tmxTile.row - 1));
            }

            this._minCol = minCol;
            this._maxCol = maxCol;
            this._maxRow = maxRow;

            // setup map size
            int cols = maxCol - minCol + 1;
            // At least 6 rows, and 2 more than the highest occupied row, are fitted. The scale
            // fits both axes and is capped at 1.5. For example, a 1600x900 area with 5 columns and
            // maxRow 3 gives min(1600/600, 900/720) = 1.25.
            int rows = Mathf.Max(maxRow + 2, 6);
            float scale = Mathf.Min(wSize.x/(cols*TileWidth), wSize.y/(TileWidth*rows));
            scale = Mathf.Min(1.5f, scale);
            this._view = new CCNode();
            this._view.nameInHierarchy = "map";
            // The content size covers the map's full column and row counts, not just the occupied
            // span.
            this._view.contentSize = new Vector2(map.cols, map.rows)*TileWidth;
            this._view.scale = scale;


            // 背景材质
            CCTileSprite tileRects = new CCTileSprite(CCSpriteFrameCache.sharedSpriteFrameCache.spriteFrameByName("tile-rect.png").texture);
            this._view.addChild(tileRects);
            // The grid backdrop extends 4 rows and 8 columns beyond every edge of the map and
            // starts hidden.
            for (int y = -4; y < this._map.rows + 4; y++)
            {
                for (int x = -8; x < map.cols + 8; x++)
                {
                    var pos = Grid.GridCenterToPixels(new Grid(y, x));
                    tileRects.addTile("tile-rect.png", pos, 1.6f, 1.6f);
                }
            }
            this._tileRects = tileRects;
            this._tileRects.visible = false;
            this._bulletLayer = new CCNode();
            // Bullets use z-order 8, effects 9 and UI 10, so UI draws above effects and effects
            // above bullets.
            this._view.addChild(this._bulletLayer, 8);
            this._fxLayer = new CCNode();
            this._view.addChild(this._fxLayer, 9);
            this._uiLayer = new CCNode();
            this._view.addChild(this._uiLayer, 10);


            // The map property "n" gives the perfect step count. Without it, the value defaults to
            // 10.
            var perfectStepString = map.getProperty("n");
            if (!string.IsNullOrEmpty(perfectStepString))
            {
                this._perfectStep = int.Parse(perfectStepString);
            }
            else
            {
                Debug.LogWarning("Map Properties : np not found.");
                this._perfectStep = 10;
            }

            this._tileCols = new List<PTile>[map.cols];
            // Every column gets a ground tile at row -1, which is why isOutOfMap accepts row -1.
            for (int i = 0; i < map.cols; i++)
            {
                this._tileCols[i] = new List<PTile>();

                PTile tile = new PTGround(new Grid(-1, i));
                this.addTile(tile);
            }
            foreach (var tmxTile in tiles.objects)
            {
                // Objects outside the map or with an unrecognized image yield null and are
                // skipped.
                PTile tile = this.ctTile(tmxTile, map.rows);
                if (tile == null)
                    continue;
                this.addTile(tile);
            }

            // schedule
            this._ticker = new PMapTicker();
            this._view.schedule(this._ticker.tick);

            // This final pass sorts every column after all tiles have been added.
            for (int i = 0; i < map.cols; i++)
            {
                sortTiles(i);
            }

            // This list is created only at the end of load, so it is null while the tiles above
            // are being added.
            this._tmpTiles = new List<PTile>();
        }

        #region Act Tiles
        /// <summary>
        /// The column comes from tile.grid.col without a bounds check, so a column outside the
        /// array throws. The tile's view joins the map view before onAdd is called.
        /// </summary>
        public void addTile(PTile tile, bool sort = true)
        {
            var col = _tileCols[tile.grid.col];
            col.Add(tile);

            this._view.addChild(tile.view);
            tile.onAdd();

            if (sort)
                sortTiles(tile.grid.col);
        }

        /// <summary>
        /// The view is not re-added, because removeTile(tile, false) leaves it under the map view.
        /// </summary>
        public void reAddTile(PTile tile)
        {
            _tmpTiles.Remove(tile);

            var col = _tileCols[tile.grid.col];
            col.Add(tile);

            sortTiles(tile.grid.col);
        }

        /// <summary>
        /// With cleanup, the tile is cleaned and its view removed. Without it, the tile moves to
        /// tmpTiles with its view still shown, where bullets can still hit it and hasActingTiles
        /// still counts it.
        /// </summary>
        public void removeTile(PTile tile, bool isCleanup = true)
        {
            var col = _tileCols[tile.grid.col];
            col.Remove(tile);

            if (isCleanup)
            {
                tile.cleanup();
                this._view.removeChild(tile.view);
            }
            else
            {
                this._tmpTiles.Add(tile);
            }
        }

        /// <summary>
        /// Tiles are sorted by ascending view y, so index 0 is the lowest. List.Sort is unstable,
        /// so tiles at equal y may swap order.
        /// </summary>
        private void sortTiles(int col)
        {
            var tiles = _tileCols[col];
			tiles.Sort(delegate(PTile obj1, PTile obj2) { 
				return obj1.view.positionY.CompareTo(obj2.view.positionY);    // << small -> high
			});
        }

        /// <summary>
        /// The point is in the same space as tile view positions. The result is null when the
        /// point's grid cell is outside the map. Otherwise it is the first tile in that column,
        /// which is the lowest after sorting, whose TileSize rectangle from its anchor-adjusted
        /// origin contains the point.
        /// </summary>
        public PTile findTile(Vector2 position)
        {
            Grid grid = Grid.PixelsToGrid(position);
            if (isOutOfMap(grid))
            {
                return null;
            }

            return this._tileCols[grid.col].Find(t =>
            {
                Vector2 tSize = PMap.TileSize;
                Vector2 tPosition = t.view.position;
                return new Rect(tPosition - t.view.anchorPointInPixels, tSize).Contains(position);
            });
        }

        /// <summary>
        /// The matching works as in findTile, but this returns every match. It returns null rather
        /// than an empty list when the point is outside the map.
        /// </summary>
        public List<PTile> findTiles(Vector2 position)
        {
            Grid grid = Grid.PixelsToGrid(position);
            if (isOutOfMap(grid))
            {
                return null;
            }

            return this._tileCols[grid.col].FindAll(t =>
            {
                Vector2 tSize = PMap.TileSize;
                Vector2 tPosition = t.view.position;
                return new Rect(tPosition - t.view.anchorPointInPixels, tSize).Contains(position);
            });
        }
        #endregion

        #region Create Tile
        private PTile ctTile(CCTMXTile tmx, int mapRows)
        {
            int row = mapRows - 1 - tmx.row;
            int col = tmx.col;
            Grid grid = new Grid(row, col);
            if (isOutOfMap(grid))
            {
                return null;
            }

            PTile tile = null;
            // The image file name picks the tile type. An unmatched name leaves tile null.
            if (tmx.file == "laoshu.png")
            {
                tile = new PTHero(grid);
            }
            else if (tmx.file == "nailao.png")
            {
                tile = new PTEndPoint(grid);
            }
            else if (tmx.file == "mukuai.png")
            {
                tile = new PTWall(grid);
            }
            else if (tmx.file == "tiekuai.png")
            {
                tile = new PTIronBox(grid);
            }
            else if (tmx.file == "xiangzi.png")
            {
                tile = new PTBox(grid);
            }
            else if (tmx.file == "shitou.png")
            {
                tile = new PTIce(grid, false);
            }
            else if (tmx.file == "boliping.png")
            {
                tile = new PTIce(grid, true);
            }
            else if (tmx.file == "longzi.png")
            {
                tile = new PTCage(grid);
            }
            else if (tmx.file == "heidong.png")
            {
                tile = new PTPipe(grid, tmx);
            }
            else if (tmx.file == "zhadan.png")
            {
                tile = new PTBomb(grid, 1);
            }
            else if (tmx.file == "zadan2.png")
            {
                tile = new PTBomb(grid, 2);
            }
            else if (tmx.file == "zzD.png")
            {
                tile = new PTGun(grid, PTGun.kDirection.down, tmx);
            }
            else if (tmx.file == "zzU.png")
            {
                tile = new PTGun(grid, PTGun.kDirection.up, tmx);
            }
            else if (tmx.file == "zzL.png")
            {
                tile = new PTGun(grid, PTGun.kDirection.left, tmx);
            }
            else if (tmx.file == "zzR.png")
            {
                tile = new PTGun(grid, PTGun.kDirection.right, tmx);
            }
            return tile;
        }
        #endregion

        /// <summary>
        /// The ticker is unscheduled, then every column's tiles are cleaned and the lists emptied.
        /// tmpTiles is left as it is.
        /// </summary>
        public void cleanup()
        {
            this._view.unschedule(this._ticker.tick);

            for (int i = 0; i < PMain.Shared.map.tileCols.Length; i++)
            {
                var tiles = PMain.Shared.map.tileCols[i];
                foreach (var tile in tiles)
                {
                    tile.cleanup();
                }
                tiles.Clear();
            }
        }

        #region Is
        public bool isOutOfMap(Grid grid)
        {
            // Valid rows are -1 through rows-1, where row -1 is the ground row. Valid columns are
            // 0 through cols-1.
            return (grid.row < -1 || grid.row > _map.rows - 1 || grid.col < 0 || grid.col > this._map.cols - 1);
        }

        /// <summary>
        /// Tiles marked isToRemove are skipped. Any other tile that is acting or has positive speed
        /// makes the result true. The columns are scanned first, and tmpTiles is checked only when
        /// no column tile matched.
        /// </summary>
        public bool hasActingTiles()
        {
            bool hasActingTiles = false;
            for (int i = 0; i < PMain.Shared.map.tileCols.Length; i++)
            {
                var tiles = PMain.Shared.map.tileCols[i];
                foreach (var tile in tiles)
                {
                    if (tile.isToRemove)
                        continue;

                    if (tile.isActing || tile.curSpeed > 0)
                    {
                        hasActingTiles = true;
                        break;
                    }
                }
                if (hasActingTiles)
                    break;
            }

            if (!hasActingTiles)
            {
                foreach (var tile in _tmpTiles)
                {
                    if (tile.isToRemove)
                        continue;

                    if (tile.isActing || tile.curSpeed > 0)
                    {
                        hasActingTiles = true;
                        break;
                    }
                }
            }

            return hasActingTiles;
        }
        #endregion



    }
}
