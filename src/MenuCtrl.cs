/*
 * Controls a menu sub-scene's entry and exit animation and its navigation buttons. Start puts the
 * panel in the starting state of the current transition type, Update animates it in over
 * TransitionTime frames, and the Goto methods record a target scene and start the exit animation;
 * when that ends, every object tagged Scene is destroyed and the target is loaded additively. The
 * transition type is static, so the type chosen when leaving one menu is also used by the next
 * menu's entry. Update also blinks a new-collection label while new cards exist.
 */
using UnityEngine;
using System.IO;

public class MenuCtrl : MonoBehaviour {

    private const int TransitionTime = 10;

    public enum TransitionType
    {
        Alpha = 0,
        Scale,
        MoveLeft,
        MoveRight,
        MoveUp,
        MoveDown,
    }
    /// <summary>
    /// Static so it carries over from the scene that started the change to the MenuCtrl of the
    /// scene it loads.
    /// </summary>
    private static TransitionType Transition;

    private Vector3 DefaultScale;
    private float DefaultX;
    private float DefaultY;
    private float DefaultWidth;
    private float DefaultHeight;
    private int StartTimer;
    private int EndTimer;
    private string NextScene;

    private int AnimeTimer;

    private GameObject textNew;


    CanvasGroup canvasGroup;

	// Use this for initialization
	void Start () {
        AnimeTimer = 0;
        StartTimer = TransitionTime;
        DefaultScale = transform.localScale;
        canvasGroup = GetComponent<CanvasGroup>();
        // Panel size from a 1080 by 1920 reference layout times the starting scale, used by the
        // move transition.
        DefaultWidth = 1080f * DefaultScale.x;
        DefaultHeight = 1920f * DefaultScale.y;
        DefaultX = transform.position.x;
        DefaultY = transform.position.y;
        // The label is looked up by name and hidden at start; if no such object exists, the blink
        // in Update is skipped.
        textNew = GameObject.Find("TextExistNewCollection");
        if (textNew != null)
        {
            textNew.SetActive(false);
        }
        switch (Transition)
        {
        case TransitionType.Alpha:
            canvasGroup.alpha = 0;
            break;
        case TransitionType.Scale:
            transform.localScale = new Vector3(0, 0, 0);
            break;
        case TransitionType.MoveLeft:
            transform.position = new Vector3(DefaultX + DefaultWidth, DefaultY, 0);
            break;
        case TransitionType.MoveRight:
            break;
        case TransitionType.MoveUp:
            break;
        case TransitionType.MoveDown:
            break;
        }
    }

	// Update is called once per frame
	void Update () {
        if (StartTimer > 0)
        {
            StartTimer--;
            var prg = (float)(StartTimer) / TransitionTime;
            switch (Transition)
            {
            case TransitionType.Alpha:
                // Progress counts down from 0.9 to 0, so alpha rises from 0.1 to 1 and scale grows
                // toward DefaultScale; MoveLeft slides from one panel width right of rest back to
                // rest.
                canvasGroup.alpha = 1 - prg;
                break;
            case TransitionType.Scale:
                transform.localScale = DefaultScale * (1 - prg);
                break;
            case TransitionType.MoveLeft:
                transform.position = new Vector3(DefaultX + DefaultWidth * prg, DefaultY, 0);
                break;
            case TransitionType.MoveRight:
                break;
            case TransitionType.MoveUp:
                break;
            case TransitionType.MoveDown:
                break;
            }
        }
        else if (EndTimer > 0)
        {
            EndTimer--;
            var prg = (float)(EndTimer) / TransitionTime;
            switch (Transition)
            {
            case TransitionType.Alpha:
                canvasGroup.alpha = prg;
                break;
            case TransitionType.Scale:
                transform.localScale = DefaultScale * prg;
                break;
            case TransitionType.MoveLeft:
                // Exit reverses the entry: alpha and scale shrink toward 0, and MoveLeft slides
                // out to one width left of rest.
                transform.position = new Vector3(DefaultX - DefaultWidth * (1- prg), DefaultY, 0);
                break;
            case TransitionType.MoveRight:
                break;
            case TransitionType.MoveUp:
                break;
            case TransitionType.MoveDown:
                break;
            }
            if (EndTimer == 0)
            {
                // The current sub-scene's tagged objects are removed before the next sub-scene is
                // loaded on top of the remaining scenes.
                CleanSubScene();
                Application.LoadLevelAdditive(NextScene);
            }
        }
        if (textNew != null)
        {
            AnimeTimer++;
            // Runs every 16 frames and bit 16 alternates the outcome: the label hides at frame 16,
            // shows at 32 if a new card exists, hides at 48, and so on on a 32-frame cycle.
            if ((AnimeTimer & 15) ==0)
            {
                if ((AnimeTimer & 16) == 0)
                {
                    if (GameData.Instance.ExistNewCard())
                    {
                        textNew.SetActive(true);
                    }

                }
                else
                {
                    textNew.SetActive(false);
                }
            }
        }
	}

    void GotoNextScene(TransitionType ttype, string nextscene)
    {
        Transition = ttype;
        NextScene = nextscene;
        // Zeroing StartTimer cuts short any unfinished entry animation, since Update only runs the
        // exit once StartTimer is 0; disabling interaction stops further taps from starting
        // another change during the exit.
        StartTimer = 0;
        EndTimer = TransitionTime;
        canvasGroup.interactable = false;
        
    }

    /// <summary>
    /// Static helpers that destroy every object carrying the given tag; Unity's Destroy takes
    /// effect at the end of the frame.
    /// </summary>
    public static void CleanSubScene()
    {
        GameObject[] deleteObjs = GameObject.FindGameObjectsWithTag("Scene");
        foreach (GameObject delObj in deleteObjs)
        {
            Destroy(delObj);
        }
    }
    public static void RemoveBG()
    {
        GameObject[] deleteObjs = GameObject.FindGameObjectsWithTag("Background");
        foreach (GameObject delObj in deleteObjs)
        {
            Destroy(delObj);
        }
    }

    public void GotoTop()
    {
        ParentCtrl.PlayTapSound();
        GotoNextScene(TransitionType.Alpha, "Scene01Top");
    }

    public void GotoTopFromGame()
    {
        ParentCtrl.PlayTapSound();
        // Removes the stored ss.png file if present, then replaces the whole scene set with Parent
        // without the exit animation.
        if(File.Exists(Application.persistentDataPath + "/ss.png")){
            File.Delete(Application.persistentDataPath + "/ss.png");
        }
        Application.LoadLevelAsync("Parent");
    }

    public void GotoGame()
    {
        ParentCtrl.PlayTapSound();
        // Before the game scene, background music stops, the banner hides and an interstitial is
        // requested, then the usual fade-out runs.
        ParentCtrl.StopBGM();
        ParentCtrl.HideBanner();
        ParentCtrl.RequestInterstitial();
        GotoNextScene(TransitionType.Alpha, "Scene02Game");
    }

    public void GotoInfo()
    {
        ParentCtrl.PlayTapSound();
        GotoNextScene(TransitionType.Alpha, "Scene05Info");
    }

    public void GotoSetting()
    {
        ParentCtrl.PlayTapSound();
        GotoNextScene(TransitionType.Alpha, "Scene06Setting");
    }

    public void GotoCollection()
    {
        ParentCtrl.PlayTapSound();
        // The collection scene opens on top of this one without a transition or cleanup.
        Application.LoadLevelAdditive("Scene07Collection");
    }

    public void GotoCredit()
    {
        ParentCtrl.PlayTapSound();
        GotoNextScene(TransitionType.Alpha, "Scene08Credit");
    }

    public void GotoHowTo()
    {
        ParentCtrl.PlayTapSound();
        GotoNextScene(TransitionType.Alpha, "Scene09HowTo");
        
    }

    public void GotoWeb()
    {
        ParentCtrl.PlayTapSound();
        // Counts the visit and saves it, flags ResultCtrl to check cards, then opens the external
        // site.
        GameData.Instance.CntWebSite++;
        GameData.Instance.SaveData();
        ResultCtrl.CheckCards = true;
        Application.OpenURL("http://gamestudio.example");
    }

    public void GotoLeaderboard()
    {
        ParentCtrl.PlayTapSound();
        // Logged-in users open the leaderboard and the visit is counted; others get the login
        // dialog instead.
        if (LoginCtrl.LogIn)
        {
            GameData.Instance.CntLeaderboard++;
            GameData.Instance.SaveData();
            Application.LoadLevelAdditive("Leaderboard");
        }
        else
        {
            Application.LoadLevelAdditive("Login");
        }
    }

    public void DebugAllOn()
    {
        GameData.Instance.AllCardsOn();
    }

    public void DebugDelSaveData()
    {
        // Reloading right after deleting keeps the in-memory GameData consistent with storage.
        GameData.Instance.DeleteSaveData();
        GameData.Instance.LoadData();
    }
}
