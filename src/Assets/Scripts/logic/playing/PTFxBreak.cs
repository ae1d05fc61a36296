/*
 * Spawns a burst of debris sprites at a point on a node. Each sprite flies a random distance in a
 * random direction and then removes itself. The four Break methods differ only in image set and
 * piece count.
 */
using System;
using UnityEngine;

using BBGamelib;

namespace valvidor.piggy.carrot.logic.playing
{
    public class PTFxBreak : CCNode
    {
        public PTFxBreak() {
           
        }

        public static void BreakStone(CCNode view, Vector2 position) {
            StartFx(view, position, "stone_{0}.png", 3, 6, 120, 0.5f);
        }

        public static void BreakBrick(CCNode view, Vector2 position) {
            StartFx(view, position, "brick_{0}.png", 7, 6, 120, 0.5f);
        }

        public static void BreakWood(CCNode view, Vector2 position) {
            StartFx(view, position, "wood_{0}.png", 3, 10, 120, 0.5f);
        }

        public static void BreakIce(CCNode view, Vector2 position) {
            StartFx(view, position, "ice_{0}.png", 4, 8, 120, 0.5f);
        }



        /// <summary>
        /// The integer Random.Range excludes its upper bound, so images 1 to fileNum are used. Each
        /// piece travels between minRange and range plus minRange over duration seconds; with the
        /// callers' values that is 20 to 140.
        /// </summary>
        public static void StartFx(CCNode view, Vector2 position, string fileFmt, int fileNum, int pieceNum, float range, float duration) {
            float minRange = 20;

            for (int i=0; i<pieceNum; i++) {
                int num = UnityEngine.Random.Range(1, 1 + fileNum);
                CCSprite sprite = new CCSprite(string.Format(fileFmt, num));
                sprite.position = position;
                sprite.rotation = UnityEngine.Random.Range(0, 360);
                // int.MaxValue draws the debris above every other child of the view.
                view.addChild(sprite, int.MaxValue);

                float randomRange = UnityEngine.Random.Range(0, range) + minRange;
                float radian = UnityEngine.Random.Range(0, 360) * Mathf.Deg2Rad;
                float dx = randomRange * Mathf.Cos(radian);
                float dy = randomRange * Mathf.Sin(radian);
                CCMoveBy move = new CCMoveBy(duration, new Vector2(dx, dy));
                CCRemove remove = new CCRemove();
                CCActionFiniteTime action = CCSequence.Actions(move, remove);
                sprite.runAction(action);
            }
        }
    }
}
