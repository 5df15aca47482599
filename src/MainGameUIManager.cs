/*
 * Drives the in-game HUD for both the normal (target score) and time modes, keeping progress in
 * PlayerPrefs keys that ResultPanelManager also reads. InitUI loads the level, coins, score and
 * time bar from those keys. AddCoin, AddScore and AddTime only move target values, and Update
 * animates the visible counters toward them, checks the win score and runs the time-mode
 * countdown. Pause and Resuem open and close the pause popup, while Exit, BackToMenu and the two
 * restart methods write state back before loading another scene.
 */
using UnityEngine;
using System;

public class MainGameUIManager : MonoBehaviour {

	public GameManager gameManager;
	public EffectManager effectManager;
	public LevelManager levelManager;
	public SpecialStarCtrl specialStarCtrl;

	public GameObject mainGame;
	public GameObject bgMask;

	public UILabel level;
	public UILabel coin;
	public UILabel targetScore;
	public UILabel curScore;
	public UILabel expression;
	
	public GameObject normalMode;
	public GameObject timeMode;
	public UISlider timeBar;

	public GameObject pause;

	public UI2DSprite bgCity;
	
	public UIButton pauseButton;
	public UIToggle musicButton;
	public UIToggle soundButton;
	
	/// <summary>
	/// Seconds since the last timed special-star refresh. It is saved as tempTime on exit so the 20
	/// s cycle resumes where it left off.
	/// </summary>
	private float time;
	private int curLv;
	public int curCoin;
	private int curS;
	private int curBonus;

	/// <summary>
	/// Targets that the displayed curCoin and curS count up to in Update; tempCoin is also the
	/// value saved as coin.
	/// </summary>
	public int tempCoin;
	private int tempScore;
	private int tempBonus;

	/// <summary>
	/// Per-frame speed factors taken from the most recent AddScore or AddCoin amount, so bigger
	/// gains count up faster.
	/// </summary>
	private int addScoreRate;
	private int addCoinRate;
	private int removeBonusRate;

	/// <summary>
	/// Set once the target score is reached, so CheckScore starts the win animation only once per
	/// level; InitUI clears it.
	/// </summary>
	private bool isWin;
	
	public bool isGameOver;
	public bool timeModeStart;
	public bool isPause;
	public bool isWarning;

	public bool isToturial;
	public AnimationCurve scaleCurve = new AnimationCurve(new Keyframe(0, 0, 0, 0), new Keyframe(1, 1, 1, 1));
	
	void Update () {
		// 非游戏结束状态点击ESC、Home、Space可暂停，可再次唤起退出操作
		if(Input.GetKey(KeyCode.Escape) || Input.GetKey(KeyCode.Home) || Input.GetKey(KeyCode.Space)){
			if(!isPause && !isToturial){
				Pause ();
			}
		}
		// 累计金币数
		if(tempCoin > curCoin){
			// CeilToInt guarantees at least +1 per frame even when the step is tiny. After
			// AddCoin(10) the rate is 5, so at 60 fps the step is about 0.0167*5*50 ≈ 4.2 and the
			// counter catches up in about three frames.
			curCoin = Mathf.CeilToInt(Mathf.MoveTowards(curCoin,tempCoin,Time.deltaTime * addCoinRate * 50));
			coin.text = curCoin.ToString ();
		}
		
		// 累计分数
		if(tempScore > curS){
			// Same count-up as coins but with a factor of 10 instead of 50, so scores climb more
			// slowly per unit of rate.
			curS = Mathf.CeilToInt(Mathf.MoveTowards(curS,tempScore,Time.deltaTime * addScoreRate * 10));
			
			curScore.text = curS.ToString ();
			if(!isWin && PlayerPrefs.GetString("mode").Equals("normal")){
				CheckScore ();
			}
		}
		
		// 限时模式，未暂停和未结束的情况下，倒计时时间条
		if(timeModeStart && ! isGameOver && ! isPause){
			// Adds 1/60 per second, so an empty bar fills in 60 seconds; AddTime pushes it back.
			timeBar.value += 1/60f*Time.deltaTime;
			time +=Time.deltaTime;
			// Every 20 accumulated seconds, one normal tile turns into a special tile.
			if(time >= 20) {
				time = 0;
				specialStarCtrl.RefreshSpecialStarByTime ();
			}
			// The warning plays once, at 95 % of the bar, about 57 s into a full run.
			if(timeBar.value >= 0.95f && !isWarning){
				isWarning = true;
				GameAudioManager.PlayerAudio("Warning");
			}
			if(timeBar.value == 1){
				isGameOver = true;
				StartCoroutine(gameManager.TimeOver());
			}
		}
	}
	
	public void InitUI() {

		isWin = false;
		isGameOver = false;
		isWarning = false;

		// 初始化各项数值
		time = PlayerPrefs.GetFloat ("tempTime");
		curLv = PlayerPrefs.GetInt("level");
		level.text = string.Format("关卡{0}",curLv.ToString ());
		curCoin = PlayerPrefs.GetInt("coin");
		tempCoin = curCoin;
		coin.text = curCoin.ToString();
		timeBar.value = PlayerPrefs.GetFloat("time");
		// Worked target for level 3: 500*3^1.55 ≈ 2745, minus 745 gives 2000, plus 3000 gives
		// 5000. Level 1 gives 1000. ResultPanelManager repeats this formula and must stay in step.
		int i = Mathf.FloorToInt(500 * Mathf.Pow(curLv, 1.55f));
		targetScore.text = (i - i%1000 + curLv * 1000).ToString();
		// When resuming a saved level or after exiting from a win, normal mode restores saveScore.
		// Every other case uses curScore.
		if(PlayerPrefs.GetInt("loadLevel") == 1 || PlayerPrefs.GetString("isWinToExit").Equals("true")){
			if(PlayerPrefs.GetString("mode").Equals("normal")){
				curS = PlayerPrefs.GetInt("saveScore");
			}else{
				curS = PlayerPrefs.GetInt("curScore");
			}
		}else{
			curS = PlayerPrefs.GetInt("curScore");
		}
		tempScore = curS;
		curScore.text = curS.ToString ();
		
		// 根据游戏模式展示相应ui
		if(PlayerPrefs.GetString("mode").Equals("normal")){
			NGUITools.SetActive(normalMode,true);
		}else{
			NGUITools.SetActive(timeMode,true);
		}
		// Clears the flag so the saveScore branch above applies only to the first InitUI after
		// such an exit.
		PlayerPrefs.SetString("isWinToExit", "false");
		// Random.Range with ints excludes the upper bound, so this picks bg_1 through bg_5.
		bgCity.sprite2D = Resources.Load<Sprite>(string.Format("_Textures/bg_{0}",UnityEngine.Random.Range(1,6).ToString()));
	}

	// 得分
	public void AddCoin(int coin) {
		addCoinRate = Mathf.Max(1, coin/2);
		tempCoin += coin;
		// Coins are persisted as soon as they are earned. Score is only written out by the exit
		// paths.
		PlayerPrefs.SetInt ("coin", tempCoin);
	}

	public void AddScore(int score) {
		addScoreRate = Mathf.Max(1, score/2);
		tempScore += score;
	}
	
	public void AddTime(int addTime){
		// AddTime(5) moves the bar back by 5/60 ≈ 0.083, and the bar is clamped at 0 rather than
		// going negative.
		if(timeBar.value - addTime/60f < 0){
			timeBar.value = 0f;
		}else{
			timeBar.value -= addTime/60f;
		}
	}
	
	public void CheckScore() {
		// 到达目标分数播放胜利动画
		if(curS >= int.Parse (targetScore.text)){
			isWin = true;
			StartCoroutine(effectManager.WinAnimation());
		}
	}
	
	public void Pause() {
		GameAudioManager.PlayerAudio("Button");
		isPause = true;
		// Cleared before adding so repeated pauses don't stack several restart handlers on the
		// button.
		pauseButton.onClick.Clear();
		if(PlayerPrefs.GetString("mode").Equals("normal")){
			pauseButton.onClick.Add(new EventDelegate(RestartNormalMode));
		}else{
			pauseButton.onClick.Add(new EventDelegate(RestartTimeMode));
		}
		if(PlayerPrefs.GetString("music").Equals("true")){
			musicButton.value = true;
			musicButton.GetComponent<UIButton>().normalSprite = "popupbox_on";
		}else{
			musicButton.value = false;
			musicButton.GetComponent<UIButton>().normalSprite = "popupbox_off";
		}
		if(PlayerPrefs.GetString("sound").Equals("true")){
			soundButton.value = true;
			soundButton.GetComponent<UIButton>().normalSprite = "popupbox_on";
		}else{
			soundButton.value = false;
			soundButton.GetComponent<UIButton>().normalSprite = "popupbox_off";
		}
		// Pop-in tween on unscaled time from zero to full size; the mask blocks the board behind
		// it.
		TweenScale scale = TweenScale.Begin(pause,0.35f);
		scale.from = Vector3.zero;
		scale.to = Vector3.one;
		scale.ignoreTimeScale = true;
		scale.animationCurve = scaleCurve;
		scale.onFinished.Clear();
		NGUITools.SetActive(bgMask, true);
	}
	
	public void Resuem() {
		GameAudioManager.PlayerAudio("Button");
		TweenScale scale = TweenScale.Begin(pause,0.35f);
		scale.from = Vector3.one;
		scale.to = Vector3.zero;
		scale.ignoreTimeScale = true;
		scale.animationCurve = new AnimationCurve(new Keyframe(0, 0, 0, 0), new Keyframe(1, 1, 1, 1));
		scale.onFinished.Clear();
		// isPause is cleared only after the close tween finishes, so Update cannot reopen the
		// popup mid-animation.
		scale.AddOnFinished(()=>{
			NGUITools.SetActive(bgMask, false);
			isPause = false;
		});
	}

	public void MusicControl(GameObject go) {
		// Reads the toggle's new state, stores it as the string "true" or "false" and swaps the
		// button sprite to match.
		if(go.GetComponent<UIToggle>().value){
			PlayerPrefs.SetString("music","true");
			go.GetComponent<UIButton>().normalSprite = "popupbox_on";
		}else{
			PlayerPrefs.SetString("music","false");
			go.GetComponent<UIButton>().normalSprite = "popupbox_off";
		}
		GameAudioManager.OnMusicValueChange();
		GameAudioManager.PlayerAudio("Button");
	}
	
	public void SoundControl(GameObject go) {
		if(go.GetComponent<UIToggle>().value){
			PlayerPrefs.SetString("sound","true");
			go.GetComponent<UIButton>().normalSprite = "popupbox_on";
		}else{
			PlayerPrefs.SetString("sound","false");
			go.GetComponent<UIButton>().normalSprite = "popupbox_off";
		}
		GameAudioManager.PlayerAudio("Button");
	}
	
	public void Exit() {
		GameAudioManager.PlayerAudio("Button");
		if(PlayerPrefs.GetString("mode").Equals("normal")){
			// An unfinished level is saved through LevelManager. After game over the run is
			// flagged as a win-exit and the best score is updated instead.
			if(!isGameOver){
				levelManager.SaveLevel();
			}else{
				PlayerPrefs.SetString("isWinToExit", "true");
				if(curS > PlayerPrefs.GetInt("bestScore")){
					PlayerPrefs.SetInt("bestScore",curS);
				}
			}
			PlayerPrefs.SetInt("saveScore",curS);
			// loadLevel = 1 makes the next InitUI restore saveScore.
			PlayerPrefs.SetInt("loadLevel",1);
		}
		isPause = false;
		PlayerPrefs.SetInt ("level", curLv);
		PlayerPrefs.SetInt ("coin", tempCoin);
		// Time-bar progress and the refresh timer are stored in both modes.
		PlayerPrefs.SetFloat ("time", timeBar.value);
		PlayerPrefs.SetFloat ("tempTime", time);
		Application.LoadLevel (0);
	}
	
	public void BackToMenu() {
		GameAudioManager.PlayerAudio("Button");
		if(curS > PlayerPrefs.GetInt("bestScore")){
			PlayerPrefs.SetInt("bestScore",curS);
		}
		if(PlayerPrefs.GetString("mode").Equals("normal")){
			// Resetting loadLevel makes the next normal-mode InitUI start from curScore instead of
			// the saved score.
			PlayerPrefs.SetInt("loadLevel",0);
		}
		PlayerPrefs.SetInt ("level", curLv);
		PlayerPrefs.SetInt ("coin", tempCoin);
		PlayerPrefs.SetString("isWinToExit", "false");
		Application.LoadLevel (0);
	}
	
	public void RestartNormalMode() {
		GameAudioManager.PlayerAudio("Button");
		if(curS > PlayerPrefs.GetInt("bestScore")){
			PlayerPrefs.SetInt("bestScore",curS);
		}
		PlayerPrefs.SetString("mode","normal");
		PlayerPrefs.SetInt ("loadLevel",0);
		// Normal mode restarts at level 1 with score 0 but keeps the coins.
		PlayerPrefs.SetInt ("level", 1);
		PlayerPrefs.SetInt ("curScore", 0);
		PlayerPrefs.SetInt ("coin", tempCoin);
		Application.LoadLevel (1);
	}
	
	public void RestartTimeMode() {
		GameAudioManager.PlayerAudio("Button");
		if(curS > PlayerPrefs.GetInt("bestScore")){
			PlayerPrefs.SetInt("bestScore",curS);
		}
		PlayerPrefs.SetString("mode","time");
		PlayerPrefs.SetInt ("curScore", 0);
		PlayerPrefs.SetFloat ("time", 0f);
		PlayerPrefs.SetInt ("coin", tempCoin);
		Application.LoadLevel (1);
	}

	public void OnApplicationQuit(){
		// DateTime ticks are 100 ns units, so dividing by 10,000,000 stores whole seconds.
		PlayerPrefs.SetString("lastFreeHeart",(DateTime.Now.Ticks/10000000).ToString());
	}
}
