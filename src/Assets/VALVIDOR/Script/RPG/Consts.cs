/*
 * Holds game constants; here only the four powerup kinds, as a nested enum.
 */
namespace VALVIDOR.RPG.Utils
{
    public class Consts
    {
        /// <summary>
        /// 道具种类
        /// </summary>
        public enum PowerupKind
        {
            fireball,
            wood,
            shield,
            frost,
        }
    }
}
