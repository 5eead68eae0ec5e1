//music of each world and of the bonus world
public enum MusicType {
	LEVEL1,
	LEVEL2,
	BONUS
}
