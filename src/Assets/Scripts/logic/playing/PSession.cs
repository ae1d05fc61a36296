/*
 * Per-game flags and step count read by ticking, touch and UI code.
 */
namespace valvidor.piggy.carrot.logic.playing
{
    public class PSession
    {
        public bool isGameStart;
        public bool isGameFinished;
        public int stepCount;

        public PSession() {
        }
    }
}
