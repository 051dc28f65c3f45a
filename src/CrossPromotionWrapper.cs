/*
 * A singleton bridge to the cross-promotion SDK. Init subscribes four callbacks, starts the SDK
 * with the game ID and resizes the home screen for a promo shape chosen by the stored AB group.
 * Show and Hide switch the promo, a tagged background object and a pending flag. Showing a model
 * hides the banner, while Hide or a null model brings the banner back.
 */
using CrossPromo.Unity;
using CrossPromo.Unity.Models;
using UnityEngine;
using UnityEngine.UI;

public class CrossPromotionWrapper : MonoBehaviour
{
	public const string GameId = "YOUR_CROSS_PROMO_GAME_ID";
	public static CrossPromotionWrapper instance = null;
	private GameObject crossPromoBackground;

	private void Awake()
	{
		instance = this;
	}

	public void Init()
	{
		CrossPromotion.Instance.Callback.downloadFinish += this.CALLBACK_OnDownloadFinish;
		CrossPromotion.Instance.Callback.click += this.CALLBACK_OnClick;
		CrossPromotion.Instance.Callback.shown += this.CALLBACK_OnShown;
		CrossPromotion.Instance.Callback.error += this.CALLBACK_OnError;

		CrossPromotion.Instance.Init(CrossPromotionWrapper.GameId, null);

		string groupe = PlayerPrefs.GetString("ABGroupe", "default");

		crossPromoBackground = GameObject.FindWithTag("CrossPromotionBackground");
		// The background object is optional; when it is found, it starts hidden.
		if (crossPromoBackground)
		{
			crossPromoBackground.gameObject.SetActive(false);
		}

		// The default group measures the tagged promo rect, so a 300 by 200 rect gives ratio 1.5,
		// and a position above y 0 counts as top placement.
		if (groupe == "default")
		{
			GameObject go = GameObject.FindWithTag("CrossPromotion");

			if (go != null)
			{
				RectTransform rect = go.GetComponent<RectTransform>();

				float ratio = rect.rect.width / rect.rect.height;
				UIManager.instance.ResizeHomeForCrossPromotion(ratio, go.transform.position.y > 0);
			}
		}
		else
		{
			switch (groupe)
			{
				// The Margin and NoMargin variants resize the same way; only the ratio and the top
				// flag differ, and unknown groups reset the resize.
				case "CrossPromo_1.78_NoMargin":
					UIManager.instance.ResizeHomeForCrossPromotion(1.78, false);
					break;
				case "CrossPromo_1.78_Margin":
					UIManager.instance.ResizeHomeForCrossPromotion(1.78, false);
					break;
				case "CrossPromo_1.78_NoMargin_Top":
					UIManager.instance.ResizeHomeForCrossPromotion(1.78, true);
					break;												
				case "CrossPromo_1.5_NoMargin":
					UIManager.instance.ResizeHomeForCrossPromotion(1.5, false);
					break;
				case "CrossPromo_1.5_Margin":
					UIManager.instance.ResizeHomeForCrossPromotion(1.5, false);
					break;
				case "CrossPromo_1.5_NoMargin_Top":
					UIManager.instance.ResizeHomeForCrossPromotion(1.5, true);
					break;
				case "CrossPromo_Square":
					UIManager.instance.ResizeHomeForCrossPromotion(1, true);
					break;
				case "CrossPromo_BigSquare":
					UIManager.instance.ResizeHomeForCrossPromotion(1, false);
					break;
				default:
					UIManager.instance.ResetResize();
					break;
			}
		}

	}

	public void Show()
	{
		isShowing = true;
		CrossPromotion.Instance.Show();

		if (crossPromoBackground)
		{
			crossPromoBackground.gameObject.SetActive(true);
		}
	}

	public void Hide()
	{
		isShowing = false;
		CrossPromotion.Instance.Hide();
		GameManager.instance.ShowBanner();

		if (crossPromoBackground)
		{
			crossPromoBackground.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Set by Show and cleared by Hide; read when an asset download finishes.
	/// </summary>
	private bool isShowing = false;

	private void CALLBACK_OnDownloadFinish(AssetModel model)
	{
		// Shows again only when a show is pending and the SDK is not already active.
		if (!CrossPromotion.Instance.IsActive() && isShowing)
		{
			CrossPromotion.Instance.Show();
		}
	}

	private void CALLBACK_OnClick(AssetModel model)
	{
		AnalyticsManager.LogCrossPromoClicked(model.game.name, model.Format());
	}

	private void CALLBACK_OnShown(AssetModel model)
	{
		if (model != null)
		{
			GameManager.instance.HideBanner();
			AnalyticsManager.LogCrossPromoShown(model.game.name, model.Format());
		}
		else 
		{
			AnalyticsManager.LogCrossPromoError("Show model is null");
			GameManager.instance.ShowBanner();
		}
	}
	
	private void CALLBACK_OnError(string str)
	{
		Debug.LogError("CrossPromotionWrapper :: " + str);
		AnalyticsManager.LogCrossPromoError(str);
	}
}
