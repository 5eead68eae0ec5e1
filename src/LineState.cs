/// <summary>
/// The three states a line may be in: ACTIVE, STICKED or DEAD.
/// </summary>
public enum LineState {
	ACTIVE,
	STICKED,
	DEAD
}
