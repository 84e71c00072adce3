// Stand-in for the NGUI widgets the scripts use: labels and sprites (state, a label's text printed as
// the screen shows it), panels, TweenAlpha, sliders, scroll bars, grids, draggable panels, button
// messages, image buttons, checkboxes with radio groups, popup lists, and UICamera, which delivers
// the start's taps, presses and drags to the object under them.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public Color color = Color.white;
	public float alpha { get { return color.a; } set { color.a = value; } }
}

public class UILabel : UIWidget
{
	[SerializeField] string mText = string.Empty;
	public string text
	{
		get { return mText; }
		set
		{
			value = value ?? string.Empty;
			if (mText == value) return;
			mText = value;
			if (gameObject.activeInHierarchy) Engine.Print(name + ": " + value);
		}
	}
}

/// <summary>A text field; submitting sends functionName with the text to the event receiver.</summary>
public class UIInput : MonoBehaviour
{
	public UILabel label;
	public GameObject eventReceiver;
	public string functionName = "OnSubmit";
	void OnSubmit(string strText)
	{
		if (label != null) label.text = strText;
		if (eventReceiver != null) eventReceiver.SendMessage(functionName, strText, SendMessageOptions.DontRequireReceiver);
	}
}

public class UISprite : UIWidget
{
	public string spriteName = string.Empty;
}
public class UISlicedSprite : UISprite { }

public class UIPanel : MonoBehaviour
{
	public float alpha = 1;
}

public class UITweener : MonoBehaviour
{
	public float duration = 1;
	protected float m_fStart;
	protected float Factor { get { return duration <= 0 ? 1 : Mathf.Clamp01((Time.time - m_fStart) / duration); } }
}

/// <summary>Fades the alpha of the object's panel or widget over time.</summary>
public class TweenAlpha : UITweener
{
	public float from = 1, to = 1;
	public float alpha
	{
		get { UIPanel p = GetComponent<UIPanel>(); UIWidget w = GetComponent<UIWidget>(); return p != null ? p.alpha : w != null ? w.alpha : 1; }
		set { UIPanel p = GetComponent<UIPanel>(); UIWidget w = GetComponent<UIWidget>(); if (p != null) p.alpha = value; if (w != null) w.alpha = value; }
	}
	public static TweenAlpha Begin(GameObject go, float fDuration, float fAlpha)
	{
		TweenAlpha t = go.GetComponent<TweenAlpha>() ?? go.AddComponent<TweenAlpha>();
		t.from = t.alpha; t.to = fAlpha; t.duration = fDuration; t.m_fStart = Time.time;
		t.enabled = true;
		if (fDuration <= 0) { t.alpha = fAlpha; t.enabled = false; }
		return t;
	}
	void Update()
	{
		alpha = Mathf.Lerp(from, to, Factor);
		if (Factor >= 1) enabled = false;
	}
}

public class UISlider : MonoBehaviour
{
	public float sliderValue = 1;
	public Transform foreground;
}

public class UIScrollBar : MonoBehaviour
{
	public float scrollValue, barSize = 1;
}

/// <summary>Lays its active children out in one column.</summary>
public class UIGrid : MonoBehaviour
{
	public float cellHeight = 200;
	public void Reposition()
	{
		int i = 0;
		foreach (Transform t in transform.Cast<Transform>().Where(t => t.gameObject.activeSelf))
			t.localPosition = new Vector3(0, -cellHeight * i++, t.localPosition.z);
	}
}

public class UIDraggablePanel : MonoBehaviour
{
	public Vector2 dragAmount;
	public void ResetPosition() { dragAmount = Vector2.zero; }
	public void SetDragAmount(float x, float y, bool bUpdateScrollbars) { dragAmount = new Vector2(x, y); }
}

public class UIDragPanelContents : MonoBehaviour
{
	public UIDraggablePanel draggablePanel;
}

/// <summary>Sends its function, with itself as the argument, to its target on click (or on press and release).</summary>
public class UIButtonMessage : MonoBehaviour
{
	public enum Trigger { OnClick, OnMouseOver, OnMouseOut, OnPress, OnRelease, OnDoubleClick }
	public GameObject target;
	public string functionName;
	public Trigger trigger = Trigger.OnClick;
	public bool includeChildren;

	void OnClick() { if (trigger == Trigger.OnClick) Send(); }
	void OnPress(bool bPressed) { if ((bPressed && trigger == Trigger.OnPress) || (!bPressed && trigger == Trigger.OnRelease)) Send(); }
	void Send()
	{
		if (string.IsNullOrEmpty(functionName)) return;
		GameObject rTarget = target ?? gameObject;
		if (includeChildren)
			foreach (Transform t in rTarget.GetComponentsInChildren<Transform>()) t.gameObject.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
		else rTarget.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
	}
}

/// <summary>Swaps sprites by state; a disabled one takes no click (UICamera checks it).</summary>
public class UIImageButton : MonoBehaviour
{
	public UISprite target;
}

/// <summary>A checkbox; under a radio root, checking one unchecks the others. Sends functionName with the new state.</summary>
public class UICheckbox : MonoBehaviour
{
	public UISprite checkSprite;
	public Transform radioButtonRoot;
	public GameObject eventReceiver;
	public string functionName = "OnActivate";
	[SerializeField] bool mChecked;
	bool m_bStarted;

	public bool isChecked
	{
		get { return mChecked; }
		set { if (radioButtonRoot == null || value) Set(value); }
	}

	/// <summary>Before Start a state is only stored; from then on each change is sent.</summary>
	void Start()
	{
		if (eventReceiver == null) eventReceiver = gameObject;
		m_bStarted = true;
	}

	void OnClick() { if (enabled) isChecked = !isChecked; }

	void Set(bool bState)
	{
		if (mChecked == bState) return;
		if (bState && radioButtonRoot != null)
			foreach (UICheckbox c in radioButtonRoot.GetComponentsInChildren<UICheckbox>(true))
				if (c != this && c.radioButtonRoot == radioButtonRoot && c.mChecked) c.Set(false);
		mChecked = bState;
		if (checkSprite != null) checkSprite.alpha = bState ? 1 : 0;
		if (!m_bStarted) return;
		if (!string.IsNullOrEmpty(functionName)) eventReceiver.SendMessage(functionName, mChecked, SendMessageOptions.DontRequireReceiver);
	}
}

/// <summary>Setting the selection sends functionName with the item to the event receiver.</summary>
public class UIPopupList : MonoBehaviour
{
	public List<string> items = new List<string>();
	public GameObject eventReceiver;
	public string functionName = "OnSelectionChange";
	[SerializeField] string mSelectedItem;
	public string selection
	{
		get { return mSelectedItem; }
		set
		{
			if (mSelectedItem == value) return;
			mSelectedItem = value;
			if (eventReceiver != null && !string.IsNullOrEmpty(functionName)) eventReceiver.SendMessage(functionName, value, SendMessageOptions.DontRequireReceiver);
		}
	}
}

/// <summary>The UI camera: delivers touches to the object under them, by name here, as the start asks.</summary>
public class UICamera : MonoBehaviour
{
	public static Camera currentCamera;
	public static Vector2 lastTouchPosition;
	public static Camera mainCamera { get { UICamera c = (UICamera)Object.FindObjectOfType(typeof(UICamera)); return c == null ? null : c.GetComponent<Camera>(); } }

	/// <summary>Whether a touch reaches the object: active, with an enabled collider, and not a disabled image button.</summary>
	public static bool Reaches(GameObject go)
	{
		if (go == null || !go.activeInHierarchy) return false;
		Collider c = go.GetComponent<Collider>();
		UIImageButton b = go.GetComponent<UIImageButton>();
		return (c == null || c.enabled) && (b == null || b.enabled);
	}

	static void Notify(GameObject go, string strMessage, object rArg)
	{
		currentCamera = mainCamera;
		if (Reaches(go)) go.SendMessage(strMessage, rArg, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>The screen point at the centre of a widget, through the camera that draws its layer.</summary>
	public static Vector2 ScreenPointOf(GameObject go)
	{
		Camera c = NGUITools.FindCameraForLayer(go.layer) ?? mainCamera;
		return c == null ? Vector2.zero : (Vector2)c.WorldToScreenPoint(go.transform.position);
	}

	public static bool Tap(GameObject go)
	{
		if (!Reaches(go)) return false;
		lastTouchPosition = ScreenPointOf(go);
		Notify(go, "OnPress", true);
		Notify(go, "OnPress", false);
		Notify(go, "OnClick", null);
		return true;
	}
	public static bool Press(GameObject go) { if (!Reaches(go)) return false; lastTouchPosition = ScreenPointOf(go); Notify(go, "OnPress", true); return true; }
	public static void Release(GameObject go) { Notify(go, "OnPress", false); }
	public static void Drag(GameObject go, Vector2 vScreen)
	{
		Vector2 vDelta = vScreen - lastTouchPosition;
		lastTouchPosition = vScreen;
		Notify(go, "OnDrag", vDelta);
	}
	public static void Submit(GameObject go, string strText) { Notify(go, "OnSubmit", strText); }
}

public static class NGUITools
{
	public static Camera FindCameraForLayer(int iLayer)
	{
		return Object.FindObjectsOfType(typeof(Camera)).Cast<Camera>().FirstOrDefault(c => (c.cullingMask & (1 << iLayer)) != 0);
	}
}
