/*
 * A breakable cage tile, set up like the box but drawn at zOrder 3; the bomb and fireball hooks
 * share one routine that plays the wood-break sound and effect and flags the tile for removal.
 */
using BBGamelib;
using UnityEngine;

namespace valvidor.piggy.carrot.logic.playing
{
    /// <summary>
    /// Cage that breaks when hit by a bomb or a fire ball.
    /// </summary>
    public class PTCage : PTDynamic
    {
        public PTCage(Grid grid) : base(grid, kType.cage)
        {
            _view = PTUtils.CtImageView("cage.png", grid);
            _view.zOrder = 3;
        }

        protected override void onBombedAfterBreakIce(PTBomb bomb)
        {
            breakTile();
        }

        protected override void onFireballAfterBreakIce()
        {
            breakTile();
        }

        void breakTile()
        {
            SimpleAudioEngine.sharedEngine.playEffect("Sounds/break-wood");
            // The effect sits half the view's height above the view's position.
            PTFxBreak.BreakWood(view.parent, view.position + new Vector2(0, view.contentSize.y / 2));
            isToRemove = true;
        }
    }
}
