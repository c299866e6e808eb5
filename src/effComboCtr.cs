/*
 * Plays one of five combo animations at 0.4 speed and credits a matching coin reward to the saved
 * total. On completion it moves to a fixed spot, freezes with anim01 set, and hides 0.1 s later.
 */
using UnityEngine;
using Spine.Unity;
using Spine;
using AnimationState = Spine.AnimationState;
using DG.Tweening;

public class effComboCtr : MonoBehaviour
{
    SkeletonAnimation skl;

    public void _runAnim(int sw)
    {
        skl = GetComponent<SkeletonAnimation>();
        skl.timeScale = .4f;
        int coin = 0;
        // sw 0..4 maps to anim01..anim05 and to 20, 30, 40, 50 or 100 coins; any other value plays
        // nothing and adds 0.
        switch (sw)
        {
            case 0:
                skl.state.SetAnimation(0, "anim01", false).Complete += ac;
                coin = 20;
                break;
            case 1:
                skl.state.SetAnimation(0, "anim02", false).Complete += ac;
                coin = 30;
                break;
            case 2:
                skl.state.SetAnimation(0, "anim03", false).Complete += ac;
                coin = 40;
                break;
            case 3:
                skl.state.SetAnimation(0, "anim04", false).Complete += ac;
                coin = 50;
                break;
            case 4:
                skl.state.SetAnimation(0, "anim05", false).Complete += ac;
                coin = 100;
                break;
        }
        // Coins are saved in PlayerPrefs under GameLoad._COIN as soon as the effect starts, not
        // when it finishes, and setTx(4) is called right after.
        PlayerPrefs.SetInt(GameLoad._COIN, PlayerPrefs.GetInt(GameLoad._COIN) + coin);
        Play.instance.setTx(4);
    }

    void ac(TrackEntry trackEntry)
    {
        transform.position = new Vector2(-20, 0);
        skl.AnimationState.Complete -= ac;
        skl.timeScale = 0;
        skl.state.SetAnimation(0, "anim01", false);
        Invoke("dis", .1f);
    }

    void dis()
    {
        gameObject.SetActive(false);
    }
}
