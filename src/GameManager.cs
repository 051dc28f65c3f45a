/*
 * Acts as a singleton that holds the current game mode, ad pacing and persisted counters. Start
 * builds the normal mode once and keeps it inactive. StartDefaultGame or SelectMode set
 * CurrentGameMode and call InitMode then GameStart, ball events go to that mode, and
 * OnExitGameMode tears it down and clears it. Interstitials need both enough counted games and
 * enough elapsed time; normal games are counted at game over or exit, or on leaving the mode,
 * depending on showAdsAfterScoreInNormalGame. Feature classes set its public flags.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.PostProcessing;
using UnityEngine.EventSystems;
using DG.Tweening;

public class GameManager : MonoBehaviour
{
	[System.Serializable]
	public class EditorReferences
	{
		[Header("Game")]
		public GameMode NormalGameModePrefab;
		public Camera[] gameCameras;
		public FPSCounter fpsCounter;
		public PostProcessingBehaviour[] postProcessBehaviours;
	}


	/// <summary>
	/// Set in Awake; other classes reach the manager through this field.
	/// </summary>
	public static GameManager instance = null;
	public static GameManager normalGameManager = null;
	protected int bestScore;
	public bool enablePerformanceAdjustement = false;

	protected bool _challengeOpened = false;
	protected bool canStart = false;

	/// <summary>
	/// Static, so the first-launch analytics calls run once per process even if the manager is
	/// created again.
	/// </summary>
	protected static bool first_launch = true;
	protected int normalGameCount = 0;

	public bool ChallengeOpened { get { return _challengeOpened; } set { _challengeOpened = value; } }

	public GameMode NormalGameMode;
	public GameMode CurrentGameMode;

	[SerializeField]
	public EditorReferences references = new EditorReferences();

	bool isTryingSkin = false;

	//Ads system
	public int minTimeBetweenTwoFSAds = 30;
	public int minGameCountBetweenFSAds = 2;
	public int minChallengeCountBetweenFSAds = 100;

	/// <summary>
	/// Games counted since the last interstitial; ShowInterstitial resets it.
	/// </summary>
	int nbPartiesBeforeInterstitial;
	float nextInterstitialTime;

	//Ad config
	public bool showAdsAfterScoreInNormalGame = false;

	//Cross-Promotion
	public bool enableCrossPromotion = false;

	public bool noAds = false;
	public bool noRewarded = false;
	public bool enableVibrations = true;

	int nbPartiesBeforeReview = 0;
	int minGameCountBetweenReview = 10;

	public int GameCount { get { return normalGameCount; } }
	//Marketplace
	public bool infiniteSwish = false;
	public bool easierSkins = false;

	void Awake()
	{
		instance = this;
		if (PlayerPrefs.HasKey("noAds") && PlayerPrefs.GetInt("noAds") == 1)
		{
			noAds = true;
		}
		enableVibrations = PlayerPrefsX.GetBool("Vibrations", true);
		nbPartiesBeforeReview = PlayerPrefs.GetInt("GamesBeforeReview", 0);
		// The game count persists across sessions and grows only in EndDefaultGame.
		normalGameCount = PlayerPrefs.GetInt("gameCount", 0);
		UIManager.instance.RefreshVibrationButton();
		// Input is restricted to a single touch.
		Input.multiTouchEnabled = false;
		Application.targetFrameRate = 60;
		if (first_launch)
		{
			AnalyticsManager.SetAppLaunchFirst();
			AnalyticsManager.MixPanelInitPlayerDatas();
			first_launch = false;
		}
	}

	void OnDestroy()
	{
		// Kills every tween so delayed callbacks from the modes don't fire after the manager is
		// gone.
		DOTween.KillAll();
	}

	// Use this for initialization
	void Start()
	{
		UIUtils.ForceRatio(references.gameCameras, 9, 16);
		bestScore = PlayerPrefs.GetInt("best", 0);
		UIManager.instance.SetBestScore(bestScore);
		if (enableCrossPromotion)
		{
			CrossPromotionWrapper.instance.Init();
			CrossPromotionWrapper.instance.Show();
		}
		else
			ShowBanner();
		resetNextInterstitialTime();
		// Created once and kept disabled until StartDefaultGame turns it on.
		NormalGameMode = Instantiate(references.NormalGameModePrefab, Vector3.zero, Quaternion.identity);
		NormalGameMode.gameObject.SetActive(false);
	}

	public void ShowBanner()
	{
		if (!noAds)
		{
			AdManager.instance.ShowBanner();
		}
	}

	public void HideBanner()
	{
		if (!noAds)
		{
			AdManager.instance.DestroyBanner();
		}
	}

	public void StartDefaultGame()
	{
		// Returns early while a mode is running, so repeated calls don't restart it.
		if (CurrentGameMode != null)
			return;
		if (enablePerformanceAdjustement)
		{
			// Below 30 FPS, post processing is switched off; nothing here switches it back on.
			if (references.fpsCounter.GetCurrentFPS() < 30)
			{
				foreach (PostProcessingBehaviour pb in references.postProcessBehaviours)
				{
					pb.enabled = false;
				}
			}
		}

		NormalGameMode.gameObject.SetActive(true);
		CurrentGameMode = NormalGameMode;
		CurrentGameMode.InitMode();
		CurrentGameMode.GameStart();
		// Logs count + 1 because the stored count rises only when the game ends.
		AnalyticsManager.LogGameStart(normalGameCount + 1);
		if (enableCrossPromotion)
			CrossPromotionWrapper.instance.Hide();
	}

	public void EndDefaultGame()
	{
		nbPartiesBeforeReview++;
		PlayerPrefs.SetInt("GamesBeforeReview", nbPartiesBeforeReview);
		normalGameCount++;
		PlayerPrefs.SetInt("gameCount", normalGameCount);
		// Milestone logging happens at exactly 2, 10, 100 and 1000 games.
		if (normalGameCount == 2 || normalGameCount == 10 || normalGameCount == 100 || normalGameCount == 1000)
		{
			AnalyticsManager.LogNbPartiesTenjin(normalGameCount);
		}
	}

	public void GameStart()
	{
		if (CurrentGameMode)
		{
			CurrentGameMode.GameStart();
		}
	}

	public void OnBallEnterHoop(Ball ball, Hoop hoop, bool swish)
	{
		if (CurrentGameMode)
		{
			CurrentGameMode.OnScoring(ball, hoop, swish);
		}
	}

	public void GameOver()
	{
		// Normal games are counted here only when ads are not deferred to the exit screen.
		if (!showAdsAfterScoreInNormalGame && CurrentGameMode == NormalGameMode)
		{
			nbPartiesBeforeInterstitial++;
			ShowInterstitial(minGameCountBetweenFSAds);
		}
		if (CurrentGameMode)
		{
			CurrentGameMode.GameOver();
		}
		CcClass.post_show_inter(1, 1);
	}

	public void GameExit()
	{
		if (!showAdsAfterScoreInNormalGame && CurrentGameMode == NormalGameMode)
		{
			nbPartiesBeforeInterstitial++;
			ShowInterstitial(minGameCountBetweenFSAds);
		}
		if (CurrentGameMode)
		{
			CurrentGameMode.GameExit();
		}
	}

	public void ShowInterstitial(int minGameCountBetweenAds)
	{
		// Example: with the limits at 2 games and 30 s, the second counted game shows an ad only
		// if 30 s have passed since the last reset; both the count and the timer then restart.
		if (!noAds && nbPartiesBeforeInterstitial >= minGameCountBetweenAds && Time.time >= nextInterstitialTime)
		{
			AdManager.instance.ShowInterstitial();
			nbPartiesBeforeInterstitial = 0;
			resetNextInterstitialTime();
		}
	}

	void resetNextInterstitialTime()
	{
		// Also called in Start, so no interstitial can appear in the first minTimeBetweenTwoFSAds
		// seconds.
		nextInterstitialTime = Time.time + minTimeBetweenTwoFSAds;
	}

	public void OnExitGameMode()
	{
		if (CurrentGameMode == NormalGameMode)
		{
			if (showAdsAfterScoreInNormalGame)
			{
				nbPartiesBeforeInterstitial++;
				ShowInterstitial(minGameCountBetweenFSAds);
			}

		}
		else
		{
			// Challenges are always counted on exit, against their own larger threshold.
			nbPartiesBeforeInterstitial++;
			ShowInterstitial(minChallengeCountBetweenFSAds);
		}
		if (CurrentGameMode)
		{
			// DestroyMode destroys a challenge's mode object; the normal mode keeps the instance
			// made in Start, switched off, for the next game.
			CurrentGameMode.DestroyMode();
			CurrentGameMode = null;
		}


		// Restores the real skin after a trial game.
		if (isTryingSkin)
		{
			InventoryManager.instance.LoadSelectedSkin();
			isTryingSkin = false;
		}
		if (enableCrossPromotion)
			CrossPromotionWrapper.instance.Show();
	}

	public void OnAcceptRewardedVideo()
	{
		if (CurrentGameMode)
		{
			CurrentGameMode.OnAcceptRewardedVideo();
		}
	}

	public void OnDeclineRewardedVideo()
	{
		if (CurrentGameMode)
		{
			CurrentGameMode.OnDeclineRewardedVideo();
		}
	}

	public void SelectMode(GameMode gameMode)
	{
		CurrentGameMode = gameMode;
		CurrentGameMode.InitMode();
		CurrentGameMode.GameStart();
	}

	public void TrySkinInNextGame(string id)
	{
		isTryingSkin = true;
		InventoryManager.instance.SelectTemporarySkin(id);
		StartDefaultGame();
	}

	public virtual bool IsPointerOverUIObject(Vector3 mousePosition)
	{
		PointerEventData currentPointerEventData = new PointerEventData(EventSystem.current);
		currentPointerEventData.position = new Vector2(mousePosition.x, mousePosition.y);
		List<RaycastResult> results = new List<RaycastResult>();
		EventSystem.current.RaycastAll(currentPointerEventData, results);
		// Any raycast hit counts as being over UI, which the modes use to ignore taps on buttons.
		return results.Count > 0;
	}

	public void PauseAllElements()
	{
		// Zero time scale also freezes the modes' timers, since they scale by Time.deltaTime.
		Time.timeScale = 0;
	}

	public void ResumeAllElements()
	{
		Time.timeScale = 1;
	}
}
