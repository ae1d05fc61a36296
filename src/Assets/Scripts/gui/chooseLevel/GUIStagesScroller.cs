/*
 * Keeps the stage index within the range of its slots.
 */
using UnityEngine;

namespace valvidor.piggy.carrot.gui.chooseLevel
{
	public class GUIStagesScroller : MonoBehaviour
	{
		public GUIStageSlot[] stageSlots = new GUIStageSlot[2];

		int _stageIndex;

		// the stage scrolled to.
		public int stageIndex
		{
			get { return _stageIndex; }
			// The value is clamped to 0 through Length - 1: with 2 slots, 5 becomes 1 and -1
			// becomes 0. With no slots, it is 0.
			set { _stageIndex = System.Math.Max(0, System.Math.Min(stageSlots.Length - 1, value)); }
		}
	}
}
