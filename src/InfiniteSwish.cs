using UnityEngine;

public class InfiniteSwish : AbstractFeature
{
	public override void OnApplyTesting()
	{
		// Sets a flag on GameManager; NormalGameMode reads it to lift the multiplier cap.
		GameManager.instance.infiniteSwish = true;
	}
}
