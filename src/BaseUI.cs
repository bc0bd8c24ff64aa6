/*
 * Helpers for UI behaviours. They fill Text components either through the localisation lookup L.S
 * or with a literal string, and they instantiate prefabs into layout groups.
 */
using UnityEngine;
using UnityEngine.UI;

using com.raldaRex.dv8.util;
using com.raldaRex.dv8.game;

public class BaseUI : CachedMB {
	/// <summary>
	/// The Text is found by a child path under this transform. A null Text, from a failed lookup or
	/// passed in directly, is skipped without error.
	/// </summary>
	protected void Langify(string path, string langName, bool setDirectly = false) {
		Text text = GameUtil.FindComponent<Text>(transform, path);
		Langify(text, langName, setDirectly);
	}

	protected void Langify(Text text, string langName, bool setDirectly = false) {
		if (text != null) {
			if (setDirectly) {
				text.text = langName;
			} else {
				text.text = L.S(langName);
			}
		}
	}

	protected void SetAmountText(Text text, int amount) {
		Langify(text, amount.ToString(), true);
	}

	protected T GetGridComponent<T>(GameObject prefab, LayoutGroup grid) {
		GameObject featGo = GameObject.Instantiate(prefab) as GameObject;
		T ret = featGo.GetComponent<T>();
		// worldPositionStays false keeps the prefab's local layout values instead of preserving
		// its world position, so the layout group can place it.
		featGo.transform.SetParent(grid.transform, false);

		return ret;
	}

	protected T GetGridComponent<T>(T prefab, LayoutGroup grid) where T : Component {
		T instance = GameObject.Instantiate(prefab) as T;
		instance.transform.SetParent(grid.transform, false);

		return instance;
	}

	/// <summary>
	/// Only one axis of anchoredPosition is replaced. For example, vertical with 0 sets y to 0 and
	/// leaves x as it was.
	/// </summary>
	protected void ResetGridLayout(LayoutGroup grid, float position, bool isVertical = true) {
		RectTransform rect = grid.GetComponent<RectTransform>();
		Vector2 localPoint = rect.anchoredPosition;

		if (isVertical) {
			localPoint.y = position;
		} else {
			localPoint.x = position;
		}

		rect.anchoredPosition = localPoint;
	}
}
