/*
 * A wooden box typed as kType.box that breaks under a bomb or fireball, with its own sound and
 * effect. Collisions fall through to the inherited hook.
 */
using UnityEngine;
using BBGamelib;
namespace valvidor.piggy.carrot.logic.playing
{
public class PTWood : PTDynamic
{
	public PTWood (Grid grid) : base(grid, PTile.kType.box)
	{
        _view = PTUtils.CtImageView("wall-wood.png", grid);
        _view.zOrder = 1;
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
        SimpleAudioEngine.sharedEngine.playEffect("Sounds/break-wood");
        PTFxBreak.BreakWood(view.parent, view.position + new Vector2(0, view.contentSize.y / 2));
        isToRemove = true;
    }
}
}
