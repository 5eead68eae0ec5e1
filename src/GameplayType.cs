/// <summary>
/// Two gameplay kinds: the normal run and the special world.
/// </summary>
public enum GameplayType {
	NORMAL,
	SPECIAL_WORLD
}
