/*
 * Shows a sliding leaderboard panel listing the top 20 scores from one of two NCMB classes,
 * all-time or weekly, plus this device's rank, and offers static score-upload helpers. Start
 * builds 20 reusable row cells, slides the panel up from below and requests the all-time board.
 * The UnderBar's local x doubles as the selected-tab state, negative meaning weekly; Update, the
 * tab buttons and the stale-response check all read it. Query callbacks fill the cells only while
 * the panel exists and the tab still matches. Close starts the reverse slide, after which the
 * panel destroys itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardCtrl : MonoBehaviour {

    /// <summary>
    /// Frame count for both the slide-in and the slide-out; Update divides the remaining timer by
    /// it to get a progress value falling from 0.9 to 0.
    /// </summary>
    private const int TransitionTime = 10;
    /// <summary>
    /// Countdowns in frames for the slide-in and slide-out; the slide-out only runs once the
    /// slide-in has reached zero, because Update checks them as if / else-if.
    /// </summary>
    private int StartTimer;
    private int EndTimer;
    /// <summary>
    /// Resting position and panel size in world units, captured in Start before the panel is moved
    /// off screen.
    /// </summary>
    private float DefaultX;
    private float DefaultY;
    private float DefaultWidth;
    private float DefaultHeight;

	/// <summary>
	/// Twenty row objects reused for every query; the count matches the query limit of 20, so each
	/// returned record has a row to go in.
	/// </summary>
	private GameObject[] Cells;
    public Text textYourRank;
    public GameObject CellBase;
    public GameObject ScrollContents;
    public Text textBtnWeekly;
    public Text textBtnAll;
    public GameObject UnderBar;

    /// <summary>
    /// Set from outside to ask the open panel to reload the current tab on its next Update.
    /// </summary>
    public static bool Refresh;
    /// <summary>
    /// These two flags are true while an upload started by UploadScore or UploadScoreWeekly waits
    /// on the server; every callback path clears the flag it set, and LoginCtrl waits for both
    /// before closing.
    /// </summary>
    public static bool ProcessingUpload;
    public static bool ProcessingUploadWeekly;

	// Use this for initialization
	void Start () {
        StartTimer = TransitionTime;
        EndTimer = 0;
        // Size comes from a 1080 by 1920 reference layout times the local scale; the panel is then
        // placed one full height below its resting spot so the slide-in starts off screen.
        var scale = transform.localScale;
        DefaultWidth = 1080f * scale.x;
        DefaultHeight = 1920f * scale.y;
        DefaultX = transform.position.x;
        DefaultY = transform.position.y;
        transform.position = new Vector3(DefaultX, DefaultY - DefaultHeight, 0);

        Refresh = false;
        Cells = new GameObject[20];
        for (int i = 0; i < Cells.Length; i++)
        {
            Cells[i] = Instantiate(CellBase);
            Cells[i].transform.SetParent(ScrollContents.transform);
            // Rows stack downward 100 units apart inside the scroll content; ranks 1 to 20 are
            // written once here because cell i always shows the i-th record.
            Cells[i].transform.localPosition = new Vector3(0, -i * 100, 0);
            Cells[i].transform.localScale = new Vector3(1, 1, 1);
            Text textrank = Cells[i].transform.FindChild("TextRank").GetComponent<Text>();
            textrank.text = string.Format("{0}.", i+1);
        }
        textYourRank.text = string.Empty;

        GetLeaderboard();
	}
	
	// Update is called once per frame
	void Update () {
        // The UnderBar sits at negative x only while the weekly tab is selected, so the reload
        // targets whichever tab is showing.
        if (Refresh)
        {
            if(UnderBar.transform.localPosition.x < 0)
            {
                GetLeaderboardWeekly();
            }
            else
            {
                GetLeaderboard();
            }
            Refresh = false;
        }
        // With TransitionTime 10 the first frame gives StartTimer 9, progress 0.9 and a position
        // 90% of the height below rest; the tenth frame reaches 0 and the panel sits at rest.
        if (StartTimer > 0)
        {
            StartTimer--;
            var prg = (float)(StartTimer) / TransitionTime;
            transform.position = new Vector3(DefaultX, DefaultY - DefaultHeight * prg, 0);
        }
        else if (EndTimer > 0)
        {
            EndTimer--;
            var prg = (float)(EndTimer) / TransitionTime;
            // Mirror of the slide-in: progress falls from 0.9 to 0, so the downward offset grows
            // from 10% to the full height.
            transform.position = new Vector3(DefaultX, DefaultY - DefaultHeight * (1 - prg), 0);
            if (EndTimer == 0)
            {
                // Once fully off screen, ResultCtrl is flagged to check cards and the panel
                // removes itself.
                ResultCtrl.CheckCards = true;
                Destroy(gameObject);
            }
        }
	}

    /// <summary>
    /// Shared loader for both tabs: year 0 means the all-time board with no date filter, and a
    /// non-zero year limits records to those updated after that date. It clears the view, then
    /// issues two independent queries, one for the top 20 and one for this device's own record,
    /// whose callbacks may arrive in either order.
    /// </summary>
    void GetLeaderboardCommon(string boardname, int year, int month, int day)
    {
        for (int i = 0; i < Cells.Length; i++)
        {
            Cells[i].SetActive(false);
        }
        textYourRank.text = string.Empty;
        // 閉じた後やタブ切替後の応答は捨てる
        bool Stale() => this == null || (UnderBar.transform.localPosition.x < 0) != (year != 0);

        // Without a date filter the UtcNow value is never used; with one, the date built from
        // year, month and day is applied to every query below.
        System.DateTime date = System.DateTime.UtcNow;
        if (year != 0)
        {
            date = new System.DateTime(year, month, day);
        }
        {
            NCMB.NCMBQuery<NCMB.NCMBObject> query = new NCMB.NCMBQuery<NCMB.NCMBObject>(boardname);
            if (year != 0)
            {
                query.WhereGreaterThan("updateDate", date);
            }
            // Highest score first, capped at 20 rows to fit the cell array.
            query.OrderByDescending("score");
            query.Limit = 20;
            query.FindAsync((System.Collections.Generic.List<NCMB.NCMBObject> objList, NCMB.NCMBException e) =>
            {
                if (Stale()) return;
                if (e != null)
                {
                    //エラー時
                    textYourRank.text = "ランキングを取得できませんでした";
                }
                else
                {
                    // Cells were hidden above, so when fewer than 20 records come back the unused
                    // rows stay hidden.
                    for (int i = 0; i < objList.Count; i++)
                    {
                        Text textscore = Cells[i].transform.FindChild("TextScore").GetComponent<Text>();
                        Text textname = Cells[i].transform.FindChild("TextName").GetComponent<Text>();
                        Text textstar = Cells[i].transform.FindChild("TextStar").GetComponent<Text>();
                        float score = System.Convert.ToSingle(objList[i]["score"]);
                        // Scores are metres with fractional centimetres: 12.345 becomes 012m34cm,
                        // since (int)1234.5 is 1234 and 1234 % 100 is 34.
                        textscore.text = string.Format("{0:000}m{1:00}cm", (int)score, (int)(score * 100) % 100);
                        textname.text = System.Convert.ToString(objList[i]["name"]);
                        // Rows whose stored device id matches this device get a star marker.
                        if (System.Convert.ToString(objList[i]["deviceId"]) == SystemInfo.deviceUniqueIdentifier)
                        {
                            textstar.text = "★";
                        }
                        else
                        {
                            textstar.text = string.Empty;
                        }
                        Cells[i].SetActive(true);
                    }
                }
            });
        }
        {
            NCMB.NCMBQuery<NCMB.NCMBObject> query = new NCMB.NCMBQuery<NCMB.NCMBObject>(boardname);
            if (year != 0)
            {
                query.WhereGreaterThan("updateDate", date);
            }
            // Second query fetches only this device's own entry on the same board and date range.
            query.WhereEqualTo("deviceId", SystemInfo.deviceUniqueIdentifier);
            query.FindAsync((System.Collections.Generic.List<NCMB.NCMBObject> objList, NCMB.NCMBException e) =>
            {
                if (Stale()) return;
                if (e == null)
                {
                    // With no entry for this device the rank text stays empty.
                    if (objList.Count > 0)
                    {
                        float score = System.Convert.ToSingle(objList[0]["score"]);
                        NCMB.NCMBQuery<NCMB.NCMBObject> query2 = new NCMB.NCMBQuery<NCMB.NCMBObject>(boardname);
                        if (year != 0)
                        {
                            query2.WhereGreaterThan("updateDate", date);
                        }
                        // Rank is the number of entries with a strictly higher score plus one:
                        // three higher scores give rank 4, and equal scores share a rank.
                        query2.WhereGreaterThan("score", score);
                        query2.CountAsync((int count, NCMB.NCMBException e2) => {
                            if (Stale()) return;
                            if (e2 != null)
                            {
                                //エラー時
                            }
                            else
                            {
                                //件数取得成功時
                                textYourRank.text = string.Format("あなたのランクは{0}位です!", count + 1);
                            }
                        });
                    }
                }
            });
        }
    }

    void GetLeaderboard()
    {
        GetLeaderboardCommon("Leaderboard00", 0, 0, 0);
    }

    void GetLeaderboardWeekly()
    {
        // GetSundayNumber returns a date packed as decimal digits in year, month, day order;
        // division and modulo by 10000 and 100 split it back into parts for the filter.
        var date = GameData.GetSundayNumber(-9);
        var year = date / 10000;
        var month = (date / 100) % 100;
        var day = (date % 100);
        GetLeaderboardCommon("LeaderboardWeekly", year, month, day);
    }

    /// <summary>
    /// Only arms the slide-out; Update performs the animation and the destruction.
    /// </summary>
    public void Close()
    {
        EndTimer = TransitionTime;
    }
    public void ChangeWeekly()
    {
        // Acts only while the all-time tab is selected (positive x), so tapping the active tab
        // neither plays a sound nor reloads; moving the bar to -270 is what switches the tab
        // state.
        var pos = UnderBar.transform.localPosition;
        if (pos.x > 0) {
            ParentCtrl.PlayTapSound();
            UnderBar.transform.localPosition = new Vector3(-270, UnderBar.transform.localPosition.y, 0);
            textBtnWeekly.fontStyle = FontStyle.Bold;
            textBtnAll.fontStyle = FontStyle.Normal;
            GetLeaderboardWeekly();
        }
    }
    public void ChangeAll()
    {
        var pos = UnderBar.transform.localPosition;
        // Mirror of ChangeWeekly: acts only from the weekly tab and moves the bar to +270.
        if (pos.x < 0)
        {
            ParentCtrl.PlayTapSound();
            UnderBar.transform.localPosition = new Vector3(270, UnderBar.transform.localPosition.y, 0);
            textBtnWeekly.fontStyle = FontStyle.Normal;
            textBtnAll.fontStyle = FontStyle.Bold;
            GetLeaderboard();
        }
    }

    public void ChangeName()
    {
        ParentCtrl.PlayTapSound();
        // Opens the name-change scene on top of the current one.
        Application.LoadLevelAdditive("ChangeName");
    }

    /// <summary>
    /// Uploads the best score to the all-time board only while logged in. It looks up this device's
    /// record, creates one if none exists, or updates it only when the new score is higher;
    /// LocalHiScoreReported is set and saved only after a successful save, so a failed or skipped
    /// save does not set it.
    /// </summary>
    public static void UploadScore(float high_score)
    {
        if (LoginCtrl.LogIn)
        {
            ProcessingUpload = true;
            NCMB.NCMBQuery<NCMB.NCMBObject> query = new NCMB.NCMBQuery<NCMB.NCMBObject>("Leaderboard00");
            query.WhereEqualTo("deviceId", SystemInfo.deviceUniqueIdentifier);
            query.FindAsync((System.Collections.Generic.List<NCMB.NCMBObject> objList, NCMB.NCMBException e) =>
            {
                if (e == null)
                {
                    if (objList.Count == 0)
                    {
                        NCMB.NCMBObject obj = new NCMB.NCMBObject("Leaderboard00");
                        obj["name"] = GameData.Instance.NickName;
                        obj["deviceId"] = SystemInfo.deviceUniqueIdentifier;
                        obj["score"] = high_score;
                        obj.SaveAsync((NCMB.NCMBException e2) =>
                        {
                            if (e2 != null)
                            {
                                //エラー時の処理
                            }
                            else
                            {
                                //保存成功時の処理
                                GameData.Instance.LocalHiScoreReported = 1;
                                GameData.Instance.SaveData();
                            }
                            ProcessingUpload = false;
                        });
                    }
                    else
                    {
                        float old_high_score = System.Convert.ToSingle(objList[0]["score"]);
                        // A score not higher than the stored one is not sent, and the in-progress
                        // flag is still cleared.
                        if (high_score > old_high_score)
                        {
                            objList[0]["name"] = GameData.Instance.NickName;
                            objList[0]["score"] = high_score;
                            objList[0].SaveAsync((NCMB.NCMBException e2) =>
                            {
                                if (e2 != null)
                                {
                                    //エラー時の処理
                                }
                                else
                                {
                                    //更新成功時の処理
                                    GameData.Instance.LocalHiScoreReported = 1;
                                    GameData.Instance.SaveData();
                                }
                                ProcessingUpload = false;
                            });
                        }
                        else
                        {
                            ProcessingUpload = false;
                        }
                    }
                }
                else
                {
                    ProcessingUpload = false;
                }
            });
        }
    }

    /// <summary>
    /// Weekly counterpart of UploadScore with its own flag; an existing weekly record is
    /// overwritten with the given score without comparing it to the stored one.
    /// </summary>
    public static void UploadScoreWeekly(float high_score)
    {
        if (LoginCtrl.LogIn)
        {
            ProcessingUploadWeekly = true;
            NCMB.NCMBQuery<NCMB.NCMBObject> query = new NCMB.NCMBQuery<NCMB.NCMBObject>("LeaderboardWeekly");
            query.WhereEqualTo("deviceId", SystemInfo.deviceUniqueIdentifier);
            query.FindAsync((System.Collections.Generic.List<NCMB.NCMBObject> objList, NCMB.NCMBException e) =>
            {
                if (e == null)
                {
                    if (objList.Count == 0)
                    {
                        NCMB.NCMBObject obj = new NCMB.NCMBObject("LeaderboardWeekly");
                        obj["name"] = GameData.Instance.NickName;
                        obj["deviceId"] = SystemInfo.deviceUniqueIdentifier;
                        obj["score"] = high_score;
                        obj.SaveAsync((NCMB.NCMBException e2) =>
                        {
                            if (e2 != null)
                            {
                                //エラー時の処理
                            }
                            else
                            {
                                //保存成功時の処理
                                GameData.Instance.LocalHiScoreWeeklyReported = 1;
                                GameData.Instance.SaveData();
                            }
                            ProcessingUploadWeekly = false;
                        });
                    }
                    else
                    {
                        objList[0]["name"] = GameData.Instance.NickName;
                        objList[0]["score"] = high_score;
                        objList[0].SaveAsync((NCMB.NCMBException e2) =>
                        {
                            if (e2 != null)
                            {
                                //エラー時の処理
                            }
                            else
                            {
                                //更新成功時の処理
                                GameData.Instance.LocalHiScoreWeeklyReported = 1;
                                GameData.Instance.SaveData();
                            }
                            ProcessingUploadWeekly = false;
                        });
                    }
                }
                else
                {
                    ProcessingUploadWeekly = false;
                }
            });
        }
    }

}
