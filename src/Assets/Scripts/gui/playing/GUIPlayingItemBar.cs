using UnityEngine;
using UnityEngine.UI;

namespace valvidor.piggy.carrot.gui.playing
{
	public class GUIPlayingItemBar : MonoBehaviour
	{
		public Animator animator;
		public Button btn;
		public GUIPlayingItemBarContent contentH;
		public GUIPlayingItemBarContent contentV;
	}
}
