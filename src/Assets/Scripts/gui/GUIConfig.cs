/*
 * Holds one global flag, which GUILevelsDialog.open reads to choose its item bar.
 */
namespace valvidor.piggy.carrot.gui
{
	public static class GUIConfig
	{
		public static bool HasIap;
	}
}
