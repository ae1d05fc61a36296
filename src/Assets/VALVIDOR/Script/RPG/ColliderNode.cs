using System;

namespace VALVIDOR.RPG.Utils
{
    public class ColliderNode
    {
        /// <summary>
        /// 预生成 "ColliderNode" 类 gear 时挂的组件类型（AppDelegate.applicationRunOnceOnBuilding）。
        /// None here: this game hit-tests touches by rectangles (BBUITouchBase, CCLayer) and uses no colliders,
        /// so these gears are plain node gears, as CCFactory's node gears are.
        /// </summary>
        public static Type[] kGearTypes = new Type[0];
    }
}
