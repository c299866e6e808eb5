/*
 * Drives one draggable block piece in the tray or in the hold slot. Start records the home
 * position and, after 0.1 s, restores a saved piece chosen by the object name; _creatBlock then
 * shows the flagged cells of a nine-cell grid under child 0, turned and scaled. A press and
 * release in Update call pickUp and pickDown, and while a piece is picked _Move keeps it at the
 * pointer. A drop tries the hold box first, then free board squares. A successful placement hides
 * the piece and counts it in Play.instance, which refills the non-hold pieces once all three are
 * used.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class BlockCtr : MonoBehaviour
{
    public GameObject _prefSqr_block;

    [SerializeField] bool _pick = false;

    /// <summary>
    /// Same format as the preview table: groups are split on "_", each has nine comma-separated
    /// entries, and "1" marks a visible cell at column n / 3, row n % 3 from the bottom.
    /// </summary>
    string sqxAct = "0,0,0,0,1,0,0,0,0_0,0,0,1,1,0,0,0,0_0,0,0,1,1,1,0,0,0_0,0,0,1,1,0,1,1,0_0,0,0,1,0,0,1,1,0_0,0,1,1,1,1,0,0,0_0,0,0,1,1,1,0,0,1_0,0,0,1,1,1,0,1,0_0,1,0,1,1,0,1,0,0_1,0,0,1,1,0,0,1,0_1,1,1,1,1,1,1,1,1_1,1,1,1,0,1,1,1,1_0,1,0,1,1,1,0,1,0_1,0,1,0,1,0,1,0,1_1,1,1,0,1,0,1,1,1_1,0,0,1,0,0,1,1,1_1,0,0,1,1,0,1,1,1_1,0,0,1,1,0,0,1,1_0,1,1,1,1,1,1,1,0_0,0,1,0,1,0,1,0,0_0,0,0,1,0,1,1,1,1_1,0,1,1,0,1,1,1,1_1,1,1,0,1,0,0,1,0_0,0,1,1,1,1,1,0,0_1,0,0,1,1,1,0,0,1";
    public GameObject[] _arrBlock = new GameObject[9];
    public int _blockCur, _dirCur, _ncl;
    Color _cl;
    /// <summary>
    /// _xyStart is the tray position the piece returns to after every drop or pause.
    /// </summary>
    Vector3 _xyStart;
    public bool _few;
    public GameObject obFuck, _holdBox;
    bool oneLoad;
    /// <summary>
    /// _num is the visible cell count of the current shape; stackingBlocks needs exactly this many
    /// free squares.
    /// </summary>
    int _num;
    Vector2 xyhere;
    int tn;

    void Start()
    {
        _xyStart = transform.position;
        StartCoroutine(load());
    }

    /// <summary>
    /// Every BlockCtr instance runs this on each press, and each calls pickUp on whatever object is
    /// found under the pointer with the "BLOCK" label; Play.instance.blPick lets only the first
    /// call take effect. On release, only instances that recorded an object at the press call
    /// pickDown.
    /// </summary>
    private void Update()
    {
        _Move();
        if (Input.GetMouseButtonDown(0))
        {
            obFuck = FScript._checkposition2(Camera.main.ScreenToWorldPoint(Input.mousePosition), "BLOCK");
            if (obFuck != null)
            {
                obFuck.GetComponent<BlockCtr>().pickUp();
            }
        }
        if (Input.GetMouseButtonUp(0) && obFuck != null)
        {
            obFuck.GetComponent<BlockCtr>().pickDown();
            obFuck = null;
        }
    }

    /// <summary>
    /// Pausing while dragging cancels the drag without placing: sorting and colours reset, the
    /// piece returns to _xyStart, and the global pick flag clears so pickUp can accept another
    /// piece.
    /// </summary>
    private void OnApplicationPause(bool pauseStatus)
    {
        if (_pick)
        {
            _pick = false;
            setColor(0, 0);
            transform.position = new Vector2(_xyStart.x, _xyStart.y);
            Play.instance.blPick = false;
            transform.GetChild(0).transform.localScale = new Vector3(.4f, .4f, 0);
        }
    }

    public void _creatBlock(int nCr)
    {
        // Scale and turn are reset before building because cell positions are world-space. At the
        // end the parent is shrunk to .03 to match the cells' local scale of 112.
        transform.GetChild(0).transform.localScale = new Vector2(1, 1);
        transform.GetChild(0).transform.localRotation = Quaternion.identity;
        _num = 0;
        string[] str1 = sqxAct.Split(char.Parse("_"));

        string[] str2 = str1[nCr].Split(char.Parse(","));
        int n = 0, num = 0;
        int bwd = 2, bhg = 2;
        float space = GameLoad.space;

        for (int i = 0; i < 3; i++)
        {
            for (int j = 0; j < 3; j++)
            {
                if (str2[n] == "1")
                {
                    num++;
                    _num++;
                }
                n++;
            }
        }

        // The centring offsets differ for the listed shape indices, and any other index keeps 2 by
        // 2. Example: nCr = 3 gives bwd = 3 and bhg = 1, so the grid starts 1.5 spacings left of
        // and 0.5 spacings below the centre.
        if (nCr == 0 || nCr == 2) { bwd = 2; bhg = 2; }
        if (nCr == 1) { bwd = 2; bhg = 1; }
        if (nCr == 3 || nCr == 4) { bwd = 3; bhg = 1; }
        if (nCr == 5) { bwd = 1; bhg = 2; }
        if (nCr == 6 || nCr == 7 || nCr == 20) { bwd = 3; bhg = 2; }
        if (nCr == 8 || nCr == 9) { bwd = 2; bhg = 1; }

        n = 0;
        num = 0;

        // Cells are created once under child 0 and reused by every later rebuild.
        if (!oneLoad)
        {
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    _arrBlock[n] = Instantiate(_prefSqr_block, new Vector2(transform.position.x - ((bwd * space) / 2) + i * space, transform.position.y - ((bhg * space) / 2) + j * space), transform.rotation);
                    _arrBlock[n].transform.SetParent(transform.GetChild(0).transform);
                    _arrBlock[n].transform.localScale = new Vector2(112, 112);

                    n++;
                }
            }
            n = 0;
            oneLoad = true;
        }

        // kiem tra hiec tai
        for (int i = 0; i < 3; i++)
        {
            for (int j = 0; j < 3; j++)
            {
                if (str2[n] == "1")
                {
                    // Only visible cells are repositioned; each gets colour _ncl for its body and
                    // colour 7 for its child overlay.
                    _arrBlock[n].transform.position = new Vector2(transform.position.x - ((bwd * space) / 2) + i * space, transform.position.y - ((bhg * space) / 2) + j * space);

                    _arrBlock[n].GetComponent<SpriteRenderer>().color = Play.instance._cl[_ncl];
                    _arrBlock[n].transform.GetChild(0).GetComponent<SpriteRenderer>().color = Play.instance._cl[7];
                    _arrBlock[n].SetActive(true);
                }
                else
                {
                    _arrBlock[n].SetActive(false);
                }
                n++;
            }
        }

        // The direction angle is applied after the cells are placed, so it turns the whole shape
        // around child 0's pivot.
        transform.GetChild(0).transform.Rotate(new Vector3(0, 0, Play.instance._dir[_dirCur]));
        transform.GetChild(0).transform.localScale = new Vector3(.03f, .03f, .03f);
    }

    /// <summary>
    /// Picking needs Play.act false, no other piece held and an active object. It raises the
    /// sorting order, makes the cells transparent and enlarges child 0 to .88, and _a() restores
    /// the colours 0.05 s later.
    /// </summary>
    public void pickUp()
    {
        if (!Play.act && !Play.instance.blPick && gameObject.active)
        {
            _pick = true;
            setColor(1, 0);
            transform.GetChild(0).transform.localScale = new Vector3(.88f, .88f, .88f);
            StartCoroutine(_a());
            Play.instance.blPick = true;
        }
    }

    /// <summary>
    /// The hold box is tried first, then the board. b is true only when the board path ran, so
    /// checkEat runs after a board placement and never after a hold. On failure the piece shrinks
    /// to .3 with a shake and the first drop sound; either way it ends at _xyStart with the global
    /// pick flag cleared.
    /// </summary>
    public void pickDown()
    {
        if (_pick)
        {
            bool b = false;
            bool a = holdBlock();
            if(!a)
            {
                a = stackingBlocks();
                b = true;
            }
            if (!a)
            {
                transform.GetChild(0).transform.localScale = new Vector3(.3f, .3f, .3f);
                transform.GetChild(0).transform.DOShakePosition(.5f, 10, 10, 90, false);
                FScript._play(AudioCtr.instance.pDown);
            }
            else
            {
                // When the hold piece itself is placed on the board, child 0 of its box is shown
                // again.
                if (gameObject.name == "BLOCK HOLD" && _holdBox != null)
                {
                    _holdBox.transform.GetChild(0).gameObject.active = true;
                }
                if (b) { Play.instance.checkEat(); }
                FScript._play(AudioCtr.instance.pDown2);
            }

            _pick = false;
            setColor(0, 0);

            transform.position = new Vector2(_xyStart.x, _xyStart.y);
            Play.instance.blPick = false;

        }
    }

    /// <summary>
    /// ham xep cac hoc thanh object(SQR)
    /// </summary>
    /// <returns></returns>
    bool stackingBlocks()
    {
        // For each visible cell in order, collects the "SQR" object under it whose SqrCTR._type is
        // 0; the first cell with no square, or with a square of another type, stops the scan.
        bool b = false;
        int num = 0;

        GameObject[] sqr1 = new GameObject[_arrBlock.Length];

        for (int i = 0; i < _arrBlock.Length; i++)
        {
            if (_arrBlock[i].active)
            {
                //kiem tra ny da co ai o day chua
                GameObject _obsq = FScript._checkposition2(_arrBlock[i].transform.position, "SQR");
                if ( _obsq!= null)
                {
                    if (_obsq.GetComponent<SqrCTR>()._type == 0)
                    {
                        sqr1[num] = _obsq;
                        num++;
                    }
                    else
                    {
                        break;
                    }
                }
                else
                {
                    break;
                }
            }
        }
        //hien cac bl trong vao vi tri

        if (num == _num)
        {
            for (int i = 0; i < num; i++)
            {
                sqr1[i].GetComponent<SqrCTR>().setType(1, _ncl);
            }
            gameObject.active = false;
            createNew3Block(false);
            b = true;
            xyhere = transform.position;
            Play.instance._effTx(num);
        }
        return b;
    }

    /// <summary>
    /// ham hold block
    /// </summary>
    /// <returns></returns>
    bool holdBlock()
    {
        // Only the first cell that overlaps a "BOXHOLD" object is handled, because of the break
        // below; the lookup runs for every cell, but hidden cells are ignored.
        bool b = false;
        for (int i = 0; i < _arrBlock.Length; i++)
        {
            GameObject ob = FScript._checkposition2(_arrBlock[i].transform.position, "BOXHOLD");
            if (ob != null && _arrBlock[i].active)
            {
                //o day chua ai
                if (!ob.transform.GetChild(1).gameObject.active)
                {
                    //ZOOM VỊ TRÍ NEW BLOKC ĐANG Ở MỚI VÀO "BLOCK HOLD"
                    ob.transform.GetChild(0).gameObject.active = false;
                    ob.transform.GetChild(1).gameObject.active = true;
                    ob.transform.GetChild(1).GetComponent<BlockCtr>()._holdBox = ob;
                    ob.transform.GetChild(1).GetComponent<BlockCtr>()._ncl = _ncl;
                    ob.transform.GetChild(1).GetComponent<BlockCtr>()._blockCur = _blockCur;
                    ob.transform.GetChild(1).GetComponent<BlockCtr>()._dirCur = _dirCur;
                    ob.transform.GetChild(1).GetComponent<BlockCtr>()._few = _few;
                    ob.transform.GetChild(1).GetComponent<BlockCtr>()._creatBlock(_blockCur);
                    ob.transform.GetChild(1).GetComponent<BlockCtr>().setColor(2, 0);

                    ob.transform.GetChild(1).transform.GetChild(0).transform.DOScale(.3f, .2f);
                    gameObject.active = false;
                    createNew3Block(true);
                    b = true;
                }
                else
                {
                   
                    //o day co hoyx neu khu vi tri o day
                    if (this.gameObject != ob.transform.GetChild(1).gameObject)
                    {
                        //zoom cai vi tri hold
                        //BACK UP
                        int ncl2 = ob.transform.GetChild(1).GetComponent<BlockCtr>()._ncl;
                        int blc2 = ob.transform.GetChild(1).GetComponent<BlockCtr>()._blockCur;
                        int drc2 = ob.transform.GetChild(1).GetComponent<BlockCtr>()._dirCur;
                        bool fw2 = ob.transform.GetChild(1).GetComponent<BlockCtr>()._few;
                        ob.transform.GetChild(0).gameObject.active = false;

                        //CHUYEN NO SANG here
                        ob.transform.GetChild(1).GetComponent<BlockCtr>()._ncl = _ncl;
                        ob.transform.GetChild(1).GetComponent<BlockCtr>()._blockCur = _blockCur;
                        ob.transform.GetChild(1).GetComponent<BlockCtr>()._dirCur = _dirCur;
                        ob.transform.GetChild(1).GetComponent<BlockCtr>()._few = _few;
                        ob.transform.GetChild(1).GetComponent<BlockCtr>()._creatBlock(_blockCur);
                        ob.transform.GetChild(1).GetComponent<BlockCtr>().setColor(2, 0);

                        ob.transform.GetChild(1).transform.GetChild(0).transform.localScale = new Vector3(.3f, .3f, .3f);
                        ob.transform.GetChild(1).transform.GetChild(0).transform.DOShakePosition(.5f, 10, 10, 90, false);

                        //CHUYEN BACKUP NO SANG HERE
                        _ncl = ncl2;
                        _blockCur = blc2;
                        _dirCur = drc2;
                        _few = fw2;
                        _creatBlock(_blockCur);

                        transform.GetChild(0).transform.localScale = new Vector3(.3f, .3f, .3f);
                        transform.GetChild(0).transform.DOShakePosition(.5f, 10, 10, 90, false);
                        b = true;
                    }
                }
                setColor(2, 0);
                break;
            }
        }
        return b;
    }

    /// <summary>
    /// The hold piece never counts toward the tray. _numBlock counts the pieces left, and placing
    /// the last one refills every non-hold piece in Play.instance._block with colour 1..6, a shape
    /// from logic() and direction 0..3 (Random.Range excludes its int maximum).
    /// </summary>
    void createNew3Block(bool cgo = false)
    {
        if (this.gameObject.name != "BLOCK HOLD")
        {
            //kiem tra 1 hay 3 , ta them ham -= neu tab vao bl de near rotate
            if (Play.instance._numBlock > 1) { Play.instance._numBlock--; }
            else
            {
                // _HBLOCK is decremented before the refill, so logic() sees the new value.
                // Example: _HBLOCK at 1 becomes 0, so the "BLOCK (2)" slot draws from 10..24, and
                // afterwards _HBLOCK wraps back to 4.
                Play.instance._HBLOCK--;
                Play.instance._numBlock = 3;
                foreach (var item in Play.instance._block)
                {
                    if (item.name != "BLOCK HOLD")
                    {
                        item.active = true;
                        item.GetComponent<BlockCtr>().setNewBlock(Random.Range(1, 7), item.GetComponent<BlockCtr>().logic(), Random.Range(0, 4));
                        item.transform.GetChild(0).transform.DOScale(.3f, .2f);
                    }

                }
                if (Play.instance._HBLOCK <= 0) { Play.instance._HBLOCK = 4; }
                // cgo(.1f) is called only when the refill came from placing a piece into an empty
                // hold.
                if (cgo) { Play.instance.cgo(.1f); }
            }
        }


    }

    /// <summary>
    /// While picked, the piece follows the pointer one world unit above it.
    /// </summary>
    void _Move()
    {
    	if (_pick)
        {
            transform.position = new Vector2(Camera.main.ScreenToWorldPoint(Input.mousePosition).x, Camera.main.ScreenToWorldPoint(Input.mousePosition).y + 1);
        }
    }
    /// <summary>
    /// return loại bl random
    /// </summary>
    /// <returns></returns>
    public int logic()
    {
        // Chooses the next shape index by slot name. "BLOCK (0)" steps through 0..5 in turn and
        // wraps after 5; "BLOCK (1)" draws 5..9; "BLOCK (2)" draws 10..24 only while _HBLOCK is 0,
        // else 5..9; "BLOCK HOLD" draws 0..9; any other name gets 0.
        int ob = 0;

        switch (name)
        {
            //------easy
            case "BLOCK (0)":
                ob = Play.instance._numBlockEZ;
                if (Play.instance._numBlockEZ < 5) { Play.instance._numBlockEZ++; } else { Play.instance._numBlockEZ = 0; }
                break;
            //------normal
            case "BLOCK (1)":
                ob = Random.Range(5, 10);
                break;
            //---------hard
            case "BLOCK (2)":
                if (Play.instance._HBLOCK == 0)
                {
                    ob = Random.Range(10, 25);
                }
                else
                {
                    ob = Random.Range(5, 10);
                }
                break;
            //---------hold
            case "BLOCK HOLD":
                ob = Random.Range(0, 10);
                break;
        }

        return ob;
    }

    public void setNewBlock(int ncl, int blc, int drc)
    {
        _ncl = ncl;
        _blockCur = blc;
        _dirCur = drc;
        _creatBlock(_blockCur);
        // _few is cleared after the rebuild; _creatBlock does not read it, but setColor(2) does.
        _few = false;
    }

    /// <summary>
    /// Restores a slot from GameLoad._BLOCKARR[n], a comma-separated entry read as flag, shape,
    /// direction and colour. A flag of 0 hides the piece, yet it is still built so its cells exist.
    /// Slot 3 is the hold, and its box's child 0 is hidden when the flag is non-zero.
    /// </summary>
    void setBlock(int n)
    {
        string[] strs = GameLoad._BLOCKARR[n].Split(char.Parse(","));
        _blockCur = int.Parse(strs[1]);
        _dirCur = int.Parse(strs[2]);
        _ncl = int.Parse(strs[3]);
        if (int.Parse(strs[0]) == 0)
        {
            gameObject.active = false;
        }
        else
        {
            transform.GetChild(0).transform.DOScale(.3f, .2f);
            if (n == 3) { _holdBox.transform.GetChild(0).gameObject.active = false; }
        }
        _creatBlock(_blockCur);
    }

    /// <summary>
    /// sw selects the mode. 0 resets sorting to 5 and 6 and the overlay to colour 7. 1 lifts
    /// sorting to 20 and 21 and makes body and overlay fully transparent. 2 restores body colour
    /// _ncl (or colour 7 when _few is set) with overlay 7. 3 tints the body with the given ncl.
    /// Other values change nothing.
    /// </summary>
    public void setColor(int sw, int ncl)
    {
        foreach (var item in _arrBlock)
        {
            // Each cell's overlay is its first child, so every cell prefab must have one.
            SpriteRenderer sqr = item.GetComponent<SpriteRenderer>(), srt = item.transform.GetChild(0).GetComponent<SpriteRenderer>();

            switch (sw)
            {
                case 0://SET ORDERING
                    sqr.sortingOrder = 5;
                    srt.sortingOrder = 6;
                    srt.color = Play.instance._cl[7];
                    break;
                case 1://UP ODRERING
                    sqr.sortingOrder = 20;
                    srt.sortingOrder = 21;
                    sqr.color = new Color(sqr.color.r, sqr.color.g, sqr.color.b, 0);
                    srt.color = new Color(srt.color.r, srt.color.g, srt.color.b, 0);
                    break;

                case 2:
                    if (!_few)
                    {
                        sqr.color = Play.instance._cl[_ncl];
                        srt.color = Play.instance._cl[7];
                    }
                    else
                    {
                        // pha bl
                        sqr.color = Play.instance._cl[7];
                        srt.color = Play.instance._cl[7];
                    }
                    break;
                case 3:
                    sqr.color = Play.instance._cl[ncl];
                    break;
            }
        }
    }

    /// <summary>
    /// Brings the colours back 0.05 s after pickUp hid them, while the raised sorting order from
    /// pickUp stays.
    /// </summary>
    IEnumerator _a()
    {
        yield return new WaitForSeconds(.05f);
        setColor(2, 0);
    }

    /// <summary>
    /// Public entry that reruns the delayed slot restore.
    /// </summary>
    public void loadz()
    {
        StartCoroutine(load());
    }

    /// <summary>
    /// Maps the object name to saved slot 0..3; any other name restores nothing. The 0.1 s delay
    /// applies both to the first load from Start and to calls through loadz.
    /// </summary>
    IEnumerator load()
    {
        yield return new WaitForSeconds(.1f);

        //getBlock
        switch (this.name)
        {
            case "BLOCK (0)":
                setBlock(0);
                break;
            case "BLOCK (1)":
                setBlock(1);
                break;
            case "BLOCK (2)":
                setBlock(2);
                break;
            case "BLOCK HOLD":
                setBlock(3);
                break;
        }
    }
}
