/*
 * A breakable box tile: the bomb and fireball hooks both call one routine, which plays a
 * wood-break sound and effect and then flags the tile for removal.
 */
using BBGamelib;
using UnityEngine;

namespace valvidor.piggy.carrot.logic.playing
{
    /// <summary>
    /// Box that breaks when hit by a bomb or a fire ball.
    /// </summary>
    public class PTBox : PTDynamic
    {
        public PTBox(Grid grid) : base(grid, kType.box)
        {
            _view = PTUtils.CtImageView("box.png", grid);
            _view.zOrder = 1;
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
            // The effect is placed half the view's height above the view's position, on the same
            // parent.
            PTFxBreak.BreakWood(view.parent, view.position + new Vector2(0, view.contentSize.y / 2));
            // Only sets the flag; the view is not taken off the grid here.
            isToRemove = true;
        }
    }
}
