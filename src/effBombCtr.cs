/*
 * Plays anim01 once. When it ends, it freezes playback, notifies Play.instance through callCh,
 * sets anim01 again and deactivates the object.
 */
using UnityEngine;
using Spine.Unity;
using Spine;
using AnimationState = Spine.AnimationState;
using DG.Tweening;

public class effBombCtr : MonoBehaviour
{
    SkeletonAnimation skl;

    void Start()
    {

    }

    public void _runAnim()
    {
        skl = GetComponent<SkeletonAnimation>();
        skl.timeScale = 1;
        skl.state.SetAnimation(0, "anim01", false).Complete += ac;
    }

    void ac(TrackEntry trackEntry)
    {
        skl.AnimationState.Complete -= ac;
        skl.timeScale = 0;
        Play.instance.callCh();
        skl.state.SetAnimation(0, "anim01", false);
        gameObject.SetActive(false);
    }
}
