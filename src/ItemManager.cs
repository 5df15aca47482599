/*
 * Runs three paid power-ups on the star grid: recoloring one star, a 3x3 blast, and a cross-shaped
 * spread. Transformation, Boom and Derive are toggles. Each checks the PlayerPrefs "coin" balance,
 * clears the selection in GameManager and flips its own flag and button sprites while turning the
 * other modes off. After any toggle that passes the coin check, at most one of isTransform, isBoom
 * and isDerive is true. Coins are only taken when an effect actually runs in ChooseType,
 * BoomEffect or DeriveEffect, which also mirror the new balance into uiManager. Recoloring takes
 * two calls: TransformationEffect stores the star id and opens a color picker, then ChooseType
 * applies the picked color.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


/// <summary>
/// 道具管理器
/// </summary>
public class ItemManager : MonoBehaviour{
  public GameManager gameManager;
  public EffectManager effectManager;
  public MainGameUIManager uiManager;
  public GameObject item1Effect;        //道具1效果动画
  public GameObject mask;               //遮罩
  public UIButton transformationButton; //道具1按钮
  public UIButton boomButton;           //道具2按钮
  public UIButton deriveButton;         //道具3按钮
  /// <summary>
  /// Indexed 0, 1 and 2 for the three power-ups, so it needs at least three entries.
  /// </summary>
  public UISprite[] cancle;             //取消道具按钮

  /// <summary>
  /// Set by the toggle methods and cleared again once the matching effect has finished.
  /// </summary>
  public bool isTransform;              //是否使用道具1
  public bool isBoom;                   //是否使用道具2
  public bool isDerive;                 //是否使用道具3

  /// <summary>
  /// Each cost is checked against the stored coin balance before a mode can be toggled, and
  /// subtracted when the effect runs.
  /// </summary>
  public int item1Cost;                 //道具1花费
  public int item2Cost;                 //道具2花费
  public int item3Cost;                 //道具3花费

  /// <summary>
  /// Holds the most recent scale tween started on item1Effect; it is overwritten on every open or
  /// close.
  /// </summary>
  private TweenScale scale;             //动画缩放组件

  /// <summary>
  /// 道具1其它星星选择的类型
  /// </summary>
  public int transformType;
  
  /// <summary>
  /// 转换的星星
  /// </summary>
  private int tempId;                             
  
  /// <summary>
  /// 星星爆炸选择的元素
  /// </summary>
  private List<Star> boomList;

  /// <summary>
  /// 靠近中心的星星的关系链
  /// </summary>
  private List<Star> nearDeriveList;

  /// <summary>
  /// 远离中心的星星的关系链
  /// </summary>
  private List<Star> farDeriveList;

  /// <summary>
  /// 动画曲线
  /// </summary>
  public AnimationCurve curve = new AnimationCurve(new Keyframe(0f, 0f, 0f, 0f), new Keyframe(1f, 1f, 1f, 1f));

  /// <summary>
  /// 使用道具1
  /// </summary>
  public void Transformation()
  {
    // The button sound plays before the coin check, so it is heard even when the toggle is
    // refused.
    GameAudioManager.PlayerAudio("Button");//播放按钮音效
    //如果金币不足
    if(PlayerPrefs.GetInt("coin") < item1Cost)
      return;

    // The selection is cleared on every toggle, so a half-made normal selection never carries into
    // a power-up.
    gameManager.ResetSelectedStars();//重置选择的元素

    //如果使用道具1
    if(isTransform) {
      // Turning the mode off also shrinks the color picker from full size to zero over 0.15 s and
      // hides the mask, in case the picker was already open.
      isTransform = false;
      //修改成未激活样式
      transformationButton.normalSprite = "item_1(light)";
      transformationButton.hoverSprite = "item_1(light)";
      //关闭取消按钮
      NGUITools.SetActive(cancle[0].gameObject, false);
      scale = UITweener.Begin<TweenScale>(item1Effect, 0.15f);
      scale.from = Vector3.one;
      scale.to = Vector3.zero;
      scale.method = UITweener.Method.EaseInOut;
      //关闭遮罩
      NGUITools.SetActive(mask, false);
    }

    //如果没有使用道具1
    else {
      // Turning the mode on only arms it; the picker itself opens later, in TransformationEffect.
      isTransform = true;
      //修改成激活样式
      transformationButton.normalSprite = "item_1(dark)";
      transformationButton.hoverSprite = "item_1(dark)";
      //打开取消按钮
      NGUITools.SetActive(cancle[0].gameObject, true);
    }

    // Both other modes are cleared whichever way this mode was toggled.
    isBoom = false;
    //修改成未激活样式
    boomButton.normalSprite = "item_2(light)";
    boomButton.hoverSprite = "item_2(light)";
    //关闭取消按钮
    NGUITools.SetActive(cancle[1].gameObject, false);

    isDerive = false;
    //修改成未激活样式
    deriveButton.normalSprite = "item_3(light)";
    deriveButton.hoverSprite = "item_3(light)";
    //关闭取消按钮
    NGUITools.SetActive(cancle[2].gameObject, false);
  }


  /// <summary>
  /// 选择转换的类型
  /// </summary>
  /// <param name="obj"></param>
  public void ChooseType(GameObject obj)
  {
    // Closes the picker with the same 0.15 s shrink used when the mode is cancelled.
    scale = UITweener.Begin<TweenScale>(item1Effect, 0.15f);//关闭效果动画
    scale.from = Vector3.one;
    scale.to = Vector3.zero;
    scale.method = UITweener.Method.EaseInOut;
    NGUITools.SetActive(mask, false);//遮罩
    // Resolves the id saved by TransformationEffect into a position; element 0 is used as the
    // column and element 1 as the row.
    List<int> columnRow = gameManager.CalcSelectedStarColumn(tempId);
    // Takes the last character of the clicked sprite's name as the color digit. For example,
    // "cube_normal_3" gives 3, which matches the names set in TransformationEffect. int.Parse
    // throws if that character is not a digit.
    transformType = int.Parse(obj.GetComponent<UISprite>().spriteName.Substring(obj.GetComponent<UISprite>().spriteName.Length - 1, 1));
    // Only the color value changes here; the visual change is handed to the animation started
    // below.
    gameManager.stars[columnRow[0]][columnRow[1]].color = transformType;
    GameAudioManager.PlayerAudio("Transformation");//播放音效

    // The cost is deducted without re-checking the balance. curCoin and the label copy the stored
    // value, while tempCoin is lowered by the cost.
    PlayerPrefs.SetInt("coin", PlayerPrefs.GetInt("coin") - item1Cost);//更新金币
    uiManager.curCoin = PlayerPrefs.GetInt("coin");
    uiManager.tempCoin -= item1Cost;
    uiManager.coin.text = PlayerPrefs.GetInt("coin").ToString();

    StartCoroutine(effectManager.TransformationAnimation(gameManager.stars[columnRow[0]][columnRow[1]]));
    // Clears the chosen type and the mode, so the next tap on the board is handled as a normal
    // selection.
    transformType = 0;
    isTransform = false;

    transformationButton.normalSprite = "item_1(light)";
    transformationButton.hoverSprite = "item_1(light)";
    NGUITools.SetActive(cancle[0].gameObject, false);
  }

  /// <summary>
  /// 开启道具1效果
  /// </summary>
  public void TransformationEffect(int id, Star star)
  {
    // Saved for ChooseType, which runs later when a color is clicked.
    tempId = id;//保存改变星星的Id
    // Removing the star's own color leaves four choices. For example, color 2 gives [1, 3, 4, 5].
    // A color outside 1..5 removes nothing.
    List<int> colors = new List<int>() { 1, 2, 3, 4, 5 };
    colors.Remove(star.color);

    NGUITools.SetActive(item1Effect, true);//开启效果动画
    UISprite[] btns = item1Effect.GetComponentsInChildren<UISprite>();
    // Each picker button gets one remaining color in order, with the color as the last character
    // of its sprite name, which is what ChooseType parses.
    for(int i = 0; i < btns.Length; i ++) {
      btns[i].spriteName = "cube_normal_" + colors[i].ToString();
      btns[i].GetComponent<UIButton>().normalSprite = "cube_normal_" + colors[i].ToString();
    }

    // Grows the picker from zero to full size over 0.5 s, using the custom curve.
    scale = UITweener.Begin<TweenScale>(item1Effect, 0.5f);//启动动画
    scale.from = Vector3.zero;
    scale.to = Vector3.one;
    scale.method = UITweener.Method.EaseInOut;
    scale.animationCurve = curve;

    NGUITools.SetActive(mask, true);//打开遮罩
  }

  /// <summary>
  /// 用爆炸模式消除
  /// </summary>
  public void Boom()
  {
    // Same coin gate as Transformation; the sound plays even when coins are short.
    GameAudioManager.PlayerAudio("Button");//播放按钮音效
    if(PlayerPrefs.GetInt("coin") < item2Cost)
      return;

    // Re-enables the other two power-up buttons.
    transformationButton.isEnabled = true;
    deriveButton.isEnabled = true;
    gameManager.ResetSelectedStars();//重置选择的元素

    //设置道具状态
    isTransform = false;
    transformationButton.normalSprite = "item_1(light)";
    transformationButton.hoverSprite = "item_1(light)";
    NGUITools.SetActive(cancle[0].gameObject, false);

    // Toggles blast mode; the coins are only spent when BoomEffect runs.
    if(isBoom) {
      isBoom = false;
      boomButton.normalSprite = "item_2(light)";
      boomButton.hoverSprite = "item_2(light)";
      NGUITools.SetActive(cancle[1].gameObject, false);
    }

    else {
      isBoom = true;
      boomButton.normalSprite = "item_2(dark)";
      boomButton.hoverSprite = "item_2(dark)";
      NGUITools.SetActive(cancle[1].gameObject, true);
    }

    isDerive = false;
    deriveButton.normalSprite = "item_3(light)";
    deriveButton.hoverSprite = "item_3(light)";
    NGUITools.SetActive(cancle[2].gameObject, false);
  }

  /// <summary>
  /// 爆炸区域
  /// </summary>
  /// <param name="star">选中的星星</param>
  public void GetBoomList(Star star)
  {
    // Collects up to nine stars in the 3x3 block around the star, row r+1 first, then r, then r-1,
    // each row ordered column c-1, c, c+1. Columns can hold different numbers of stars, so every
    // neighbor is checked against its own column's count. Example: the star at column 0, row 0, in
    // a grid with two or more columns of two or more stars, gives [0][1], [1][1], [0][0], [1][0].
    boomList = new List<Star>();
    int c = star.column;
    int r = star.row;

    if(c - 1 >= 0 && r + 1 <= gameManager.stars[c - 1].Count - 1) 
      boomList.Add(gameManager.stars[c - 1][r + 1]);

    if(r + 1 <= gameManager.stars[c].Count - 1)
      boomList.Add(gameManager.stars[c][r + 1]);

    // The right-hand column bound is taken from stars_column.Count, while the row bound comes from
    // the stars list of that column.
    if(c + 1 <= gameManager.stars_column.Count - 1 && r + 1 <= gameManager.stars[c + 1].Count - 1) 
      boomList.Add(gameManager.stars[c + 1][r + 1]);

    if(c - 1 >= 0 && r <= gameManager.stars[c - 1].Count - 1)  
      boomList.Add(gameManager.stars[c - 1][r]);

    // The center star is always added, without a check.
    boomList.Add(gameManager.stars[c][r]);
    
    if(c + 1 <= gameManager.stars_column.Count - 1 && r <= gameManager.stars[c + 1].Count - 1) 
      boomList.Add(gameManager.stars[c + 1][r]);

    if(c - 1 >= 0 && r - 1 >= 0 && r - 1 <= gameManager.stars[c - 1].Count - 1) 
      boomList.Add(gameManager.stars[c - 1][r - 1]);

    // r-1 >= 0 is enough here, because the star's own column already holds row r.
    if(r - 1 >= 0) 
      boomList.Add(gameManager.stars[c][r - 1]);

    if(c + 1 <= gameManager.stars_column.Count - 1 && r - 1 >= 0 && r - 1 <= gameManager.stars[c + 1].Count - 1) 
      boomList.Add(gameManager.stars[c + 1][r - 1]);

  }

  /// <summary>
  /// 开启道具2效果
  /// </summary>
  public IEnumerator BoomEffect(Star star)
  {
    // The sound plays and the coins are deducted before the blast area is worked out or animated.
    GameAudioManager.PlayerAudio("Boom");//播放音效
    PlayerPrefs.SetInt("coin", PlayerPrefs.GetInt("coin") - item2Cost);//更新金币
    uiManager.curCoin = PlayerPrefs.GetInt("coin");
    uiManager.tempCoin -= item2Cost;
    uiManager.coin.text = PlayerPrefs.GetInt("coin").ToString();

    // The effect mask stays enabled for the whole animation and is disabled after it.
    effectManager.mask.enabled = true;
    // Built just before the animation, so it reflects the current grid.
    GetBoomList(star);
    // Waits for BoomAnimation to finish before clearing the mode and restoring the button.
    yield return StartCoroutine(effectManager.BoomAnimation(star, boomList));

    isBoom = false; 
    effectManager.mask.enabled = false;
    boomButton.normalSprite = "item_2(light)";
    boomButton.hoverSprite = "item_2(light)";
    NGUITools.SetActive(cancle[1].gameObject, false);
  }

    /// <summary>
  /// 用衍生模式消除
  /// </summary>
  public void Derive()
  {
    // Same coin gate as the other toggles.
    GameAudioManager.PlayerAudio("Button");//播放按钮音效
    if(PlayerPrefs.GetInt("coin") < item3Cost)
      return;

    transformationButton.isEnabled = true;
    boomButton.isEnabled = true;
    gameManager.ResetSelectedStars();//重置选择的元素
    
    //设置道具状态
    isTransform = false;
    transformationButton.normalSprite = "item_1(light)";
    transformationButton.hoverSprite = "item_1(light)";
    NGUITools.SetActive(cancle[0].gameObject, false);
    isBoom = false;
    boomButton.normalSprite = "item_2(light)";
    boomButton.hoverSprite = "item_2(light)";
    NGUITools.SetActive(cancle[1].gameObject, false);


    if(isDerive) {
      isDerive = false;
      deriveButton.normalSprite = "item_3(light)";
      deriveButton.hoverSprite = "item_3(light)";
      NGUITools.SetActive(cancle[2].gameObject, false);
    }
    else {
      isDerive = true;
      deriveButton.normalSprite = "item_3(dark)";
      deriveButton.hoverSprite = "item_3(dark)";
      NGUITools.SetActive(cancle[2].gameObject, true);
    }

  }

  /// <summary>
  /// 衍生区域
  /// </summary>
  /// <param name="star">选中的星星</param>
  public void GetDeriveList(Star star)
  {
    // near holds a plus shape of radius 1 that includes the center, up to five stars. far holds
    // the four stars two steps away in a straight line, up to four stars. Example: with at least
    // six columns of at least three stars each, the star at column 3, row 0 gives far [3][2],
    // [1][0], [5][0] and near [3][1], [2][0], [3][0], [4][0].
    nearDeriveList = new List<Star>();
    farDeriveList = new List<Star>();
    int c = star.column;
    int r = star.row;

    if(r + 2 <= gameManager.stars[c].Count - 1) farDeriveList.Add(gameManager.stars[c][r + 2]);

    if(c - 2 >= 0 && r <= gameManager.stars[c - 2].Count - 1) farDeriveList.Add(gameManager.stars[c - 2][r]);

    if(c + 2 <= gameManager.stars_column.Count - 1 && r <= gameManager.stars[c + 2].Count - 1) 
      farDeriveList.Add(gameManager.stars[c + 2][r]);

    if(r - 2 >= 0) farDeriveList.Add(gameManager.stars[c][r - 2]);

    if(r + 1 <= gameManager.stars[c].Count - 1) nearDeriveList.Add(gameManager.stars[c][r + 1]);
    
    if(c - 1 >= 0 && r <= gameManager.stars[c - 1].Count - 1) nearDeriveList.Add(gameManager.stars[c - 1][r]);

    // The center star is always included, without a bounds check.
    nearDeriveList.Add(gameManager.stars[c][r]);
    
    if(c + 1 <= gameManager.stars_column.Count - 1 && r <= gameManager.stars[c + 1].Count - 1) 
      nearDeriveList.Add(gameManager.stars[c + 1][r]);

    if(r - 1 >= 0) nearDeriveList.Add(gameManager.stars[c][r - 1]);

  }

  /// <summary>
  /// 开启道具3效果
  /// </summary>
  public IEnumerator DeriveEffect(Star star)
  {
    // Coins are deducted before the spread is computed or animated.
    PlayerPrefs.SetInt("coin", PlayerPrefs.GetInt("coin") - item3Cost);//更新金币
    uiManager.curCoin = PlayerPrefs.GetInt("coin");
    uiManager.tempCoin -= item3Cost;
    uiManager.coin.text = PlayerPrefs.GetInt("coin").ToString();

    effectManager.mask.enabled = true;
    GetDeriveList(star);
    // Holds the tapped star's color while the animation runs; it is reset to 0 afterwards.
    transformType = star.color;
    GameAudioManager.PlayerAudio("Derive");//播放音效
    // Waits for the spread animation to finish before releasing the mask and the button state.
    yield return StartCoroutine(effectManager.DeriveAnimation(nearDeriveList, farDeriveList));

    transformType = 0;
    isDerive = false; 
    effectManager.mask.enabled = false;
    deriveButton.normalSprite = "item_3(light)";
    deriveButton.hoverSprite = "item_3(light)";
    NGUITools.SetActive(cancle[2].gameObject, false);
  }

}
