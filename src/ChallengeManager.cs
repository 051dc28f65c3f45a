/*
 * A singleton that creates one child copy of each challenge prefab at Awake, refreshes each copy's
 * completion flag and keeps the list the UI reads. Loading a challenge resets its score and gives
 * the game manager a fresh instance of its game mode prefab. ChallengeOver asks the current
 * challenge whether it succeeded, runs the matching hook, then ends the game.
 */
using System.Collections.Generic;
using UnityEngine;

public class ChallengeManager : MonoBehaviour {
	public static ChallengeManager instance;
	
	public List<Challenge>		ChallengeList = new List<Challenge>();
	public List<Challenge>		ChallengePrefabList;
	public Challenge			CurrentChallenge;
	
	private bool hasChallengeStarted;
	
	void Awake()
	{
		instance = this;
		
		ChallengeList.Clear();
		foreach (var prefab in ChallengePrefabList) {
			var c = Instantiate(prefab);
			c.transform.parent = this.transform;
			c.CheckComplete();	
			ChallengeList.Add(c);
		}
	}

	public void LoadChallenge(Challenge c) {
		CurrentChallenge = c;
		CurrentChallenge.OnChallengeStart();
		GameManager.instance.SelectMode(Instantiate(CurrentChallenge.gameModePrefab));
	}

	public void ChallengeOver() {
		if (CurrentChallenge.IsValid()) {
			CurrentChallenge.OnChallengeSucceed();
		}
		else {
			CurrentChallenge.OnChallengeFail();
		}
		GameManager.instance.GameOver();
	}

	public int GetCompleteChallengeCount() {
		var totalCount = 0;
		foreach (var c in ChallengeList) {
			if (c.IsComplete) {
				totalCount++;
			}
		}
		return totalCount;
	}

	public int GetChallengeCount() {
		return ChallengeList.Count;
	}
}
