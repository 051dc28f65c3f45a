using UnityEngine;

/// <summary>
/// Objective follows the best score stored under ScorePlayerPrefKey. AddPoints never ends the
/// challenge by itself.
/// </summary>
public class ChallengeEndless : Challenge {
	public string ScorePlayerPrefKey = "ChallengeEndless";
	int bestAtStart;

	void Awake() {
		Objective = PlayerPrefs.GetInt(ScorePlayerPrefKey, 0);
	}

	public override void OnChallengeStart() {
		base.OnChallengeStart();
		bestAtStart = Objective;
	}

	public override void AddPoints(int points) {
		score += points;
		if (score > PlayerPrefs.GetInt(ScorePlayerPrefKey, 0))
		{
			Objective = score;
			PlayerPrefs.SetInt(ScorePlayerPrefKey, score);
		}
	}

	/// <summary>
	/// Strictly greater: equalling the best at the start does not count as success.
	/// </summary>
	public override bool IsValid() {
		return score > bestAtStart;
	}
}
