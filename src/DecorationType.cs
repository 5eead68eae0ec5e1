//kinds of the worlds' decoration groups
public enum DecorationType {
	NONE,
	ADDITION,
	BUILDING,
	FISHERMAN
}
