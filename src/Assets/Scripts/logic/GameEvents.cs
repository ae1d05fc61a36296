/*
 * Notification names that the store screen posts when leaves or powerups change.
 */
namespace valvidor.piggy.carrot.logic
{
	public class GameEvents
	{
		public const string EnergyChanged = "EnergyChanged";
		public const string LeavesChanged = "LeavesChanged";
		public const string PowerupChanged = "PowerupChanged";

		public GameEvents()
		{

		}
	}
}
