using UnityEngine;

/// <summary>
/// One action of a GuiItem: on the given mouse event, target gets function with value.
/// </summary>
[System.Serializable]
public class GuiAction {
	public MouseAction onMouse;
	public GameObject target;
	public string function;
	public string value;
}
