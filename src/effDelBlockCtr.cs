/*
 * Plays anim01 once. On completion it refills the first three entries of Play.instance._block with
 * random pieces, resets playback and deactivates itself.
 */
using UnityEngine;
using Spine.Unity;
using Spine;
using AnimationState = Spine.AnimationState;
using DG.Tweening;

public class effDelBlockCtr : MonoBehaviour
{
    SkeletonAnimation skl;

    public void _runAnim()
    {
        skl = GetComponent<SkeletonAnimation>();
        skl.timeScale = 1;
        skl.state.SetAnimation(0, "anim01", false).Complete += ac;
    }

    void ac(TrackEntry trackEntry)
    {
        for (int i = 0; i < 3; i++)
        {
            Play.instance._block[i].SetActive(true);
            // Colour is 1..6, shape 0 or 1 and direction 0..3, since Random.Range excludes its int
            // maximum; each piece's child 0 scales to .4, and _numBlock ends at 3.
            Play.instance._block[i].GetComponent<BlockCtr>().setNewBlock(Random.Range(1, 7), Random.Range(0, 2), Random.Range(0, 4));
            Play.instance._block[i].transform.GetChild(0).transform.DOScale(.4f, .2f);

            Play.instance._numBlock = 3;
        }
        gameObject.SetActive(false);
        skl.AnimationState.Complete -= ac;
        skl.timeScale = 0;
        skl.state.SetAnimation(0, "anim01", false);
        // cgo(.1f) runs after the refill, as on the hold path in BlockCtr.
        Play.instance.cgo(.1f);
        Invoke("dis", .1f);
    }

    void dis()
    {
        gameObject.SetActive(false);
    }
}
