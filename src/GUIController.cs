using UnityEngine;

//the game screen's labels and panels
public class GUIController : MonoBehaviour {

	public AutoTutorial autoTutorial;
	public SpriteText scoreLabel;
	public SpriteText coinsLabel;
	public SpriteText bestLabel;
	public UIPanel lostPanel;
	public UIPanel dropPanel;
	//on the left and on the right
	public UIPanel[] signs;
	public UIPanel[] obstacleTutorials;
	public UIPanel obstaclePointer;
	public UIPanel blinkPanel;
}
