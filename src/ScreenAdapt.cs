/*
 * Scales this object at Awake by screen size over 640 by 960, so 1280x1920 gives 2,2.
 */
using UnityEngine;

public class ScreenAdapt : MonoBehaviour {

    // Use this for initialization
    void Awake () {
        Adapt();
    }

    public void Adapt()
    {
        //长宽的适应
        transform.localScale = new Vector3(Screen.width / 640f,Screen.height/960f,1);        
    }
}
