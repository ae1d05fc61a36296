/*
 * Runs the startup flow and the home screen. Logo plays its fade, then loads config, settings,
 * save data and the store, and after one second picks the next scene. It goes straight to Home
 * when ads come from resources or the cache; otherwise it goes to LoadingPage, which fetches ads
 * and moves on to Home once loading reports 100. Home wires the shared GUI controls, builds the
 * title and play button inside a scaled design-size node and animates them, and onExit removes
 * every listener it added. Ads debug mode, switched on by three taps on a hidden button and kept
 * in Setting, changes which ad path is loaded and whether load errors are shown.
 */
using System;
using BBGamelib;
using VALVIDOR.Shared;
using VALVIDOR.Ads2;
using VALVIDOR.RPG.Utils;
using valvidor.piggy.carrot.gui;
using valvidor.piggy.carrot.logic.playing;
using valvidor.piggy.carrot.logic.data;

namespace valvidor.piggy.carrot.logic.home
{
	public class Home : CCLayer
	{
		/// <summary>
		/// Container sized to the 1136x768 design area; children are placed in its coordinates and
		/// it is scaled to fit the window.
		/// </summary>
		CCNode _wrap;
		CCNode _titleBottom;
		CCNode _titleTop;
        /// <summary>
        /// Counts taps toward switching ads debug mode on.
        /// </summary>
        int _debugClickedCount;

        /// <summary>
        /// When hasGate is true, the title animation waits for the Loading panel's open event.
        /// </summary>
        public Home(bool hasGate = false)
		{
            var gui = AppDelegate.appDelegate.gui;
			gui.Home.gameObject.SetActive(true);

            gui.Home.toggleMusic.onValueChanged.AddListener(onToggleMusicChanged);
            // The toggle is inverted: on means muted, so IsSoundOn true leaves it off.
            gui.Home.toggleMusic.isOn = !Setting.IsSoundOn;

            gui.Home.btnDebug.onClick.AddListener(onBtnDebug);
            // Only the visibility depends on debug mode; the click listener is added either way.
            gui.Home.btnDebugCanvasGroup.alpha = Setting.IsAdsDebugMode ? 1 : 0;

            Sounds.UpdateSounds();

            // IsHomeAdAdded is static, so the ad image is built into the button once per process;
            // later Home instances only re-add the click listener.
            if (!IsHomeAdAdded)
            {
                gui.Home.btnNewGame.gameObject.SetActive(false);

                var homeAdLoader = AppDelegate.appDelegate.homeAdLoader;
                var texture = homeAdLoader.taskImage;
                // The ad button is shown only when an image is loaded, a task URL is set and home
                // ads are enabled; otherwise it stays hidden with no listener.
                if (homeAdLoader.taskImage != null && !String.IsNullOrEmpty(homeAdLoader.taskUrl) && GameConst.EnableHomeAd)
                {
                    IsHomeAdAdded = true;
                    gui.Home.btnNewGame.gameObject.SetActive(true);
                    var sprite = UnityEngine.Sprite.Create(texture, new UnityEngine.Rect(0f, 0f, texture.width, texture.height), new UnityEngine.Vector2(0.5f, 0.5f), 100);
                    UnityEngine.GameObject go = new UnityEngine.GameObject();
                    UnityEngine.UI.Image image = go.AddComponent<UnityEngine.UI.Image>();
                    image.sprite = sprite;
                    // Anchors from 0 to 1 with zero offsets stretch the image over the whole mask.
                    image.rectTransform.anchorMin = UnityEngine.Vector2.zero;
                    image.rectTransform.anchorMax = UnityEngine.Vector2.one;
                    image.rectTransform.offsetMin = UnityEngine.Vector2.zero;
                    image.rectTransform.offsetMax = UnityEngine.Vector2.zero;
                    // Turned off so the image does not take raycasts; the button's own graphic
                    // receives the taps.
                    image.raycastTarget = false;
                    image.rectTransform.SetParent(gui.Home.btnNewGame.mask.transform, false);
                    go.SetActive(true);

                    gui.Home.btnNewGame.selfBtn.onClick.AddListener(onGoNewgame);
                }
            }
            else
            {
                gui.Home.btnNewGame.selfBtn.onClick.AddListener(onGoNewgame);
            }

            Sounds.PlayBgmHome();

            var size = CCDirector.sharedDirector.winSize;
			
            _wrap = new CCNode();

            _wrap.contentSize = new UnityEngine.Vector2(1136f, 768f);
            _wrap.anchorPoint = new UnityEngine.Vector2(0.5f, 0.5f);
            _wrap.position = size / 2f;
            // The smaller ratio keeps the aspect; in a 1920x1080 window, 1920/1136≈1.69 and
            // 1080/768≈1.41, so the scale is about 1.41.
            _wrap.scale = UnityEngine.Mathf.Min(size.x / _wrap.contentSize.x, size.y / _wrap.contentSize.y);
			addChild (_wrap);
			
			_titleBottom = new CCSprite ("ResGUI/Textures/home-title-bottom.png");
			_titleBottom.position = new UnityEngine.Vector2(_wrap.contentSize.x / 2, _wrap.contentSize.y / 2 + 80f);
			_wrap.addChild (_titleBottom, 3);
			
            // Windows taller than 640 units raise the bottom title by 60.
            if(size.y > 640)
            {
                _titleBottom.positionY = _titleBottom.positionY + 60;
            }

            _titleTop = new CCSprite ("ResGUI/Textures/home-title-top.png");
            _titleTop.positionX = _titleBottom.positionX;
            // Starts just above the top edge of the design area, then drops in during
            // playTitleAnime.
            _titleTop.positionY = _wrap.contentSize.y + _titleTop.contentSize.y / 2f;
			_wrap.addChild (_titleTop, 1);

			CCSprite btnNormal = new CCSprite ("ResGUI/Textures/home-btn-play.png");

            btnNormal.AddTouchBeganToNode(() =>
            {
                UnityEngine.Debug.Log("start clicked!");
                SimpleAudioEngine.sharedEngine.playEffect("ResGUI/Sounds/button-01");
                startGame();
            });

            btnNormal.position = _wrap.contentSize / 2f + new UnityEngine.Vector2(0f, -150f);
            btnNormal.scale = 0.6f;

            _wrap.addChild (btnNormal);

            if (hasGate)
            {
                // With a gate, Loading opens after one second and its open event starts the title
                // animation.
                UtilsAsyn.ExecuteAfterSeconds(1f, gui.Loading.open);
                gui.Loading.onOpenEvent = playTitleAnime;
            }
            else
            {
                playTitleAnime();
            }

            gui.Home.btnExit.onClick.AddListener(onQuit);
            gui.Home.btnFullscreen.onClick.AddListener(onFullScreen);

            // Both listeners are wired, but the buttons are hidden.
            gui.Home.btnExit.gameObject.SetActive(false);
            gui.Home.btnFullscreen.gameObject.SetActive(false);

            // The banner shown here is stopped by name in onExit.
            AdsManager.Instance.showBanner("banner_home");
            AdsManager.Instance.loadPlacement("video_levels");
        }

        /// <summary>
        /// The top title bounces down to 120 above the bottom title over 1.6 s, while the pig and
        /// four end points start 200 above the design area and fall in turn.
        /// </summary>
        void playTitleAnime()
        {
            var size = _wrap.contentSize;
            var dropTitleTo = _titleBottom.position + new UnityEngine.Vector2(0f, 120f);
            _titleTop.runAction(new CCEaseBounceOut(new CCMoveTo(1.6f, dropTitleTo)));

            var pig = PTHero.CtIdleView();
            pig.position = new UnityEngine.Vector2(size.x / 2 - 100, size.y + 200);
            pig.scale = 0.6f;
            _wrap.addChild(pig, 2);

            var endPoint1 = PTEndPoint.CtView("end_01.png", 1);
            var endPoint2 = PTEndPoint.CtView("end_05.png", 2);
            var endPoint3 = PTEndPoint.CtView("end_03.png", 4);
            var endPoint4 = PTEndPoint.CtView("end_02.png", 5);
            endPoint1.position = new UnityEngine.Vector2(size.x / 2 - 40, size.y + 200);
            endPoint2.position = new UnityEngine.Vector2(size.x / 2, size.y + 200);
            endPoint3.position = new UnityEngine.Vector2(size.x / 2 + 56, size.y + 200);
            endPoint4.position = new UnityEngine.Vector2(size.x / 2 + 96, size.y + 200);
            _wrap.addChild(endPoint1, 2);
            _wrap.addChild(endPoint2, 2);
            _wrap.addChild(endPoint3, 2);
            _wrap.addChild(endPoint4, 2);

            endPoint1.scale = 0.4f;
            endPoint2.scale = 0.4f;
            endPoint3.scale = 0.4f;
            endPoint4.scale = 0.4f;

            endPoint1.rotation = -10f;
            endPoint2.rotation = 10f;
            endPoint3.rotation = -10f;
            endPoint4.rotation = 10f;

            var nodes = new CCNode[] { pig, endPoint1, endPoint2, endPoint3, endPoint4 };
            for (int i = 0; i < nodes.Length; ++i)
			{
                // A bottom-centre anchor makes the drop target the height their feet land on.
                nodes[i].anchorPoint = new UnityEngine.Vector2(0.5f, 0f);

                int dropTo = (int)_titleBottom.position.y + 42;
                if (i == 5)
                {
                    dropTo -= 8;
                }

                // The delay is (6 - i) * 0.2 + 1 seconds: the rightmost end point (i = 4) falls at
                // 1.4 s, then each one to its left 0.2 s later, and the pig (i = 0) last at 2.2 s;
                // each fall takes 0.3 s.
                nodes[i].runAction(
					CCSequence.Actions(
						new CCDelayTime((6 - i) * 0.2f + 1f), 
						new CCMoveTo(0.3f, new UnityEngine.Vector2(nodes[i].position.x, dropTo))
					)
				);
			}
        }

        /// <summary>
        /// A true value means muted: sound is saved as off and every GUI audio source gets volume
        /// 0; false gives volume 1.
        /// </summary>
        void onToggleMusicChanged(bool val)
        {
            Setting.IsSoundOn = !val;
            Setting.SaveSetting();

            var gui = AppDelegate.appDelegate.gui;
            for (int i = 0; i < gui.Audios.Length; i++)
            {
                gui.Audios[i].volume = val ? 0 : 1;
            }
            Sounds.UpdateSounds();
        }
		
		/// <summary>
		/// The Home GUI objects are shared and outlive this layer, so each listener the constructor
		/// added is removed here to keep the next Home from registering twice.
		/// </summary>
		public override void onExit ()
		{
			base.onExit ();

            var gui = AppDelegate.appDelegate.gui;
			gui.Home.gameObject.SetActive(false);
			
            gui.Home.toggleMusic.onValueChanged.RemoveListener(onToggleMusicChanged);

            gui.Home.btnNewGame.selfBtn.onClick.RemoveListener(onGoNewgame);
			
			gui.Home.btnExit.onClick.RemoveListener(onQuit);
            gui.Home.btnFullscreen.onClick.RemoveListener(onFullScreen);

            gui.Home.btnDebug.onClick.RemoveListener(onBtnDebug);
            AdsManager.Instance.stopPlacement("banner_home");
		}

		/// <summary>
		/// The scene switch to ChooseLevel happens in Loading's close callback, not here.
		/// </summary>
		void startGame()
		{
			var gui = AppDelegate.appDelegate.gui;
			gui.Loading.gameObject.SetActive (true);

            gui.Loading.onCloseEvent = () =>
            {
                CCDirector.sharedDirector.presentScene(SceneUtils.Scene(new valvidor.piggy.carrot.logic.chooseLevel.ChooseLevel ()));
			};
            gui.Loading.close();
		}

		void onQuit()
		{
			UnityEngine.Application.Quit ();
		}

        void onFullScreen()
        {
            UnityEngine.Screen.fullScreen = !UnityEngine.Screen.fullScreen;
        }

		void onGoNewgame()
		{
			Analytics.LogGoNewgameFromHomePage();
			AppDelegate.appDelegate.gotoNewGame();
		}
        
        /// <summary>
        /// Switching on needs three taps: the first two only raise the counter, and the third
        /// resets it and enables debug mode. When debug mode is already on, one tap turns it off.
        /// Either change is saved and sets the button's visibility.
        /// </summary>
        void onBtnDebug()
        {
            CCDebug.Log("[Home onBtnDebug]");

            if (!Setting.IsAdsDebugMode)
            {
                if (_debugClickedCount < 2)
                {
                    _debugClickedCount++;
                    return;
                }

                _debugClickedCount = 0;

                Setting.IsAdsDebugMode = true;
                Setting.SaveSetting();
            }
            else
            {
                _debugClickedCount = 0;
                Setting.IsAdsDebugMode = false;
                Setting.SaveSetting();
            }
            var gui = AppDelegate.appDelegate.gui;
            gui.Home.btnDebugCanvasGroup.alpha = (Setting.IsAdsDebugMode ? 1 : 0);
        }

        static bool IsHomeAdAdded = false;
    }
}

namespace valvidor.piggy.carrot.logic.home
{
    using System.Text;
    using VALVIDOR.Ads2;
    using data;

    public class LoadingPage : CCLayer
    {
        /// <summary>
        /// Collects every load error, one per line, for display.
        /// </summary>
        StringBuilder _error = new StringBuilder();
        public LoadingPage()
        {
            var gui = AppDelegate.appDelegate.gui;
            gui.LoadingPage.gameObject.SetActive(true);
            gui.LoadingPage.loadingBar.setValueImmediately(0f);
            gui.LoadingPage.loadingBar.duration = 0.5f;

            // Develop mode takes priority, then debug mode, then publish. In any other mode
            // adsPath stays null and the base address is used alone.
            String adsPath = null;
            if (GameConst.AdMode == GameConst.kAdMode.develope)
            {
                adsPath = "hungry_piggy_carrot/develope/";
            }
            else if (Setting.IsAdsDebugMode)
            {
                adsPath = "hungry_piggy_carrot/debug/";
            }
            else if (GameConst.AdMode == GameConst.kAdMode.publish)
            {
                adsPath += "hungry_piggy_carrot/android/";
            }

            AdsManager.Instance.loadFromServer("https://ads.example/ads/" + adsPath, onLoadPercent, onLoadError);
        }

        /// <summary>
        /// Only 50 and 100 move the bar; other percentages are ignored. At 100 it waits 0.8 s
        /// before going Home.
        /// </summary>
        void onLoadPercent(int percent)
        {
            var gui = AppDelegate.appDelegate.gui;
            if (percent == 50)
            {
                gui.LoadingPage.loadingBar.value = 0.5f;
            }
            else if (percent == 100)
            {
                gui.LoadingPage.loadingBar.value = 1f;
                VALVIDOR.Shared.UtilsAsyn.ExecuteAfterSeconds(
                    0.8f,
                    goHome
                );
            }
        }

        void goHome()
        {
            var gui = AppDelegate.appDelegate.gui;
            gui.LoadingPage.gameObject.SetActive(false);
            CCDirector.sharedDirector.presentScene(SceneUtils.Scene(new Home()));
        }
        
        void onLoadError(string error)
        {
            // Errors are shown only when ad debugging is enabled and the build is in develop mode
            // or debug mode is on.
            if (AdDebug.IsEnable)
            {
                if (GameConst.AdMode == GameConst.kAdMode.develope || Setting.IsAdsDebugMode)
                {
                    _error.AppendLine(error);
                    var gui = AppDelegate.appDelegate.gui;
                    gui.LoadingPage.errorTxt.text = _error.ToString();
                }
            }
        }
    }

    public class Logo : CCLayer
	{
        bool _isLoadResource;
        /// <summary>
        /// With isLoadResource false, onLogoEnter does nothing, so this layer schedules no loading
        /// and no scene change.
        /// </summary>
        public Logo(bool isLoadResource = true)
		{
            var gui = AppDelegate.appDelegate.gui;
            gui.Logo.gameObject.SetActive(true);
            gui.Logo.animator.SetTrigger("FadeIn");
            gui.Logo.onEnterEvent = onLogoEnter;
            gui.Logo.onExitEvent = onLogoExit;

            _isLoadResource = isLoadResource;
        }

        void onLogoEnter()
        {
            if (_isLoadResource)
            {
                // Setting must be loaded here because go reads IsAdsDebugMode one second later.
                Config.LoadConfig();
                Setting.LoadSetting();
                data.Save.Instance.loadSave();
                GUIConfig.HasIap = GameConst.HasIap;
                store.Store.Initialize();

                UtilsAsyn.ExecuteAfterSeconds(1f, go);
                Analytics.Init();
                Analytics.LogAppOpen();
            }
        }

        void go()
        {
            CCSpriteFrameCache.sharedSpriteFrameCache.addSpriteFramesWithFile("Textures/game");

            var gui = AppDelegate.appDelegate.gui;
            gui.Logo.animator.SetTrigger("FadeOut");

            // Uses the same conditions that LoadingPage checks before showing errors.
            AdDebug.IsEnable = Setting.IsAdsDebugMode || GameConst.AdMode == GameConst.kAdMode.develope;
            AdsManager.Instance.setLanguage(LangUtils.GetSystemLanguage());

            // Bundled ads go straight to Home. In debug or develop mode a fresh download through
            // LoadingPage is always used, and loadFromCache is not even called. Otherwise the
            // cache is tried, and LoadingPage is used only when it returns false.
            if (GameConst.AdMode == GameConst.kAdMode.resources)
            {
                AdsManager.Instance.loadFromResources();
                CCDirector.sharedDirector.presentScene(SceneUtils.Scene(new Home()));
            }
            else if (Setting.IsAdsDebugMode || GameConst.AdMode == GameConst.kAdMode.develope || !AdsManager.Instance.loadFromCache())
            {
                CCDirector.sharedDirector.presentScene(SceneUtils.Scene(new LoadingPage()));
            }
            else
            {
                CCDirector.sharedDirector.presentScene(SceneUtils.Scene(new Home()));
            }
        }

        /// <summary>
        /// The callbacks are cleared so the shared logo GUI no longer calls into this layer after
        /// it is removed.
        /// </summary>
        void onLogoExit()
        {
            var gui = AppDelegate.appDelegate.gui;
            gui.Logo.gameObject.SetActive(false);
            gui.Logo.onEnterEvent = null; 
            gui.Logo.onExitEvent = null;
            removeFromParent();
        }
    }
}
