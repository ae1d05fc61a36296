/*
 * Holds every screen, popup and the processing overlay of the game's interface, plus two audio
 * sources. Awake hides all of them, so nothing shows until the logic activates a screen. Every
 * screen field must be assigned before Awake, because each one is dereferenced there. Audios is
 * not used in this class.
 */
using UnityEngine;
using valvidor.piggy.carrot.gui.chooseLevel;
using valvidor.piggy.carrot.gui.playing;
using valvidor.piggy.carrot.gui.store;

namespace valvidor.piggy.carrot.gui
{
	public class GUIMain : MonoBehaviour
	{
		public GUILoading Loading;
		public GUIHome Home;
		public GUILoadingPage LoadingPage;
		public GUILogo Logo;
		public GUIAlert Alert;
		public GUIChooseLevel ChooseLevel;
		public GUIPlaying Playing;
		public GUIStore Store;
		public GUIGotItems GotItems;
		public GameObject Processing;
		public AudioSource[] Audios = new AudioSource[2];

		void Awake()
		{
			// every screen starts hidden; the logic shows the one it runs.
			Loading.gameObject.SetActive(false);
			Home.gameObject.SetActive(false);
			LoadingPage.gameObject.SetActive(false);
			Logo.gameObject.SetActive(false);
			Alert.gameObject.SetActive(false);
			ChooseLevel.gameObject.SetActive(false);
			Playing.gameObject.SetActive(false);
			Store.gameObject.SetActive(false);
			GotItems.gameObject.SetActive(false);
			Processing.SetActive(false);
		}
	}
}
