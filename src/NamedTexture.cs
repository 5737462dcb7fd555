using UnityEngine;

/// <summary>
/// A texture a GuiItem can switch to by name.
/// </summary>
[System.Serializable]
public class NamedTexture {
	public string name;
	public Texture2D texture;
}
