/*
 * Runs the popup that lists the items just received, one row per item kind, each row an image with
 * its count text. Awake puts every count text under its row image, puts the animator in the closed
 * state and hides every row through reset(); nothing here shows a row again. open() activates the
 * popup and plays the open state, and Update sends the "again" state back to open once its clip
 * has played through. close() plays the close state and then deactivates the popup.
 */
using UnityEngine;
using UnityEngine.UI;

namespace valvidor.piggy.carrot.gui
{
	/// <summary>
	/// The "you got N items" popup (animator states GotItemsClose, GotItemsOpen, GotItemsAgain).
	/// </summary>
	public class GUIGotItems : MonoBehaviour
	{
		public Image ItemFireball;
		public Image ItemWoood;
		public Image ItemShield;
		public Image ItemFrost;
		public Image ItemPowerups;
		public Image ItemLeaves;
		public Image ItemEnergy;
		public Text TextFireball;
		public Text TextWood;
		public Text TextShield;
		public Text TextFrost;
		public Text TextPowerups;
		public Text TextLeaves;
		public Text TextEnergy;
		public Button BtnDone;
		public Animator Animator;

		void Awake()
		{
			// each count sits in its item's row, and shows with it.
			TextFireball.transform.SetParent(ItemFireball.transform, false);
			// Passing false keeps each text's local position, rotation and scale, so it is laid
			// out relative to its new parent row instead of keeping its world position.
			TextWood.transform.SetParent(ItemWoood.transform, false);
			TextShield.transform.SetParent(ItemShield.transform, false);
			TextFrost.transform.SetParent(ItemFrost.transform, false);
			TextPowerups.transform.SetParent(ItemPowerups.transform, false);
			TextLeaves.transform.SetParent(ItemLeaves.transform, false);
			TextEnergy.transform.SetParent(ItemEnergy.transform, false);

			// Awake starts the animator in the closed state, so the popup begins closed and
			// nothing plays until open() or another state is played.
			Animator.Play("GotItemsClose");
			reset();
		}

		/// <summary>
		/// Update runs only while the popup is active. A normalizedTime of 1 or more means the
		/// state's clip has played at least once in full, so a looping "again" clip is also cut
		/// after its first pass.
		/// </summary>
		void Update()
		{
			// the "again" bounce ends in the open state once its clip has played.
			if (Animator.GetCurrentAnimatorStateInfo(0).IsName("GotItemsAgain") && Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1)
			{
				Animator.Play("GotItemsOpen");
			}
		}

		/// <summary>
		/// reset() hides the rows only; the count texts keep their last values and show again with
		/// their row.
		/// </summary>
		public void reset()
		{
			ItemFireball.gameObject.SetActive(false);
			ItemWoood.gameObject.SetActive(false);
			ItemShield.gameObject.SetActive(false);
			ItemFrost.gameObject.SetActive(false);
			ItemPowerups.gameObject.SetActive(false);
			ItemLeaves.gameObject.SetActive(false);
			ItemEnergy.gameObject.SetActive(false);
		}

		public void open()
		{
			gameObject.SetActive(true);
			Animator.Play("GotItemsOpen");
		}

		/// <summary>
		/// close() does not call reset(), so rows left active are still shown the next time open()
		/// is called.
		/// </summary>
		public void close()
		{
			Animator.Play("GotItemsClose");
			gameObject.SetActive(false);
		}
	}
}
