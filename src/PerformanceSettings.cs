/*
 * Quality ladder base: subclasses define the top level and step currentSetting down or up.
 */
using UnityEngine;

public abstract class PerformanceSettings : MonoBehaviour {

	public abstract int MaxSetting {get;}
	public abstract void DecreaseQuality();
	public abstract void IncreaseQuality();
	protected int currentSetting;

	public int CurrentSetting {get {return currentSetting;}}
}
