/*
 * An ice tile that takes two hits to break. It starts either whole or already cracked. A collision
 * on a whole tile swaps in the cracked image, and a collision on a cracked one breaks it. A bomb
 * or fireball breaks it straight away. Breaking plays the sound and the shatter effect and marks
 * the tile for removal.
 */
using UnityEngine;
using BBGamelib;
namespace valvidor.piggy.carrot.logic.playing
{
public class PTIce : PTDynamic
{
    CCSprite _spt;
    bool _isToBreak;
    public PTIce(Grid grid, bool isToBreak) : base (grid, PTile.kType.ice)
    {
        CCSprite spt = null;
        if (isToBreak) {
            spt = new CCSprite("tile-ice-b.png");
        }
        else {
            spt = new CCSprite("tile-ice.png");
        }
        // Scales the sprite so its width matches one tile width, whatever the size of the source
        // image.
        spt.scale = PMap.TileWidth / spt.contentSize.x;
        spt.position = PMap.TileSize / 2f;

        CCNode parentView = new CCNode();
        parentView.contentSize = PMap.TileSize;
        parentView.anchorPoint = new Vector2(0.5f, 0f);
        // Cell centre moved down by half a tile width, so the bottom-centre anchor lands on the
        // cell's lower edge.
        parentView.position = Grid.GridCenterToPixels(grid) - new Vector2(0, PMap.TileWidth / 2);
        parentView.addChild(spt);
        parentView.zOrder = 1;
        _spt = spt;
        _view = parentView;
        _isToBreak = isToBreak;
    }

    override protected void onTileCollidedAfterBreakIce(PTile tile)
    {
        if (_isToBreak) {
            breakTile();
        }
        else {
            _isToBreak = true;
            // Fetches the cracked frame by name from the shared frame cache and shows it on the
            // same sprite, keeping its scale and position.
            _spt.displayedFrame = (CCSpriteFrameCache.sharedSpriteFrameCache.spriteFrameByName("tile-ice-b.png"));
        }
    }

    override protected void playTouchSound()
    {
        SimpleAudioEngine.sharedEngine.playEffect("Sounds/se-touchice");
    }
    
    override protected void onBombedAfterBreakIce(PTBomb bomb)
    {
        breakTile();
    }

    override protected void onFireballAfterBreakIce()
    {
        breakTile();
    }

    void breakTile()
    {
        SimpleAudioEngine.sharedEngine.playEffect("Sounds/break-ice");
        PTFxBreak.BreakIce(view.parent, view.position + new Vector2(0, view.contentSize.y / 2));
        // Once this is set, every gated event handler in PTile returns early, so the tile cannot
        // break twice.
        isToRemove = true;
    }
}
}
