/*
 * Drives the login dialog: it saves the nickname, logs in to NCMB with device-stored credentials,
 * signing up with the same credentials if login fails, then pushes unreported local high scores
 * and renames this device's leaderboard records if the name changed. Success and failure both set
 * ReqClose, but Update destroys the dialog only after the LeaderboardCtrl upload flags and the
 * local rename flags have all cleared, so pending server work finishes first. LogInImmediately
 * lets the dialog log in at once without showing the name panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoginCtrl : MonoBehaviour {
	
    public InputField textNickName;
    public Text textLogin;
    public GameObject panelDialog;
    /// <summary>
    /// Static login state shared with other screens: LogIn gates uploads and leaderboard access,
    /// LogInCanceled records a failed sign-up.
    /// </summary>
    public static bool LogIn;
    public static bool LogInCanceled;
    public static bool LogInImmediately;
    /// <summary>
    /// Set when the nickname changed and cleared by each rename callback; Update will not close
    /// while either is set.
    /// </summary>
    public bool Changing;
    public bool ChangingWeekly;
    bool ReqClose;

    int debugTimer;

    /// <summary>
    /// Retries score uploads the server has not yet confirmed. The weekly score is sent only when
    /// its stored date is non-zero and equals GetSundayNumber(9); any other stored date leaves it
    /// unsent.
    /// </summary>
    void CheckScoreUpload()
    {
        // Upload new score during offline
        if (GameData.Instance.LocalHiScore > 0 && GameData.Instance.LocalHiScoreReported == 0)
        {
            LeaderboardCtrl.UploadScore(GameData.Instance.LocalHiScore);
        }
        if (GameData.Instance.LocalHiScoreWeekly > 0 && GameData.Instance.LocalHiScoreWeeklyReported == 0)
        {
            var date = GameData.GetSundayNumber(9);
            if (GameData.Instance.LocalHiScoreWeeklyDate != 0
                && (GameData.Instance.LocalHiScoreWeeklyDate == date))
            {
                LeaderboardCtrl.UploadScoreWeekly(GameData.Instance.LocalHiScoreWeekly);
            }
        }
    }

    /// <summary>
    /// Renames this device's record on both boards; each query clears its own flag whether it
    /// succeeds, finds no record or fails, and a failure opens an alert scene.
    /// </summary>
    public void ChangeName()
    {
        NCMB.NCMBQuery<NCMB.NCMBObject> query = new NCMB.NCMBQuery<NCMB.NCMBObject>("Leaderboard00");
        query.WhereEqualTo("deviceId", SystemInfo.deviceUniqueIdentifier);
        query.FindAsync((System.Collections.Generic.List<NCMB.NCMBObject> objList, NCMB.NCMBException e) =>
        {
            if (e == null)
            {
                if (objList.Count > 0)
                {
                    objList[0]["name"] = GameData.Instance.NickName;
                    objList[0].Save();
                }
            }
            else
            {
                //失敗
                AlertDialog.Message = "名前を変更できませんでした";
                Application.LoadLevelAdditive("AlertDialog");
            }
            Changing = false;
        });
        NCMB.NCMBQuery<NCMB.NCMBObject> query2 = new NCMB.NCMBQuery<NCMB.NCMBObject>("LeaderboardWeekly");
        query2.WhereEqualTo("deviceId", SystemInfo.deviceUniqueIdentifier);
        query2.FindAsync((System.Collections.Generic.List<NCMB.NCMBObject> objList, NCMB.NCMBException e) =>
        {
            if (e == null)
            {
                if (objList.Count > 0)
                {
                    objList[0]["name"] = GameData.Instance.NickName;
                    objList[0].Save();
                }
            }
            else
            {
                //失敗
                AlertDialog.Message = "名前を変更できませんでした";
                Application.LoadLevelAdditive("AlertDialog");
            }
            ChangingWeekly = false;
        });
    }

    public void Login()
    {
        // Both results are cleared first so callers polling LogIn or LogInCanceled see only this
        // attempt's outcome.
        LogIn = false;
        LogInCanceled = false;
        // On first use random GUIDs become the account name and password; they are kept in
        // GameData and saved after a successful login.
        if (GameData.Instance.UserName.Length == 0)
        {
            GameData.Instance.UserName = System.Guid.NewGuid().ToString();
            GameData.Instance.Password = System.Guid.NewGuid().ToString();
        }
        // ログイン
        NCMB.NCMBUser.LogInAsync(GameData.Instance.UserName, GameData.Instance.Password,
            (NCMB.NCMBException e) =>
            {
                if (e == null)
                {
                    LogIn = true;
                    GameData.Instance.AutoLogin = 1;
                    GameData.Instance.SaveData();
                    // Uploads raise the LeaderboardCtrl flags before ReqClose is set, so Update
                    // keeps the dialog open until they finish.
                    CheckScoreUpload();
                    LogInImmediately = false;
                    ReqClose = true;
                    Debug.Log("Login Succeeded");
                    // The rename runs only after login because it writes to the server.
                    if (Changing)
                    {
                        ChangeName();
                    }
                }
                else
                {
                    // A failed login is answered by signing up with the same credentials.
                    Debug.Log("Login Failed " + e.ErrorCode + " : " + e.ErrorMessage);
                    NCMB.NCMBUser user = new NCMB.NCMBUser();
                    user.UserName = GameData.Instance.UserName;
                    user.Password = GameData.Instance.Password;
                    user.SignUpAsync((NCMB.NCMBException e2) =>
                    {
                        if (e2 == null)
                        {
                            Debug.Log("Signup Succeeded");
                            LogIn = true;
                            GameData.Instance.AutoLogin = 1;
                            GameData.Instance.SaveData();
                            CheckScoreUpload();
                            LogInImmediately = false;
                            ReqClose = true;
                            if (Changing)
                            {
                                ChangeName();
                            }
                        }
                        else
                        {
                            LogInCanceled = true;
                            ReqClose = true;
                            // The alert appears only for a login the user started; an immediate
                            // login fails without one.
                            if(!LogInImmediately)
                            {
                                AlertDialog.Message = "ログインできませんでした";
                                Application.LoadLevelAdditive("AlertDialog");
                            }
                            LogInImmediately = false;
                            Debug.Log("Signup Failed " + e2.ErrorCode + " : " + e2.ErrorMessage);
                            Close();
                        }
                    });
                }
            }
        );
    }

    public static void Logout()
    {
        // Clears the saved auto-login setting and the shared LogIn flag, then logs out of NCMB
        // without waiting for a result.
        GameData.Instance.AutoLogin = 0;
        GameData.Instance.SaveData();
        LogIn = false;
        NCMB.NCMBUser.LogOutAsync();
    }

	void Start () {
        Changing = false;
        ChangingWeekly = false;
        textNickName.text = GameData.Instance.NickName;
        // When opened with LogInImmediately the name panel is skipped and login starts at once.
        if(LogInImmediately)
        {
            panelDialog.SetActive(false);
            textLogin.gameObject.SetActive(true);
            Login();
        }
        else
        {
            textLogin.gameObject.SetActive(false);
        }
        debugTimer = 0;
	}
	
	// Update is called once per frame
	void Update () {
        // Closing waits until ReqClose is set and all upload and rename flags are clear.
        if (ReqClose&&!LeaderboardCtrl.ProcessingUpload&&!LeaderboardCtrl.ProcessingUploadWeekly&&!Changing&&!ChangingWeekly)
        {
            Close();
        }
        // Logs the closing conditions once every 31 frames: the counter climbs to 30, and the next
        // frame logs and resets it.
        if (debugTimer < 30)
        {
            debugTimer++;
        }
        else
        {
            Debug.Log("Login Update ReqClose:" + ReqClose + " Upload:" + LeaderboardCtrl.ProcessingUpload + " UploadWeekly:" + LeaderboardCtrl.ProcessingUploadWeekly + " Changing:" + Changing + " UploadWeekly:" + ChangingWeekly);
            debugTimer = 0;
        }
	}

    public void StartLogin()
    {
        ParentCtrl.PlayTapSound();
        // An empty name shows an alert and does not log in; a changed name raises both rename
        // flags so login also updates the boards.
        if (textNickName.text.Length > 0)
        {
            if (GameData.Instance.NickName != textNickName.text)
            {
                GameData.Instance.NickName = textNickName.text;
                Changing = true;
                ChangingWeekly = true;
            }
            GameData.Instance.SaveData();
            panelDialog.SetActive(false);
            textLogin.gameObject.SetActive(true);
            Login();
        }
        else
        {
            AlertDialog.Message = "名前を入れてください";
            Application.LoadLevelAdditive("AlertDialog");
        }
    }

    public void Close()
    {
        Destroy(gameObject);

    }
}
