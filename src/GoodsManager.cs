/*
 * Manages the in-game shop. Opening it pauses play and shows the mask; closing it undoes both and
 * copies the stored coin and heart totals into the main labels. Buy maps the pressed item's object
 * name to an id and code, then passes them to the Android activity's Pay method. GetItem applies
 * the reward for an id to PlayerPrefs and refreshes the shop labels.
 */
using UnityEngine;

public class GoodsManager : MonoBehaviour {

	//打開商城的按鈕
	public MainGameUIManager uiManager;
	public EffectManager effectManager;
	public TimeManager timeManager;
	public ResultPanelManager resultManager;

	public GameObject shop;
	public GameObject item10;
	public UILabel heart;
	public UILabel coin;

	public void OpenShop(){
		GameAudioManager.PlayerAudio ("Button");
		uiManager.isPause = true;
		NGUITools.SetActive (shop, true);
		effectManager.mask.enabled = true;
		
		// The unlock item is shown only while the "isActive" flag is still 0.
		if (PlayerPrefs.GetInt ("isActive") == 0) {
			NGUITools.SetActive (item10, true);
		} else {
			NGUITools.SetActive(item10, false);
		}
		this.heart.text = PlayerPrefs.GetInt ("heart").ToString ();
		this.coin.text = PlayerPrefs.GetInt ("coin").ToString ();
	}

	public void CloseShop(){
		GameAudioManager.PlayerAudio ("Button");
		uiManager.isPause = false;
		NGUITools.SetActive (shop, false);
		effectManager.mask.enabled = false;
		uiManager.coin.text = PlayerPrefs.GetInt ("coin").ToString ();
		timeManager.heartCountLabel.text = PlayerPrefs.GetInt ("heart").ToString ();
	}

	public void Buy(GameObject item){
		GameAudioManager.PlayerAudio ("Button");
		string id = string.Empty;
		//付費代碼
		string name = string.Empty;
		// Each item object's name picks an id string and a code; GetItem later switches on the
		// same id strings.
		switch (item.name) {
		case "Item01":
			//500金幣
			id = "1";
			name = "5018206";
			break;
		case "Item02":
			//1100金幣
			id = "2";
			name = "5018207";
			break;
		case "Item03":
			//3000金幣
			id = "3";
			name =  "5018208";
			break;
		case "Item04":
			//6500金幣
			id = "4";
			name = "5018209";
			break;
		case "Item05":
			//雙倍積分
			id = "5";
			name = "5018210";
			break;
		case "Item06":
			//10愛心
			id = "6";
			name = "5018211";
			break;
		case "Item07":
			//30愛心
			id = "7";
			name = "5018212";
			break;
		case "Item08":
			//解鎖無限時
			id = "8";
			name = "5018205";
			break;
		case "Item09":
			//繼續關卡
			id = "9";
			name = "5018213";
			break;
		}

		// Purchases that are already owned return before any payment call: double score when the
		// rate is already 2, and the unlock when isActive is already 1.
		if (id.Equals ("5") && PlayerPrefs.GetInt ("rate") == 2) {
			//已買過兩倍積分
			return;
		}

		if (id.Equals ("8") && PlayerPrefs.GetInt ("isActive") == 1) {
			//已解鎖
			return;
		}

		// The using blocks dispose the Java object references after the call.
		using (AndroidJavaClass javaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		using( AndroidJavaObject activity = javaClass.GetStatic<AndroidJavaObject>("currentActivity"))
		{
			activity.Call("Pay", id, name);
		}
	}

	/// <summary>
	/// 獲得付費物品
	/// </summary>
	/// <param name="id">Identifier.</param>
	public void GetItem(string id){
		// Currency and heart rewards add to the stored totals; id 5 sets the score rate to 2, and
		// ids 8 and 9 hand off to the time and result managers.
		switch (id) {
		case "1":
			PlayerPrefs.SetInt ("coin", PlayerPrefs.GetInt ("coin") + 500);
			break;
		case "2":
			PlayerPrefs.SetInt ("coin", PlayerPrefs.GetInt ("coin") + 1100);
			break;
		case "3":
			PlayerPrefs.SetInt ("coin", PlayerPrefs.GetInt ("coin") + 3000);
			break;
		case "4":
			PlayerPrefs.SetInt ("coin", PlayerPrefs.GetInt ("coin") + 6500);
			break;
		case "5":
			PlayerPrefs.SetInt ("rate", 2);
			break;
		case "6":
			PlayerPrefs.SetInt ("heart", PlayerPrefs.GetInt ("heart") + 10);
			break;
		case "7":
			PlayerPrefs.SetInt ("heart", PlayerPrefs.GetInt ("heart") + 30);
			break;
		case "8":
			timeManager.ActiveGame ();
			break;
		case "9":
			resultManager.Continue ();
			break;
		}
		heart.text = PlayerPrefs.GetInt ("heart").ToString();
		coin.text = PlayerPrefs.GetInt ("coin").ToString ();
	}
}
