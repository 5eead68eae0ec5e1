/*
 * Shows a portal decoration on a random share of islands. init rolls once against
 * portalProbability, stores the result, and shows or hides the portal object to match. The same
 * flag makes the island count as special.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Island with a portal to next world
/// </summary>
public class IslandPortal : Island {

	public Decoration portal;

	public float portalProbability;

	protected bool portalActive;

	public int specialWorldIndex;

	public override void init(IslandsRow rw, bool hasCoin){
		base.init(rw, hasCoin);
		portal.sprite.transform.localScale = new Vector3(1, 1, 1);
		// Random.value lies between 0 and 1, so a probability of 0.25 activates about one island
		// in four, and 0 never activates it.
		portalActive = Random.value < portalProbability;
		updatePortal();
	}

	public override bool isSpecialIsland(){
		return hasPortal();
	}

	public void punchPortal(){
		portal.show();
	}

	public void hidePortal(){
		portal.show();
		StartCoroutine(scheduledPortalHide(0.3f));
	}

	/// <summary>
	/// Leaves the portal visible for the given number of seconds before hiding it.
	/// </summary>
	private IEnumerator scheduledPortalHide(float time){
		yield return new WaitForSeconds(time);
		portal.hide();
	}

	public override void handleLineSticked(){
		base.handleLineSticked();
	}

	public bool hasPortal(){
		return portalActive;
	}

	protected void updatePortal(){
		Debug.Log("Activating portal: " + portalActive);
		portal.gameObject.SetActive(portalActive);
	}
}
