/*
 * Direction in which a timer counts, up or down.
 */
using UnityEngine;

public enum TimerCountDirection  {
	Up, Down
}
