/// <summary>
/// Used to index ScoreBallon.typeColors; BEST picks the first colour.
/// </summary>
public enum BalloonType {
	BEST,
	FRIEND
}
