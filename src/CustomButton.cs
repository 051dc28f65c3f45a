/*
 * Fakes a button press by moving the button's rect between its up and down anchored positions, by
 * default y 16 and y 9. Presses are ignored while the button is not interactable, and disabling
 * the component releases it.
 */
using UnityEngine;
using UnityEngine.UI;

public class CustomButton : MonoBehaviour {
	[System.Serializable]
	public class EditorReferences {
		public Button 			button;
		public RectTransform 	buttonTransform;
		public Image[]			images;

		public Vector2			upPosition = new Vector2(0, 16),
								downPosition = new Vector2(0, 9);
	}


	[SerializeField]
	public EditorReferences references = new EditorReferences();

	void OnDisable() {
		CALLBACK_BUTTON_ReleasePress();
	}
	
	/// <summary>
	/// Applies the one sprite to every listed image.
	/// </summary>
	public void SetSprite(Sprite s) {
		foreach (var i in references.images) {
            i.sprite = s;
		}
	}
	
    public void CALLBACK_BUTTON_Press() {
	    if (!references.button.interactable)
            return;
        references.buttonTransform.anchoredPosition = references.downPosition;
	}

    public void CALLBACK_BUTTON_ReleasePress() {
		references.buttonTransform.GetComponent<RectTransform>().anchoredPosition = references.upPosition;
	}
}
