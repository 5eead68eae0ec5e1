/*
 * Starts loading scene 1 asynchronously and shows the percentage, faking progress once the real
 * value sits at 90.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class StartScene : MonoBehaviour {

	protected float startTime;
	protected bool loaded;

	public SpriteText progressLab;

	protected float lastChangeTime;
	public float loadSceneTimeout = 1.0f;

	private int counter = 0;

	protected int lastVal = 0;
	protected string loadingScene = "loading";
	protected AsyncOperation loadOp;

	void Start () {

		Debug.Log("Starting... " + Time.time);

		loadOp = SceneManager.LoadSceneAsync(1);
	}
	
	// Update is called once per frame
	void Update () {

		int progVal = (int)(loadOp.progress * 100);
		// At 90, or when the value drops, it adds a counter every 0.3 seconds, giving 90, 91, 92
		// up to 100. Between steps it keeps showing the last faked value.
		if (progVal == 90 || progVal < lastVal)
		{
			if (Time.time - lastChangeTime > 0.3f)
			{
				lastChangeTime = Time.time;
				progVal += counter;
				if (counter < 10)
				{
					counter++;
				}
				if (progVal > 100)
				{
					progVal = 100;
				}
				lastVal = progVal;
			}
			else if (lastVal != 0)
			{
				progVal = lastVal;
			}
		}

		progressLab.Text = progVal.ToString() + "%";
	}

	
}
