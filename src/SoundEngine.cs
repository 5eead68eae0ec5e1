/*
 * Plays music and effects through two AudioSources. The instance is kept static in Awake for
 * getInstance. soundOn gates effects and whether music starts, and music clips are picked in
 * MusicType's order.
 */
using UnityEngine;

//the game's music and sound effects
public class SoundEngine : MonoBehaviour {

	protected static SoundEngine instance;

	public bool soundOn = true;
	public AudioSource musicSource;
	public AudioSource effectsSource;
	//one for each MusicType
	public AudioClip[] musicClips;
	public AudioClip[] additionalEffects;
	public AudioClip bonusClip;
	public AudioClip splashClip;

	public static SoundEngine getInstance() {
		return instance;
	}

	void Awake() {
		instance = this;
	}

	public bool isPlayingSound() {
		return soundOn;
	}

	public void playClip(ClipType type, int index) {
		if (soundOn) {
			effectsSource.PlayOneShot(getClip(type, index));
		}
	}

	protected AudioClip getClip(ClipType type, int index) {
		switch (type) {
		case ClipType.BONUS:
			return bonusClip;
		case ClipType.SPLASH:
			return splashClip;
		default:
			// Only here does index matter. It must lie within additionalEffects; BONUS and SPLASH
			// ignore it.
			return additionalEffects[index];
		}
	}

	public void playMusic(MusicType type) {
		musicSource.clip = musicClips[(int)type];
		if (soundOn) {
			musicSource.Play();
		}
	}
}
