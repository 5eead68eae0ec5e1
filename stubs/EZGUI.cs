// Replacement of EZ GUI (Unity Asset Store; no registry serves it), written from its callers in src/:
// sprites with a size and a colour, panels brought in and dismissed, and text labels. Nothing is
// drawn: a label shows its text in the log, as the console is this player's screen.
using UnityEngine;

public class PackedSprite : MonoBehaviour
{
	public float width = 1f;
	public float height = 1f;
	public Color color = Color.white;

	public void SetSize(float w, float h)
	{
		width = w;
		height = h;
	}

	public void SetColor(Color c)
	{
		color = c;
	}
}

public class UIPanel : MonoBehaviour
{
	public void BringIn()
	{
		gameObject.SetActive(true);
	}

	public void Dismiss()
	{
		gameObject.SetActive(false);
	}
}

public class SpriteText : MonoBehaviour
{
	[SerializeField] string text = "";

	public string Text {
		get { return text; }
		set {
			if (value != text) {
				text = value;
				Debug.Log(name + ": " + text);
			}
		}
	}
}
