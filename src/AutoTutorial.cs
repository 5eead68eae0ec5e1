using UnityEngine;

//the auto tutorial's fingers, on the left and on the right
public class AutoTutorial : MonoBehaviour {

	public Decoration[] fingers;
}
