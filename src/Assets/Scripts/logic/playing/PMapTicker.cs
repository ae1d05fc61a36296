/*
 * Advances falling tiles once per frame. For each movable tile it finds the tile just below,
 * speeds the tile up, limits its drop so it lands on that tile or stops at y=0, and carries along
 * the movable tiles after it in the same column. Tiles that land while moving are queued and
 * notified only after every column has been moved; then tiles flagged for removal are dropped. A
 * hero falling into a cage, or any tile falling onto an unshielded hero, ends the game, and a hero
 * squashed below 0.1 scale opens the game-over popup.
 */
using System.Collections.Generic;
using UnityEngine;

using BBGamelib;
using VALVIDOR.Shared;

namespace valvidor.piggy.carrot.logic.playing
{
    public class PMapTicker {
        /// <summary>
        /// Added to a falling tile's speed as 640*dt each tick. At dt 0.016 that adds 10.24, so a
        /// tile starting at rest moves 0 on its first tick and about 0.16 on its second.
        /// </summary>
        const float RoleDropAcceleration = 640f;
        /// <summary>
        /// Gap between a falling tile and an unshielded hero below it at which the hero's scaleY is
        /// set to the gap divided by the tile height.
        /// </summary>
        const float Role_Touch_Distance = 90f;

        /// <summary>
        /// Pairs of a landing tile and the tile it landed on. The list is cleared each tick and
        /// dispatched only after all columns have been moved.
        /// </summary>
        List<PTile[]> _collisions = new List<PTile[]>();

        public PMapTicker() {
        }
        
        public void tick(float dt) {
            if (!PMain.Shared.session.isGameStart)
                return;
            
            Vector2 tileSize = PMap.TileSize;
            _collisions.Clear();
            for (int i=0; i<PMain.Shared.map.tileCols.Length; i++) {
                List<PTile> colTiles = PMain.Shared.map.tileCols[i];
                for (int j=0; j<colTiles.Count; j++) {
                    PTile tile = colTiles[j];
                    if (tile.isToRemove || !tile.isMovable)
                        continue;
                    
                    // A hero squashed by the branch further down reaches this check on a later
                    // tick. The early return makes removal and the popup happen once.
                    if (tile.type == PTile.kType.hero && tile.view.scaleY < 0.1f) {
                        CCDebug.Log( "GameOver0" );
                        tile.isToRemove = true;
                        PMain.Shared.popGameover();
                        cleanToRemoves(); // else the falling tile still finds the squashed hero and opens the popup again
                        return;
                    }
                    
                    // Probes one unit under the tile's position for the tile it rests on or falls
                    // toward. Null means nothing is below, so the tile free-falls.
                    PTile colTile = PMain.Shared.map.findTile(tile.view.position + new Vector2(0, -1));
                    float curSpeed = tile.curSpeed;
                    float delta = dt * curSpeed;
                    bool hasCollision = false;
                    if (colTile != null) {
                        // Vertical gap to the tile below; every branch limits delta against it.
                        float dy = tile.view.positionY - colTile.view.positionY;
                        if (tile.type == PTile.kType.hero && colTile.type == PTile.kType.cage && !colTile.isFrozen) {
                            PMain.Shared.finishGame();
                            
                            curSpeed += RoleDropAcceleration * dt;
                            // Keeps the hero at least one unit above the cage and never moves it
                            // upward. With dy 5 and delta 8, the drop is 4.
                            delta = Mathf.Max(0, Mathf.Min(dy - 1, delta));
                            
                            
                            if( FloatUtils.ES( dy, delta ) || FloatUtils.ES( dy, 2 ) ){
                                CCDebug.Log( "GameOver1" );
                                onRoleEnterCage(tile, colTile);
                            }
                        } else if (colTile.type == PTile.kType.hero && !((PTHero)colTile).hasShield) {
                            curSpeed += RoleDropAcceleration * dt; //加快下降速度
							// finishGame runs only on the first such tick; later ticks keep
							// speeding the tile onto the hero.
							if(!PMain.Shared.session.isGameFinished)
                            	PMain.Shared.finishGame(); //结束游戏
                            
                            if( FloatUtils.ES( dy, delta ) ){
                                CCDebug.Log( "GameOver2" );
                                colTile.isToRemove = true;
                                PMain.Shared.popGameover();
                            }
                            else if( FloatUtils.ES( dy, Role_Touch_Distance) ){

                                // Squashes the hero in proportion to the remaining gap. Once
                                // scaleY drops under 0.1, the hero check at the top of the loop
                                // ends the game.
                                colTile.view.scaleY = dy / tileSize.y;
                            }
                        } else {
                            // Stops the tile one tile height above the tile below. For example, dy
                            // 150 with a tile height of 100 allows at most 50. A pipe below stops
                            // the tile at once.
                            delta = Mathf.Min(dy - tileSize.y, delta);
                            if (colTile.type == PTile.kType.pipe)
                                delta = 0;
                            curSpeed = 0;                            

                            // Rounding to three decimals makes a tiny leftover speed count as
                            // stopped. A collision is recorded only while the tile still had
                            // speed, and since speed becomes 0 below, only on the landing tick.
                            tile.curSpeed = Mathf.Round(tile.curSpeed * 1000) / 1000;
                    
                            
                            if (tile.curSpeed > 0) {
                                // Takes the grid cell from a point half a tile above the tile's
                                // position.
                                tile.grid = Grid.PixelsToGrid(tile.view.position + new Vector2(0, tileSize.y / 2));
                                _collisions.Add(new PTile[]{tile, colTile});
                                hasCollision = true;
                            }

                        }
                    } else {
                        // With nothing below, the drop never takes positionY under 0.
                        delta = Mathf.Min(tile.view.positionY, delta);
                        curSpeed += RoleDropAcceleration * dt;
                        
                    }
                    tile.curSpeed = curSpeed;
                    // Truncates to five decimals. A step of 0.00001 or less is skipped unless a
                    // collision must still be applied.
                    delta = Mathf.Floor(delta * 100000) / 100000;
                    if (Mathf.Abs( delta ) > 0.00001f || hasCollision) {
                        tile.view.positionY -= delta;
                        
                        // Movable tiles after this one in the column move by the same delta and
                        // take its speed, up to the first non-movable tile. This advances j, so
                        // those tiles are not processed again this tick.
                        for (j++; j<colTiles.Count; j++) {
                            PTile tile2 = colTiles[j];
                            if (tile2.isMovable) {
                                tile2.view.positionY -= delta;
                                tile2.curSpeed = curSpeed;
                            } else {
                                break;
                            }
                        }

                    }
                }
            }
            
            // Both tiles get onTileCollided, each with the other as argument, and only the falling
            // tile plays the drop animation.
            foreach (PTile[] collisions in _collisions) {
                collisions[0].onTileCollided(collisions[1]);
                collisions[1].onTileCollided(collisions[0]);
                
                PTUtils.PlayDropDownAnime(collisions[0].view);
            }			
            
            cleanToRemoves();
        }



        
        /// <summary>
        /// Copies each column to an array first, because removeTile is called inside the loop and
        /// changes the column.
        /// </summary>
        private void cleanToRemoves() {
            for (int i=0; i<PMain.Shared.map.tileCols.Length; i++) {
                List<PTile> colTiles = PMain.Shared.map.tileCols[i];
                PTile[] tiles = colTiles.ToArray();
                foreach (PTile tile in tiles) {
                    if (tile.isToRemove)
                        PMain.Shared.map.removeTile(tile, true);
                }
            }
        }

        /// <summary>
        /// Each shake is 6 rounds of a 0.108 s wiggle that nets zero rotation, then 0.3 s of delay,
        /// done twice, about 1.9 s in all. The hero's shake runs alongside; the popup opens when
        /// the cage's sequence ends.
        /// </summary>
        private void onRoleEnterCage(PTile role, PTile cage) {
            //关卡物体停止动作
            PMain.Shared.map.view.StopTimersForHierarchy();
        	
			//恶搞动作
            CCActionFiniteTime roleShake = new CCRepeat(
                CCSequence.Actions(new CCRotateBy(0.027f , 2.7f), new CCRotateBy(0.054f , -5.4f),  new CCRotateBy(0.027f , 2.7f)),6);

            roleShake = new CCRepeat( CCSequence.ActionWithOneTwo(roleShake, new CCDelayTime(0.3f)), 2);
  
            role.view.runAction(roleShake); 


            CCActionFiniteTime cageShake = new CCRepeat(
                CCSequence.Actions(new CCRotateBy(0.027f , 2.7f), new CCRotateBy(0.054f , -5.4f), new CCRotateBy(0.027f , 2.7f)),6);
            cageShake = new CCRepeat(CCSequence.ActionWithOneTwo(cageShake, new CCDelayTime(0.3f)), 2);


            CCActionFiniteTime callback = new CCCallBlock(PMain.Shared.popGameover);
            CCActionFiniteTime actions = CCSequence.Actions(cageShake,  callback);          

            cage.view.runAction(actions);          
        }
    }
}
