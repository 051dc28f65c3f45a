using UnityEngine;

public class EasierSkins : AbstractFeature
{
	public override void OnApplyTesting()
	{
		// Sets a flag on GameManager; Achievement reads it to halve the objectives.
		GameManager.instance.easierSkins = true;
	}
}
