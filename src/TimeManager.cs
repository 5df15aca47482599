/*
 * Runs the heart counter inside the game scene, with the same PlayerPrefs keys and 300-second
 * refill as the main menu, and gates retrying and moving on. Start seeds defaults, InitHeart
 * catches up on time spent away, and TimePassing ticks the countdown each second unless the game
 * is paused. CheckHeart spends 5 hearts and restarts the time mode once the spend is stored; with
 * too few hearts it opens the purchase panel, which pauses the game until closed. The gift panel
 * either activates the game, granting coins and starting the next level, or, closed unactivated,
 * loads scene 0.
 */
using UnityEngine;
using System;
using System.Collections;

public class TimeManager : MonoBehaviour
{
    #region init data
    public GameManager gameManager;
    public MainGameUIManager uiManager;
    public EffectManager effectManager;
    public ResultPanelManager resultPanelManager;

    public GameObject heart;

    public GameObject buyHeart;

    public GameObject gift;

    public UILabel heartCountLabel;

    public UILabel timeLabel;

    public GameObject removeHeart;

    /// <summary>
    /// In-memory count, written back to PlayerPrefs only when a spend's tween ends.
    /// </summary>
    private int heartCount;

    private long lastFreeHeart;

    private int lastTime;

    public AnimationCurve scaleCurve = new AnimationCurve(new Keyframe(0, 0, 0, 0), new Keyframe(1, 1, 1, 1));
    #endregion

    private void Start()
    {
        // First-run defaults, so InitHeart always has values to parse.
        if (!PlayerPrefs.HasKey("heart"))
        {
            PlayerPrefs.SetInt("heart", 30);
        }

        if (!PlayerPrefs.HasKey("lastFreeHeart"))
        {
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
        // Elapsed seconds are counted since the last spend or count. Refill fully when enough time
        // has passed for every missing heart, or when the clock went backwards. Example: 10 hearts
        // with 200 s left on the countdown need 200 + 19 × 300 = 5900 s. A count above 30 also
        // lands here and is set back to 30.
        if ((now - lastFreeHeart) >= (29 - PlayerPrefs.GetInt("heart")) * 300 + PlayerPrefs.GetInt("lastTime") || (now - lastFreeHeart) < 0)
        {
            PlayerPrefs.SetInt("heart", 30);
            PlayerPrefs.SetInt("lastTime", 300);
        }
        else if ((now - lastFreeHeart) < (30 - PlayerPrefs.GetInt("heart")) * 300)
        {
            // Example: 25 hearts, 100 s left and 700 s elapsed give 25 + 2 = 27 here; the
            // remainder 100 uses up all 100 s left, so the check below adds a 28th heart and
            // restarts at 300.
            PlayerPrefs.SetInt("heart", PlayerPrefs.GetInt("heart") + (int)((now - lastFreeHeart) / 300));
            if ((PlayerPrefs.GetInt("lastTime") - (int)((now - lastFreeHeart) % 300)) > 0)
            {
                PlayerPrefs.SetInt("lastTime", (PlayerPrefs.GetInt("lastTime") - (int)((now - lastFreeHeart) % 300)));
            }
            else
            {
                // The countdown ran out within the remainder: one more heart, and the rest of the
                // remainder runs off the next countdown.
                PlayerPrefs.SetInt("heart", PlayerPrefs.GetInt("heart") + 1);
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
        while (true)
        {
            yield return new WaitForSeconds(1);
            // While isPause is set the in-memory countdown freezes; that time is only counted
            // later, when InitHeart measures from the clock.
            if (heartCount < 30 && !uiManager.isPause)
            {
                lastTime -= 1;
                timeLabel.text = TimeParse(lastTime);
                if (lastTime == 0)
                {
                    lastTime = 300;
                    heartCount += 1;
                    heartCountLabel.text = heartCount.ToString();
                }
            }
        }
    }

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
        GameAudioManager.PlayerAudio("Button");
        if (heartCount >= 5)
        {
            // Deducted at once; PlayerPrefs follow when the marker tween finishes.
            heartCount -= 5;
            heartCountLabel.text = heartCount.ToString();
            GameObject removeHeartLabel = NGUITools.AddChild(heart, removeHeart);
            TweenPosition tp = TweenPosition.Begin(removeHeartLabel, 0.35f);
            tp.from = new Vector3(-235, 400, 0);
            tp.to = new Vector3(-235, 375, 0);
            tp.method = UITweener.Method.EaseInOut;
            tp.AddOnFinished(new EventDelegate.Callback(() =>
            {
                Destroy(removeHeartLabel);
                // Count, now and the running countdown are stored together so the next InitHeart
                // measures from this spend; only then does the time mode restart.
                PlayerPrefs.SetInt("heart", heartCount);
                PlayerPrefs.SetString("lastFreeHeart", (DateTime.Now.Ticks / 10000000).ToString());
                PlayerPrefs.SetInt("lastTime", lastTime);
                uiManager.RestartTimeMode();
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
        // Pausing also halts TimePassing's countdown until CloseBuyHeart clears it.
        uiManager.isPause = true;
        TweenScale tf = TweenScale.Begin(buyHeart, 0.35f);
        tf.from = Vector3.zero;
        tf.to = Vector3.one;
        tf.method = UITweener.Method.EaseInOut;
        tf.ignoreTimeScale = true;
        tf.animationCurve = scaleCurve;
        tf.onFinished.Clear();
        effectManager.mask.enabled = true;
    }

    public void CloseBuyHeart()
    {
        GameAudioManager.PlayerAudio("Button");
        uiManager.isPause = false;
        TweenScale tf = TweenScale.Begin(buyHeart, 0.35f);
        tf.from = Vector3.one;
        tf.to = Vector3.zero;
        tf.ignoreTimeScale = true;
        tf.animationCurve = new AnimationCurve(new Keyframe(0, 0, 0, 0), new Keyframe(1, 1, 1, 1));
        tf.onFinished.Clear();
        tf.AddOnFinished(new EventDelegate.Callback(() =>
        {
            effectManager.mask.enabled = false;
            // Refreshed from PlayerPrefs, so it shows the stored count rather than heartCount.
            heartCountLabel.text = PlayerPrefs.GetInt("heart").ToString();
        }));
    }

    public void OpenGift()
    {
        GameAudioManager.PlayerAudio("Button");
        TweenScale tf = TweenScale.Begin(gift, 0.35f);
        tf.from = Vector3.zero;
        tf.to = Vector3.one;
        tf.method = UITweener.Method.EaseInOut;
        tf.ignoreTimeScale = true;
        tf.animationCurve = scaleCurve;
        tf.onFinished.Clear();
        effectManager.mask.enabled = true;
    }

    public void ActiveGame()
    {
        // Activation flag read by HeartCtrl.CheckHeart and by CloseGift; 2000 coins are added to
        // the stored balance.
        PlayerPrefs.SetInt("isActive", 1);
        PlayerPrefs.SetInt("coin", PlayerPrefs.GetInt("coin") + 2000);
        // CloseGift then sees isActive = 1 and goes on to the next level.
        CloseGift();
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
        tf.AddOnFinished(new EventDelegate.Callback(() =>
        {
            effectManager.mask.enabled = false;
            // Still not activated: loadLevel is reset to 0 and scene 0 of the build is loaded.
            if(PlayerPrefs.GetInt("isActive") == 0)
            {
                PlayerPrefs.SetInt("loadLevel", 0);
                Application.LoadLevel(0);
            }
            else
            {
                StartCoroutine(NextLevel());
            }
        }));
    }

    /// <summary>
    /// 进入下一关
    /// </summary>
    public IEnumerator NextLevel()
    {
        // Waits out the 0.35 s close tween; unlike that tween, this wait follows Time.timeScale.
        yield return new WaitForSeconds(0.35f);
        // Target: floor(500 × level^1.55), rounded down to a multiple of 1000, plus 1000 per
        // level. Level 2: ≈1464 → 1000 + 2000 = 3000; level 10: ≈17741 → 17000 + 10000 = 27000.
        int x = Mathf.FloorToInt(500 * Mathf.Pow(PlayerPrefs.GetInt("level"), 1.55f));
        int targetScore = x - x % 1000 + PlayerPrefs.GetInt("level") * 1000;
        uiManager.InitUI();
        // The board is filled only after the start animation completes; the star animation then
        // runs without being awaited.
        yield return StartCoroutine(effectManager.NormalModeStartAnimation(PlayerPrefs.GetInt("level"), targetScore));
        gameManager.InitCubes();
        StartCoroutine(effectManager.StarStartAnimation());
    }
}
