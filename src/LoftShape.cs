/*
 * A plain data holder for one cross-section profile and its material, collision, visibility and
 * display settings. The only constructor copies each argument into the same-named field, so the
 * field initializers are always replaced.
 */
using UnityEngine;

public class LoftShape {
	public enum  Side {
		Left,
		Centre,
		Right
	}
	public Side side;	
	public string name;
	public Vector2[] crossSection;
	public float[] vs;
	public float uScale;
	public Material material;
	public bool collide;
	public bool visible;
	
	public int [] showTurnCategories = new int[0];
	
	public int ads = -1;
	public int hidePattern;
	public int showPattern = 1;
	public string water = "any";
	
	/// <summary>
	/// The arrays are stored by reference, so later changes the caller makes to them show up here.
	/// </summary>
	public LoftShape(string name, Vector2[] crossSection, float uScale, float [] vs, Material material, bool collide, bool visible, Side side, int [] showTurnCategories, int ads, int hidePattern, int showPattern, string water) {
		this.name = name;
		this.crossSection = crossSection;
		this.uScale = uScale;
		this.vs = vs;
		this.material = material;
		this.collide = collide;
		this.visible = visible;
		this.side = side;
		this.showTurnCategories = showTurnCategories;
		this.ads = ads;
		this.hidePattern = hidePattern;
		this.showPattern = showPattern;
		this.water = water;
			}
}
