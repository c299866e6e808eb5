using UnityEngine;

/// <summary>
/// A tray piece. Child 0 holds the nine cells (only the shape's filled ones active, listed in
/// arBl), child 1 is the hold slot's frame.
/// </summary>
public class BlockHoldCtr : MonoBehaviour
{
    public int Exist, _typ, _blockCur, _dirCur, _ncl, _oClock;
    public GameObject[] arBl = new GameObject[0];
    [SerializeField]
    GameObject _prefSqr_block;
    GameObject[] _arrBlock = new GameObject[9];
    Vector3 _xyStart;
    bool oneLoad;

    void Awake()
    {
        _xyStart = transform.position;
    }

    public void createBlockH(int blc, int dir, int ncl, int oClock)
    {
        _blockCur = blc;
        _dirCur = dir;
        _ncl = ncl;
        _oClock = oClock;
        if (!oneLoad)
        {
            for (int i = 0; i < 9; i++)
            {
                _arrBlock[i] = Instantiate(_prefSqr_block);
                _arrBlock[i].transform.SetParent(transform.GetChild(0).transform, false);
            }
            oneLoad = true;
        }

        string[] str = GameLoad._SqrBlock.Split(char.Parse("-"))[blc].Split(char.Parse(","));
        float space = GameLoad.space;
        int n = 0, num = 0;
        foreach (string s in str)
        {
            if (s == "1")
                num++;
        }
        arBl = new GameObject[num];
        num = 0;
        // Cell n is column j, row k from the top. dir turns it as Play.CreChBlock does: 1 a quarter
        // turn clockwise, 2 anticlockwise, 3 half a turn.
        for (int j = 0; j < 3; j++)
        {
            for (int k = 0; k < 3; k++)
            {
                float x = (j - 1) * space, y = (1 - k) * space;
                if (dir == 1) { x = (1 - k) * space; y = (1 - j) * space; }
                if (dir == 2) { x = (k - 1) * space; y = (j - 1) * space; }
                if (dir == 3) { x = (1 - j) * space; y = (k - 1) * space; }
                _arrBlock[n].transform.localPosition = new Vector3(x, y, 0);
                if (str[n] == "1")
                {
                    _arrBlock[n].SetActive(true);
                    _arrBlock[n].GetComponent<SpriteRenderer>().sprite = Play.instance.arImgCol[_ncl];
                    _arrBlock[n].GetComponent<SpriteRenderer>().color = Color.white;
                    arBl[num] = _arrBlock[n];
                    num++;
                    // The oClock-th filled cell carries the special's marker.
                    GameObject mark = _arrBlock[n].transform.GetChild(0).gameObject;
                    mark.SetActive(_typ > 0 && num == _oClock);
                    if (mark.activeSelf)
                        mark.GetComponent<SpriteRenderer>().sprite = Play.instance.arImObstacle[_typ - 1];
                }
                else
                    _arrBlock[n].SetActive(false);
                n++;
            }
        }
        transform.position = _xyStart;
        transform.GetChild(0).transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);
    }

    /// <summary>
    /// 0 emptied, 1 back to the slot at tray size, 2 picked up at full size (cells one board square
    /// apart), 3 fits (normal look), 4 fits nowhere (greyed).
    /// </summary>
    public void setReturnBlock(int sw)
    {
        switch (sw)
        {
            case 0:
                foreach (GameObject ob in _arrBlock)
                {
                    if (ob != null)
                        ob.SetActive(false);
                }
                arBl = new GameObject[0];
                _typ = 0;
                transform.GetChild(1).gameObject.SetActive(false);
                transform.position = _xyStart;
                transform.GetChild(0).transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);
                break;
            case 1:
                // Back in its slot, the piece can be picked up again.
                transform.position = _xyStart;
                transform.GetChild(0).transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);
                Play.instance.onPlay = true;
                break;
            case 2:
                transform.GetChild(0).transform.localScale = Vector3.one;
                break;
            case 3:
                setColor(Color.white);
                break;
            case 4:
                setColor(new Color32(110, 110, 110, 255));
                break;
        }
    }

    void setColor(Color cl)
    {
        foreach (GameObject ob in arBl)
        {
            ob.GetComponent<SpriteRenderer>().color = cl;
        }
    }
}
