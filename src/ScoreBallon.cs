using UnityEngine;

//a balloon with the best or a friend's score, floating on the island with that number
public class ScoreBallon : MonoBehaviour {

	public SpriteText label;
	public PackedSprite balloon;
	//colour of each BalloonType
	public Color[] typeColors;
	public float floatSpeed = 1f;
	public float releaseTime = 2f;

	protected bool released;

	public void init(BalloonType type, int score, string playerName) {
		label.Text = playerName + " " + score;
		balloon.SetColor(typeColors[(int)type]);
	}

	public void release() {
		released = true;
		Destroy(gameObject, releaseTime);
	}

	void Update() {
		if (released) {
			transform.position += floatSpeed * Time.deltaTime * Vector3.up;
		}
	}
}
