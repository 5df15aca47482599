/*
 * Runs a grid game of tap-to-clear stars for two modes, selected by the "mode" PlayerPrefs key.
 * Start and StartGame restore or reset saved progress, play the intro, then load a saved level or
 * build a fresh 10x10 grid. ClickStar flood-fills the tapped star's colour group (or routes to an
 * item or special-star handler), and DeleteStarCtrl removes the group, renumbers ids, drops empty
 * columns and runs the animations in sequence. In normal mode, CheckGameOver ends the level when
 * no group of two remains; GameOver and TimeOver then record scores into descending history
 * arrays.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class GameManager : MonoBehaviour {

	/// <summary>
	/// Set in Awake, so it is only valid after this object has awoken.
	/// </summary>
	public static GameManager instance;

	public EffectManager effectManager;
	public MainGameUIManager uiManager;
	public ItemManager itemManager;
	public LevelManager levelManager;
	public SpecialStarCtrl specialStarCtrl;
	public ResultPanelManager resultPanel;
	public ToturialManager toturial;

	public Transform cubes;
	public GameObject cube;
	public GameObject column;

	/// <summary>
	/// Outer list is columns and inner list is rows from the bottom up; local y is row times 60, so
	/// index 0 is the lowest star.
	/// </summary>
	public List<List<Star>> stars;
	public List<Column> stars_column;
	/// <summary>
	/// Resting local position of each star, kept parallel to stars when the grid is built.
	/// </summary>
	public List<List<Vector3>> stars_pos;
	public List<Vector3> stars_column_pos;

	/// <summary>
	/// Holds the last flood-fill result and is emptied by ResetSelectedStars.
	/// </summary>
	public List<Star> sameTypeStars;
	private Star temp;
	/// <summary>
	/// Colour that FindSameTypeStars matches against; it must be set before each flood fill.
	/// </summary>
	private int tempType;
	/// <summary>
	/// Remaining allowance of coin stars for RandomCube; InitCubes resets it to 5 before each new
	/// grid.
	/// </summary>
	private int maxCoinStar = 4;
	private int maxDiamondStar = 4;
	private int maxTimeStar = 4;
	/// <summary>
	/// Filled by ParseList just before DeleteStarCtrl hands the counts to the clear animation.
	/// </summary>
	public int coinStarCount;
	public int diamondStarCount;
	public int timeStarCount;
	/// <summary>
	/// Set true when a horizontal, vertical or random special star caused the clear; in time mode
	/// this skips RefreshSpecialStarByClear.
	/// </summary>
	public bool isSpecialClear;
	/// <summary>
	/// Accumulator shared by the recursive FindSameTypeStars calls; callers replace it with a new
	/// list before each search.
	/// </summary>
	private List<Star> tempList;

	void Awake(){
		instance = this;
	}

	// Use this for initialization
	IEnumerator Start () {

		// A normal launch (loadLevel 0 and not returning after a win) resets level, score and time
		// to their starting values.
		if (PlayerPrefs.GetInt ("loadLevel") == 0 && !PlayerPrefs.GetString ("isWinToExit").Equals ("true")) {
			PlayerPrefs.SetInt ("loadLevel", 0);
			PlayerPrefs.SetInt ("lv", 1);
			PlayerPrefs.SetInt ("level", 1);
			PlayerPrefs.SetInt ("curScore", 0);
			PlayerPrefs.SetFloat ("time", 0);
			PlayerPrefs.SetFloat ("tempTime", 0);
		}

		uiManager.InitUI ();

		yield return new WaitForSeconds (0.25f);

		// When the key is absent, the player counts as first-time and the tutorial opens instead
		// of StartGame.
		if (!PlayerPrefs.HasKey ("isFirstTime") || PlayerPrefs.GetString ("isFirstTime").Equals ("true")) {
			//有新手教學
			toturial.OpenHelp ();
		} else {
			//無新手教學
			StartCoroutine(StartGame());
		}
	}

	public IEnumerator StartGame(){
		// In normal mode the intro animation gets the current level and the target score parsed
		// from its label.
		yield return new WaitForSeconds (1f);
		//判斷進來的模式
		if (PlayerPrefs.GetString ("mode").Equals ("normal")) {
			//普通模式
			
			yield return StartCoroutine (effectManager.NormalModeStartAnimation (PlayerPrefs.GetInt ("level"), 
			                                                                     int.Parse (uiManager.targetScore.text)));
		}
		else {
			//限時模式
			yield return StartCoroutine(effectManager.TimeModeStartAnimation());
		}
		
		//如果是從新開始遊戲，直接產生星星。如果不是從新，則讀取上次留存的關卡進度
		if (PlayerPrefs.GetInt ("loadLevel") == 1 && PlayerPrefs.GetString ("mode").Equals ("normal")) {
			//讀取上次進度
			levelManager.LoadLevel();
		}
		else {
			//直接產生新的星星
			InitCubes ();
		}
		// Clearing loadLevel means the next start builds a new grid unless something sets the flag
		// to 1 again.
		PlayerPrefs.SetInt ("loadLevel", 0);
		
		//表演畫面
		yield return StartCoroutine (effectManager.StarStartAnimation ());
		
		// Only time mode needs to start its countdown after the grid animation finishes.
		if (PlayerPrefs.GetString ("mode").Equals ("normal")) {
			//普通模式
			
		}
		else {
			//限時模式
			uiManager.timeModeStart = true;
		}
	}
	
	/// <summary>
	/// Builds 100 stars as 10 columns of 10; each column object starts when i is a multiple of 10,
	/// and star i goes to column i / 10, row i % 10.
	/// </summary>
	public void InitCubes(){
		maxCoinStar = 5;//最多能產生的金幣星星數量
		maxDiamondStar = 5;//最多能產生的鑽石星星數量
		maxTimeStar = 5;//最多能產生的時間星星數量
		stars = new List<List<Star>> ();
		stars_pos = new List<List<Vector3>> ();
		stars_column = new List<Column> ();
		stars_column_pos = new List<Vector3> ();
		sameTypeStars = new List<Star> ();
		for (int i = 0; i < 100; i++) {
			if(i % 10 == 0){
				stars.Add(new List<Star>());
				stars_pos.Add(new List<Vector3>());
				GameObject newColumn = Instantiate(column) as GameObject;
				Column col = newColumn.GetComponent<Column>();
				newColumn.transform.parent = cubes;
				newColumn.transform.localScale = new Vector3(1f, 1f, 1f);
				col.id = i / 10;
				col.column = i / 10;
				stars_column.Add(col);
				// Columns are 61 units apart, so column 3 sits at x = 183.
				newColumn.transform.localPosition = new Vector3(i / 10 * 61, 0, 0);
				stars_column_pos.Add(newColumn.transform.localPosition);
			}
			string star = RandomCube();
			// RandomCube returns "cube_<kind>_<colour>"; for "cube_coin_3" the colour is 3 and the
			// kind is "coin".
			int starType = int.Parse(star.Substring(star.Length - 1, 1));
			string starName = star.Split('_')[1];
			GameObject newCube = Instantiate(cube) as GameObject;
			newCube.transform.parent = stars_column[stars_column.Count - 1].transform;
			newCube.transform.localScale = Vector3.one;
			newCube.GetComponent<Star>().id = i;
			newCube.GetComponent<Star>().column = i / 10;
			newCube.GetComponent<Star>().row = i % 10;
			newCube.GetComponent<Star>().color = starType;
			newCube.GetComponent<Star>().type = starName;
			newCube.GetComponent<UISprite>().spriteName = "cube_" + starName + "_" + starType.ToString();
			newCube.GetComponent<UISprite>().depth = 30;
			// Each tap sends ClickStar with this id, and ResetStarsId keeps that id equal to the
			// star's current id.
			newCube.GetComponent<UIButtonMessage>().target = this.gameObject;
			newCube.GetComponent<UIButtonMessage>().functionName = "ClickStar";
			newCube.GetComponent<UIButtonMessage>().id = i;
			stars[stars.Count - 1].Add(newCube.GetComponent<Star>());
			newCube.transform.localPosition = new Vector3(0, (i % 10) * 60, 0);
			stars_pos[stars_pos.Count - 1].Add(newCube.transform.localPosition);
			// The star is placed 1200 units above its resting spot, while stars_pos keeps that
			// resting spot.
			newCube.transform.localPosition = new Vector3(0, (i % 10) * 60 + (600 * 2), 0);
		}
	}

	/// <summary>
	/// Random.Range with ints excludes the upper bound, so normal mode draws 1 to 120 and time mode
	/// draws 1 to 130; only time mode can reach the time stars.
	/// </summary>
	public string RandomCube(){
		int rand = 0;
		if (PlayerPrefs.GetString ("mode").Equals ("normal")) {
			rand = Random.Range (1, 121);
		}
		else {
			rand = Random.Range (1, 131);
		}

		// Values 1 to 100 give plain colours at 20 each, so in normal mode a plain star comes up
		// 100 times in 120.
		if (rand >= 1 && rand <= 20) {
			return "cube_normal_1";
		} else if (rand >= 21 && rand <= 40) {
			return "cube_normal_2";
		} else if (rand >= 41 && rand <= 60) {
			return "cube_normal_3";
		} else if (rand >= 61 && rand <= 80) {
			return "cube_normal_4";
		} else if (rand >= 81 && rand <= 100) {
			return "cube_normal_5";
		} else if (rand >= 101 && rand <= 102) {
			// Each special roll spends one from its allowance even when it falls back; with an
			// allowance of 5 the sixth coin roll gives the plain star of the same colour.
			maxCoinStar --;
			if(maxCoinStar < 0){
				return "cube_normal_1";
			}
			return "cube_coin_1";
		} else if (rand >= 103 && rand <= 104) {
			maxCoinStar --;
			if(maxCoinStar < 0){
				return "cube_normal_2";
			}
			return "cube_coin_2";
		} else if (rand >= 105 && rand <= 106) {
			maxCoinStar --;
			if(maxCoinStar < 0){
				return "cube_normal_3";
			}
			return "cube_coin_3";
		} else if (rand >= 107 && rand <= 108) {
			maxCoinStar --;
			if(maxCoinStar < 0){
				return "cube_normal_4";
			}
			return "cube_coin_4";
		} else if (rand >= 109 && rand <= 110) {
			maxCoinStar --;
			if(maxCoinStar < 0){
				return "cube_normal_5";
			}
			return "cube_coin_5";
		} else if (rand >= 111 && rand <= 112) {
			maxDiamondStar --;
			if(maxDiamondStar < 0){
				return "cube_normal_1";
			}
			return "cube_diamond_1";
		} else if (rand >= 113 && rand <= 114) {
			maxDiamondStar --;
			if(maxDiamondStar < 0){
				return "cube_normal_2";
			}
			return "cube_diamond_2";
		} else if (rand >= 115 && rand <= 116) {
			maxDiamondStar --;
			if(maxDiamondStar < 0){
				return "cube_normal_3";
			}
			return "cube_diamond_3";
		} else if (rand >= 117 && rand <= 118) {
			maxDiamondStar --;
			if(maxDiamondStar < 0){
				return "cube_normal_4";
			}
			return "cube_diamond_4";
		} else if (rand >= 119 && rand <= 120) {
			maxDiamondStar --;
			if(maxDiamondStar < 0){
				return "cube_normal_5";
			}
			return "cube_diamond_5";
		} else if (rand >= 121 && rand <= 122) {
			maxTimeStar --;
			if(maxTimeStar < 0){
				return "cube_normal_1";
			}
			return "cube_time_1";
		} else if (rand >= 123 && rand <= 124) {
			maxTimeStar --;
			if(maxTimeStar < 0){
				return "cube_normal_2";
			}
			return "cube_time_2";
		} else if (rand >= 125 && rand <= 126) {
			maxTimeStar --;
			if(maxTimeStar < 0){
				return "cube_normal_3";
			}
			return "cube_time_3";
		} else if (rand >= 127 && rand <= 128) {
			maxTimeStar --;
			if(maxTimeStar < 0){
				return "cube_normal_4";
			}
			return "cube_time_4";
		} else if (rand >= 129 && rand <= 130) {
			maxTimeStar --;
			if(maxTimeStar < 0){
				return "cube_normal_5";
			}
			return "cube_time_5";
		}

		return string.Empty;
	}

	/// <summary>
	/// Items take priority over normal play: the transform, bomb and derive modes each consume the
	/// tap before any colour matching.
	/// </summary>
	public IEnumerator ClickStar(int id){
		isSpecialClear = false;
		List<int> ij = CalcSelectedStarColumn (id);
		GameAudioManager.PlayerAudio ("ClickStar");
		//找到要刪除的相同顏色星星（千萬不能只for一次，因為如果有的星星會在相連的行出現但是其不是相鄰好，就會刪不到）
		if (itemManager.isTransform) {
			//轉換模式
			itemManager.TransformationEffect (id, stars [ij [0]] [ij [1]]);
		} else if (itemManager.isBoom) {
			//爆炸模式
			yield return StartCoroutine (itemManager.BoomEffect (stars [ij [0]] [ij [1]]));
		} else if (itemManager.isDerive) {
			//衍生模式
			yield return StartCoroutine (itemManager.DeriveEffect (stars [ij [0]] [ij [1]]));
		} else {
			// The flood fill needs tempType and a fresh tempList set before it runs, because the
			// recursion reads and fills these shared fields.
			tempType = stars [ij [0]] [ij [1]].color;
			tempList = new List<Star> ();
			sameTypeStars.Clear ();
			sameTypeStars = FindSameTypeStars (id);
			
			//如果len == 1，表示毫無相連星星
			//如果len > 1，表示啥相連中的星星 且數量 > 1
			if (sameTypeStars.Count > 1) {
				//進來表示，有相連中的相同星星，可以被刪除
				//先判斷是否有特殊星星
				sameTypeStars = specialStarCtrl.AddSpecialStarToList (sameTypeStars);
				yield return StartCoroutine (DeleteStarCtrl (sameTypeStars));
				levelManager.FindRemoveList ();
				// Only normal mode ends the level once no group of two or more remains.
				if (PlayerPrefs.GetString ("mode").Equals ("normal") && CheckGameOver ()) {
					//無法選擇，完成關卡
					//lock箱子選擇
					effectManager.mask.enabled = true;
					GameAudioManager.PlayerAudio ("Clear");
					//bonusAnimation
					//如果箱子都清空，那返回0
					if (stars.Count == 0) {
						yield return StartCoroutine (effectManager.BonusAnimation (0));
					} else {
						// Because ResetStarsId numbers stars from 0 in order, the last star's id
						// plus one equals the number of stars left.
						yield return StartCoroutine (effectManager.BonusAnimation (stars [stars.Count - 1] [stars [stars.Count - 1].Count - 1].id + 1));
					}
					//bonus動畫播放結束
					yield return StartCoroutine (effectManager.DeleteBonusAnimation ());

					//Game Over
					yield return StartCoroutine (GameOver (effectManager.curBonus));
				}
			} else if (stars [ij [0]] [ij [1]].type.Contains ("horizontal")) {
				//橫向刪除的特殊星星
				List<Star> rows = specialStarCtrl.FindHorizontalStars (stars [ij [0]] [ij [1]]);
				isSpecialClear = true;
				//刪掉此星星和此星星所在行的列和行星星
				rows = specialStarCtrl.AddSpecialStarToList (rows);
				yield return StartCoroutine (DeleteStarCtrl (rows));
			} else if (stars [ij [0]] [ij [1]].type.Contains ("vertical")) {
				//縱向刪除的特殊星星
				List<Star> columns = specialStarCtrl.FindVerticalStars (stars [ij [0]] [ij [1]]);
				isSpecialClear = true;
				//刪掉此星星和此星星所在列的所有行列星星
				columns = specialStarCtrl.AddSpecialStarToList (columns);
				yield return StartCoroutine (DeleteStarCtrl (columns));
			} else if (stars [ij [0]] [ij [1]].type.Contains ("random")) {
				//隨機星星
				List<Star> randoms = specialStarCtrl.FindRandomStars (stars [ij [0]] [ij [1]]);
				isSpecialClear = true;
				//刪掉此星星和隨機產生的相同的星星
				randoms = specialStarCtrl.AddSpecialStarToList (randoms);
				yield return StartCoroutine (DeleteStarCtrl (randoms));
			}
		}
	}

	/// <summary>
	/// Runs a clear in order: tally special stars, start the effects, destroy the stars, renumber
	/// them, drop them into place, remove empty columns and shift the rest left.
	/// </summary>
	public IEnumerator DeleteStarCtrl(List<Star> list){
		// The count is saved because DeleteSelectedStars removes every entry from the list.
		int count = list.Count;
		ParseList (list);
		// The size and middle star are read before deletion empties the list; with 5 stars the
		// middle index is (5 - 1) / 2 = 2.
		StartCoroutine (effectManager.AnimationQuene(list.Count, 
		                                             list[(list.Count - 1) / 2].transform.position,
		                                             timeStarCount,
		                                             this.coinStarCount,
		                                             diamondStarCount));
		StartCoroutine (effectManager.ClearLabelAnimation (list));
		//刪除此相同星星
		yield return StartCoroutine (DeleteSelectedStars (list));
		//重新編排星星的id
		ResetStarsId ();
		yield return StartCoroutine (effectManager.StarFallDownAnimation ());
		//重新編排欄位
		DeleteColumn ();
		ResetColumn ();
		yield return StartCoroutine (effectManager.ColumnMoveLeftAnimation ());
		//如果是限時模式，檢查有沒有符合的
		if (PlayerPrefs.GetString ("mode").Equals ("normal")) {
			//不用判斷
		} else {
			//限時模式
			//檢查需不需要把特殊星星的機率提高
			if(!this.isSpecialClear){
				// Uses the saved count, since the list is already empty at this point.
				specialStarCtrl.RefreshSpecialStarByClear(count);
			}
			levelManager.FindRemoveList ();
			levelManager.RefreshRemoveStar ();
			yield return StartCoroutine (levelManager.StarFallDownAnimation ());
			levelManager.ResetStarsId ();
		}

		list.Clear ();
	}

	/// <summary>
	/// Checks the star in same.
	/// </summary>
	/// <returns><c>true</c>, if star in same was checked, <c>false</c> otherwise.</returns>
	/// <param name="id">Identifier.</param>
	public bool CheckStarInSame(int id){
		// Linear search by id through the last flood-fill result.
		foreach (Star s in sameTypeStars) {
			if(s.id == id){
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// 找到被選中的相連的相同星星
	/// 找到選定星星的上左下右是否有相同星星
	/// 如果有就以遞迴繼續找/如果沒有 則不繼續找
	/// 依顏色類型儲存找到的物件
	/// 結束遞迴時回傳儲存的list
	/// </summary>
	/// <returns>The same type stars.</returns>
	/// <param name="id">Identifier.</param>
	public List<Star> FindSameTypeStars(int id){
		// The neighbour list includes the star itself, so the starting star also ends up in
		// tempList.
		List<Star> sameColorStars = FindNearByStars (id);
		//進這、表示上左下右的星星存在且尚未被加進清單中
		for (int i = 0; i < sameColorStars.Count; i++) {
			// The Contains check stops the recursion from revisiting stars and keeps each star in
			// the result once.
			if(sameColorStars[i].color == tempType && !tempList.Contains(sameColorStars[i])){
				tempList.Add(sameColorStars[i]);
				FindSameTypeStars(sameColorStars[i].id);
			}
		}
		return tempList;
	}
	
	/// <summary>
	/// 輸入星星在二維串列的位置
	/// 回傳星星上下左右的星星物件
	/// </summary>
	/// <returns>The near by stars.</returns>
	/// <param name="id">Identifier.</param>
	public List<Star> FindNearByStars(int id){
		List<Star> near = new List<Star> ();
		List<int> list = CalcSelectedStarColumn (id);
		int i = list [0];
		int j = list [1];
		
		//依順時鐘找上右下左的星星是否存在 ＋ 是否剛好為存續的物件
		if (j + 1 <= stars [i].Count - 1) {
			near.Add (stars [i] [j + 1]); //上方
		}
		if (i - 1 >= 0 && j <= stars [i - 1].Count - 1) {
			near.Add (stars [i - 1] [j]); //左方
		}
		near.Add (stars [i] [j]); //當前
		// The right-hand bound uses stars_column, which has one entry per column of stars.
		if (i + 1 <= stars_column.Count - 1 && j <= stars [i + 1].Count - 1) {
			near.Add (stars [i + 1] [j]); //右方
		}
		if (j - 1 >= 0) {
			near.Add (stars [i] [j - 1]); //下方
		}
		
		return near;
	}
	
	/// <summary>
	/// 計算選定的星星在星星二維陣列中的第幾行第幾列位置
	/// </summary>
	/// <returns>The selected star column.</returns>
	/// <param name="id">Identifier.</param>
	public List<int> CalcSelectedStarColumn(int id){
		// Scans every column; the break leaves only the inner loop, and the result is [column,
		// row] or empty when no star has the id.
		List<int> list = new List<int> ();
		
		for (int i = 0; i < stars.Count; i++) {
			for (int j = 0; j < stars[i].Count; j++) {
				if(stars[i][j].id == id){
					list.Add(i);
					list.Add(j);
					break;
				}
			}
		}
		
		return list;
	}
	
	/// <summary>
	/// 刪除選定的星星
	/// </summary>
	/// <returns>The selected stars.</returns>
	/// <param name="select">Select.</param>
	public IEnumerator DeleteSelectedStars(List<Star> select){
		// Each pass works on copies made by ToList, so stars can be removed from select and from
		// their column during iteration; it repeats until select is empty.
		GameAudioManager.PlayerAudio ("DestroyStar");
		while (true) {
			select.ToList ().ForEach (same => {
				stars.ForEach (list => {
					list.ToList ().ForEach (star => {
						if (star.Equals (same)) {
							list.Remove (star);
							effectManager.DeleteStarEffect(star);
							Destroy (star.gameObject);
							select.Remove(same);
						}
					});
				});
			});
			if(select.Count == 0){
				break;
			}
		}
		yield return new WaitForSeconds (0.2f);
	}

	/// <summary>
	/// 重新給星星id
	/// </summary>
	public void ResetStarsId(){
		// Ids are assigned column by column from the bottom up, so the first column gets 0 to 9 on
		// a full grid.
		int tempid = 0;
		List<int> row;
		stars.ForEach (list => {
			list.ForEach (star => {
				star.id = tempid++;
				row = CalcSelectedStarColumn(star.id);
				// A star whose index in its column differs from its stored row is flagged as
				// moved; a star at row 3 with two stars cleared below it is now at index 1.
				if(row[1] != star.row) {
					star.isMoved = true;
				}
				star.GetComponent<UIButtonMessage>().id = star.id;
			});
		});
	}

	/// <summary>
	/// 刪除整欄都無星星的欄位
	/// </summary>
	public void DeleteColumn(){
		// The scan restarts after each removal because removing an entry shifts the later indexes;
		// stars and stars_column are removed at the same index to stay parallel.
		bool ok = false;
		while(!ok){
			ok = true;
			for(int i = 0; i < stars.Count; i++){
				if(stars[i].Count == 0){
					stars.Remove(stars[i]);
					Destroy(stars_column[i].gameObject);
					stars_column.Remove(stars_column[i]);
					ok = false;
					break;
				}
			}
		}
	}

	/// <summary>
	/// 重新排列欄位
	/// </summary>
	public void ResetColumn(){
		// Columns are renumbered left to right, and any whose new id differs from its stored
		// column is flagged to move; stars then take their column's new index.
		int tempid = 0;
		stars_column.ForEach (col => {
			col.id = tempid++;
			if(col.id != col.column){
				col.isMoved = true;
			}
		});
		for(int i = 0; i < stars.Count; i++){
			for(int j = 0; j < stars[i].Count; j++){
				stars[i][j].column = i;
			}
		}
	}

	public void ResetSelectedStars(){
		// The selection is passed to the deselect effect before it is cleared.
		effectManager.UnChooseStarEffect (sameTypeStars);
		sameTypeStars.Clear ();
	}

	/// <summary>
	/// 解析list中的星星屬性
	/// </summary>
	/// <param name="list">List.</param>
	public void ParseList(List<Star> list){
		// Counts reset before tallying, so they describe only the list being cleared.
		diamondStarCount = 0;
		coinStarCount = 0;
		timeStarCount = 0;
		list.ForEach (star => {
			if (star.type.Equals("coin")) coinStarCount++;
			if (star.type.Equals("diamond")) diamondStarCount++;
			if (star.type.Equals("time")) timeStarCount++;
		});
	}

	/// <summary>
	/// 檢查是否有相連星星存在，如果沒有，結束遊戲
	/// </summary>
	/// <returns><c>true</c>, if game over was checked, <c>false</c> otherwise.</returns>
	public bool CheckGameOver(){
		// Flood-fills from every star and stops at the first group of two or more; this overwrites
		// tempType and tempList.
		List<Star> same;
		List<int> list;
		foreach(List<Star> innerList in stars){
			foreach (Star innerStar in innerList){
				list = CalcSelectedStarColumn (innerStar.id);
				tempType = stars [list [0]] [list [1]].color;
				tempList = new List<Star> ();
				same = FindSameTypeStars (innerStar.id);
				if(same.Count > 1){
					//同樣星星數量超過兩個
					return false;
				}
			}
		}
		uiManager.isGameOver = true; //讓計時器計時鈕關閉
		return true;
	}

	/// <summary>
	/// 遊戲結束
	/// </summary>
	/// <returns>The over.</returns>
	public IEnumerator GameOver(int bonus){
		// The score lives in the label text, so the bonus is added by parsing and rewriting it.
		uiManager.curScore.text = (int.Parse (uiManager.curScore.text) + bonus).ToString ();

		yield return new WaitForSeconds (1f);

		// A score below the target loses; a score equal to or above it passes the level.
		if (int.Parse (uiManager.curScore.text) < int.Parse (uiManager.targetScore.text)) {
			//失敗
			//Lose Animation
			effectManager.mask.enabled = true;
			effectManager.GameOverAnimation ("Game Over!!!");
			GameAudioManager.PlayerAudio ("Lose");
			yield return new WaitForSeconds (2.0f);
			//紀錄遊戲數據。分數、關卡
			CheckNormalModeScore ();
			resultPanel.ShowNormalModeLosePanel ();
		} else {
			//勝利			
			//Clear Animation
			StartCoroutine (effectManager.LevelPassAnimation ());
			GameAudioManager.PlayerAudio ("Win");
			// The win path advances the level and stores coin and score, while the lose path only
			// records the high score.
			ResetGame ();
			yield return new WaitForSeconds (2f);
			resultPanel.ShowNormalModeWinPanel ();
		}
	}

	/// <summary>
	/// 限時模式遊戲結束
	/// </summary>
	/// <returns>The over.</returns>
	public IEnumerator TimeOver(){
		effectManager.mask.enabled = true;
		//Lose Animation
		effectManager.GameOverAnimation ("Time Over!!!");
		GameAudioManager.PlayerAudio ("Lose");
		yield return new WaitForSeconds (2f);
		// Coin and score are saved from their labels before the time-mode history is updated.
		PlayerPrefs.SetInt ("coin", int.Parse (uiManager.coin.text));
		PlayerPrefs.SetInt ("curScore", int.Parse (uiManager.curScore.text));
		CheckTimeModeScore ();
		resultPanel.ShowTimeModeLosePanel ();
	}

	/// <summary>
	/// Checks the normal mode score.
	/// </summary>
	public void CheckNormalModeScore(){
		// Inserts the score into a descending history of fixed length: from t = [900, 500, 300]
		// and a score of 600, the result is [900, 600, 500] and the last entry falls off.
		int curScore = int.Parse (uiManager.curScore.text);
		List<int> intList = new List<int>();
		List<int> levelList = new List<int>();
		bool isReplace = false;
		int[] t = PlayerPrefsX.GetIntArray ("normalHistoryScore");
		int[] t2 = PlayerPrefsX.GetIntArray ("normalHistoryLevel");
		for (int i = 0; i < t.Length; i++) {
			if(isReplace){
				intList.Add (t [i - 1]);
				levelList.Add(t2[i - 1]);
			}
			else {
				// Using >= places a new score ahead of an equal old one; each later slot copies
				// the previous old entry, and the level array follows the same shifts.
				if (curScore >= t [i]) {
					//符合新記錄，加到新紀錄中
					intList.Add (curScore);
					levelList.Add(PlayerPrefs.GetInt("level"));
					isReplace = true;
				}
				else {
					//不符合加以前的記錄
					intList.Add (t [i]);
					levelList.Add(t2[i]);
				}
			}
		}
		
		PlayerPrefsX.SetIntArray ("normalHistoryScore", intList.ToArray ());
		PlayerPrefsX.SetIntArray ("normalHistoryLevel", levelList.ToArray ());
	}

	/// <summary>
	/// Checks the time mode score.
	/// </summary>
	public void CheckTimeModeScore(){
		// The same fixed-length descending insert as the normal-mode history, but without a level
		// array.
		int curScore = int.Parse (uiManager.curScore.text);
		List<int> intList = new List<int>();
		bool isReplace = false;
		int[] t = PlayerPrefsX.GetIntArray ("timeHistoryScore");
		for (int i = 0; i < t.Length; i++) {
			if(isReplace){
				intList.Add (t [i - 1]);
			}
			else {
				if (curScore >= t [i]) {
					//符合新記錄，加到新紀錄中
					intList.Add (curScore);
					isReplace = true;
				}
				else {
					//不符合加以前的記錄
					intList.Add (t [i]);
				}
			}
		}
		
		PlayerPrefsX.SetIntArray ("timeHistoryScore", intList.ToArray ());
	}

	public void ResetGame(){
		// Advances to the next level and saves coin and score from the labels before clearing the
		// grid.
		PlayerPrefs.SetInt ("level", PlayerPrefs.GetInt ("level") + 1);
		PlayerPrefs.SetInt ("coin", int.Parse (uiManager.coin.text));
		PlayerPrefs.SetInt ("curScore", int.Parse (uiManager.curScore.text));
		//移除所有的CubesXX
		Column[] cols = cubes.GetComponentsInChildren<Column> ();
		// Every column object under cubes is destroyed along with its stars, and then all four
		// grid lists are emptied.
		for(int i = cols.Length - 1; i >= 0; i--){
			Destroy (cols[i].gameObject);
		}
		if (effectManager.bonusLabel != null) {
			Destroy(effectManager.bonusLabel);
		}
		stars.Clear ();
		stars_column.Clear ();
		stars_pos.Clear ();
		stars_column_pos.Clear ();
	}
}
