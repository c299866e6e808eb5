/*
 * After 0.3 seconds, fades the Image to alpha 0.2 while rising to local Y 100, then destroys
 * itself.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class TBtext : MonoBehaviour 
{
	void Start () 
    {
        Invoke("onstmv", 0.3f);
	}
    private void onstmv()
    {
        this.GetComponent<Image>().DOFade(0.2f, 0.95f);
        this.transform.DOLocalMoveY(100, 1f).OnComplete(() =>
        {
            Destroy(this.gameObject);
        });
    }
}
