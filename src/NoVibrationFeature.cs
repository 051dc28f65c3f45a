/*
 * Applying this feature turns vibrations off through GameManager's flag.
 */
using UnityEngine;

public class NoVibrationFeature : AbstractFeature
{
	public override void OnApplyTesting()
	{
    GameManager.instance.enableVibrations = false;
	}
}
