using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using Spine;
using AnimationState = Spine.AnimationState;
using DG.Tweening;

public class effGiftCtr : MonoBehaviour
{
    SkeletonAnimation skl;
    string _item;

    public void _runAnim(string item)
    {
        _item = item;
        skl = GetComponent<SkeletonAnimation>();
        skl.timeScale = 1;
        skl.state.SetAnimation(0, item, false).Complete += ac;
    }

    void ac(TrackEntry trackEntry)
    {
        skl.AnimationState.Complete -= ac;
        skl.timeScale = 0;
        switch (_item)
        {
            case "bomb":
                PlayerPrefs.SetInt(GameLoad._BOMB, PlayerPrefs.GetInt(GameLoad._BOMB) + 1);
                Play.instance.setTx(2);
                PopupCtr.instance.callNotifyPn("+1 item bomb");
                break;
            case "change":
                PlayerPrefs.SetInt(GameLoad._DEL, PlayerPrefs.GetInt(GameLoad._DEL) + 1);
                Play.instance.setTx(1);
                PopupCtr.instance.callNotifyPn("+1 item change block");
                break;
            case "rotate":
                PlayerPrefs.SetInt(GameLoad._ROTATE, PlayerPrefs.GetInt(GameLoad._ROTATE) + 1);
                Play.instance.setTx(3);
                PopupCtr.instance.callNotifyPn("+1 item rotate table");
                break;
        }
        FScript._play(AudioCtr.instance.bonus);
        gameObject.SetActive(false);
        PopupCtr.instance.BGR.GetComponent<Image>().DOFade(0, 0.4f).OnComplete(() =>
        {
            PopupCtr.instance.BGR.SetActive(false);
        });
        Play.instance.getGift = false;
        PopupCtr.instance.checkOnPlay();
    }
}
