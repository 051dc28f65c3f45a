/*
 * When applied, sets the static normal-mode timer speed increase from the inspector.
 */
using UnityEngine;

public class NormalModeTimerSpeedFeature : AbstractFeature
{
	public float timerSpeedIncreseOverride = 0.15f;

	public override void OnApplyTesting()
	{
		NormalGameMode.timerSpeedIncrease = timerSpeedIncreseOverride;
	}
}
