using System.Collections.Generic;
using UnityEngine;

namespace valvidor.piggy.carrot.gui.store
{
	/// <summary>
	/// The store screen. Its animator goes to the state of each trigger the logic sets
	/// (the energy loading state carries its trigger's name, GoEnergyLoading); each state shows its pane,
	/// and StoreClose hides the store.
	/// </summary>
	public class GUIStore : MonoBehaviour
	{
		static readonly Dictionary<string, string> TriggerStates = new Dictionary<string, string>
		{
			{ "GoProcessing", "StoreLeafProcessing" },
			{ "GoLeafOpening", "StoreLeafOpening" },
			{ "GoPowerupsOpening", "StorePowerupsOpening" },
			{ "GoEnergyLoading", "GoEnergyLoading" },
			{ "GoEnergyDialog", "StoreEnergyDialog" },
		};

		public Animator Animator;
		public GUIStoreEnergyDialog EnergyDialog;
		public GUIStorePowerupsAndLeaves PowerupsAndLeavesDialog;

		void Update()
		{
			foreach (KeyValuePair<string, string> kv in TriggerStates)
			{
				if (Animator.GetBool(kv.Key))
				{
					Animator.ResetTrigger(kv.Key);
					Animator.Play(kv.Value);
				}
			}

			AnimatorStateInfo state = Animator.GetCurrentAnimatorStateInfo(0);
			if (state.IsName("StoreClose"))
			{
				gameObject.SetActive(false);
				return;
			}
			// what each state shows.
			bool isEnergy = state.IsName("StoreEnergyOpening") || state.IsName("GoEnergyLoading") || state.IsName("StoreEnergyDialog");
			EnergyDialog.gameObject.SetActive(isEnergy);
			EnergyDialog.Processing.gameObject.SetActive(state.IsName("GoEnergyLoading"));
			EnergyDialog.BuyEnergy.gameObject.SetActive(state.IsName("StoreEnergyDialog"));
			PowerupsAndLeavesDialog.gameObject.SetActive(!isEnergy);
			PowerupsAndLeavesDialog.BuyLeafsProcessing.gameObject.SetActive(state.IsName("StoreLeafProcessing"));
			PowerupsAndLeavesDialog.BuyLeafs.gameObject.SetActive(state.IsName("StoreLeafOpening"));
			PowerupsAndLeavesDialog.BuyPowerups.gameObject.SetActive(state.IsName("StorePowerupsOpening"));
		}
	}
}
