using System;
using System.Linq;
using UnityEngine;
using GoogleMobileAds.Api;
using Firebase.Analytics;

public class FScript : MonoBehaviour {
    public static FScript instance;
    public static bool load;
    public RewardBasedVideoAd rewardBasedVideo;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        rewardBasedVideo = RewardBasedVideoAd.Instance;
        rewardBasedVideo.OnAdRewarded += HandleRewardBasedVideoRewarded;
        rewardBasedVideo.OnAdClosed += HandleRewardBasedVideoClosed;
        RequestRewardBasedVideo();
        load = true;
    }

    void RequestRewardBasedVideo()
    {
        AdRequest request = new AdRequest.Builder().Build();
        rewardBasedVideo.LoadAd(request, "YOUR_REWARDED_AD_UNIT_ID");
    }

    public void ShowRewardBasedVideo()
    {
        if (rewardBasedVideo.IsLoaded())
            rewardBasedVideo.Show();
    }

    /// <summary>
    /// typeGift 0 is the continue after game over, 1 the watch-video gift.
    /// </summary>
    void HandleRewardBasedVideoRewarded(object sender, Reward args)
    {
        FirebaseAnalytics.LogEvent("reward_video", "type", Play.instance.typeGift);
        if (Play.instance.typeGift == 0)
            Play.instance.cEffBom();
        else
        {
            Play.instance.Invoke("callGift", 0.5f);
            Play.instance.setAtBtVD(true);
        }
    }

    void HandleRewardBasedVideoClosed(object sender, EventArgs args)
    {
        RequestRewardBasedVideo();
    }

    public static bool checkConect()
    {
        return Application.internetReachability != NetworkReachability.NotReachable;
    }

    public static GameObject _checkLayer(Vector3 pos, string layer)
    {
        Collider2D col = Physics2D.OverlapPoint(new Vector2(pos.x, pos.y), LayerMask.GetMask(layer));
        if (col != null)
            return col.gameObject;
        return null;
    }

    // _SOUND bit 1 (2 or 3) is the sound.
    public static void _play(AudioClip clip)
    {
        int sd = PlayerPrefs.GetInt(GameLoad._SOUND);
        if (sd == 2 || sd == 3)
            AudioCtr.instance.audioSource.PlayOneShot(clip);
    }

    public static string arrJoin<T>(T[] arr, string sp)
    {
        return string.Join(sp, arr);
    }

    public static GameObject[] removeArrNull(GameObject[] arr)
    {
        return arr.Where(ob => ob != null).ToArray();
    }

    public static GameObject[] removeArrDuplicated(GameObject[] arr)
    {
        return arr.Distinct().ToArray();
    }
}
