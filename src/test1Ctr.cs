/*
 * Test screen for saving a single score to Google Play Games saved games. Start wires the buttons:
 * login toggles sign-in and sign-out, up and down change the score, and save and load call
 * LoadOrSaveData on the slot "cloudData01". LoadOrSaveData stores the direction in isSaving and
 * opens the slot. OnSavedGameOpened then reads or commits based on that flag, and ResolveConflict
 * picks a copy when two versions disagree. Stored data is the cloudData01 array joined with
 * underscores as ASCII, and element 0 is the score.
 */
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;

public class test1Ctr : MonoBehaviour {
    /** singleton */
    public static test1Ctr Instance { get; private set; }

    /// <summary>
    /// isSaving carries the requested direction from LoadOrSaveData to the asynchronous open
    /// callback; isLogin decides whether the login button signs in or out.
    /// </summary>
    bool isSaving = false, isLogin = false;
    [SerializeField]
    GameObject bt_login, bt_save, bt_load, bt_up, bt_down, tx_score;
    int score = 0;
    /// <summary>
    /// Element 0 holds the score as text, so with score 7 a save writes "7".
    /// </summary>
    string[] cloudData01 = new string[1];
    void Start () {
        Instance = this;
        bt_login.GetComponent<Button>().onClick.AddListener(() => {
            login();
        });
        bt_save.GetComponent<Button>().onClick.AddListener(() => {
            LoadOrSaveData("SAVE", "cloudData01");
        });
        bt_load.GetComponent<Button>().onClick.AddListener(() => {
            LoadOrSaveData("LOAD", "cloudData01");
        });
        bt_down.GetComponent<Button>().onClick.AddListener(() => {
            setScore(false);
        });
        bt_up.GetComponent<Button>().onClick.AddListener(() => {
            setScore(true);
        });
    }
    void SignIn()
    {
        PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder().EnableSavedGames().Build();
        PlayGamesPlatform.InitializeInstance(config);
        PlayGamesPlatform.Activate();
        // The login state and label change only when authentication succeeds. A load follows
        // straight away.
        Social.localUser.Authenticate((bool success) => {
            if (success)
            {
                isLogin = true;
                bt_login.transform.GetChild(0).GetComponent<Text>().text = "Sing out!";
            }
            LoadOrSaveData("LOAD", "cloudData01");
        });
        
    }
    public void LoadOrSaveData(string sw, string name_save)
    {
        // Save or load before authentication does nothing.
        if (Social.localUser.authenticated)
        {
            // A value of sw other than "LOAD" or "SAVE" leaves isSaving as the previous call set
            // it.
            if (sw == "LOAD")
                isSaving = false;
            if (sw == "SAVE")
                isSaving = true;
            ((PlayGamesPlatform)Social.Active).SavedGame.OpenWithManualConflictResolution(name_save,
                DataSource.ReadCacheOrNetwork,
                true, ResolveConflict, OnSavedGameOpened);
        }
    }
    void OnSavedGameOpened(SavedGameRequestStatus status, ISavedGameMetadata game)
    {
        // A failed open is dropped without any message.
        if (status == SavedGameRequestStatus.Success)
        {
            if (!isSaving)
                LoadGame(game);
            else
                SaveGame(game);
        }
    }
    /* load */
    void LoadGame(ISavedGameMetadata game)
    {
        ((PlayGamesPlatform)Social.Active).SavedGame.ReadBinaryData(game, OnSavedGameDataRead);
    }
    void OnSavedGameDataRead(SavedGameRequestStatus status, byte[] savedData)
    {
        if (status == SavedGameRequestStatus.Success)
        {
            // An empty slot reads as "0", so a first load shows score 0. Otherwise the text is
            // split on "_", which also replaces cloudData01 with an array sized by what was
            // stored. For example, "12" gives score 12.
            string data = (savedData.Length == 0) ? "0" : System.Text.Encoding.ASCII.GetString(savedData);
            cloudData01 = data.Split(Char.Parse("_"));
            score = int.Parse(cloudData01[0]);
            tx_score.GetComponent<Text>().text = string.Empty + score;
        }
    }
    /* save */
    void SaveGame(ISavedGameMetadata game)
    {
        // With score 5 this joins to "5", and the ASCII bytes of that string are committed.
        string str_data = FScript.arrJoin(cloudData01, "_");
        byte[] Saving = System.Text.Encoding.ASCII.GetBytes(str_data); //update savedata
        SavedGameMetadataUpdate update = new SavedGameMetadataUpdate.Builder().Build(); //data gui kem (Dscription, time)
        ((PlayGamesPlatform)Social.Active).SavedGame.CommitUpdate(game, update, Saving, OnSavedGameDataWritten);
    }
    void OnSavedGameDataWritten(SavedGameRequestStatus status, ISavedGameMetadata game)
    {
        if (status == SavedGameRequestStatus.Success) 
        {
            print("save xong");
        }
        else 
        {
            print("loi");
        }
    }
    /* resolve */
    void ResolveConflict(IConflictResolver resolver, ISavedGameMetadata original, byte[] originalData, ISavedGameMetadata unmerged, byte[] unmergedData)
    {
        // If either copy has no bytes, the other is chosen without parsing.
        if (originalData == null || originalData.Length == 0)
        {
            resolver.ChooseMetadata(unmerged);
        }
        else if (unmergedData == null || unmergedData.Length == 0)
        {
            resolver.ChooseMetadata(original);
        }
        else
        {
            string originaldataStr = System.Text.Encoding.ASCII.GetString(originalData);
            string unmerdataStr = System.Text.Encoding.ASCII.GetString(unmergedData);
            // Each copy is parsed as a whole integer and the higher score wins. For example, 3
            // against 8 keeps the unmerged copy; on a tie maxScore equals the original, so the
            // original is kept.
            int originalDataNum = int.Parse(originaldataStr);
            int unmergedDataNum = int.Parse(unmerdataStr);

            int maxScore = Mathf.Max(originalDataNum, unmergedDataNum);
            if(maxScore == originalDataNum)
            {
                resolver.ChooseMetadata(original);
            }
            else if(maxScore == unmergedDataNum)
            {
                resolver.ChooseMetadata(unmerged);
            }
            else
            {
                resolver.ChooseMetadata(original);
            }
        }
    }

    void login()
    {
        if (!isLogin)
        {
            SignIn();
        }
        else
        {
            // Local state and the label are reset at once, without waiting on the sign-out.
            PlayGamesPlatform.Instance.SignOut();
            isLogin = false;
            bt_login.transform.GetChild(0).GetComponent<Text>().text = "login";
        }
    }
    void setScore(bool sw)
    {
        if (sw)
            score++;
        else
        {
            // The score never drops below 0.
            if (score >= 1)
                score--;
        }
        // Writing slot 0 here means the next save commits the new score.
        cloudData01[0] = string.Empty + score;
        tx_score.GetComponent<Text>().text = string.Empty + score;
    }
}
