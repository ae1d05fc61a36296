/*
 * Runs the Unity-side application delegate for a cocos2d-style scene framework. In the editor
 * build step it pre-generates pools of node, sprite, label, collider and text gears. At launch it
 * scales the render resolution, configures and installs the shared director, and presents the Logo
 * scene. At run time it posts EVENT_APP_EXIT when the app quits or is paused, opens external URLs
 * for the task link and the store page, and shows a rate prompt whose timing is kept in the saved
 * Setting values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BBGamelib;
using valvidor;
using valvidor.piggy.carrot.logic;
using valvidor.piggy.carrot.logic.data;
using valvidor.piggy.carrot.logic.home;
using VALVIDOR.RPG.Utils;
using UnityEngine.Purchasing;
using VALVIDOR.Ads2;
using valvidor.piggy.carrot.gui;

public class AppDelegate : CC3AppDelegate
{
    public const string EVENT_APP_EXIT = "EVENT_APP_EXIT";
	public Camera fxCamera;
	public GUIMain gui;
    public HomeAdLoader homeAdLoader;

	/// <summary>
	/// Returns null, not an exception, when the registered delegate is not an AppDelegate, because
	/// it uses an `as` cast.
	/// </summary>
	public static AppDelegate appDelegate{
		get{
			return NSAppDelegate.AppDelegate as AppDelegate;
		}
	}
		

	public override void applicationRunOnceOnBuilding ()
	{
		base.applicationRunOnceOnBuilding ();

		// The pool sizes are fixed here: 1000 node gears, 1000 sprite gears and 256 each of label,
		// ColliderNode and TmpLabelContent gears.
		this._factory.generateNodeGearsInEditMode (1000);
		this._factory.generateSpriteGearsInEditMode (1000);
		this._factory.generateLabelGearsInEditMode (256);

		this._factory.generateGearsInEditMode("ColliderNode", VALVIDOR.RPG.Utils.ColliderNode.kGearTypes, 256);
        this._factory.generateGearsInEditMode("TmpLabelContent", VALVIDOR.Shared.TmpLabel.GetGearTypes (), 256);

    }

	public override void applicationDidFinishLaunching () 
	{
		// Called before this method assigns _director, so on this call the director win-size reset
		// inside resetResolution depends on whatever the field already holds.
		resetResolution (Screen.width, Screen.height, Screen.fullScreen);

		CCDebug.COCOS2D_DEBUG = 0;
		CCDebug.COCOS2D_ASSERT = true;

		// Resets the director before reading sharedDirector, so the settings below are applied to
		// the fresh instance.
		CCDirector.Reset ();
		this._director = CCDirector.sharedDirector;
		this._director.displayStats = false;
		this._director.displayError = true;
		this._director.displayLink = this;
		// One frame every 1/60 s, which is 60 frames per second.
		this._director.animationInterval = 1.0f / 60;
		this._director.view = this._view;
		this._window.rootViewController = this._director;
		this._director.startGlobolRendererSortingOrder = -10000;

        CCDirector.sharedDirector.presentScene (SceneUtils.Scene (new valvidor.piggy.carrot.logic.home.Logo (true)));
        StartCoroutine (checkFullScreen ());
	}

    /// <summary>
    /// Caps the render height at 1200 and keeps the aspect ratio. For a 2560x1440 screen,
    /// targetHeight is 1200 and width is round(1200 * 1.7778) = 2133; a 1920x1080 screen stays
    /// 1920x1080. Only the height reaches the window; the recomputed width is used just for the
    /// log.
    /// </summary>
    public void resetResolution(int width, int height, bool isFullScreen)
    {
        var aspectRatio = 1f * width / height;
        var targetHeight = Mathf.Min(1200, height);
        width = Mathf.RoundToInt(targetHeight * aspectRatio);

        CCDebug.Log("Appdelegate resetResolution: {0}x{1}", width, targetHeight);

        this._window.setResolutionHeight(targetHeight);
        this._view.setFrame(this._window.bounds);

        if (this._director != null)
        {
            CCDirector.sharedDirector.resetWinSize();
        }
        //Fix Camera FOV
        fxCamera.transform.position = Camera.main.transform.position;
        // Vertical field of view in degrees, 2 * atan((targetHeight/2) / |z * 100|). With
        // targetHeight 1200 and z = -6 this is 2 * atan(600/600) = 90 degrees, so the full target
        // height fits the view at that distance.
        fxCamera.fieldOfView = 180 * Mathf.Atan2(targetHeight/2, Mathf.Abs(fxCamera.transform.position.z * 100)) / Mathf.PI * 2;
        
    }


    void OnApplicationQuit()
    {
        // Quitting and pausing post the same event, so listeners treat both as an exit.
        NSNotificationCenter.defaultCenter.postNotification(EVENT_APP_EXIT, this);
    }

    void OnApplicationPause(bool paused)
    {
        // Only the transition into pause posts the event; resuming does nothing.
        if (paused)
        {
            NSNotificationCenter.defaultCenter.postNotification(EVENT_APP_EXIT, this);
        }
    }

    public void gotoNewGame()
    {
        Debug.Log("gotoNewGame:" + homeAdLoader.taskUrl);
        // Does nothing when the loader has no task URL, either null or empty.
        if (!string.IsNullOrEmpty(homeAdLoader.taskUrl))
        {
            Application.OpenURL(homeAdLoader.taskUrl);
        }
    }

    public void gotoAppStore()
    {
        Debug.Log("gotoAppStore:https://play.google.com/store/apps/details?id=com.example.piggy3");
        // Sets the flag and saves it before opening the store, so openRateAlert never shows the
        // prompt again.
        Setting.AlreadyOpenAlert = true;
        Setting.SaveSetting();
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.piggy3");
    }

    public void openRateAlert()
    {
        // Since isDebug is false, the prompt only shows while AlreadyOpenAlert is unset.
        var isDebug = false;
        if (!Setting.AlreadyOpenAlert || isDebug)
        {
            // Whole seconds since the prompt was last shown. If it was shown 240 s ago, 240 < 300
            // and nothing happens; after 300 s or more it opens again.
            var openRateAlertInterval = (int)(DateTime.UtcNow - Setting.LastOpenAlertTime).TotalSeconds;
            
            if (openRateAlertInterval >= 300)
            {
                // The time is saved before the alert opens, so another call within the next 300 s
                // does nothing.
                Setting.LastOpenAlertTime = DateTime.UtcNow;
                Setting.SaveSetting();
                gui.Alert.open();
                // Removing before adding keeps exactly one onRateAlertGo handler, however many
                // times the alert has been opened.
                gui.Alert.OK.onClick.RemoveListener(onRateAlertGo);
                gui.Alert.OK.onClick.AddListener(onRateAlertGo);
                // Simplified Chinese systems see the Chinese text; every other language sees the
                // English text.
                if (LangUtils.GetSystemLanguage() == SystemLanguage.ChineseSimplified) {
                   gui.Alert.txtEn.gameObject.SetActive(false);
                   gui.Alert.txtCn.gameObject.SetActive(true);
               }else{
                   gui.Alert.txtEn.gameObject.SetActive(true);
                   gui.Alert.txtCn.gameObject.SetActive(false);

               }
                Analytics.LogOnRateAlertOpen();
            }
        }
    }
    void onRateAlertGo()
    {
        Analytics.LogOnRateAlertGo();
        gotoAppStore();
    }

    /// <summary>
    /// Waits one frame and then ends without doing anything else.
    /// </summary>
    IEnumerator checkFullScreen()
    {
        yield return null;
    }
}
