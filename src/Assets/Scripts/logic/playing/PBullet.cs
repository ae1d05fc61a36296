/*
 * A sprite bullet that moves itself every frame along a fixed direction and reads shared game
 * state through PMain.Shared. Each frame it is removed once its rectangle no longer meets the
 * window. While the session is not finished, it also tests bullet-collidable tiles, first in the
 * map columns and then in the map's temporary tiles. On the first overlap it notifies the tile,
 * plays a hit particle and sound, and removes itself.
 */
using BBGamelib;
using BBGamelib.scheduler;

using UnityEngine;

namespace valvidor.piggy.carrot.logic.playing
{
    public class PBullet 
    {
        public readonly CCNode view;
        private readonly Vector2 _direction;
        private readonly float _speed;

        public PBullet(Vector2 direction, float speed)
        {
            view = new CCSprite("bullet.png");
            _direction = direction;
            // The speed is scaled by 119.8/120, so a speed of 120 becomes 119.8 units per second.
            _speed = speed * 119.8f / 120f;
            // The update is scheduled on the view node, so movement and collision run for as long
            // as that node's schedule runs.
            view.schedule(update);
        }

        private void update(float dt)
        {
            // The direction is not normalized here, so its length multiplies the speed.
            view.position += _direction*_speed*dt;

            // The rectangle used for the window test is 4 units smaller than the scaled sprite on
            // each axis.
            Vector2 bulletSize = view.contentSize * view.scale - Vector2.one * 4;

            // 碰撞墙壁
            Vector2 windowSize = CCDirector.sharedDirector.winSize;
            Rect winRect = new Rect(Vector2.zero, windowSize);
            var pos = view.convertToWorldSpace(view.contentSize / 2);
            // Two parent-space points are converted and subtracted, which cancels the translation
            // and leaves only the world-scaled size.
            var size = view.parent.convertToWorldSpace(bulletSize) - view.parent.convertToWorldSpace(Vector2.zero);
            Rect bulletRect = new Rect(pos - size / 2, size);
            if (!PUtils.RectIntersect(bulletRect, winRect))
            {
                view.removeFromParent();
                return;
            }

            // After the game ends, bullets keep flying and leaving the screen but no longer hit
            // tiles.
            if (PMain.Shared.session.isGameFinished)
                return;

            // 碰撞障碍物
            foreach (var col in PMain.Shared.map.tileCols)
            {
                foreach (var tile in col)
                {
                    if (!tile.isBulletCollidable)
                        continue;
                    // The tile's centre is taken half its height above its position. The hit
                    // radius is the sum of both half widths minus 8. For example, a 120-wide tile
                    // and a 40-wide bullet hit when they are closer than 72.
                    float dis = Vector2.Distance(tile.view.position + new Vector2(0, tile.view.contentSize.y / 2), view.position);
                    float minDis = tile.view.contentSize.x / 2 + view.contentSize.x / 2 - 8;
                    if (dis < minDis)
                    {
                        onCollide(tile);
                        return;
                    }
                }
            }

            // Tiles parked in tmpTiles by PMap.removeTile(tile, false) can still be hit.
            foreach (var tile in PMain.Shared.map.tmpTiles)
            {
                if (!tile.isBulletCollidable)
                    continue;
                float dis = Vector2.Distance(tile.view.position + new Vector2(0, tile.view.contentSize.y / 2), view.position);
                float minDis = tile.view.contentSize.x / 2 + view.contentSize.x / 2 - 8;
                if (dis < minDis)
                {
                    onCollide(tile);
                    return;
                }
            }
        }

        private void onCollide(PTile tile)
        {
            tile.onBulletCollided(this);

            var pos = view.position;
            CC3Particle prefab = new CC3Particle("prefabs/BulletHit");
            // The hit point is in map-view space, so it is converted to world space because the
            // particle is added to PMain rather than to the map.
            prefab.position = PMain.Shared.map.view.convertToWorldSpace(pos);
            prefab.setUnityLayerRecursively("Fx");
            prefab.play();
            PMain.Shared.addChild(prefab);

            SimpleAudioEngine.sharedEngine.playEffect("Sounds/fireballHit");

            view.removeFromParent();
        }


    }
}
