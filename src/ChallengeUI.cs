/*
 * Builds and drives the challenge menu: one slot per challenge, a global progress bar with a
 * count, and a description popup. Slots call ShowPopUp with their challenge, which stores it as
 * current for the retry and launch paths. LaunchChallenge blocks input, tells the UI manager,
 * closes the popup and loads the challenge after a short delay.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;

public class ChallengeUI : MonoBehaviour {
	private CanvasGroup canvasGroup;
	
	private Challenge currentChallenge;
	
	[Serializable]
	public class EditorReferences {
		public ChallengeSlot challengeSlotPrefab;
		
		public GameObject challengeDescriptionObject;
		public Transform helpWindow;
		public Image fade;
		public Text challengeNumberText;
		public Text challengeDescriptionText;
		public RectTransform challengeDescriptionlayoutGroup;

		public RectTransform globalProgressionBar;
		public Text globalProgressionText;

		public ScrollRect scroll;

		public GameObject playButton;
		public GameObject replayButton;
	}

	[SerializeField]
	public EditorReferences references = new EditorReferences();
	private List<ChallengeSlot> challengeSlots = new List<ChallengeSlot>();
	
	void Awake() {
		canvasGroup = GetComponent<CanvasGroup> ();
	}

	public void InitChallengeUI() {
		// Slot i gets index i in the manager's list order, so its displayed number equals list
		// position plus one.
		var allChallenges = ChallengeManager.instance.ChallengeList.ToArray();

		for (int i = 0; i < allChallenges.Length; i++)
		{
			var slot = Instantiate(references.challengeSlotPrefab, references.challengeSlotPrefab.transform.parent);
			slot.Init(allChallenges[i], i);
			slot.ui = this;
			slot.gameObject.SetActive(true);
			challengeSlots.Add(slot);
		}
	}
	
	public void RefreshUI() {
		// The bar width is the completed fraction: for example, 3 of 12 complete gives anchorMax x
		// 0.25 and the text 3/12.
		references.globalProgressionBar.anchorMax = new Vector2(ChallengeManager.instance.GetCompleteChallengeCount() / (float) ChallengeManager.instance.GetChallengeCount(), 1);
		references.globalProgressionText.text = string.Format("{0}/{1}", ChallengeManager.instance.GetCompleteChallengeCount(), ChallengeManager.instance.GetChallengeCount());

		for (int i = 0; i < challengeSlots.Count; i++)
		{
			challengeSlots[i].RefreshSlot();
		}

		references.scroll.verticalNormalizedPosition = 1;
	}

	public void ShowPopUp(Challenge c) {
		currentChallenge = c;
		ShowDescription(currentChallenge.GetTitle(), currentChallenge.GetDescription());
		
		references.playButton.SetActive(true);
		references.replayButton.SetActive(false);
	}

	/// <summary>
	/// Relies on currentChallenge having been set by an earlier ShowPopUp; only the visible button
	/// differs.
	/// </summary>
	public void ShowPopUpRetry() {
		ShowDescription(currentChallenge.GetTitle(), currentChallenge.GetDescription());

		references.playButton.SetActive(false);
		references.replayButton.SetActive(true);
	}
	
	public void LaunchChallenge() {
		canvasGroup.interactable = false;
		UIManager.instance.ChallengeStart();
		// Loading runs 0.2 seconds later in a tween callback, which also restores input, while the
		// popup starts closing at once.
		DOTween.Sequence()
			.AppendInterval(.2f)
			.AppendCallback(
			() => {
				ChallengeManager.instance.LoadChallenge(currentChallenge);
				canvasGroup.interactable = true;
			});
		HideDescription();	
	}

	public void ShowDescription(string title, string description) {
		references.challengeDescriptionObject.SetActive(true);
		
		// The fade starts fully transparent and tweens to 0.7 alpha; the window starts collapsed
		// on X and springs open after 0.1 seconds.
		references.fade.color = new Color(0, 0, 0, 0);
		references.fade.DOFade(.7f, 0.2f);

		references.helpWindow.localScale = new Vector3(0,1,1);
		references.helpWindow.DOScaleX(1, 0.3f).SetDelay(0.1f).SetEase(Ease.OutBack);
		
		var nbText = Lean.Localization.LeanLocalization.GetTranslationText("CHALLENGE_TITLE_NUMBER");

		if (nbText != null) {
			// The number is the current challenge's 1-based list index; if it is absent, FindIndex
			// gives -1 and the text shows 0.
			nbText = nbText.Replace("{X}", (ChallengeManager.instance.ChallengeList.FindIndex(c => c == currentChallenge) + 1).ToString());
		}

		references.challengeNumberText.text = nbText;
		
		references.challengeDescriptionText.text = description;
		LayoutRebuilder.ForceRebuildLayoutImmediate(references.challengeDescriptionlayoutGroup);
	}

	public void HideDescription() {
		// Closing also raises every slot's button back to its up position.
		references.fade.DOFade(0, 0.2f);

		references.helpWindow.DOScaleX(0, 0.1f).OnComplete(() => {
			references.challengeDescriptionObject.SetActive(false);
		});

		foreach (var slot in challengeSlots) {
			slot.references.customButton.CALLBACK_BUTTON_ReleasePress();
		}
	}
}
