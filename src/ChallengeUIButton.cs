/*
 * A challenge button keyed by list index. It labels itself with a 1-based number and opens the
 * popup for the manager's challenge at that index. Its background color comes from an array
 * indexed by difficulty, where Easy is 0, Medium is 1 and Hard is 2.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChallengeUIButton : MonoBehaviour {
	[SerializeField]
	public EditorReferences references = new EditorReferences();
	
	private ChallengeUI ui;
	private int challengeIndex;

	[System.Serializable]
	public class EditorReferences {
		public Image background;
		public Text challengeText;
		public Color[] difficultyColors;
	}

	public void SetUI(ChallengeUI challengeUI) {
		ui = challengeUI;
	}

	public void SetIndex(int id) {
		challengeIndex = id;
		references.challengeText.text = string.Format("Challenge {0}", id + 1);
	}

	public void CALLBACK_BUTTON_OnClick() {
		ui.ShowPopUp(ChallengeManager.instance.ChallengeList[challengeIndex]);
	}

	public void SetDifficulty(Challenge.Difficulty difficulty) {
		references.background.color = references.difficultyColors[(int) difficulty];
	}
}
