// Stand-in for the NGUI interface plug-in: widgets, buttons, toggles, sliders, button messages,
// event delegates and NGUITools, with the members that src/ calls. Clicks arrive as the OnClick
// message; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

public class UIWidget : MonoBehaviour {
	public int depth;
	public Color color = Color.white;

	public float alpha {
		get { return color.a; }
		set { color.a = value; }
	}
}

public class UISprite : UIWidget {
	public string spriteName;

	public void MakePixelPerfect() {
	}
}

public class UILabel : UIWidget {
	public string text = "";
}

public class UI2DSprite : UIWidget {
	public Sprite sprite2D;
}

/// <summary>Runs onClick when clicked while enabled; normalSprite is shown on the object's UISprite.</summary>
public class UIButton : MonoBehaviour {
	public bool isEnabled = true;
	public string hoverSprite;
	public List<EventDelegate> onClick = new List<EventDelegate>();
	string mNormalSprite;

	public string normalSprite {
		get { return mNormalSprite; }
		set {
			mNormalSprite = value;
			UISprite sprite = GetComponent<UISprite>();
			if (sprite != null) sprite.spriteName = value;
		}
	}

	void OnClick() {
		if (isEnabled) EventDelegate.Execute(onClick);
	}
}

public class UIToggle : MonoBehaviour {
	public bool value;

	void OnClick() {
		value = !value;
	}
}

public class UISlider : MonoBehaviour {
	float mValue;

	/// <summary>Kept within 0..1.</summary>
	public float value {
		get { return mValue; }
		set { mValue = Mathf.Clamp01(value); }
	}
}

/// <summary>Sends functionName with id to target when clicked.</summary>
public class UIButtonMessage : MonoBehaviour {
	public GameObject target;
	public string functionName;
	public int id;

	void OnClick() {
		if (target != null) target.SendMessage(functionName, id);
	}
}

public class EventDelegate {
	public delegate void Callback();

	readonly Callback callback;

	public EventDelegate(Callback call) {
		callback = call;
	}

	public static void Execute(List<EventDelegate> list) {
		foreach (EventDelegate d in list.ToArray()) d.callback();
	}
}

public static class NGUITools {
	/// <summary>A copy of the prefab under the parent, at local position zero, scale one and no rotation.</summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab) {
		var go = (GameObject)Object.Instantiate(prefab);
		go.transform.parent = parent.transform;
		go.transform.localPosition = Vector3.zero;
		go.transform.localScale = Vector3.one;
		go.transform.localEulerAngles = Vector3.zero;
		return go;
	}

	public static void SetActive(GameObject go, bool state) {
		go.SetActive(state);
	}
}
