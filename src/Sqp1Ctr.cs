/*
 * Plays one of six one-shot Spine animations on this object. When it completes, it may reveal the
 * filled overlay of the linked grid square obs, then resets and hides itself.
 */
using UnityEngine;
using Spine.Unity;
using Spine;
using AnimationState = Spine.AnimationState;
using DG.Tweening;

public class Sqp1Ctr : MonoBehaviour
{
    public GameObject obs;
    SkeletonAnimation skl;

    /// <summary>
    /// sw 0..5 selects anim1..anim6; any other value starts nothing, so the completion handler
    /// never runs.
    /// </summary>
    public void _runAnim(int sw)
    {
        skl = GetComponent<SkeletonAnimation>();
        skl.timeScale = 1;
        switch (sw)
        {
            case 0:
                skl.state.SetAnimation(0, "anim1", false).Complete += ac;
                break;
            case 1:
                skl.state.SetAnimation(0, "anim2", false).Complete += ac;
                break;
            case 2:
                skl.state.SetAnimation(0, "anim3", false).Complete += ac;
                break;
            case 3:
                skl.state.SetAnimation(0, "anim4", false).Complete += ac;
                break;
            case 4:
                skl.state.SetAnimation(0, "anim5", false).Complete += ac;
                break;
            case 5:
                skl.state.SetAnimation(0, "anim6", false).Complete += ac;
                break;
        }
    }
    void ac(TrackEntry trackEntry)
    {
        // When the animation ends, the grid square shows its filled overlay (child 1), but only if
        // the square is still occupied.
        if (obs.GetComponent<SqrCtr>().CO)
        {
            obs.transform.GetChild(1).gameObject.SetActive(true);
        }
        // After completion the object is moved to a fixed spot, playback is frozen with anim1 set
        // on track 0, and the object is deactivated 0.1 s later through Invoke.
        transform.position = new Vector2(-20, 0);
        skl.AnimationState.Complete -= ac;
        skl.timeScale = 0;
        skl.state.SetAnimation(0, "anim1", false);
        Invoke("dis", .1f);
    }

    void dis()
    {
        gameObject.SetActive(false);
    }
}
