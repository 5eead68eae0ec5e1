/*
 * Name and score of a friend; comparison orders by score, ascending, and throws if the other
 * object is not a FriendScore.
 */
using UnityEngine;

public class FriendScore : System.IComparable {

	public string friendName;
	public int score;
	public bool shown;

	public FriendScore(string n, int v) {

		friendName = n;
		score = v;
		shown = false;
	}

	public int CompareTo(object obj) {

		FriendScore fs = obj as FriendScore;
		return score.CompareTo(fs.score);
	}
}
