/*
 * One button in the challenge list. It shows its 1-based position and colors its texts and button
 * images with one of six patterns, chosen by the challenge's difficulty and completion flag.
 * ChallengeUI clones it, calls Init, sets ui, and calls RefreshSlot again when progress changes. A
 * click lowers the button visually and opens this challenge's popup.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ChallengeSlot : MonoBehaviour {
	private Challenge			challenge;
	private int 				buttonIndex;
	public 	ChallengeUI			ui;

	[Serializable]
	public class ColorPattern {
		public Color text;
		public Color textShadow1;
		public Color textShadow2;
		public Color button;
		public Color buttonShadow;

		/// <summary>
		/// Every color starts white, so a pattern left unset shows white instead of the default
		/// fully transparent black.
		/// </summary>
		public ColorPattern() {
			text = Color.white;
			textShadow1 = Color.white;
			textShadow2 = Color.white;
			button = Color.white;
			buttonShadow = Color.white;
		}
	}

	[Serializable]
	public class EditorReferences {
		public TextThick 				indexText;
		public Text 					text1;
		public Text 					text2;
		public Text 					text3;
		public Image 					buttonImage1;
		public Image 					buttonImage2;

		public ColorPattern				easyColorPattern;
		public ColorPattern				mediumColorPattern;
		public ColorPattern				hardColorPattern;
		
		public ColorPattern				easyColorPatternCompleted;
		public ColorPattern				mediumColorPatternCompleted;
		public ColorPattern				hardColorPatternCompleted;

		public CustomButton				customButton;
	}


	
	[SerializeField]
	public EditorReferences references = new EditorReferences();


	public void Init(Challenge c, int slotIndex) {
		challenge = c;
		buttonIndex = slotIndex;
		RefreshSlot();
	}

	public void RefreshSlot() {
		references.indexText.text = (buttonIndex + 1).ToString();
		// A difficulty outside the three cases leaves the colors as they were.
		switch (challenge.difficulty)
		{
			case Challenge.Difficulty.Easy:
				SetColorPattern(challenge.IsComplete ? references.easyColorPatternCompleted : references.easyColorPattern);
				break;
			case Challenge.Difficulty.Medium:
				SetColorPattern(challenge.IsComplete ? references.mediumColorPatternCompleted : references.mediumColorPattern);
				break;
			case Challenge.Difficulty.Hard:
				SetColorPattern(challenge.IsComplete ? references.hardColorPatternCompleted : references.hardColorPattern);
				break;
		}
	}
	
	private void SetColorPattern(ColorPattern pattern) {
		// text2 and text3 take the two text shadow colors, and buttonImage2 takes the button
		// shadow color.
		references.text1.color = pattern.text;
		references.text2.color = pattern.textShadow1;
		references.text3.color = pattern.textShadow2;
		references.buttonImage1.color = pattern.button;
		references.buttonImage2.color = pattern.buttonShadow;
	}

	public void CALLBACK_BUTTON_OnClickChallenge() {
		references.customButton.CALLBACK_BUTTON_Press();
		ui.ShowPopUp(challenge);
	}
}
