/*
 * Holds the two store screen controllers, built together once in the constructor and exposed
 * read-only; OnClose is the notification name posted when a store screen closes.
 */
using BBGamelib;
using valvidor.piggy.carrot.logic.data;

namespace valvidor.piggy.carrot.logic.store
{
    public class StoreUI
    {
        public const string OnClose = "StoreUI.OnClose";

        public readonly StoreUIPowerupsAndLeaves storeUIPowerupsAndLeaves;

        public readonly StoreUIEnergys storeUIEnergys;

        public StoreUI()
        {
            this.storeUIPowerupsAndLeaves = new StoreUIPowerupsAndLeaves();
            this.storeUIEnergys = new StoreUIEnergys();
        }
    }
}
