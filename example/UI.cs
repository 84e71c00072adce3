// Builders for the objects that scenes and prefabs are made of, as the engine's editor would have
// laid them out.
using System;
using UnityEngine;

namespace Example
{
	public static class UI
	{
		public static int Layer { get { return LayerMask.NameToLayer("UI"); } }

		public static GameObject Node(string strName, GameObject rParent, bool bActive = true)
		{
			GameObject g = new GameObject(strName);
			g.layer = rParent != null ? rParent.layer : 0;
			if (rParent != null) { g.transform.parent = rParent.transform; g.transform.localPosition = Vector3.zero; }
			if (!bActive) g.SetActive(false);
			return g;
		}

		public static T Add<T>(GameObject g, Action<T> rInit = null) where T : Component
		{
			T c = g.AddComponent<T>();
			if (rInit != null) rInit(c);
			return c;
		}

		/// <summary>A root for a scene or panel, with a UIPanel so that showing and hiding it is reported.</summary>
		public static GameObject Panel(string strName, GameObject rParent, bool bActive = true)
		{
			GameObject g = Node(strName, rParent, bActive);
			g.layer = Layer;
			g.AddComponent<UIPanel>();
			return g;
		}

		public static UILabel Label(string strName, GameObject rParent, string strText = "")
		{
			UILabel l = Node(strName, rParent).AddComponent<UILabel>();
			l.text = strText;
			return l;
		}

		public static UISlicedSprite Sprite(string strName, GameObject rParent, string strSprite = "")
		{
			UISlicedSprite s = Node(strName, rParent).AddComponent<UISlicedSprite>();
			s.spriteName = strSprite;
			return s;
		}

		/// <summary>A list item's background, white until it is selected.</summary>
		public static UISlicedSprite Background(GameObject rParent) { return Sprite("Bg", rParent, "ListItemBG_White"); }

		/// <summary>A touchable widget: a collider and a button message sending fn to target.</summary>
		public static GameObject Button(string strName, GameObject rParent, GameObject rTarget, string strFunction, string strCaption = null)
		{
			GameObject g = Node(strName, rParent);
			g.AddComponent<BoxCollider>().size = new Vector3(100, 40, 1);
			UIButtonMessage m = g.AddComponent<UIButtonMessage>();
			m.target = rTarget;
			m.functionName = strFunction;
			if (strCaption != null) Label("Label", g, strCaption);
			return g;
		}

		/// <summary>A button that a script can disable (UIImageButton) to refuse the click.</summary>
		public static UIImageButton ImageButton(string strName, GameObject rParent, GameObject rTarget, string strFunction, string strCaption)
		{
			GameObject g = Button(strName, rParent, rTarget, strFunction, strCaption);
			UIImageButton b = g.AddComponent<UIImageButton>();
			b.target = Sprite("Background", g);
			return b;
		}

		public static UICheckbox Checkbox(string strName, GameObject rParent, GameObject rRadioRoot, GameObject rReceiver, string strFunction)
		{
			GameObject g = Node(strName, rParent);
			g.AddComponent<BoxCollider>().size = new Vector3(100, 40, 1);
			UICheckbox c = g.AddComponent<UICheckbox>();
			c.radioButtonRoot = rRadioRoot != null ? rRadioRoot.transform : null;
			c.eventReceiver = rReceiver;
			c.functionName = strFunction;
			c.checkSprite = Sprite("Checkmark", g);
			return c;
		}

		/// <summary>A scrolled list: the list object, a draggable panel and the grid the items go in.</summary>
		public static GameObject List(string strName, GameObject rParent, out UIGrid rGrid)
		{
			GameObject g = Node(strName, rParent);
			GameObject rPanel = Node("Panel", g);
			rPanel.AddComponent<UIDraggablePanel>();
			rGrid = Node("Grid", rPanel).AddComponent<UIGrid>();
			return g;
		}

		public static UIScrollBar ScrollBar(GameObject rParent) { return Node("ScrollBar", rParent).AddComponent<UIScrollBar>(); }

		/// <summary>The orthographic camera that draws and touches the UI layer.</summary>
		public static Camera UICamera(GameObject rParent)
		{
			GameObject g = Node("UICamera", rParent);
			g.transform.localPosition = new Vector3(0, 0, -500);
			Camera c = g.AddComponent<Camera>();
			c.orthographic = true;
			c.orthographicSize = Screen.height / 2f;
			c.cullingMask = 1 << Layer;
			g.AddComponent<global::UICamera>();
			return c;
		}
	}
}
