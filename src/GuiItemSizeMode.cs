using UnityEngine;
/// <summary>
/// GUIItem.sizeMode. determines how the texture is stretched across an item independent size rect
/// </summary>
public enum GuiItemSizeMode{
	/// <summary>
	/// Scale stretches the texture over the item; Crop cuts it instead.
	/// </summary>
	Scale,
	Crop
}
