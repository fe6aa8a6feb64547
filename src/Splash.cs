/*
 * Drives the splash screen: after the Firebase dependency check it returns to the main thread,
 * migrates saved preferences from an older layout once, starts analytics, login and platform
 * authentication, and then leaves for the next scene. The exit comes either from the start button
 * or from the title logo tween finishing. Both paths go through onStartClick, which picks the
 * scene from the saved mode and bus state.
 */
using DG.Tweening;
using Firebase;
using System;
using UnityEngine;
using UnityEngine.UI;

public class Splash : MonoBehaviour {

	public RectTransform titleLogo;
	public GameObject startButton;

	void Start () {
		// The continuation can run off the main thread, so init is queued onto it rather than
		// called here; it runs whether or not the check succeeded.
		Firebase.FirebaseApp.CheckAndFixDependenciesAsync ().ContinueWith (task => {
			var dependencyStatus = task.Result;
			if (dependencyStatus == Firebase.DependencyStatus.Available) {
			} else {
				// When dependencies are unavailable, only the Firebase side of analytics is
				// switched off and startup continues.
				YetiAnalytics.sendFirebaseAnalytics = false;
				UnityEngine.Debug.LogError (System.String.Format(
					"Could not resolve all Firebase dependencies: {0}", dependencyStatus));
			}
			DoOnMainThread.ExecuteOnMainThread.Enqueue (() => {
				init ();
			});
		});

	}
		
	private void init(){
		startButton.SetActive (true);
		AdManager.requestInterstitial ();
		// The marker key makes this migration run once: without it, a present older marker means a
		// save in the unsuffixed layout, and no marker at all means the saved data is wiped.
		if (!SecuredPlayerPrefs.HasKey ("version_2023_13")) {
			if(SecuredPlayerPrefs.HasKey("version_2023_12")){
				YetiAnalytics.start (0,UnityEngine.Application.version, SystemInfo.deviceUniqueIdentifier);
				// Mode is forced to 0 first, so each "_"-suffixed copy below lands under a mode-0
				// key, e.g. selectedColor1 is copied to selectedColor1_0.
				Common.selectedGameMode = 0;
				if (SecuredPlayerPrefs.HasKey ("selectedBus")) {
					Common.selectedBus = SecuredPlayerPrefs.GetInt ("selectedBus");
				}
				if (SecuredPlayerPrefs.HasKey ("partiesWithNew")) {
					SecuredPlayerPrefs.SetString ("partiesWithNew_" + Common.selectedGameMode, SecuredPlayerPrefs.GetString ("partiesWithNew"));
				}
				if (SecuredPlayerPrefs.HasKey ("selectedColor1")) {
					SecuredPlayerPrefs.SetInt ("selectedColor1_" + Common.selectedGameMode, SecuredPlayerPrefs.GetInt ("selectedColor1"));
				}
				if (SecuredPlayerPrefs.HasKey ("selectedColor2")) {
					SecuredPlayerPrefs.SetInt ("selectedColor2_" + Common.selectedGameMode, SecuredPlayerPrefs.GetInt ("selectedColor2"));
				}
				if (SecuredPlayerPrefs.HasKey ("selectedLogo")) {
					SecuredPlayerPrefs.SetInt ("selectedLogo_" + Common.selectedGameMode, SecuredPlayerPrefs.GetInt ("selectedLogo"));
				}
				if (SecuredPlayerPrefs.HasKey ("selectedShape")) {
					SecuredPlayerPrefs.SetInt ("selectedShape_" + Common.selectedGameMode, SecuredPlayerPrefs.GetInt ("selectedShape"));
				}
				if (SecuredPlayerPrefs.HasKey ("selectedTextColor")) {
					SecuredPlayerPrefs.SetInt ("selectedTextColor_" + Common.selectedGameMode, SecuredPlayerPrefs.GetInt ("selectedTextColor"));
				}
				if (SecuredPlayerPrefs.HasKey ("selectedShortName")) {
					SecuredPlayerPrefs.SetString ("selectedShortName_" + Common.selectedGameMode, SecuredPlayerPrefs.GetString ("selectedShortName"));
				}
				if (SecuredPlayerPrefs.HasKey ("selectedLongName")) {
					SecuredPlayerPrefs.SetString ("selectedLongName_" + Common.selectedGameMode, SecuredPlayerPrefs.GetString ("selectedLongName"));
				}
				if (SecuredPlayerPrefs.HasKey ("gameId")) {
					Common.gameId = SecuredPlayerPrefs.GetInt ("gameId");
				}
				if (SecuredPlayerPrefs.HasKey ("selectedSkin")) {
					Common.selectedSkin = SecuredPlayerPrefs.GetInt ("selectedSkin");
				}
				if (SecuredPlayerPrefs.HasKey ("selectedSong")) {
					Common.selectedSong = SecuredPlayerPrefs.GetInt ("selectedSong");
				}
				if (SecuredPlayerPrefs.HasKey ("selectedLeader")) {
					Common.selectedLeader = SecuredPlayerPrefs.GetInt ("selectedLeader");
				}
				if (SecuredPlayerPrefs.HasKey ("cash")) {
					Common.cash = SecuredPlayerPrefs.GetInt ("cash");
				}
				if (SecuredPlayerPrefs.HasKey ("policeEscort")) {
					Common.policeEscort = SecuredPlayerPrefs.GetInt ("policeEscort");
				}
				if (SecuredPlayerPrefs.HasKey ("guards")) {
					Common.guards = SecuredPlayerPrefs.GetInt ("guards");
				}
				if (SecuredPlayerPrefs.HasKey ("daysLeft")) {
					Common.daysLeft = SecuredPlayerPrefs.GetInt ("daysLeft");
				}
				if (SecuredPlayerPrefs.HasKey ("daysPassed")) {
					Common.daysPassed = SecuredPlayerPrefs.GetInt ("daysPassed");
				}
				if (SecuredPlayerPrefs.HasKey ("currentCity")) {
					Common.currentCity = SecuredPlayerPrefs.GetString ("currentCity");
				}
				// These three are copied under the current prefSuffix instead of a mode number.
				if (SecuredPlayerPrefs.HasKey ("ownedItems")) {
					SecuredPlayerPrefs.SetString ("ownedItems" + Common.prefSuffix, SecuredPlayerPrefs.GetString ("ownedItems"));
				}
				if (SecuredPlayerPrefs.HasKey ("turkiye2018")) {
					SecuredPlayerPrefs.SetString ("turkiye2018" + Common.prefSuffix, SecuredPlayerPrefs.GetString ("turkiye2018"));
				}
				if (SecuredPlayerPrefs.HasKey ("turkiyeSurvey")) {
					SecuredPlayerPrefs.SetString ("turkiyeSurvey" + Common.prefSuffix, SecuredPlayerPrefs.GetString ("turkiyeSurvey"));
				}
			}else{
				// Analytics gets 1 as its first argument only on this branch, where every saved
				// preference is deleted.
				YetiAnalytics.start (1,UnityEngine.Application.version, SystemInfo.deviceUniqueIdentifier);
				SecuredPlayerPrefs.DeleteAll ();
			}
			// Written on both branches so the migration does not repeat on later launches.
			SecuredPlayerPrefs.SetInt ("version_2023_13", 1);
		} else {
			YetiAnalytics.start (0,UnityEngine.Application.version, SystemInfo.deviceUniqueIdentifier);
		}
		// The login result only updates sentButce; nothing here waits for it.
		DBManager.login (_result => {
			if(_result.state){
				Common.sentButce = _result.json["send_butce"].i;
			}
		});
		GameCenterManager.AuthenticateToGameCenter (null);
		// Calls onStartClick after a 0.5 s delay plus 5 s of slow growth; if a transition is
		// already running by then, that extra load call is ignored.
		titleLogo.DOScale (1.05f, 5).SetEase (Ease.Linear).SetDelay(0.5f).OnComplete (() => {
			onStartClick ();
		});
	}

	public void onStartClick(){
		if (Common.hasStarted) {
			bool startGameWithBus = true;
			// A custom party bus needs all three saved images; if any is missing, the player is
			// routed to SelectMode instead.
			if (Common.selectedBus == Data.NEW_PARTY_BUS) {
				if (CameraSaver.getBusTexture () && CameraSaver.getLogoSprite () && CameraSaver.getFlagTexture ()) {
					startGameWithBus = true;
				} else {
					startGameWithBus = false;
				}
			}
			if (startGameWithBus) {
				// Modes 0 and 1 start at HQ and modes 2 and 3 at MapFree; any other mode value
				// loads nothing.
				if (Common.selectedGameMode == 0 || Common.selectedGameMode == 1) {
					SceneTransition.load ("HQ", 3, true);
				} else if (Common.selectedGameMode == 2 || Common.selectedGameMode == 3) {
					SceneTransition.load ("MapFree", 3, true);
				}
			} else {
				SceneTransition.load ("SelectMode", 3, true);
			}
		} else {
			SceneTransition.load ("SelectMode", 3, true);
		}
	}
}
