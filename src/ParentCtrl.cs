using UnityEngine;

/// <summary>
/// The script of the scene "Parent", which starts the game: it shows the banner, plays the menu
/// BGM, logs in at once when AutoLogin is set, and opens the top menu.
/// </summary>
public class ParentCtrl : MonoBehaviour {
	static ParentCtrl instance;
	// BackgroundCtrl sets it to the background set it shows; GameController picks the enemies by it.
	public static int StageCount;

	public AudioSource audioBGM;
	public AudioSource audioTap;

	void Start () {
		instance = this;
		ShowBanner();
		if(GameData.Instance.EnableBGM!=0) {
			audioBGM.Play();
		}
		if(GameData.Instance.AutoLogin!=0) {
			LoginCtrl.LogInImmediately = true;
			Application.LoadLevelAdditive("Login");
		}
		Application.LoadLevelAdditive("Scene01Top");
	}

	public static void PlayTapSound() {
		if(GameData.Instance.EnableSound!=0) {
			instance.audioTap.Play();
		}
	}

	public static void StopBGM() {
		instance.audioBGM.Stop();
	}

	public static void ShowBanner() {
		AdService.ShowBanner();
	}

	public static void HideBanner() {
		AdService.HideBanner();
	}

	public static void RequestInterstitial() {
		AdService.RequestInterstitial();
	}

	public static void ShowInterstitial() {
		AdService.ShowInterstitial();
	}
}
