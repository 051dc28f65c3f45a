using UnityEngine;

public class EasierSkins : AbstractFeature
{
	public override void OnApplyTesting()
	{
		// Sets a flag on GameManager; nothing in GameManager reads it.
		GameManager.instance.easierSkins = true;
	}
}
