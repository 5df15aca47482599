/*
 * Plays looping background music and one-shot sound effects, with on/off settings kept in
 * PlayerPrefs as the strings "true" and "false". Awake records the latest instance, adds any
 * missing setting and installs a static callback that re-mutes the background source. The first
 * Update then creates or destroys that shared background object according to needBackGroundMusic.
 * The static PlayerAudio routes through the current instance, whose coroutine builds a temporary
 * AudioSource and destroys it after the clip's length.
 */
using UnityEngine;
using System.Collections;

public class GameAudioManager : MonoBehaviour {

    /// <summary>
    /// Static and kept across scene loads, so one background source outlives each manager.
    /// </summary>
    static GameObject backGroundMusic;
    
    public bool needBackGroundMusic;
    public static System.Action OnMusicValueChange;
    public bool isInitMusic;

    public static GameAudioManager instance = null;

    private void Awake()
    {
        instance = this;
        if (!PlayerPrefs.HasKey("music"))
        {
            PlayerPrefs.SetString("music", "true");
        }

        if (!PlayerPrefs.HasKey("sound"))
        {
            PlayerPrefs.SetString("sound", "true");
        }

        // Set only while null, so the first Awake wins; the lambda touches only static state, so
        // it still works after that manager is destroyed.
        if (OnMusicValueChange == null)
        {
            OnMusicValueChange = () =>
            {
                if (backGroundMusic)
                {
                    backGroundMusic.GetComponent<AudioSource>().mute = !bool.Parse(PlayerPrefs.GetString("music"));
                }
            };
        }
    }

    // Use this for initialization
    void Start () {        
    }
    // Update is called once per frame
    void Update () {

        // Runs once per instance; a manager without needBackGroundMusic removes music left by an
        // earlier scene.
        if(!isInitMusic && !PlayerPrefs.GetString("music").Equals(string.Empty))
        {
            isInitMusic = true;
            if (needBackGroundMusic)
            {
                if (!backGroundMusic)
                {
                    backGroundMusic = new GameObject();
                    backGroundMusic.name = backGroundMusic.GetInstanceID().ToString();
                    AudioSource aSource = backGroundMusic.AddComponent<AudioSource>();
                    if (!PlayerPrefs.HasKey("music"))
                    {
                        PlayerPrefs.SetString("music", "true");
                    }
                    aSource.mute = !bool.Parse(PlayerPrefs.GetString("music"));
                    aSource.volume = 0.25f;
                    aSource.loop = true;
                    aSource.clip = Resources.Load<AudioClip>("_Sound/Bg");
                    aSource.playOnAwake = false;
                    aSource.Play();
                    UnityEngine.Object.DontDestroyOnLoad(backGroundMusic);
                }
            }
            else
            {
                if (backGroundMusic)
                {
                    Destroy(backGroundMusic);
                    backGroundMusic = null;
                }
            }
        }
    }

    public void PlayBackGroundMusic()
    {
    }

    public static void PlayerAudio(string audioName)
    {
        if (PlayerPrefs.GetString("sound").Equals("false"))
            return;
        // The shared static volume is read by the coroutine before its first yield, so each clip
        // gets the value chosen here.
        if(audioName.Equals("ClickStar") || audioName.Equals("DestroyStar"))
            volume = 0.25f;
        else
            volume = 1f;
        var ac = Resources.Load<AudioClip>(string.Format("_Sound/{0}", audioName));
        instance.PlayerAudio(ac);
    }

    //播放音效
    void PlayerAudio(AudioClip ac)
    {
        StartCoroutine(PlayerAudioAndDestroy(ac));
    }

    IEnumerator PlayerAudioAndDestroy(AudioClip ac)
    {
        GameObject g = new GameObject();
        g.name = g.GetInstanceID().ToString();
        AudioSource aSource = g.AddComponent<AudioSource>();
        aSource.volume = volume;
        aSource.mute = !bool.Parse(PlayerPrefs.GetString("sound"));
        aSource.loop = false;
        aSource.clip = ac;
        aSource.playOnAwake = false;
        aSource.Play();
        // Waits one clip length, then removes the temporary object; muted clips are timed the same
        // way.
        yield return new WaitForSeconds(ac.length);
        Destroy(g);
    }


    static System.Action cc;

    static float volume;


    public void CheckMusic()
    {
        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
        {
            jo.Call("CheckMusicEnable");
        }
    }


    /// <summary>
    /// Any value other than "true" turns both music and sound off; effects already playing keep the
    /// mute state they started with.
    /// </summary>
    public void MusicControl(string on)
    {
        if (on.Equals("true"))
        {
            PlayerPrefs.SetString("music", "true");
            PlayerPrefs.SetString("sound", "true");
        }
        else
        {
            PlayerPrefs.SetString("music", "false");
            PlayerPrefs.SetString("sound", "false");
        }
        OnMusicValueChange();
    }


    void OnDestroy()
    {
        // Clears the shared reference only if no newer manager has replaced it in Awake.
        if (instance == this)
            instance = null;
        Resources.UnloadUnusedAssets();
    }
}
