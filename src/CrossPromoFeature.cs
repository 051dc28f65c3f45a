/*
 * Applying this feature turns on cross promotion in GameManager and activates the promo object,
 * with its child RawImage disabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class CrossPromoFeature : AbstractFeature
{
	[System.Serializable]
	public class EditorReferences
	{
		public GameObject crossPromoObject;
	}

	[SerializeField]
	public EditorReferences references = new EditorReferences();

	public override void OnApplyTesting()
	{
		GameManager.instance.enableCrossPromotion = true;
		references.crossPromoObject.SetActive(true);
		references.crossPromoObject.GetComponentInChildren<RawImage>().enabled = false;
	}
}
