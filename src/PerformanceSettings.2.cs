using UnityEngine;

/// <summary>
/// Quality levels run from 0 to MaxSetting; subclasses decide what each step changes.
/// </summary>
public abstract class PerformanceSettings : MonoBehaviour
{
    public abstract int MaxSetting { get; }

    protected int currentSetting = 0;

    public int CurrentSetting
    {
        get
        {
            return currentSetting;
        }
    }

    public abstract void IncreaseQuality();

    public abstract void DecreaseQuality();
}
