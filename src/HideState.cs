/// <summary>
/// The five stages of a hide cycle, from GOING_DOWN to SHOWN.
/// </summary>
public enum HideState {
	GOING_DOWN,
	GOING_UP,
	HIDDEN,
	SHOWING,
	SHOWN
}
