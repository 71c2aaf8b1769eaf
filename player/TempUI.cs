// TEMPORARY until the ui-stubs' Host UI part lands (then Program calls Host.Click/Type/ScreenText and this goes).
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class UI
{
	static IEnumerable<GameObject> Active()
	{
		foreach (GameObject root in Host.Roots)
			foreach (GameObject go in Walk(root.transform))
				yield return go;
	}

	static IEnumerable<GameObject> Walk(Transform t)
	{
		if (!t.gameObject.activeSelf) yield break;
		yield return t.gameObject;
		for (int i = 0; i < t.childCount; i++)
			foreach (GameObject go in Walk(t.GetChild(i)))
				yield return go;
	}

	public static bool Click(string name)
	{
		foreach (GameObject go in Active())
		{
			if (go.name != name) continue;
			PointerEventData data = new PointerEventData();
			foreach (MonoBehaviour mb in go.GetComponentsInChildren<MonoBehaviour>())
				if (mb.gameObject == go && mb is IPointerClickHandler) ((IPointerClickHandler)mb).OnPointerClick(data);
			return true;
		}
		return false;
	}

	public static bool Type(string name, string text)
	{
		foreach (GameObject go in Active())
		{
			if (go.name != name) continue;
			InputField f = go.GetComponent<InputField>();
			if (f != null) { f.text = text; f.onValueChanged.Invoke(text); f.onEndEdit.Invoke(text); return true; }
			TMPro.TMP_InputField g = go.GetComponent<TMPro.TMP_InputField>();
			if (g != null) { g.text = text; g.onValueChanged.Invoke(text); g.onEndEdit.Invoke(text); return true; }
		}
		return false;
	}

	public static string ScreenText()
	{
		StringBuilder sb = new StringBuilder();
		foreach (GameObject go in Active())
		{
			TMPro.TMP_Text t = go.GetComponent<TMPro.TMP_Text>();
			if (t != null && t.enabled && t.text.Trim().Length > 0) sb.AppendLine("  " + t.text.Trim().Replace("\n", "\n  "));
			Text u = go.GetComponent<Text>();
			if (u != null && u.enabled && u.text.Trim().Length > 0) sb.AppendLine("  " + u.text.Trim());
			if (go.GetComponent<Button>() != null) sb.AppendLine("  [" + go.name + "]");
		}
		return sb.ToString();
	}
}
