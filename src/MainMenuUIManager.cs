/*
 * Runs the main menu. On Start it seeds missing PlayerPrefs keys, decides whether the gift and
 * continue buttons are usable, and picks a random background. The mode buttons write the mode and
 * progress keys to PlayerPrefs before loading scene 1. Popups open and close with 0.35-second
 * scale tweens. Opening shows a mask at once, while closing hides the mask only when the shrink
 * tween finishes.
 */
using UnityEngine;
using System;

public class MainMenuUIManager : MonoBehaviour
{
    public HeartCtrl heartCtrl;
    public GameObject newGameWaining;
    public GameObject exit;
    public GameObject aboutus;
    public UIButton continueButton;
    public UIButton timeModeButton;
    public UIButton giftButton;
    public GameObject exitMask;
    public GameObject bgMask;
    public UI2DSprite bgCity;

    /// <summary>
    /// Set by OpenExit and cleared only when CloseExit's tween ends; Update checks it so the exit
    /// popup is opened only once per showing.
    /// </summary>
    bool isExit;
    /// <summary>
    /// Rises from 0 at time 0 to 1 at time 1 with a flat start; open tweens use it, while close
    /// tweens build an identical curve of their own.
    /// </summary>
    public AnimationCurve scaleCurve = new AnimationCurve(new Keyframe(0f, 0f, 0f, 0f), new Keyframe(1f, 1f, 1f, 1f));//动画曲线

    void Start()
    {
        InitUI();
    }

    public void InitUI()
    {

        if (!PlayerPrefs.HasKey("rate"))
        {
            PlayerPrefs.SetInt("rate", 1);
        }

        // The gift button stays visible while the gift is unbought; a missing key is stored as 0
        // so it reads the same as unbought.
        if (!PlayerPrefs.HasKey("isActive") || PlayerPrefs.GetInt("isActive") == 0)
        {
            PlayerPrefs.SetInt("isActive", 0);
            NGUITools.SetActive(giftButton.gameObject, true);
        }
        else
        {
            NGUITools.SetActive(giftButton.gameObject, false);
        }

        if (!PlayerPrefs.HasKey("loadLevel"))
        {
            PlayerPrefs.SetInt("loadLevel", 0);
        }

        if (!PlayerPrefs.HasKey("isWinToExit"))
        {
            PlayerPrefs.SetString("isWinToExit", "false");
        }

        // A first run reaches this with loadLevel just set to 0, so Continue starts disabled;
        // nothing in this method enables it again.
        if (PlayerPrefs.GetInt("loadLevel") == 0)
        {
            continueButton.isEnabled = false;
        }

        // The integer Random.Range excludes its upper bound, so this loads one of bg_1 to bg_5.
        bgCity.sprite2D = Resources.Load<Sprite>(string.Format("_Textures/bg_{0}", UnityEngine.Random.Range(1, 6).ToString()));
    }

    void Update()
    {
        //手机返回键
        if (Input.GetKey(KeyCode.Escape) || Input.GetKey(KeyCode.Home) || Input.GetKey(KeyCode.Space))
        {
            // GetKey is true on every frame a key is held, so without the flag OpenExit would
            // restart the open tween each frame.
            if (!isExit)
            {
                OpenExit();
            }
        }
    }

    //新游戏
    public void ConfirmNewGame()
    {
        //如果有存档
        if (PlayerPrefs.GetInt("loadLevel") == 1)
        {
            // A loadLevel of 1 marks a saved game, so the player must confirm before NormalMode
            // overwrites it.
            OpenNewGameWarning();
        }
        else
        {
            NormalMode();
        }
    }

    /// <summary>
    /// Clears the save marker and resets level to 1 and score to 0, then loads scene index 1.
    /// </summary>
    public void NormalMode()
    {
        GameAudioManager.PlayerAudio("Button");
        PlayerPrefs.SetString("mode", "normal");
        PlayerPrefs.SetInt("loadLevel", 0);
        PlayerPrefs.SetInt("level", 1);
        PlayerPrefs.SetInt("curScore", 0);
        Application.LoadLevel(1);
    }

    /// <summary>
    /// Leaves loadLevel and level untouched, so a saved normal game survives a time-mode run; only
    /// score and time reset.
    /// </summary>
    public void TimeMode()
    {
        GameAudioManager.PlayerAudio("Button");
        PlayerPrefs.SetString("mode", "time");
        PlayerPrefs.SetInt("curScore", 0);
        PlayerPrefs.SetFloat("time", 0);

        Application.LoadLevel(1);
    }

    /// <summary>
    /// If isWinToExit is "true", it takes priority: the save marker is cleared and scene 1 still
    /// loads. Otherwise the scene loads only when loadLevel is 1, and any other value just plays
    /// the sound and sets the mode.
    /// </summary>
    public void Continue()
    {
        GameAudioManager.PlayerAudio("Button");
        PlayerPrefs.SetString("mode", "normal");
        //是否为通关存档
        if (PlayerPrefs.GetString("isWinToExit").Equals("true"))
        {
            PlayerPrefs.SetInt("loadLevel", 0);
            Application.LoadLevel(1);
        }
        else if (PlayerPrefs.GetInt("loadLevel") == 1)
        {
            Application.LoadLevel(1);
        }
    }

    public void OpenNewGameWarning()
    {
        GameAudioManager.PlayerAudio("Button");

        TweenScale tween = UITweener.Begin<TweenScale>(this.newGameWaining, 0.35f);
        tween.from = Vector3.zero;
        tween.to = Vector3.one;
        tween.method = UITweener.Method.EaseInOut;
        tween.ignoreTimeScale = true;
        tween.animationCurve = scaleCurve;
        // Clearing onFinished drops any callback left by an earlier close tween, so the mask is
        // not hidden again when this opening finishes.
        tween.onFinished.Clear();

        NGUITools.SetActive(bgMask, true);
    }

    public void CloseNewGameWarning()
    {
        GameAudioManager.PlayerAudio("Button");

        TweenScale tween = UITweener.Begin<TweenScale>(this.newGameWaining, 0.35f);
        tween.from = Vector3.one;
        tween.to = Vector3.zero;
        tween.method = UITweener.Method.EaseInOut;
        tween.ignoreTimeScale = true;
        tween.animationCurve = new AnimationCurve(new Keyframe(0f, 0f, 0f, 0f), new Keyframe(1f, 1f, 1f, 1f));
        tween.onFinished.Clear();
        // Hiding the mask waits for the shrink, keeping the backdrop up while the popup is still
        // visible.
        tween.AddOnFinished(delegate()
        {
            NGUITools.SetActive(bgMask, false);
        });
    }

    //打开退出界面
    public void OpenExit()
    {
        isExit = true;
        GameAudioManager.PlayerAudio("Button");

        TweenScale tween = UITweener.Begin<TweenScale>(this.exit, 0.35f);
        tween.from = Vector3.zero;
        tween.to = Vector3.one;
        tween.method = UITweener.Method.EaseInOut;
        tween.ignoreTimeScale = true;
        tween.animationCurve = scaleCurve;
        tween.onFinished.Clear();

        NGUITools.SetActive(exitMask, true);
    }

    public void CloseExit()
    {
        GameAudioManager.PlayerAudio("Button");

        TweenScale tween = UITweener.Begin<TweenScale>(this.exit, 0.35f);
        tween.from = Vector3.one;
        tween.to = Vector3.zero;
        tween.method = UITweener.Method.EaseInOut;
        tween.ignoreTimeScale = true;
        tween.animationCurve = new AnimationCurve(new Keyframe(0f, 0f, 0f, 0f), new Keyframe(1f, 1f, 1f, 1f));
        tween.onFinished.Clear();
        // isExit is reset only here, so input held during the shrink cannot reopen the popup
        // mid-tween.
        tween.AddOnFinished(delegate()
        {
            NGUITools.SetActive(exitMask, false);
            isExit = false;
        });
    }
    //更多游戏
    public void MoreGame()
    {
        Application.OpenURL("http://www.play.cn/");
    }

    //打开关于我们界面
    public void OpenAboutUs()
    {
        GameAudioManager.PlayerAudio("Button");

        TweenScale tween = UITweener.Begin<TweenScale>(aboutus, 0.35f);
        tween.from = Vector3.zero;
        tween.to = Vector3.one;
        tween.method = UITweener.Method.EaseInOut;
        tween.ignoreTimeScale = true;
        tween.animationCurve = scaleCurve;
        tween.onFinished.Clear();

        NGUITools.SetActive(bgMask, true);
    }

    public void CloseAboutUs()
    {
        GameAudioManager.PlayerAudio("Button");

        TweenScale tween = UITweener.Begin<TweenScale>(aboutus, 0.35f);
        tween.from = Vector3.one;
        tween.to = Vector3.zero;
        tween.method = UITweener.Method.EaseInOut;
        tween.ignoreTimeScale = true;
        tween.animationCurve = new AnimationCurve(new Keyframe(0f, 0f, 0f, 0f), new Keyframe(1f, 1f, 1f, 1f));
        tween.onFinished.Clear();
        tween.AddOnFinished(delegate()
        {
            NGUITools.SetActive(bgMask, false);
        });
    }


    public void Quit()
    {
        Application.Quit();
    }

    public void OnApplicationQuit()
    {
        // DateTime ticks are 100-nanosecond units, so dividing by 10,000,000 gives whole seconds
        // of local time. For example, 638000000000000000 ticks is stored as "63800000000".
        PlayerPrefs.SetString("lastFreeHeart", (DateTime.Now.Ticks / 10000000).ToString());
    }
}
