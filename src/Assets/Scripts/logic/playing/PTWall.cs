/*
 * A wall that never moves and breaks under a bomb or fireball, with the stone sound and a brick
 * shatter effect. Collisions use PTile's empty hook and do nothing.
 */
using UnityEngine;
using BBGamelib;
namespace valvidor.piggy.carrot.logic.playing
{
public class PTWall : PTile
{
	public PTWall (Grid grid) : base(grid, PTile.kType.wall)
	{
        _view = PTUtils.CtImageView("wall.png", grid);
        _view.zOrder = 1;
	}
    
	public override bool isMovable {
		get {
			return false;
		}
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
        // Sound and effect are placed at the view's vertical middle, because the view is anchored
        // at its bottom.
        SimpleAudioEngine.sharedEngine.playEffect("Sounds/break-stone");
        PTFxBreak.BreakBrick(view.parent, view.position + new Vector2(0, view.contentSize.y / 2));
        isToRemove = true;
    }
}
}
