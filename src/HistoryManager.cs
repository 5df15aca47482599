/*
 * Shows the main-menu history pop-up: ten normal-mode results (level and score) and ten time-mode
 * scores, kept as int arrays through PlayerPrefsX. Init reads the arrays, creating zero-filled
 * ones on first use, writes them into the label arrays and selects the normal tab. It runs on
 * Start and again on every OpenHistory, so results saved since the last open appear.
 */
using UnityEngine;

public class HistoryManager : MonoBehaviour
{
    public MainMenuUIManager uiManager;

    public GameObject history;

    public UIButton btn_normal;

    public UIButton btn_time;

    public GameObject normal;

    public GameObject time;

    /// <summary>
    /// Each label array must hold at least 10 entries, since Init indexes 0–9.
    /// </summary>
    public UILabel[] normalHistoryLevelLebel;

    public UILabel[] normalHistoryScoreLebel;

    public UILabel[] timeHistoryScoreLebel;

    private int[] normalHistoryLevel;

    private int[] normalHistoryScore;

    private int[] timeHistoryScore;

    public AnimationCurve scaleCurve = new AnimationCurve(new Keyframe(0, 0, 0, 0), new Keyframe(1, 1, 1, 1));

    void Start()
    {
        Init();
    }

    public void Init()
    {
        // An empty level array counts as first use; the score array is created with it and is not
        // checked separately.
        if(PlayerPrefsX.GetIntArray("normalHistoryLevel").Length == 0)
        {
            normalHistoryLevel = new int[10];
            normalHistoryScore = new int[10];
            PlayerPrefsX.SetIntArray("normalHistoryLevel", normalHistoryLevel);
            PlayerPrefsX.SetIntArray("normalHistoryScore", normalHistoryScore);
        }
        else
        {
            normalHistoryLevel = PlayerPrefsX.GetIntArray("normalHistoryLevel");
            normalHistoryScore = PlayerPrefsX.GetIntArray("normalHistoryScore");
        }

        if (PlayerPrefsX.GetIntArray("timeHistoryScore").Length == 0)
        {
            timeHistoryScore = new int[10];
            PlayerPrefsX.SetIntArray("timeHistoryScore", timeHistoryScore);
        }
        else
        {
            timeHistoryScore = PlayerPrefsX.GetIntArray("timeHistoryScore");
        }

        // Fixed at 10 rows, so the stored arrays must also be at least 10 long or the indexing
        // throws.
        for (int i = 0; i < 10; i++)
        {
            // Levels get the 关 suffix and scores 分, so a stored 12 shows as "12关".
            normalHistoryLevelLebel[i].text = string.Format("{0}关", normalHistoryLevel[i].ToString());
            normalHistoryScoreLebel[i].text = string.Format("{0}分", normalHistoryScore[i].ToString());
            timeHistoryScoreLebel[i].text = string.Format("{0}分", timeHistoryScore[i].ToString());
        }
        ChangeHistoryTab(btn_normal.gameObject);
    }

    public void OpenHistory()
    {
        GameAudioManager.PlayerAudio("Button");
        TweenScale tf = TweenScale.Begin(history, 0.35f);
        tf.from = Vector3.zero;
        tf.to = Vector3.one;
        tf.method = UITweener.Method.EaseInOut;
        tf.ignoreTimeScale = true;
        tf.animationCurve = scaleCurve;
        // Clears a callback a previous close may have left on a reused tweener, which would hide
        // the mask.
        tf.onFinished.Clear();
        NGUITools.SetActive(uiManager.bgMask, true);
        // Re-read on every open so records stored since Start are shown.
        Init();
    }

    public void CloseHistory()
    {
        GameAudioManager.PlayerAudio("Button");
        TweenScale tf = TweenScale.Begin(history, 0.35f);
        tf.from = Vector3.one;
        tf.to = Vector3.zero;
        tf.method = UITweener.Method.EaseInOut;
        tf.ignoreTimeScale = true;
        tf.animationCurve = new AnimationCurve(new Keyframe(0, 0, 0, 0), new Keyframe(1, 1, 1, 1));
        tf.onFinished.Clear();
        tf.AddOnFinished(new EventDelegate.Callback(() => {
            NGUITools.SetActive(uiManager.bgMask, false);
        }));
    }

    public void ChangeHistoryTab(GameObject go)
    {
        // Any name without "Normal" selects the time tab; no button sound is played here.
        if (go.name.Contains("Normal"))
        {
            NGUITools.SetActive(normal, true);
            NGUITools.SetActive(time, false);
            
            btn_normal.GetComponentInChildren<UISprite>().enabled = true;
            btn_normal.GetComponentInChildren<UILabel>().color = Color.yellow;

            btn_time.GetComponentInChildren<UISprite>().enabled = false;
            btn_time.GetComponentInChildren<UILabel>().color = Color.white;
        }
        else
        {
            NGUITools.SetActive(normal, false);
            NGUITools.SetActive(time, true);
            
            btn_normal.GetComponentInChildren<UISprite>().enabled = false;
            btn_normal.GetComponentInChildren<UILabel>().color = Color.white;

            btn_time.GetComponentInChildren<UISprite>().enabled = true;
            btn_time.GetComponentInChildren<UILabel>().color = Color.yellow;
        }
    }
}
