/*
 * Wraps one node in a new CCScene, since the director presents scenes rather than bare nodes.
 */
using BBGamelib;

namespace VALVIDOR.RPG.Utils
{
    public static class SceneUtils
    {
        /// <summary>
        /// 用一个新的场景包装节点，以便 CCDirector.presentScene
        /// </summary>
        public static CCScene Scene(CCNode layer)
        {
            CCScene scene = new CCScene();
            scene.addChild(layer);
            return scene;
        }
    }
}
