/*
 * Shows the main-menu help pop-up and switches between its three tabs. OpenHelp scales the panel
 * in, shows the shared background mask and always lands on the rule tab, while CloseHelp scales it
 * out and hides the mask only once that tween ends. ChangeHelpTab is the tab buttons' handler and
 * picks a tab from the clicked object's name.
 */
using UnityEngine;

public class HelpManager : MonoBehaviour
{
    public MainMenuUIManager uiManager;

    public GameObject help;

    public UIButton btn_rule;

    public UIButton btn_star;

    public UIButton btn_item;

    public GameObject rule;

    public GameObject star;

    public GameObject item;
    
    public AnimationCurve scaleCurve = new AnimationCurve(new Keyframe(0, 0, 0, 0), new Keyframe(1, 1, 1, 1));

    public void OpenHelp()
    {
        GameAudioManager.PlayerAudio("Button");
        TweenScale tf = TweenScale.Begin(help, 0.35f);
        tf.from = Vector3.zero;
        tf.to = Vector3.one;
        tf.method = UITweener.Method.EaseInOut;
        tf.ignoreTimeScale = true;
        tf.animationCurve = scaleCurve;
        // Clearing onFinished keeps a callback left by the last CloseHelp from hiding the mask
        // when this open finishes.
        tf.onFinished.Clear();
        NGUITools.SetActive(uiManager.bgMask, true);
        // Every open starts on the rule tab, whatever tab was selected before.
        ChangeHelpTab(btn_rule.gameObject);
    }

    public void CloseHelp()
    {
        GameAudioManager.PlayerAudio("Button");
        TweenScale tf = TweenScale.Begin(help, 0.35f);
        tf.from = Vector3.one;
        tf.to = Vector3.zero;
        tf.method = UITweener.Method.EaseInOut;
        tf.ignoreTimeScale = true;
        tf.animationCurve = new AnimationCurve(new Keyframe(0, 0, 0, 0), new Keyframe(1, 1, 1, 1));
        tf.onFinished.Clear();
        // The mask stays up until the panel has fully shrunk.
        tf.AddOnFinished(new EventDelegate.Callback(() => {
            NGUITools.SetActive(uiManager.bgMask, false);
        }));
    }

    public void ChangeHelpTab(GameObject go)
    {
        GameAudioManager.PlayerAudio("Button");
        // Matching is by substring of the object's name: "Rule" first, then "Star"; any other name
        // selects the item tab.
        if(go.name.Contains("Rule"))
        {
            NGUITools.SetActive(rule, true);
            NGUITools.SetActive(star, false);
            NGUITools.SetActive(item, false);

            // The selected button gets the first UISprite found on it or its children switched on
            // and a yellow label; the other two get the sprite off and a white label.
            btn_rule.GetComponentInChildren<UISprite>().enabled = true;
            btn_rule.GetComponentInChildren<UILabel>().color = Color.yellow;

            btn_star.GetComponentInChildren<UISprite>().enabled = false;
            btn_star.GetComponentInChildren<UILabel>().color = Color.white;

            btn_item.GetComponentInChildren<UISprite>().enabled = false;
            btn_item.GetComponentInChildren<UILabel>().color = Color.white;
        }
        else if(go.name.Contains("Star"))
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
