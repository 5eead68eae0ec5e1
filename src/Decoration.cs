/*
 * A placeable scenery item. It measures its sprite width, shows and hides through the sprite's
 * UIPanel, can play a delayed random sound on show, and mirrors itself either through the sprite
 * size or through the model's scale.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class Decoration : MonoBehaviour {
	public PackedSprite sprite;
	public DecorationType requiredType = DecorationType.NONE;
	public bool canBeFlipped = true;
	
	public Transform[] identityItems;
	
	public bool setInitialScale;
	protected Vector3 initialScale = new Vector3(0,0,1);
	
	public bool hasSound;
	public float playTimeout = 0;
	
	public int clipIndexMin = 5;
	public int clipIndexDiff = 3;
	
	public bool flipScale;
	public Transform modelTr;

	public float getWidth() {
		// Abs is needed because flip can make the sprite width negative.
		return Mathf.Abs(sprite.transform.localScale.x*sprite.width);
	}

	public float getHalfWidth() {
		return getWidth()/2;
	}
	

	public virtual void show() {
		for(int i = 0; i < identityItems.Length;i++) {
			Vector3 lossy = identityItems[i].parent.lossyScale;
		}

		UIPanel p = sprite.GetComponent<UIPanel>();

		if(setInitialScale) {
			// With the default initialScale, the sprite's x and y scale are zero before BringIn
			// runs.
			sprite.transform.localScale = initialScale;
		}

		p.BringIn();

		if(hasSound) {
			StartCoroutine(scheduledPlaySound(playTimeout));
		}
	}


	IEnumerator scheduledPlaySound(float t) {
		yield return new WaitForSeconds(t);

		// With the defaults 5 and 3, the truncated product gives clips 5, 6 or 7, or 8 only when
		// Random.value is exactly 1.
		int index = clipIndexMin + (int)(UnityEngine.Random.value * clipIndexDiff);
		SoundEngine.getInstance().playClip(ClipType.ADDITIONAL_EFECTS,index);
	}

	public virtual void hide() {
		UIPanel p = sprite.GetComponent<UIPanel>();

		p.Dismiss();
	}

	public void flip() {
		if(canBeFlipped) {
			// A negative width mirrors the sprite. Sprite flipping takes priority over flipScale.
			sprite.SetSize(-sprite.width,sprite.height);
		} else if(flipScale) {
			modelTr.transform.localScale = new Vector3(-modelTr.transform.localScale.x,modelTr.transform.localScale.y,modelTr.transform.localScale.z);
		}
	}
}
