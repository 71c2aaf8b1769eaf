using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;
using Tin;

// What the editor does when a scene or prefab is put together: make objects, add components, set the
// inspector's values.
public static class Build
{
	public static GameObject Node(string name, Transform parent, bool active = true)
	{
		GameObject go = new GameObject(name);
		go.AddComponent<RectTransform>();
		if (parent != null) go.transform.SetParent(parent, false);
		go.SetActive(active);
		return go;
	}

	public static GameObject Node(string name, Transform parent, float width, float height)
	{
		GameObject go = Node(name, parent);
		((RectTransform)go.transform).sizeDelta = new Vector2(width, height);
		return go;
	}

	public static T Add<T>(string name, Transform parent) where T : Component
	{
		return Node(name, parent).AddComponent<T>();
	}

	public static TextMeshProUGUI Label(string name, Transform parent, string text = "", float width = 600, float height = 60)
	{
		TextMeshProUGUI label = Node(name, parent, width, height).AddComponent<TextMeshProUGUI>();
		label.text = text;
		label.fontSize = 24;
		return label;
	}

	public static Text OldLabel(string name, Transform parent, string text = "")
	{
		Text label = Node(name, parent, 600, 60).AddComponent<Text>();
		label.text = text;
		return label;
	}

	// A button with its label as a TMP child, as PopupPanel.SetButtonLabel looks for it.
	public static Button Button(string name, Transform parent, string label, UnityAction onClick = null)
	{
		GameObject go = Node(name, parent, 300, 80);
		go.AddComponent<Image>();
		Button b = go.AddComponent<Button>();
		if (label != null) Label("Label", go.transform, label, 300, 80);
		if (onClick != null) b.onClick.AddListener(onClick);
		return b;
	}

	public static Image Image(string name, Transform parent, string sprite = null)
	{
		Image image = Node(name, parent, 100, 100).AddComponent<Image>();
		if (sprite != null) image.sprite = Resources.Load<Sprite>(sprite);
		return image;
	}

	public static RawImage RawImage(string name, Transform parent)
	{
		return Node(name, parent, 100, 100).AddComponent<RawImage>();
	}

	// A panel that tweens its target in and out; the target starts hidden unless shown is set.
	public static TweeningPanel Panel(TweeningPanel panel, Transform target, bool shown = false, float duration = 0.2f)
	{
		panel.Target = target;
		panel.Entry = new TweeningAction { State = true, Duration = duration };
		panel.Exit = new TweeningAction { State = false, Duration = duration };
		panel.StartingState = shown ? State.Active : State.Inactive;
		return panel;
	}

	// A panel whose target stays active and shows by fading in, for a window whose parts are found while it is hidden.
	public static TweeningPanel FadingPanel(TweeningPanel panel, Transform window)
	{
		CanvasGroup group = window.gameObject.AddComponent<CanvasGroup>();
		group.alpha = 0;
		group.blocksRaycasts = false;
		Panel(panel, window);
		panel.StartingState = State.None;
		panel.Exit.State = true;
		panel.Entry.OpacityCurve = ScriptableObject.CreateInstance<Tin.Shape.TweenCurveSingle>();
		return panel;
	}

	// A panel on its own object with a window child as its target.
	public static TweeningPanel Panel(string name, Transform parent, out Transform window, bool shown = false)
	{
		GameObject go = Node(name, parent);
		window = Node("Window", go.transform).transform;
		window.gameObject.AddComponent<CanvasGroup>();
		return Panel(go.AddComponent<TweeningPanel>(), window, shown);
	}

	public static Slider Slider(string name, Transform parent, UnityAction<float> onChange = null)
	{
		Slider s = Node(name, parent, 400, 40).AddComponent<Slider>();
		s.minValue = 0;
		s.maxValue = 1;
		if (onChange != null) s.onValueChanged.AddListener(onChange);
		return s;
	}

	// EnableOnConfig: while the Data value is true (or equals desired; the opposite when reversed) it enables
	// the button when one is given, else it shows the object.
	public static void OnConfig(GameObject go, string title, string desired = "", bool reverse = false, Button button = null)
	{
		EnableOnConfig enable = go.AddComponent<EnableOnConfig>();
		enable.button = button;
		enable.ConfigTitle = title;
		enable.ConfigDesired = desired;
		Field(enable, "ReverseToggle", reverse);
	}

	// An object pool as the inspector fills one.
	public static ObjectMaster.ObjectPool Pool(string name, GameObject prefab, int initial, int maximum)
	{
		ObjectMaster.ObjectPool pool = (ObjectMaster.ObjectPool)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(typeof(ObjectMaster.ObjectPool));
		pool.Name = name;
		pool.Object = prefab;
		pool.Initial = initial;
		pool.Maximum = maximum;
		return pool;
	}

	// A set keyed by the objects' names.
	// The inspector's value for a private [SerializeField].
	public static void Field(object target, string name, object value)
	{
		System.Type t = target.GetType();
		System.Reflection.FieldInfo f = null;
		for (; f == null && t != null; t = t.BaseType)
			f = t.GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
		f.SetValue(target, value);
	}

	// Blank art for what a scene or prefab holds: a 1x1 texture or a sprite of it.
	public static Texture2D Blank(string name)
	{
		Texture2D t = new Texture2D(1, 1);
		t.name = name;
		return t;
	}

	public static Sprite BlankSprite(string name)
	{
		return Sprite.Create(Blank(name), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
	}

	public static Tin.Dictionaries.UnityObjectSet Set(params GameObject[] objects)
	{
		Tin.Dictionaries.UnityObjectSet set = new Tin.Dictionaries.UnityObjectSet();
		foreach (GameObject go in objects)
			set[go.name] = go;
		return set;
	}

	public static TextMeshProUGUI[] Texts(string name, Transform parent, int count, float width, float height)
	{
		List<TextMeshProUGUI> list = new List<TextMeshProUGUI>();
		for (int i = 0; i < count; i++)
			list.Add(Label(name + i, parent, string.Empty, width, height));
		return list.ToArray();
	}
}
