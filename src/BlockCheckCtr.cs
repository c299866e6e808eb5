/*
 * Builds a nine-cell preview of shape _blockCur around this object, turns it, and derives a
 * trimmed occupancy pattern for Play.instance. Start waits 0.1 s, then setNewBlock sets _ncl to 5
 * and the direction index to 1 and calls _creatBlock. _creatBlock creates the cells once, shows
 * the flagged ones, applies the turn and ends by calling check(). check() samples the grid points
 * for cells, drops empty rows and columns, and writes the result to Play.instance._arrTest and
 * _maxTest.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class BlockCheckCtr : MonoBehaviour
{
    public GameObject _prefSqr_block;

    /// <summary>
    /// Shape table read by _creatBlock: it is split on "_" into groups and each group on "," into
    /// nine entries, and an entry equal to "1" marks a visible cell. Entry n belongs to column n /
    /// 3 and row n % 3 counted from the bottom, so entry 4 is the centre.
    /// </summary>
    string sqxAct = "0,0,0,0,1,0,0,0,0_0,0,0,1,1,0,0,0,0_0,0,0,1,1,1,0,0,0_0,0,0,1,1,0,1,1,0_0,0,0,1,0,0,1,1,0_0,0,1,1,1,1,0,0,0_0,0,0,1,1,1,0,0,1_0,0,0,1,1,1,0,1,0_0,1,0,1,1,0,1,0,0_1,0,0,1,1,0,0,1,0_1,1,1,1,1,1,1,1,1_1,1,1,1,0,1,1,1,1_0,1,0,1,1,1,0,1,0_1,0,1,0,1,0,1,0,1_1,1,1,0,1,0,1,1,1_1,0,0,1,0,0,1,1,1_1,0,0,1,1,0,1,1,1_1,0,0,1,1,0,0,1,1_0,1,1,1,1,1,1,1,0_0,0,1,0,1,0,1,0,0_0,0,0,1,0,1,1,1,1_1,0,1,1,0,1,1,1,1_1,1,1,0,1,0,0,1,0_0,0,1,1,1,1,1,0,0_1,0,0,1,1,1,0,0,1";
    GameObject[] _arrBlock = new GameObject[9];
    public int _blockCur, _dirCur, _ncl;
    Color _cl;
    bool oneLoad;
    int num = 0;
    GameObject[,] otest = new GameObject[3, 3];
    string[,] arrTest = new string[3, 3];

    void Start()
    {
        StartCoroutine(load());
    }

    public void _creatBlock(int nCr)
    {
        string[] str1 = sqxAct.Split(char.Parse("_"));
        string[] str2 = str1[nCr].Split(char.Parse(","));
        int n = 0, num = 0;
        int bwd = 2, bhg = 2;
        float space = .65f;

        for (int i = 0; i < 3; i++)
        {
            for (int j = 0; j < 3; j++)
            {
                if (str2[n] == "1")
                {
                    num++;
                }
                n++;
            }
        }

        n = 0;
        num = 0;
        otest = new GameObject[3, 3];

        // The nine cells are instantiated once per object and then reused; later calls only move,
        // recolour and show or hide them.
        if (!oneLoad)
        {
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    // With bwd = bhg = 2 and spacing .65 the offset is -.65, so on each axis the
                    // cells sit at -.65, 0 and .65 from the centre.
                    _arrBlock[n] = Instantiate(_prefSqr_block, new Vector2(transform.position.x - ((bwd * space) / 2) + i * space, transform.position.y - ((bhg * space) / 2) + j * space), transform.rotation);
                    _arrBlock[n].transform.SetParent(transform);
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
                    _arrBlock[n].transform.position = new Vector2(transform.position.x - ((bwd * space) / 2) + i * space, transform.position.y - ((bhg * space) / 2) + j * space);

                    // Visible preview cells take palette colour 7 whatever _ncl holds; hidden
                    // cells lose their collider as well as being deactivated.
                    _arrBlock[n].GetComponent<SpriteRenderer>().color = Play.instance._cl[7];
                    _arrBlock[n].GetComponent<BoxCollider2D>().enabled = true;
                    _arrBlock[n].SetActive(true);
                    //hien kiem tra
                    otest[i, j] = _arrBlock[n];
                    num++;
                }
                else
                {
                    _arrBlock[n].GetComponent<BoxCollider2D>().enabled = false;
                    _arrBlock[n].SetActive(false);
                }
                n++;
            }
        }
        // Rotate is relative, so the angle from Play.instance._dir is added to the object's
        // current rotation on every call; check() then samples the turned world positions.
        transform.Rotate(new Vector3(0, 0, Play.instance._dir[_dirCur]));

        check();
    }

    /// <summary>
    /// Samples the nine world points of the 3x3 grid for objects found with the "SQRBlOCK" label
    /// and stores a trimmed pattern in Play.instance._arrTest, with its row and column counts in
    /// _maxTest[0] and _maxTest[1].
    /// </summary>
    void check()
    {
        Play.instance._arrTest = new string[3, 3];

        int j = 0, n = 0, numx = 0;

        for (int i = 0; i < 3; i++)
        {
            for (int k = 0; k < 3; k++)
            {
                float sp = .65f;

                // arrTest is indexed [row, column], with row 0 at the top (y + sp) and column 0 at
                // the left; a non-null lookup counts as "1".
                if (FScript._checkposition2(new Vector2(transform.position.x - sp + i * sp, transform.position.y + sp - k * sp), "SQRBlOCK") != null)
                { arrTest[k, i] = "1"; }
                else { arrTest[k, i] = "0"; }
                Play.instance._arrTest[i, k] = "x";
            }
        }
        // _chk[0..2] flag empty rows and _chk[3..5] empty columns. All six tests run before any
        // cell becomes "x", because a row marked first would no longer read "0" in the column
        // tests.
        bool[] _chk = new bool[6];
        if (arrTest[0, 0] == "0" && arrTest[0, 1] == "0" && arrTest[0, 2] == "0") { _chk[0] = true; }
        if (arrTest[1, 0] == "0" && arrTest[1, 1] == "0" && arrTest[1, 2] == "0") { _chk[1] = true; }
        if (arrTest[2, 0] == "0" && arrTest[2, 1] == "0" && arrTest[2, 2] == "0") { _chk[2] = true; }

        if (arrTest[0, 0] == "0" && arrTest[1, 0] == "0" && arrTest[2, 0] == "0") { _chk[3] = true; }
        if (arrTest[0, 1] == "0" && arrTest[1, 1] == "0" && arrTest[2, 1] == "0") { _chk[4] = true; }
        if (arrTest[0, 2] == "0" && arrTest[1, 2] == "0" && arrTest[2, 2] == "0") { _chk[5] = true; }

        if (_chk[0]) { arrTest[0, 0] = "x"; arrTest[0, 1] = "x"; arrTest[0, 2] = "x"; }
        if (_chk[1]) { arrTest[1, 0] = "x"; arrTest[1, 1] = "x"; arrTest[1, 2] = "x"; }
        if (_chk[2]) { arrTest[2, 0] = "x"; arrTest[2, 1] = "x"; arrTest[2, 2] = "x"; }

        if (_chk[3]) { arrTest[0, 0] = "x"; arrTest[1, 0] = "x"; arrTest[2, 0] = "x"; }
        if (_chk[4]) { arrTest[0, 1] = "x"; arrTest[1, 1] = "x"; arrTest[2, 1] = "x"; }
        if (_chk[5]) { arrTest[0, 2] = "x"; arrTest[1, 2] = "x"; arrTest[2, 2] = "x"; }

        // Each row keeps its non-"x" cells left to right, n counts the rows that kept any cell,
        // and numx is the widest kept row. Example: if only the middle-left and centre cells are
        // occupied, rows 0 and 2 and column 2 are marked, leaving one row "1","1", so n = 1 and
        // numx = 2.
        string[,] arrTest2 = new string[3, 3];
        for (int i = 0; i < 3; i++)
        {
            j = 0;
            bool f = false;
            for (int k = 0; k < 3; k++)
            {
                if (arrTest[i, k] != "x")
                {
                    arrTest2[n, j] = arrTest[i, k];
                    j++;
                    if (j > numx) { numx = j; }
                    f = true;
                }
            }
            if (f) { n++; }
        }

        // The trimmed pattern replaces Play.instance._arrTest; an empty grid gives n = 0 and numx
        // = 0, so a 0 by 0 array.
        Play.instance._arrTest = new string[n, numx];
        Play.instance._maxTest[0] = n;
        Play.instance._maxTest[1] = numx;
        for (int i = 0; i < n; i++)
        {
            for (int k = 0; k < numx; k++)
            {
                Play.instance._arrTest[i, k] = arrTest2[i, k];
            }
        }
    }

    /// <summary>
    /// The preview's shape is whatever _blockCur already holds; only colour and direction are set
    /// here.
    /// </summary>
    void setNewBlock()
    {
        _ncl = 5;
        _dirCur = 1;
        _creatBlock(_blockCur);
    }

    /// <summary>
    /// Start only schedules this, so the first build and check run 0.1 s after Start.
    /// </summary>
    IEnumerator load()
    {
        yield return new WaitForSeconds(.1f);
        setNewBlock();
    }
}
