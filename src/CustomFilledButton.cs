/*
 * Sets the button image fill and widens a shadow's anchors along a circular curve as the fill
 * grows.
 */
using UnityEngine;
using UnityEngine.UI;

public class CustomFilledButton : MonoBehaviour {
	[System.Serializable]
	public class EditorReferences {
		public Image		buttonSprite;
		public RectTransform shadowSprite;
	}


	[SerializeField]
	public EditorReferences references = new EditorReferences();
	
	public void SetFillAmount(float amount) {
		amount = Mathf.Clamp01(amount);
		references.buttonSprite.fillAmount = amount;

		// xOffset goes from -1 at amount 0 to 0 at amount 0.5 and stays 0 after that, and
		// cos(asin(x)) is sqrt(1-x²); so amount 0.25 gives x -0.5, circle about 0.87 and anchors
		// about 0.07 to 0.93.
		float xOffset = Mathf.Clamp(Mathf.Lerp(-1, 1, amount), -1f, 0f);
		float circle = Mathf.Cos(Mathf.Asin(xOffset));
		references.shadowSprite.anchorMin = new Vector2(Mathf.Lerp(0.5f, 0f, circle), 0.5f);
		references.shadowSprite.anchorMax = new Vector2(Mathf.Lerp(0.5f, 1f, circle), 0.5f);
	}
}
