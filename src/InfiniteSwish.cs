using UnityEngine;

public class InfiniteSwish : AbstractFeature
{
	public override void OnApplyTesting()
	{
		// Sets a flag on GameManager; nothing in GameManager reads it.
		GameManager.instance.infiniteSwish = true;
	}
}
