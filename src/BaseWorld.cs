/*
 * Holds inspector-set data for one world, including name, index, background colour, decoration
 * sets and music, plus the level's corner transforms.
 */
using UnityEngine;

public class BaseWorld : MonoBehaviour {


	public int worldIndex = 0;

	public string worldName;

	public Color backgroundColor;

	protected Transform topLeft;
	protected Transform bottomRight;
	public Decoration[] worldBuildings;
	public Decoration[] worldAdditions;
	public Decoration[] worldInitials;
	public Decoration[] worldFishermans;
	public MusicType levelMusic = MusicType.LEVEL1;

	/// <summary>
	/// Only stores the corners; subclasses that override it can do more.
	/// </summary>
	public virtual void init(Transform topL, Transform bottomR)
	{
		topLeft = topL;
		bottomRight = bottomR;
	}
}
