/*
 * Expands a selection of tiles when it holds horizontal, vertical or random special tiles, turning
 * them into row, column or scattered clears. It also converts normal tiles into special ones after
 * big clears or on the time-mode timer, using a flip animation. gameManager.stars is indexed by
 * column first, then by position in the column.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SpecialStarCtrl : MonoBehaviour {
	
	public GameManager gameManager;
	public MainGameUIManager uiManager;
	public EffectManager effectManager;
	
	private bool isAdd; //是否为可添加的特殊星星

	/// <summary>
	/// Skips columns with r or fewer tiles, then collects every tile whose row field equals r.
	/// </summary>
	public List<Star> FindHorizontalStars(Star star) {
		int r = star.row;
		List<Star> tempList = new List<Star> ();
		foreach(List<Star> stars in gameManager.stars){
			if(stars.Count-1 < r) {
				continue;
			}
			foreach(Star s in stars){
				if(s.row == r){
					tempList.Add(s);
				}
			}
		}
		return tempList;
	}
	
	public List<Star> FindVerticalStars(Star star) {
		int c = star.column;
		return gameManager.stars[c];
	}
	
	public List<Star> FindRandomStars(Star star) {
		List<Star> tempList = new List<Star> ();
		tempList.Add (star);
		// Collects the given tile plus five other distinct tiles, or every tile on a smaller board.
		int total = 0;
		gameManager.stars.ForEach(column => total += column.Count);
		while (true) {
			int randomC = Random.Range(0,gameManager.stars.Count);
			int randomR = Random.Range(0,gameManager.stars[randomC].Count);
			if(!tempList.Contains(gameManager.stars[randomC][randomR])){
				tempList.Add(gameManager.stars[randomC][randomR]);
			}
			if(tempList.Count == Mathf.Min(6, total)){
				break;
			}
		}
		return tempList;
	}
	
	/// <summary>
	/// Each pass expands the first special tile in the input that is not yet in temp and merges its
	/// area, without duplicates. The loop stops on a pass that finds none. The remaining input
	/// tiles are appended last.
	/// </summary>
	public List<Star> AddSpecialStarToList(List<Star> list) {
		List<Star> temp = new List<Star> ();
		// 直到没有新的特殊星星加入
		while (true) {
			isAdd = false;
			List<Star> newList = new List<Star> ();
			for(int i=0; i<list.Count; i++){
				if(list[i].type.Equals("horizontal") && !temp.Contains(list[i])){
					newList = FindHorizontalStars(list[i]);
					isAdd = true;
					break;
				}else if(list[i].type.Equals("vertical") && !temp.Contains(list[i])){
					newList = FindVerticalStars(list[i]);
					isAdd = true;
					break;
				}else if(list[i].type.Equals("random") && !temp.Contains(list[i])){
					newList = FindRandomStars(list[i]);
					isAdd = true;
					break;
				}
			}
			if(isAdd){
				// Tells GameManager the clear included a special expansion.
				gameManager.isSpecialClear = true;
				newList.ForEach(s => {
					if(!temp.Contains(s)){
						temp.Add(s);
					}
				});
			}else{
				break;
			}
		}
		list.ForEach (s => {
			if(!temp.Contains(s)){
				temp.Add (s);
			}
		});
		return temp;
	}

	public void RefreshSpecialStarByClear(int count) {
		if(count < 10){
			return;
		}
		int totalCount = 0;
		List<Star> list = new List<Star> ();
		// Worked thresholds: clears of 10–17 tiles add 1 special, 18–27 add 2, 28–39 add 3, and 40
		// or more add 4. A clear of 25 adds 2.
		if(count >= 10 && count < 18){
			totalCount = 1;
		}else if(count >=18 && count < 28){
			totalCount = 2;
		}else if(count >=28 && count < 40){
			totalCount = 3;
		}else if(count >= 40){
			totalCount = 4;
		}
		while (true) {
			int randomC = Random.Range(0,gameManager.stars.Count);
			int randomR = Random.Range(0,gameManager.stars[randomC].Count);
			// Only distinct tiles whose type contains "normal" are converted, each getting a
			// colour from 1 to 5 and a random special type.
			if(! list.Contains(gameManager.stars[randomC][randomR]) && gameManager.stars[randomC][randomR].type.Contains("normal")){
				list.Add(gameManager.stars[randomC][randomR]);
				gameManager.stars[randomC][randomR].color = Random.Range (1,6);
				gameManager.stars[randomC][randomR].type = RandomSpecialStarType();
				StartCoroutine(RefreshAnimation(gameManager.stars[randomC][randomR]));
			}
			if(list.Count == totalCount){
				break;
			}
		}
	}
	
	public void RefreshSpecialStarByTime() {
		while (true) {
			int randomC = Random.Range(0,gameManager.stars.Count);
			int randomR = Random.Range(0,gameManager.stars[randomC].Count);
			if(gameManager.stars[randomC][randomR].type.Contains("normal")){
				gameManager.stars[randomC][randomR].color = Random.Range (1,6);
				gameManager.stars[randomC][randomR].type = RandomSpecialStarType();
				StartCoroutine(RefreshAnimation(gameManager.stars[randomC][randomR]));
				break;
			}
		}
	}
	
	public string RandomSpecialStarType() {
		// Integer Range excludes 7, giving six equally likely types.
		int i = Random.Range(1,7);
		string s = string.Empty;
		switch (i) {
		case 1:
			s = "coin";
			break;
		case 2:
			s = "diamond";
			break;
		case 3:
			s = "time";
			break;
		case 4:
			s = "horizontal";
			break;
		case 5:
			s = "vertical";
			break;
		case 6:
			s = "random";
			break;
		}
		return s;
	}
	
	public IEnumerator RefreshAnimation(Star star) {
		effectManager.mask.enabled = true;
		// Raised above the depth 10 used afterwards, so the flipping tile draws over its
		// neighbours.
		star.GetComponent<UISprite> ().depth = 11;
		star.animation.Play ();
		GameAudioManager.PlayerAudio ("Transformation");
		GameObject trans = Instantiate (effectManager.transformation_particle) as GameObject;        	//生成爆炸
		trans.transform.parent = gameManager.cubes;
		trans.transform.position = star.transform.position;
		yield return new WaitForSeconds(0.25f);
		// The sprite swaps halfway through, e.g. a vertical tile of colour 3 becomes
		// "cube_vertical_3".
		star.GetComponent<UISprite> ().spriteName = "cube_" + star.type + "_" + star.color.ToString();
		yield return new WaitForSeconds(0.25f);
		star.GetComponent<UISprite> ().depth = 10;
		effectManager.mask.enabled = false;
	}
}
