/*
 * Runs the shop popup and applies purchases. OpenShop shows the panel and mask and fills the heart
 * and coin labels from PlayerPrefs. CloseShop hides them and refreshes the main heart counter. Buy
 * maps the clicked item's name to an id and pay code and passes both to the Android activity's Pay
 * method. GetItem grants the reward for an id in PlayerPrefs and refreshes the labels.
 */
using UnityEngine;

public class ShopManager : MonoBehaviour
{
    public MainMenuUIManager uiManager;
    public HeartCtrl heartCtrl;

    public GameObject shop;
    public GameObject item10;

    public UILabel heart;
    public UILabel coin;

    /// <summary>
    /// Static, so it is shared by every instance. OpenShop sets it to 2, and GetItem takes the
    /// CloseGift path only when it is 1.
    /// </summary>
    public static int curScene;

    public void OpenShop()
    {
        curScene = 2;
        GameAudioManager.PlayerAudio("Button");
        NGUITools.SetActive(shop, true);
        NGUITools.SetActive(uiManager.bgMask, true);
        // item10, the gift offer, is shown only while isActive is 0.
        if (PlayerPrefs.GetInt("isActive") == 0)
        {
            NGUITools.SetActive(item10, true);
        }
        else
        {
            NGUITools.SetActive(item10, false);
        }

        heart.text = PlayerPrefs.GetInt("heart").ToString();
        coin.text = PlayerPrefs.GetInt("coin").ToString();
    }

    public void CloseShop()
    {
        GameAudioManager.PlayerAudio("Button");
        NGUITools.SetActive(shop, false);
        NGUITools.SetActive(uiManager.bgMask, false);
        heartCtrl.heartCountLabel.text = PlayerPrefs.GetInt("heart").ToString();
        // Once the gift has been bought, the main menu's gift button is hidden as the shop closes.
        if (PlayerPrefs.GetInt("isActive") == 1)
        {
            //送体力的章鱼隐藏
            NGUITools.SetActive(uiManager.giftButton.gameObject, false);
        }
    }

    public void Buy(GameObject item)
    {
        GameAudioManager.PlayerAudio("Button");
        string id = string.Empty;
        string cpid = string.Empty;
        // The item's GameObject name selects the id; an unmatched name leaves both id and cpid
        // empty.
        switch (item.name)
        {
            case "Item01":
                id = "1";
                cpid = "PAY_CODE_01";
                break;
            case "Item02":
                id = "2";
                cpid = "PAY_CODE_02";
                break;
            case "Item03":
                id = "3";
                cpid = "PAY_CODE_03";
                break;
            case "Item04":
                id = "4";
                cpid = "PAY_CODE_04";
                break;
            case "Item05":
                id = "5";
                cpid = "PAY_CODE_05";
                break;
            case "Item06":
                id = "6";
                cpid = "PAY_CODE_06";
                break;
            case "Item07":
                id = "7";
                cpid = "PAY_CODE_07";
                break;
            case "Item08":
                id = "8";
                cpid = "PAY_CODE_08";
                break;
        }

        //如果已经双倍
        if (id.Equals("5") && PlayerPrefs.GetInt("rate") == 2)
        {
            // GetItem sets rate to 2 for id 5, so once rate is 2 a repeat purchase stops here
            // before any payment starts.
            return;
        }

        //如果是送体力的章鱼 已购
        if (id.Equals("8") && PlayerPrefs.GetInt("isActive") == 1)
        {
            // Id 8 sets isActive to 1 in GetItem, so the gift can be bought only once.
            return;
        }

        // The using blocks dispose the Java references for the UnityPlayer class and its current
        // activity after Pay is invoked with the id and pay code.
        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                jo.Call("Pay", id, cpid);
            }
        }
    }

    public void GetItem(string id)
    {
        // Each id adds a fixed amount to the stored total; for example, id "2" with 300 coins
        // stores 1400. An unknown id changes nothing, but the labels still refresh.
        switch (id)
        {
            case "1":
                PlayerPrefs.SetInt("coin", PlayerPrefs.GetInt("coin") + 500);

                break;

            case "2":
                PlayerPrefs.SetInt("coin", PlayerPrefs.GetInt("coin") + 1100);

                break;

            case "3":
                PlayerPrefs.SetInt("coin", PlayerPrefs.GetInt("coin") + 3000);

                break;

            case "4":
                PlayerPrefs.SetInt("coin", PlayerPrefs.GetInt("coin") + 6500);

                break;

            case "5":
                PlayerPrefs.SetInt("rate", 2);

                break;

            case "6":
                PlayerPrefs.SetInt("heart", PlayerPrefs.GetInt("heart") + 10);

                break;

            case "7":
                PlayerPrefs.SetInt("heart", PlayerPrefs.GetInt("heart") + 30);

                break;

            case "8":
                // Marks the gift as bought and adds 2000 coins, then hides the offer with
                // CloseGift when curScene is 1, or by hiding item10 otherwise.
                PlayerPrefs.SetInt("isActive", 1);
                PlayerPrefs.SetInt("coin", PlayerPrefs.GetInt("coin") + 2000);
                if (curScene == 1)
                {
                    heartCtrl.CloseGift();
                }
                else
                {
                    NGUITools.SetActive(item10, false);
                }
                break;
        }
        heart.text = PlayerPrefs.GetInt("heart").ToString();
        coin.text = PlayerPrefs.GetInt("coin").ToString();
    }


}
