/*
 * Thin wrappers over node calls that do nothing when the node lookup returned null, so callers can
 * pass GetUINode results straight in.
 */
using FC.UI;
using UnityEngine;

// Null-safe node helpers.
public static class UIHelper
{
	public static void Visiable(UINode node, bool visible)
	{
		if (node != null) node.gameObject.SetActive(visible);
	}

	public static void SetClick(UINode node, UIEventListener.VoidDelegate onClick)
	{
		if (node != null) UIEventListener.Get(node.gameObject).onClick = onClick;
	}

	public static void SetData(UINode node, object data)
	{
		if (node != null) node.SetData(data);
	}

	public static void SetLabelColor(UINode node, string colorName)
	{
		if (node == null) return;
		// Only "red" and "gray" are mapped; any other name, null included, sets white.
		switch (colorName)
		{
			case "red": node.color = Color.red; break;
			case "gray": node.color = Color.gray; break;
			default: node.color = Color.white; break;
		}
	}
}
