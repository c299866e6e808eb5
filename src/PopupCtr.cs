/*
 * Runs the game's popup dialogs as a stack. SetPanel(name, true) pauses play, fades in the BGR
 * backdrop, instantiates the named prefab, wires its buttons by child index in setElementButton
 * and slides the panel in. SetPanel(..., false) flies the top panel out and brings back the one
 * beneath it. The nPanel list is the shared stack, and the on flag locks the button handlers until
 * the current slide ends. Before a close, callers store a mode in confirm_sw, which finishOff
 * reads afterwards to resume play, restart the game or run the bomb effect, while purchases,
 * rewards and sound toggles go through PlayerPrefs keys from GameLoad.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Firebase.Analytics;
using Firebase;
using UnityEngine.Purchasing;
public class PopupCtr : MonoBehaviour
{
    /// <summary>
    /// Assigned in Start only when still null, so a second PopupCtr never replaces the first, and
    /// the field stays null until the first one's Start has run.
    /// </summary>
    public static PopupCtr instance;
    /// <summary>
    /// Prefabs chosen by name in SetPanel: Setting, Over, Shop, Continue, Confirm and Quest, with
    /// Pu_QC used for the name Introduce.
    /// </summary>
    [SerializeField]
    private GameObject Pu_Setting, Pu_Over, Pu_Shop, Pu_Continue, Pu_Confirm, Pu_Quest, Pu_QC;
    /// <summary>
    /// Prefab for the short notice spawned by callNotifyPn; its first child must carry a Text.
    /// </summary>
    [SerializeField]
    private GameObject prTbTx;
    /// <summary>
    /// Input lock checked by most handlers. SetPanel clears it on every open and close, and it is
    /// set again when the slide-in or fly-out tween completes.
    /// </summary>
    [SerializeField]
    private bool on = false;
    /// <summary>
    /// Stack of open panel instances, newest last. Only the top one is a child of BGR; the ones
    /// below are parked under emt at 0.3 scale.
    /// </summary>
    [SerializeField]
    private List<GameObject> nPanel = new List<GameObject>();
    /// <summary>
    /// Mode code read by finishOff after a close and by the Confirm buttons: 1 resumes play, 2
    /// restarts, 5 watch video, 6 rating, 7 update, 8 paid help. Set it before calling
    /// SetPanel(..., false), because the close reads it only at the end.
    /// </summary>
    public int confirm_sw = 0;
    /// <summary>
    /// Countdown for the Continue panel. Setting it to -2 stops demTime, which acts only on values
    /// of 1 or more and on exactly 0.
    /// </summary>
    private int _time;
    /// <summary>
    /// Each holds the live instance of one popup kind once setElementButton wires it. Unity's null
    /// check turns true after the instance is destroyed, which the != null guards below rely on.
    /// </summary>
    private GameObject ob_setting, ob_over, ob_shop, ob_Continue, ob_Confirm, ob_Quest, ob_Qc;
    /// <summary>
    /// Parking parents: emt holds panels covered by a newer one, and emt2 holds the top panel while
    /// it flies out.
    /// </summary>
    [SerializeField]
    private GameObject emt, emt2;
    /// <summary>
    /// Sprites for the two sound toggles: index 0 is used for the off state and index 1 for the on
    /// state.
    /// </summary>
    [SerializeField]
    private Sprite[] arBTMS1 = new Sprite[2];
    /// <summary>
    /// Body, title and button texts that callConfirm sets and that the Confirm wiring copies into
    /// the panel.
    /// </summary>
    public string confirm_conten = string.Empty;
    private string confirm_conten2 = string.Empty, confirm_conten3 = string.Empty;
    /// <summary>
    /// Backdrop Image that hosts the top panel. It fades to 0.8 alpha when the first panel opens,
    /// and it fades out and is deactivated when the last one closes.
    /// </summary>
    public GameObject BGR;
    private string link = string.Empty;
    void Start()
    {
        if (instance == null)
        {
            instance = this;
        }
    }
    /// <summary>
    /// Opens the named popup when sw is true, or closes the top one when it is false. An open
    /// always pauses play and clears on, even for an unknown name, which creates no panel. With
    /// panels present, a close runs finishOff after the 0.36 s fly-out; with none, finishOff runs
    /// after 0.3 s.
    /// </summary>
    public void SetPanel(string namePopup, bool sw)
    {
        if (sw == true)
        {
            Play.instance.onPlay = false;
            on = false;
            // Only the first panel of a stack starts the fade, so opening a nested panel does not
            // restart it.
            if (!BGR.activeInHierarchy)
            {
                BGR.SetActive(true);
                BGR.GetComponent<Image>().DOFade(0.8f, 0.4f);
            }
            GameObject nPan = null;
            switch (namePopup)
            {
                case "Setting":
                    nPan = Pu_Setting;
                    break;
                case "Continue":
                    nPan = Pu_Continue;
                    break;
                case "Over":
                    nPan = Pu_Over;
                    break;
                case "Shop":
                    nPan = Pu_Shop;
                    break;
                case "Confirm":
                    nPan = Pu_Confirm;
                    break;
                case "Quest":
                    nPan = Pu_Quest;
                    break;
                case "Introduce":
                    nPan = Pu_QC;
                    break;
            }
            if (nPan != null)
            {
                // Instances start at world position (0, 13, 0); setElementButton then slides them
                // to local y 0.
                nPanel.Add(Instantiate(nPan, new Vector3(0, 13, 0), Quaternion.identity));
                // SetParent keeps the world transform here, so the next line resets the local
                // scale to one after reparenting.
                nPanel[nPanel.Count - 1].transform.SetParent(BGR.transform);
                nPanel[nPanel.Count - 1].transform.localScale = Vector3.one;

                // Keeps the local x and y but zeroes the local z so the panel lies in the
                // backdrop's plane.
                nPanel[nPanel.Count - 1].GetComponent<RectTransform>().localPosition = new Vector3(nPanel[nPanel.Count - 1].GetComponent<RectTransform>().localPosition.x, nPanel[nPanel.Count - 1].GetComponent<RectTransform>().localPosition.y, 0);
                // Wiring expects the new panel to be last in nPanel, because every case reads
                // nPanel[Count - 1].
                setElementButton(namePopup);
            }
        }
        else
        {
            on = false;
            if (nPanel.Count > 1)
            {
                // last pannle set parent is empty
                nPanel[nPanel.Count - 1].transform.SetParent(emt2.transform);
                // scale of previous pannel is 1
                nPanel[nPanel.Count-2].transform.DOScale(1, 0.35f);
                // add previous pannel to bg
                nPanel[nPanel.Count - 2].transform.SetParent(BGR.transform);
            }
            // Count is still the size before removal, so 1 means the panel being closed is the
            // last one.
            if (nPanel.Count <= 1)
            {
                //if last panel is main

                //disable last bg
                BGR.GetComponent<Image>().DOFade(0f, 0.4f).OnComplete(() =>
                {
                    BGR.SetActive(false);
                });



            }
            if (nPanel.Count > 0)
            {
                // The callback reads the list only when the tween ends, so it destroys and removes
                // whichever panel is last at that moment. It then unlocks input and runs
                // finishOff.
                nPanel[nPanel.Count - 1].transform.DOLocalMoveY(1300, 0.36f).SetEase(Ease.InBack).OnComplete(() =>
                 {
                     Destroy(nPanel[nPanel.Count - 1]);
                     nPanel.RemoveAt(nPanel.Count - 1);
                     on = true;
                     finishOff();
                 });
            }
            else
            {
                // There is no panel to animate, but finishOff still runs, 0.3 s later.
                Invoke("finishOff", 0.3f);
            }
        }
    }
    /// <summary>
    /// Wires the newest panel's buttons by fixed child indexes, so each prefab's child order is
    /// part of the contract and reordering children breaks the handlers. It then parks the panel
    /// below and starts the 0.4 s slide-in that sets on.
    /// </summary>
    private void setElementButton(string swName)
    {
        switch (swName)
        {
            case "Setting":
                // Setting uses children 1 to 7: reset confirm, rankings, shop, store page, the two
                // sound toggles (a button under children 5 and 6) and close.
                ob_setting = nPanel[nPanel.Count - 1];
                ob_setting.transform.GetChild(1).GetComponent<Button>().onClick.AddListener(() =>
                {
                    callConfirm("resetGame");
                });
                ob_setting.transform.GetChild(2).GetComponent<Button>().onClick.AddListener(() =>
                {
                    viewRankings();
                });
                ob_setting.transform.GetChild(3).GetComponent<Button>().onClick.AddListener(() =>
                {
                    shopBt();
                });
                ob_setting.transform.GetChild(4).GetComponent<Button>().onClick.AddListener(() =>
                {
                    likeBt();
                });
                ob_setting.transform.GetChild(5).transform.GetChild(0).GetComponent<Button>().onClick.AddListener(() =>
                {
                    MusicSound(true);
                });
                ob_setting.transform.GetChild(6).transform.GetChild(0).GetComponent<Button>().onClick.AddListener(() =>
                {
                    MusicSound(false);
                });
                ob_setting.transform.GetChild(7).GetComponent<Button>().onClick.AddListener(() =>
                {
                    exitPoup(1);
                });
                // _SOUND packs two toggles as 0 to 3: 1 is added while the child 5 toggle is on
                // and 2 while the child 6 toggle is on. States 0 and 2 show child 5 as off, states
                // 0 and 1 show child 6 as off; otherwise the prefab's own sprite stays.
                if (PlayerPrefs.GetInt(GameLoad._SOUND) == 2 || PlayerPrefs.GetInt(GameLoad._SOUND) == 0)
                {
                    ob_setting.transform.GetChild(5).transform.GetChild(0).GetComponent<Image>().sprite = arBTMS1[0];
                }
                if (PlayerPrefs.GetInt(GameLoad._SOUND) < 2)
                {
                    ob_setting.transform.GetChild(6).transform.GetChild(0).GetComponent<Image>().sprite = arBTMS1[0];
                }
                break;
            case "Continue":
                ob_Continue = nPanel[nPanel.Count - 1];
                // _time starts one above the shown 10. The first tick after one second takes it to
                // 10, the eleventh reaches 0, and about 12 s after opening the panel is swapped
                // for Over.
                _time = 11;
                ob_Continue.transform.GetChild(1).GetComponent<Text>().text = "10";
                ob_Continue.transform.GetChild(2).GetComponent<Button>().onClick.AddListener(() =>
                {
                    yesWatch();
                });
                ob_Continue.transform.GetChild(3).GetComponent<Button>().onClick.AddListener(() =>
                {
                    exitPoup(4);
                });
                StartCoroutine(demTime());
                break;
            case "Over":
                ob_over = nPanel[nPanel.Count - 1];
                ob_over.transform.GetChild(1).transform.GetChild(0).GetComponent<Text>().text = string.Empty + Play.instance.Score;
                ob_over.transform.GetChild(1).transform.GetChild(1).GetComponent<Text>().text = string.Empty + Play.instance.Best;
                int coinCt = 0;
                // Coin reward by score: above 500 and below 2000 gives 50, 2000 up to 4999 gives
                // 200, 5000 and up gives 500, and 500 or less gives nothing. For example, a score
                // of 3000 adds 200 to _COIN, and the label reads +200 COIN.
                if (Play.instance.Score > 500 && Play.instance.Score < 2000)
                {
                    coinCt = 50;
                }
                if (Play.instance.Score >= 2000 && Play.instance.Score < 5000)
                {
                    coinCt = 200;
                }
                if (Play.instance.Score >= 5000)
                {
                    coinCt = 500;
                }
                if (coinCt > 0)
                {
                    PlayerPrefs.SetInt(GameLoad._COIN, (PlayerPrefs.GetInt(GameLoad._COIN) + coinCt));
                    // setTx(4) follows every change to _COIN made in this class.
                    Play.instance.setTx(4);
                }
                ob_over.transform.GetChild(1).transform.GetChild(2).GetComponent<Text>().text = "+" + coinCt + " COIN";
                ob_over.transform.GetChild(2).GetComponent<Button>().onClick.AddListener(() =>
                {
                    playAgainBt();
                });
                ob_over.transform.GetChild(3).GetComponent<Button>().onClick.AddListener(() =>
                {
                    viewRankings();
                });
                ob_over.transform.GetChild(4).GetComponent<Button>().onClick.AddListener(() =>
                {
                    likeBt();
                });

                // After 0.2 s, calSoundOver stops the music source and plays the lose clip.
                Invoke("calSoundOver", 0.2f);
                break;
            case "Shop":

                // The item buttons are children 0 to 9 of the shop's first grandchild, and each
                // calls setBuying with its own index. Child 1 closes the shop and child 2 shows
                // the coin total.
                ob_shop = nPanel[nPanel.Count - 1];
                ob_shop.transform.GetChild(0).transform.GetChild(0).transform.GetChild(0).GetComponent<Button>().onClick.AddListener(() =>
                {
                    setBuying(0);
                });
                ob_shop.transform.GetChild(0).transform.GetChild(0).transform.GetChild(1).GetComponent<Button>().onClick.AddListener(() =>
                {
                    setBuying(1);
                });
                ob_shop.transform.GetChild(0).transform.GetChild(0).transform.GetChild(2).GetComponent<Button>().onClick.AddListener(() =>
                {
                    setBuying(2);
                });
                // Children 3 and 4 get listeners only while _ADS is above zero. Otherwise both are
                // disabled and dimmed to 0.2 alpha, the same way offBoxBuyAds does it.
                if (PlayerPrefs.GetInt(GameLoad._ADS) > 0)
                {
                    ob_shop.transform.GetChild(0).transform.GetChild(0).transform.GetChild(3).GetComponent<Button>().onClick.AddListener(() =>
                    {
                        setBuying(3);
                    });
                    ob_shop.transform.GetChild(0).transform.GetChild(0).transform.GetChild(4).GetComponent<Button>().onClick.AddListener(() =>
                    {
                        setBuying(4);
                    });
                }
                else
                {
                    Color t = Color.white;
                    t.a = 0.2f;
                    ob_shop.transform.GetChild(0).transform.GetChild(0).transform.GetChild(3).GetComponent<Button>().enabled = false;
                    ob_shop.transform.GetChild(0).transform.GetChild(0).transform.GetChild(3).GetComponent<Image>().color = t;
                    ob_shop.transform.GetChild(0).transform.GetChild(0).transform.GetChild(3).transform.GetChild(0).GetComponent<Text>().color = t;
                    ob_shop.transform.GetChild(0).transform.GetChild(0).transform.GetChild(3).transform.GetChild(0).transform.GetChild(0).GetComponent<Text>().color = t;
                    ob_shop.transform.GetChild(0).transform.GetChild(0).transform.GetChild(4).GetComponent<Button>().enabled = false;
                    ob_shop.transform.GetChild(0).transform.GetChild(0).transform.GetChild(4).GetComponent<Image>().color = t;
                    ob_shop.transform.GetChild(0).transform.GetChild(0).transform.GetChild(4).transform.GetChild(0).GetComponent<Text>().color = t;
                }
                ob_shop.transform.GetChild(0).transform.GetChild(0).transform.GetChild(5).GetComponent<Button>().onClick.AddListener(() =>
                {
                    setBuying(5);
                });
                ob_shop.transform.GetChild(0).transform.GetChild(0).transform.GetChild(6).GetComponent<Button>().onClick.AddListener(() =>
                {
                    setBuying(6);
                });
                ob_shop.transform.GetChild(0).transform.GetChild(0).transform.GetChild(7).GetComponent<Button>().onClick.AddListener(() =>
                {
                    setBuying(7);
                });
                ob_shop.transform.GetChild(0).transform.GetChild(0).transform.GetChild(8).GetComponent<Button>().onClick.AddListener(() =>
                {
                    setBuying(8);
                });
                ob_shop.transform.GetChild(0).transform.GetChild(0).transform.GetChild(9).GetComponent<Button>().onClick.AddListener(() =>
                {
                    setBuying(9);
                });
                ob_shop.transform.GetChild(1).GetComponent<Button>().onClick.AddListener(() =>
                {
                    exitPoup(2);
                });
                // Fills the coin label now that ob_shop points at this instance.
                ssetTextCoin();
                break;
            case "Confirm":
                // Child 0 takes the title, and its own child takes the body text. Child 1 is the
                // yes button, labelled with confirm_conten3, and child 2 is the no button.
                ob_Confirm = nPanel[nPanel.Count - 1];
                ob_Confirm.transform.GetChild(0).GetComponent<Text>().text = confirm_conten2;
                ob_Confirm.transform.GetChild(0).transform.GetChild(0).GetComponent<Text>().text = confirm_conten;
                ob_Confirm.transform.GetChild(1).transform.GetChild(0).GetComponent<Text>().text = confirm_conten3;
                ob_Confirm.transform.GetChild(1).GetComponent<Button>().onClick.AddListener(() =>
                {
                    yesPupup();
                });
                ob_Confirm.transform.GetChild(2).GetComponent<Button>().onClick.AddListener(() =>
                {
                    exitPoup(3);
                });
                break;
            case "Quest":
                ob_Quest = nPanel[nPanel.Count - 1];
                ob_Quest.transform.GetChild(1).GetComponent<Button>().onClick.AddListener(() =>
                {
                    exitPoup(1);
                });
                break;
            case "Introduce":
                ob_Qc = nPanel[nPanel.Count - 1];
                ob_Qc.transform.GetChild(1).GetComponent<Button>().onClick.AddListener(() =>
                {
                    pathCaiGame();
                });
                ob_Qc.transform.GetChild(2).GetComponent<Button>().onClick.AddListener(() =>
                {
                    exitPoup(1);
                });
                // Closes the Introduce panel through exitPoup(1) after 30 s if it still exists.
                // exitPoup ignores the call while on is false.
                Invoke("offIntroduce", 30);
                break;
        }
        // The panel underneath shrinks to 0.3 and moves under emt; closing the top panel scales it
        // back to 1 under BGR.
        if (nPanel.Count > 1)
        {
            nPanel[nPanel.Count - 2].transform.localScale = new Vector3(0.3f, 0.3f, 0.3f);
            nPanel[nPanel.Count - 2].transform.SetParent(emt.transform);
        }
        // on becomes true here, after the 0.4 s slide-in, and after a close's fly-out; it unlocks
        // all button handlers.
        nPanel[nPanel.Count - 1].transform.DOLocalMoveY(0, 0.4f).SetEase(Ease.OutBack).OnComplete(() =>
         {
             on = true;
         });
    }
    private void calSoundOver()
    {
        AudioCtr.instance.audioSource.Stop();
        FScript._play(AudioCtr.instance.youLose);
    }
    /// <summary>
    /// Runs after every close and acts on confirm_sw. Case 1 resumes play only when the stack is
    /// empty. Case 2 logs a replay, restarts the music source when the child 5 toggle is on (1 or
    /// 3), and resets the game. Case 8 runs cEffBom and then switches to 1, so later closes resume
    /// play. Other values do nothing.
    /// </summary>
    private void finishOff()
    {
        switch (confirm_sw)
        {
            case 0:
                break;
            case 1:
                if (nPanel.Count < 1)
                {
                    Play.instance.onPlay = true;
                    Play.act = false;
                    Play.instance.useIt = false;
                }
                break;
            case 2:
                FirebaseAnalytics.LogEvent("replay_game", "percent", 1);
                int sound = PlayerPrefs.GetInt(GameLoad._SOUND);
                if (sound == 3 || sound == 1)
                {
                    AudioCtr.instance.audioSource.Play();
                }
                Play.instance.resetGame();
                break;
            case 3:
                break;
            case 4:
                break;
            case 5:
                break;
            case 6:
                break;
            case 7:
                break;
            case 8:
                Play.instance.cEffBom();
                confirm_sw = 1;
                break;
            case 9:
                break;
        }

    }
    /// <summary>
    /// Same resume step as finishOff case 1, for paths that remove panels without the animated
    /// close. It does nothing while any panel is still listed.
    /// </summary>
    public void checkOnPlay()
    {
        if (nPanel.Count <= 0)
        {
            Play.instance.onPlay = true;
            Play.act = false;
            Play.instance.useIt = false;
        }
    }
    /// <summary>
    /// Closes dialogs according to tpe; it does nothing while on is false, including during
    /// slide-in and fly-out.
    /// </summary>
    public void exitPoup(int tpe)
    {
        if (on == true)
        {
            switch (tpe)
            {
                case 0:
                    break;
                case 1://bt main
                    confirm_sw = 1;
                    SetPanel(string.Empty, false);
                    break;
                case 2://shop->setting
                    // When Shop was opened from Setting, the Setting instance is at Count - 2. It
                    // is removed first, so closing Shop then empties the stack and fades BGR out.
                    if (ob_setting != null)
                    {
                        Destroy(ob_setting);
                        nPanel.RemoveAt(nPanel.Count - 2);
                    }
                    confirm_sw = 1;
                    SetPanel("Shop", false);
                    break;
                case 3:
                    // Handles the Confirm panel's no button. For watch video (5), the video button
                    // is re-enabled, and the panel then closes like any other.
                    if (confirm_sw == 5)
                    {
                        Play.instance.setAtBtVD(true);
                    }
                    // Declining rating (6) or help (8) removes Confirm at once, without animation,
                    // and opens Over over the still-active backdrop. Declining rating first offers
                    // help when _COIN is at least 1000 times _PAYCOIN1; with _PAYCOIN1 at 2, that
                    // is 2000 coins.
                    if (confirm_sw == 6 || confirm_sw == 8)
                    {
                        if (ob_Confirm != null)
                        {
                            Destroy(ob_Confirm);
                            nPanel.RemoveAt(nPanel.Count - 1);
                        }
                        if (confirm_sw == 8)
                        {
                            SetPanel("Over", true);
                        }
                        else
                        {
                            if (PlayerPrefs.GetInt(GameLoad._COIN) >= 1000 * PlayerPrefs.GetInt(GameLoad._PAYCOIN1))
                            {
                                callConfirm("help");
                            }
                            else
                            {
                                SetPanel("Over", true);
                                // Reaching Over this way resets the help price multiplier to 1.
                                PlayerPrefs.SetInt(GameLoad._PAYCOIN1, 1);
                            }
                        }
                    }
                    else
                    {
                        confirm_sw = 1;
                        SetPanel(string.Empty, false);
                    }
                    break;
                case 4:
                    // Declining Continue: -2 halts demTime before the panel is swapped for Over.
                    _time = -2;
                    if (ob_Continue != null)
                    {
                        Destroy(ob_Continue);
                        nPanel.RemoveAt(nPanel.Count - 1);
                    }
                    SetPanel("Over", true);
                    break;
                case 5:
                    break;
            }
        }
    }
    private void viewRankings()
    {
        if (on == true)
        {
            NetworkCtr.ShowLeaderboardsUI();
        }
    }
    public void shopBt()
    {
        if (on == true)
        {
            SetPanel("Shop", true);
        }
    }

    /// <summary>
    /// Opens a fixed store page. Unlike most handlers, it does not check on.
    /// </summary>
    public void likeBt()
    {
        link = "https://play.google.com/store/apps/details?id=com.example.blockcolorpuzzle";
        Application.OpenURL(link);
    }
    /// <summary>
    /// Flips one of the two toggles packed in _SOUND. When sw is true, it flips the 1 part (child
    /// 5) and also stops or plays the music source. When sw is false, it flips the 2 part (child 6)
    /// and only changes the stored value. For example, from 3, turning child 5 off stores 2.
    /// </summary>
    private void MusicSound(bool sw)
    {
        if (on == true)
        {
            int rt = PlayerPrefs.GetInt(GameLoad._SOUND);
            // 0,1,2,3

            if (sw == true)
            {
                if (rt == 1 || rt == 3)
                {
                    ob_setting.transform.GetChild(5).transform.GetChild(0).GetComponent<Image>().sprite = arBTMS1[0];
                    AudioCtr.instance.audioSource.Stop();
                    if (rt == 1)
                    {
                        PlayerPrefs.SetInt(GameLoad._SOUND, 0);
                    }
                    else
                    {
                        PlayerPrefs.SetInt(GameLoad._SOUND, 2);
                    }
                }
                else
                {
                    ob_setting.transform.GetChild(5).transform.GetChild(0).GetComponent<Image>().sprite = arBTMS1[1];
                    AudioCtr.instance.audioSource.Play();
                    if (rt == 0)
                    {
                        PlayerPrefs.SetInt(GameLoad._SOUND, 1);
                    }
                    else
                    {
                        PlayerPrefs.SetInt(GameLoad._SOUND, 3);
                    }
                }
            }
            else
            {
                if (rt == 2 || rt == 3)
                {
                    ob_setting.transform.GetChild(6).transform.GetChild(0).GetComponent<Image>().sprite = arBTMS1[0];
                    if (rt == 2) { PlayerPrefs.SetInt(GameLoad._SOUND, 0); }
                    else { PlayerPrefs.SetInt(GameLoad._SOUND, 1); }
                }
                else
                {
                    ob_setting.transform.GetChild(6).transform.GetChild(0).GetComponent<Image>().sprite = arBTMS1[1];
                    if (rt == 0) { PlayerPrefs.SetInt(GameLoad._SOUND, 2); }
                    else { PlayerPrefs.SetInt(GameLoad._SOUND, 3); }
                }
            }
        }
    }
    /// <summary>
    /// Removes Over without animation and lets the close step handle what remains; confirm_sw 2
    /// makes finishOff reset the game. The interstitial is requested right away, before that reset
    /// runs.
    /// </summary>
    private void playAgainBt()
    {

        if (on == true)
        {
            confirm_sw = 2;
            Destroy(ob_over);
            nPanel.RemoveAt(nPanel.Count - 1);
            SetPanel(string.Empty, false);
            NetworkCtr.Instance.ShowInterstitial();
        }
    }
    /// <summary>
    /// Accepts Continue: it stops the countdown, drops the panel and hides BGR at once with no
    /// fade. It then asks for a reward video with typeGift 0, whereas the watch video confirm uses
    /// 1.
    /// </summary>
    private void yesWatch()
    {
        if (on == true)
        {
            _time = -2;
            ob_Continue.transform.GetChild(1).GetComponent<Text>().text = "0";
            Destroy(ob_Continue);
            nPanel.RemoveAt(nPanel.Count - 1);
            BGR.SetActive(false);
            if (Play.instance.actBtVD)
            {
                Play.instance.setAtBtVD(true);
            }
            Play.instance.typeGift = 0;


            FScript.instance.ShowRewardBasedVideo();
        }
    }
    /// <summary>
    /// Each call waits one second. It either counts down, shows the new value, plays a tick and
    /// schedules the next call, or, at exactly 0, locks input and replaces Continue with Over. Any
    /// other value ends the chain.
    /// </summary>
    private IEnumerator demTime()
    {
        yield return new WaitForSeconds(1f);

        if (_time >= 1)
        {
            _time--;
            ob_Continue.transform.GetChild(1).GetComponent<Text>().text = string.Empty + (_time);
            StartCoroutine(demTime());
            FScript._play(AudioCtr.instance.ting);
        }
        else if (_time == 0)
        {
            on = false;
            if (ob_Continue != null)
            {
                Destroy(ob_Continue);
                nPanel.RemoveAt(nPanel.Count - 1);
            }
            SetPanel("Over", true);
        }
    }
    /// <summary>
    /// Indexes 0 to 4 go to UnittyIAP: three coin products, the ads product and restore. Indexes 5
    /// to 8 each cost 1000 coins for one item of _BOMB, _DEL, _ROTATE or _UNLOCK, and 9 costs 300
    /// coins for ten _HOLD. A notice reports success or a shortfall.
    /// </summary>
    private void setBuying(int num)
    {
        if (on == true)
        {
            switch (num)
            {
                case 0:
                    UnittyIAP.Instance.Buy(UnittyIAP.PRODUCT_10kc);
                    break;
                case 1:
                    UnittyIAP.Instance.Buy(UnittyIAP.PRODUCT_20kc);
                    break;
                case 2:
                    UnittyIAP.Instance.Buy(UnittyIAP.PRODUCT_50kc);
                    break;
                case 3:
                    UnittyIAP.Instance.Buy(UnittyIAP.PRODUCT_RMADS);
                    break;
                case 4:
                    UnittyIAP.Instance.RestorePurchases();
                    break;
                case 5:
                    // Exactly 1000 coins is enough and leaves 0.
                    if (PlayerPrefs.GetInt(GameLoad._COIN) >= 1000)
                    {
                        FirebaseAnalytics.LogEvent("buy_bomb", "percent", 1);
                        PlayerPrefs.SetInt(GameLoad._COIN, PlayerPrefs.GetInt(GameLoad._COIN) - 1000);
                        PlayerPrefs.SetInt(GameLoad._BOMB, PlayerPrefs.GetInt(GameLoad._BOMB) + 1);
                        callNotifyPn("-1000 coin, +1 item bomb");
                        Play.instance.setTx(2);
                        Play.instance.setTx(4);
                        FScript._play(AudioCtr.instance.bonus);
                        ssetTextCoin();
                    }
                    else
                    {
                        callNotifyPn("Not enough coins!");
                    }
                    break;
                case 6:
                    if (PlayerPrefs.GetInt(GameLoad._COIN) >= 1000)
                    {
                        FirebaseAnalytics.LogEvent("buy_refesh", "percent", 1);
                        PlayerPrefs.SetInt(GameLoad._COIN, PlayerPrefs.GetInt(GameLoad._COIN) - 1000);
                        PlayerPrefs.SetInt(GameLoad._DEL, PlayerPrefs.GetInt(GameLoad._DEL) + 1);
                        callNotifyPn("-1000 coin, +1 item change block");
                        Play.instance.setTx(1);
                        Play.instance.setTx(4);
                        FScript._play(AudioCtr.instance.bonus);
                        ssetTextCoin();
                    }
                    else
                    {
                        callNotifyPn("Not enough coins!");
                    }
                    break;
                case 7:
                    if (PlayerPrefs.GetInt(GameLoad._COIN) >= 1000)
                    {
                        FirebaseAnalytics.LogEvent("buy_rotate", "percent", 1);
                        PlayerPrefs.SetInt(GameLoad._COIN, PlayerPrefs.GetInt(GameLoad._COIN) - 1000);
                        PlayerPrefs.SetInt(GameLoad._ROTATE, PlayerPrefs.GetInt(GameLoad._ROTATE) + 1);
                        callNotifyPn("-1000 coin, +1 item rotate table");
                        Play.instance.setTx(3);
                        Play.instance.setTx(4);
                        FScript._play(AudioCtr.instance.bonus);
                        ssetTextCoin();
                    }
                    else
                    {
                        callNotifyPn("Not enough coins!");
                    }
                    break;
                case 8:
                    if (PlayerPrefs.GetInt(GameLoad._COIN) >= 1000)
                    {
                        FirebaseAnalytics.LogEvent("buy_unlock", "percent", 1);
                        PlayerPrefs.SetInt(GameLoad._COIN, PlayerPrefs.GetInt(GameLoad._COIN) - 1000);
                        PlayerPrefs.SetInt(GameLoad._UNLOCK, PlayerPrefs.GetInt(GameLoad._UNLOCK) + 1);
                        callNotifyPn("-1000 coin, +1 item unlock square");
                        Play.instance.setTx(0);
                        Play.instance.setTx(4);
                        FScript._play(AudioCtr.instance.bonus);
                        ssetTextCoin();
                    }
                    else
                    {
                        callNotifyPn("Not enough coins!");
                    }
                    break;
                case 9:
                    if (PlayerPrefs.GetInt(GameLoad._COIN) >= 300)
                    {
                        FirebaseAnalytics.LogEvent("buy_holdBlock", "percent", 1);
                        PlayerPrefs.SetInt(GameLoad._COIN, PlayerPrefs.GetInt(GameLoad._COIN) - 300);
                        PlayerPrefs.SetInt(GameLoad._HOLD, PlayerPrefs.GetInt(GameLoad._HOLD) + 10);
                        callNotifyPn("-300 coin, +10 item hold block");
                        Play.instance.setTx(5);
                        Play.instance.setTx(4);
                        FScript._play(AudioCtr.instance.bonus);
                        ssetTextCoin();
                    }
                    else
                    {
                        callNotifyPn("Not enough coins!");
                    }
                    break;
                default:
                    break;
            }
        }
    }
    /// <summary>
    /// Does nothing unless a shop instance still exists; child 2 of the shop holds the coin total.
    /// </summary>
    public void ssetTextCoin()
    {
        if (ob_shop != null)
        {
            ob_shop.transform.GetChild(2).GetComponent<Text>().text = string.Empty + PlayerPrefs.GetInt(GameLoad._COIN);
        }
    }
    /// <summary>
    /// Spawns the notice at this controller's position, as its child, and writes the title into the
    /// notice's first child.
    /// </summary>
    public void callNotifyPn(string title)
    {
        GameObject a = Instantiate(prTbTx, this.transform.position,
                     Quaternion.identity);
        a.transform.SetParent(this.gameObject.transform);
        a.transform.localScale = Vector3.one;
        a.transform.GetChild(0).GetComponent<Text>().text = title;
    }
    /// <summary>
    /// Dims and disables children 3 and 4 of an already open shop. Listeners added earlier stay
    /// attached, but a disabled Button no longer reacts to clicks.
    /// </summary>
    public void offBoxBuyAds()
    {
        if (ob_shop != null)
        {
            Color t = Color.white;
            t.a = 0.2f;
            ob_shop.transform.GetChild(0).transform.GetChild(0).transform.GetChild(3).GetComponent<Button>().enabled = false;
            ob_shop.transform.GetChild(0).transform.GetChild(0).transform.GetChild(3).GetComponent<Image>().color = t;
            ob_shop.transform.GetChild(0).transform.GetChild(0).transform.GetChild(3).transform.GetChild(0).GetComponent<Text>().color = t;
            ob_shop.transform.GetChild(0).transform.GetChild(0).transform.GetChild(3).transform.GetChild(0).transform.GetChild(0).GetComponent<Text>().color = t;
            ob_shop.transform.GetChild(0).transform.GetChild(0).transform.GetChild(4).GetComponent<Button>().enabled = false;
            ob_shop.transform.GetChild(0).transform.GetChild(0).transform.GetChild(4).GetComponent<Image>().color = t;
            ob_shop.transform.GetChild(0).transform.GetChild(0).transform.GetChild(4).transform.GetChild(0).GetComponent<Text>().color = t;
        }
    }
    /// <summary>
    /// Sets confirm_sw and the texts, then opens Confirm, whose wiring copies them. The update case
    /// leaves the body text from the previous call, and unknown names do nothing.
    /// </summary>
    public void callConfirm(string tyName)
    {
        switch (tyName)
        {
            case "watchVideo":
                confirm_sw = 5;
                confirm_conten2 = "Watch video";
                confirm_conten = "Watch video to get random a gift!";
                confirm_conten3 = "Yes watch";
                SetPanel("Confirm", true);
                break;
            case "resetGame":
                confirm_sw = 2;
                confirm_conten2 = "Confirm";
                confirm_conten = "you are want restart game?";
                confirm_conten3 = "Yes restart";
                SetPanel("Confirm", true);
                break;
            case "rating":
                confirm_sw = 6;
                confirm_conten2 = "Rating for us";
                confirm_conten = "support us by rating, thank you!";
                confirm_conten3 = "Yes rating";
                SetPanel("Confirm", true);
                break;
            case "update":
                confirm_sw = 7;
                confirm_conten2 = "Update Game";
                confirm_conten3 = "Yes";
                SetPanel("Confirm", true);
                break;
            case "help":
                confirm_sw = 8;
                confirm_conten2 = "Help";
                // The help price is 1000 times _PAYCOIN1: 1000 the first time and 2000 after one
                // paid use.
                confirm_conten = "You want using " + (1000 * PlayerPrefs.GetInt(GameLoad._PAYCOIN1)) + " coin \n to continue!";
                confirm_conten3 = "Yes";
                SetPanel("Confirm", true);
                break;
            default:
                break;
        }
    }
    /// <summary>
    /// Handles the Confirm panel's yes button according to confirm_sw; it ignores presses while on
    /// is false.
    /// </summary>
    private void yesPupup()
    {
        if (on == true)
        {
            switch (confirm_sw)
            {
                // For a restart, Confirm and the Setting below it are removed without animation.
                // confirm_sw stays 2, so the close step resets the game.
                case 2:
                    if (ob_Confirm != null)
                    {
                        Destroy(ob_Confirm);
                        nPanel.RemoveAt(nPanel.Count - 1);
                    }
                    if (ob_setting != null)
                    {
                        Destroy(ob_setting);
                        nPanel.RemoveAt(nPanel.Count - 1);
                    }
                    SetPanel(string.Empty, false);
                   
                    NetworkCtr.Instance.ShowInterstitial();
                    break;
                // Watch video: disables the video button, counts the ad in GameLoad.countDownAds,
                // resumes play on close, and requests the reward with typeGift 1.
                case 5:
                    if (ob_Confirm != null)
                    {
                        Destroy(ob_Confirm);
                        nPanel.RemoveAt(nPanel.Count - 1);
                    }
                    Play.instance.setAtBtVD(false);
                    GameLoad.countDownAds++;
                    confirm_sw = 1;
                    SetPanel(string.Empty, false);
                    Play.instance.typeGift = 1;
                    FScript.instance.ShowRewardBasedVideo();
                    break;
                case 6:
                    FirebaseAnalytics.LogEvent("yes_rating", "percent", 1);
                    if (ob_Confirm != null)
                    {
                        Destroy(ob_Confirm);
                        nPanel.RemoveAt(nPanel.Count - 1);
                    }
                    likeBt();
                    PlayerPrefs.SetInt(GameLoad._RATE, 1);
                    // Same follow-up as declining rating: offer help if _COIN covers 1000 times
                    // _PAYCOIN1, otherwise open Over and reset the multiplier.
                    if (PlayerPrefs.GetInt(GameLoad._COIN) >= 1000 * PlayerPrefs.GetInt(GameLoad._PAYCOIN1))
                    {
                        callConfirm("help");
                    }
                    else
                    {
                        SetPanel("Over", true);
                        PlayerPrefs.SetInt(GameLoad._PAYCOIN1, 1);
                    }
                    break;
                case 7:
                    if (ob_Confirm != null)
                    {
                        Destroy(ob_Confirm);
                        nPanel.RemoveAt(nPanel.Count - 1);
                    }
                    Play.instance.obBtUpdate.SetActive(false);
                    confirm_sw = 1;
                    SetPanel(string.Empty, false);
                    likeBt();
                    break;
                // Spends 1000 times _PAYCOIN1 coins and raises the multiplier. Confirm is left for
                // the animated close, after which finishOff sees 8 and runs cEffBom. With
                // _PAYCOIN1 at 1, this spends 1000, and the next offer costs 2000.
                case 8:
                    if (ob_Confirm != null)
                    {
                        PlayerPrefs.SetInt(GameLoad._COIN, (PlayerPrefs.GetInt(GameLoad._COIN) - 1000 * PlayerPrefs.GetInt(GameLoad._PAYCOIN1)));
                        PlayerPrefs.SetInt(GameLoad._PAYCOIN1, (PlayerPrefs.GetInt(GameLoad._PAYCOIN1) + 1));
                        Play.instance.setTx(4);
                        SetPanel(string.Empty, false);
                    }
                    break;
                default:
                    break;
            }
        }
    }
    private void offIntroduce()
    {
        if (ob_Qc != null)
        {
            exitPoup(1);
        }
    }
    /// <summary>
    /// Action button of the Introduce panel. It removes the panel without animation, hides BGR at
    /// once, resumes play if nothing else is open, and then opens a second store page.
    /// </summary>
    private void pathCaiGame()
    {
        if (ob_Qc != null)
        {
            Destroy(ob_Qc);
            nPanel.RemoveAt(nPanel.Count - 1);
        }
        confirm_sw = 1;
        BGR.SetActive(false);
        checkOnPlay();

        Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.linepuzzlemonster");
    }
}
