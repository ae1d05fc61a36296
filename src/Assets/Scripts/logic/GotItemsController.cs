/*
 * Queues item grants and shows them one at a time in the shared GotItems popup. AddGotItem appends
 * to a static list and starts PopDialog only when the popup's animator is in its closed state;
 * otherwise the grant waits in the queue. PopDialog takes the head item, shows its row with an "x"
 * count, registers OnBtnDone, and opens the popup or replays its entry animation. Each Done click
 * unregisters itself, then either shows the next queued item or closes the popup.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;

using BBGamelib;
using VALVIDOR.Shared;
using valvidor.piggy.carrot.gui;
using valvidor.piggy.carrot.logic.playing;

namespace valvidor.piggy.carrot.logic
{
	public class GotItemsController
	{
        public enum kPopItemType
        {
            none,
            energy,
            fireball,
            wood,
            shield,
            frost,
            powerups,
            leaves
        }
        class kPopItem
        {
            public kPopItemType type;
            public int num;
        }

        /// <summary>
        /// Static FIFO queue: AddGotItem appends at the tail and PopDialog takes from the head, so
        /// grants show in the order they were added.
        /// </summary>
        static utList<kPopItem> _GotItems = new utList<kPopItem>();

        /// <summary>
        /// The count is only displayed, never checked; for example (shield, 3) shows "x3" on the
        /// shield row.
        /// </summary>
        public static void AddGotItem(kPopItemType type, int num)
        {
            kPopItem item = new kPopItem();
            item.type = type;
            item.num = num;
            _GotItems.DL_APPEND(item);

            // while the popup is open the grant waits for Done (OnBtnDone pops the next).
            if (AppDelegate.appDelegate.gui.GotItems.Animator.GetCurrentAnimatorStateInfo(0).IsName("GotItemsClose"))
                PopDialog();
        }

        static void PopDialog()
        {
            if (_GotItems.head == null)
            {
                return;
            }

            kPopItem item = _GotItems.head.obj;
            // The item is removed before it is shown, so OnBtnDone's empty-queue check sees only
            // the items still waiting.
            _GotItems.DL_DELETE(_GotItems.head);

            var gotItems = AppDelegate.appDelegate.gui.GotItems;
            gotItems.reset();

            if (item.type == kPopItemType.fireball)
            {
                gotItems.ItemFireball.gameObject.SetActive(true);
                gotItems.TextFireball.text = "x" + item.num;
            }
            else if (item.type == kPopItemType.wood)
            {
                gotItems.ItemWoood.gameObject.SetActive(true);
                gotItems.TextWood.text = "x" + item.num;
            }
            else if (item.type == kPopItemType.shield)
            {
                gotItems.ItemShield.gameObject.SetActive(true);
                gotItems.TextShield.text = "x" + item.num;
            }
            else if (item.type == kPopItemType.frost)
            {
                gotItems.ItemFrost.gameObject.SetActive(true);
                gotItems.TextFrost.text = "x" + item.num;
            }
            else if (item.type == kPopItemType.powerups)
            {
                gotItems.ItemPowerups.gameObject.SetActive(true);
                gotItems.TextPowerups.text = "x" + item.num;
            }
            else if (item.type == kPopItemType.leaves)
            {
                gotItems.ItemLeaves.gameObject.SetActive(true);
                gotItems.TextLeaves.text = "x" + item.num;
            }
            else if (item.type == kPopItemType.energy)
            {
                gotItems.ItemEnergy.gameObject.SetActive(true);
                gotItems.TextEnergy.text = "x" + item.num;
            }
            else
            {
                // Reached for kPopItemType.none, where no item row is activated.
                gotItems.TextLeaves.text = " ";
            }
            
            // Paired with the RemoveListener at the start of OnBtnDone, so each Done click handles
            // exactly one shown item.
            gotItems.BtnDone.onClick.AddListener(OnBtnDone);

            // Closed means a fresh open; already open means Done chained to the next item, so the
            // "again" animation replays instead.
            if (gotItems.Animator.GetCurrentAnimatorStateInfo(0).IsName("GotItemsClose"))
            {
                gotItems.open();
            }
            else if (gotItems.Animator.GetCurrentAnimatorStateInfo(0).IsName("GotItemsOpen"))
            {
                gotItems.Animator.Play("GotItemsAgain");
            }
        }

        static void OnBtnDone()
        {
            var gotItems = AppDelegate.appDelegate.gui.GotItems;
            gotItems.BtnDone.onClick.RemoveListener(OnBtnDone);

            // With two queued grants, the first Done shows the second and the second Done finds
            // the queue empty and closes.
            if (_GotItems.head == null)
            {
                gotItems.close();
            }
            else
            {
                PopDialog();
            }
        }
    }
}
