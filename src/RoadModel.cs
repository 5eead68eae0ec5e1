/*
 * Stretches the street texture's vertical tiling to two repeats per unit of length.
 */
using UnityEngine;

public class RoadModel : MonoBehaviour
{
	public Renderer streetRenderer;

	public void setLength(float len)
	{
		streetRenderer.material.mainTextureScale = new Vector3 (1, 2 * len);
	}
}
