/*
 * Serves as the scene root of one level and holds the static entry points that start, restart,
 * advance and leave a level. Go and Exit show the loading screen and register a callback that
 * tears down the current PMain, clears Shared and presents the next scene after a short delay. Go
 * also deducts energy and saves before building the new PMain. The constructor sets Shared and
 * builds the backgrounds, the map, touch handling, the UI and tips. Restart, NextLevel and Exit
 * dereference Shared, so they need a live level.
 */
using BBGamelib;
using VALVIDOR.RPG.Utils;
using valvidor.piggy.carrot.gui;
using valvidor.piggy.carrot.logic.data;
using valvidor.piggy.carrot.logic.store;
using UnityEngine;

namespace valvidor.piggy.carrot.logic.playing
{
    public class PMain : CCNode
    {
        /// <summary>
        /// Shared is assigned by the constructor and set back to null in the delayed teardown of Go
        /// and Exit.
        /// </summary>
        public static PMain Shared = null;

	    /// <summary>
	    /// Restart and NextLevel share this counter. It is reset to 0 only when an interstitial is
	    /// actually shown.
	    /// </summary>
	    private static int _AdInterTicker;

        /// <summary>
        /// When no energy is available, this opens the energy store instead of loading a level.
        /// </summary>
        static public void Go(int stageId, int level)
        {
            if (HasEnergyToPlay())
            {
                GUIMain gui = AppDelegate.appDelegate.gui;
                gui.Loading.gameObject.SetActive(true);
                // The handler is registered before close() is called.
                gui.Loading.onCloseEvent = delegate
                                               {
                                                   // Release Resource.
                                                   if (Shared != null)
                                                   {
                                                       Shared._uiController.toExit();
                                                   }

                                                   // The old scene root is removed five frames later,
                                                   // after the UI controller has run toExit.
                                                   VALVIDOR.Shared.UtilsAsyn.ExecuteAfterFrames(5, () =>
                                                       {
                                                           CCDirector.sharedDirector.resume();

                                                           if (Shared != null)
                                                           {
                                                               Shared.removeFromParent();
                                                               Shared = null;
                                                           }

                                                           if (GameConst.HasIap)
                                                           {
                                                               Save.Instance.energyNum -= 1;
                                                               // The decrement is clamped, so an energy count of 0
                                                               // stays at 0.
                                                               Save.Instance.energyNum = Mathf.Max(0, Save.Instance.energyNum);
                                                           }
                                                           Save.Instance.writeSave();

                                                           // The new PMain's constructor replaces Shared.
                                                           var main = new PMain(stageId, level);
                                                           CCDirector.sharedDirector.presentScene(SceneUtils.Scene(main));
                                                       });


                                                   // This is logged when the callback runs, not after
                                                   // the five-frame delay.
                                                   Analytics.LogGamePlay(level);
                                               };

                gui.Loading.close();
            }
            else
            {
                Store.ui.storeUIEnergys.start();
            }
        }

	    /// <summary>
	    /// On the fifth or later call, an interstitial is tried if the placement is ready. If it is
	    /// shown, the counter resets and the level is not reloaded on this call. Otherwise the
	    /// current level is finished when energy remains, and Go reloads the same stage and level.
	    /// </summary>
	    public static void Restart()
	    {
	        _AdInterTicker++;
			VALVIDOR.Ads2.AdDebug.Log("[PMain Restart]  '{0}'={1}, _AdInterTicker='{2}'",
                "interstitial_game", VALVIDOR.Ads2.AdsManager.Instance.isPlacementReady("interstitial_game"), _AdInterTicker);
            if (VALVIDOR.Ads2.AdsManager.Instance.isPlacementReady("interstitial_game")
                && _AdInterTicker >= 5 && UtilsGame.ShowInterstitial("interstitial_game"))
	        {
                _AdInterTicker = 0;
                return;
	        }
            
	        if (HasEnergyToPlay())
	        {
	            Shared.finishGame();
	        }

	        // Shared.map is still the current map here, because Go replaces Shared only inside its
	        // delayed callback.
	        Go(Shared.map.stageId, Shared.map.level);
	    }
        
        /// <summary>
        /// This uses the same interstitial gate as Restart. Otherwise it loads level + 1, except
        /// that a level whose successor is a multiple of 10 exits instead. For example, level 8
        /// leads to level 9, while level 9 makes newLevel 10, which returns to ChooseLevel.
        /// </summary>
        static public void NextLevel()
        {
            _AdInterTicker++;
            if (VALVIDOR.Ads2.AdsManager.Instance.isPlacementReady("interstitial_game")
                && _AdInterTicker >= 5 && UtilsGame.ShowInterstitial("interstitial_game"))
            {
                _AdInterTicker = 0;
                return;
            }
            
            var newLevel = Shared.map.level + 1;
            if (newLevel % 10 == 0)
            {
                Exit();
                return;
            }

            Go(Shared.map.stageId, newLevel);
        }

        /// <summary>
        /// This saves, marks the session finished, and then tears down through the loading screen.
        /// After 0.1 seconds it presents ChooseLevel. No energy is deducted on this path.
        /// </summary>
        static public void Exit()
        {
            Save.Instance.writeSave();
            Shared.finishGame();

            GUIMain gui = AppDelegate.appDelegate.gui;

            gui.Loading.gameObject.SetActive(true);
            gui.Loading.onCloseEvent = delegate
            {
                // Release Resource.
                if (Shared != null)
                {
                    Shared._uiController.toExit();
                }

                VALVIDOR.Shared.UtilsAsyn.ExecuteAfterSeconds(0.1f, () =>
                {
                    CCDirector.sharedDirector.resume();

                    if (Shared != null)
                    {
                        Shared.removeFromParent();
                        Shared = null;
                    }

                    CCDirector.sharedDirector.resume();
                    CCDirector.sharedDirector.presentScene(SceneUtils.Scene(new chooseLevel.ChooseLevel()));
                });

            };

            gui.Loading.close();
        }
    
        static public bool HasEnergyToPlay()
        {
            // Any one of these conditions is enough: no IAP, unlimited energy from the save or the
            // config, or at least one energy point.
            return (!GameConst.HasIap || Save.Instance.isUnlimitedEnergy || Save.Instance.energyNum > 0 || GameConst.UnlimitedEnergy);
        }
    
        public readonly PMap map;
        public readonly PSession session;
        public readonly PMono mono;
        private PUIController _uiController;
        private bool _isPaused;
    

        private PMain(int stageId, int level) 
        {
            // Shared is set first so that objects created later in this constructor can reach the
            // game through PMain.Shared.
            Shared = this;
            _isPaused = false;

            var holder = new CC3Prefab("Prefabs/PMono");
            addChild(holder);
            // This component is later used to stop coroutines in onExit.
            mono = holder.prefabObj.GetComponent<PMono>();
        
            var winSize = CCDirector.sharedDirector.winSize;

            // The background index cycles from 1 to 12. Stage 0 and stage 12 both use bg-01, and
            // stage 5 uses bg-06.
            CCSprite bg = new CCSprite(string.Format("ResGUI/Textures/bg-{0:00}", stageId%12+1));
            bg.nameInHierarchy = "bg";
        
            var winAspect = winSize.x/winSize.y;
            var bgAspect = bg.contentSize.x/bg.contentSize.y;
            // The scale is a cover fit: the background always fills the window and overflows on
            // one axis. For example, a 1920x1080 window has aspect 1.78 and a 1024x768 background
            // has 1.33, so the scale is 1920/1024 = 1.875 and the height overflows.
            if (winAspect > bgAspect)
            {
                bg.scale = winSize.x/bg.contentSize.x;
            }
            else
            {
                bg.scale = winSize.y/bg.contentSize.y;   
            }

            bg.position = winSize/2;
            addChild(bg);

            CCSprite bottomBg = new CCSprite("Textures/bg-bottom.png");
            // With a top-centre anchor, positionY is the strip's top edge, so 30 (pad) or 80
            // scaled units of the strip hang below the screen.
            bottomBg.anchorPoint = new Vector2(0.5f, 1f);
            if (winSize.x > bottomBg.contentSize.x)
            {
                bottomBg.scale = winSize.x/bottomBg.contentSize.x;   
            }
            if (PMap.AspectType == PMap.kAspectType.pad)
            {
                bottomBg.position = new Vector2(winSize.x/2, (bottomBg.contentSize.y - 30)*bottomBg.scaleY);
            }
            else
            {
                bottomBg.position = new Vector2(winSize.x/2, (bottomBg.contentSize.y - 80)*bottomBg.scale);
            }
            addChild(bottomBg);
            
            // Create World.
            session = new PSession();
            map = new PMap();
            
            // The map area is the window less 320 units of width and less the height up to the
            // bottom strip's top.
            map.load(stageId, level, winSize - new Vector2(320, bottomBg.positionY));						

			// Integer division shifts the map by whole tiles. For example, with 7 columns and
			// tiles in columns 1..4, (7-1-4)/2 = 1, so the map sits one scaled tile right of the
			// window centre.
			map.view.position = new Vector2(winSize.x/2 + (map.tileCols.Length - map.minCol - map.maxCol)/2 
				* PMap.TileWidth * map.view.scaleX,
				bottomBg.positionY - 40*bottomBg.scaleY);
			// With a bottom-centre anchor, the map's bottom sits 40 scaled units below the top of
			// the bottom strip.
			map.view.anchorPoint = new Vector2(0.5f, 0);
            addChild(map.view);

            addChild(new PTTouchController());

            _uiController = new PUIController();
            addChild(_uiController);
           
            addChild(new PTips());
        
            // The background music track cycles through 1 to 4 by stage.
            Sounds.PlayBgmLoop(stageId%4 + 1);
        }

        /// <summary>
        /// This releases the map's tiles and ticker and stops every coroutine on the PMono
        /// component when the node leaves the scene.
        /// </summary>
        public override void onExit()
        {
            base.onExit();
            map.cleanup();
            mono.StopAllCoroutines();
        }

        public void startGame()
        {
            session.isGameStart = true;
        }

        public void finishGame()
        {
            // Bullets check this flag and stop colliding once it is set.
            session.isGameFinished = true;

            map.uiLayer.removeAllChildrenAndCleanup(true);
        }

        public void popGameover()
        {
            _uiController.popGameover();
        }

        /// <summary>
        /// A level's stored score is replaced only by a higher one. With IAP enabled, three or more
        /// stars grant one energy point, unless energy is unlimited or already at
        /// Config.EnergyMaxNum.
        /// </summary>
        public void popGamewin()
        {
            // 计算分数
            int score = PUtils.CountScore(session.stepCount, map.perfectStep);
            int lastScore = Save.Instance.scores[map.level];
            if (score > lastScore)
            {
                Save.Instance.scores[map.level] = score;
            }

            int starNum = UtilsGame.CountStarNum(score);
            if (GameConst.HasIap && starNum >= 3 && !Save.Instance.isUnlimitedEnergy && Save.Instance.energyNum < Config.EnergyMaxNum)
            {
                Save.Instance.energyNum += 1;
            }

            _uiController.popGamewin(starNum);
        }

        #region IsPause
        public bool isPaused { get { return _isPaused; } }

        /// <summary>
        /// These only toggle the flag that isPaused reports.
        /// </summary>
        public void pause()
        {
            _isPaused = true;
        }

        public void resume()
        {
            _isPaused = false;
        }
        #endregion

        public void updateStepsUI()
        {
            _uiController.updateSteps();
        }
    }
}
