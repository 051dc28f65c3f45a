/*
 * A challenge tracks a score against an objective and records success as a PlayerPrefs key named
 * by its ID. As soon as points reach the objective, it asks the challenge manager to end the run.
 * Subclasses may override how points count and what counts as success. Title and description are
 * localization keys, and the description gets the objective written in a difficulty color.
 */
using Lean.Localization;
using UnityEngine;

public class Challenge : MonoBehaviour {
	public enum Difficulty { Easy, Medium, Hard}

	public string			ChallengeId;
	public float			Time;
	public int 				Objective;
	public string			Title;
	public string			Description;
	public Difficulty 		difficulty = Difficulty.Easy;
	public bool 			UseNormalGameTimer;
	public bool 			ResetOnContinue;
	public GameMode			gameModePrefab;
	public bool				IsComplete = false;
	public BallParameters	challengeSpecialBall;

	protected int score = 0;
	
	public void CheckComplete() {
        // Completion is only the presence of the key, whatever value is stored under it.
        IsComplete = PlayerPrefs.HasKey(ChallengeId);
	}

	public virtual void SetPoints(int points) {
		score = points;
		if (IsValid())
			ChallengeManager.instance.ChallengeOver();
	}

	public virtual void AddPoints(int points) {
		score += points;
		if (IsValid())
			ChallengeManager.instance.ChallengeOver();
	}
	
	public virtual bool IsValid() {
		return score >= Objective;
	}

	public virtual void OnChallengeStart() {
		score = 0;
	}

	public virtual void OnChallengeSucceed() {
		IsComplete = true;
		PlayerPrefsX.SetBool(ChallengeId, true);
	}

	public virtual void OnChallengeFail() {

	}

	public virtual string GetTitle() {
		return LeanLocalization.GetTranslationText(Title);
	}

	public virtual string GetDescription() {
		var text = LeanLocalization.GetTranslationText(Description);
		if (text != null) {
			var color = "FFFFFFFF";
			switch (difficulty) {
				case Difficulty.Easy: color = "2AFFFFFF"; break;
				case Difficulty.Medium: color = "FFB402FF"; break;
				case Difficulty.Hard: color = "FF292BFF"; break;
			}
			text = text.Replace("{X}", string.Format("<color=#{0}>{1}</color>", color, this.Objective));
			// A Time of -1 or below leaves {T} in the text unreplaced.
			if (Time > -1f)
				text = text.Replace("{T}", this.Time.ToString());
		}
		return text;
	}
}
