/*
 * A pipe tile. When the hero touches it, the hero travels to the exit pipe. The map property tag1
 * equal to 2 marks that exit pipe, which is drawn flipped. Temporary pipe copies on the effects
 * layer frame a timed action chain. The hero shrinks into this pipe, jumps to the exit and moves
 * one tile down out of it. isActing stays true until the hero is back on the map.
 */
using UnityEngine;
using BBGamelib;
namespace valvidor.piggy.carrot.logic.playing
{
public class PTPipe : PTile
{
    bool _isOut;
    public PTPipe(Grid grid, CCTMXTile tile) :base(grid, PTile.kType.pipe)
    {
        var spt = PTUtils.CtImageView("pipe.png", grid);
        _view = spt;
        _view.zOrder = 1;
        int tag1 = 0;
        // If the property is missing or not a number, TryParse leaves tag1 at 0, so the pipe
        // counts as an entry.
        int.TryParse(tile.getProperty("tag1"), out tag1);
        _isOut = tag1 == 2;
        if(_isOut){
            spt.spt.flipY =  true;
        }
    }

    public override bool isMovable{
        get { return false;}}

    override protected void onTileCollidedAfterBreakIce(PTile tile)
    {
        if (tile.type == kType.hero) {
            isActing = true;
                var hero = tile as PTHero;
                var map = PMain.Shared.map;
                var tileHeight = PMap.TileSize.y;
                //find pipeOut
				PTPipe pipeOut = null;
				// Scans every column of the map's tiles; if several exit pipes exist, the last one
				// found is used.
				for (int i = 0; i < map.tileCols.Length; i++)
				{
					foreach(var p in map.tileCols[i])
					{
						if(p is PTPipe && (p as PTPipe)._isOut)
						{
							pipeOut = p as PTPipe;
						}
					}
				}

                // Copies of both pipes are drawn on the effects layer for the duration of the
                // animation and are removed by the callbacks below.
                var pipeClone = PTUtils.CtImageView("pipe.png", grid);
                pipeClone.position = _view.position;
                map.fxLayer.addChild(pipeClone);

                var pipeOutClone = PTUtils.CtImageView("pipe.png", grid);
                pipeOutClone.position = pipeOut.view.position;
                pipeOutClone.spt.flipY = true;
                map.fxLayer.addChild(pipeOutClone);
            // A frozen exit pipe gets the same translucent ice overlay as PTile.onFrozen, so the
            // copy looks like the real tile.
            if(pipeOut.isFrozen){
                var ice = new CCSprite("ice.png");
                ice.opacity = 200;
                ice.scaleX = pipeOutClone.contentSize.x / ice.contentSize.x;
                ice.scaleY = pipeOutClone.contentSize.y / ice.contentSize.y;
                ice.position = pipeOutClone.contentSize / 2;
                pipeOutClone.addChild(ice);
            }

                //hero move into pipeIn
				CCActionFiniteTime a1 = new CCMoveTo(2, pipeClone.position);
				CCActionFiniteTime a2 = new CCScaleTo(2, 0.55f);
				a1 = CCSpawn.Actions(a1, a2);
                //hero move to pipeOut
				CCActionFiniteTime a3 = new CCCallBlock(() => {
                    hero.view.position = pipeOut.view.position;
                    hero.playIdle();
					map.removeTile(hero, false);
                    hero.grid = pipeOut.grid;
                    pipeClone.removeFromParentAndCleanup(true);
				});
                a1 = CCSequence.Actions(a1, a3);
                //hero move out pipeOut
				CCActionFiniteTime a4 = new CCMoveTo(0.6f, pipeOut.view.position - new Vector2(0,tileHeight));
				CCActionFiniteTime a5 = new CCScaleTo(0.3f, 1f);
				a4 = CCSpawn.Actions(a4, a5);
                CCActionFiniteTime a6 = new CCCallBlock(() => {
                    pipeOutClone.removeFromParentAndCleanup(true);
					map.reAddTile(hero);
                    isActing = false;
                });
                // Full chain: enter (2 s), teleport, exit (0.6 s), then re-add the hero and clear
                // isActing.
                CCActionFiniteTime a = CCSequence.Actions(a1, a4, a6);
				hero.view.runAction(a);
        }
    }
}
}
