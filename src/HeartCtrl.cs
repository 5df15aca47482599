/*
 * Keeps a stamina count of up to 30 hearts on the main menu, where one heart comes back every 300
 * seconds and starting a game costs 5. Start seeds defaults, InitHeart works out from the stored
 * timestamp how many hearts came back while the game was closed, and TimePassing then ticks the
 * countdown once a second in memory. The PlayerPrefs keys heart, lastFreeHeart and lastTime are
 * rewritten together when hearts are spent, and TimeManager uses the same keys.
 */
using UnityEngine;
using System.Collections;
using System;

public class HeartCtrl : MonoBehaviour
{
    #region init data
    public MainMenuUIManager uiManager;

    public GameObject heart;
    
    public GameObject buyHeart;

    public GameObject gift;

    public UILabel heartCountLabel;

    public UILabel timeLabel;

    public GameObject removeHeart;

    /// <summary>
    /// In-memory count: TimePassing raises it and CheckHeart lowers it, and it reaches PlayerPrefs
    /// only when CheckHeart's tween ends.
    /// </summary>
    private int heartCount;

    private long lastFreeHeart;

    /// <summary>
    /// Seconds left until the next heart; TimePassing wraps it from 0 back to 300.
    /// </summary>
    private int lastTime;

    public AnimationCurve scaleCurve = new AnimationCurve(new Keyframe(0, 0, 0, 0), new Keyframe(1, 1, 1, 1));
    #endregion

    private void Start()
    {
        // First run: full hearts, a fresh timestamp and a full countdown, so InitHeart always has
        // values to parse.
        if(!PlayerPrefs.HasKey("heart"))
        {
            PlayerPrefs.SetInt("heart", 30);
        }

        if (!PlayerPrefs.HasKey("lastFreeHeart"))
        {
            // Ticks count 100-ns steps, so dividing by 10,000,000 gives the whole seconds every
            // elapsed-time sum here uses.
            PlayerPrefs.SetString("lastFreeHeart", (DateTime.Now.Ticks / 10000000).ToString());
        }

        if (!PlayerPrefs.HasKey("lastTime"))
        {
            PlayerPrefs.SetInt("lastTime", 300);
        }

        InitHeart();

        StartCoroutine(TimePassing());
    }
    
    /// <summary>
    /// 计算体力与时间
    /// </summary>
    public void InitHeart()
    {
        long now = DateTime.Now.Ticks / 10000000;
        lastFreeHeart = long.Parse(PlayerPrefs.GetString("lastFreeHeart"));
        // Full hearts: nothing to catch up, so the countdown just restarts at 300 and
        // lastFreeHeart is left as it was.
        if(PlayerPrefs.GetInt("heart") >= 30)
        {
            PlayerPrefs.SetInt("lastTime", 300);
        }
        else if((now - lastFreeHeart) >= (29 - PlayerPrefs.GetInt("heart")) * 300 + PlayerPrefs.GetInt("lastTime") || (now - lastFreeHeart) < 0)
        {
            // Enough time for every missing heart, or the clock went backwards: refill to 30.
            // Example: 25 hearts with 100 s left need 100 + 4 × 300 = 1300 s.
            PlayerPrefs.SetInt("heart", 30);
            PlayerPrefs.SetInt("lastTime", 300);
        }
        else if((now - lastFreeHeart) < (30 - PlayerPrefs.GetInt("heart")) * 300)
        {
            // Each full 300 s adds a heart and the remainder comes off the countdown. Example: 10
            // hearts, 200 s left and 1000 s elapsed give 10 + 3 = 13 hearts and 200 − 100 = 100 s
            // left.
            PlayerPrefs.SetInt("heart", PlayerPrefs.GetInt("heart") + (int)((now - lastFreeHeart) / 300));
            if((PlayerPrefs.GetInt("lastTime") - (int)((now - lastFreeHeart) % 300)) > 0)
            {
                PlayerPrefs.SetInt("lastTime", (PlayerPrefs.GetInt("lastTime") - (int)((now - lastFreeHeart) % 300)));
            }
            else
            {
                // The countdown ran out within the remainder: one more heart, and the rest of the
                // remainder runs off the next countdown.
                PlayerPrefs.SetInt("heart", PlayerPrefs.GetInt("heart") + 1);
                // Example: 10 hearts, 50 s left and 400 s elapsed: 400 / 300 adds one, the
                // remainder 100 overruns the 50, so 12 hearts and 50 − 100 + 300 = 250 s left.
                PlayerPrefs.SetInt("lastTime", (PlayerPrefs.GetInt("lastTime") - (int)((now - lastFreeHeart) % 300) + 300));
            }
            // The stored count now includes this time, so the next count starts from here.
            PlayerPrefs.SetString("lastFreeHeart", now.ToString());
        }
        heartCount = PlayerPrefs.GetInt("heart");
        lastTime = PlayerPrefs.GetInt("lastTime");
        heartCountLabel.text = heartCount.ToString();
        timeLabel.text = TimeParse(lastTime);
    }

    public IEnumerator TimePassing()
    {
        while(true)
        {
            yield return new WaitForSeconds(1);
            // The countdown halts at 30; that count is only reached on a wrap that has just reset
            // lastTime to 300.
            if(heartCount < 30)
            {
                lastTime -= 1;
                timeLabel.text = TimeParse(lastTime);
                if(lastTime == 0)
                {
                    lastTime = 300;
                    heartCount += 1;
                    heartCountLabel.text = heartCount.ToString();
                }
            }
        }
    }

    /// <summary>
    /// Minutes always get a leading 0, which gives two digits across the 0–300 range used here; 125
    /// gives "02:05" and 300 gives "05:00".
    /// </summary>
    public string TimeParse(int time)
    {
        string minute = string.Format("0{0}", (time / 60).ToString());
        string second = (time % 60) >= 10 ? (time % 60).ToString() : string.Format("0{0}", (time % 60).ToString());
        return string.Format("{0}:{1}", minute, second);
    }

    /// <summary>
    /// 开始游戏时点击体力按钮进行的体力操作
    /// </summary>
    public void CheckHeart()
    {
        // Until isActive is 1, which TimeManager.ActiveGame sets, this button opens the gift panel
        // instead of spending hearts.
        if(PlayerPrefs.GetInt("isActive") == 0)
        {
            OpenGift();
        }
        else if (heartCount >= 5)
        {
            // Deducted at once so the label and the coroutine see it; the stored values follow
            // after the tween.
            heartCount -= 5;
            heartCountLabel.text = heartCount.ToString();
            GameObject removeHeartLabel = NGUITools.AddChild(heart, removeHeart);
            TweenPosition tp = TweenPosition.Begin(removeHeartLabel, 0.35f);
            tp.from = new Vector3(-235, 400, 0);
            tp.to = new Vector3(-235, 375, 0);
            tp.method = UITweener.Method.EaseInOut;
            tp.AddOnFinished(new EventDelegate.Callback(() => {
                Destroy(removeHeartLabel);
                // The reduced count, the running countdown and now are stored together so the next
                // InitHeart counts from this spend; only then is TimeMode entered.
                PlayerPrefs.SetInt("heart", heartCount);
                PlayerPrefs.SetString("lastFreeHeart", (DateTime.Now.Ticks / 10000000).ToString());
                PlayerPrefs.SetInt("lastTime", lastTime);
                uiManager.TimeMode();
            }));
            
            TweenAlpha tempTA = TweenAlpha.Begin(removeHeartLabel, 0.35f);
            tempTA.from = 1;
            tempTA.to = 0;
        }
        else
        {
            OpenBuyHeart();
        }
    }

    public void OpenBuyHeart()
    {
        GameAudioManager.PlayerAudio("Button");
        TweenScale tf = TweenScale.Begin(buyHeart, 0.35f);
        tf.from = Vector3.zero;
        tf.to = Vector3.one;
        tf.method = UITweener.Method.EaseInOut;
        tf.ignoreTimeScale = true;
        tf.animationCurve = scaleCurve;
        // Begin may hand back the tweener left on the panel by the last close, so that close's
        // callback, which hides the mask, is cleared here.
        tf.onFinished.Clear();
        NGUITools.SetActive(uiManager.bgMask, true);
    }

    public void CloseBuyHeart()
    {
        GameAudioManager.PlayerAudio("Button");
        TweenScale tf = TweenScale.Begin(buyHeart, 0.35f);
        tf.from = Vector3.one;
        tf.to = Vector3.zero;
        tf.ignoreTimeScale = true;
        tf.animationCurve = new AnimationCurve(new Keyframe(0, 0, 0, 0), new Keyframe(1, 1, 1, 1));
        tf.onFinished.Clear();
        tf.AddOnFinished(new EventDelegate.Callback(() => {
            NGUITools.SetActive(uiManager.bgMask, false);
            // Shows the stored count, which can differ from heartCount after ticks since the last
            // spend.
            heartCountLabel.text = PlayerPrefs.GetInt("heart").ToString();
        }));
    }

    public void OpenGift()
    {
        ShopManager.curScene = 1;
        GameAudioManager.PlayerAudio("Button");
        TweenScale tf = TweenScale.Begin(gift, 0.35f);
        tf.from = Vector3.zero;
        tf.to = Vector3.one;
        tf.method = UITweener.Method.EaseInOut;
        tf.ignoreTimeScale = true;
        tf.animationCurve = scaleCurve;
        tf.onFinished.Clear();
        NGUITools.SetActive(uiManager.bgMask, true);
    }

    public void CloseGift()
    {
        GameAudioManager.PlayerAudio("Button");
        TweenScale tf = TweenScale.Begin(gift, 0.35f);
        tf.from = Vector3.one;
        tf.to = Vector3.zero;
        tf.method = UITweener.Method.EaseInOut;
        tf.ignoreTimeScale = true;
        tf.animationCurve = new AnimationCurve(new Keyframe(0, 0, 0, 0), new Keyframe(1, 1, 1, 1));
        tf.onFinished.Clear();
        tf.AddOnFinished(new EventDelegate.Callback(() => {
            NGUITools.SetActive(uiManager.bgMask, false);
            if (PlayerPrefs.GetInt("isActive") == 0)
            {
                NGUITools.SetActive(uiManager.giftButton.gameObject, true);
            }
            else
            {
                NGUITools.SetActive(uiManager.giftButton.gameObject, false);
            }
        }));
    }
}
