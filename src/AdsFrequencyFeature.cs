/*
 * When applied, sets the game manager's minimum time and minimum game count between FS ads from
 * the two inspector values.
 */
using UnityEngine;
using System;

public class AdsFrequencyFeature : AbstractFeature
{
	[System.Serializable]
	public class EditorReferences
	{
		public int timeBetweenAds = 30;
		public int gameCountBetweenAds = 2;
	}

	[SerializeField]
	public EditorReferences references = new EditorReferences();
	
	public override void OnApplyTesting()
	{
		GameManager.instance.minTimeBetweenTwoFSAds = references.timeBetweenAds;
		GameManager.instance.minGameCountBetweenFSAds = references.gameCountBetweenAds;
	}
}
