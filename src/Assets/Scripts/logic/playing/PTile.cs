/*
 * Abstract base for every map tile. It holds the grid cell, the type and the view node. The public
 * event handlers for collision, fireball, bullet and bomb all pass through the same gate. A tile
 * marked for removal ignores the event. A frozen tile spends the event on breaking its ice.
 * Otherwise the matching protected AfterBreakIce hook runs, which subclasses override for their
 * own reaction. Freezing adds a translucent ice sprite stretched over the view.
 */
using UnityEngine;
using BBGamelib;
namespace valvidor.piggy.carrot.logic.playing
{
public abstract class PTile
{
    protected Grid _grid;
    kType _type;
    /// <summary>
    /// Subclasses must assign this in their constructor, because the ice and break code reads its
    /// size, position and parent.
    /// </summary>
    protected CCNode _view;
    protected bool _isFrozen;
    protected CCSprite _ice;
    /// <summary>
    /// Set by subclasses when they break; after that the gated handlers and onFrozen do nothing.
    /// </summary>
    public bool isToRemove;
    public float curSpeed;
    /// <summary>
    /// True while the tile runs a multi-step action such as the pipe's hero transfer.
    /// </summary>
    public bool isActing;
	public abstract bool isMovable
	{
		get;
	}

    public PTile(Grid grid, kType type)
    {
        _grid = grid;
        _type = type;
    }

    public Grid grid{
        set{ _grid = value;}
        get{ return _grid;}}

    public kType type{
        get{ return _type;}}

    public CCNode view{
        get{ return _view; }}

    public virtual bool isFrozen{
        get{ return _isFrozen; }}

    public virtual void onAdd()
    {
    }

    public virtual void cleanup()
    {}

    public virtual bool isTileCollidable{
        get { return true; }}
    public virtual void onTileCollided(PTile tile)
    {
        if (isToRemove) {
            return;
        }

        // A frozen tile takes the whole hit: the ice breaks and the subclass hook does not run for
        // this event.
        if (_isFrozen) {
            breakIce();
            return;
        }
        
        onTileCollidedAfterBreakIce(tile);

    }

    virtual protected void onTileCollidedAfterBreakIce(PTile tile){}

    public virtual void onFireball()
    {
        if (isToRemove) {
            return;
        }

        if (_isFrozen) {
            breakIce();
            return;
        }

        onFireballAfterBreakIce();
    }

    virtual protected void onFireballAfterBreakIce()
    {}

    public virtual void onFrozen()
    {
        if (isToRemove) {
            return;
        }

        // Freezing an already frozen tile is ignored, so at most one ice overlay exists.
        if (_isFrozen == false) {
            _isFrozen = true;
            _ice = new CCSprite("ice.png");
            _ice.opacity = 200;
            // Stretches the ice to the view on each axis; for example, a 64x64 view and a 128x128
            // ice image give scaleX and scaleY of 0.5.
            _ice.scaleX = _view.contentSize.x / _ice.contentSize.x;
            _ice.scaleY = _view.contentSize.y / _ice.contentSize.y;
            // Centres the overlay inside the view's own content area.
            _ice.position = _view.contentSize/2;
            _view.addChild(_ice);
        }
    }

    /// <summary>
    /// Defaults to false, so bullets only reach tiles that override this.
    /// </summary>
    public virtual bool isBulletCollidable{
        get { return false; }}

    public virtual void onBulletCollided(PBullet bullet)
    {
        if (isToRemove) {
            return;
        }

        if (_isFrozen) {
            this.breakIce();
            return;
        }

        onBulletCollidedAfterBreakIce(bullet);
    }

    virtual protected void onBulletCollidedAfterBreakIce(PBullet bullet)
    {}

    public virtual void onBombed(PTBomb bomb)
    {
        if (isToRemove) {
            return;
        }

        if (_isFrozen) {
            breakIce();
            return;
        }

        onBombedAfterBreakIce(bomb);
    }

    virtual protected void onBombedAfterBreakIce(PTBomb bomb)
    {}

    public virtual bool isBlockLaser{
        get { return false; }}

    public virtual void onLasered()
    {
       
    }

    public virtual void onTouched()
    {
       
    }

    /// <summary>
    /// Does nothing when the tile is not frozen. Otherwise it clears the flag, plays the shatter at
    /// the view's middle and detaches the overlay.
    /// </summary>
    public virtual void breakIce()
    {
        if (_isFrozen) {
            _isFrozen = false;
            PTFxBreak.BreakIce(view.parent, view.position + new Vector2(0, view.contentSize.y / 2));
            SimpleAudioEngine.sharedEngine.playEffect("Sounds/break-ice");
            if (_ice != null) {
                _ice.removeFromParent();
                _ice = null;
            }
        }

    }

    /// <summary>
    /// Tile kinds passed to the base constructor; the pipe code uses them to recognise the hero.
    /// </summary>
    public enum kType
    {
        none,
        hero,
        combo,
        endPoint,
        wall,
        cage,
        box,
        pipe,
        grond,
        ice,
        ironBox,
        bomb,
        gun
    }
}
}
