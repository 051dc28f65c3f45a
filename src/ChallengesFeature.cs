/*
 * When applied, hides the fake challenges button object and activates the real one.
 */
using UnityEngine;
using System;

public  class ChallengesFeature : AbstractFeature
{
	[System.Serializable]
	public class EditorReferences
	{
		public GameObject challengesFakeButton;
		public GameObject challengesRealButton;
	}

	[SerializeField]
	public EditorReferences references = new EditorReferences();

	public override void OnApplyTesting()
	{
		references.challengesFakeButton.SetActive(false);
		references.challengesRealButton.SetActive(true);
	}

}
