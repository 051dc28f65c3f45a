/*
 * Applying this feature lets GameManager drop post processing when the frame rate is low.
 */
using UnityEngine;

public class NoPostProcess : AbstractFeature
{
	public override void OnApplyTesting()
	{
		GameManager.instance.enablePerformanceAdjustement = true;
	}
}
