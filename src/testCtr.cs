/*
 * Starts the Facebook SDK, pausing the game while its overlay covers it. Once a session exists,
 * either at startup or after a login, it asks for the user's first name and shows it. A public
 * method posts a score. Another asks for scores, and for each record it downloads that user's
 * profile picture. All requests are asynchronous, so results only arrive through the callbacks.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using Firebase;
using Firebase.Database;
using UnityEngine.UI;

public class testCtr : MonoBehaviour
{
	[SerializeField] private GameObject imgAvata;
	[SerializeField] private GameObject txName;
	[SerializeField] private GameObject txScore;

	static Facebook.Unity.FacebookDelegate<Facebook.Unity.IGraphResult> hh;
	
	// Start is called before the first frame update
	void Start()
    {
		Facebook.Unity.FB.Init(SetInit, OnHideUnity);
    }

	private void SetInit(){
		if(Facebook.Unity.FB.IsLoggedIn){
			print("fb is login");
			Facebook.Unity.FB.API("/me?fields=first_name",Facebook.Unity.HttpMethod.GET,setName);
		}else{
			print("fb is not login");
		}
	}

	private void OnHideUnity(bool isGameShown)
	{
		if (!isGameShown){
			// A time scale of zero stops time-scaled updates while Facebook's own UI is shown, and
			// 1 restores them.
			Time.timeScale = 0;
		} else{
			Time.timeScale = 1;
		}
	}

	public void FBlogin(){
		Facebook.Unity.FB.LogInWithReadPermissions(new List<string>(){"public_profile"},AuthCallBack);
	}

	private void AuthCallBack(Facebook.Unity.IResult result) {
		// Errors are printed and no name request is sent.
		if (result.Error != null) {
			print(result.Error);
		}else{
			if (Facebook.Unity.FB.IsLoggedIn) {
				print("fb is login");
				Facebook.Unity.FB.API("/me?fields=first_name",Facebook.Unity.HttpMethod.GET,setName);
			}else{
				print("fb is not login");
			}
		}
	}

	private void setName(Facebook.Unity.IResult result){
		if (string.IsNullOrEmpty(result.Error)) {
			// lay ra ten
			var data = result.ResultDictionary;

			// The request asked only for first_name, so that key is read from the parsed reply.
			txName.GetComponent<Text>().text = "chao " + data["first_name"];

		}
		else {
			print(result.Error);
		}
	}

	public void setScore(){
		var score = new Dictionary<string,string>();
		// The score goes as a string form field.
		score["score"] = "100";

		Facebook.Unity.FB.API(
			"/me/scores",
			Facebook.Unity.HttpMethod.POST,
			delegate (Facebook.Unity.IGraphResult result) {
          print("gui diem " + result.RawResult);
        },
			score
		);
	}

	public void queryScore(){
		Facebook.Unity.FB.API("/YOUR_APP_ID/scores?fields=score,user.limit(30)", Facebook.Unity.HttpMethod.GET, getScoreCallback);
	}

	void getScoreCallback(Facebook.Unity.IGraphResult result){
		var data = result.ResultDictionary;  
        // The casts expect a "data" list whose records hold "score" and a "user" object with "id".
        // Any other shape throws here.
        var scores = (List<object>)data["data"];  
        foreach(var record in scores) {  
            var d = (Dictionary<string, object>)record;  
            var user = (Dictionary<string,object>)d["user"];  
            // The boxed score is turned into text and parsed, so any numeric type works.
            var point = int.Parse(d["score"].ToString());  
            var uid = user["id"].ToString();  

			// Downloads run concurrently. Each success overwrites the same image and text, so
			// whichever finishes last is what stays shown.
			StartCoroutine(createAvatar(point,uid));
        }  
	}

	IEnumerator createAvatar(int score,string id ){
			var link = "https://graph.facebook.com/"+id+"/picture?type=large";
            WWW getTexture = new WWW(link);
			yield return getTexture;
			if(string.IsNullOrEmpty(getTexture.error)){
				// The rectangle spans the whole texture, and the pivot (0,0) is its bottom-left
				// corner.
				imgAvata.GetComponent<Image>().sprite = Sprite.Create(getTexture.texture, new Rect(0, 0, getTexture.texture.width, getTexture.texture.height), new Vector2(0, 0));  
				txScore.GetComponent<Text>().text = string.Empty + score;
			}
	}
}
