using UnityEngine;

/// <summary>
/// A plain coloured shape on a Renderer. Its x is its left edge, and at a scale of 1 it spans the
/// screen's width and height; color is the colour set, whatever the alpha.
/// </summary>
public class UIView : MonoBehaviour {
	public Color color = Color.white;

	public void setColor(Color color) {
		this.color = color;
		float alpha = GetComponent<Renderer>().material.color.a;
		GetComponent<Renderer>().material.color = new Color(color.r, color.g, color.b, alpha);
	}

	public void setAlpha(float alpha) {
		Color current = GetComponent<Renderer>().material.color;
		GetComponent<Renderer>().material.color = new Color(current.r, current.g, current.b, alpha);
	}

	public void setCenter(float x, float y, float z) {
		setPosition(x - transform.localScale.x * Board.ScreenWidth / 2, y, z);
	}

	public void setPosition(float x, float y, float z) {
		transform.position = new Vector3(x, y, z);
	}

	public void setSize(float width, float height) {
		transform.localScale = new Vector2(width / Board.ScreenWidth, height / Board.ScreenHeight);
	}
}
