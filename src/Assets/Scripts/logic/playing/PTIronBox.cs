/*
 * A movable iron box that only a fireball breaks. Collisions and bombs fall through to PTile's
 * empty hooks, and breaking plays the stone sound and effect.
 */
using UnityEngine;
using BBGamelib;
namespace valvidor.piggy.carrot.logic.playing
{
public class PTIronBox : PTile
{
	public PTIronBox (Grid grid) : base(grid, PTile.kType.ironBox)
	{
        _view = PTUtils.CtImageView("iron-box.png", grid);
        _view.zOrder = 1;
	}
    
	public override bool isMovable {
		get {
			return true;
		}
	}

    override protected void onFireballAfterBreakIce()
    {
        breakTile();
    }

    void breakTile()
    {
        SimpleAudioEngine.sharedEngine.playEffect("Sounds/break-stone");
        PTFxBreak.BreakStone(view.parent, view.position + new Vector2(0, view.contentSize.y / 2));
        isToRemove = true;
    }
}
}
