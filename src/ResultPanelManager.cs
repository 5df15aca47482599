/*
 * Shows and dismisses the end-of-level popups, each with a 0.35 s scale tween on unscaled time
 * while effectManager.mask blocks the board. Scores and the best score are read from and written
 * back to PlayerPrefs. NextLevelAnimation and ContinueAnimation wait for the close tween, reset
 * the HUD through uiManager.InitUI, play the level-start animation, and only then build the board
 * with gameManager.InitCubes.
 */
using UnityEngine;
using System.Collections;

public class ResultPanelManager : MonoBehaviour {
	
	public GameManager gameManager;
	public MainGameUIManager uiManager;
	public EffectManager effectManager;
	public TimeManager timeManager;
	public GoodsManager goodsManager;

	public GameObject normalModeWin;
	public GameObject normalModeLose;
	public GameObject timeModeLose;
	
	public UILabel curWinScore;
	public UILabel bestWinScore;
	public UILabel curLoseScore;
	public UILabel bestLoseScore;

	public UILabel winLevel;
	public UILabel loseLevel;

	public UIButton reborn;

	public AnimationCurve scaleCurve = new AnimationCurve(new Keyframe(0, 0, 0, 0), new Keyframe(1, 1, 1, 1));

	public void ShowNormalModeWinPanel() {
		curWinScore.text = PlayerPrefs.GetInt ("curScore").ToString ();
		// The best score is the larger of the current and stored values, and it is saved back at
		// once.
		bestWinScore.text = PlayerPrefs.GetInt ("curScore") >= PlayerPrefs.GetInt ("bestScore") ? curWinScore.text : PlayerPrefs.GetInt ("bestScore").ToString ();
		PlayerPrefs.SetInt ("bestScore", int.Parse (bestWinScore.text));

		// Shows the stored level minus one, padded to two digits: a stored 5 shows "04" and a
		// stored 12 shows "11".
		winLevel.text = (PlayerPrefs.GetInt ("level") - 1) / 10 > 0 ? (PlayerPrefs.GetInt ("level") - 1).ToString () : string.Format ("0{0}", (PlayerPrefs.GetInt ("level") - 1).ToString ());
		
		TweenScale scale = TweenScale.Begin(normalModeWin,0.35f);
		scale.from = Vector3.zero;
		scale.to = Vector3.one;
		scale.ignoreTimeScale = true;
		scale.animationCurve = scaleCurve;
		scale.onFinished.Clear();
		effectManager.mask.enabled = true;
	}
	
	public void NextLevel() {
		// When the stored level is 5 and isActive is 0, the popup closes into the gift screen
		// instead of starting the next level.
		if(PlayerPrefs.GetInt("level") == 5 && PlayerPrefs.GetInt("isActive") == 0){
			TweenScale scale = TweenScale.Begin(normalModeWin,0.35f);
			scale.from = Vector3.one;
			scale.to = Vector3.zero;
			scale.ignoreTimeScale = true;
			scale.animationCurve = new AnimationCurve(new Keyframe(0, 0, 0, 0), new Keyframe(1, 1, 1, 1));
			scale.onFinished.Clear();
			scale.AddOnFinished(()=>{
				timeManager.OpenGift();
			});
		}else{
			StartCoroutine(NextLevelAnimation());
		}
	}
	
	public IEnumerator NextLevelAnimation() {
		TweenScale scale = TweenScale.Begin(normalModeWin,0.35f);
		scale.from = Vector3.one;
		scale.to = Vector3.zero;
		scale.ignoreTimeScale = true;
		scale.animationCurve = new AnimationCurve(new Keyframe(0, 0, 0, 0), new Keyframe(1, 1, 1, 1));
		scale.onFinished.Clear();
		scale.AddOnFinished(()=>{
			effectManager.mask.enabled = false;
		});
		// Matches the 0.35 s close tween so the panel is gone before the HUD resets.
		yield return new WaitForSeconds(0.35f);

		// Same target formula as InitUI, passed to the start animation.
		int i = Mathf.FloorToInt(500 * Mathf.Pow(PlayerPrefs.GetInt("level"), 1.55f));
		int targetScore = i - i%1000 + PlayerPrefs.GetInt("level") * 1000;

		uiManager.InitUI ();
		yield return StartCoroutine(effectManager.NormalModeStartAnimation (PlayerPrefs.GetInt ("level"),targetScore));
		gameManager.InitCubes ();
		StartCoroutine(effectManager.StarStartAnimation ());
	}
	
	public void NormalModeWinExit() {
		PlayerPrefs.SetString("isWinToExit", "true");
		PlayerPrefs.SetInt ("coin", uiManager.tempCoin);
		// Saves the score as shown on the HUD label.
		PlayerPrefs.SetInt("saveScore",int.Parse(uiManager.curScore.text));
		PlayerPrefs.SetInt("loadLevel",1);
		Application.LoadLevel (0);
	}
	
	public void ShowNormalModeLosePanel() {
		// Two-digit padding of the current level: level 7 becomes "07".
		loseLevel.text = PlayerPrefs.GetInt ("level")/10 > 0 ? PlayerPrefs.GetInt ("level").ToString () : string.Format ("0{0}", PlayerPrefs.GetInt ("level").ToString ());

		if(PlayerPrefs.GetInt("isActive") == 0){
			// Rebirth can only be used when isActive is nonzero.
			reborn.isEnabled = false;
		}else{
			reborn.isEnabled = true;
		}

		TweenScale scale = TweenScale.Begin(normalModeLose,0.35f);
		scale.from = Vector3.zero;
		scale.to = Vector3.one;
		scale.ignoreTimeScale = true;
		scale.animationCurve = scaleCurve;
		scale.onFinished.Clear();
		effectManager.mask.enabled = true;
	}
	
	public void Reborn(GameObject go) {
		goodsManager.Buy (go);
	}
	
	public void Continue() {
		TweenScale scale = TweenScale.Begin(normalModeLose,0.35f);
		scale.from = Vector3.one;
		scale.to = Vector3.zero;
		scale.ignoreTimeScale = true;
		scale.animationCurve = new AnimationCurve(new Keyframe(0, 0, 0, 0), new Keyframe(1, 1, 1, 1));
		scale.onFinished.Clear();
		scale.AddOnFinished(()=>{
			effectManager.mask.enabled = false;
			// The game-over effect is removed only after the panel has shrunk away.
			Destroy(effectManager.gameoverObejct);
		});
		
		StartCoroutine(ContinueAnimation());
	}
	
	public IEnumerator ContinueAnimation() {
		yield return new WaitForSeconds(0.35f);
		gameManager.ResetGame ();
		int i = Mathf.FloorToInt(500 * Mathf.Pow(PlayerPrefs.GetInt("level"), 1.55f));
		int targetScore = i - i%1000 + PlayerPrefs.GetInt("level") * 1000;

		// Stores the target score as curScore so that InitUI, when it reads curScore, resumes the
		// level with the target already reached.
		PlayerPrefs.SetInt ("curScore", int.Parse (uiManager.targetScore.text));
		uiManager.InitUI ();
		yield return StartCoroutine(effectManager.NormalModeStartAnimation (PlayerPrefs.GetInt ("level"),targetScore));
		gameManager.InitCubes ();
		StartCoroutine(effectManager.StarStartAnimation ());
	}
	
	public void ShowTimeModeLosePanel() {
		curLoseScore.text = PlayerPrefs.GetInt ("curScore").ToString ();
		// Same best-score rule as the win panel.
		bestLoseScore.text = PlayerPrefs.GetInt ("curScore") >= PlayerPrefs.GetInt ("bestScore") ? curLoseScore.text : PlayerPrefs.GetInt ("bestScore").ToString ();
		PlayerPrefs.SetInt ("bestScore", int.Parse (bestLoseScore.text));

		TweenScale scale = TweenScale.Begin(timeModeLose,0.35f);
		scale.from = Vector3.zero;
		scale.to = Vector3.one;
		scale.ignoreTimeScale = true;
		scale.animationCurve = scaleCurve;
		scale.onFinished.Clear();
		effectManager.mask.enabled = true;
	}
}
