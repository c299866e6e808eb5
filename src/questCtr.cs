/*
 * Builds the quest list panel: each quest string in GameLoad (score, unlock, animal-face and pig
 * quests) becomes an instantiated row. Each row's state is worked out from PlayerPrefs and the
 * GameLoad._vlTThap counters. Rows are grouped into claimable, in-progress and claimed sets before
 * being parented under boxTab, which is then sized to fit. Claimable rows carry a button whose
 * listener passes the row's name to xetClick. That name encodes the row's state, its index in
 * arTabDo, the quest id and the reward, so xetClick can find the row, record the claim and pay
 * out.
 */
using System;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;

public class questCtr : MonoBehaviour 
{
    [SerializeField]
    private GameObject prImIcon;
    /// <summary>
    /// Container that every row is parented to; creTabClick resizes its RectTransform at the end.
    /// </summary>
    private GameObject boxTab;
    [SerializeField]
	private Sprite[] bgIcon = new Sprite[3];
	[SerializeField]
    private Color[] clText = new Color[2] ;
    [SerializeField]
    private GameObject[] arTabDo;
    /// <summary>
    /// Guards the row listeners: a click is ignored while this is true, and xetClick clears it when
    /// done.
    /// </summary>
    public bool _onClk;
    /// <summary>
    /// boxTab must be found before creTabClick runs, because rows are parented to it.
    /// </summary>
    void Start () 
    {
        boxTab = transform.GetChild(0).GetChild(0).gameObject;
        _onClk = false;
        creTabClick();
	}
    void creTabClick()
    {
        // Ids of quests already claimed, read once from the comma-separated _FINISH_QUEST string.
        // It stays null when nothing has been saved, and xemjq tells the loops whether to search
        // it.
        string[] _qrFinf = null;
        bool xemjq = false;
        if(PlayerPrefs.GetString(GameLoad._FINISH_QUEST) != string.Empty)
        {
            _qrFinf = PlayerPrefs.GetString(GameLoad._FINISH_QUEST).Split(','); 
            xemjq = true;
        }
        // One row per quest across the four lists, so each grouping array is sized for the case
        // where every row lands in it.
        int n = GameLoad._quetSco.Length + GameLoad._quetBos.Length + GameLoad._quetLock.Length + GameLoad._quetPig.Length;
        this.arTabDo = new GameObject[n];
        GameObject[] _onChua = new GameObject[n];
        GameObject[] _DONE = new GameObject[n];
        GameObject[] arTGnn = new GameObject[n];
        // itc is the running row index across all four loops; bhd, ntd and td count the rows in
        // _DONE, _onChua and arTGnn.
        int itc = 0, bhd = 0, ntd = 0, td = 0;
        for(int i = 0; i < GameLoad._quetSco.Length; i ++)
        {
            bool bol = false;
            // Each quest string needs at least three comma-separated fields: id, integer target
            // and reward. The id and reward must not contain '-', because they are packed into the
            // row name that xetClick splits on '-'.
            string[] arTab = GameLoad._quetSco[i].Split(',');
            // A quest counts as claimed when its id exactly equals one of the saved ids.
            if(xemjq)
            {
                for(int k = 0; k < _qrFinf.Length; k ++)
                {
                    if(arTab[0] == _qrFinf[k])
                    {
                        bol = true;
                        k = 100;
                    }
                }
            }
            
            GameObject gbb = Instantiate(this.prImIcon);
            // A score quest is reached once the saved best score meets its target, for example
            // target 500 with a best of 620.
            if(int.Parse(arTab[1]) <= PlayerPrefs.GetInt(GameLoad._BEST))
            {
                if(!bol)
                {
                    gbb.GetComponent<Image>().sprite = this.bgIcon[1];
                    gbb.transform.GetChild(0).GetComponent<Text>().text = "Complete " + arTab[1] + " score";
                    gbb.transform.GetChild(1).GetComponent<Text>().text = "Reward " + arTab[2] + " coin";
                    gbb.transform.GetChild(1).GetComponent<Text>().color = this.clText[0];

                    // Only claimable rows get a listener; gbb is captured so the click reports
                    // this row's name.
                    gbb.GetComponent<Button>().onClick.AddListener(() =>
                    {
                        if(!_onClk)
                        {
                            _onClk = true;
                            xetClick(gbb.name);
                        }
                    });
                    gbb.GetComponent<Button>().enabled = true;
                    _onChua[ntd] = gbb;
                    ntd ++;
                }
                else
                {
                    // Already claimed: the row is greyed out, shows "Done!", has no listener and
                    // goes into arTGnn.
                    gbb.GetComponent<Image>().sprite = this.bgIcon[2];

                    gbb.transform.GetChild(0).GetComponent<Text>().text = "Complete " + arTab[1] + " score";
                    gbb.transform.GetChild(1).GetComponent<Text>().text = "Done!";

                    gbb.transform.GetChild(0).GetComponent<Text>().color = this.clText[1];
                    gbb.transform.GetChild(1).GetComponent<Text>().color = this.clText[1];
                    gbb.transform.GetChild(2).GetComponent<Text>().color = this.clText[1];
                    
                    arTGnn[td] = gbb;
                    td ++;
                }
                // A reached quest shows its target on both sides, for example "500 / 500 score",
                // rather than the real best score.
                gbb.transform.GetChild(2).GetComponent<Text>().text = arTab[1] + " / " + arTab[1] + " score";
                // Name "1-itc-id-reward", where 1 marks a reached quest; for example "1-0-q1-50"
                // is the first row, paying 50.
                gbb.name = 1 + "-" + itc + "-" + arTab[0] + "-" + arTab[2];
            }
            else
            {
                gbb.transform.GetComponent<Image>().sprite = this.bgIcon[0];
                gbb.transform.GetChild(0).GetComponent<Text>().text = "Finish " + arTab[1] + " score";
                gbb.transform.GetChild(1).GetComponent<Text>().text = "Reward " + arTab[2] + " coin";
                // In-progress rows show the live value against the target, and the leading 0 in
                // the name makes xetClick ignore a click.
                gbb.transform.GetChild(2).GetComponent<Text>().text = PlayerPrefs.GetInt(GameLoad._BEST) + " / " + arTab[1] + " score";
                gbb.name = 0 + "-" + itc + "-" + arTab[0] + "-" + arTab[2];
                _DONE[bhd] = gbb;
                bhd ++;
            }
            // Stored at index itc so that the name's second field can find the row again.
            arTabDo[itc] = gbb;
            itc ++;
        }
        
        // Unlock quests compare against _vlTThap[0], the counter that SqrCtr.svDtThTh(0) raises.
        for(int i = 0; i < GameLoad._quetLock.Length; i ++)
        {
            bool bol = false;
            string[] arTab = GameLoad._quetLock[i].Split(',');
            if(xemjq)
            {
                for(int k = 0; k < _qrFinf.Length; k ++)
                {
                    if(arTab[0] == _qrFinf[k])
                    {
                        bol = true;
                        k = 100;
                    }
                }
            }
            GameObject gbb = Instantiate(this.prImIcon);
            if(int.Parse(arTab[1]) <= GameLoad._vlTThap[0])
            {
                if(!bol)
                {
                    gbb.GetComponent<Image>().sprite = this.bgIcon[1];
                    gbb.transform.GetChild(0).GetComponent<Text>().text = "Complete unlock " + arTab[1] + " square";
                    gbb.transform.GetChild(1).GetComponent<Text>().text = "Reward " + arTab[2] + " coin";
                    gbb.transform.GetChild(1).GetComponent<Text>().color = this.clText[0];

                    gbb.GetComponent<Button>().onClick.AddListener(() =>
                    {
                        if(!_onClk)
                        {
                            _onClk = true;
                            xetClick(gbb.name);
                        }
                    });
                    gbb.GetComponent<Button>().enabled = true;
                    _onChua[ntd] = gbb;
                    ntd ++;
                }
                else
                {
                    gbb.GetComponent<Image>().sprite = this.bgIcon[2];
                    gbb.transform.GetChild(0).GetComponent<Text>().text = "Complete unlock " + arTab[1] + " square";
                    gbb.transform.GetChild(1).GetComponent<Text>().text = "Done!";
                    gbb.transform.GetChild(0).GetComponent<Text>().color = this.clText[1];
                    gbb.transform.GetChild(1).GetComponent<Text>().color = this.clText[1];
                    gbb.transform.GetChild(2).GetComponent<Text>().color = this.clText[1];
                    
                    arTGnn[td] = gbb;
                    td ++;
                }
                gbb.transform.GetChild(2).GetComponent<Text>().text = arTab[1] + " / " + arTab[1] + " unlock square";
                gbb.name = 1 + "-" + itc + "-" + arTab[0] + "-" + arTab[2];
            }
            else
            {
                gbb.transform.GetComponent<Image>().sprite = this.bgIcon[0];
                gbb.transform.GetChild(0).GetComponent<Text>().text = "Finish unlock " + arTab[1] + " square";
                gbb.transform.GetChild(1).GetComponent<Text>().text = "Reward " + arTab[2] + " coin";
                gbb.transform.GetChild(2).GetComponent<Text>().text = GameLoad._vlTThap[0] + " / " + arTab[1] + " unlock square";
                gbb.name = 0 + "-" + itc + "-" + arTab[0] + "-" + arTab[2];
                _DONE[bhd] = gbb;
                bhd ++;
            }
            arTabDo[itc] = gbb;
            itc ++;
        }

        //bos
        for(int i = 0; i < GameLoad._quetBos.Length; i ++)
        {
            bool bol = false;
            // Same pattern for animal-face quests, measured against _vlTThap[1].
            string[] arTab = GameLoad._quetBos[i].Split(',');
            if(xemjq)
            {
                for(int k = 0; k < _qrFinf.Length; k ++)
                {
                    if(arTab[0] == _qrFinf[k])
                    {
                        bol = true;
                        k = 100;
                    }
                }
            }
            GameObject gbb = Instantiate(this.prImIcon);
            if(int.Parse(arTab[1]) <= GameLoad._vlTThap[1])
            {
                if(!bol)
                {
                    gbb.GetComponent<Image>().sprite = this.bgIcon[1];
                    gbb.transform.GetChild(0).GetComponent<Text>().text = "Complete delete " + arTab[1] + " animal faces";
                    gbb.transform.GetChild(1).GetComponent<Text>().text = "Reward " + arTab[2] + " coin";
                    gbb.transform.GetChild(1).GetComponent<Text>().color = this.clText[0];

                    gbb.GetComponent<Button>().onClick.AddListener(() =>
                    {
                        if(!_onClk)
                        {
                            _onClk = true;
                            xetClick(gbb.name);
                        }
                    });
                    gbb.GetComponent<Button>().enabled = true;
                    _onChua[ntd] = gbb;
                    ntd ++;
                }
                else
                {
                    gbb.GetComponent<Image>().sprite = this.bgIcon[2];
                    gbb.transform.GetChild(0).GetComponent<Text>().text = "Complete delete " + arTab[1] + " animal faces";
                    gbb.transform.GetChild(1).GetComponent<Text>().text = "Done!";
                    gbb.transform.GetChild(0).GetComponent<Text>().color = this.clText[1];
                    gbb.transform.GetChild(1).GetComponent<Text>().color = this.clText[1];
                    gbb.transform.GetChild(2).GetComponent<Text>().color = this.clText[1];
                    
                    arTGnn[td] = gbb;
                    td ++;
                }
                gbb.transform.GetChild(2).GetComponent<Text>().text = arTab[1] + " / " + arTab[1] + " animal faces";
                gbb.name = 1 + "-" + itc + "-" + arTab[0] + "-" + arTab[2];
            }
            else
            {
                gbb.transform.GetComponent<Image>().sprite = this.bgIcon[0];
                gbb.transform.GetChild(0).GetComponent<Text>().text = "Finish delete " + arTab[1] + " animal faces";
                gbb.transform.GetChild(1).GetComponent<Text>().text = "Reward " + arTab[2] + " coin";
                gbb.transform.GetChild(2).GetComponent<Text>().text = GameLoad._vlTThap[1] + " / " + arTab[1] + " animal faces";
                gbb.name = 0 + "-" + itc + "-" + arTab[0] + "-" + arTab[2];
                _DONE[bhd] = gbb;
                bhd ++;
            }
            arTabDo[itc] = gbb;
            itc ++;
        }

        //pig
        for(int i = 0; i < GameLoad._quetPig.Length; i ++)
        {
            bool bol = false;
            // Same pattern for pig quests, measured against _vlTThap[2].
            string[] arTab = GameLoad._quetPig[i].Split(',');
            if(xemjq)
            {
                for(int k = 0; k < _qrFinf.Length; k ++)
                {
                    if(arTab[0] == _qrFinf[k])
                    {
                        bol = true;
                        k = 100;
                    }
                }
            }
            GameObject gbb = Instantiate(this.prImIcon);
            if(int.Parse(arTab[1]) <= GameLoad._vlTThap[2])
            {
                if(!bol)
                {
                    gbb.GetComponent<Image>().sprite = this.bgIcon[1];
                    gbb.transform.GetChild(0).GetComponent<Text>().text = "Complete delete " + arTab[1] + " pig";
                    gbb.transform.GetChild(1).GetComponent<Text>().text = "Reward " + arTab[2] + " coin";
                    gbb.transform.GetChild(1).GetComponent<Text>().color = this.clText[0];

                    gbb.GetComponent<Button>().onClick.AddListener(() =>
                    {
                        if(!_onClk)
                        {
                            _onClk = true;
                            xetClick(gbb.name);
                        }
                    });
                    gbb.GetComponent<Button>().enabled = true;
                    _onChua[ntd] = gbb;
                    ntd ++;
                }
                else
                {
                    gbb.GetComponent<Image>().sprite = this.bgIcon[2];
                    gbb.transform.GetChild(0).GetComponent<Text>().text = "Complete delete " + arTab[1] + " pig";
                    gbb.transform.GetChild(1).GetComponent<Text>().text = "Done!";
                    gbb.transform.GetChild(0).GetComponent<Text>().color = this.clText[1];
                    gbb.transform.GetChild(1).GetComponent<Text>().color = this.clText[1];
                    gbb.transform.GetChild(2).GetComponent<Text>().color = this.clText[1];
                    
                    arTGnn[td] = gbb;
                    td ++;
                }
                gbb.transform.GetChild(2).GetComponent<Text>().text = arTab[1] + " / " + arTab[1] + " pig";
                gbb.name = 1 + "-" + itc + "-" + arTab[0] + "-" + arTab[2];
            }
            else
            {
                gbb.transform.GetComponent<Image>().sprite = this.bgIcon[0];
                gbb.transform.GetChild(0).GetComponent<Text>().text = "Finish delete " + arTab[1] + " pig";
                gbb.transform.GetChild(1).GetComponent<Text>().text = "Reward " + arTab[2] + " coin";
                gbb.transform.GetChild(2).GetComponent<Text>().text = GameLoad._vlTThap[2] + " / " + arTab[1] + " pig";
                gbb.name = 0 + "-" + itc + "-" + arTab[0] + "-" + arTab[2];
                _DONE[bhd] = gbb;
                bhd ++;
            }
            arTabDo[itc] = gbb;
            itc ++;
        }

        // Parenting order sets the sibling order: claimable rows first, then in-progress rows,
        // then claimed rows. localScale is reset after SetParent because reparenting keeps the
        // world scale.
        if(ntd > 0)
        {
            for(int i = 0; i < ntd; i ++)
            {
                _onChua[i].transform.SetParent(boxTab.transform);
                _onChua[i].transform.localScale = Vector3.one;
            }
        }
        if(bhd > 0)
        {
            for(int i = 0; i < bhd; i ++)
            {
                _DONE[i].transform.SetParent(boxTab.transform);
                _DONE[i].transform.localScale = Vector3.one;
            }
        }
        if(td > 0)
        {
            // Claimed rows are added in reverse, so quests later in the lists appear above earlier
            // ones.
            for(int i = td - 1; i >= 0; i --)
            {
                arTGnn[i].transform.SetParent(boxTab.transform);
                arTGnn[i].transform.localScale = Vector3.one;
            }
        }
       
        // Height for at least four rows is reserved, even for shorter lists.
        if(n < 4)
        {
            n = 4;
        }
        // Each row gets 155 units, and the panel is shifted down by half its height. For example,
        // n = 5 gives a height of 775 and y = -387 by integer division.
        boxTab.GetComponent<RectTransform>().sizeDelta = new Vector2(100, 155 * n);
        boxTab.transform.localPosition = new Vector3(0, -(155 * n / 2), 0);
    }
    /// <summary>
    /// Handles a click on a claimable row; only names starting with 1 are acted on. The row is
    /// looked up in arTabDo and restyled as claimed, its id is appended to _FINISH_QUEST, and the
    /// reward is added to _COIN, so a rebuild by creTabClick shows it as done.
    /// </summary>
    void xetClick(string nameBt)
    {
        string[] _arCh = nameBt.Split('-');
        if(int.Parse(_arCh[0]) == 1)
        {
            // Disabling the Button blocks further claims of this row for now; the saved id blocks
            // them after a rebuild.
            arTabDo[int.Parse(_arCh[1])].GetComponent<Button>().enabled = false;
            arTabDo[int.Parse(_arCh[1])].GetComponent<Image>().sprite = bgIcon[2];
            arTabDo[int.Parse(_arCh[1])].transform.GetChild(1).gameObject.SetActive(true);
            arTabDo[int.Parse(_arCh[1])].transform.GetChild(1).GetComponent<Text>().text = "Done!";
            arTabDo[int.Parse(_arCh[1])].transform.GetChild(0).GetComponent<Text>().color = this.clText[1];
            arTabDo[int.Parse(_arCh[1])].transform.GetChild(1).GetComponent<Text>().color = this.clText[1];
            arTabDo[int.Parse(_arCh[1])].transform.GetChild(2).GetComponent<Text>().color = this.clText[1];
            // A comma goes between ids only when the list is non-empty, which keeps the format
            // that creTabClick splits on ','.
            if(PlayerPrefs.GetString(GameLoad._FINISH_QUEST) != string.Empty)
            {
                PlayerPrefs.SetString(GameLoad._FINISH_QUEST, PlayerPrefs.GetString(GameLoad._FINISH_QUEST) + "," +  _arCh[2]);
            }
            else
            {
                PlayerPrefs.SetString(GameLoad._FINISH_QUEST, PlayerPrefs.GetString(GameLoad._FINISH_QUEST) + _arCh[2]);
            }
            FScript._play(AudioCtr.instance.bonus);
            // _arCh[3] is the reward taken from the quest string; for example, 50 added to a saved
            // 120 gives 170.
            PlayerPrefs.SetInt(GameLoad._COIN, PlayerPrefs.GetInt(GameLoad._COIN) + int.Parse(_arCh[3]));
            PopupCtr.instance.callNotifyPn("You receive " + _arCh[3] + " coin!");
            Play.instance.setTx(4);
            Play.instance.checkQuest();
        }
        // Cleared on every path, including names starting with 0, so the next click is accepted.
        _onClk = false;
    }
}
