/*
 * Builds the game's whole scene in code between Engine.BeginScene and Engine.EndScene. It creates
 * the managers, one feature object per A/B group name, the ball skins and achievements, the game
 * modes and challenges, the hoop pool, the cameras, the UI, the debug window and the in-app
 * purchase bundle. Make creates a named GameObject with one component. Under reparents objects so
 * that hiding a parent hides its children. Objects passed to MakePrefab become the templates
 * stored in references. Reference fields are read only after Engine.Fill has run on their owner,
 * so the order of the steps matters. BuildUI resets and refills FullScreenButtons, the list that
 * Program's tap walks.
 */
using System;
using System.Collections.Generic;
using CrossPromo.Unity.Game;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.PostProcessing;
using UnityEngine.UI;

/// <summary>
/// The engine's part: builds the game's scene from placeholders, sets what the game needs in it,
/// and wakes it as a loaded scene wakes.
/// </summary>
public static class Scene
{
    /// <summary>
    /// The id of the one purchase bundle registered below as ads-free.
    /// </summary>
    public const string NoAdsProductId = "com.obrevik.dunkhit.removeads";

    /// <summary>
    /// The screens that cover the play field: a tap lands on them.
    /// </summary>
    public static readonly List<Button> FullScreenButtons = new List<Button>();

    public static void Build()
    {
        // Build can run again, because it starts by resetting the engine.
        Engine.Reset();
        Engine.BeginScene();

        var features = Make<FeatureManager>("FeatureManager");
        var featureList = new List<AbstractFeature>();
        // Each A/B group name picks its feature type. Every name starting with "CrossPromo" shares
        // CrossPromoFeature. Any other name tries name + "Feature" first, so "Challenges" gives
        // ChallengesFeature, and falls back to the bare name.
        foreach (string group in AnalyticsManager.ABGroupList)
        {
            Type type = group.StartsWith("CrossPromo") ? typeof(CrossPromoFeature)
                : typeof(GameManager).Assembly.GetType(group + "Feature") ?? typeof(GameManager).Assembly.GetType(group);
            var feature = (AbstractFeature)new GameObject(group).AddComponent(type);
            feature.transform.SetParent(features.transform);
            feature.ABGroup = group;
            feature.state = AbstractFeature.State.Testing;
            // Each feature is set to Testing for the running application version.
            feature.TestVersions = new[] { Application.version };
            featureList.Add(feature);
        }
        Make<AdManager>("AdManager");

        var achievements = Make<AchievementManager>("AchievementManager");
        var inventory = Make<InventoryManager>("InventoryManager");
        // The basketball must stay first: InventoryManager treats entry 0 as always unlocked and
        // as the default ball. The casts below expect lightning at index 1 and rainbow at index 2.
        inventory.references.ballParameters = new[]
        {
            Ball("basketball", typeof(BallSkin)),
            Ball("lightning", typeof(BallSkinLightning)),
            Ball("rainbow", typeof(BallSkinRainbow)),
        };
        var lightning = (BallSkinLightning)inventory.references.ballParameters[1].Prefab.GetComponent<BallSkin>();
        // The lightning skin gets its own particle object, made a template like the balls.
        lightning.lightningParticle = new GameObject("lightning strike").AddComponent<ParticleSystem>();
        Engine.MakePrefab(lightning.lightningParticle.gameObject);
        var rainbow = (BallSkinRainbow)inventory.references.ballParameters[2].Prefab.GetComponent<BallSkin>();
        rainbow.gradient = new[] { new Color(1f, 0f, 0f), new Color(0f, 1f, 0f), new Color(0f, 0f, 1f) };
        // Five perfect scores unlock the lightning ball, and a chain of three perfects unlocks the
        // rainbow ball. AchievementManager unlocks once the count is at or above the objective.
        achievements.references.achievements = new[]
        {
            Achievement("lightning", AchievementKeys.PerfectScored, 5, "ACHIEVEMENT_SWISHES"),
            Achievement("rainbow", AchievementKeys.ChainedPerfect, 3, "ACHIEVEMENT_SWISH_CHAIN"),
        };

        var coloredMode = Mode<ColoredHoopsMode>("ColoredHoopsMode");
        var challenges = Make<ChallengeManager>("ChallengeManager");
        // The heavy ball's parameters are a ChallengeBallParameter that Ball fills like the shop
        // balls. It stays out of the inventory list, so it is never a shop skin.
        var heavyBall = Ball("heavy ball", typeof(BallSkin), ScriptableObject.CreateInstance<ChallengeBallParameter>());
        // The numbers are time in seconds and objective. The warm-up gives 20 s for 10. Heavy ball
        // has time -1 and the untimed description. Endless has 10 s and objective 0. The first
        // three challenges share coloredMode.
        challenges.ChallengePrefabList = new List<Challenge>
        {
            Challenge<Challenge>("challenge_warm_up", 20f, 10, global::Challenge.Difficulty.Easy, coloredMode, "CHALLENGE_WARM_UP", "CHALLENGE_SCORE_TIMED"),
            Challenge<Challenge>("challenge_heavy_ball", -1f, 6, global::Challenge.Difficulty.Medium, coloredMode, "CHALLENGE_HEAVY_BALL", "CHALLENGE_SCORE_UNTIMED"),
            Challenge<ChallengeEndless>("challenge_endless", 10f, 0, global::Challenge.Difficulty.Medium, coloredMode, "CHALLENGE_ENDLESS", "CHALLENGE_ENDLESS_DESCRIPTION"),
            Challenge<Challenge>("challenge_chaos_hoops", 20f, 5, global::Challenge.Difficulty.Hard, Mode<ChaosHoopsGameMode>("ChaosHoopsGameMode"), "CHALLENGE_CHAOS_HOOPS", "CHALLENGE_SCORE_TIMED"),
            Challenge<Challenge>("challenge_crazy_hoop", 20f, 5, global::Challenge.Difficulty.Hard, Mode<CrazyHoopGameMode>("CrazyHoopGameMode"), "CHALLENGE_CRAZY_HOOP", "CHALLENGE_SCORE_TIMED"),
        };
        // Index 1 is challenge_heavy_ball. Reordering the list must keep this index matched.
        challenges.ChallengePrefabList[1].challengeSpecialBall = heavyBall;

        var hoops = Make<HoopsManager>("HoopsManager");
        var hoop = Make<Hoop>("hoop");
        // The three tagged child colliders are what Program.ThroughHoop looks up by tag.
        foreach (string tag in new[] { "HoopZone", "HoopEnter", "HoopPanel" })
            Make<Collider2D>(tag, hoop.transform).tag = tag;
        Engine.Fill(hoop);
        // panelSide is read only after Engine.Fill(hoop), and it gets a SpriteRenderer before the
        // hoop becomes a template.
        hoop.references.panelSide.gameObject.AddComponent<SpriteRenderer>();
        Engine.MakePrefab(hoop.gameObject);
        hoops.references.hoopPrefab = hoop;
        // Pool size 4 is set before HoopsManager is filled.
        hoops.references.poolSize = 4;
        Engine.Fill(hoops);

        var mainCamera = Make<Camera>("Main Camera");
        var backgroundCamera = Make<Camera>("Background Camera");
        // Grey background, printed by Program's Show on its "background" line.
        backgroundCamera.backgroundColor = new Color(0.21176471f, 0.21176471f, 0.21176471f, 1f);
        var ui = BuildUI(mainCamera);
        // The cross-promotion banner is 320 × 180 at y 800 under the UI root. It starts inactive,
        // and CrossPromoFeature gets it below.
        var banner = Make<RawImage>("crossPromotion", ui.transform);
        banner.tag = "CrossPromotion";
        banner.transform.localPosition = new Vector3(0f, 800f, 0f);
        ((RectTransform)banner.transform).sizeDelta = new Vector2(320f, 180f);
        banner.gameObject.SetActive(false);
        Make<Image>("crossPromotionBackground", ui.transform).tag = "CrossPromotionBackground";
        var game = Make<GameManager>("GameManager");
        game.references.NormalGameModePrefab = Mode<NormalGameMode>("NormalGameMode");
        var debug = Make<DebugManager>("DebugManager");
        // Needs the UI and the background camera built first, because the debug references point
        // into them.
        WireDebugWindow(debug, ui, backgroundCamera);
        Make<CrossPromotionWrapper>("CrossPromotionWrapper");
        var iap = Make<IAPManager>("IAPManager");
        // A single bundle: ads-free, at 2.99 dollars.
        iap.IAPBundles = new[] { new IAPsBundle { bundleId = NoAdsProductId, isAdsFree = true, dollarPrice = 2.99f } };
        game.references.fpsCounter = Make<FPSCounter>("FPSCounter");
        Make<Ground>("Ground");
        Make<EventSystem>("EventSystem");
        // The main camera's post-processing uses the UI's global profile, the same profile Show
        // reads the vignette from.
        var postProcess = mainCamera.gameObject.AddComponent<PostProcessingBehaviour>();
        postProcess.profile = ui.references.globalProfile;
        game.references.gameCameras = new[] { mainCamera, backgroundCamera };
        game.references.postProcessBehaviours = new[] { postProcess };
        // Features are wired last because they point at the banner and the UI buttons. CrossPromo
        // and Challenges get explicit references, and every other feature is filled. The fake
        // challenges button is a new Image under the home object.
        foreach (var feature in featureList)
        {
            if (feature is CrossPromoFeature crossPromo)
                crossPromo.references.crossPromoObject = banner.gameObject;
            else if (feature is ChallengesFeature challengesFeature)
            {
                challengesFeature.references.challengesRealButton = ui.references.challengeButton.gameObject;
                challengesFeature.references.challengesFakeButton = Make<Image>("challengesFakeButton", ui.references.homeObject.transform).gameObject;
            }
            else
                Engine.Fill(feature);
        }

        // Every reference above must be in place before this closing call.
        Engine.EndScene();
    }

    /// <summary>
    /// SetParent with false keeps local position and scale. A null parent leaves the object at the
    /// root.
    /// </summary>
    static T Make<T>(string name, Transform parent = null) where T : Component
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        return go.AddComponent<T>();
    }

    static void Under(Component parent, params Component[] children)
    {
        foreach (var child in children)
            child.transform.SetParent(parent.transform, false);
    }

    /// <summary>
    /// Builds a ball template carrying the given skin type, a Rigidbody2D and a Collider2D. Its
    /// sprites are named after the id, with " burning" for the burn sprite, so Show prints readable
    /// names. Parameters passed in, such as the heavy ball's, are filled in place; otherwise new
    /// BallParameters are created. Swish colours are white normally and orange on fire.
    /// </summary>
    static BallParameters Ball(string id, Type skinType, BallParameters parameters = null)
    {
        var ball = Make<Ball>(id);
        var skin = (BallSkin)ball.gameObject.AddComponent(skinType);
        ball.references.rigid2d = ball.gameObject.AddComponent<Rigidbody2D>();
        ball.gameObject.AddComponent<Collider2D>();
        skin.references.normalSprite = new Sprite { name = id };
        skin.references.burnSprite = new Sprite { name = id + " burning" };
        Engine.Fill(ball);
        Engine.Fill(skin);
        Engine.MakePrefab(ball.gameObject);

        parameters = parameters ?? ScriptableObject.CreateInstance<BallParameters>();
        parameters.name = id;
        parameters.Id = id;
        parameters.Prefab = ball;
        parameters.homeSprite = skin.references.normalSprite;
        parameters.NormalSwishColor = Color.white;
        parameters.OnFireSwishColor = new Color(1f, 0.5f, 0f);
        return parameters;
    }

    static Achievement Achievement(string skinId, AchievementKeys key, int objective, string description)
    {
        var achievement = ScriptableObject.CreateInstance<Achievement>();
        achievement.skinId = skinId;
        achievement.key = key;
        achievement.objective = objective;
        achievement.description = description;
        return achievement;
    }

    /// <summary>
    /// Only ColoredHoopsMode and its subclasses qualify. After Fill, the ball starts 3 units below
    /// the mode's origin. The first impulse (2, 9) is stronger than the later ones (2, 7).
    /// </summary>
    static T Mode<T>(string name) where T : ColoredHoopsMode
    {
        var mode = Make<T>(name);
        Engine.Fill(mode);
        mode.references.ballStartPosition.localPosition = new Vector3(0f, -3f, 0f);
        mode.references.firstImpulseForce = new Vector2(2f, 9f);
        mode.references.impulseForce = new Vector2(2f, 7f);
        Engine.MakePrefab(mode.gameObject);
        return mode;
    }

    /// <summary>
    /// T picks the concrete class, such as ChallengeEndless. The result is returned as Challenge so
    /// the list can mix classes.
    /// </summary>
    static Challenge Challenge<T>(string id, float time, int objective, Challenge.Difficulty difficulty, GameMode mode, string title, string description) where T : Challenge
    {
        var challenge = Make<T>(id);
        challenge.ChallengeId = id;
        challenge.Time = time;
        challenge.Objective = objective;
        challenge.difficulty = difficulty;
        challenge.gameModePrefab = mode;
        challenge.Title = title;
        challenge.Description = description;
        Engine.MakePrefab(challenge.gameObject);
        return challenge;
    }

    static UIManager BuildUI(Camera mainCamera)
    {
        var ui = Make<UIManager>("UI");
        var r = ui.references;
        r.mainCamera = mainCamera;
        // The ui references are read only after Fill. The home screen is built next and filled
        // under homeObject.
        Engine.Fill(ui);
        r.homeScreens = new[] { new UIManager.HomeScreen() };
        Engine.Fill(r.homeScreens[0], r.homeObject);
        // The vibration and restore buttons sit under settingsButtons, so hiding settings hides
        // both of them.
        Under(r.homeScreens[0].settingsButtons.transform, r.homeScreens[0].vibrationButtons, r.homeScreens[0].RestoreButton);
        r.homeScreens[0].settingsButtons.SetActive(false);
        UnityEngine.Object.Destroy(r.newSkin);
        r.newSkin = null;
        var vibration = r.homeScreens[0].vibrationButtons;
        // The vibration buttons get a single Image as their image list.
        vibration.references.images = new[] { vibration.gameObject.AddComponent<Image>() };

        // The home elements are placed under homeObject, so Print skips all of them whenever home
        // is inactive.
        Under(r.homeObject.transform, r.homeBlackCircle, r.homeBall, r.tapToDunk.transform, r.challengeButton, r.skinButton,
            r.homeNormalObject.transform, r.homeCompressedSquare.transform, r.homeCompressed178.transform,
            r.homeCompressed15.transform, r.homeCompressedBigSquare.transform, r.gameCenterButton.transform);
        r.homeBall.gameObject.AddComponent<Image>();
        r.challengeButton.gameObject.SetActive(false);
        // The four compressed home variants start hidden, leaving homeNormalObject as the visible
        // one.
        foreach (var compressed in new[] { r.homeCompressedSquare, r.homeCompressed178, r.homeCompressed15, r.homeCompressedBigSquare })
            compressed.SetActive(false);

        r.skinObject.gameObject.SetActive(false);
        r.skinObject.references.skinSlotPrefab.gameObject.SetActive(false);
        Under(r.skinObject, r.skinsTitleText, r.skinsOkText);
        Under(r.skinObject.references.unlockConditionObject.transform, r.skinObject.references.unlockConditionText);
        Under(r.skinPopUpObject, r.skinPopUp);
        Under(r.skinPopUp, r.skinPopUpFlash, r.skinPopUpSprite, r.skinPopUpDescription, r.skinPopUpButton);
        Under(r.skinNotification, r.skinNotificationImage);
        // The skin pop-up starts 1000 units below its parent. The notification's target y is -100.
        r.skinPopUp.localPosition = new Vector3(0f, -1000f, 0f);
        r.notificationYTarget = -100f;
        r.skinPopUpObject.gameObject.SetActive(false);
        r.skinNotification.gameObject.SetActive(false);
        // newSkinPrefab is detached from the UI before it becomes a template.
        r.newSkinPrefab.transform.SetParent(null);
        Engine.MakePrefab(r.newSkinPrefab);

        var challenges = r.challengeObject;
        // The CanvasGroup gives the challenge screen an alpha, which Print uses to hide it at 0.
        challenges.gameObject.AddComponent<CanvasGroup>();
        challenges.gameObject.SetActive(false);
        // anchorMin at zero is one of the two conditions under which Print shows the object as a
        // bar.
        challenges.references.globalProgressionBar.anchorMin = Vector2.zero;
        var slot = challenges.references.challengeSlotPrefab;
        slot.gameObject.SetActive(false);
        // Slot button colours per difficulty. All completed slots share one grey.
        slot.references.easyColorPattern.button = new Color(0.16f, 1f, 1f);
        slot.references.mediumColorPattern.button = new Color(1f, 0.7f, 0f);
        slot.references.hardColorPattern.button = new Color(1f, 0.16f, 0.17f);
        slot.references.easyColorPatternCompleted.button = slot.references.mediumColorPatternCompleted.button =
            slot.references.hardColorPatternCompleted.button = new Color(0.5f, 0.5f, 0.5f);
        challenges.references.challengeDescriptionObject.SetActive(false);
        Under(challenges.references.challengeDescriptionObject.transform, challenges.references.helpWindow, challenges.references.fade,
            challenges.references.challengeNumberText, challenges.references.challengeDescriptionText,
            challenges.references.playButton.transform, challenges.references.replayButton.transform);
        Under(challenges, r.challengeTitleText, r.challengeOkText);

        // Cleared first so a rebuild does not keep the previous scene's buttons.
        FullScreenButtons.Clear();
        foreach (var screen in new[] { r.gameOverObject, r.challengeSuccessObject, r.challengeFailedObject, r.pauseObject })
            FullScreenButtons.Add(screen.AddComponent<Button>());
        // Game over restarts the game. Challenge success and challenge failed both restart after
        // the challenge. The pause entry gets no listener here.
        FullScreenButtons[0].onClick.AddListener(ui.CALLBACK_BUTTON_RestartGame);
        FullScreenButtons[1].onClick.AddListener(ui.CALLBACK_BUTTON_RestartGameAfterChallenge);
        FullScreenButtons[2].onClick.AddListener(ui.CALLBACK_BUTTON_RestartGameAfterChallenge);
        Under(r.gameOverObject.transform, r.gameOverText, r.timeOutGameOverText);
        Under(r.challengeSuccessObject.transform, r.challengeSuccessText);
        Under(r.challengeFailedObject.transform, r.challengeFailedText);
        Under(r.rewardedVideoObject.transform, r.rewardedYesButtonTransform, r.RewardedTimer, r.RewardedBall, r.rewardedCanvasGroup);
        Under(r.scoreContainer, r.scoreText1, r.scoreText2, r.scoreText3);
        Under(r.timerBarContainer, r.timerBar, r.timerImage);
        Under(r.timeOutContainer.transform, r.timeOutText);
        // Full anchors from (0, 0) to (1, 1) make Print show the timer as "bar 1".
        r.timerBar.anchorMin = Vector2.zero;
        r.timerBar.anchorMax = new Vector2(1f, 1f);
        r.perfectPrefab.gameObject.SetActive(false);
        r.chainPerfectText.gameObject.SetActive(false);

        return ui;
    }

    static void WireDebugWindow(DebugManager debug, UIManager ui, Camera backgroundCamera)
    {
        var r = debug.references;
        // The pause button gets a CanvasGroup, and it is set, like the other references, before
        // Engine.Fill(debug).
        r.pauseButton = ui.references.pauseButton.AddComponent<CanvasGroup>();
        r.backgroundCamera = backgroundCamera;
        r.scoreObject = ui.references.scoreContainer.gameObject;
        r.scoreTextPrefab = ui.references.perfectPrefab;
        r.timerObject = ui.references.timerBarContainer.gameObject;
        Engine.Fill(debug);
        Under(r.testModeWindow.transform, r.permaswishToggle, r.neverswishToggle, r.adsSandboxToggle, r.abTestDropDown);
        // The three existing toggles start off. The score, timer and pause toggles are made here
        // and start on.
        Toggle(r.permaswishToggle, false, debug.CALLBACK_TOGGLE_Permaswish);
        Toggle(r.neverswishToggle, false, debug.CALLBACK_TOGGLE_Neverswish);
        Toggle(r.adsSandboxToggle, false, debug.CALLBACK_TOGGLE_AdsSandboxMode);
        Toggle(Make<Toggle>("scoreToggle", r.testModeWindow.transform), true, debug.CALLBACK_TOGGLE_Score);
        Toggle(Make<Toggle>("timerToggle", r.testModeWindow.transform), true, debug.CALLBACK_TOGGLE_Timer);
        Toggle(Make<Toggle>("pauseToggle", r.testModeWindow.transform), true, debug.CALLBACK_TOGGLE_Pause);
        r.abTestDropDown.onValueChanged.AddListener(debug.CALLBACK_EVENT_OnABTestGroupChanged);
    }

    static void Toggle(Toggle toggle, bool isOn, UnityEngine.Events.UnityAction<bool> callback)
    {
        // isOn is set before the listener is added, so the starting value never reaches the
        // callback.
        toggle.isOn = isOn;
        toggle.onValueChanged.AddListener(callback);
    }
}
