using UnityEngine;

public class SeaPart : MonoBehaviour
{
	public Renderer renderer;

	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
}
