/*
 * Drives the in-game power-up bar. It binds the four item toggles of the shared playing GUI and
 * shows the stored counts from Save.Instance. It turns taps on the map into fireball, wood and
 * frost actions, while shield acts at once on every hero. The constructor picks the horizontal or
 * vertical content by aspect and subscribes the listeners; onExit unsubscribes them and switches
 * every toggle off. Touches are claimed only while a targeting item is armed, and the release
 * point is checked against the map window, turned into a grid cell and handed to the armed item's
 * handler. A handler that returns true disarms all toggles.
 */
using BBGamelib;
using BBGamelib.scheduler;
using valvidor.piggy.carrot.gui.playing;
using valvidor.piggy.carrot.logic.data;
using valvidor.piggy.carrot.logic.store;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

namespace valvidor.piggy.carrot.logic.playing
{
    /// <summary>
    /// Display different specific items in GUI.
    /// </summary>
    public class PUIItemController : CCLayer
    {
        /// <summary>
        /// Static, so it is shared by every instance and the bar's open or closed state carries
        /// over when a new controller is built; only onBtnClick flips it.
        /// </summary>
        static bool _IsOpen = false;

        /// <summary>
        /// Either the horizontal or the vertical content of the item bar, chosen once in the
        /// constructor; every toggle and count label is reached through it.
        /// </summary>
        GUIPlayingItemBarContent _itembarContent;

        public PUIItemController()
        {
            GUIPlayingItemBar guiItem = AppDelegate.appDelegate.gui.Playing.itemBar;
            // Start from the closed pose so the animator is in a known state before any trigger is
            // set.
            guiItem.animator.Play("ItemBarClose");
            guiItem.animator.SetBool("IsHorizontal",PMap.AspectType == PMap.kAspectType.pad);
            guiItem.btn.onClick.AddListener(onBtnClick);
            // Pad aspect uses the horizontal content and any other aspect uses the vertical one,
            // matching the IsHorizontal flag set above.
            if (PMap.AspectType == PMap.kAspectType.pad)
            {
                _itembarContent = guiItem.contentH;
            }
            else
            {
                _itembarContent = guiItem.contentV;
            }
            _itembarContent.itemFireball.onValueChanged.AddListener(onFireballToggle);
            _itembarContent.itemWooed.onValueChanged.AddListener(onWoodToggle);
            _itembarContent.itemShield.onValueChanged.AddListener(onShieldToggle);
            _itembarContent.itemFrost.onValueChanged.AddListener(onFrostToggle);
            // Fill the count labels now; later changes arrive through the PowerupChanged
            // notification.
            updateItemNums();

            //Listen powerup number change event.
            NSNotificationCenter.defaultCenter.addObserver(this, onPowerupsChanged, "PowerupChanged", null);

            // Clear triggers left over from an earlier controller so a stale Open or Close does
            // not fire.
            guiItem.animator.ResetTrigger("Open");
            guiItem.animator.ResetTrigger("Close");
            // Restore a bar that was left open: jump to the closed pose, then trigger Open so it
            // animates back out.
            if(_IsOpen)
            {
                guiItem.animator.Play("ItemBarClose");
                guiItem.animator.SetTrigger("Open");
            }
        }

        public override void onEnter()
        {
            base.onEnter();
            // Touches are delivered one at a time, at a priority one below the game's own, and are
            // claimed only while an item is armed (see ccTouchBegan).
            this.isTouchEnabled = true;
            this.isMouseEnabled = true;
            this.touchMode = kCCTouchesMode.kCCTouchesOneByOne;
            this.touchPriority = PMap.TH_PRIORITY_GAME - 1;
            this.mousePriority = PMap.TH_PRIORITY_GAME - 1;
        }

        /// <summary>
        /// Writes each stored count into its label and hides the label when the count is zero; for
        /// example, three fireballs show 3, and none hides the fireball number.
        /// </summary>
        public void updateItemNums()
        {
            _itembarContent.itemFireballText.text = Save.Instance.itemFireballNum.ToString();
            _itembarContent.itemWoodText.text = Save.Instance.itemWoodNum.ToString();
            _itembarContent.itemShieldText.text = Save.Instance.itemShieldNum.ToString();
            _itembarContent.itemFrostText.text = Save.Instance.itemFrostNum.ToString();

            _itembarContent.itemFireballText.gameObject.SetActive(Save.Instance.itemFireballNum != 0);
            _itembarContent.itemWoodText.gameObject.SetActive(Save.Instance.itemWoodNum != 0);
            _itembarContent.itemShieldText.gameObject.SetActive(Save.Instance.itemShieldNum != 0);
            _itembarContent.itemFrostText.gameObject.SetActive(Save.Instance.itemFrostNum != 0);
        }

        public override void onExit()
        {
            base.onExit();
            GUIPlaying guiPlaying = AppDelegate.appDelegate.gui.Playing;
            // Close the bar and detach the button and toggle listeners. The toggles are switched
            // off only after the listeners are removed, so those changes do not run the toggle
            // handlers.
            guiPlaying.itemBar.animator.Play("ItemBarClose");
            guiPlaying.itemBar.btn.onClick.RemoveListener(onBtnClick);
            _itembarContent.itemFireball.onValueChanged.RemoveListener(onFireballToggle);
            _itembarContent.itemWooed.onValueChanged.RemoveListener(onWoodToggle);
            _itembarContent.itemShield.onValueChanged.RemoveListener(onShieldToggle);
            _itembarContent.itemFrost.onValueChanged.RemoveListener(onFrostToggle);
            _itembarContent.itemFireball.isOn = false;
            _itembarContent.itemWooed.isOn = false;
            _itembarContent.itemShield.isOn = false;
            _itembarContent.itemFrost.isOn = false;
        }

        void onPowerupsChanged(NSNotification no)
        {
            // Keeps the labels in step with counts that are changed outside this class.
            updateItemNums();
        }

        public void resetAllToggles()
        {
            // Disarms every item. Each toggle that was on reports false to its handler, which for
            // the targeting items also hides the tile grid.
            _itembarContent.itemFireball.isOn = false;
            _itembarContent.itemWooed.isOn = false;
            _itembarContent.itemShield.isOn = false;
            _itembarContent.itemFrost.isOn = false;
        }

        /**
         * To open or close item container
         */
        void onBtnClick()
        {
            // Flip the shared state and fire the matching animator trigger.
            _IsOpen = !_IsOpen;
            GUIPlayingItemBar guiItem = AppDelegate.appDelegate.gui.Playing.itemBar;
            if (_IsOpen)
            {
                guiItem.animator.SetTrigger("Open");
            }
            else
            {
                guiItem.animator.SetTrigger("Close");
            }
            // Any armed item is dropped whenever the bar opens or closes.
            _itembarContent.itemFireball.isOn = false;
            _itembarContent.itemWooed.isOn = false;
            _itembarContent.itemShield.isOn = false;
            _itembarContent.itemFrost.isOn = false;
        }

        void onFireballToggle(bool val)
        {
            // Arming with none in stock is refused: the toggle is switched back off and the
            // power-up store opens. The tile grid is updated in both cases.
            if (val && Save.Instance.itemFireballNum <= 0)
            {
                _itembarContent.itemFireball.isOn = false;
                Store.ui.storeUIPowerupsAndLeaves.startWithPowerups();
            }
            updateTileRect();
        }

        void onWoodToggle(bool val)
        {
            if (val && Save.Instance.itemWoodNum <= 0)
            {
                _itembarContent.itemWooed.isOn = false;
                Store.ui.storeUIPowerupsAndLeaves.startWithPowerups();
            }
            updateTileRect();
        }

        void onShieldToggle(bool val)
        {
            // Shield needs no target. The toggle is switched back off at once, then the shield is
            // used immediately, or the store opens when none are left. It never changes the tile
            // grid.
            if (val)
            {
                _itembarContent.itemShield.isOn = false;
                if (Save.Instance.itemShieldNum > 0)
                {
                    onShield();
                }
                else
                {
                    Store.ui.storeUIPowerupsAndLeaves.startWithPowerups();
                }
            }
        }

        void onFrostToggle(bool val)
        {
            if (val && Save.Instance.itemFrostNum <= 0)
            {
                _itembarContent.itemFrost.isOn = false;
                Store.ui.storeUIPowerupsAndLeaves.startWithPowerups();
            }
            updateTileRect();
        }

        void updateTileRect()
        {
            // The tile grid overlay is shown while fireball, wood or frost is armed; shield is
            // left out because its toggle never stays on.
            PMain.Shared.map.tileRects.visible = _itembarContent.itemFireball.isOn || _itembarContent.itemWooed.isOn || _itembarContent.itemFrost.isOn;
        }

        //Override method to consume touch events inside the map area.
        public override bool ccTouchBegan(UITouch touch)
        {
            // Claiming the touch here, and only while a targeting item is armed, is what lets
            // ccTouchEnded receive it; otherwise the touch is left for other handlers.
            return _itembarContent.itemFireball.isOn || _itembarContent.itemWooed.isOn || _itembarContent.itemFrost.isOn;
        }

        public override bool ccMouseDown(NSEvent theEvent)
        {
            // Same rule for the mouse.
            return _itembarContent.itemFireball.isOn || _itembarContent.itemWooed.isOn || _itembarContent.itemFrost.isOn;
        }

        // End of Override

        public override void ccTouchEnded(UITouch touch)
        {
            // The release point, in screen space, is passed to onClick.
            onClick(touch.location);
        }

        public override bool ccMouseUp(NSEvent theEvent)
        {
            onClick(theEvent.mouseLocation);
            // Always reports the mouse-up as handled, whatever onClick did.
            return true;
        }

        void onClick(Vector2 sPosition)
        {
            // Ignore taps before the game starts, after it ends, or while any tile is still
            // acting.
            if (PMain.Shared.session.isGameFinished || !PMain.Shared.session.isGameStart)
            {
                return;
            }
            if (PMain.Shared.map.hasActingTiles())
            {
                return;
            }

            PMap map = PMain.Shared.map;
            // The map window spans mapWindowSize, with its bottom edge at the view's y and centred
            // on the view's x. For example, a view at (400, 100) with size (600, 800) gives x from
            // 100 to 700 and y from 100 to 900. Taps outside it fall on the control board.
            Rect mapWindow = new Rect(map.view.position - new Vector2(map.mapWindowSize.x / 2, 0), map.mapWindowSize);
            if (!mapWindow.Contains(sPosition))// touched in control board 
            {
                return;
            }

            // Convert to the map view's own coordinates, then to the grid cell under the tap.
            Vector2 mapPosition = PMain.Shared.map.view.convertToNodeSpace(sPosition);

            Grid grid = Grid.PixelsToGrid(mapPosition);

            // Only the first armed item is used, in the order fireball, wood, frost; shield never
            // reaches here because its toggle never stays on.
            bool isTouched = false;
            if (_itembarContent.itemFireball.isOn)
            {
                isTouched = onFireball(grid);
            }
            else if (_itembarContent.itemWooed.isOn)
            {
                isTouched = onWood(grid);
            }
            else if (_itembarContent.itemFrost.isOn)
            {
                isTouched = onFrost(grid);
            }
            
            // True means the item was used or was out of stock, so everything is disarmed. False
            // (wood on an occupied cell, frost on an empty one) keeps the item armed for another
            // tap.
            if(isTouched)
            {
                _itembarContent.itemFireball.isOn = false;
                _itembarContent.itemWooed.isOn = false;
                _itembarContent.itemShield.isOn = false;
                _itembarContent.itemFrost.isOn = false;
            }
        }

        /// <summary>
        /// Spends one fireball and launches a bullet from z -800 directly above the target cell,
        /// moving to it over one second; the hit is applied afterwards by onFireballHit. Returns
        /// true even with none in stock, so the tap always disarms.
        /// </summary>
        bool onFireball(Grid grid)
        {
            if (Save.Instance.itemFireballNum > 0)
            {
                Save.Instance.itemFireballNum--;
                updateItemNums();

                Vector2 target = PMain.Shared.map.view.convertToWorldSpace(Grid.GridCenterToPixels(grid));
                Vector3 start = new Vector3(target.x, target.y, -800);

                CC3Prefab bullet = new CC3Prefab("SAM_EGG/bullets/blt_fire");
                bullet.position3D = start;
                bullet.setUnityLayerRecursively("Fx");
                addChild(bullet);

                CCActionInterval actionLine = new CC3MoveTo(1f, target);
                CCActionFiniteTime actionLineCallBlock = new CCCallBlockO<Grid>(onFireballHit, grid);
                CCActionFiniteTime actionRemove = new CCRemove();

                // Move, remove the bullet, then run onFireballHit with the same grid cell.
                CCActionFiniteTime a4 = CCSequence.Actions(actionLine, actionRemove, actionLineCallBlock);
                bullet.runAction(a4);

                SimpleAudioEngine.sharedEngine.playEffect("Sounds/fireball");
            }
            return true;
        }

        /// <summary>
        /// Applies the blast at the centre of the cell: a particle and a sound, then onFireball on
        /// each tile found there. A null result hits nothing.
        /// </summary>
        void onFireballHit(Grid grid)
        {
            Vector2 point = Grid.GridCenterToPixels(grid);

            CC3Particle effect = new CC3Particle("prefabs/BulletHit");
            effect.position = PMain.Shared.map.view.convertToWorldSpace(point);
            effect.setUnityLayerRecursively("Fx");
            effect.play();
            addChild(effect);

            SimpleAudioEngine.sharedEngine.playEffect("Sounds/fireballHit");

            List<PTile> tiles = PMain.Shared.map.findTiles(point);
            if (tiles != null)
            {
                tiles.Loop((PTile x) => { x.onFireball();});
            }
        }

        /// <summary>
        /// Places wood only on an empty cell; an occupied cell returns false without spending
        /// stock.
        /// </summary>
        bool onWood(Grid grid)
        {
            if (Save.Instance.itemWoodNum > 0)
            {
                Vector2 point = Grid.GridCenterToPixels(grid);
                PTile old = PMain.Shared.map.findTile(point);
                if (old != null)
                {// Don't allow using on exsting tiles.
                    return false;
                }
                Save.Instance.itemWoodNum--;
                updateItemNums();
                //play animation
                List<CCSpriteFrame> arrFrames = new List<CCSpriteFrame>();
                // Seven cloud frames at 0.07 s each, about 0.49 s in total, after which the sprite
                // removes itself.
                for (int i = 1; i <= 7; i++)
                {
                    arrFrames.Add(CCSpriteFrameCache.sharedSpriteFrameCache.spriteFrameByName("cloud_" + i + ".png"));
                }
                CCActionInterval actionAnimate = new CCAnimate(new CCAnimation(arrFrames, 0.07f));
                CCActionFiniteTime actionRemove = new CCRemove();
                CCActionFiniteTime sequence = CCSequence.Actions(actionAnimate, actionRemove);

                CCSprite fxCloud = new CCSprite(arrFrames[0]);
                fxCloud.position = PMain.Shared.map.view.convertToWorldSpace(Grid.GridCenterToPixels(grid));
                fxCloud.scale = PMap.TileWidth / 60f;
                addChild(fxCloud);
                fxCloud.runAction(sequence);

                // The new tile is added to the map, then grows from 0.1 to full size with an
                // elastic ease after a 0.1 s delay.
                PTWood tile = new PTWood(grid);
                PMain.Shared.map.addTile(tile,true);
                tile.view.scale = 0.1f;
                CCActionInterval scaleAction = new CCEaseElasticOut(new CCScaleTo(0.8f, 1));
                tile.view.runAction(CCSequence.Actions(new CCDelayTime(0.1f), scaleAction));

                SimpleAudioEngine.sharedEngine.playEffect("Sounds/addwood");
            }
            return true;
        }

        /// <summary>
        /// One shield is spent per use, however many heroes there are. Every PTHero in every column
        /// gets a shield effect, a sound and addShield.
        /// </summary>
        void onShield()
        {
            if (Save.Instance.itemShieldNum > 0)
            {
                Save.Instance.itemShieldNum--;

                updateItemNums();
                for (int i = 0; i < PMain.Shared.map.tileCols.Length; i++)
                {
                    List<PTile> tiles = PMain.Shared.map.tileCols[i];
                    for (int j = 0; j < tiles.Count; j++)
                    {
                        PTile tile = tiles[j];
                        if (tile is PTHero)
                        {
                            CC3Particle fx = new CC3Particle("Prefabs/Shield");
                            fx.position = PMain.Shared.map.view.convertToWorldSpace(tile.view.position + new Vector2(0, tile.view.contentSize.y / 2));
                            fx.setUnityLayerRecursively("Fx");
                            fx.play();
                            addChild(fx);
                            SimpleAudioEngine.sharedEngine.playEffect("Sounds/boost");
                            (tile as PTHero).addShield();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Freezes every tile in the cell, and spends one frost only when the cell holds at least
        /// one tile. Returns false on an empty cell so frost stays armed, and true when none are in
        /// stock.
        /// </summary>
        bool onFrost(Grid grid)
        {
            if (Save.Instance.itemFrostNum > 0)
            {
                bool effect = false;
                Vector2 point = Grid.GridCenterToPixels(grid);
                List<PTile> tiles = PMain.Shared.map.findTiles(point);
                if (tiles != null && tiles.Count > 0)
                {
                    effect = true;
                    tiles.Loop((PTile x) => { x.onFrozen(); });
                }
                if (effect)
                {
                    Save.Instance.itemFrostNum--;
                    updateItemNums();
                    CC3Particle fx = new CC3Particle("prefabs/Frost");
                    fx.position = PMain.Shared.map.view.convertToWorldSpace(point);
                    fx.setUnityLayerRecursively("Fx");
                    fx.play();
                    addChild(fx);
                    SimpleAudioEngine.sharedEngine.playEffect("Sounds/frost");
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return true;
            }
        }
    }
}
