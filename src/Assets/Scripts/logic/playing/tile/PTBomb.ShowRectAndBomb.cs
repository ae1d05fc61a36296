using BBGamelib;

namespace valvidor.piggy.carrot.logic.playing
{
    public partial class PTBomb
    {
        // showRect's fade in (0.3s) and fade to 180 (0.6s).
        const float kShowRectDuration = 0.3f + 0.6f;

        /// <summary>
        /// Shows the bomb's range, then goes off once the range has faded in. Only once: showRect sets _isToBomb.
        /// </summary>
        void showRectAndBomb()
        {
            if (_isToBomb)
                return;
            showRect();
            // The bomb fires after the range has fully faded in, 0.3 + 0.6 = 0.9 seconds.
            CCActionFiniteTime actionDelay = new CCDelayTime(kShowRectDuration);
            CCActionFiniteTime actionBomb = new CCCallBlock(bomb);
            _view.runAction(CCSequence.Actions(actionDelay, actionBomb));
        }
    }
}
