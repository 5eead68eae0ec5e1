/// <summary>
/// SoundEngine maps BONUS and SPLASH to single clips; the rest index additionalEffects.
/// </summary>
public enum ClipType {
	ADDITIONAL_EFECTS,
	BONUS,
	SPLASH
}
