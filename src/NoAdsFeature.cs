/*
 * Applying this feature turns off ads and rewarded videos.
 */
using UnityEngine;

public class NoAdsFeature : AbstractFeature
{
	public override void OnApplyTesting()
	{
		GameManager.instance.noAds = true;
		GameManager.instance.noRewarded = true;
	}
}
