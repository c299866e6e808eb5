/*
 * Runs one session of a block-placement puzzle on a 10×10 grid of square objects, restoring and
 * saving that grid and the four block holders through PlayerPrefs strings. Update drags a holder's
 * block with the pointer. On release, checkLay either swaps the block with the hold slot or writes
 * it onto the squares. checkEat then finds full rows and columns, scores them and clears them with
 * pooled particle, coin and text effects. checkAndCreBlock refills the three holders once all are
 * empty, and callCh/checkOver test each holder with CreChBlock and chBlock to decide between
 * playing on, the item box and the continue or game-over popups. Shared counters (Obstacle, pig,
 * boss, ddm, more, _sid) link these steps, and most of them advance through DOTween callbacks,
 * Invoke delays and coroutines.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using System.Linq;
using Firebase.Analytics;

public class Play : MonoBehaviour {
    /// <summary>
    /// Set only by the first Awake, so a later second Play leaves the static pointing at the first
    /// one.
    /// </summary>
    public static Play instance;
    bool oneLoad;
    public static int showads = 0;
    /// <summary>
    /// Static gate for the four top-bar buttons: each handler needs it false and sets it true
    /// before opening a panel. creArSqr and closing the item box with code 0 clear it again, and
    /// checkEat sets it when the gift threshold is crossed.
    /// </summary>
    public static bool act = true;
    [SerializeField]
    GameObject UI,UI2,boxCh,boxGift,btVD,effBom,prSqr,prImg;
    public GameObject obBtUpdate;
    [SerializeField]
    GameObject[] arBlocHold=new GameObject[4];
    [SerializeField]
    GameObject[] ob_eff1=new GameObject[60];
    GameObject[] ob_eff2=new GameObject[60],ob_eff3=new GameObject[11];
    GameObject[] arImCoin=new GameObject[10],arEffCoi2=new GameObject[10],arText=new GameObject[6];
    /// <summary>
    /// Board edge length; arSqr, arPosSqr and the saved _SQRARR string array (edgeB*edgeB = 100
    /// entries) all depend on it, and rotateBt and saveArGM also use 9 and 100 directly.
    /// </summary>
    int edgeB = 10 ;
    /// <summary>
    /// A 3×3 scratch copy of the current block, laid out under boxCh. CreChBlock rotates it and
    /// then reads it back through the IMG layer to get the trimmed shape held in arINT.
    /// </summary>
    GameObject[,] arChB=new GameObject[3, 3];
    Vector2[,] posChb=new Vector2[3, 3];
    int[,] arINT=new int[3, 3];

    public Sprite[] arImgCol;
    [SerializeField]
    Sprite[] arImgSel,arImChTron;
    public Sprite[] arImObstacle;

    GameObject ojecHold;
    GameObject boxSqr,textHold,textOver,boxItem,obSlide;
    /// <summary>
    /// Square objects indexed [column, row]: column j grows to the right and row k grows downward,
    /// as set by the layout formula in creArSqr.
    /// </summary>
    GameObject[,] arSqr;
    Vector3[,] arPosSqr;
    [SerializeField]
    GameObject[] arObEat;
    public bool onPlay,getGift;
    [SerializeField]
    bool lok,stMove,onBoxItem,day;
    public bool useIt, actBtVD;
    Vector3 posBoxIt;
    [SerializeField]
    Transform tagetPosIt;
    int ddm, ddt, nS1;
    /// <summary>
    /// Dash-separated "x,y" pairs that cEffBom parses into byte indices of arSqr; each value has to
    /// stay within 0..9.
    /// </summary>
    private string nmeBomTo = "4,4-5,4-5,5-4,5-3,5-3,4-3,3-4,3-5,3-6,3-6,4-6,5-6,6-5,6-4,6-3,6-2,6-2,5-2,4-2,3-2,2-3,2-4,2-5,2-6,2-7,2-7,3-7,4-7,5-7,6-7,7-6,7-5,7-4,7-3,7-2,7-1,6-1,5-1,4-1,3-3,1-4,1-5,1-6,1-8,3-8,4-8,5-8,6-6,8-5,8-4,8-3,8";
    /// <summary>
    /// Cycle of special block types that checkAndCreBlock walks with ndb, wrapping after the
    /// seventh entry.
    /// </summary>
    private int[] ibd = new int[]{ 1, 2, 3 ,4, 1,5,6};
    /// <summary>
    /// Countdown before checkAndCreBlock tries to hand out a special block; it is refilled with
    /// 4..7 after a success.
    /// </summary>
    public int okh = 3;
    [SerializeField]
    int _sid,dSli;
    float spa;

    [SerializeField]
    Text scoreTx, bestTx, coinTx, bomTx, changeTx, rotaTx, unlockTx, holdTx, numQuestTx;
    public int Score, Best,Obstacle, pig, boss ;
    /// <summary>
    /// more holds score that has been awarded but not yet shown. BDB is the rotating shape index
    /// for new blocks, and dSS counts down to one random large shape.
    /// </summary>
    int more, BDB, dSS;
    public int ndb;
    public int idColo, demColor, typeGift;

    [SerializeField]
    GameObject pre_eff1;
    int n_eff1 = 0; 
    [SerializeField]
    GameObject pre_eff2;
    int n_eff2 = 0; 
    [SerializeField]
    GameObject pre_eff3;
    int n_eff3 = 0; 
    [SerializeField]
    GameObject pre_coin;
    int nCoi = 0;
    bool dmvCoi;
    [SerializeField]
    GameObject prCoi2;
    int nCo2 = 0;
    [SerializeField]
    GameObject prText;
    int nTx = 0;
    [SerializeField]
    GameObject pre_eff_tx1;
    [SerializeField]
    Material[] ma_tx;
    /// <summary>
    /// arOj holds the dragged block's cell objects; arO holds the grid squares found under them, at
    /// most 9 for a 3×3 block.
    /// </summary>
    GameObject[] arOj, arO;
    /// <summary>
    /// Width (columns) and height (rows) of the trimmed shape in arINT, written by CreChBlock and
    /// read by chBlock.
    /// </summary>
    int N1, N2;
    /// <summary>
    /// Set by checkOver when at least one holder's block still fits somewhere; tiepCheckEat saves
    /// only while this is true.
    /// </summary>
    bool live;
    /// <summary>
    /// Keeps the score sound coroutine to one run per batch of flying effects; it is cleared when
    /// ddm drops to zero.
    /// </summary>
    bool offting;

    string[] linkSetting = new string[1];
    string titleUpdate=string.Empty;

    void Awake()
    {
        if (!instance)
            instance = this;

        // Both canvases use the same width/height match value from GameLoad, so the two UI layers
        // scale alike.
        UI.GetComponent<CanvasScaler>().matchWidthOrHeight = GameLoad.CM;
        UI2.GetComponent<CanvasScaler>().matchWidthOrHeight = GameLoad.CM;
    }

	// Use this for initialization
	void Start () {
        // Music starts only when the stored sound setting is 1 or 3.
        if (PlayerPrefs.GetInt(GameLoad._SOUND) == 3 || PlayerPrefs.GetInt(GameLoad._SOUND) == 1)
        {
            AudioCtr.instance.audioSource.Play();
        }

        // All of these cached references depend on child order in the scene hierarchy, so
        // reordering children under UI or UI2 breaks them.
        boxSqr = UI.transform.GetChild(2).gameObject;
        textHold = UI2.transform.GetChild(0).transform.GetChild(2).transform.GetChild(0).gameObject;
        textOver = UI.transform.GetChild(4).gameObject;
        boxItem = UI2.transform.GetChild(0).transform.GetChild(0).transform.GetChild(0).gameObject;
        posBoxIt = boxItem.transform.position;
        obSlide = UI.transform.GetChild(1).transform.GetChild(0).transform.GetChild(0).gameObject;
        obBtUpdate = UI.transform.GetChild(1).transform.GetChild(4).gameObject;
        UI.transform.GetChild(1).transform.GetChild(5).GetComponent<Animator>().StartPlayback();
        btVD.GetComponent<Animator>().StartPlayback();

        spa = GameLoad.space;

        arSqr = new GameObject[edgeB,edgeB];
        arPosSqr = new Vector3[edgeB,edgeB];
        arObEat = new GameObject[0];

        actBtVD=false;

        // Random.Range with ints excludes the maximum, so BDB starts at 1..8 and dSS at 9..12.
        BDB = Random.Range(1,9);
        dSS = Random.Range(9, 13);

        setButton();

        linkSetting[0] = "https://config.example/update/export?format=csv";
        // check_update reads the first entry of linkSetting, and the check runs only when FScript
        // reports a connection.
        if (FScript.checkConect())
            StartCoroutine(callUpdateAndNew());
        
        // creGame is delayed by 0.05 s rather than called here, so it runs a few frames after
        // Start.
        Invoke("creGame", 0.05f);
    }
	
	// Update is called once per frame
	void Update () {
        if (Input.GetMouseButtonDown(0) && onPlay)
        {
            // A press starts a drag only while onPlay is true and the object under the pointer on
            // the BMove layer has Exist > 0. onPlay is cleared here, so a second press cannot grab
            // another block until something sets it again.
            ojecHold = FScript._checkLayer(Camera.main.ScreenToWorldPoint(Input.mousePosition),"BMove");
            if (ojecHold != null)
            {
                if (ojecHold.GetComponent<BlockHoldCtr>().Exist > 0) {
                    onPlay = false;
                    arOj = ojecHold.GetComponent<BlockHoldCtr>().arBl;
                    // Sized 9 because a block fits in a 3×3 pattern; checkLay refills it from
                    // index 0.
                    arO = new GameObject[9];
                    idColo = ojecHold.GetComponent<BlockHoldCtr>()._ncl;
                    ojecHold.GetComponent<BlockHoldCtr>().setReturnBlock(2);
                    stMove = true;
                }
            }
        }
        // Release always goes through checkLay while a block is held, which also clears ojecHold
        // at its end.
        if (Input.GetMouseButtonUp(0) && ojecHold != null) {
            if (ojecHold.GetComponent<BlockHoldCtr>().Exist > 0) {
                stMove = false;
                checkLay();
            }
        }

        if (stMove)
        {
            // The block is drawn 1.2 world units above the pointer, so the cell positions tested
            // below are the lifted ones, not the finger position.
            ojecHold.transform.position = new Vector3(Camera.main.ScreenToWorldPoint(Input.mousePosition).x, Camera.main.ScreenToWorldPoint(Input.mousePosition).y + 1.2f, 0);
            bool chK=true;
            // chK stays true only if every cell of the block is over a grid square with COL 0.
            // Only then does each target square get chActBong, as a preview of where the block
            // would land.
            for (int j = 0; j < arOj.Length; j++)
            {
                GameObject oj1 = FScript._checkLayer(arOj[j].transform.position,"SQR");
                if (oj1 == null)
                {
                    chK = false;
                }
                else
                {
                    if (oj1.GetComponent<SqrCtr>().COL > 0)
                    {
                        chK = false;
                    }
                    arO[j] = oj1;
                }
            }
            if (chK)
            {
                for (int kk = 0; kk < arOj.Length; kk++)
                {
                    arO[kk].GetComponent<SqrCtr>().chActBong();
                }
            }
        }
	}
    /// <summary>
    /// Ring-buffer pool of 60: a slot is instantiated on first use and reused after that. n_eff1
    /// wraps to 0, so the 61st call reuses slot 0.
    /// </summary>
    public void callEff1(GameObject ob,bool sw)
    {
        int no = n_eff1;
        if (ob_eff1[no] == null)
        {
            ob_eff1[no] = Instantiate(pre_eff1, ob.transform.position, Quaternion.identity);
            ob_eff1[no].transform.localScale =new Vector3(1,1,1);
        }
        ob_eff1[no].SetActive(true);

        // COL is clamped to at least 1 because _cl is indexed COL-1 and a square may already be
        // empty here.
        int nco=ob.GetComponent<SqrCtr>().COL;
        if (nco < 1)
            nco = 1;
        ob_eff1[no].transform.GetComponent<ParticleSystem>().startColor = GameLoad._cl[nco-1];
        ob_eff1[no].transform.GetChild(0).GetComponent<ParticleSystem>().startColor = GameLoad._cl[nco-1];
        ob_eff1[no].transform.position = ob.transform.position;

        // sw adds the fly-up effect from callEff2, which drives the gift slider and the ddm
        // countdown.
        if (sw)
        {
            callEff2(ob);
        }

        n_eff1++;
        if (n_eff1 >= ob_eff1.Length)
            n_eff1 = 0;
    }
    void callEff2(GameObject ob)
    {
        int no = n_eff2;
        if (ob_eff2[no] == null)
            ob_eff2[no] = Instantiate(pre_eff2, new Vector3(0, 0, 0), Quaternion.identity);
        ob_eff2[no].SetActive(true);
        ob_eff2[no].transform.position = ob.transform.position;
        // Unlike callEff1 there is no clamp here, so callers must run this before the square's COL
        // is reset to 0, as tiepCheckEat does by calling callEff1 before setConfigSqr(0).
        ob_eff2[no].transform.GetChild(2).GetComponent<ParticleSystem>().startColor = GameLoad._cl[ob.GetComponent<SqrCtr>().COL - 1];
        ob_eff2[no].transform.GetChild(0).GetComponent<ParticleSystem>().startColor = GameLoad._cl[ob.GetComponent<SqrCtr>().COL - 1];
        ob_eff2[no].transform.GetChild(0).transform.GetChild(0).GetComponent<ParticleSystem>().startColor = GameLoad._cl[ob.GetComponent<SqrCtr>().COL - 1];

        float x1 = 0, x2 = 0;
        x1 = Random.Range(-0.6f, -1.2f);
        x2 = Random.Range(1f, 1.6f);
        // A coin flip mirrors both side offsets, so the path bows left or right with equal chance.
        if (Random.Range(0, 2) == 1)
        {
            x1*=-1;
            x2*=-1;
        }

        Vector3[] waypoints = new[]{
            new Vector3(ob.transform.position.x+x1, ob.transform.position.y+2,10),
            new Vector3(ob.transform.position.x+x2, ob.transform.position.y+Random.Range(3,4.5f),10),
            UI.transform.GetChild(1).transform.GetChild(0).transform.position
            };

        // Flight time comes from getFlyTime on the distance to the slider. The completion callback
        // does all the per-particle bookkeeping, so the slider only advances once particles
        // arrive.
        ob_eff2[no].transform.DOPath(waypoints, getFlyTime(ob.transform.position, UI.transform.GetChild(1).transform.GetChild(0).transform.position), PathType.CatmullRom, PathMode.Full3D, 10).SetEase(Ease.InCirc).OnComplete(() =>
        {
            // The first particle to land in a batch starts buletMove(5); the others see offting
            // set and skip it.
            if (!offting)
            {
                offting = true;
                StartCoroutine(buletMove(5));
            }
            // Each arrival adds 1 to dSli and 0.002 (1/500) to the fill, so 500 arrivals fill the
            // slider completely; day marks that it is full.
            if (dSli < 500)
            {
                dSli++;
                obSlide.GetComponent<Image>().fillAmount += 0.002f;
                PlayerPrefs.SetInt(GameLoad._GIFT, dSli);
                if (dSli >= 500)
                    day = true;
            }
            // ddm was incremented once per cleared square in tiepCheckEat, so it reaches 0 only
            // when the last particle of the batch lands. Only then is a full slider paid out and
            // reset.
            ddm--;
            if (ddm <= 0)
            {
                offting = false;
                if (day)
                {
                    callGift();
                    arObEat = null;
                    obSlide.transform.GetChild(0).gameObject.SetActive(true);
                    obSlide.GetComponent<Image>().fillAmount = 0;
                    _sid = 0;
                    dSli = 0;
                    day = false;
                    PlayerPrefs.SetInt(GameLoad._GIFT, 0);
                }
            }
            ob_eff2[no].transform.GetChild(2).gameObject.SetActive(true);
            ob_eff2[no].GetComponent<SpriteRenderer>().DOFade(0, 0.4f).OnComplete(() =>
            {
                ob_eff2[no].transform.GetChild(2).gameObject.SetActive(false);
                ob_eff2[no].GetComponent<SpriteRenderer>().color = Color.white;
                ob_eff2[no].SetActive(false);
            });
        });
        
        n_eff2++;
        if (n_eff2 >= ob_eff2.Length)
            n_eff2 = 0;
    }

    public void callEff3(GameObject ob)
    {
        int no = n_eff3;
        if (ob_eff3[no] == null)
        {
            ob_eff3[no] = Instantiate(pre_eff3);
            ob_eff3[no].transform.localScale = new Vector3(1, 1, 1);
        }
        ob_eff3[no].SetActive(true);                                                                                                                                                                 
        ob_eff3[no].transform.position = ob.transform.position;

        n_eff3++;
        if (n_eff3 >= ob_eff3.Length)
            n_eff3 = 0;
    }
    /// <summary>
    /// Score goes through addSco, so it is animated. ddt counts the floating texts still on screen,
    /// and the score is stored only when the last one fades.
    /// </summary>
    public void callTbSc(Vector3 vtr,int vlu)
    {
        addSco(vlu);
        ddt++;
        int no = nTx;
        if (arText[no] == null)
        {
            arText[no] = Instantiate(prText);
            // New texts go under UI child 6; reused ones are simply reactivated in place.
            arText[no].transform.SetParent(UI.transform.GetChild(6).transform);
            arText[no].transform.localScale = Vector3.one;
        }
        else arText[no].SetActive(true);
        
        arText[no].transform.position = vtr;
        arText[no].GetComponent<Text>().text = ""+vlu;
                
        arText[no].GetComponent<Text>().DOFade(1, 0.5f);
        // Texts fade in over 0.5 s, rise 1 unit in 0.4 s, then fade out over 0.5 s after a 0.4 s
        // delay before being deactivated.
        arText[no].transform.DOMove(new Vector3(vtr.x, vtr.y + 1, 0), 0.4f).OnComplete(() =>
        {
            arText[no].GetComponent<Text>().DOFade(0, 0.5f).SetDelay(0.4f).OnComplete(() =>
            {
                arText[no].SetActive(false);
                ddt--;
                if (ddt <= 0)
                {
                    PlayerPrefs.SetInt(GameLoad._SCORE, Score);
                }
            });
        });
        nTx++;
        if (nTx >= arText.Length)
            nTx = 0;
    }
    public void showCoin(Vector3 taget,int coi)
    {
        // Five coins fly per call, and each adds coi to the stored coin total when it arrives, so
        // the total credit is 5*coi. For example, checkEat passes 4 for a two-line combo, which
        // credits 20.
        for(int j=0;j<5;j++){

            int no=nCoi;
            if (arImCoin[no] == null)
            {
                arImCoin[no] = Instantiate(pre_coin, taget, Quaternion.identity);
                arImCoin[no].transform.SetParent(UI.transform.GetChild(3).transform);
            }
            else
            {
                arImCoin[no].SetActive(true);
                arImCoin[no].transform.position = taget;
            }
            arImCoin[no].transform.localScale = new Vector3(0, 0, 0);

            // ntt is declared inside the loop, so each lambda captures its own slot index rather
            // than the shared nCoi.
            int ntt=no ;
            // Scale-up durations of 0.2 + j*0.2 s (0.2, 0.4 ... 1.0) stagger the five coins before
            // each starts its path.
            arImCoin[no].transform.DOScale(0.3f, 0.2f + j * 0.2f).OnComplete(() => {

                Vector3[] waypoints = new[]{
            new Vector3(arImCoin[ntt].transform.position.x-Random.Range(0.4f,0.8f), arImCoin[ntt].transform.position.y-Random.Range(0.7f,1f),10),
            UI.transform.GetChild(1).transform.GetChild(3).transform.position
            };

                arImCoin[ntt].transform.DOPath(waypoints, getFlyTime(arImCoin[ntt].transform.position, UI.transform.GetChild(1).transform.GetChild(3).transform.position), PathType.CatmullRom, PathMode.Full3D, 10).SetEase(Ease.Linear).OnComplete(() => {

                    // The coin total is read and written per coin, and setTx(4) then refreshes the
                    // coin text from the stored value.
                    PlayerPrefs.SetInt(GameLoad._COIN, PlayerPrefs.GetInt(GameLoad._COIN)+coi);
                    FScript._play(AudioCtr.instance.coinBay);
                    setTx(4);
                    UI.transform.GetChild(1).transform.GetChild(3).transform.localScale=new Vector3(1.1f,1.1f,1.1f);
                    UI.transform.GetChild(1).transform.GetChild(3).transform.DOScale(1,0.1f);
                    calEffCo2();

                    arImCoin[ntt].transform.DOScale(0,0.3f).OnComplete(()=>{
                        arImCoin[ntt].SetActive(false);
                    });
                });
            });
            nCoi++;
            if (nCoi >= arImCoin.Length)
                nCoi = 0;

        }

    }
    /// <summary>
    /// Pool of 10 burst effects at the coin counter. Each slot is positioned only when it is
    /// created, and reuse just reactivates it.
    /// </summary>
    void calEffCo2()
    {
        int no = nCo2;
        if (arEffCoi2[no] == null)
        {
            arEffCoi2[no] = Instantiate(prCoi2,UI.transform.GetChild(1).transform.GetChild(3).transform.position,Quaternion.identity);
        }
        arEffCoi2[no].SetActive(true);
        nCo2++;
        if (nCo2 >= arEffCoi2.Length)
            nCo2 = 0;
    }

    /// <summary>
    /// Maps a distance to a tween duration: up to 2 gives 0.9 s, above 2 and below 4 gives 1.1 s, 4
    /// to below 6 gives 1.4 s, and 6 or more gives 1.6 s. For example, a distance of exactly 2
    /// still takes 0.9 s.
    /// </summary>
    float getFlyTime(Vector2 a,Vector2 b)
    {
        float time = 0.9f;
        float dis = Vector2.Distance(a,b);
        if (dis > 2f && dis < 4f)
            time = 1.1f;
        if (dis >= 4f && dis < 6f)
            time = 1.4f;
        if (dis >= 6f)
            time = 1.6f;

        return time;
    }
    void creGame () {
        // The Introduce panel appears only for a player with a stored best score and _ADS equal to
        // 1.
        if (PlayerPrefs.GetInt(GameLoad._BEST) > 0 && PlayerPrefs.GetInt(GameLoad._ADS) == 1)
        {
            PopupCtr.instance.SetPanel("Introduce",true);
        }

        // setTx(6) refreshes every counter and also loads Best, Score and gift progress from
        // storage before the board is rebuilt.
        setTx(6);
       
        creArSqr(true);
        StartCoroutine(giftTime());

    }
    /// <summary>
    /// typ true rebuilds the holders and the board from GameLoad's saved string arrays; typ false
    /// leaves the holders alone and empties every square. lok makes the square and checker objects
    /// get instantiated only on the first call.
    /// </summary>
    private void creArSqr(bool typ)
    {
        byte no = 0;
        if (typ) {
            for (int j = 0; j < 4; j++)
            {
                // Holder records are "exist,block,dir,color,oClock,typ", in the same order
                // saveGame writes them. Type 2 counts as pig and any type above 2 counts as boss.
                string[] str = GameLoad._BLOCKARR[j].Split(char.Parse(","));
                if (int.Parse(str[0]) > 0)
                {
                    arBlocHold[j].GetComponent<BlockHoldCtr>().Exist = 1;
                    arBlocHold[j].GetComponent<BlockHoldCtr>()._typ = int.Parse(str[5]);
                    arBlocHold[j].GetComponent<BlockHoldCtr>().createBlockH(int.Parse(str[1]), int.Parse(str[2]), int.Parse(str[3]), int.Parse(str[4]));
                    if (int.Parse(str[5]) == 2)
                        pig++;
                    if (int.Parse(str[5]) > 2)
                        boss++;
                    // A restored block in the hold slot (index 3) hides the hold prompt.
                    if (j == 3)
                        textHold.SetActive(false);
                }
            }
            if (!lok)
            {
                for (int j = 0; j < 3; j++)
                {
                    for (int k = 0; k < 3; k++)
                    {
                        // Lays out the 3×3 checker grid centred on boxCh with spacing spa: column
                        // j goes right, row k goes down, and the centre cell sits on boxCh.
                        arChB[j, k] = Instantiate(prImg, new Vector2(boxCh.transform.position.x - 2 * spa / 2 + j * spa, boxCh.transform.position.y + 2 * spa / 2 - k * spa), Quaternion.identity);
                        arChB[j, k].transform.SetParent(boxCh.transform);
                        arChB[j, k].transform.localScale = new Vector3(100, 100, 100);
                        posChb[j, k] = arChB[j, k].transform.localPosition;
                    }
                }
            }
        }


        for (int j = 0; j < edgeB; j++)
        {
            for (int k = 0; k < edgeB; k++)
            {
                if (!lok)
                {
                    // Centres the grid on boxSqr. With spa 1 and edgeB 10, column 0 is 4.5 units
                    // left of centre and column 9 is 4.5 units right; rows run downward the same
                    // way.
                    arSqr[j, k] = Instantiate(prSqr, new Vector2(boxSqr.transform.position.x - (edgeB - 1) * spa / 2 + j * spa, boxSqr.transform.position.y + (edgeB - 1) * spa / 2 - k * spa), Quaternion.identity);
                    arSqr[j, k].transform.SetParent(boxSqr.transform);
                    arSqr[j, k].transform.localScale = Vector3.one;
                    arSqr[j, k].transform.position = new Vector3(arSqr[j, k].transform.position.x, arSqr[j, k].transform.position.y, 0);
                   
                    // World positions are stored once; rotateBt moves squares to these slots and
                    // finshRota looks squares up from them.
                    arPosSqr[j, k] = arSqr[j,k].transform.position;

                    arSqr[j,k].GetComponent<SqrCtr>().setXY(j, k);
                }
                if (typ)
                {
                    // Square records are "occupied,COL,idxLok,_typp", indexed no = j*10 + k, so
                    // the 100 entries run column by column. Type 1 counts as obstacle, 2 as pig
                    // and above 2 as boss.
                    string[] str = GameLoad._SQRARR[no].Split(char.Parse(","));
                    if (int.Parse(str[0]) > 0)
                    {
                        arSqr[j, k].GetComponent<SqrCtr>().idxLok = int.Parse(str[2]);
                        arSqr[j, k].GetComponent<SqrCtr>()._typp = int.Parse(str[3]);
                        arSqr[j, k].GetComponent<SqrCtr>().setConfigSqr(int.Parse(str[1]));
                        if(int.Parse(str[3])==1)
                            Obstacle ++;
                        if(int.Parse(str[3])==2)
                            pig++;
                        if (int.Parse(str[3]) > 2)
                            boss++;
                    }
                    else
                        arSqr[j, k].GetComponent<SqrCtr>().setConfigSqr(-2);
                }
                else
                {
                    arSqr[j, k].GetComponent<SqrCtr>().idxLok = 0;
                    arSqr[j, k].GetComponent<SqrCtr>().setConfigSqr(-2);
                }
                no++;
            }
        }
        // Marks objects as built and reopens the top-bar buttons, then checks whether the holders
        // need new blocks.
        lok = true;
        act = false;
        checkAndCreBlock();
    }
    /// <summary>
    /// Only holders 0 to 2 are checked, and the loop is cut short by setting j to 100 at the first
    /// one still holding a block. New blocks are made only when all three are empty; callCh always
    /// runs afterward.
    /// </summary>
    void checkAndCreBlock()
    {
        bool ch = true;
        for (int j = 0; j < 3; j++)
        {
            if (arBlocHold[j].GetComponent<BlockHoldCtr>().Exist > 0)
            {
                ch = false;
                j = 100;
            }
        }
        if (ch)
        {
            int bd = 0;
            for (int j = 0; j < 3; j++)
            {
                arBlocHold[j].GetComponent<BlockHoldCtr>().Exist = 1;
                // BDB steps 0..9 and wraps, so ordinary shapes rotate through the first ten
                // patterns.
                bd = BDB ;
                int kiuBd = 0;
                // A zero or negative dSS swaps in a random large pattern (10..23). dSS only
                // decreases once Score is 500 or more, and it is reset when it drops below 0. For
                // example, with dSS at 1 the next block is ordinary and leaves dSS at 0, the
                // following one is large and sends dSS to -1, and dSS is then refilled with 9..12.
                if (dSS <= 0)
                {
                    bd = Random.Range(10, 24);       
                }

                int so = 0;
                // okh counts down only while at least one of obstacle, boss or pig is below its
                // cap.
                if (okh > 0)
                {
                    if (Obstacle < 8 || boss < 4 || pig < 1)
                        okh--;
                }
                if (okh <= 0)
                {
                    // When okh reaches 0 the next type comes from ibd. A type is dropped to 0 when
                    // its cap is reached or the score is too low: obstacles need Score 500 and
                    // fewer than 8 on the board, pigs need Score 100 and none present, and bosses
                    // need fewer than 4. A dropped pick leaves okh at 0, so the next block tries
                    // the next entry.
                    so = ibd[ndb];
                    ndb++;
                    if (ndb > 6)
                        ndb = 0;
                    if (so == 1)
                    {
                        if (Obstacle > 7 || Score < 500)
                            so = 0;
                    }
                    if (so == 2)
                    {
                        if (pig > 0 || Score < 100)
                            so = 0;
                    }
                    if (so > 2)
                    {
                        if (boss > 3)
                            so = 0;
                    }
                    if (so > 0)
                    {
                        string[] sss = GameLoad._SqrBlock.Split(char.Parse("-"));

                        // For a special block, kiuBd picks one of the pattern's "1" cells,
                        // numbered 1..count; pattern 0 always uses 1. The value reaches
                        // createBlockH as its fourth argument, which saveGame stores back as
                        // _oClock.
                        string[] mm = sss[bd].Split(char.Parse(","));
                        if (bd > 0)
                        {
                            kiuBd = 0;
                            foreach (var h in mm)
                            {
                                if (h == "1")
                                    kiuBd++;
                            }
                            kiuBd  = Random.Range(0, kiuBd)+1;
                        }
                        else kiuBd = 1;
                      
                        arBlocHold[j].GetComponent<BlockHoldCtr>()._typ = so;
                        if (so == 2)
                            pig ++;
                        if (so > 2)
                            boss++;
                        okh = Random.Range(4,8);
                    }
                }
                arBlocHold[j].GetComponent<BlockHoldCtr>().createBlockH(bd, Random.Range(0, 4), demColor, kiuBd);
                BDB++;
                if (BDB > 9)
                    BDB = 0;
                // Colours cycle 0..8 across successive blocks.
                demColor++;
                if (demColor > 8)
                {
                    demColor = 0;
                }

                if (Score >= 500)
                {
                    dSS--;
                    if (dSS < 0)
                    {
                        dSS = Random.Range(9, 13);
                    }
                }
            }
        }
        Invoke("callCh",0.05f);
    }
    /// <summary>
    /// Handles a release. Over the hold box it swaps with or fills the hold slot; otherwise it
    /// places the block on the grid only if every cell lands on an empty square. It ends by
    /// clearing ojecHold.
    /// </summary>
    void checkLay()
    {
        GameObject boxh = FScript._checkLayer(ojecHold.transform.position,"BoxHold");
        if(boxh!=null){
            // Using the hold box costs one stored _HOLD per swap or fill. With none left, the
            // block is handed back and a notice is shown.
            if (PlayerPrefs.GetInt(GameLoad._HOLD) > 0)
            {
                FirebaseAnalytics.LogEvent("Using_holdBlock", "percent", 1);
                if (boxh.transform.GetChild(2).GetComponent<BlockHoldCtr>().Exist > 0)
                {
                    // The hold slot itself (object "block (3)") cannot be swapped with itself and
                    // is only handed back.
                    if (ojecHold.name != "block (3)")
                    {
                            boxh.transform.GetChild(2).transform.GetChild(1).gameObject.SetActive(true);

                            // The hold slot's data is copied out first because the next lines
                            // overwrite it with the dragged block; the dragged holder then
                            // rebuilds from the copy.
                            int ch = boxh.transform.GetChild(2).GetComponent<BlockHoldCtr>().Exist;
                            int blc = boxh.transform.GetChild(2).GetComponent<BlockHoldCtr>()._blockCur;
                            int dr = boxh.transform.GetChild(2).GetComponent<BlockHoldCtr>()._dirCur;
                            int col = boxh.transform.GetChild(2).GetComponent<BlockHoldCtr>()._ncl;
                            int oc = boxh.transform.GetChild(2).GetComponent<BlockHoldCtr>()._oClock;
                            int _typ = boxh.transform.GetChild(2).GetComponent<BlockHoldCtr>()._typ;

                            boxh.transform.GetChild(2).GetComponent<BlockHoldCtr>().Exist = ojecHold.GetComponent<BlockHoldCtr>().Exist;
                            boxh.transform.GetChild(2).GetComponent<BlockHoldCtr>()._typ = ojecHold.GetComponent<BlockHoldCtr>()._typ;
                            boxh.transform.GetChild(2).GetComponent<BlockHoldCtr>().createBlockH(ojecHold.GetComponent<BlockHoldCtr>()._blockCur, ojecHold.GetComponent<BlockHoldCtr>()._dirCur, ojecHold.GetComponent<BlockHoldCtr>()._ncl, ojecHold.GetComponent<BlockHoldCtr>()._oClock);

                            ojecHold.GetComponent<BlockHoldCtr>().Exist = ch;
                            ojecHold.GetComponent<BlockHoldCtr>()._typ = _typ;
                            ojecHold.GetComponent<BlockHoldCtr>().createBlockH(blc, dr, col, oc);
                            ojecHold.GetComponent<BlockHoldCtr>().setReturnBlock(1);
                            
                            Invoke("saveGame", 0.02f);
                            
                            PlayerPrefs.SetInt(GameLoad._HOLD, PlayerPrefs.GetInt(GameLoad._HOLD) - 1);
                            setTx(5);
                     
                     
                    }
                    else ojecHold.GetComponent<BlockHoldCtr>().setReturnBlock(1);
                }
                else
                {
                    boxh.transform.GetChild(2).transform.GetChild(1).gameObject.SetActive(true);
                    boxh.transform.GetChild(2).GetComponent<BlockHoldCtr>().Exist = ojecHold.GetComponent<BlockHoldCtr>().Exist;
                    boxh.transform.GetChild(2).GetComponent<BlockHoldCtr>()._typ = ojecHold.GetComponent<BlockHoldCtr>()._typ;
                    boxh.transform.GetChild(2).GetComponent<BlockHoldCtr>().createBlockH(ojecHold.GetComponent<BlockHoldCtr>()._blockCur, ojecHold.GetComponent<BlockHoldCtr>()._dirCur, ojecHold.GetComponent<BlockHoldCtr>()._ncl, ojecHold.GetComponent<BlockHoldCtr>()._oClock);
                    // Moving a block into an empty hold slot empties its holder, so
                    // checkAndCreBlock is scheduled in case all three holders are now empty.
                    ojecHold.GetComponent<BlockHoldCtr>().Exist = 0;
                    ojecHold.GetComponent<BlockHoldCtr>().setReturnBlock(0);
                    textHold.SetActive(false);
                    Invoke("checkAndCreBlock", 0.02f);

                    PlayerPrefs.SetInt(GameLoad._HOLD, PlayerPrefs.GetInt(GameLoad._HOLD) - 1);
                    setTx(5);
                    
                }
                FScript._play(AudioCtr.instance.pDown);
                
            }
            else
            {
                ojecHold.GetComponent<BlockHoldCtr>().setReturnBlock(1);
                PopupCtr.instance.callNotifyPn("No hold block!");
            }
        }
        else{
            int nS=0;
            nS1 = 0;
            GameObject Octer=null;
            // nS1 counts all cells of the block and nS counts those over an empty square, so the
            // two are equal only when the whole block fits. Octer is the square under the cell
            // whose first child is active, which is the block's special cell.
            for (int j = 0; j < arOj.Length; j++)
            {
                nS1++;
                GameObject oj1 = FScript._checkLayer(arOj[j].transform.position, "SQR");
                if (oj1 != null && oj1.GetComponent<SqrCtr>().COL == 0)
                {
                    arO[nS] = oj1;
                    nS++;
                }
                if (arOj[j].transform.GetChild(0).gameObject.activeInHierarchy)
                {
                    Octer = oj1;
                }
            }
            if (nS > 0 && nS == nS1)
            {
                int mx = edgeB, my = edgeB, mx1=0,my1=0;
                // A special block passes its type to that square. Obstacles lock it for 3..6 and
                // enable the unlock item, and pigs lock it for 2..3.
                if (Octer)
                {
                    Octer.GetComponent<SqrCtr>()._typp = ojecHold.GetComponent<BlockHoldCtr>()._typ;
                    if (ojecHold.GetComponent<BlockHoldCtr>()._typ == 1)
                    {
                        Octer.GetComponent<SqrCtr>().idxLok = Random.Range(3, 7);
                        Obstacle++;
                        chUnlockBt();
                    }

                    if (ojecHold.GetComponent<BlockHoldCtr>()._typ == 2)
                    {
                        Octer.GetComponent<SqrCtr>()._typp = 2;
                        Octer.GetComponent<SqrCtr>().idxLok = Random.Range(2, 4);
                    }
                }
                // Squares take the block colour plus 1 because COL 0 means empty. The same pass
                // records the column range mx..mx1 and row range my..my1 the block covers.
                for (int j = 0; j < nS; j++)
                {
                    arO[j].GetComponent<SqrCtr>().setConfigSqr(ojecHold.GetComponent<BlockHoldCtr>()._ncl + 1);
                        if (mx > arO[j].GetComponent<SqrCtr>()._X)
                            mx = arO[j].GetComponent<SqrCtr>()._X;
                        if(mx1<arO[j].GetComponent<SqrCtr>()._X)
                            mx1=arO[j].GetComponent<SqrCtr>()._X;
                        if (my > arO[j].GetComponent<SqrCtr>()._Y)
                            my = arO[j].GetComponent<SqrCtr>()._Y;
                        if(my1<arO[j].GetComponent<SqrCtr>()._Y)
                            my1=arO[j].GetComponent<SqrCtr>()._Y;
                }

                    ojecHold.GetComponent<BlockHoldCtr>().Exist = 0;
                    ojecHold.GetComponent<BlockHoldCtr>().setReturnBlock(0);

                // Order is {minColumn, maxColumn, minRow, maxRow}; checkEat only tests lines
                // inside this box, since no other line can have become full.
                int[] arS = new int[] { mx, mx1, my, my1 };
                checkEat(arS);
            }
            else
            {
                FScript._play(AudioCtr.instance.pDown);
                ojecHold.GetComponent<BlockHoldCtr>().setReturnBlock(1);
            }
        }
        if (UI2.transform.GetChild(0).transform.GetChild(2).transform.GetChild(2).GetComponent<BlockHoldCtr>().Exist <= 0)
        {
            textHold.SetActive(true);
        }
        ojecHold = null;
    }
    /// <summary>
    /// Finds full columns (arX) and full rows among the touched ones, gathers their squares into
    /// arObEat, scores and rewards the clear, then schedules checkAndCreBlock.
    /// </summary>
    void checkEat(int[] arS)
    {
        int[] arX = new int[6];
        arObEat = new GameObject[60];
        int nX = 0, nY = 0,nS=0;
        // Columns are tested before any row is touched. Clearing CO on squares of a full row would
        // otherwise make a crossing full column look incomplete.
        for (int j = arS[0]; j <= arS[1]; j++)
        {
            bool ch = true;
            for (int k = 0; k < edgeB; k++)
            {
                if (!arSqr[j, k].GetComponent<SqrCtr>().CO)
                {
                    ch = false;
                    k = 100;
                }
            }
            if (ch)
            {
                arX[nX] = j;
                nX++;
            }
        }
        for (int j = arS[2]; j <= arS[3]; j++)
        {

            bool ch = true;
            for (int k = 0; k < edgeB; k++)
            {
                if (!arSqr[k, j].GetComponent<SqrCtr>().CO)
                {
                    ch = false;
                    k = 100;
                }
            }
            if (ch)
            {

                for (int k = 0; k < edgeB; k++)
                {
                    // Squares of a full row get their highlight sprite and lose CO at once, unless
                    // locked by idxLok. This lets checkOver, which runs before the animated clear
                    // finishes, already treat them as free.
                    arSqr[k, j].transform.GetChild(0).GetComponent<Image>().sprite = arImgSel[arSqr[k, j].GetComponent<SqrCtr>().COL - 1];
                    arSqr[k, j].transform.GetChild(0).GetComponent<Image>().SetNativeSize();
                    if (arSqr[k, j].GetComponent<SqrCtr>().idxLok <= 0)
                        arSqr[k, j].GetComponent<SqrCtr>().CO = false;

                    arObEat[nS]=arSqr[k,j];
                    nS++;
                }
                nY++;

            }
        }
        if (nX > 0)
        {
            for (int j = 0; j < nX; j++)
            {
                for (int k = 0; k < edgeB; k++)
                {
                    if (arSqr[arX[j], k].GetComponent<SqrCtr>().COL > 0)
                    {
                        arSqr[arX[j], k].transform.GetChild(0).GetComponent<Image>().sprite = arImgSel[arSqr[arX[j], k].GetComponent<SqrCtr>().COL - 1];
                        arSqr[arX[j], k].transform.GetChild(0).GetComponent<Image>().SetNativeSize();
                        if (arSqr[arX[j], k].GetComponent<SqrCtr>().idxLok <= 0)
                            arSqr[arX[j], k].GetComponent<SqrCtr>().CO = false;

                        arObEat[nS] = arSqr[arX[j], k];
                        nS++;
                    }
                }
            }
        }
        // Drops the unused tail of the 60-slot array. When a row and a column both cleared, their
        // shared squares were added twice, so duplicates are removed.
        arObEat = FScript.removeArrNull(arObEat);
        if (nX > 0 && nY > 0)
        {
            arObEat = FScript.removeArrDuplicated(arObEat);
        }
        ddm = 0;
        if ((nX+nY) > 0)
        {
            // _sid grows by cleared squares until it reaches 500, which blocks the top-bar buttons
            // and sets getGift.
            if (_sid < 500)
            {
                _sid = _sid + arObEat.Length;
                if (_sid >= 500)
                {
                    act = true;
                    getGift = true;
                }
            }
            // One line clears square by square with the row sound. Two or more clear together, log
            // combo_xN and pay coins: showCoin gets 2*lines per coin, 10*lines in total.
            if ((nX + nY) == 1)
            {
                FScript._play(AudioCtr.instance.eatRow);
                StartCoroutine(tiepCheckEat(false,0.2f,0));
            }
            else
            {
                FirebaseAnalytics.LogEvent(("combo_x" + (nX + nY)), "percent", 1);
                StartCoroutine(tiepCheckEat(true,0.2f,0));
                showCoin(boxSqr.transform.position, (10*(nX+nY))/5);
            }
        }else FScript._play(AudioCtr.instance.pDown2);
        // Points are 10 per line plus 1 per cell placed. For example, a 4-cell block that
        // completes one line scores 14, and a placement that clears nothing still scores its cell
        // count.
        addSco(10 * (nX + nY) + nS1);
        nS1 = 0;
        Invoke("checkAndCreBlock",0.1f);
    }
    /// <summary>
    /// sw false clears arObEat[leng] and then calls itself 0.03 s later with leng+1. When the list
    /// is done and live is true, it saves. sw true clears everything in one pass with combo sound,
    /// vibration and a randomly textured text effect.
    /// </summary>
    IEnumerator tiepCheckEat(bool sw,float ti, int leng){
        yield return new WaitForSeconds(ti);
        if (!sw)
        {
            if (leng < arObEat.Length)
            {
                ddm++;
                // callEff1 has to read the square's colour before setConfigSqr(0) empties it; ddm
                // is raised first so callEff2's countdown knows another particle is pending.
                callEff1(arObEat[leng], true);
                arObEat[leng].GetComponent<SqrCtr>().setConfigSqr(0);
                StartCoroutine(tiepCheckEat(sw,0.03f,leng+1));
            }
            else if (live)
                saveGame();
        }
        else
        {
            for (int j = 0; j < arObEat.Length; j++)
            {
                ddm++;
                if(arObEat[j]!=null)
                callEff1(arObEat[j], true);
                arObEat[j].GetComponent<SqrCtr>().setConfigSqr(0);
            }
            FScript._play(AudioCtr.instance.combo);
            Handheld.Vibrate();
            pre_eff_tx1.SetActive(true);
            pre_eff_tx1.transform.GetComponent<ParticleSystemRenderer>().material = ma_tx[Random.Range(0,7)];
        }
    }
    /// <summary>
    /// Plays the score sound nd+1 times, 0.1 s apart; buletMove(5) gives six plays.
    /// </summary>
    IEnumerator buletMove(int nd)
    {
        yield return new WaitForSeconds(0.1f);
        FScript._play(AudioCtr.instance.upScore);
        if (nd > 0)
            StartCoroutine(buletMove(nd - 1));
    }

    /// <summary>
    /// Starts a new game in memory: random counters, zeroed special-block tallies and score, empty
    /// holders and hold slot, then creArSqr(false) empties the board and deals new blocks.
    /// _PAYCOIN1 goes back to 1.
    /// </summary>
    public void resetGame()
    {
        BDB = Random.Range(0, 9);
        okh =Random.Range(9,16);
        dSS = Random.Range(9, 13);
        PlayerPrefs.SetInt(GameLoad._PAYCOIN1, 1);
        Obstacle = 0;pig=0;boss=0;
        ddm = 0; ddt= 0; offting = false;
        Score = 0;
        scoreTx.text = ""+Score;
        for (int j = 0; j < 4; j++)
        {
            arBlocHold[j].GetComponent<BlockHoldCtr>().Exist = 0;
            arBlocHold[j].GetComponent<BlockHoldCtr>()._typ = 0;
            if (j >= 3)
            {
                arBlocHold[j].GetComponent<BlockHoldCtr>().setReturnBlock(0);
                textHold.SetActive(true);
            }
        }
        useIt = false;
        onBoxItem = false;
        getGift = false;
        arObEat=new GameObject[0];
 
        creArSqr(false);
    }


    void OnApplicationPause(bool pauseStatus)
    {
        // tiến hành các chức năng khi ứng dụng bị ẩn hay hiện
        // pauseStatus == true khi ứng dụng bị ẩn
        // pauseStatus == false khi ứng dụng hiện lên

        if (!pauseStatus)
        {
            // A drag in progress is cancelled on resume, and the item box snaps back to its closed
            // position.
            if (ojecHold != null)
                ojecHold.GetComponent<BlockHoldCtr>().setReturnBlock(1);
            stMove = false;
            boxItem.transform.position = posBoxIt;
            if (!boxGift.activeInHierarchy)
            {
                PopupCtr.instance.checkOnPlay();
                useIt = false; onBoxItem = false; 
            }

        }
    }

    /// <summary>
    /// live is cleared first so that checkOver can set it from the holder results.
    /// </summary>
    public void callCh()
    {
        live = false;
        StartCoroutine(checkOver(0));
    }
    /// <summary>
    /// Tests one holder per frame, kh 0..3 including the hold slot. A block that fits somewhere is
    /// marked Exist 1; one that does not gets Exist 2 and mode 4. Because Exist 2 is still above 0,
    /// such blocks can still be dragged.
    /// </summary>
    IEnumerator checkOver(int kh)
    {
        yield return 0;

        if (kh < 4)
        {
            if (arBlocHold[kh].GetComponent<BlockHoldCtr>().Exist > 0)
            {
                if (CreChBlock(arBlocHold[kh].GetComponent<BlockHoldCtr>()._blockCur, arBlocHold[kh].GetComponent<BlockHoldCtr>()._dirCur))
                {
                    arBlocHold[kh].GetComponent<BlockHoldCtr>().Exist = 1;
                    arBlocHold[kh].GetComponent<BlockHoldCtr>().setReturnBlock(3);
                    live = true;
                }
                else
                {
                    arBlocHold[kh].GetComponent<BlockHoldCtr>().setReturnBlock(4);
                    arBlocHold[kh].GetComponent<BlockHoldCtr>().Exist = 2;
                }
            }
            StartCoroutine(checkOver(kh + 1));
        }
        else
        {
            // Saving happens before the outcome is decided, so the stored board always matches
            // what checkOver just examined.
            saveGame();
            checkQuest();
            if (live)
            {
                textOver.SetActive(false);
                if(!getGift)
                 PopupCtr.instance.checkOnPlay();
            }
            else
            {
                ojecHold = null;
                // No block fits: the stored game is replaced by a fresh start while the board on
                // screen stays as it is.
                saveArGM();
               
                // With any bomb, delete or rotate item left, the item box is opened (code 0 with
                // onBoxItem false opens it) instead of ending the game.
                if (PlayerPrefs.GetInt(GameLoad._BOMB) > 0 || PlayerPrefs.GetInt(GameLoad._DEL) > 0 || PlayerPrefs.GetInt(GameLoad._ROTATE) > 0)
                {
                    textOver.SetActive(true);
                    onBoxItem = false;
                    onOffBoxItem(0);
                    
                }
                else
                {
                    textOver.SetActive(false);
                    if(!getGift){

                        bool ch=false;
                        if (FScript.load)
                        {
                            if (FScript.checkConect())
                            {
                                // && binds tighter than ||. So a loaded video with countdown 0 or
                                // 2 qualifies, and countdown 3 qualifies even without a video, but
                                // only with FScript.load set and a connection.
                                if ( FScript.instance.rewardBasedVideo.IsLoaded() && (PlayerPrefs.GetInt(GameLoad._COUNTDOWN) == 0 || PlayerPrefs.GetInt(GameLoad._COUNTDOWN) == 2) ||
                                   PlayerPrefs.GetInt(GameLoad._COUNTDOWN) == 3)
                                {
                                    if(PlayerPrefs.GetInt(GameLoad._COUNTDOWN) == 3 && PlayerPrefs.GetInt(GameLoad._RATE) == 0)
                                    {
                                        PopupCtr.instance.callConfirm("rating");
                                    }
                                    else PopupCtr.instance.SetPanel("Continue",true);
                                    ch = true;
                                }
                            }
                        }
                        if (!ch)
                        {
                            // Without a continue offer, paying is offered if coins reach 1000
                            // times _PAYCOIN1; otherwise the game is over and the multiplier is
                            // reset to 1.
                            if (PlayerPrefs.GetInt(GameLoad._COIN) >= 1000 * PlayerPrefs.GetInt(GameLoad._PAYCOIN1))
                            {
                                PopupCtr.instance.callConfirm("help");
                            }
                            else
                            {
                                PopupCtr.instance.SetPanel("Over", true);
                                PlayerPrefs.SetInt(GameLoad._PAYCOIN1, 1);
                            }
                        }

                        // The countdown cycles 0,1,2,3,4 and back to 0, one step per game-over
                        // check that reaches this branch.
                        PlayerPrefs.SetInt(GameLoad._COUNTDOWN, PlayerPrefs.GetInt(GameLoad._COUNTDOWN) + 1);
                        if (PlayerPrefs.GetInt(GameLoad._COUNTDOWN) > 4)
                            PlayerPrefs.SetInt(GameLoad._COUNTDOWN, 0);
                    }
                }
                
                    
            }
        }
    }

    /// <summary>
    /// Returns whether pattern tp, rotated by rt, fits anywhere on the board. It rotates the 3×3
    /// checker objects, reads their occupancy back by physics, trims empty outer rows and columns
    /// into arINT, and scans every offset with chBlock until one fits.
    /// </summary>
    bool CreChBlock(int tp, int rt)
    {
        bool t = false;
        string[] sss = GameLoad._SqrBlock.Split(char.Parse("-"));
        // The pattern string has nine "0"/"1" values. ix = j*3 + k reads it column by column,
        // matching the j-right, k-down layout of arChB.
        string[] mm = sss[tp].Split(char.Parse(","));
        int ix = 0;
        for (int j = 0; j < 3; j++)
        {
            for (int k = 0; k < 3; k++)
            {
                arChB[j, k].transform.localPosition = posChb[j, k];
                if (mm[ix] == "1")
                {
                    arChB[j, k].SetActive(true);
                    arChB[j, k].GetComponent<SpriteRenderer>().sprite = arImgCol[9];
                }
                else
                    arChB[j, k].SetActive(false);
                ix++;
            }
        }
        // Rotation moves each cell to another stored slot and leaves the centre cell in place.
        // Occupancy is then taken from what the IMG layer reports at each slot, not from the
        // pattern.
        if (rt > 0)
        {
            for (int j = 0; j < 3; j++)
            {
                for (int k = 0; k < 3; k++)
                {
                    Vector2 qq = Vector2.one;
                    if (rt == 1)
                        qq = posChb[2 - k, j];
                    if (rt == 2)
                        qq = posChb[k, 2 - j];
                    if (rt == 3)
                        qq = posChb[2 - j, 2 - k];

                    if (j != 1 || k != 1)
                        arChB[j, k].transform.localPosition = qq;

                }
            }
        }
        
        int[,] arSO = new int[3,3];
        for (int j = 0; j < 3; j++)
        {
            for (int k = 0; k < 3; k++)
            {
                GameObject ob = FScript._checkLayer(new Vector2(boxCh.transform.position.x - 2 * spa / 2  + j * spa, boxCh.transform.position.y + 2 * spa / 2  - k * spa),"IMG");
                if (ob != null)
                {
                    arSO[j, k] = 1;
                }
            }
        }
        // Outer columns 0 and 2, then outer rows 0 and 2, are marked 2 when they contain no
        // occupied cell. The middle row and column are never trimmed. For example, a horizontal
        // bar in the middle row keeps all three columns and only row 1, giving N1 = 3 and N2 = 1.
        if (arSO[0, 0] != 1 && arSO[0, 1] != 1 && arSO[0, 2] != 1)
        {
            arSO[0, 0] = 2;
            arSO[0, 1] = 2;
            arSO[0, 2] = 2;

        }
        if (arSO[2, 0] != 1 && arSO[2, 1] != 1 && arSO[2, 2] != 1)
        {
            arSO[2, 0] = 2;
            arSO[2, 1] = 2;
            arSO[2, 2] = 2;

        }

        if (arSO[0, 0] != 1 && arSO[1, 0] != 1 && arSO[2, 0] != 1)
        {
            arSO[0, 0] = 2;
            arSO[1, 0] = 2;
            arSO[2, 0] = 2;

        }
        if (arSO[0, 2] != 1 && arSO[1, 2] != 1 && arSO[2, 2] != 1)
        {
            arSO[0, 2] = 2;
            arSO[1, 2] = 2;
            arSO[2, 2] = 2;

        }


        N1 = 0;
        N2 = 0;
        // Because a trimmed row is trimmed in every column, each kept column keeps the same number
        // of rows. Every N1 × N2 entry of arINT is therefore rewritten, and older values outside
        // that box are never read.
        for (int j = 0; j < 3; j++)
        {
            ix = 0;
            bool keep = false;
            for (int k = 0; k < 3; k++)
            {

                if (arSO[j, k] < 2)
                {
                    arINT[N1, ix] = arSO[j, k];
                    ix++;
                    if (ix > N2)
                        N2 = ix;
                    keep = true;
                }
            }
            if (keep)
            {
                N1++;
            }

        }
        
        // Offsets run so the N1 × N2 box stays inside the grid. For the bar above, j goes 0..7 and
        // k goes 0..9. Setting j and k to 100 stops the scan at the first fit.
        for (int j = 0; j <= edgeB - N1; j++)
        {
            for (int k = 0; k <= edgeB - N2; k++)
            {
                if (chBlock(j, k))
                {
                    t = true;
                    j = 100; k = 100;
                }
            }
        }
        return t;

    }
    /// <summary>
    /// An offset fails only where a shape cell (value 1) would cover a square with CO set; empty
    /// cells of the box may lie over filled squares.
    /// </summary>
    bool chBlock(int _w, int _h)
    {
        bool se = true;
        for (int j = 0; j < N1; j++)
        {
            for (int k = 0; k < N2; k++)
            {
                if (arINT[j, k] == 1 && arSqr[j + _w, k + _h].GetComponent<SqrCtr>().CO)
                {
                    se = false;
                    j = 100; k = 100;
                }

            }
        }
        return se;
    }
    /// <summary>
    /// Only the call that finds nothing pending starts the counting coroutine; later calls just add
    /// to more, and the running coroutine absorbs the added amount.
    /// </summary>
    void addSco(int sc)
    {
        if (more <= 0)
            StartCoroutine(setScoTx(0.02f));
        more += sc;
    }
    IEnumerator setScoTx(float tii)
    {
       yield return new WaitForSeconds(tii);
        // Each tick shows at most a chunk and leaves 9 to count down by one. For example, with
        // more at 25 the score jumps by 16 and more falls to 9, then nine ticks add 1 each, for 25
        // in total. Best follows the displayed score.
        if (more > 0)
        {
            if (more < 10)
                Score += 1;
            else
            {
                Score += (more - 9);
                more = more - (more - 10);
            }
            scoreTx.text = ""+Score;

            if (Score > Best)
            {
                Best = Score;
                bestTx.text = ""+Best;
            }
            more -= 1;
            StartCoroutine(setScoTx(tii));
        }
   }
    void callGift()
    {
        PopupCtr.instance.BGR.SetActive(true);
        PopupCtr.instance.BGR.GetComponent<Image>().DOFade(0.8f, 0.4f).OnComplete(() =>
        {
            // Random.Range(0,3) picks one of the three item names with equal chance.
            string[] itemSt = new[] { "bomb", "change", "rotate"};
            boxGift.SetActive(true);
            boxGift.GetComponent<effGiftCtr>()._runAnim(itemSt[Random.Range(0,3)]);
        }); 
    }
    /// <summary>
    /// Refreshes counters from PlayerPrefs by code: 0 unlock, 1 delete, 2 bomb, 3 rotate, 4 coins,
    /// 5 hold. Anything above 5 refreshes all of them and also loads Best, gift progress and Score
    /// and updates the quest badge.
    /// </summary>
    public void setTx(int sww)
    {
        if (sww > 5 || sww == 0)
        {
            if (PlayerPrefs.GetInt(GameLoad._UNLOCK) > 0)
            {
                unlockTx.gameObject.SetActive(true);
                // Each item button shows arImChTron[1] when the item is in stock and arImChTron[0]
                // when it is not, and its count text is hidden at 0.
                boxItem.transform.GetChild(4).transform.GetChild(0).GetComponent<Image>().sprite = arImChTron[1];
            }
            else
            {
                unlockTx.gameObject.SetActive(false);
                boxItem.transform.GetChild(4).transform.GetChild(0).GetComponent<Image>().sprite = arImChTron[0];

            }
            unlockTx.text = ("" + PlayerPrefs.GetInt(GameLoad._UNLOCK));
            
        }
        if (sww > 5 || sww == 1)
        {
            if (PlayerPrefs.GetInt(GameLoad._DEL) > 0)
            {
                changeTx.gameObject.SetActive(true);
                boxItem.transform.GetChild(2).transform.GetChild(0).GetComponent<Image>().sprite = arImChTron[1];
            }
            else
            {
                changeTx.gameObject.SetActive(false);
                boxItem.transform.GetChild(2).transform.GetChild(0).GetComponent<Image>().sprite = arImChTron[0];
            }
            changeTx.text = ("" + PlayerPrefs.GetInt(GameLoad._DEL));
            
        }
        if (sww > 5 || sww == 2)
        {
            if (PlayerPrefs.GetInt(GameLoad._BOMB) > 0)
            {
                bomTx.gameObject.SetActive(true);
                boxItem.transform.GetChild(1).transform.GetChild(0).GetComponent<Image>().sprite = arImChTron[1];
            }
            else
            {
                bomTx.gameObject.SetActive(false);
                boxItem.transform.GetChild(1).transform.GetChild(0).GetComponent<Image>().sprite = arImChTron[0];
            }
            bomTx.text = ("" + PlayerPrefs.GetInt(GameLoad._BOMB));
            
        }
        if (sww > 5 || sww == 3)
        {
            if (PlayerPrefs.GetInt(GameLoad._ROTATE) > 0)
            {
                rotaTx.gameObject.SetActive(true);
                boxItem.transform.GetChild(0).transform.GetChild(0).GetComponent<Image>().sprite = arImChTron[1];
            }
            else
            {
                rotaTx.gameObject.SetActive(false);
                boxItem.transform.GetChild(0).transform.GetChild(0).GetComponent<Image>().sprite = arImChTron[0];
            }
            rotaTx.text = ("" + PlayerPrefs.GetInt(GameLoad._ROTATE));
            
        }
        if (sww > 5 || sww == 4)
        {
            coinTx.text = ("" + PlayerPrefs.GetInt(GameLoad._COIN));
        }
        if (sww >= 5)
        {
            if (PlayerPrefs.GetInt(GameLoad._HOLD) > 0)
            {
                holdTx.gameObject.SetActive(true);
                UI2.transform.GetChild(0).transform.GetChild(2).transform.GetChild(1).GetComponent<Image>().sprite = arImChTron[1];
                textHold.GetComponent<Text>().text = "Hold\nBlock";
            }
            else
            {
                holdTx.gameObject.SetActive(false);
                UI2.transform.GetChild(0).transform.GetChild(2).transform.GetChild(1).GetComponent<Image>().sprite = arImChTron[0];
                textHold.GetComponent<Text>().text = "No hold\nblock";
            }
            holdTx.text = ("" + PlayerPrefs.GetInt(GameLoad._HOLD));
        }
        if (sww > 5)
        {
            
            Best = PlayerPrefs.GetInt(GameLoad._BEST);
            bestTx.text = ""+Best;
            _sid = dSli = PlayerPrefs.GetInt(GameLoad._GIFT);
            // Gift progress is stored as a count out of 500, so 250 fills the slider halfway.
            obSlide.GetComponent<Image>().fillAmount =_sid/500f;

            Score = PlayerPrefs.GetInt(GameLoad._SCORE);
            scoreTx.text = "" + Score;

            checkQuest();
        }
    }

    /// <summary>
    /// Counts quests that are reached but not yet listed in the comma-separated _FINISH_QUEST ids.
    /// Each quest table entry is "id,threshold", compared against the best score for _quetSco and
    /// against _vlTThap[0], [1] and [2] for lock, boss and pig quests.
    /// </summary>
    public void checkQuest()
    {
        string[] ff=null;
        bool fl = false;
        if (PlayerPrefs.GetString(GameLoad._FINISH_QUEST) != string.Empty)
        {
            ff= PlayerPrefs.GetString(GameLoad._FINISH_QUEST).Split(char.Parse(","));
            fl = true;
        }
        int nf = 0;

       for(int j=0;j<GameLoad._quetSco.Length;j++)
       {
           string[] ky=GameLoad._quetSco[j].Split(char.Parse(","));
           bool ch=false;
           if(fl){
               for(int k=0;k<ff.Length;k++){
                   if(ky[0]==ff[k])
                   {
                       ch=true;
                       k=100; 
                   }
               }
           }
           if (int.Parse(ky[1]) <= PlayerPrefs.GetInt(GameLoad._BEST) && !ch)
           {
               nf++;
           }
       }
       for(int j=0;j<GameLoad._quetLock.Length;j++)
       {
           string[] ky=GameLoad._quetLock[j].Split(char.Parse(","));
           bool ch=false;
           if(fl){
               for(int k=0;k<ff.Length;k++){
                   if(ky[0]==ff[k])
                   {
                       ch=true;
                       k=100; 
                   }
               }
           }
           if (int.Parse(ky[1]) <= GameLoad._vlTThap[0] && !ch)
           {
               nf++;
           }
       }

       for(int j=0;j<GameLoad._quetBos.Length;j++)
       {
           string[] ky=GameLoad._quetBos[j].Split(char.Parse(","));
           bool ch=false;
           if(fl){
               for(int k=0;k<ff.Length;k++){
                   if(ky[0]==ff[k])
                   {
                       ch=true;
                       k=100; 
                   }
               }
           }
           if (int.Parse(ky[1]) <= GameLoad._vlTThap[1] && !ch)
           {
               nf++;
           }
       }

        for(int j=0;j<GameLoad._quetPig.Length;j++)
       {
           string[] ky=GameLoad._quetPig[j].Split(char.Parse(","));
           bool ch=false;
           if(fl){
               for(int k=0;k<ff.Length;k++){
                   if(ky[0]==ff[k])
                   {
                       ch=true;
                       k=100; 
                   }
               }
           }
           if (int.Parse(ky[1]) <= GameLoad._vlTThap[2] && !ch)
           {
               nf++;
           }
       }

        // StopPlayback returns the badge animator to normal running when quests are waiting;
        // StartPlayback puts it in playback mode, so its state machine stops advancing on its own.
        if (nf > 0)
        {
            UI.transform.GetChild(1).transform.GetChild(5).transform.GetChild(0).gameObject.SetActive(true);
            numQuestTx.text = "" + nf;
            UI.transform.GetChild(1).transform.GetChild(5).GetComponent<Animator>().StopPlayback();
        }
        else
        {
            UI.transform.GetChild(1).transform.GetChild(5).GetComponent<Animator>().StartPlayback();
            UI.transform.GetChild(1).transform.GetChild(5).transform.GetChild(0).gameObject.SetActive(false);
        }
          
    }
    /// <summary>
    /// Writes the four holders as "exist,block,dir,color,oClock,typ" and the 100 squares as
    /// "occupied,COL,idxLok,_typp" in the same column-by-column order creArSqr reads, each list
    /// joined with "_".
    /// </summary>
    public void saveGame()
    {
        for (int j = 0; j < 4; j++)
        {
            string blData = "0,0,0,0,0,0";
            if (arBlocHold[j].GetComponent<BlockHoldCtr>().Exist > 0)
            {
                blData = "1," + arBlocHold[j].GetComponent<BlockHoldCtr>()._blockCur + "," + arBlocHold[j].GetComponent<BlockHoldCtr>()._dirCur + "," + arBlocHold[j].GetComponent<BlockHoldCtr>()._ncl + "," + arBlocHold[j].GetComponent<BlockHoldCtr>()._oClock+","+arBlocHold[j].GetComponent<BlockHoldCtr>()._typ;
            }
            GameLoad._BLOCKARR[j] = blData;
        }
        PlayerPrefs.SetString(GameLoad._BLOCK, FScript.arrJoin(GameLoad._BLOCKARR, "_"));

        byte no = 0;
        for (int j = 0; j < edgeB; j++)
        {
            for (int k = 0; k < edgeB; k++)
            {
                string blData = "0,0,0,0";
                if (arSqr[j, k].GetComponent<SqrCtr>().CO)
                {
                    blData = "1," + arSqr[j, k].GetComponent<SqrCtr>().COL +"," + arSqr[j, k].GetComponent<SqrCtr>().idxLok + "," + arSqr[j, k].GetComponent<SqrCtr>()._typp;
                }

                GameLoad._SQRARR[no] = blData;
                no++;
            }
        }

        PlayerPrefs.SetString(GameLoad._SQR2, FScript.arrJoin(GameLoad._SQRARR, "_"));

        // Score still being counted up in more is included, so a save during the animation stores
        // the final value.
        int mo = Score + more;
        if (mo > PlayerPrefs.GetInt(GameLoad._BEST))
        {
            PlayerPrefs.SetInt(GameLoad._BEST, mo);
            NetworkCtr.AddScoreToLeaderboard("YOUR_LEADERBOARD_ID", mo);
        }
        PlayerPrefs.SetInt(GameLoad._SCORE, mo);

        // Each milestone event is logged once, using _POINT as the last band logged. It fires only
        // if the best score lies inside that band's 1000-point window when a save happens.
        if (PlayerPrefs.GetInt(GameLoad._BEST) >= 1000 && PlayerPrefs.GetInt(GameLoad._BEST) < 2000)
        {
            if (PlayerPrefs.GetInt(GameLoad._POINT) != 1)
            {
                FirebaseAnalytics.LogEvent(("scoreUp_1000"), "percent", 1);
                PlayerPrefs.SetInt(GameLoad._POINT, 1);
            }
        }
        else if (PlayerPrefs.GetInt(GameLoad._BEST) >= 2000 && PlayerPrefs.GetInt(GameLoad._BEST) < 3000)
        {
            if (PlayerPrefs.GetInt(GameLoad._POINT) != 2)
            {
                FirebaseAnalytics.LogEvent(("scoreUp_2000"), "percent", 1);
                PlayerPrefs.SetInt(GameLoad._POINT, 2);
            }
        }
        else if (PlayerPrefs.GetInt(GameLoad._BEST) >= 5000 && PlayerPrefs.GetInt(GameLoad._BEST) < 6000)
        {
            if (PlayerPrefs.GetInt(GameLoad._POINT) != 3)
            {
                FirebaseAnalytics.LogEvent(("scoreUp_5000"), "percent", 1);
                PlayerPrefs.SetInt(GameLoad._POINT, 3);
            }
        }
        else if (PlayerPrefs.GetInt(GameLoad._BEST) >= 10000 && PlayerPrefs.GetInt(GameLoad._BEST) < 11000)
        {
            if (PlayerPrefs.GetInt(GameLoad._POINT) != 4)
            {
                FirebaseAnalytics.LogEvent(("scoreUp_10000"), "percent", 1);
                PlayerPrefs.SetInt(GameLoad._POINT, 4);
            }
        }
        else if (PlayerPrefs.GetInt(GameLoad._BEST) >= 100000 && PlayerPrefs.GetInt(GameLoad._BEST) < 101000)
        {
            if (PlayerPrefs.GetInt(GameLoad._POINT) != 5)
            {
                FirebaseAnalytics.LogEvent(("scoreUp_100000"), "percent", 1);
                PlayerPrefs.SetInt(GameLoad._POINT, 5);
            }
        }
        else if (PlayerPrefs.GetInt(GameLoad._BEST) >= 500000 && PlayerPrefs.GetInt(GameLoad._BEST) < 501000)
        {
            if (PlayerPrefs.GetInt(GameLoad._POINT) != 6)
            {
                FirebaseAnalytics.LogEvent(("scoreUp_500000"), "percent", 1);
                PlayerPrefs.SetInt(GameLoad._POINT, 6);
            }
        }
    }
    /// <summary>
    /// Stores a fresh game: score 0, three random blocks from shapes 0..11 with rotations 0..3 and
    /// consecutive colours starting at 0..4, an empty hold slot, and 100 empty squares.
    /// </summary>
    public void saveArGM()
    {
        PlayerPrefs.SetInt(GameLoad._SCORE, 0);
        int bd = BDB;
        BDB = 10;
        int col = Random.Range(0, 5);
        for (int j = 0; j < 3; j++)
        {
            GameLoad._BLOCKARR[j] = "1," + Random.Range(0, 12) + "," + Random.Range(0, 4) + "," + (col + j) + ",0,0";
        }

        GameLoad._BLOCKARR[3] = "0,0,0,0,0,0";
        PlayerPrefs.SetString(GameLoad._BLOCK, FScript.arrJoin(GameLoad._BLOCKARR, "_"));

        for (int j = 0; j < 100; j++)
        {
            GameLoad._SQRARR[j] = "0,0,0,0";
        }

        PlayerPrefs.SetString(GameLoad._SQR2, FScript.arrJoin(GameLoad._SQRARR, "_"));
        BDB = bd;
    }

    void setButton()
    {
        // The top-bar buttons all need no drag and act false. Each sets act, closes an open item
        // box and opens its panel or confirm dialog.
        UI.transform.GetChild(1).transform.GetChild(1).GetComponent<Button>().onClick.AddListener(() => {
            if (!stMove && !act)
            {
                act = true;
                if (onBoxItem)
                    offBoxIt();
                PopupCtr.instance.SetPanel("Setting", true);
            }
        });
        UI.transform.GetChild(1).transform.GetChild(2).GetComponent<Button>().onClick.AddListener(() => {
            if (!stMove && !act)
            {
                act = true;
                if (onBoxItem)
                    offBoxIt();
                PopupCtr.instance.callConfirm("watchVideo");
            }
        });

        UI.transform.GetChild(1).transform.GetChild(4).GetComponent<Button>().onClick.AddListener(() =>
        {
            if (!stMove && !act)
            {
                act = true;
                if (onBoxItem)
                    offBoxIt();
                PopupCtr.instance.confirm_conten = titleUpdate;
                PopupCtr.instance.callConfirm("update");
            }
        });

        UI.transform.GetChild(1).transform.GetChild(5).GetComponent<Button>().onClick.AddListener(() => {
            if (!stMove && !act)
            {
                act = true;
                if (onBoxItem)
                    offBoxIt();
                PopupCtr.instance.SetPanel("Quest",true);
            }
        });
        // Item buttons 0, 1, 2 and 4 map to codes 1 rotate, 2 bomb, 3 delete and 4 unlock, and
        // work only while the box is open. useIt blocks a second tap until the tween or panel flow
        // clears it.
        boxItem.transform.GetChild(0).GetComponent<Button>().onClick.AddListener(() =>
        {
            if (!stMove && !useIt && onBoxItem)
            {
                useIt = true;
                onOffBoxItem(1);
            }
        });
        boxItem.transform.GetChild(1).GetComponent<Button>().onClick.AddListener(() =>
        {
            if (!stMove && !useIt && onBoxItem)
            {
                useIt = true;
                onOffBoxItem(2);
            }
        });
        boxItem.transform.GetChild(2).GetComponent<Button>().onClick.AddListener(() =>
        {
            if (!stMove && !useIt && onBoxItem)
            {
                useIt = true;
                onOffBoxItem(3);
            }
        });
        // The toggle button (code 0) opens or closes the box and pauses dragging; it is blocked
        // while a gift is pending.
        boxItem.transform.GetChild(3).GetComponent<Button>().onClick.AddListener(() =>
        {
            if (!stMove && !useIt && !getGift)
            {
                useIt = true;
                onPlay = false;
                onOffBoxItem(0);
            }
        });
        boxItem.transform.GetChild(4).GetComponent<Button>().onClick.AddListener(() =>
        {
            if (!stMove && !useIt && onBoxItem)
            {
                useIt = true;
                onOffBoxItem(4);
            }
        });

        
    }
    /// <summary>
    /// Clears holders 0 to 2, subtracting any pig or boss they carried, spends one delete item and
    /// deals three new blocks 0.06 s later.
    /// </summary>
    void destroyBt()
    {
        for (int j = 0; j < 3; j++)
        {

            if (arBlocHold[j].GetComponent<BlockHoldCtr>().Exist > 0)
            {
                if (arBlocHold[j].GetComponent<BlockHoldCtr>()._typ == 2)
                    pig--;
                if (arBlocHold[j].GetComponent<BlockHoldCtr>()._typ > 2)
                    boss--;
                arBlocHold[j].GetComponent<BlockHoldCtr>().Exist = 0;
                arBlocHold[j].GetComponent<BlockHoldCtr>().setReturnBlock(0);
            }
        }
        PlayerPrefs.SetInt(GameLoad._DEL, PlayerPrefs.GetInt(GameLoad._DEL) - 1);
        setTx(1);
        Invoke("createBlock2", 0.06f);
        FScript._play(AudioCtr.instance.rotate);
    }
    void createBlock2()
    {
        for (int j = 0; j < 3; j++)
        {
            callEff3(arBlocHold[j]);
            arBlocHold[j].GetComponent<BlockHoldCtr>().Exist = 1;
            // Replacement blocks use only patterns 0..2, random rotations and the shared colour
            // cycle, with 0 as the fourth argument.
            arBlocHold[j].GetComponent<BlockHoldCtr>().createBlockH(Random.Range(0, 3), Random.Range(0, 4), demColor, 0);
            demColor++;
            if (demColor > 8)
            {
                demColor = 0;
            }
        }
        Invoke("callCh", 0.1f);
    }
    void bomBt()
    { 
        cEffBom();
        PlayerPrefs.SetInt(GameLoad._BOMB, PlayerPrefs.GetInt(GameLoad._BOMB) - 1);
        setTx(2);
    }
    /// <summary>
    /// Clears every listed square that is occupied and coloured, including locked ones, whose lock
    /// is reset first. The sound is delayed 0.05 s and the fit check follows after 0.1 s.
    /// </summary>
    public void cEffBom()
    {
        effBom.SetActive(true);
        effBom.GetComponent<effBombCtr>()._runAnim();
        Invoke("calSoundBom",0.05f);
        string[] arPos= nmeBomTo.Split(char.Parse("-"));
        byte px = 0, py = 0;
        for (int j = 0; j < arPos.Length; j++)
        {
            string[] arPPos = arPos[j].Split(char.Parse(","));
            px = byte.Parse(arPPos[0]);
            py = byte.Parse(arPPos[1]);

            if (arSqr[px, py].GetComponent<SqrCtr>().CO && arSqr[px, py].GetComponent<SqrCtr>().COL > 0)
            {
                arSqr[px, py].GetComponent<SqrCtr>().idxLok = 0;
                arSqr[px, py].GetComponent<SqrCtr>().setConfigSqr(0);
            }
        }
        Invoke("callCh", 0.1f);
    }
    void calSoundBom()
    {
        FScript._play(AudioCtr.instance.bomb);
    }
    /// <summary>
    /// Tweens the square at (j, k) to the slot of (k, 9 - j) in 0.15 s. For example, top-left (0,0)
    /// moves to bottom-left (0,9) and top-right (9,0) moves to top-left, a quarter turn
    /// counter-clockwise. dm reaches 100 before any tween completes, so finshRota runs once, after
    /// the last one.
    /// </summary>
    void rotateBt()
    {
        int dm=0;
        FScript._play(AudioCtr.instance.rotate);
        for (int j = 0; j < edgeB; j++)
        {
            for (int k = 0; k < edgeB; k++)
            {
                dm++;
                arSqr[j, k].transform.DOMove( arPosSqr[k, 9 - j],0.15f).OnComplete(()=>{
                    dm--;
                    if(dm<=0)
                    {
                        finshRota();
                    }
                });
            }
        }
        PlayerPrefs.SetInt(GameLoad._ROTATE, PlayerPrefs.GetInt(GameLoad._ROTATE) - 1);
        setTx(3);

    }
    /// <summary>
    /// arSqr still holds the pre-rotation indices, so it is rebuilt by asking the SQR layer which
    /// square now sits at each stored slot and giving that square its new coordinates.
    /// </summary>
    void finshRota()
    {
        for (int j = 0; j < edgeB; j++)
        {
            for (int k = 0; k < edgeB; k++)
            {
                GameObject ob = FScript._checkLayer(arPosSqr[j,k],"SQR");
                if(ob!=null){
                    arSqr[j, k] = ob ;
                    arSqr[j, k].GetComponent<SqrCtr>().setXY(j, k);
                }
            }
        }
        Invoke("callCh", 0.1f);
    }

    /// <summary>
    /// Empties every occupied obstacle square (_typp 1), spends one unlock item and re-runs the fit
    /// check.
    /// </summary>
    void destroyObtacle()
    {
        for (int j = 0; j < edgeB; j++)
        {
            for (int k = 0; k < edgeB; k++)
            {
                if (arSqr[j, k].GetComponent<SqrCtr>().CO && arSqr[j, k].GetComponent<SqrCtr>()._typp==1)
                {
                    arSqr[j, k].GetComponent<SqrCtr>().idxLok = 0;
                    arSqr[j, k].GetComponent<SqrCtr>().setConfigSqr(0);
                }
            }
        }
        PlayerPrefs.SetInt(GameLoad._UNLOCK, PlayerPrefs.GetInt(GameLoad._UNLOCK) - 1);
        FScript._play(AudioCtr.instance.rotate);
        setTx(0);
        Invoke("callCh", 0.1f);
    }
    /// <summary>
    /// If the box is closed, any code opens it. If it is open, code 0 closes it and resumes play,
    /// while codes 1..4 close it and run the item only when its stored count is above 0; otherwise
    /// the Shop opens.
    /// </summary>
    private void onOffBoxItem(int sws)
    {
        if (!onBoxItem)
        {
            onBoxItem = true;
            chUnlockBt();
            boxItem.transform.DOMove(tagetPosIt.position, 0.12f).SetEase(Ease.Linear).OnComplete(() =>
            {
                // The toggle icon flips 180° while the box is open, and useIt is released only
                // after the slide finishes.
                boxItem.transform.GetChild(3).transform.rotation = Quaternion.Euler(new Vector3(0, 0, 180));
                UI2.transform.GetChild(0).transform.GetChild(0).GetComponent<Animator>().StartPlayback();
                useIt = false;
            });
        }
        else
        {
            bool ch = false;
            if (sws > 0)
            {
                switch (sws)
                {
                    case 1:
                        if (PlayerPrefs.GetInt(GameLoad._ROTATE) > 0)
                            ch = true;
                        break;
                    case 2:
                        if (PlayerPrefs.GetInt(GameLoad._BOMB) > 0)
                            ch = true;
                        break;
                    case 3:
                        if (PlayerPrefs.GetInt(GameLoad._DEL) > 0)
                            ch = true;
                        break;
                    case 4:
                        if (PlayerPrefs.GetInt(GameLoad._UNLOCK) > 0)
                            ch = true;
                        break;

                }
            }
            if (sws == 0 || ch){
                onBoxItem = false;
                boxItem.transform.DOMove(posBoxIt, 0.12f).SetEase(Ease.Linear).OnComplete(() =>
                {
                    switch (sws)
                    {
                        case 0:
                            onPlay = true;
                            act = false;
                            useIt = false;
                            break;
                        case 1:
                            FirebaseAnalytics.LogEvent("using_Rotate", "percent", 1);
                            rotateBt();
                            break;
                        case 2:
                            FirebaseAnalytics.LogEvent("using_Bomb", "percent", 1);
                            bomBt();
                            break;
                        case 3:
                            FirebaseAnalytics.LogEvent("using_Refesh", "percent", 1);
                            destroyBt();
                            break;
                        case 4:
                            FirebaseAnalytics.LogEvent("using_DestroyObs", "percent", 1);
                            destroyObtacle();
                            break;
                    }
                    boxItem.transform.GetChild(3).transform.rotation = Quaternion.identity;
                    UI2.transform.GetChild(0).transform.GetChild(0).GetComponent<Animator>().StopPlayback();
                });
            }
            else
            {
                PopupCtr.instance.SetPanel("Shop",true);
                offBoxIt();
            }
        }
    }
    void offBoxIt()
    {
        useIt = true;
        boxItem.transform.DOMove(posBoxIt, 0.12f).OnComplete(() =>
        {
            onBoxItem = false;
            boxItem.transform.GetChild(3).transform.rotation = Quaternion.identity;
            UI2.transform.GetChild(0).transform.GetChild(0).GetComponent<Animator>().StopPlayback();
        });
    }

    /// <summary>
    /// The unlock item is dimmed to 20% opacity and its button disabled while no obstacle has been
    /// counted.
    /// </summary>
    public void chUnlockBt()
    {
        Color colors=Color.white;
        if (Obstacle <= 0)
        {
            colors.a = 0.2f;
            boxItem.transform.GetChild(4).transform.GetComponent<Image>().color=colors;
            boxItem.transform.GetChild(4).transform.GetComponent<Button>().enabled = false;
        }
        else
        {
            colors.a = 1f;
            boxItem.transform.GetChild(4).transform.GetComponent<Image>().color=colors;
            boxItem.transform.GetChild(4).transform.GetComponent<Button>().enabled = true;
        }
    }

    /// <summary>
    /// After 120 s the video reward button is enabled, but only if a rewarded video is loaded and
    /// there is a connection.
    /// </summary>
    IEnumerator giftTime()
    {
        yield return new WaitForSeconds(120);
        if ( FScript.load && FScript.checkConect() && FScript.instance.rewardBasedVideo.IsLoaded() )
        {
            actBtVD = true;
            btVD.GetComponent<Image>().color = Color.white;
            btVD.transform.GetChild(0).gameObject.SetActive(true);
            btVD.GetComponent<Animator>().StopPlayback();
            btVD.GetComponent<Button>().enabled = true;
        }
    }
    /// <summary>
    /// false just disables the button. true disables it and restarts the 120 s timer, but only if
    /// it had been enabled and GameLoad.countDownAds is below 6.
    /// </summary>
    public void setAtBtVD(bool sw)
    {
        if (!sw)
        {
            btVD.GetComponent<Image>().color = new Color32(255, 255, 255, 51);
            btVD.transform.GetChild(0).gameObject.SetActive(false);
            btVD.GetComponent<Animator>().StartPlayback();
            btVD.GetComponent<Button>().enabled = false;
        }
        else if(actBtVD && GameLoad.countDownAds < 6){
            actBtVD = false;
            btVD.GetComponent<Image>().color = new Color32(255, 255, 255, 51);
            btVD.transform.GetChild(0).gameObject.SetActive(false);
            btVD.GetComponent<Animator>().StartPlayback();
            btVD.GetComponent<Button>().enabled = false;
            StartCoroutine(giftTime());
        }
    }
    // Update
    IEnumerator callUpdateAndNew()
    {
        yield return new WaitForSeconds(1f);
        StartCoroutine(check_update());

    }
    /// <summary>
    /// Fetches a CSV with one row per line, keeps the rows that contain this app's identifier, and
    /// compares the second field of the first of them with the app version.
    /// </summary>
    IEnumerator check_update()
    {
        WWW www1 = new WWW(linkSetting[0]);
        yield return www1;
        if (string.IsNullOrEmpty(www1.error))
        {
            string[] arStr = www1.text.Split('\n');
            // Only the first matching row is used, and its second comma field is the version
            // compared.
            arStr = arStr.Where(val => val.Contains(Application.identifier)).ToArray();

            string[] str = arStr[0].Split(char.Parse(","));
            if (float.Parse(str[1]) != float.Parse(Application.version))
            {
                StartCoroutine(callUpdateShow(str[1]));
            }
        }
    }
    IEnumerator callUpdateShow(string str)
    {
        yield return new WaitForSeconds(0.1f);
        updateShow(str);
    }
    void updateShow(string str)
    {
        // The message is stored for the update button, whose click handler passes it to the
        // confirm popup.
        titleUpdate = "New version (" + str + ") available. \n you want to update now?";
        obBtUpdate.SetActive(true);
    }
}
