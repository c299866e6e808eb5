/*
 * Plays anim01 once at 0.8 speed. On completion it deactivates the object at once, moves it to a
 * fixed spot and freezes playback, without setting the animation again.
 */
using UnityEngine;
using Spine.Unity;
using Spine;
using AnimationState = Spine.AnimationState;
using DG.Tweening;

public class effCoinPlusCtr : MonoBehaviour
{
    SkeletonAnimation skl;
    int swa;

    void Start()
    {

    }

    public void _runAnim()
    {
        skl = GetComponent<SkeletonAnimation>();
        skl.timeScale = .8f;
        skl.state.SetAnimation(0, "anim01", false).Complete += ac;
    }

    void ac(TrackEntry trackEntry)
    {
        gameObject.SetActive(false);
        transform.position = new Vector2(-20, 0);
        skl.AnimationState.Complete -= ac;
        skl.timeScale = 0;
    }
}
