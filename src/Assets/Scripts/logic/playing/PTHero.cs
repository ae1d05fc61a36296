/*
 * Controls the player's hero tile. All of its Flash movie clips sit under one container node, and
 * switchView shows exactly one of them. Touching the hero scans rightward for a single reachable
 * cell and shows a down arrow there. Tapping the arrow calls move, which takes the tile off the
 * map, queues run or jump actions, then re-adds the tile and either collides with what lies below
 * or offers choices again. A coroutine drains shield power once per unpaused second. Bullets and
 * bombs end the game unless shield power remains.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BBGamelib;
using VALVIDOR.Shared;
using valvidor.piggy.carrot.logic.data;

namespace valvidor.piggy.carrot.logic.playing
{
	public class PTHero : PTile
	{
		/// <summary>
		/// A child node that loops three clips from the hero movie file: idle, then want, then idle
		/// again, then boring, forever.
		/// </summary>
		public class IdleView : CCNode
		{
			private BBFlashMovie mcIdle = null;
			private BBFlashMovie mcWant = null;
			private BBFlashMovie mcBoring = null;

			/// <summary>
			/// Idle starts playing and visible, while want and boring are parked on frame 0 and
			/// hidden; the loop only starts when play() is called.
			/// </summary>
			public IdleView() : base()
			{
				mcIdle = Flash.GetMovie("ResFlashs/hero-swf", "idle");
				mcIdle.play();
				base.addChild(mcIdle);

				mcWant = Flash.GetMovie("ResFlashs/hero-swf", "want");
				mcWant.gotoAndStop(0);
				mcWant.visible = false;
				base.addChild(mcWant);

				mcBoring = Flash.GetMovie("ResFlashs/hero-swf", "boring");
				mcBoring.gotoAndStop(0);
				mcBoring.visible = false;
				base.addChild(mcBoring);
			}

			/// <summary>
			/// Each phase is a call block that shows and plays one clip and stops the other two,
			/// followed by a delay sized to that clip. Every delay divides frame counts by the idle
			/// clip's fps. For example, 24 idle frames at 12 fps give a 2 × 6 = 12 second idle
			/// phase.
			/// </summary>
			public void play()
			{
				CCCallBlock actStepIdle = new CCCallBlock(()=>{
					mcIdle.visible = true;
					mcIdle.play();
					mcWant.visible = false;
					mcWant.stop();
					mcBoring.visible = false;
					mcBoring.stop();
				});
				CCDelayTime actDelayIdle = new CCDelayTime(mcIdle.totalFrames / mcIdle.fps * 6);
				CCCallBlock actStepWant = new CCCallBlock(()=>{
					mcIdle.visible = false;
					mcIdle.stop();
					mcWant.visible = true;
					mcWant.play();
					mcBoring.visible = false;
					mcBoring.stop();
				});
				CCDelayTime actDelayWant = new CCDelayTime(mcWant.totalFrames / mcIdle.fps);
				// The second idle phase uses its own copies of the step and delay actions instead
				// of putting the same instances into the sequence twice.
				CCActionInstant actUndoIdle = (CCActionInstant)actStepIdle.copy();
				CCActionInterval actUndoDelayIdle = (CCActionInterval)actDelayIdle.copy();
				CCCallBlock actStepBoring = new CCCallBlock(()=>{
					mcIdle.visible = false;
					mcIdle.stop();
					mcWant.visible = false;
					mcWant.stop();
					mcBoring.visible = true;
					mcBoring.play();
				});
				CCDelayTime actDelayBoring = new CCDelayTime(mcBoring.totalFrames / mcIdle.fps);

				CCActionFiniteTime act = CCSequence.Actions(
					actStepIdle, actDelayIdle,
					actStepWant, actDelayWant,
					actUndoIdle, actUndoDelayIdle,
					actStepBoring, actDelayBoring);
				CCActionInterval actRepeat = new CCRepeatForever((CCActionInterval)act);
				// Tag 1 lets a repeated call to play() stop the running loop before starting a new
				// one, so loops never stack.
				actRepeat.tag = 1;
				stopActionByTag(1);
				runAction(actRepeat);
			}

            /// <summary>
            /// Pauses the action loop and the frame playback of all three clips together, so a
            /// frozen hero holds its pose.
            /// </summary>
            public void pause()
            {
                pauseSchedulerAndActions();
                mcIdle.pause();
                mcWant.pause();
                mcBoring.pause();
            }

            public void resume()
            {
                resumeSchedulerAndActions();
                mcIdle.resume();
                mcWant.resume();
                mcBoring.resume();
            }

        }

        /// <summary>
        /// Hero animation states; switchView makes exactly one of these visible at a time.
        /// </summary>
        private IdleView _idleView;
        private BBFlashMovie _runView;
        private BBFlashMovie _jumpStartView;
        private BBFlashMovie _jumpEndView;
        private BBFlashMovie _wantView;
        private BBFlashMovie _eatView;
        private BBFlashMovie _bombedView;

        /// <summary>
        /// Counts down by one per unpaused second in updateShield and rises by
        /// Config.ItemShieldPower in addShield; any value above zero makes bullets and bombs
        /// harmless.
        /// </summary>
        private int _shieldPower = 0;
        private CC3Particle _shieldFx;
        private TmpLabel _shieldLabel;

        public PTHero(Grid grid) : base(grid, kType.hero)
        {
            ctView();
        }

        /// <summary>
        /// Builds every view relative to the tile size. The scale is TileWidth / 100, so a
        /// 120-pixel tile gives scale 1.2. Each clip is placed half a tile across and at y 0,
        /// meaning bottom-centre inside the container.
        /// </summary>
        private void ctView()
        {
            var tScale = PMap.TileWidth / 100;
            var tHalfWidth = PMap.TileWidth / 2;
            _idleView = CtIdleView();
            _idleView.scale = tScale;
            _idleView.position = new Vector2(tHalfWidth, 0);

            _runView = Flash.GetMovie("ResFlashs/hero-swf", "run");
            _runView.play();
			_runView.visible = false;
            _runView.scale = _idleView.scale;
            _runView.position = new Vector2(tHalfWidth, 0);

            // Clips with loop set to false play once and stay on their last frame, unlike idle,
            // run and want.
            _jumpStartView = Flash.GetMovie("ResFlashs/hero-swf", "jumpStart"); 
            _jumpStartView.gotoAndStop(0);
			_jumpStartView.visible = false;
            _jumpStartView.loop = false;
            _jumpStartView.scale = _idleView.scale;
            _jumpStartView.position = new Vector2(tHalfWidth, 0);

            _jumpEndView = Flash.GetMovie("ResFlashs/hero-swf", "jumpEnd");
            _jumpEndView.gotoAndStop(0);
			_jumpEndView.visible = false;
            _jumpEndView.loop = false;
            _jumpEndView.scale = _idleView.scale;
            _jumpEndView.position = new Vector2(tHalfWidth, 0);
            
            _wantView = Flash.GetMovie("ResFlashs/hero-swf", "want");
            _wantView.gotoAndStop(0);
			_wantView.visible = false;
            _wantView.scale = _idleView.scale;
            _wantView.position = new Vector2(tHalfWidth, 0);
            
            _eatView = Flash.GetMovie("ResFlashs/hero-swf", "eat"); 
            _eatView.gotoAndStop(0);
			_eatView.visible = false;
            _eatView.loop = false;
            // The eat clip is forced to 10 fps, which stretches its one-shot playback.
            _eatView.fps = 10;
            _eatView.scale = _idleView.scale;
            _eatView.position = new Vector2(tHalfWidth, 0);

            _bombedView = Flash.GetMovie("ResFlashs/hero-swf", "bombed");
            _bombedView.gotoAndStop(0);
			_bombedView.visible = false;
            _bombedView.loop = false;
            _bombedView.scale = _idleView.scale;
            _bombedView.position = new Vector2(tHalfWidth, 0);

            _shieldFx = null;
			// Uses the first shield prefab variant whose FloatUtils.EB test against tScale passes,
			// falling back to the 0.7 variant. Each variant's offset below the tile centre is 50
			// times its scale, for example 60 pixels at 1.2.
			if (FloatUtils.EB(tScale, 1.5)) {
				_shieldFx = new CC3Particle(string.Format("Prefabs/ShieldBuff (S={0:F2})", 1.5f));
				_shieldFx.position = PMap.TileSize / 2 - new Vector2(0, 75);
			} else if (FloatUtils.EB(tScale, 1.4f)) {
				_shieldFx = new CC3Particle(string.Format("Prefabs/ShieldBuff (S={0:F2})", 1.4f));
				_shieldFx.position = PMap.TileSize / 2 - new Vector2(0, 70);
			} else if (FloatUtils.EB(tScale, 1.3f)) {
				_shieldFx = new CC3Particle(string.Format("Prefabs/ShieldBuff (S={0:F2})", 1.3f));
				_shieldFx.position = PMap.TileSize / 2 - new Vector2(0, 65);
			} else if (FloatUtils.EB(tScale, 1.2f)) {
				_shieldFx = new CC3Particle(string.Format("Prefabs/ShieldBuff (S={0:F2})", 1.2f));
				_shieldFx.position = PMap.TileSize / 2 - new Vector2(0, 60);
			} else if (FloatUtils.EB(tScale, 1.1f)) {
				_shieldFx = new CC3Particle(string.Format("Prefabs/ShieldBuff (S={0:F2})", 1.1f));
				_shieldFx.position = PMap.TileSize / 2 - new Vector2(0, 55);
			} else if (FloatUtils.EB(tScale, 1.0f)) {
				_shieldFx = new CC3Particle(string.Format("Prefabs/ShieldBuff (S={0:F2})", 1.0f));
				_shieldFx.position = PMap.TileSize / 2 - new Vector2(0, 50);
			} else if (FloatUtils.EB(tScale, 0.9f)) {
				_shieldFx = new CC3Particle(string.Format("Prefabs/ShieldBuff (S={0:F2})", 0.9f));
				_shieldFx.position = PMap.TileSize / 2 - new Vector2(0, 45);
			} else if (FloatUtils.EB(tScale, 0.8f)) {
				_shieldFx = new CC3Particle(string.Format("Prefabs/ShieldBuff (S={0:F2})", 0.8f));
				_shieldFx.position = PMap.TileSize / 2 - new Vector2(0, 40);
			} else {
				_shieldFx = new CC3Particle(string.Format("Prefabs/ShieldBuff (S={0:F2})", 0.7f));
				_shieldFx.position = PMap.TileSize / 2 - new Vector2(0, 35);
			}
			// Kept alive, stopped and hidden so that addShield can show and replay the same effect
			// later.
			_shieldFx.isAutoDestory = false;
			_shieldFx.stop();
			_shieldFx.visible = false;

			// The counter label shows the remaining shield power over the hero, rendered on the Fx
			// layer.
			_shieldLabel = new TmpLabel("0", "ResGUI/TMProFonts/SAF SDF", 24);
			_shieldLabel.position = PMap.TileSize / 2 - new Vector2(0, 42);
			_shieldLabel.content.mesh.fontSharedMaterial = Resources.Load<Material>("ResGUI/TMProFonts/SAF SDF ItemNum");
			_shieldLabel.visible = false;
			_shieldLabel.setUnityLayerRecursively("Fx");


			// The container is anchored bottom-centre and placed half a tile below the grid cell's
			// centre, so its position is the bottom edge of the cell. move and showChooses both
			// rely on this offset.
			var node = new CCNode();
			node.nameInHierarchy = "Hero";
			node.contentSize = PMap.TileSize;
			node.anchorPoint = new Vector2(0.5f, 0);
			node.position = Grid.GridCenterToPixels(grid) - new Vector2(0, PMap.TileWidth / 2);
            node.addChild(_idleView);
            node.addChild(_runView);
            node.addChild(_jumpStartView);
            node.addChild(_jumpEndView);
            node.addChild(_wantView);
            node.addChild(_eatView);
            node.addChild(_bombedView);
            node.addChild(_shieldFx);
			node.addChild(_shieldLabel);
			_view = node;

			_view.zOrder = 2;

			_shieldFx.play();

			// Runs for as long as the session does; the coroutine ends itself once PMain.Shared is
			// null or the game is finished.
			PMain.Shared.mono.StartCoroutine(updateShield());
		}

        /// <summary>
        /// Returns an idle view whose cycle is already running.
        /// </summary>
        public static IdleView CtIdleView()
        {
            var view = new IdleView();
            view.play();
            return view;
        }

        /// <summary>
        /// Power is added at once, but the label and effect appear only after 0.3 s and only if the
        /// label is hidden. If the shield is already showing, the new total appears at
        /// updateShield's next tick.
        /// </summary>
        public void addShield()
        {
            _shieldPower += Config.ItemShieldPower;
			UtilsAsyn.ExecuteAfterSeconds(0.3f, ()=>{
				if (!_shieldLabel.visible) {
					_shieldLabel.visible = true;
					_shieldLabel.text = _shieldPower.ToString();
					_shieldFx.visible = true;
					_shieldFx.play();
				}
			});
        }

		/// <summary>
		/// Each pass waits one second, then waits out any pause, then spends one point. Starting at
		/// 3, the label reads 2, 1 and 0 on successive seconds and is hidden on reaching 0. The
		/// exit check runs before every wait.
		/// </summary>
		private IEnumerator updateShield()
		{
			while (true) {
				if (PMain.Shared == null || PMain.Shared.session.isGameFinished) {
					yield break;
				}

				yield return new WaitForSeconds(1);

				while (PMain.Shared.isPaused) { 
					yield return 0; 
				}

				if (_shieldPower > 0) { 
					_shieldPower--; 
				}
				if (_shieldPower <= 0) {
					_shieldLabel.visible = false;
					_shieldFx.stop();
				}
				_shieldLabel.text = "" + _shieldPower;
				
			}
		}
        
        public bool hasShield
        {
            get { return _shieldPower > 0; }
        }

		public override bool isMovable
		{
			get { return true; }
		}

		/// <summary>
		/// Plays a squash-and-stretch bounce, clears other dynamic tiles' touch state, then shows
		/// this hero's move choice.
		/// </summary>
		public override void onTouched ()
		{
			SimpleAudioEngine.sharedEngine.playEffect(@"Sounds/touch");
			
			CCActionInterval act1 = new CCScaleTo(0.1f, 0.8f, 1.2f);
			CCActionInterval act2 = new CCScaleTo(0.18f, 1.2f, 0.8f);
			CCActionInterval act3 = new CCScaleTo(0.6f, 1.0f);
			act3 = new CCEaseElasticOut(act3, 0.33f);
			CCActionFiniteTime act = CCSequence.Actions(act1, act2, act3);
			_view.runAction(act);
			
			PTDynamic.CleanTileTouches();
			showChooses();
		}

		/// <summary>
		/// Finds one target cell to the right and walks cell by cell, working with cell-centre
		/// pixel positions. If the next cell is past the right limit, the hero stays put. If it is
		/// empty, the position drops while cells below are empty. It is chosen if it ended lower
		/// than the hero, or sits on an end point or pipe; otherwise the walk continues. If it is
		/// occupied, the hero can climb one step only when the cells above both the current and the
		/// next cell are empty.
		/// </summary>
		private void showChooses()
		{
			var map = PMain.Shared.map;
			float tWidth = PMap.TileSize.x;
			float tHeight = PMap.TileSize.y;

			Vector2 tgtPos = Vector2.zero;
			{
				var curPos = Grid.GridCenterToPixels(this.grid);
				var nextPos = curPos;
				
				// Half a column beyond the last column's centre; with 100-pixel tiles and maxCol
				// 7, the limit is x = 750.
				float rightLimitX = (map.maxCol + 0.5f) * PMap.TileWidth;
                while (true)
                {
                    curPos = nextPos;
                    nextPos = curPos + new Vector2(tWidth, 0);
                    if (nextPos.x > rightLimitX)
                    {
                        tgtPos = curPos;
                        break;
                    }

                    PTile tile = map.findTile(nextPos);
                    if (tile == null)
                    {
                        var downNextPosY = nextPos.y;
                        while (downNextPosY > 0)
                        {
                            downNextPosY -= tHeight;
                            PTile tmpTile = map.findTile(new Vector2(nextPos.x, downNextPosY));
                            if (tmpTile == null)
                            {
                                nextPos.y = downNextPosY;
                            }
                            else
                            {
                                break;
                            }
                        }
                        Vector2 nextDownPos = nextPos + new Vector2(0, -tHeight);
                        PTile nextDownTile = map.findTile(nextDownPos);
                        // nextPos is a cell centre, while _view.positionY is the hero's bottom
                        // edge. The first condition is therefore true only after dropping at least
                        // one row, and a same-row empty cell keeps the walk going.
                        if (nextPos.y < _view.positionY ||
                            (nextDownTile != null &&
                                (nextDownTile.type == kType.endPoint || nextDownTile.type == kType.pipe)))
                        {
                            tgtPos = nextPos;
                            break;
                        }
                        continue;
                    }

                    Vector2 curUpPos = curPos + new Vector2(0, tHeight);
                    PTile curUpTile = map.findTile(curUpPos);
                    if (curUpTile != null)
                    {
                        tgtPos = curPos;
                        break;
                    }
                    Vector2 nextUpPos = nextPos + new Vector2(0, tHeight);
                    PTile nextUpTile = map.findTile(nextUpPos);
                    if (nextUpTile != null)
                    {
                        tgtPos = curPos;
                        break;
                    }
                    tgtPos = nextUpPos;
                    break;
                }
            }


            // Clears markers from any earlier touch before adding new ones.
            map.uiLayer.removeAllChildrenAndCleanup(true);
			
			var sprChoose = new CCSprite("choose.png");
			sprChoose.position = this._view.position + new Vector2(0, tHeight/2);
			map.uiLayer.addChild(sprChoose, 10);
			CCActionInterval act1 = new CCScaleTo(0.2f, 0.9f);
			CCActionInterval act2 = new CCEaseSineIn(act1);
			CCActionInterval act3 = new CCScaleTo(0.2f, 1);
			CCActionInterval act4 = new CCEaseSineIn(act3);
			CCActionInterval act5 = new CCDelayTime(0.9f);
			CCActionInterval act = (CCSequence.Actions(act2, act5, act4) as CCActionInterval);
			CCAction actRep = new CCRepeatForever(act);
			sprChoose.runAction(actRep);
			
			// No arrow is offered when the scan ends on the hero's own cell, which leaves only the
			// choose marker.
			if (tgtPos != Grid.GridCenterToPixels(grid)) {
				var sprArrow = new CCSprite("arrow-down.png");
				// Re-walks the cells between the hero and the target on the hero's row and stops
				// at the first cell over an unfrozen cage. For example, with a hero at (150,150),
				// 100-pixel tiles, target (450,150) and a cage under (250,150), the end is
				// (250,150). Half a tile is then subtracted because move expects a bottom-edge
				// position.
				var tpTo = BBUITouchBase.AddTouchBeganToNode(sprArrow,
				                                    () => {
														map.uiLayer.removeAllChildrenAndCleanup(true);
														var endPos = tgtPos;
														var temPos = Grid.GridCenterToPixels(grid) + new Vector2(tWidth, 0);
														while (temPos.x < tgtPos.x) {
															Vector2 belowPos = temPos - new Vector2(0, tHeight);
															PTile belowTile = map.findTile(belowPos);
															if (belowTile.type == kType.cage && !belowTile.isFrozen) {
																endPos = temPos;
																break;
															}
															temPos.x += tWidth;
														}
													    move(endPos - new Vector2(0, tHeight / 2));
													});
				tpTo.touchPriority = PMap.TH_PRIORITY_GAME_BTN;
				sprArrow.position = tgtPos;
				map.uiLayer.addChild(sprArrow);
				
				// Up 5, down 10, up 5: every 0.8 s the arrow returns to where it started.
				const float dur = 0.2f;
				var moveBy1 = new CCMoveBy(dur, new Vector2(0, 5));
				var moveByBack = new CCMoveBy(dur * 2, new Vector2(0, -10));
				var moveBy2 = new CCMoveBy(dur, new Vector2(0, 5));
				var actArrow = CCSequence.Actions(moveBy1, moveByBack, moveBy2);
				sprArrow.runAction(new CCRepeatForever(actArrow as CCActionInterval));
			}
		}
		
		/// <summary>
		/// Takes a bottom-edge pixel target for _view. It thaws the hero if frozen, counts a step,
		/// and detaches the tile from the map. It then builds one action sequence: a run if the
		/// target is level, otherwise an optional run and a jump. The sequence ends with a block
		/// that re-attaches the tile and decides what happens next. isActing stays true for the
		/// whole sequence.
		/// </summary>
		private void move(Vector2 to)
        {
			SimpleAudioEngine.sharedEngine.playEffect(@"Sounds/touch");
			isActing = true;
			
			// Breaking the ice also resumes every clip that onFrozen paused.
			if (_isFrozen) {
                breakIce();
                _idleView.resume();
                _runView.resume();
                _wantView.resume();
                _jumpStartView.resume();
                _jumpEndView.resume();
                _eatView.resume();
                _bombedView.resume();
            }
            
            PMain.Shared.session.stepCount++;
            PMain.Shared.updateStepsUI();
            
            float hSpeed = 300;
			float tHeight = PMap.TileSize.y;
			
			var map = PMain.Shared.map;
			// The tile leaves the map grid for the duration of the move and comes back through
			// reAddTile in the final block.
			map.removeTile(this, false);
			
			// Because to is a bottom edge, subtracting half a tile gives the centre of the cell
			// the hero lands on.
			Vector2 toDownPos = to - new Vector2(0, tHeight/2);
			PTile toDownTile = map.findTile(toDownPos);
			var actList = new List<CCActionFiniteTime>();
			if (FloatUtils.EQ(_view.positionY, to.y)) {
				CCCallBlock actStartRun = new CCCallBlock(()=>{
					switchView(_runView);
				});
				// Runs at 300 px/s, so a 200-pixel run takes about 0.67 s.
				float dur = Mathf.Abs(to.x-_view.positionX) / (hSpeed);
				CCMoveTo actRun = new CCMoveTo(dur, to);
				CCCallBlock actEndRun = new CCCallBlock(()=>{
					// Landing on an unfrozen cage or pipe leaves the run clip showing; only other
					// landings return to idle.
					if (toDownTile.type == kType.cage && !toDownTile.isFrozen)
                    {
                    }
                    else if (toDownTile.type == kType.pipe && !toDownTile.isFrozen)
                    {
                    }
                    else
                    {
                        switchView(_idleView);
					}
				});
				actList.Add(actStartRun);
				actList.Add(actRun);
				actList.Add(actEndRun);
			}else{
				float tWidth = PMap.TileSize.x;
				// When the target is more than one tile to the right, the hero first runs on its
				// current row to one tile short of it, so the jump always covers one column.
				if (_view.position.x + tWidth < to.x) {
					CCCallBlock actStartRun = new CCCallBlock(()=>{
						switchView(_runView);
					});
					Vector2 runToPos = new Vector2(to.x-tWidth,_view.positionY);
					float runDur =Mathf.Abs(runToPos.x-_view.positionX) / (hSpeed);
					CCMoveTo actRun = new CCMoveTo(runDur, runToPos);
					actList.Add(actStartRun);
					actList.Add(actRun);
				}
				CCCallBlock actStartJump = new CCCallBlock(()=>{
					switchView(_jumpStartView);
				});
				float vSpeed = 200;
				// Takes |dy| / 200 seconds capped at 0.9, with a peak of |dy| / 2 plus one tile. A
				// one-row drop on 100-pixel tiles gives 0.5 s and a 150-pixel arc.
				float jumpDur = Mathf.Abs(to.y-_view.position.y) / vSpeed;
				jumpDur = Mathf.Min(jumpDur, 0.9f);
				CCJumpTo actJump = new CCJumpTo(jumpDur,
				                                to,
				                                Mathf.Abs(to.y -_view.position.y)/2+tHeight,
				                                1);
				CCCallBlock actEndJump = new CCCallBlock(()=>{
					switchView(_jumpEndView);
				});
				var actEndMovie = CCSequence.Actions(
					actEndJump,
					new CCDelayTime(_jumpEndView.totalFrames / _jumpEndView.fps));
				// Unless the landing is on an unfrozen end point, the drop-down effect plays
				// alongside the landing clip.
				if (toDownTile.type != kType.endPoint || toDownTile.isFrozen) {
				    var fallAnim = new CCCallBlock(()=> 
                    {
                        PTUtils.PlayDropDownAnime(_view);
                    });
				    actEndMovie = CCSpawn.Actions(actEndMovie, fallAnim);
				}
				CCCallBlock actLastStep = new CCCallBlock(()=>{
					// Over an unfrozen pipe the hero shows want and plays the open sound 0.25 s
					// later. Over an unfrozen cage the landing clip stays; every other landing
					// returns to idle.
					if (toDownTile.type == kType.pipe && !toDownTile.isFrozen) {
						var delayAct = new CCDelayTime(0.25f);
						var actPlayOpenSound = new CCCallBlock(()=>
						{
							SimpleAudioEngine.sharedEngine.playEffect(@"Sounds/se-role-open");
						});
						var actOpenSound = CCSequence.Actions(delayAct, actPlayOpenSound);
						_view.runAction(actOpenSound);

						switchView(_wantView);
					}else if (toDownTile.type != kType.cage || toDownTile.isFrozen) {
						switchView(_idleView);
					}
				});
				
				actList.Add(actStartJump);
				actList.Add(actJump);
				actList.Add(actEndMovie);
				actList.Add(actLastStep);
			}
			CCCallBlock actMoveDidFinish = new CCCallBlock(()=>{
				// Adding half a tile turns the bottom-edge view position back into a cell centre
				// before it is converted to grid coordinates.
				_grid = Grid.PixelsToGrid(_view.position + new Vector2(0, tHeight / 2));
				
				map.reAddTile(this);
				// Unfrozen end points and pipes get collision calls in both directions. Any other
				// landing clears the UI and refreshes arrows of touched dynamic tiles, and
				// re-offers this hero's choice only if no dynamic tile is touched and the hero is
				// not in an unfrozen cage.
				if ((toDownTile.type == kType.endPoint && !toDownTile.isFrozen) ||
				    (!toDownTile.isFrozen && toDownTile.type == kType.pipe)) {
					onTileCollided(toDownTile);
					toDownTile.onTileCollided(this);
				}else{
					map.uiLayer.removeAllChildrenAndCleanup(true);
					var isFoundTouchedDynamicTile = false;
					for (int col = 0; col < PMain.Shared.map.tileCols.Length; col++) {
						var colList = PMain.Shared.map.tileCols[col];
						foreach (var tTile in colList) {
							if (tTile.isToRemove) { continue; }
							if (tTile is PTDynamic && (tTile as PTDynamic).isOnTouched) {
								isFoundTouchedDynamicTile = true;
								(tTile as PTDynamic).updateChooseArrow();
							}
						}
					}
					if (!isFoundTouchedDynamicTile
					    &&
					    (toDownTile.type != kType.cage || toDownTile.isFrozen)) {
						showChooses();
					}
				}
				
				isActing = false;
			});
			actList.Add(actMoveDidFinish);
			
			CCAction actMove = CCSequence.ActionWithArray(actList.ToArray());
			_view.runAction(actMove);
			
		}
		
		public void playIdle()
        {
			switchView(_idleView);
		}
		
		/// <summary>
		/// Hides all seven views and then shows and plays only the requested one. A node that is
		/// none of them leaves everything hidden.
		/// </summary>
		private void switchView(CCNode toView)
        {
            _idleView.visible = false;
            _runView.visible = false;
            _jumpStartView.visible = false;
            _jumpEndView.visible = false;
            _wantView.visible = false;
            _eatView.visible = false;
            _bombedView.visible = false;

            if (toView == _idleView)
            {
                _idleView.visible = true;
                _idleView.play();
            }
            else if (toView == _runView)
            {
                _runView.visible = true;
                _runView.play();
            }
            else if (toView == _jumpStartView)
            {
                _jumpStartView.visible = true;
                _jumpStartView.play();
            }
            else if (toView == _jumpEndView)
            {
                _jumpEndView.visible = true;
                _jumpEndView.play();
            }
            else if (toView == _wantView)
            {
                _wantView.visible = true;
                _wantView.play();
            }
            else if (toView == _eatView)
            {
                _eatView.visible = true;
                _eatView.play();
                // Eating plays a sound sequence on the container: open at once, close after 1 s,
                // then the chewing sound 0.1 s later.
                var actEatPlayCloseSound = new CCCallBlock(()=>
                {
                    SimpleAudioEngine.sharedEngine.playEffect(@"Sounds/se-role-open");
                });
                var actEatDelayCloseSound = new CCDelayTime(1f);
                var actEatPlayJoinSound = new CCCallBlock(()=>
                {
                    SimpleAudioEngine.sharedEngine.playEffect(@"Sounds/se-role-close");
                });
                var actEatDelayJoinSound = new CCDelayTime(0.1f);
                var actEatPlayMasticatingSound = new CCCallBlock(()=>
                {
                    SimpleAudioEngine.sharedEngine.playEffect(@"Sounds/se-role-eat");
                });
                var actEatSound = CCSequence.Actions(actEatPlayCloseSound,
                    actEatDelayCloseSound, actEatPlayJoinSound,
                    actEatDelayJoinSound, actEatPlayMasticatingSound);
                _view.runAction(actEatSound);
            }
            else if (toView == _bombedView)
            {
                _bombedView.visible = true;
                _bombedView.play();

                // The bombed state is set only here and is only ever set to true.
                _isBombed = true;
            }
            
		}
        
        private bool _isBombed = false;
        public bool isBombed
        {
            get { return _isBombed; }
        }
        
        public override bool isBulletCollidable
        {
            get { return true; }
        }
        
        /// <summary>
        /// Any remaining shield absorbs the hit entirely. Otherwise all actions on the container
        /// stop, including any move in progress, and the bombed clip shows. The game is finished
        /// and the game-over popup opens 0.5 s later, unless the game already ended.
        /// </summary>
        protected override void onBulletCollidedAfterBreakIce(PBullet bullet)
        {
            if (_shieldPower > 0)
            {
                return;
            }
            
            _view.stopAllActions();
            switchView(_bombedView);
            
            if (PMain.Shared.session.isGameFinished)
            {
                return;
            }
            
            PMain.Shared.finishGame();
            
            UtilsAsyn.ExecuteAfterSeconds(0.5f, PMain.Shared.popGameover);
        }
        
        /// <summary>
        /// Same handling as a bullet hit, except that the game-over popup waits 1 s.
        /// </summary>
        protected override void onBombedAfterBreakIce(PTBomb bomb)
        {
            if (_shieldPower > 0)
            {
                return;
            }
            
            _view.stopAllActions();
            switchView(_bombedView);
            
            if (PMain.Shared.session.isGameFinished)
            {
                return;
            }
            
            PMain.Shared.finishGame();
            
            UtilsAsyn.ExecuteAfterSeconds(1, PMain.Shared.popGameover);
        }
		
		/// <summary>
		/// Only an end point triggers anything. The game finishes, map-view selectors are
		/// unscheduled, and the hero sinks one tile over 0.2 s while switching to the eat clip.
		/// </summary>
		public override void onTileCollided (PTile tile)
        {
			if (tile.type == kType.endPoint) {
				isActing = true;
				
				PMain.Shared.finishGame();
				
				PMain.Shared.map.view.unscheduleAllSelectors();
				
				float tTileHeight = PMap.TileSize.y;
				CCActionFiniteTime act1 = new CCMoveTo(0.2f, this._view.position
				                                       + new Vector2(0, -tTileHeight));
				CCActionFiniteTime act2 = new CCCallBlockO<BBFlashMovie>(switchView, _eatView);
				CCActionFiniteTime act = CCSpawn.Actions(act1, act2);
				_view.runAction(act);

				// Re-centring the anchor and raising the position by half a tile lets the carrot
				// spin about its middle.
				tile.view.anchorPoint = new Vector2(0.5f, 0.5f);
				tile.view.position = tile.view.position + new Vector2(0, tTileHeight/2);
				// Over 1.2 s the carrot arcs a tile plus 120 pixels high, spins 560 degrees and
				// shrinks to 0.3 in the last 0.4 s, then is removed. The win popup follows 3 s
				// after the collision.
				act1 = new CCJumpTo(1.2f, tile.view.position - new Vector2(0, 10),
				                    tTileHeight+120, 1);
				act2 = new CCRotateBy(1.2f, 360+200);
                var carrotActDelay = new CCDelayTime(0.8f);
                var carrotActScale = new CCScaleTo(0.4f, 0.3f);
				CCActionFiniteTime carrotAct = CCSequence.Actions(carrotActDelay, carrotActScale);
                act = CCSpawn.Actions(act1, act2, carrotAct);

                act1 = new CCRemove();
				act = CCSequence.Actions(act, act1);
				tile.view.runAction(act);
				
				act1 = new CCDelayTime(3);
				
				act2 = new CCCallBlock(PMain.Shared.popGamewin);
				act = CCSequence.Actions(act1, act2);
				PMain.Shared.map.view.runAction(act);
			}
			
		}

        /// <summary>
        /// Pauses every clip after the base freeze; move resumes them once it breaks the ice.
        /// </summary>
        public override void onFrozen()
        {
            base.onFrozen();
            _idleView.pause();
            _runView.pause();
            _wantView.pause();
            _jumpStartView.pause();
            _jumpEndView.pause();
            _eatView.pause();
            _bombedView.pause();
            
        }
    }
}
