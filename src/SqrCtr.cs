/*
 * Drives one board square's visuals and counters. setConfigSqr either fills the square with a
 * colour, counts down a locked square, or empties it, and updates tallies on Play.instance and the
 * persisted GameLoad._vlTThap counters through svDtThTh. Child 0 of the transform holds the colour
 * image; child 1 is the overlay, and its own child 0 is a countdown Text. chActBong and the
 * offBong coroutine show a translucent preview that lasts while chActBong keeps being called every
 * frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SqrCtr : MonoBehaviour 
{
    /// <summary>
    /// 1-based index into Play.instance.arImgCol, with 0 meaning empty, so colour 1 draws
    /// arImgCol[0].
    /// </summary>
    public int COL;
    /// <summary>
    /// Remaining hits before a locked square clears; each setConfigSqr call with colo &lt;= 0
    /// lowers it by one.
    /// </summary>
    public int idxLok;
    public bool CO;
    public int _X;
    public int _Y;
    /// <summary>
    /// Overlay kind: 0 is none, and 1 to 6 pick the sprite arImObstacle[_typp - 1]. Only kind 1
    /// shows the idxLok countdown text.
    /// </summary>
    public int _typp;
    public bool hbg;
    [SerializeField]
    private Color _clB;
    /// <summary>
    /// True while an offBong coroutine is running; ndm asks it to wait one more frame.
    /// </summary>
    bool ac ;
    byte ndm;
    public void setXY(int x, int y)
    {
        this._X = x;
        this._Y = y;
    }
    /// <summary>
    /// A positive colo fills the square. Otherwise, a square with idxLok left loses one hit, and
    /// any other square is emptied; counters are updated only when colo is exactly 0.
    /// </summary>
    public void setConfigSqr(int colo)
    {
        if(colo > 0)
        {
            this.COL = colo;
            this.CO = true;
            this.transform.GetChild(0).gameObject.SetActive(true);
            this.transform.GetChild(0).GetComponent<Image>().color = Color.white;
            this.transform.GetChild(0).GetComponent<Image>().sprite = Play.instance.arImgCol[this.COL - 1];
            this.transform.GetChild(0).GetComponent<Image>().SetNativeSize();
            if(this._typp > 0)
            {
                this.transform.GetChild(1).gameObject.SetActive(true);
                if(this._typp == 1)
                {
                    this.transform.GetChild(1).transform.GetChild(0).gameObject.SetActive(true);
                    this.transform.GetChild(1).transform.GetChild(0).GetComponent<Text>().text = this.idxLok + string.Empty;
                }
                else
                {
                    this.transform.GetChild(1).transform.GetChild(0).gameObject.SetActive(false);
                }
                if(this._typp < 7)
                {
                    this.transform.GetChild(1).GetComponent<Image>().sprite = Play.instance.arImObstacle[this._typp - 1];
                    this.transform.GetChild(1).GetComponent<Image>().SetNativeSize();
                }
            }
            else
            {
                this.transform.GetChild(1).gameObject.SetActive(false);
            }
        }
        else if(this.idxLok > 0)
        {
            this.idxLok --;
            // Types 0 and 1 show the number, while other types play a coin effect on every hit
            // except the last. Example: with idxLok 3 and _typp 1, three calls show 2, then 1, and
            // the third call clears the square.
            if(this._typp < 2)
            {
                this.transform.GetChild(1).transform.GetChild(0).GetComponent<Text>().text = this.idxLok + string.Empty;
            }
            else if(this.idxLok > 0)
            {
                Play.instance.showCoin(this.transform.position, 1);
            }
            this.transform.GetChild(0).GetComponent<Image>().sprite = Play.instance.arImgCol[this.COL - 1];
            this.transform.GetChild(0).GetComponent<Image>().SetNativeSize();
            // At zero, a type 0 or 1 square keeps its colour and only drops its overlay; other
            // types are emptied entirely.
            if(this.idxLok <= 0)
            {
                if(this._typp < 2)
                {
                    Play.instance.Obstacle --;
                    Play.instance.chUnlockBt();
                    this.transform.GetChild(1).gameObject.SetActive(false);
                    svDtThTh(0);
                }
                else
                {
                    this.transform.GetChild(0).gameObject.SetActive(false);
                    this.transform.GetChild(1).gameObject.SetActive(false);
                    this.COL = 0;
                    this.CO = false;
                    svDtThTh(2);
                    Play.instance.pig --;
                    Play.instance.showCoin(this.transform.position, 2);
                }
                this._typp = 0;
            }
        }
        else
        {
            this.transform.GetChild(0).gameObject.SetActive(false);
            this.transform.GetChild(1).gameObject.SetActive(false);
            if(colo == 0)
            {
                if(this._typp == 1)//chuong ngai
                {
                    Play.instance.Obstacle --;
                    this.svDtThTh(0);
                    Play.instance.callEff1(this.gameObject, false);
                }
                if(this._typp == 2)
                {
                    Play.instance.pig --;
                    Play.instance.showCoin(this.transform.position, 2);
                    this.svDtThTh(2);
                }
                // Random.Range(1, 4) on ints returns 1 to 3, so the value passed is 10, 20 or 30.
                if(this._typp > 2)
                {
                    Play.instance.boss --;
                    this.svDtThTh(1);
                    //hien random tinh tu 10,20,30
                    Play.instance.callTbSc(this.transform.position, UnityEngine.Random.Range(1, 4) * 10);
                }
            }
            
            this.COL = 0;
            this.CO = false;
            this._typp = 0;
        }
    }
    /// <summary>
    /// Raises one persisted counter (slot 0, 1 or 2) up to its cap of 100000, 50000 or 5000, and
    /// rewrites the comma-joined list only when a value changed; 3 does nothing. questCtr reads
    /// these same slots for its unlock, animal-face and pig quests.
    /// </summary>
    private void svDtThTh(int sw)//tb,1 animal,0 sqr
    {
        bool ss = false;
        switch (sw)
        {
            case 0:
            {
                if(GameLoad._vlTThap[0] < 100000)
                {
                    GameLoad._vlTThap[0]++;
                    ss = true;
                }
            }
            break;
            case 1:
            {
                if(GameLoad._vlTThap[1] < 50000)
                {
                    GameLoad._vlTThap[1]++;
                    ss = true;
                }
            }
            break;
            case 2:
            {
                if(GameLoad._vlTThap[2] < 5000)
                {
                    GameLoad._vlTThap[2]++;
                    ss = true;
                }
            }
            break;
            case 3:
            break;
        }
        if(ss)
        {
            PlayerPrefs.SetString(GameLoad._dtThuThap, FScript.arrJoin<int>(GameLoad._vlTThap, ","));
        }
    }
    public void chActBong()
    {
        if(!this.ac)
        {
            this.ac = true;
            this.transform.GetChild(0).gameObject.SetActive(true);
            this.transform.GetChild(0).GetComponent<Image>().sprite = Play.instance.arImgCol[Play.instance.idColo];
            this.transform.GetChild(0).GetComponent<Image>().SetNativeSize();
            // Alpha 0.4 marks the image as a preview; setConfigSqr sets the colour back to white
            // when the square is filled.
            Color com = Color.white;
            com.a = 0.4f;
            this.transform.GetChild(0).GetComponent<Image>().color = com;
            StartCoroutine(this.offBong());
        }
        else
        {
            // A preview is already showing, so the running coroutine is asked for one more frame
            // instead of a second one being started.
            this.ndm = 1;
        }
    }
    /// <summary>
    /// Waits a frame on each pass. While ndm keeps being refreshed it restarts itself, so the
    /// preview stays up as long as chActBong is called every frame.
    /// </summary>
    IEnumerator offBong()
    {
        yield return 0;
        if(this.ndm > 0)
        {
            this.ndm --;
            StartCoroutine(this.offBong());
        }
        else
        {
            // Hides the image only if the square is still empty, so a square filled in the
            // meantime keeps its colour.
            if(this.COL <= 0)
            {
                this.transform.GetChild(0).gameObject.SetActive(false);
            }
            this.ac = false;
        }
    }
}
