/*
 * Shows the first-play tutorial pop-up in the game scene and holds the game back until it is
 * closed. OpenHelp sets uiManager.isToturial, shows the mask and lands on the rule tab, and
 * ChangeHelpTab switches among three tabs by the clicked object's name. CloseHelp records the
 * tutorial as seen, clears the flag and, once the panel has shrunk, hides the mask and starts
 * gameManager.StartGame.
 */
using UnityEngine;

public class ToturialManager : MonoBehaviour
{
    public GameManager gameManager;
    public MainGameUIManager uiManager;
    public EffectManager effectManager;

    public GameObject help;

    public UIButton btn_rule;

    public UIButton btn_star;

    public UIButton btn_item;

    public GameObject rule;

    public GameObject star;

    public GameObject item;

    /// <summary>
    /// This class's own backdrop, switched with NGUITools.SetActive rather than through the effect
    /// manager's mask.
    /// </summary>
    public GameObject mask;

    public AnimationCurve scaleCurve = new AnimationCurve(new Keyframe(0, 0, 0, 0), new Keyframe(1, 1, 1, 1));

    public void OpenHelp()
    {
        // Raised before the tween so the flag covers the whole time the panel is up.
        uiManager.isToturial = true;
        TweenScale tf = TweenScale.Begin(help, 0.35f);
        tf.from = Vector3.zero;
        tf.to = Vector3.one;
        tf.method = UITweener.Method.EaseInOut;
        tf.ignoreTimeScale = true;
        tf.animationCurve = scaleCurve;
        tf.onFinished.Clear();
        NGUITools.SetActive(mask, true);
        // Always opens on the rule tab; this call plays the only button sound on open.
        ChangeHelpTab(btn_rule.gameObject);
    }

    public void CloseHelp()
    {
        GameAudioManager.PlayerAudio("Button");
        uiManager.isToturial = false;
        // The tutorial is recorded as seen as soon as closing starts, before the tween ends.
        PlayerPrefs.SetString("isFirstTime", "false");
        TweenScale tf = TweenScale.Begin(help, 0.35f);
        tf.from = Vector3.one;
        tf.to = Vector3.zero;
        tf.method = UITweener.Method.EaseInOut;
        tf.ignoreTimeScale = true;
        tf.animationCurve = new AnimationCurve(new Keyframe(0, 0, 0, 0), new Keyframe(1, 1, 1, 1));
        tf.onFinished.Clear();
        tf.AddOnFinished(new EventDelegate.Callback(() =>
        {
            NGUITools.SetActive(mask, false);
            // The game starts only after the close tween ends, from a coroutine run on this
            // component.
            StartCoroutine(gameManager.StartGame());
        }));
    }

    public void ChangeHelpTab(GameObject go)
    {
        GameAudioManager.PlayerAudio("Button");
        // Matched by name substring in the order "Rule", "Star"; any other name selects the item
        // tab.
        if (go.name.Contains("Rule"))
        {
            NGUITools.SetActive(rule, true);
            NGUITools.SetActive(star, false);
            NGUITools.SetActive(item, false);

            // The selected button gets its first child UISprite on and a yellow label; the other
            // two get the sprite off and a white label.
            btn_rule.GetComponentInChildren<UISprite>().enabled = true;
            btn_rule.GetComponentInChildren<UILabel>().color = Color.yellow;

            btn_star.GetComponentInChildren<UISprite>().enabled = false;
            btn_star.GetComponentInChildren<UILabel>().color = Color.white;

            btn_item.GetComponentInChildren<UISprite>().enabled = false;
            btn_item.GetComponentInChildren<UILabel>().color = Color.white;
        }
        else if (go.name.Contains("Star"))
        {
            NGUITools.SetActive(rule, false);
            NGUITools.SetActive(star, true);
            NGUITools.SetActive(item, false);

            btn_rule.GetComponentInChildren<UISprite>().enabled = false;
            btn_rule.GetComponentInChildren<UILabel>().color = Color.white;

            btn_star.GetComponentInChildren<UISprite>().enabled = true;
            btn_star.GetComponentInChildren<UILabel>().color = Color.yellow;

            btn_item.GetComponentInChildren<UISprite>().enabled = false;
            btn_item.GetComponentInChildren<UILabel>().color = Color.white;
        }
        else
        {
            NGUITools.SetActive(rule, false);
            NGUITools.SetActive(star, false);
            NGUITools.SetActive(item, true);

            btn_rule.GetComponentInChildren<UISprite>().enabled = false;
            btn_rule.GetComponentInChildren<UILabel>().color = Color.white;

            btn_star.GetComponentInChildren<UISprite>().enabled = false;
            btn_star.GetComponentInChildren<UILabel>().color = Color.white;

            btn_item.GetComponentInChildren<UISprite>().enabled = true;
            btn_item.GetComponentInChildren<UILabel>().color = Color.yellow;
        }
    }
}
