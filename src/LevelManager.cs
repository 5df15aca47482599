/*
 * Saves the star grid to PlayerPrefs through PlayerPrefsX and restores it, and refills the grid
 * after stars are removed. The grid is stored as four parallel arrays, with index i describing the
 * same star in each. SaveLevel flattens the grid column by column. LoadLevel rebuilds
 * GameManager's lists and creates a new column object each time the saved column value changes.
 * Refilling runs in order: FindRemoveList lists the empty slots of a 10x10 grid as column*10+row,
 * RefreshRemoveStar creates a random star for each slot above its resting place, and
 * StarFallDownAnimation tweens those stars down. ResetStarsId renumbers all stars from 0.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


/// <summary>
/// 关卡管理器
/// </summary>
public class LevelManager : MonoBehaviour {
  public GameManager gameManager;
  public EffectManager effectManager;
  public SpecialStarCtrl specialStarCtrl;

  /// <summary>
  /// 要保存的星星属性
  /// </summary>
  private int[] columns;

  /// <summary>
  /// Parallel to columns: the same index refers to the same star.
  /// </summary>
  private int[] rows;
  
  private int[] colors;

  /// <summary>
  /// Combined with the color to form the sprite name "cube_" + type + "_" + color.
  /// </summary>
  private string[] types;

  /// <summary>
  /// 要销毁的星星
  /// </summary>
  public List<Star> removeStars;

  /// <summary>
  /// 要销毁的星星的编号集合
  /// </summary>
  public List<int> removeStarsId;

  /// <summary>
  /// 曲线动画
  /// </summary>
  public AnimationCurve fallDownCurve = new AnimationCurve(new Keyframe(0f, 0f, 0f, 0f), new Keyframe(1f, 1f, 1f, 1f));//动画曲线

  /// <summary>
  /// 保存当前关卡
  /// </summary>
  public void SaveLevel()
  {
    // The array length is the last star's id plus one. This equals the number of stars only when
    // ids run from 0 upward in grid order, as ResetStarsId leaves them.
    int length = gameManager.stars[gameManager.stars.Count - 1][gameManager.stars[gameManager.stars.Count - 1].Count - 1].id + 1;
    int index = 0;

    //保存星星数据
    columns = new int[length];
    rows = new int[length];
    colors = new int[length];
    types = new string[length];
    // Writes column by column, then row order within each column, so the saved entries stay
    // grouped by column.
    gameManager.stars.ForEach(list => {
      list.ForEach(star => {
        columns[index] = star.column;
        rows[index] = star.row;
        colors[index] = star.color;
        types[index] = star.type;
        index ++;
      });
    });

    // Each array is stored under its own key; all four are read back together by LoadLevel.
    PlayerPrefsX.SetIntArray("columns", columns);
    PlayerPrefsX.SetIntArray("rows", rows);
    PlayerPrefsX.SetIntArray("colors", colors);
    PlayerPrefsX.SetStringArray("types", types);
  }

  /// <summary>
  /// 加载当前关卡
  /// </summary>
  public void LoadLevel()
  {
    // Starting at -1 makes the first saved entry open a column.
    int lastColumn = -1;//上一个列
    columns = PlayerPrefsX.GetIntArray("columns");
    rows = PlayerPrefsX.GetIntArray("rows");
    colors = PlayerPrefsX.GetIntArray("colors");
    types = PlayerPrefsX.GetStringArray("types");

    gameManager.stars = new List<List<Star>>();
    gameManager.stars_pos = new List<List<Vector3>>();

    gameManager.stars_column = new List<Column>();
    gameManager.stars_column_pos = new List<Vector3>();  

    GameObject star;//星星的GameObject
    GameObject col;//列的GameObject
    for(int i = 0; i < columns.Length; i ++) {
      //若是新的一列
      if(columns[i] != lastColumn) {
        gameManager.stars.Add(new List<Star>());
        gameManager.stars_pos.Add(new List<Vector3>());

        col = Instantiate(gameManager.column) as GameObject;
        col.transform.parent = gameManager.cubes;
        col.transform.localScale = new Vector3(1, 1, 1);
        col.GetComponent<Column>().id = columns[i];
        col.GetComponent<Column>().column = columns[i];
        gameManager.stars_column.Add(col.GetComponent<Column>());
        // Columns are spaced 61 units apart horizontally, and stars 60 units apart vertically
        // within a column.
        col.transform.localPosition = new Vector3(columns[i] * 61, 0, 0);
        gameManager.stars_column_pos.Add(col.transform.localPosition);

        lastColumn = columns[i];
      }

      star = Instantiate(gameManager.cube) as GameObject;
      star.transform.parent = gameManager.stars_column[gameManager.stars_column.Count - 1].transform;
      star.transform.localScale = Vector3.one;

      // The id is the array index, so loaded ids are contiguous from 0.
      star.GetComponent<Star>().id = i;
      star.GetComponent<Star>().column = columns[i];
      star.GetComponent<Star>().row = rows[i];
      star.GetComponent<Star>().color = colors[i];
      star.GetComponent<Star>().type = types[i];

      star.GetComponent<UISprite>().spriteName = "cube_" + types[i] + "_" + colors[i];
      star.GetComponent<UISprite>().depth = 30;//设置星星深度
      // Clicking a star sends "ClickStar" to the GameManager object along with the star's id.
      star.GetComponent<UIButtonMessage>().target = gameManager.gameObject;//设置星星点击回调函数
      star.GetComponent<UIButtonMessage>().functionName = "ClickStar";//设置星星点击回调函数
      star.GetComponent<UIButtonMessage>().id = i;//设置星星id
      gameManager.stars[gameManager.stars.Count - 1].Add(star.GetComponent<Star>());//保存列表
      star.transform.localPosition = new Vector3(0, rows[i] * 60, 0);
      // The resting position is recorded before the star is moved, so stars_pos holds the targets,
      // not the raised positions.
      gameManager.stars_pos[gameManager.stars_pos.Count - 1].Add(star.transform.localPosition);

      // The star starts 1200 units above its recorded slot.
      star.transform.localPosition = new Vector3(0, rows[i] * 60 + 1200, 0);

    }
  }

  /// <summary>
  /// 寻找要销毁的星星
  /// </summary>
  public void FindRemoveList()
  {
    // Assumes a fixed grid of 10 columns by 10 rows, with each column filled from row 0 up. Every
    // missing column adds all ten of its slots, and a short column adds the slots from its count
    // up to 9. Example: with nine columns where column 2 holds 7 stars, the list gets 27, 28, 29
    // and 90..99.
    removeStarsId = new List<int>();

    //寻找要销毁的星星
    for(int i = 0; i < 10; i ++) {
      if(gameManager.stars.Count - 1 < i) {
        for(int j = 0; j < 10; j ++) {
          removeStarsId.Add(i * 10 + j);
        }
      }
      else if(gameManager.stars[i].Count < 10) {
        for(int j = gameManager.stars[i].Count; j < 10; j ++) {
          removeStarsId.Add(i * 10 + j);
        }
      }
    }
  }

  /// <summary>
  /// 刷新消除的星星
  /// </summary>
  public void RefreshRemoveStar()
  {
    GameObject col;//列的GameObject
    GameObject go;//星星的GameObject
    // New stars get ids that continue after the current last star.
    int tempId = gameManager.stars[gameManager.stars.Count - 1][gameManager.stars[gameManager.stars.Count - 1].Count - 1].id + 1;//消除之前最后一颗星星的编号
    removeStars = new List<Star>();

    //生成需要添加的星星
    removeStarsId.ForEach(i => {
      // A column object is created when the slot's column index is past the existing columns.
      // Slots are listed in ascending order, so columns are appended in sequence.
      if(gameManager.stars_column.Count - 1 < i / 10) {
        gameManager.stars.Add(new List<Star>());

        col = Instantiate(gameManager.column) as GameObject;
        col.transform.parent = gameManager.cubes;
        col.transform.localScale = new Vector3(1, 1, 1);
        col.GetComponent<Column>().id = i / 10;
        col.GetComponent<Column>().column = i / 10;
        gameManager.stars_column.Add(col.GetComponent<Column>());
        col.transform.localPosition = new Vector3((i / 10) * 61, 0, 0);
      }

      go = Instantiate(gameManager.cube) as GameObject;
      // i/10 is the column and i%10 the row. For example, slot 27 goes to column 2, row 7.
      go.transform.parent = gameManager.stars_column[i / 10].transform;
      go.transform.localScale = Vector3.one;

      go.GetComponent<Star>().id = tempId;
      go.GetComponent<Star>().column = i / 10;
      go.GetComponent<Star>().row = i % 10;

      // The integer overload of Random.Range excludes its upper bound, so the color is 1..5.
      go.GetComponent<Star>().color = Random.Range(1, 6); 
      go.GetComponent<Star>().type = RandomRemoveStarType();

      go.GetComponent<UISprite>().spriteName = "cube_" + go.GetComponent<Star>().type + "_" + go.GetComponent<Star>().color;
      go.GetComponent<UISprite>().depth = 30;//设置星星深度
      go.GetComponent<UIButtonMessage>().target = gameManager.gameObject;//设置星星点击回调函数
      go.GetComponent<UIButtonMessage>().functionName = "ClickStar";//设置星星点击回调函数
      go.GetComponent<UIButtonMessage>().id = tempId;//设置星星id
      gameManager.stars[i / 10].Add(go.GetComponent<Star>());//保存列表

      // Starts 1200 units above the slot's resting position, ready to fall.
      go.transform.localPosition = gameManager.stars_pos[i / 10][i % 10] + Vector3.up * 1200;

      tempId ++;

      removeStars.Add(go.GetComponent<Star>());
    });

  }

  /// <summary>
  /// 随机删除星星的类型
  /// </summary>
  public string RandomRemoveStarType()
  {
    // Picks from 1..60: 57 values give "normal", and "coin", "diamond" and "time" each get one
    // value, a 1-in-60 chance each.
    int rate = Random.Range(1, 61);
    string type = string.Empty;
    //内部设置特殊星星到展出概率
    if(rate >= 1 && rate <= 57)
      type = "normal";
    else if(rate == 58)
      type = "coin";
    else if(rate == 59)
      type = "diamond";
    else if(rate >= 60)
      type = "time";
    
    // The branches cover all of 1..60, so the result is never empty.
    return type;
  }

  /// <summary>
  /// 移动星星
  /// </summary>
  public IEnumerator StarFallDownAnimation()
  {
    // The effect mask is enabled while the new stars fall.
    effectManager.mask.enabled = true;
    TweenPosition pos;
    removeStars.ForEach(star => {
      // Each new star tweens over 0.35 s from its raised spot to its slot in stars_pos.
      pos = UITweener.Begin<TweenPosition>(star.gameObject, 0.35f);
      pos.from = star.transform.localPosition;
      pos.to = GameManager.instance.stars_pos[star.column][star.row];
      pos.method = UITweener.Method.EaseInOut;
      pos.delay = 0f;
      pos.animationCurve = fallDownCurve;
    });

    // After 0.25 s, while the 0.35 s tweens are still running, the new stars' depth drops from 30
    // to 10 and the mask is released.
    yield return new WaitForSeconds(0.25f);
    removeStars.ForEach(star => {
      star.GetComponent<UISprite>().depth = 10;
    });

    effectManager.mask.enabled = false;
  }

  /// <summary>
  /// 重置所有星星编号
  /// </summary>
  public void ResetStarsId()
  {
    // Renumbers column by column from 0 and copies each id into the click message, so clicks
    // report the new number. This keeps the last-id-plus-one count in SaveLevel and
    // RefreshRemoveStar correct.
    int tempid = 0;
    gameManager.stars.ForEach(list => {
      list.ForEach(star => {
        star.id = tempid ++;
        star.GetComponent<UIButtonMessage>().id = star.id;
      });
    });
  }
}
