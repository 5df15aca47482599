/*
 * Drives the visual and audio feedback of a tile-clearing puzzle board through NGUI tweens, iTween
 * shakes and spawned particle prefabs. Most public methods are coroutines that the game code
 * starts. Several read GameManager's stars grid, stars_column list and position tables, and write
 * stars' column, row, color, depth and sprite. The board movers enable the mask collider while
 * their tweens run and disable it when they finish. The bonus steps share state: BonusAnimation
 * sets curBonus and caches labels before DeleteBonusAnimation and RemoveScoreFromBonusAnimaition
 * read them, and GameOverAnimation destroys the bonus panel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EffectManager : MonoBehaviour {

	/// <summary>
	/// Static handle to the component, assigned in Awake; the last EffectManager to wake wins.
	/// </summary>
	public static EffectManager instance;

	public GameManager gameManager;

	public ItemManager itemManager;

	public MainGameUIManager uiManager;
	
	public Collider mask;
	
	/// <summary>
	/// Per-color burst prefabs, indexed by a star's color minus one.
	/// </summary>
	public List<GameObject> stars_particles;	
	
	public GameObject boom_particle;
	
	public GameObject fireworks_particle;

	public GameObject transformation_particle;

	public GameObject coin_particle;
	
	public GameObject success_particle;

	public GameObject star_particle;

	public Transform score;
	
	public GameObject addTime;

	public GameObject addCoin;
	
	public GameObject addScore;
	
	public GameObject win;
	
	public GameObject clearLabel;

	public GameObject bonus;

	public GameObject clear;

	public GameObject removeScore;

	public GameObject levelInfo;
	
	public GameObject info;

	public GameObject target;

	public GameObject gameover;

	/// <summary>
	/// Both curves default to a straight line from (0,0) to (1,1) and are handed to tweens as their
	/// animation curve.
	/// </summary>
	public AnimationCurve fallDownCurve = new AnimationCurve(new Keyframe(0,0,0,0), new Keyframe(1,1,1,1));
	
	public AnimationCurve addCurve = new AnimationCurve(new Keyframe(0,0,0,0), new Keyframe(1,1,1,1));
	
	/// <summary>
	/// Fixed multiplier in the coin formula of AddCoinAnimation.
	/// </summary>
	private int coinRate = 1;
	
	/// <summary>
	/// UILabels of the current bonus panel, cached by BonusAnimation; index 0 shows the bonus value
	/// and index 1 the count.
	/// </summary>
	private UILabel[] labels;
	
	/// <summary>
	/// Bonus still available, set to 1000 by BonusAnimation and drained by
	/// RemoveScoreFromBonusAnimaition.
	/// </summary>
	public int curBonus = 0;

	public GameObject bonusLabel;

	/// <summary>
	/// Stars removed so far in the current DeleteBonusAnimation pass; each deduction grows with it.
	/// </summary>
	private int deleteCount;

	public GameObject gameoverObejct;

	void Awake() {
		instance = this;
	}
	
	/// <summary>
	/// Timing: both labels enter over 0.75 s (the target label starts 0.25 s later), stay for the
	/// rest of the 1.5 s wait, then leave over 0.75 s (target again 0.25 s late). The 1 s wait
	/// before Destroy matches the target label's exit, so total run time is about 2.5 s.
	/// </summary>
	public IEnumerator NormalModeStartAnimation(int lv, int targetScore) {
		GameObject go1 = NGUITools.AddChild(levelInfo, info);
		GameObject go2 = NGUITools.AddChild(levelInfo, target);
		
		
		GameObject go3 = NGUITools.AddChild(gameManager.cubes.gameObject, star_particle);	

		go3.transform.localPosition = new Vector3(815f, 540f, 0);
		go3.transform.localEulerAngles = new Vector3(0, -90, 90);
		
		GameAudioManager.PlayerAudio("Star");
				
		// The text is appended, so whatever the prefab label holds stays in front of the level
		// number and the target score.
		go1.GetComponent<UILabel>().text += lv;		
		go2.GetComponent<UILabel>().text += targetScore;
		
		go1.transform.localPosition = new Vector3(650, 0, 0);
		go2.transform.localPosition = new Vector3(650, -75, 0);
		
		TweenPosition pos1 = UITweener.Begin<TweenPosition>(go1, 0.75f);
		TweenPosition pos2 = UITweener.Begin<TweenPosition>(go2, 0.75f);
		
		pos1.from = go1.transform.localPosition;
		pos1.to = Vector3.zero;
		pos1.method = UITweener.Method.EaseInOut;
		pos1.animationCurve = fallDownCurve;
		
		pos2.from = go2.transform.localPosition;
		pos2.to = new Vector3(0, -75, 0);
		pos2.method = UITweener.Method.EaseInOut;
		pos2.animationCurve = fallDownCurve;
		pos2.delay = 0.25f;
		
		yield return new WaitForSeconds(1.5f);
				
		pos1 = UITweener.Begin<TweenPosition>(go1, 0.75f);
		pos2 = UITweener.Begin<TweenPosition>(go2, 0.75f);
		
		pos1.from = go1.transform.localPosition;
		pos1.to = new Vector3(-650, 0, 0);
		pos1.method = UITweener.Method.EaseInOut;
		pos1.animationCurve = fallDownCurve;
		
		pos2.from = go2.transform.localPosition;
		pos2.to = new Vector3(-650, -75, 0);
		pos2.method = UITweener.Method.EaseInOut;
		pos2.animationCurve = fallDownCurve;
		pos2.delay = 0.25f;
		
		yield return new WaitForSeconds(1f);
		
		Destroy(go1);
		Destroy(go2);
						
	}
	
	/// <summary>
	/// One-label form of the normal-mode intro: it enters over 0.75 s, leaves after 1 s and is
	/// destroyed after a further 1 s.
	/// </summary>
	public IEnumerator TimeModeStartAnimation() {
		
		GameObject go = NGUITools.AddChild(levelInfo, info);
		
		GameObject go3 = NGUITools.AddChild(gameManager.cubes.gameObject, star_particle);	
		
		go3.transform.localPosition = new Vector3(815f, 540f, 0);
		go3.transform.localEulerAngles = new Vector3(0, -90, 90);
		
		GameAudioManager.PlayerAudio("Star");
		
		go.GetComponent<UILabel>().text = "挑战模式";	

		go.transform.localPosition = new Vector3(650, -37.5f, 0);
		
		TweenPosition pos = UITweener.Begin<TweenPosition>(go, 0.75f);
		
		pos.from = go.transform.localPosition;
		pos.to = Vector3.zero;
		pos.method = UITweener.Method.EaseInOut;
		pos.animationCurve = fallDownCurve;
		
		yield return new WaitForSeconds(1f);
		
		pos = UITweener.Begin<TweenPosition>(go, 0.75f);
		
		pos.from = go.transform.localPosition;
		pos.to = new Vector3(-650, 0, 0);
		pos.method = UITweener.Method.EaseInOut;
		pos.animationCurve = fallDownCurve;
		
		yield return new WaitForSeconds(1f);
		
		Destroy(go);
			
	}
	
	/// <summary>
	/// The outer loop walks row indices 0 to 9 and the inner loop walks columns, so a whole row
	/// starts together and the next row follows 0.15 s later. Columns shorter than the current row
	/// are skipped. Each star moves from its current position to 1200 units lower, with a random 0
	/// to 0.1 s delay.
	/// </summary>
	public IEnumerator StarStartAnimation() {
		
		float time = 0.15f;
		mask.enabled = true;

		for (int x = 0; x < 10; x++) {
			for (int y = 0; y < gameManager.stars.Count; y++) {
				if(gameManager.stars[y].Count - 1 < x)
					continue;
				TweenPosition pos = UITweener.Begin<TweenPosition>(gameManager.stars[y][x].gameObject, 0.5f);
				pos.from = gameManager.stars[y][x].transform.localPosition;
				pos.to = new Vector3(0, gameManager.stars[y][x].transform.localPosition.y - 1200, 0);
				pos.method = UITweener.Method.EaseInOut;
				pos.delay = Random.Range(0f, 0.1f);
			}
			yield return new WaitForSeconds(time);
		}
		
		// The 0.5 s wait lets the last row's 0.5 s tweens finish before depths are reset and the
		// mask is released.
		yield return new WaitForSeconds(0.5f);
		
		for (int x = 0; x < gameManager.stars.Count; x++) {			
			for (int y = 0; y < gameManager.stars[x].Count; y++) {
				gameManager.stars[x][y].GetComponent<UISprite>().depth = 10;				
			}
		}
		
		mask.enabled = false;
	}
	
	public void ChooseStarEffect(List<Star> star) {
		star.ForEach(s => {
			// Enables the first UISprite found among the star and its children.
			NGUITools.SetActive(s.GetComponentInChildren<UISprite>().gameObject, true);				
			iTween.ShakePosition(s.gameObject, new Vector3(0, 0.01f, 0), 0.1f);
		});
	}
	
	/// <summary>
	/// Only child sprites whose name contains "selected" are hidden, so the star's own sprite stays
	/// visible.
	/// </summary>
	public void UnChooseStarEffect(List<Star> star) {
		star.ForEach(s => {
			UISprite[] sprites = s.GetComponentsInChildren<UISprite>();			
			foreach (UISprite sp in sprites) {				
				if(sp.name.Contains("selected"))
					NGUITools.SetActive(sp.gameObject, false);
			}
		});
	}
	
	/// <summary>
	/// Coin stars get an extra coin burst on top of the colour burst. star.color must lie in
	/// 1..stars_particles.Count, because color 1 maps to index 0.
	/// </summary>
	public void DeleteStarEffect(Star star) {

		if(star.type.Equals("coin")) {
			GameObject coin_effect = UnityEngine.Object.Instantiate(coin_particle) as GameObject;
			coin_effect.transform.parent = gameManager.cubes;
			coin_effect.transform.position = star.transform.position;
			coin_effect.transform.localScale = Vector3.one;
			
		}

		GameObject effect = UnityEngine.Object.Instantiate(stars_particles[star.color - 1]) as GameObject;		
		effect.transform.parent = gameManager.cubes;
		effect.transform.position = star.transform.position;
		effect.transform.localScale = Vector3.one;
	}
	
	/// <summary>
	/// Only stars flagged isMoved are tweened. CalcSelectedStarColumn turns the star's id into a
	/// [column, row] pair that indexes stars_pos. The pair is written back to the star and the flag
	/// is cleared, so a second call does not move the same star again. The 0.25 s wait matches the
	/// tween length.
	/// </summary>
	public IEnumerator StarFallDownAnimation() {
		
		mask.enabled = true;
		gameManager.stars.ForEach(list => {
			list.ForEach(star => {
				if(star.isMoved) {
					TweenPosition tp = UITweener.Begin<TweenPosition>(star.gameObject, 0.25f);
					tp.from = star.transform.localPosition;
					List<int> num = GameManager.instance.CalcSelectedStarColumn(star.id);						
					tp.to = GameManager.instance.stars_pos[num[0]][num[1]];
					tp.method = UITweener.Method.EaseInOut;
					tp.delay = 0f;
					tp.animationCurve = fallDownCurve;
					star.column = num[0];
					star.row = num[1];
					star.isMoved = false;
				}
			});
		});		
		yield return new WaitForSeconds(0.25f);
		mask.enabled = false;
	}
	
	/// <summary>
	/// Works like StarFallDownAnimation but on whole columns: a moved column tweens to
	/// stars_column_pos[col.id], and its column index is then set equal to its id.
	/// </summary>
	public IEnumerator ColumnMoveLeftAnimation() {
		
		mask.enabled = true;
		gameManager.stars_column.ForEach(col => {
			if (col.isMoved) {
				TweenPosition tp = UITweener.Begin<TweenPosition>(col.gameObject, 0.25f);
				tp.from = col.transform.localPosition;
				tp.to = GameManager.instance.stars_column_pos[col.id];
				tp.method = UITweener.Method.EaseInOut;
				tp.delay = 0;
				tp.animationCurve = fallDownCurve;
				col.column = col.id;
				col.isMoved = false;
			}
		});		
		yield return new WaitForSeconds(0.25f);
		mask.enabled = false;
	}
	
	/// <summary>
	/// Depth 11 draws the star above its depth-10 neighbours while it plays. The sprite is swapped
	/// halfway through, at 0.25 s, and the star returns to depth 10 after 0.5 s in total.
	/// </summary>
	public IEnumerator TransformationAnimation(Star star) {
		mask.enabled = true;
		star.GetComponent<UISprite>().depth = 11;
		star.animation.Play();
		GameObject trans = UnityEngine.Object.Instantiate(transformation_particle) as GameObject;
		trans.transform.parent = gameManager.cubes;
		trans.transform.position = star.transform.position;	
		yield return new WaitForSeconds(0.25f);
		// Sprite names follow "cube_" + type + "_" + color, so the new sprite shows the star's
		// current type and color.
		star.GetComponent<UISprite>().spriteName = "cube_" + star.type + "_" + star.color;
		yield return new WaitForSeconds(0.25f);
		star.GetComponent<UISprite>().depth = 10;
		mask.enabled = false;
	}
	
	/// <summary>
	/// Shakes every star in boomList for 0.5 s and holds for 1 s. It then yields
	/// GameManager.DeleteStarCtrl, so a caller that yields this coroutine resumes only after the
	/// deletion finishes.
	/// </summary>
	public IEnumerator BoomAnimation(Star star, List<Star> boomList) {
				
		GameObject boom = UnityEngine.Object.Instantiate(boom_particle) as GameObject;
		boom.transform.parent = gameManager.cubes;
		boom.transform.position = star.transform.position;
		boom.transform.localScale = Vector3.one;

		boomList.ForEach(s => {
			iTween.ShakePosition(s.gameObject, new Vector3(0, 0.02f, 0), 0.5f);
		});
		
		yield return new WaitForSeconds(1f);
		
		yield return StartCoroutine(gameManager.DeleteStarCtrl(boomList));
	}
	
	/// <summary>
	/// Runs TransformationAnimation's steps on two groups in turn: first the near stars, which also
	/// get the particle, then the far stars without one. Each group is recolored to
	/// itemManager.transformType before its sprite swap. The whole sequence takes about 1 s.
	/// </summary>
	public IEnumerator DeriveAnimation(List<Star> near, List<Star> far) {		

		near.ForEach(star => {
			star.color = itemManager.transformType;
			star.GetComponent<UISprite>().depth = 11;
			star.animation.Play();
			GameObject trans = UnityEngine.Object.Instantiate(transformation_particle) as GameObject;
			trans.transform.parent = gameManager.cubes;
			trans.transform.position = star.transform.position;
		});
		
		yield return new WaitForSeconds(0.25f);
		
		near.ForEach(star => {
			star.GetComponent<UISprite>().spriteName = "cube_" + star.type + "_" + star.color;
		});
		
		yield return new WaitForSeconds(0.25f);
		
		near.ForEach(star => {
			star.GetComponent<UISprite>().depth = 10;
		});
		
		far.ForEach(star => {
			star.color = itemManager.transformType;
			star.GetComponent<UISprite>().depth = 11;
			star.animation.Play();			
		});

		yield return new WaitForSeconds(0.25f);
		
		far.ForEach(star => {
			star.GetComponent<UISprite>().spriteName = "cube_" + star.type + "_" + star.color;
		});
		
		yield return new WaitForSeconds(0.25f);
		
		far.ForEach(star => {
			star.GetComponent<UISprite>().depth = 10;
		});
	}
	
	/// <summary>
	/// The add animations are started, not awaited, and are staggered by 0.75 s. The time label
	/// comes only if timeStarCount &gt; 0, the coin label only if coinStarCount &gt; 0, and the
	/// score label always comes last. For example, with time and coin stars the score label appears
	/// 1.5 s after the start.
	/// </summary>
	public IEnumerator AnimationQuene(int count, Vector3 starPos, int timeStarCount, int coinStarCount, int diamondStarCount) {
		if(timeStarCount > 0) {
			StartCoroutine(AddTimeAnimation(count, starPos, timeStarCount));
			yield return new WaitForSeconds(0.75f);
		}
		if(coinStarCount > 0) {
			StartCoroutine(AddCoinAnimation(count, starPos, coinStarCount));			
			yield return new WaitForSeconds(0.75f);
		}
		StartCoroutine(AddScoreAnimation(count, starPos, diamondStarCount));
	}
	
	public IEnumerator AddTimeAnimation(int count, Vector3 starPos, int timeStarCount) {
		// For example, count 4 and one time star give 4, shown as "+4s".
		int time = count * timeStarCount;
		
		// Time is credited at once, unlike coins and score, which are credited only when their
		// label's tween finishes.
		uiManager.AddTime(time);
		
		GameObject go = UnityEngine.Object.Instantiate(addTime) as GameObject;
		go.transform.parent = score;
		go.transform.localScale = UnityEngine.Vector3.one;
		go.transform.position = starPos;
		
		go.GetComponent<UILabel>().text = string.Format("+{0}s", time);
		
		TweenScale scale = UITweener.Begin<TweenScale>(go, 0.25f);
		
		scale.from = Vector3.zero;
		scale.to = Vector3.one;
		scale.method = UITweener.Method.EaseInOut;
		scale.animationCurve = addCurve;
		
		yield return new WaitForSeconds(0.25f);
		
		TweenPosition pos = UITweener.Begin<TweenPosition>(go, 0.75f);
		
		pos.from = go.transform.localPosition;
		pos.to = new Vector3(go.transform.localPosition.x, go.transform.localPosition.y + 75, 0);
		pos.method = UITweener.Method.EaseInOut;
		
		pos.AddOnFinished(() => { Destroy(go); } );
		
		TweenAlpha alpha = UITweener.Begin<TweenAlpha>(go, 0.75f);
		
		alpha.from = 1;
		alpha.to = 0;
	}

	public IEnumerator AddCoinAnimation(int count, Vector3 starPos, int coinStarCount) {
		// PlayerPrefs.GetInt returns 0 for a missing key, so without a stored "rate" the coin
		// reward is 0.
		int rate = PlayerPrefs.GetInt("rate");

		// For example, count 6, coinRate 1, rate 2 and one coin star give 12.
		int coin = count * coinRate * rate * coinStarCount;		
		
		GameObject go = UnityEngine.Object.Instantiate(addCoin) as GameObject;
		go.transform.parent = score;
		go.transform.localScale = UnityEngine.Vector3.one;
		go.transform.position = starPos;
		
		go.GetComponent<UILabel>().text = string.Format("金币+{0}", coin);
		
		TweenScale scale = UITweener.Begin<TweenScale>(go, 0.25f);
		
		scale.from = Vector3.zero;
		scale.to = Vector3.one;
		scale.method = UITweener.Method.EaseInOut;
		scale.animationCurve = addCurve;
		
		yield return new WaitForSeconds(0.25f);
		
		TweenPosition pos = UITweener.Begin<TweenPosition>(go, 0.75f);
		
		pos.from = go.transform.localPosition;
		pos.to = new Vector3(go.transform.localPosition.x, go.transform.localPosition.y + 75, 0);
		pos.method = UITweener.Method.EaseInOut;
		
		// The coins are credited when the float-up tween ends, together with destroying the label.
		pos.AddOnFinished(() => { Destroy(go); uiManager.AddCoin(coin); } );
		
		TweenAlpha alpha = UITweener.Begin<TweenAlpha>(go, 0.75f);
		
		alpha.from = 1;
		alpha.to = 0.85f;			
		
	}
	
	public IEnumerator AddScoreAnimation(int count, Vector3 starPos, int diamondStarCount) {		
		// With no diamond stars the multiplier is 0.5; otherwise it equals the number of diamond
		// stars.
		float rate = diamondStarCount > 0 ? diamondStarCount : 0.5f;
		

		// Calc Score	
		int s = (int)(Mathf.Pow(count, 2) * 5 * 2 * ( rate));	
		

		GameObject go = UnityEngine.Object.Instantiate(addScore) as GameObject;
		go.transform.parent = score;
		go.transform.localScale = UnityEngine.Vector3.one;
		go.transform.position = starPos;
		
		go.GetComponent<UILabel>().text = string.Format("得分+{0}", s);	

		TweenScale scale = UITweener.Begin<TweenScale>(go, 0.25f);
		
		scale.from = Vector3.zero;
		// Scores that include diamond stars pop to 1.5 times the normal size.
		scale.to = diamondStarCount == 0 ? Vector3.one : Vector3.one * 1.5f;
		scale.animationCurve = addCurve;
		scale.method = UITweener.Method.EaseInOut;
		
		yield return new WaitForSeconds(0.25f);
		
		TweenPosition pos = UITweener.Begin<TweenPosition>(go, 0.75f);
		
		pos.from = go.transform.localPosition;
		pos.to = new Vector3(go.transform.localPosition.x, go.transform.localPosition.y + 75, 0);
		
		// The score is added when the label's tween finishes.
		pos.AddOnFinished(() => { Destroy(go); uiManager.AddScore(s); } );
		
		TweenAlpha alpha = UITweener.Begin<TweenAlpha>(go, 0.75f);
		
		alpha.from = 1;
		alpha.to = 0.85f;			
		
	}
	
	/// <summary>
	/// The number of cleared stars picks one of the sprites praise_0 to praise_8. For example, 12
	/// stars give praise_5 and 23 or more give praise_8. Counts below 2 also fall to the default,
	/// praise_8.
	/// </summary>
	public IEnumerator ClearLabelAnimation(List<Star> list) {
		GameObject go = UnityEngine.Object.Instantiate(clearLabel) as GameObject;
		
		int type = 0;
					
		switch(list.Count) {
		case 2 :
			type = 0;
			break;
		case 3:
		case 4:
			type = 1;
			break;
		case 5:
		case 6:
			type = 2;
			break;
		case 7:
		case 8:
			type = 3;
			break;
		case 9:
		case 10:
			type = 4;
			break;
		case 11:
		case 12:
		case 13:
		case 14:
			type = 5;
			break;
		case 15:
		case 16:
		case 17:
		case 18:
			type = 6;
			break;
		case 19:
		case 20:
		case 21:
		case 22:
			type = 7;
			break;
		default:
			type = 8;
			break;
		}

		// The threshold of 11 is the same point at which the praise tier reaches 5, so fireworks
		// and the "GreatClear" sound come with praise_5 and higher.
		if (list.Count >= 11) { // add effect
			GameObject fire = NGUITools.AddChild(gameManager.cubes.gameObject, fireworks_particle);	
			fire.transform.localPosition = new Vector3(272.5f, 440f, -100f);
			fire.transform.localEulerAngles = new Vector3(-90, 0, 0);
			GameAudioManager.PlayerAudio("GreatClear");
		}	
		
		go.transform.parent = score;
		go.transform.localScale = UnityEngine.Vector3.zero;
		go.GetComponent<UISprite>().spriteName = "praise_" + type;
		go.GetComponent<UISprite>().MakePixelPerfect();
		
		TweenScale scale = UITweener.Begin<TweenScale>(go, 0.35f);
		
		scale.from = Vector3.zero;
		scale.to = Vector3.one;		
		scale.animationCurve = fallDownCurve;
		scale.method = UITweener.Method.EaseInOut;
		
		yield return new WaitForSeconds(1f);
		
		Destroy(go);			
		
	}
	
	public IEnumerator WinAnimation() {
		GameObject go = UnityEngine.Object.Instantiate(win) as GameObject;
		go.transform.parent = score;
		go.transform.localPosition = new Vector3(0, 80, 0);
		go.transform.localScale = Vector3.zero;
	
		TweenScale scale = UITweener.Begin<TweenScale>(go, 0.5f);
		
		scale.from = Vector3.zero;
		scale.to = Vector3.one;		
		scale.animationCurve = fallDownCurve;
		scale.method = UITweener.Method.EaseInOut;
		
		yield return new WaitForSeconds(2);		
		
		Destroy(go);
	}

	public IEnumerator BonusAnimation(int count) {
		// The new panel is kept in bonusLabel so GameOverAnimation can destroy it. Its UILabels
		// are cached for RemoveScoreFromBonusAnimaition.
		bonusLabel = UnityEngine.Object.Instantiate(bonus) as GameObject;
		labels = bonusLabel.GetComponentsInChildren<UILabel>();
		
		// Every bonus round starts from 1000, whatever was left from before.
		curBonus = 1000;

		labels[0].text += curBonus;
		
		labels[1].text += count + "个";
		
		bonusLabel.transform.parent = score;
		bonusLabel.transform.localScale = UnityEngine.Vector3.zero;
		
		
		TweenScale scale1 = UITweener.Begin<TweenScale>(bonusLabel, 0.5f);
		
		scale1.from = Vector3.zero;
		scale1.to = Vector3.one;		
		scale1.animationCurve = fallDownCurve;
		scale1.method = UITweener.Method.EaseInOut;

		// Counts from 0 to 5 also pop the existing clear sprite, which is reused rather than
		// spawned: 0 gives praise_12, 1 or 2 give praise_11, 3 or 4 give praise_10 and 5 gives
		// praise_9.
		if(count <= 5) {
			yield return new WaitForSeconds(0.25f);
			int type = 0;
			switch(count) {
			case 0:
				type = 12;
				break;
			case 1:
			case 2:
				type = 11;
				break;
			case 3:
			case 4:
				type = 10;
				break;
			case 5:
				type = 9;
				break;
			}
					
			TweenScale scale2 = UITweener.Begin<TweenScale>(clear, 0.25f);
			scale2.GetComponent<UISprite>().spriteName = "praise_" + type;
			scale2.GetComponent<UISprite>().MakePixelPerfect();
			
			scale2.from = Vector3.zero;
			scale2.to = Vector3.one;		
			scale2.animationCurve = fallDownCurve;
			scale2.method = UITweener.Method.EaseInOut;	
		}		
		yield return new WaitForSeconds(1.5f);
	}
	
	/// <summary>
	/// Clears the board from row 9 down to row 0 and from the last column leftward, spawning a
	/// burst for each star. While curBonus is above zero, every removal also deducts bonus and
	/// waits 0.35 s. Once the bonus is gone, the remaining stars are destroyed without any pause.
	/// The scan is bounded by the stars_column count and indexes the stars grid with it.
	/// </summary>
	public IEnumerator DeleteBonusAnimation() {
		deleteCount = 0;
		for (int y = 9; y >= 0; y--) {
			for (int x = gameManager.stars_column.Count - 1; x >= 0; x--) {				
				if(gameManager.stars[x].Count - 1 < y)
					continue;
				DeleteStarEffect(gameManager.stars[x][y]);
				UnityEngine.Object.Destroy(gameManager.stars[x][y].gameObject);
				deleteCount ++;
				if(curBonus > 0) {
					RemoveScoreFromBonusAnimaition();	
					GameAudioManager.PlayerAudio("DestroyStar");
					yield return new WaitForSeconds(0.35f);
				}
				
			}
		}
	}
	
	/// <summary>
	/// Needs BonusAnimation to have run first, because it writes to labels[0]. The n-th removal
	/// deducts 20 * n, so the total grows as 20, 60, 120 and so on. From 1000, nine removals leave
	/// 100, and the tenth deducts 200, so the clamp stops the value at 0.
	/// </summary>
	public void RemoveScoreFromBonusAnimaition() {
		Vector3 startPos = new Vector3(160, -50, 0);
		Vector3 endPos = new Vector3(250, -155f, 0);
		GameObject go = UnityEngine.Object.Instantiate(removeScore) as GameObject;
		go.transform.parent = score;
		go.transform.localPosition = startPos;
		go.transform.localScale = UnityEngine.Vector3.one;
		
		go.GetComponent<UILabel>().text += deleteCount * 20;

		curBonus -= deleteCount * 20;
		if(curBonus < 0)
			curBonus = 0;
		// The label is rewritten from the fixed "BONUS:" prefix, not appended to, so repeated
		// deductions do not pile up text.
		labels[0].text = "BONUS:" + curBonus;				
		
		TweenPosition pos = UITweener.Begin<TweenPosition>(go, 0.35f);
		
		pos.from = go.transform.localPosition;
		pos.to = endPos;
		
		pos.AddOnFinished(() => { Destroy(go); } );
		
		TweenAlpha alpha = UITweener.Begin<TweenAlpha>(go, 0.35f);
		
		alpha.from = 1;
		alpha.to = 0;

	}

	
	public IEnumerator LevelPassAnimation() {
		GameObject suc = UnityEngine.Object.Instantiate(success_particle) as GameObject;
		suc.transform.parent = score;
		suc.transform.localPosition = new Vector3(0, -500, 0);
		suc.transform.localScale = UnityEngine.Vector3.one;
		yield return new WaitForSeconds(5f);
		Destroy(suc);
	}

	/// <summary>
	/// Destroys the bonus panel first, then spawns the game-over label under score. The label spins
	/// one full turn while it grows from zero to full size over 0.5 s. The new object stays in
	/// gameoverObejct.
	/// </summary>
	public void GameOverAnimation(string info) {
		Destroy(bonusLabel);

		gameoverObejct = NGUITools.AddChild(score.gameObject, gameover);

		gameoverObejct.GetComponent<UILabel>().text = info;

		gameoverObejct.transform.localScale = Vector3.zero;

		TweenRotation rotate = UITweener.Begin<TweenRotation>(gameoverObejct, 0.5f);

		rotate.from = Vector3.zero;
		rotate.to = Vector3.forward * 360;		

		TweenScale scale = UITweener.Begin<TweenScale>(gameoverObejct, 0.5f);
		
		scale.from = Vector3.zero;
		scale.to = Vector3.one;	
	}
}
