/*
 * When applied, turns on showing ads after the score in normal games.
 */
using UnityEngine;

public class AdsPlacementFeature : AbstractFeature
{
	public override void OnApplyTesting()
	{
		GameManager.instance.showAdsAfterScoreInNormalGame = true;
	}
}
