/*
 * A fixed gun tile that fires bullets along its facing direction on a repeating timer. The
 * constructor picks the sprite and unit vector for the direction, reads the shot interval and
 * bullet speed from the tile-map properties, primes the timer and schedules tick on the view. Each
 * shot spawns a muzzle particle, a bullet on the map's bullet layer and a sound. A bomb or
 * fireball, once any ice is broken, shatters the gun, and cleanup stops the schedule.
 */
using UnityEngine;

using BBGamelib;
using BBGamelib.scheduler;

namespace valvidor.piggy.carrot.logic.playing
{
    public class PTGun : PTile
    {
        public enum kDirection
        {
            down = 0,
			up,
			left,
			right,
        }




        public PTGun(Grid grid, kDirection direction, CCTMXTile tmx) : base(grid, kType.gun)
        {
            _direction = direction;

            switch (direction)
            {
                case kDirection.down:
                    _view = PTUtils.CtImageView("gun-down.png", grid);
                    _vDirection = Vector2.down;
                    break;

                case kDirection.up:
                    _view = PTUtils.CtImageView("gun-up.png", grid);
                    _vDirection = Vector2.up;
                    break;

                case kDirection.left:
                    _view = PTUtils.CtImageView("gun-left.png", grid);
                    _vDirection = Vector2.left;
                    break;

                case kDirection.right:
                    _view = PTUtils.CtImageView("gun-right.png", grid);
                    _vDirection = Vector2.right;
                    break;
            }

            _view.zOrder = 1;

            int n = 4;
            // TryParse sets n to 0 when the property is absent or not a number, which overwrites
            // the 4 above, so the next line restores 4; negative values pass through unchanged.
            int.TryParse(tmx.getProperty("n"), out n);
            _interval = (n == 0) ? 4 : n;


            int m = 100;
            int.TryParse(tmx.getProperty("m"), out m);
            _bulletSpeed = (m == 0) ? 100 : m;

            // Primes the timer so the first shot comes about one second into play. For example,
            // n=4 gives _elapsed=3.
            _elapsed = Mathf.Max(0, _interval - 1);

            _view.schedule(tick);
        }

        public override void cleanup()
        {
            base.cleanup();
            // Without this, the scheduled tick would keep firing after the tile is gone.
            _view.unschedule(tick);
        }


        public override bool isMovable
        {
            get { return false; }
        }

        protected override void onBombedAfterBreakIce(PTBomb bomb)
        {
            breakTile();
        }

        protected override void onFireballAfterBreakIce()
        {
            breakTile();
        }

        private void breakTile()
        {
            SimpleAudioEngine.sharedEngine.playEffect("Sounds/break-stone");
            PTFxBreak.BreakStone(view.parent, view.position + new Vector2(0, view.contentSize.y / 2));
            // Only flags the tile; removal happens wherever isToRemove is checked.
            isToRemove = true;
        }


        private void tick(float dt)
        {
            // Returning early also stops _elapsed from advancing, so the countdown pauses before
            // the start, after the finish and while frozen.
            if (PMain.Shared.session.isGameFinished || !PMain.Shared.session.isGameStart || _isFrozen)
                return;

            if (_elapsed < _interval)
            {
                _elapsed += dt;
            }
            else
            {
                // Any overshoot is dropped, and the firing tick adds no dt, so each real period is
                // slightly longer than _interval.
                _elapsed = 0;

                CC3Particle eff = new CC3Particle("Prefabs/GunFire");
                // The spawn point is the view's vertical middle, pushed half a tile width along
                // the firing direction to the barrel's edge.
                eff.position = view.position + new Vector2(0, view.contentSize.y / 2) + _vDirection * PMap.TileWidth / 2;
                eff.play();
                PMain.Shared.map.fxLayer.addChild(eff);

                // Turns the effect to face the shot, with right as 0 degrees.
                switch (_direction)
                {
                    case kDirection.down:
                        eff.rotationZ = 90;
                        break;

                    case kDirection.up:
                        eff.rotationZ = -90;
                        break;

                    case kDirection.left:
                        eff.rotationZ = -180;
                        break;

                    case kDirection.right:
                        eff.rotationZ = 0;
                        break;
                }

                // The gun keeps no reference; the bullet lives only in bulletLayer.
                PBullet bullet = new PBullet(_vDirection, _bulletSpeed);
                bullet.view.position = view.position + new Vector2(0, view.contentSize.y / 2) + _vDirection * PMap.TileWidth / 2;
                PMain.Shared.map.bulletLayer.addChild(bullet.view);



                SimpleAudioEngine.sharedEngine.playEffect("Sounds/cannon-fire");
            }
        }





		private kDirection _direction;
		private Vector2 _vDirection;
		/// <summary>
		/// Seconds between shots, compared against _elapsed, which gathers tick dt.
		/// </summary>
		private float _interval;
		private float _bulletSpeed;
		private float _elapsed;
	}
}
