using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The skins screen: one slot per ball, in shop order, cloned from the template under its parent.
/// </summary>
public class SkinUI : MonoBehaviour {
	[Serializable]
	public class EditorReferences {
		public Image			skinSlotPrefab;
		public GameObject		selectedMark;

		public GameObject		unlockConditionObject;
		public Text				unlockConditionText;
	}

	[SerializeField]
	public EditorReferences references = new EditorReferences();
	private List<Image> skinSlots = new List<Image>();
	private string lockedSkinId;

	public void InitSkinUI() {
		var balls = InventoryManager.instance.references.ballParameters;

		for (int i = 0; i < balls.Length; i++)
		{
			var slot = Instantiate(references.skinSlotPrefab, references.skinSlotPrefab.transform.parent);
			slot.name = balls[i].Id;
			skinSlots.Add(slot);
		}
		HideSkinUnlockCondition();
		RefreshUI();
	}

	/// <summary>
	/// Locked balls are dark, and hidden while locked if HideIfLocked; the selected one is marked.
	/// </summary>
	public void RefreshUI() {
		var balls = InventoryManager.instance.references.ballParameters;

		for (int i = 0; i < skinSlots.Count; i++)
		{
			bool unlocked = InventoryManager.instance.IsSkinUnlocked(balls[i].Id);
			skinSlots[i].sprite = balls[i].homeSprite;
			skinSlots[i].color = unlocked ? Color.white : Color.black;
			skinSlots[i].gameObject.SetActive(unlocked || !balls[i].HideIfLocked);
			if (balls[i] == InventoryManager.instance.CurrentBallParameters)
				references.selectedMark.transform.SetParent(skinSlots[i].transform, false);
		}
	}

	/// <summary>
	/// An unlocked ball is selected; a locked one shows how to unlock it, and offers to try it.
	/// </summary>
	public void CALLBACK_BUTTON_OnClickSkin(int index) {
		var ball = InventoryManager.instance.references.ballParameters[index];
		if (InventoryManager.instance.IsSkinUnlocked(ball.Id))
		{
			InventoryManager.instance.SelectSkin(ball.Id);
			HideSkinUnlockCondition();
			RefreshUI();
		}
		else
		{
			lockedSkinId = ball.Id;
			Achievement achievement = AchievementManager.instance.GetAchievementForSkin(ball.Id);
			references.unlockConditionText.text = achievement ? achievement.GetDescription() : string.Empty;
			references.unlockConditionObject.SetActive(true);
		}
	}

	public void CALLBACK_BUTTON_TrySkin() {
		UIManager.instance.RentSkin(lockedSkinId);
	}

	public void HideSkinUnlockCondition() {
		references.unlockConditionObject.SetActive(false);
	}
}
