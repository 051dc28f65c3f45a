/*
 * Drives every on-screen UI state: the home screen and its alternate layouts, the skins and
 * challenges panels, the in-game score and timer display, the game-over and challenge-result
 * screens, the rewarded-video prompt, and bloom and vignette intensities. Awake sets the static
 * instance and hides the in-game screens, and Start fills in localized texts and records the
 * hidden positions of the skin pop-up and notification. The looping timer pulse in bumpTween is
 * shared: SetTimer starts it, and game over, quit, challenge end and the rewarded prompt stop it.
 * New skins pass through two lists: skinToUnlock feeds the pop-up chain ShowAllMissingSkins →
 * SkinPopUp → DismissSkinPopUp, and waitingForNotif holds in-game notifications while another one
 * is showing.
 */
using UnityEngine;
using Lean.Localization;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.PostProcessing;

/// <summary>
/// Keeps a static instance that Awake overwrites, so the last UIManager to wake is the one other
/// code reaches.
/// </summary>
public class UIManager : MonoBehaviour {

  // var to store references
  [SerializeField] public EditorReferences references = new EditorReferences();

  /// <summary>
  /// One set of home buttons per home layout; methods loop over homeScreens so that every layout's
  /// copy gets the same sprite, fill amount or visibility.
  /// </summary>
  [System.Serializable]
  public class HomeScreen
  {
    public Button NoAdsButton;
    public GameObject settingsButtons;
    public Button RestoreButton;
    public CustomButton vibrationButtons;
    public CustomFilledButton skinHomeButton;
    public CustomFilledButton challengeHomeButton;
  }

  [System.Serializable]
  public class EditorReferences
  {
    public Camera mainCamera;

    [Header("Home")]
    public GameObject homeObject;
    public Image homeBlackCircle;
    public RectTransform homeBall;
    public Animator homeAnimator;
    public GameObject tapToDunk;
    public Button challengeButton;
    public Button skinButton;
    public GameObject newSkinPrefab;
    public GameObject newSkin;
    public GameObject newSkinTarget;
    public CanvasGroup homeCanvasGroup;
    public Sprite vibrationSpriteOn;
    public Sprite vibrationSpriteOff;
    public GameObject gameCenterButton;
    public HomeScreen[] homeScreens;

    /// <summary>
    /// Alternate home layouts; the ratio overload of ResizeHomeForCrossPromotion activates at most
    /// one of them and hides the normal one.
    /// </summary>
    [Header("Home Compressed")]
    public GameObject homeNormalObject;
    public GameObject homeCompressedSquare;
    public GameObject homeCompressed178;
    public GameObject homeCompressed15;
    public GameObject homeCompressedBigSquare;

    [Header("Skins")]
    public SkinUI skinObject;
    public Transform skinPopUpObject;
    public Transform skinPopUp;
    public Image skinPopUpFlash;
    public Image skinPopUpSprite;
    public Text skinPopUpDescription;
    public Button skinPopUpButton;
    public Transform skinNotification;
    public Image skinNotificationImage;
    /// <summary>
    /// Local Y the notification slides to from skinNotifStartY; a visible notification sits below
    /// its start, which RestartGame relies on.
    /// </summary>
    public float notificationYTarget;
    public TextThick skinsTitleText;
    public TextThick skinsOkText;


    [Header("Challenges")]
    public ChallengeUI challengeObject;
    public GameObject challengeSuccessObject;
    public RectTransform challengeSuccessText;
    public GameObject challengeFailedObject;
    public RectTransform challengeFailedText;
    public TextThick challengeTitleText;
    public TextThick challengeOkText;

    [Header("Rewarded video")]
    public GameObject rewardedVideoObject;
    public Transform rewardedYesButtonTransform;
    public Image RewardedTimer;
    public Image RewardedBall;

    /// <summary>
    /// Length of the countdown in seconds; Update divides RewardTimer by it to fill RewardedTimer,
    /// so 2.5 of 5 seconds left gives a fill of 0.5.
    /// </summary>
    public float RewardTime = 5f;
    /// <summary>
    /// Seconds left on the prompt; ShowRewardedVideoPrompt resets it to RewardTime.
    /// </summary>
    public float RewardTimer = 5f;
    /// <summary>
    /// While true, Update runs the countdown; accept and decline clear it, so the auto-decline
    /// fires once.
    /// </summary>
    public bool WaitingReward = false;

    public CanvasGroup rewardedCanvasGroup;

    [Header("Game")]
    public CanvasGroup scoreContainer;
    public Text scoreText1;
    public Text scoreText2;
    public Text scoreText3;
    public Text chainPerfectText;
    public GameObject timeOutContainer;
    public Text bestScoreText;

    /// <summary>
    /// Its anchorMax.x is set to the remaining fraction of time, shrinking the bar from the right.
    /// </summary>
    public RectTransform timerBar;
    public RectTransform timerBarContainer;
    public Image timerImage;
    public Sprite timerSpriteNormal;
    public Sprite timerSpriteDanger;

    public GameObject pauseButton;
    public GameObject pauseObject;
    /// <summary>
    /// Template cloned for every floating score text; clones go under the same parent and the
    /// template itself is never shown.
    /// </summary>
    public Text perfectPrefab;

    public GameObject gameOverObject;
    public RectTransform gameOverText;
    public Image backgroundFlash;
    public PostProcessingProfile globalProfile;
    public PostProcessingProfile bloomProfile;
    /// <summary>
    /// Intensity ranges for the two effects; InitBurn resets both to their minimum and Bloom and
    /// Vignette tween between min and max.
    /// </summary>
    public float minVignette = 0.01f;
    public float maxVignette = 0.4f;
    public float minBloom = 0.01f;
    public float maxBloom = 10f;
    public TextThick timeOutText;
    public TextThick timeOutGameOverText;
  }

  public static UIManager instance = null;

  /// <summary>
  /// Looping pulse on the timer bar while time is low; null means no pulse is running, which
  /// SetTimer uses to start only one.
  /// </summary>
  private Tween bumpTween;
  /// <summary>
  /// Running intensity tweens, kept so that a new call can stop the previous one first.
  /// </summary>
  private Tween bloomTween;
  private Tween vignetteTween;
  /// <summary>
  /// True from GameStart until CALLBACK_BUTTON_RestartGame; skin notifications appear only while it
  /// is true.
  /// </summary>
  private bool isInGame = false;
  /// <summary>
  /// Marks a notification on screen, so UnlockSkin queues further ids instead of overlapping them.
  /// </summary>
  private bool showingNotif = false;
  /// <summary>
  /// Hidden local Y positions, read once in Start and used as the slide-back targets.
  /// </summary>
  private float skinPopUpStartY;
  private float skinNotifStartY;

  /// <summary>
  /// Ids unlocked while a notification was showing; entries are removed as they are displayed.
  /// </summary>
  private List<string> waitingForNotif = new List<string>(); 
  /// <summary>
  /// Ids still owed a pop-up; they are shown front first and can contain duplicates if an id is
  /// unlocked twice.
  /// </summary>
  private List<string> skinToUnlock = new List<string>(); 
  /// <summary>
  /// Live floating texts; each removes itself on completion and RestartGame destroys any left over.
  /// </summary>
  private List<Transform> floatingTexts = new List<Transform>(); 
  /// <summary>
  /// Skin selected when the skins panel opened, compared on close to detect a change.
  /// </summary>
  private string currentSkinId;
  
  private bool isHomeCompressed = false;
  /// <summary>
  /// Home Y of the best-score text; the resize methods change it and restart, Start and ResetResize
  /// apply it.
  /// </summary>
  public float bestScorePosition = -230f;

  /// <summary>
  /// Hides every in-game screen so the scene starts on the home screen. Unity runs all Awake calls
  /// before any Start, so instance is set before other Start methods run.
  /// </summary>
  void Awake ()
  {
    instance = this;
    references.timeOutContainer.SetActive(false);
    references.gameOverObject.SetActive(false);
    references.challengeSuccessObject.SetActive(false);
    references.challengeFailedObject.SetActive(false);
    references.scoreContainer.alpha = 0;
    // Parks the timer bar at 325; GameStart slides it to 275 and a restart sends it to 330.
    references.timerBarContainer.anchoredPosition = new Vector2(0,325);
    references.pauseObject.SetActive(false);
    references.pauseButton.SetActive(false);
    references.rewardedVideoObject.SetActive(false);
    references.rewardedCanvasGroup.interactable = false;
    // Starts both effects at their minimum intensity with no tweens running.
    InitBurn();

  }

  // Use this for initialization
  void Start () 
  {
    // Runs in Start rather than Awake, so InventoryManager and ChallengeManager already have their
    // instances when the fill amounts are computed.
    InitSkinList();
    InitChallengeList();
    // Records the positions authored in the scene as the hidden positions, before any tween moves
    // these objects.
    skinPopUpStartY = references.skinPopUp.transform.localPosition.y;
    skinNotifStartY = references.skinNotification.transform.localPosition.y;
    references.timeOutText.text = LeanLocalization.GetTranslationText("GAME_SCORING_TIME_OUT");
    // Builds two lines: the uppercased time-out text with an ellipsis, then the score label in
    // size-30 rich text.
    references.timeOutGameOverText.text = string.Format("{0}...\n<size=30>{1}</size>",LeanLocalization.GetTranslationText("GAME_SCORING_TIME_OUT").ToUpper(),LeanLocalization.GetTranslationText("GAME_SCORE"));
    references.skinsTitleText.text = LeanLocalization.GetTranslationText("SKINS_TITLE");
    references.skinsOkText.text = LeanLocalization.GetTranslationText("OK");
    references.challengeTitleText.text = LeanLocalization.GetTranslationText("CHALLENGES_TITLE");
    references.challengeOkText.text = LeanLocalization.GetTranslationText("OK");
    bestScorePosition = -230f;
    references.bestScoreText.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f,bestScorePosition);
    SetNoAdsButton();
  }

  void Update ()
  {
    // Counts the prompt down each frame; once RewardTimer reaches zero the prompt is declined as
    // if the player had pressed no.
    if (references.WaitingReward)
    {
      references.RewardTimer -= Time.deltaTime;
      references.RewardedTimer.fillAmount = references.RewardTimer/references.RewardTime;
      if (references.RewardTimer <= 0f)
      {
        CALLBACK_BUTTON_OnDeclineRewardedVideo();
      }
    }
  }

  /// <summary>
  /// Writes the score into all three text copies, then pops the container from 1.5 down to 1 over
  /// 0.2 seconds with an InBack ease.
  /// </summary>
  public void SetScore(int s)
  {
    references.scoreText1.text = s.ToString();
    references.scoreText2.text = s.ToString();
    references.scoreText3.text = s.ToString();
    references.scoreContainer.transform.localScale = new Vector3(1.5f,1.5f,1f);
    references.scoreContainer.transform.DOScale(Vector3.one,0.2f).SetEase(Ease.InBack);
  }

  public void SetBestScore(int s)
  {
    references.bestScoreText.text = string.Format("<size=20>{0}</size> {1}",LeanLocalization.GetTranslationText("TITLE_BEST_SCORE").ToUpper(),s);
  }

  /// <summary>
  /// For example, currentTime 3 and maxTime 10 give anchorMax.x 0.3; since 3 is below half of 10,
  /// the danger sprite is used and the pulse starts unless bumpTween is already set. Going back
  /// above half restores the normal sprite, kills the pulse and resets the scale.
  /// </summary>
  public void SetTimer(float currentTime,float maxTime)
  {
    references.timerBar.anchorMax = new Vector2(currentTime / maxTime,1f);
    if (currentTime < maxTime * 0.5f)
    {
      references.timerImage.sprite = references.timerSpriteDanger;
      if (bumpTween == null)
      {
        references.timerBarContainer.localScale = Vector3.one * 1.3f;
        // With Restart looping, every 0.5-second loop jumps back to the 1.3 start scale and
        // shrinks to 1 again, which gives a repeating beat.
        bumpTween = references.timerBarContainer.DOScale(1f,0.5f).SetLoops(-1,LoopType.Restart);
      }
    }
    else
    {
      references.timerImage.sprite = references.timerSpriteNormal;
      if (bumpTween != null)
      {
        bumpTween.Kill();
        bumpTween = null;
        references.timerBarContainer.localScale = Vector3.one;
      }
    }
  }

  /// <summary>
  /// The color, alpha included, sets the flash strength, and the fade takes alpha to 0 over 2
  /// seconds; DOKill first stops any earlier fade so two fades don't fight over alpha.
  /// </summary>
  public void FlashScreen(Color color)
  {
    references.backgroundFlash.color = color;
    references.backgroundFlash.DOKill();
    references.backgroundFlash.DOFade(0f,2f);
  }

  public void ShakeScreen()
  {
    // Shakes for 0.5 seconds with strength 0.7, vibrato 10 and randomness 90.
    references.mainCamera.DOShakePosition(0.5f,0.7f,10,90f);
  }

  /// <summary>
  /// Clones the template at a world position with "+value" in font size 30, lifts it 1.5 world
  /// units over 0.5 seconds with OutBack, then unregisters and destroys it.
  /// </summary>
  public void ShowScorePlus(Vector3 position,int value)
  {
    Text t = Instantiate(references.perfectPrefab,position,Quaternion.identity,references.perfectPrefab.transform.parent);
    t.text = string.Format("+{0}",value);
    t.fontSize = 30;
    t.gameObject.SetActive(true);
    t.transform.DOMoveY(position.y+1.5f,0.5f).SetEase(Ease.OutBack).OnComplete(
      delegate()
      {
        floatingTexts.Remove(t.transform);
        Destroy(t.gameObject);
      }
    );
    floatingTexts.Add(t.transform);
  }

  /// <summary>
  /// Picks a localized word from the current ball's PerfectStrings. Multiplier 1 or 2 uses index 0
  /// or 1; 3 and up uses index 2 while burning, otherwise a random index from 3 to Length - 1,
  /// because the int Random.Range excludes its upper bound.
  /// </summary>
  public void ShowPerfect(Vector3 position,int multiplier,bool burning)
  {
    Text t = Instantiate(references.perfectPrefab,position,Quaternion.identity,references.perfectPrefab.transform.parent);
    string[] perfectStrings = InventoryManager.instance.CurrentBallParameters.PerfectStrings;
    string perfectString = string.Empty;
    if (multiplier < 3)
    {
      perfectString = LeanLocalization.GetTranslationText(perfectStrings[multiplier-1]);
    }
    else if (burning)
    {
      perfectString = LeanLocalization.GetTranslationText(perfectStrings[2]);
    }
    else
    {
      int id = Random.Range(3,perfectStrings.Length);
      perfectString = LeanLocalization.GetTranslationText(perfectStrings[id]);
    }
    // In infinite-swish mode the shown bonus is the multiplier itself; otherwise it is 2 to that
    // power, so multiplier 3 shows "+8".
    if (GameManager.instance.infiniteSwish)
    {
      t.text = string.Format("{0}\n+{1}",perfectString,multiplier);
    }
    else
    {
      int v = (int)Mathf.Pow(2,multiplier);
      t.text = string.Format("{0}\n+{1}",perfectString,v);
    }
    // Moves the text one world unit toward x = 0 so that it doesn't sit over the point where it
    // spawned.
    if (position.x > 0f)
    {
      t.transform.position += Vector3.left;
    }
    else
    {
      t.transform.position += Vector3.right;
    }
    t.gameObject.SetActive(true);
    floatingTexts.Add(t.transform);
    t.transform.DOMoveY(position.y+2.5f,0.5f).SetEase(Ease.OutBack).OnComplete(
      delegate()
      {
        floatingTexts.Remove(t.transform);
        Destroy(t.gameObject);
      }
    );
  }

  /// <summary>
  /// Chain 0 hides the label; chain 4 shows the translated perfect label followed by "x4".
  /// </summary>
  public void SetChainPerfect(int chain)
  {
    if (chain == 0)
    {
      references.chainPerfectText.gameObject.SetActive(false);
    }
    else
    {
      references.chainPerfectText.gameObject.SetActive(true);
      references.chainPerfectText.text = string.Format("{0} x{1}",LeanLocalization.GetTranslationText("GAME_PERFECT"),chain);
    }
  }

  public void ShowTimeOut(bool state)
  {
    references.timeOutContainer.SetActive(state);
  }

  /// <summary>
  /// Stops both intensity tweens and writes default settings with the minimum intensities. The
  /// settings are copied, edited and assigned back whole, so bloom and vignette options other than
  /// intensity go back to their defaults.
  /// </summary>
  public void InitBurn()
  {
    if (bloomTween != null)
    {
      bloomTween.Kill();
    }
    if (vignetteTween != null)
    {
      vignetteTween.Kill();
    }

    BloomModel.Settings bloomSettings = BloomModel.Settings.defaultSettings;
    BloomModel bloom = references.bloomProfile.bloom;
    BloomModel.BloomSettings bloomModelSettings = BloomModel.BloomSettings.defaultSettings;
    bloomModelSettings.intensity = references.minBloom;
    bloomSettings.bloom = bloomModelSettings;
    bloom.settings = bloomSettings;

    VignetteModel.Settings vignetteSettings = VignetteModel.Settings.defaultSettings;
    VignetteModel vignette = references.globalProfile.vignette;
    vignetteSettings.intensity = references.minVignette;
    vignette.settings = vignetteSettings;
  }

  /// <summary>
  /// true jumps to minBloom and tweens up to maxBloom over 0.5 seconds; false jumps to maxBloom and
  /// tweens down. The setter edits the captured local copies and assigns them back to the profile
  /// every frame, because editing the copy alone changes nothing.
  /// </summary>
  public void Bloom(bool state)
  {
    BloomModel.Settings bloomSettings = BloomModel.Settings.defaultSettings;
    BloomModel bloom = references.bloomProfile.bloom;
    BloomModel.BloomSettings bloomModelSettings = BloomModel.BloomSettings.defaultSettings;
    bloomModelSettings.intensity = (state ? references.minBloom : references.maxBloom);
    bloomSettings.bloom = bloomModelSettings;
    bloom.settings = bloomSettings;
    if (bloomTween != null)
    {
      bloomTween.Kill();
    }
    bloomTween = DOTween.To(()=> bloomModelSettings.intensity, x=> 
    {
      bloomModelSettings.intensity = x;
      bloomSettings.bloom = bloomModelSettings;
      bloom.settings = bloomSettings;
    }, (state ? references.maxBloom : references.minBloom), .5f);
  }


  /// <summary>
  /// Same pattern as Bloom: true jumps to minVignette and tweens up to maxVignette, false goes the
  /// other way, and each step assigns the edited settings back to the profile.
  /// </summary>
  public void Vignette(bool state)
  {
    VignetteModel.Settings vignetteSettings = VignetteModel.Settings.defaultSettings;
    VignetteModel vignette = references.globalProfile.vignette;
    vignetteSettings.intensity = (state ? references.minVignette : references.maxVignette);
    vignette.settings = vignetteSettings;
    if (vignetteTween != null)
    {
      vignetteTween.Kill();
    }
    vignetteTween = DOTween.To(()=> vignetteSettings.intensity, x=> 
      {
        vignetteSettings.intensity = x;
        vignette.settings = vignetteSettings;
      }, (state ? references.maxVignette : references.minVignette), .5f);
  }

  /// <summary>
  /// Switches from home to play: sets isInGame, stops the home animator and fades the score in. The
  /// timer bar slides to 275 and the pause button appears only once it arrives; the home ball
  /// shrinks to 0.55 and the home object is deactivated when that tween finishes.
  /// </summary>
  public void GameStart()
  {
    isInGame = true;
    references.bestScoreText.gameObject.SetActive(false);
    references.homeAnimator.enabled = false;
    references.scoreContainer.DOFade(1,0.3f);
    references.timerBarContainer.DOAnchorPosY(275f,0.5f).OnComplete(
      delegate ()
      {
        references.pauseButton.SetActive(true);
      }
    );
    references.homeBlackCircle.DOFade(0,0.2f);
    references.homeBall.GetComponent<Image>().DOFade(0,0.2f);
    references.homeBall.DOScale(0.55f,0.2f).OnComplete(
      delegate()
      {
        references.homeObject.SetActive(false);
      }
    );
  }

  /// <summary>
  /// Stops the timer pulse, shows the game-over screen with the best score at -230, enlarges the
  /// score and moves it to Y 60 after a 0.1-second delay. The game-over button ignores taps for one
  /// second, and nine seconds later the restart runs on its own, ten seconds after the call.
  /// </summary>
  public void GameOver()
  {
    if (bumpTween != null)
    {
      bumpTween.Kill();
      references.timerBarContainer.transform.localScale = Vector3.one;
    }
    references.gameOverObject.SetActive(true);
    references.bestScoreText.gameObject.SetActive(true);
    references.bestScoreText.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f,-230f);
    references.pauseButton.SetActive(false);
    references.pauseObject.SetActive(false);
    references.scoreContainer.transform.DOScale(1.5f,0.2f);
    references.scoreContainer.GetComponent<RectTransform>().DOAnchorPosY(60f,0.2f).SetDelay(0.1f);
    references.gameOverText.DOAnchorPosY(170f,0.2f);
    Button gameOverButton = references.gameOverObject.GetComponent<Button>();
    gameOverButton.enabled = false;
    DOTween.Sequence().AppendInterval(1f).AppendCallback(()=> gameOverButton.enabled = true ).
    AppendInterval(9f).AppendCallback(CALLBACK_BUTTON_RestartGame);
  }

  /// <summary>
  /// Clears the pulse, the flash and the pause UI, then goes straight back to home through the
  /// restart path.
  /// </summary>
  public void GameQuit()
  {
    if (bumpTween != null)
    {
      bumpTween.Kill();
      references.timerBarContainer.transform.localScale = Vector3.one;
    }
    references.backgroundFlash.DOKill();
    references.backgroundFlash.color = new Color(1f,1f,1f,0f);
    references.pauseObject.SetActive(false);
    references.pauseButton.SetActive(false);
    references.bestScoreText.gameObject.SetActive(true);
    CALLBACK_BUTTON_RestartGame();
  }

  /// <summary>
  /// Resumes the paused elements before GameExit, so the exit starts from a running state.
  /// </summary>
  public void CALLBACK_BUTTON_QuitGame()
  {
    GameManager.instance.ResumeAllElements();
    references.pauseObject.SetActive(false);
    GameManager.instance.GameExit();
  }

  /// <summary>
  /// Disables home input so more home taps are ignored until the restart turns it back on.
  /// </summary>
  public void CALLBACK_BUTTON_StartDefaultGame()
  {
    GameManager.instance.StartDefaultGame();
    references.homeCanvasGroup.interactable = false;
  }

  /// <summary>
  /// Returns everything to the home state. isInGame becomes false, which stops new notifications.
  /// The home, score, timer bar and game-over text go back to their home positions, the floating
  /// texts are destroyed, the pending skin pop-ups are shown, and a visible notification is slid
  /// back up.
  /// </summary>
  public void CALLBACK_BUTTON_RestartGame()
  {
    isInGame = false;
    GameManager.instance.OnExitGameMode();
    Debug.Log("Restart");
    // Completing every active tween first makes interrupted animations jump to their end values
    // before the new home tweens start.
    DOTween.KillAll(true);
    references.homeObject.SetActive(true);
    references.homeBlackCircle.DOFade(1,0.2f);
    references.homeBall.GetComponent<Image>().DOFade(1,0.2f);
    references.homeBall.transform.DOScale(1f,0.2f);
    references.homeAnimator.enabled = true;
    references.homeCanvasGroup.interactable = true;
    references.bestScoreText.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f,bestScorePosition);
    references.gameOverObject.SetActive(false);
    references.challengeSuccessObject.SetActive(false);
    references.challengeFailedObject.SetActive(false);
    references.timerBarContainer.DOAnchorPosY(330,0.5f);
    references.scoreContainer.alpha = 0;
    references.scoreContainer.transform.DOScale(1f,0.2f);
    references.scoreContainer.GetComponent<RectTransform>().DOAnchorPosY(160f,0.2f);
    references.gameOverText.DOAnchorPosY(340f,0.2f);

    // Destroys the floating texts still registered, then clears the list so it holds no destroyed
    // entries.
    for (int i = 0;i<floatingTexts.Count;i++)
    {
      Destroy(floatingTexts[i].gameObject);
    }
    floatingTexts.Clear();
    Button gameOverButton = references.gameOverObject.GetComponent<Button>();
    gameOverButton.enabled = false;
    ShowAllMissingSkins();
    // A local Y below skinNotifStartY means the notification is out; after sliding back,
    // showingNotif is cleared so later notifications can run.
    if (references.skinNotification.transform.localPosition.y < skinNotifStartY) // New Skin notification is displayed
    {
      references.skinNotification.transform.DOLocalMoveY(skinNotifStartY,0.2f).SetEase(Ease.InBack).OnComplete(
        delegate()
        {
          showingNotif = false;
        }
      );
    }
  }

  /// <summary>
  /// Pause and unpause only swap the pause button and panel; GameManager does the freezing and
  /// resuming.
  /// </summary>
  public void CALLBACK_BUTTON_PauseGame()
  {
    references.pauseButton.SetActive(false);
    references.pauseObject.SetActive(true);
    GameManager.instance.PauseAllElements();
  }

  public void CALLBACK_BUTTON_UnpauseGame()
  {
    references.pauseButton.SetActive(true);
    references.pauseObject.SetActive(false);
    GameManager.instance.ResumeAllElements();
  }

  /// <summary>
  /// Flips the setting, stores it under the "Vibrations" key so it lasts across sessions, and
  /// refreshes every layout's sprite.
  /// </summary>
  public void CALLBACK_BUTTON_ToggleVibration()
  {
    GameManager.instance.enableVibrations = !GameManager.instance.enableVibrations;
    PlayerPrefsX.SetBool("Vibrations",GameManager.instance.enableVibrations);
    RefreshVibrationButton();
  }

  public void RefreshVibrationButton()
  {
    if (GameManager.instance.enableVibrations)
    {
      foreach(HomeScreen item in references.homeScreens)
      {
        item.vibrationButtons.SetSprite(references.vibrationSpriteOn);
      }
    }
    else
    {
      foreach(HomeScreen item in references.homeScreens)
      {
        item.vibrationButtons.SetSprite(references.vibrationSpriteOff);
      }
    }
  }

  /// <summary>
  /// Each layout toggles on its own activeSelf. When opening, child i slides from 0 to -50 * (i +
  /// 1) - 5, so children 0, 1 and 2 end at -55, -105 and -155. When closing, the children snap to
  /// those positions and slide back to 0.
  /// </summary>
  public void CALLBACK_BUTTON_ToggleSettingsButtons()
  {
    foreach(HomeScreen item in references.homeScreens)
    {
      bool state = !item.settingsButtons.activeSelf;
      if (state) // Show
      {
        item.settingsButtons.SetActive(true);
        for (int i = 0;i<item.settingsButtons.transform.childCount;i++)
        {
          RectTransform rt = item.settingsButtons.transform.GetChild(i).GetComponent<RectTransform>();
          rt.DOKill();
          rt.anchoredPosition = Vector2.zero;
          rt.DOAnchorPosY(-50 * (i+1) - 5,0.2f);
        }
      }
      else
      {
        for (int i = 0;i<item.settingsButtons.transform.childCount;i++)
        {
          RectTransform rt = item.settingsButtons.transform.GetChild(i).GetComponent<RectTransform>();
          rt.DOKill();
          rt.anchoredPosition = new Vector2(0,-50 * (i+1) - 5);
          rt.DOAnchorPosY(0,0.2f).OnComplete(
            delegate()
            {
              // Every child's tween registers this callback; all of them last 0.2 seconds, so the
              // container is deactivated when the slides end.
              item.settingsButtons.SetActive(false);
            }
          );
        }
      }
    }
  }

  /// <summary>
  /// Casting to float before dividing keeps the fraction: 3 of 12 challenges completed gives 0.25,
  /// not the integer result 0.
  /// </summary>
  public void InitChallengeList()
  {
    references.challengeObject.InitChallengeUI();
    float amountDone = (float)ChallengeManager.instance.GetCompleteChallengeCount()/ChallengeManager.instance.GetChallengeCount();
    foreach(HomeScreen item in references.homeScreens)
    {
      item.challengeHomeButton.SetFillAmount(amountDone);
    }
  }

  /// <summary>
  /// The panel starts at Y -300 and rises to 0 in 0.2 seconds; only then are ads fetched, and each
  /// kind is skipped when it is turned off. Home and the best score are hidden at once.
  /// </summary>
  public void CALLBACK_BUTTON_ShowChallenges()
  {
    references.challengeObject.gameObject.SetActive(true);
    references.challengeObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(0,-300);
    references.challengeObject.GetComponent<RectTransform>().DOAnchorPosY(0,0.2f).OnComplete(
      delegate()
      {
        if (!GameManager.instance.noAds)
          AdManager.instance.FetchInterstitials();
        if (!GameManager.instance.noRewarded)
          AdManager.instance.FetchVideos();
      }
    );
    references.challengeObject.RefreshUI();
    references.homeObject.SetActive(false);
    references.bestScoreText.gameObject.SetActive(false);
    if (GameManager.instance.enableCrossPromotion)
      CrossPromotionWrapper.instance.Hide();
  }

  /// <summary>
  /// Slides the panel down in 0.1 seconds and deactivates it afterwards, while home and the best
  /// score come back at once.
  /// </summary>
  public void CALLBACK_BUTTON_HideChallenges()
  {
    references.challengeObject.GetComponent<RectTransform>().DOAnchorPosY(-300,0.1f).OnComplete(
      delegate()
      {
        references.challengeObject.gameObject.SetActive(false);
      }
    );
    references.homeObject.SetActive(true);
    references.bestScoreText.gameObject.SetActive(true);
    if (GameManager.instance.enableCrossPromotion)
      CrossPromotionWrapper.instance.Show();
  }

  /// <summary>
  /// Slides the challenge panel away without restoring home.
  /// </summary>
  public void ChallengeStart()
  {
    references.challengeObject.GetComponent<RectTransform>().DOAnchorPosY(-300,0.1f).OnComplete(
      delegate()
      {
        references.challengeObject.gameObject.SetActive(false);
      }
    );
  }

  /// <summary>
  /// Logs the result, stops the pulse and hides the pause button and score. Success shows the
  /// success screen and updates every challenge button's fill; failure shows the failed screen and
  /// the retry pop-up. Both result texts drop from 360 to 130. As in GameOver, the chosen screen's
  /// button ignores taps for one second, and after ten seconds the game returns to the challenge
  /// list.
  /// </summary>
  public void ChallengeEnd(bool success)
  {
    AnalyticsManager.LogChallenge(ChallengeManager.instance.CurrentChallenge.ChallengeId,success);
    if (bumpTween != null)
    {
      bumpTween.Kill();
      references.timerBarContainer.transform.localScale = Vector3.one;
    }
    references.pauseButton.SetActive(false);
    references.scoreContainer.alpha = 0;
    Button gameOverButton = references.gameOverObject.GetComponent<Button>();
    if (success)
    {
      references.challengeSuccessObject.SetActive(true);
      references.challengeSuccessText.anchoredPosition = new Vector2(0,360);
      references.challengeSuccessText.DOAnchorPosY(130f,0.2f);
      // The result screen's own button replaces the game-over button, so the timed enable reaches
      // the screen that is visible.
      gameOverButton = references.challengeSuccessObject.GetComponent<Button>();
      float amountDone = (float)ChallengeManager.instance.GetCompleteChallengeCount()/ChallengeManager.instance.GetChallengeCount();
      foreach(HomeScreen item in references.homeScreens)
      {
        item.challengeHomeButton.SetFillAmount(amountDone);
      }
    }
    else
    {
      references.challengeFailedObject.SetActive(true);
      references.challengeFailedText.anchoredPosition = new Vector2(0,360);
      references.challengeFailedText.DOAnchorPosY(130f,0.2f);

      gameOverButton = references.challengeFailedObject.GetComponent<Button>();
      references.challengeObject.ShowPopUpRetry();
    }
    references.backgroundFlash.DOKill();
    references.backgroundFlash.color = new Color(1f,1f,1f,0f);

    gameOverButton.enabled = false;
    DOTween.Sequence().AppendInterval(1f).AppendCallback(()=> gameOverButton.enabled = true ).
    AppendInterval(9f).AppendCallback(CALLBACK_BUTTON_RestartGameAfterChallenge);
  }

  /// <summary>
  /// The restart reactivates home, and the challenge panel then hides it again, so this order
  /// leaves the challenge list on screen.
  /// </summary>
  public void CALLBACK_BUTTON_RestartGameAfterChallenge()
  {
    CALLBACK_BUTTON_RestartGame();
    CALLBACK_BUTTON_ShowChallenges();
  }

  /// <summary>
  /// Unlocked skins over all ball definitions: 5 of 20 gives a fill of 0.25.
  /// </summary>
  public void InitSkinList()
  {
    references.skinObject.InitSkinUI();
    float amountDone = (float)InventoryManager.instance.UnlockedSkinCount/InventoryManager.instance.references.ballParameters.Length;
    foreach(HomeScreen item in references.homeScreens)
    {
      item.skinHomeButton.SetFillAmount(amountDone);
    }
  }

  public void UpdateHomeBall()
  {
    references.homeBall.GetComponent<Image>().sprite = InventoryManager.instance.CurrentBallParameters.homeSprite;
  }

  /// <summary>
  /// Removes the new-skin badge, opens the panel the same way as the challenges one, and records
  /// the selected skin so that closing can tell whether it changed.
  /// </summary>
  public void CALLBACK_BUTTON_ShowSkins()
  {
    if (references.newSkin != null)
    {
      Destroy(references.newSkin);
    }
    references.skinObject.gameObject.SetActive(true);
    references.skinObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(0,-300);
    references.skinObject.GetComponent<RectTransform>().DOAnchorPosY(0,0.2f).OnComplete(
      delegate()
      {
        if (!GameManager.instance.noAds)
          AdManager.instance.FetchInterstitials();
        if (!GameManager.instance.noRewarded)
          AdManager.instance.FetchVideos();
      }
    );
    references.skinObject.RefreshUI();
    references.homeObject.SetActive(false);
    references.bestScoreText.gameObject.SetActive(false);
    currentSkinId = InventoryManager.instance.CurrentBallParameters.Id;
    if (GameManager.instance.enableCrossPromotion)
      CrossPromotionWrapper.instance.Hide();
  }

  public void CALLBACK_BUTTON_HideSkins()
  {
    // An interstitial is requested only when the player picked a different skin while the panel
    // was open.
    if (InventoryManager.instance.CurrentBallParameters.Id != currentSkinId)
    {
      GameManager.instance.ShowInterstitial(GameManager.instance.minGameCountBetweenFSAds);
    }
    CloseSkins();
    if (GameManager.instance.enableCrossPromotion)
      CrossPromotionWrapper.instance.Show();
  }

  /// <summary>
  /// Slides the panel down and deactivates it afterwards; home and the best score return at once.
  /// </summary>
  public void CloseSkins()
  {
    references.skinObject.GetComponent<RectTransform>().DOAnchorPosY(-300,0.1f).OnComplete(
      delegate()
      {
        references.skinObject.gameObject.SetActive(false);
      }
    );
    references.homeObject.SetActive(true);
    references.bestScoreText.gameObject.SetActive(true);
  }

  /// <summary>
  /// Every unlock is queued for a pop-up. While in game it is also shown as a notification, or
  /// queued when one is already showing. Outside a game only the fill amount and the skin panel are
  /// refreshed.
  /// </summary>
  public void UnlockSkin(string id)
  {
    skinToUnlock.Add(id);
    if (isInGame)
    {
      if (showingNotif)
      {
        waitingForNotif.Add(id);
      }
      else
      {
        SkinNotification(id);
      }
    }
    float amountDone = (float)InventoryManager.instance.UnlockedSkinCount/InventoryManager.instance.references.ballParameters.Length;
    foreach(HomeScreen item in references.homeScreens)
    {
      item.skinHomeButton.SetFillAmount(amountDone);
    }
    references.skinObject.RefreshUI();
  }

  /// <summary>
  /// Closes the skins panel, plays a rewarded video unless rewarded videos are off, and marks the
  /// skin for the next game.
  /// </summary>
  public void RentSkin(string id)
  {
    references.skinObject.HideSkinUnlockCondition();
    CloseSkins();
    if (!GameManager.instance.noRewarded)
      AdManager.instance.ShowRewardedVideo();
    GameManager.instance.TrySkinInNextGame(id);
    AnalyticsManager.LogRewardedVideoTrySkin();
  }

  /// <summary>
  /// Shows a small in-game banner for a new skin: it slides to notificationYTarget in 0.3 seconds,
  /// stays 2 seconds and slides back in 0.2. On completion the next waiting id is shown only
  /// outside a game. An id with no sprite is skipped and the next waiting id is tried at once.
  /// </summary>
  public void SkinNotification(string id)
  {
    showingNotif = true;
    if (waitingForNotif.Contains(id))
    {
      waitingForNotif.Remove(id);
    }
    if (InventoryManager.instance.GetSpriteFromSkinId(id) != null)
    {
      Sprite sprite = InventoryManager.instance.GetSpriteFromSkinId(id);
      references.skinNotificationImage.sprite = sprite;
      references.skinNotification.transform.localPosition = new Vector3(references.skinNotification.transform.localPosition.x,skinNotifStartY,references.skinNotification.transform.localPosition.z);
      references.skinNotification.gameObject.SetActive(true);
      references.skinPopUpFlash.color = Color.white;
      references.skinPopUpFlash.DOFade(0f,0.2f).SetDelay(0.1f);
      Sequence seq = DOTween.Sequence();
      seq.Append(references.skinNotification.transform.DOLocalMoveY(references.notificationYTarget,0.3f).SetEase(Ease.OutBack)).AppendInterval(2f).Append(references.skinNotification.transform.DOLocalMoveY(skinNotifStartY,0.2f).SetEase(Ease.InBack)).OnComplete(
        delegate()
        {
          showingNotif = false;
          references.skinNotification.gameObject.SetActive(false);
          if (!isInGame && waitingForNotif.Count > 0)
          {
            SkinNotification(waitingForNotif[0]);
          }
        }
      );
    }
    else
    {
      showingNotif = false;
      if (waitingForNotif.Count > 0)
      {
        SkinNotification(waitingForNotif[0]);
      }
    }
  }

  /// <summary>
  /// Takes the id off the pop-up queue before showing it, so the chain moves forward even when the
  /// sprite lookup fails. Without an achievement the description keeps its previous text. The OK
  /// button is enabled only after the slide-in ends.
  /// </summary>
  public void SkinPopUp(string id)
  {
    skinToUnlock.Remove(id);
    if (InventoryManager.instance.GetSpriteFromSkinId(id) != null)
    {
      references.skinPopUpObject.gameObject.SetActive(true);
      references.skinPopUpSprite.sprite = InventoryManager.instance.GetSpriteFromSkinId(id);
      Achievement ach = AchievementManager.instance.GetAchievementForSkin(id);
      if (ach)
        references.skinPopUpDescription.text = ach.GetDescription();
      references.skinPopUp.transform.localPosition = new Vector3(references.skinPopUp.transform.localPosition.x,skinPopUpStartY,references.skinPopUp.transform.localPosition.z);
      references.skinPopUp.gameObject.SetActive(true);
      references.skinPopUp.transform.DOLocalMoveY(0,0.3f).SetEase(Ease.OutBack).OnComplete(
        delegate()
        {
          references.skinPopUpButton.enabled = true;
        }
      );
    }
    else
    {
      ShowAllMissingSkins();
    }
  }

  /// <summary>
  /// Slides the pop-up back to its start, hides it, disables its button and then shows the next
  /// queued skin. The chain ends when skinToUnlock is empty.
  /// </summary>
  public void DismissSkinPopUp()
  {
    references.skinPopUp.transform.DOLocalMoveY(skinPopUpStartY,0.3f).SetEase(Ease.InBack).OnComplete(
      delegate()
      {
        references.skinPopUp.gameObject.SetActive(false);
        references.skinPopUpObject.gameObject.SetActive(false);
        references.skinPopUpButton.enabled = false;
        ShowAllMissingSkins();
      }
    );
  }

  /// <summary>
  /// Creates one new-skin badge at most, parented to the skin button of each active layout in turn,
  /// so the last active layout in the array keeps it. It is then placed at newSkinTarget's local
  /// position, and the pop-up for the first queued id is shown.
  /// </summary>
  public void ShowAllMissingSkins()
  {
    if (skinToUnlock.Count > 0)
    {
      if (references.newSkin == null)
      {
        references.newSkin = Instantiate(references.newSkinPrefab);
        foreach (HomeScreen item in references.homeScreens)
        {
          if (item.skinHomeButton.gameObject.activeInHierarchy)
            references.newSkin.transform.SetParent(item.skinHomeButton.transform);
        }
        references.newSkin.transform.localPosition = references.newSkinTarget.transform.localPosition;
      }
      SkinPopUp(skinToUnlock[0]);
    }
  }

  /// <summary>
  /// Stops the pulse, restarts the countdown and pops in the yes button. The canvas group accepts
  /// input only after 0.4 seconds, so a tap at the moment the prompt appears is not taken as an
  /// answer.
  /// </summary>
  public void ShowRewardedVideoPrompt()
  {
    if (bumpTween != null)
    {
      bumpTween.Kill();
      references.timerBarContainer.localScale = Vector3.one;
    }
    references.RewardTimer = references.RewardTime;
    references.rewardedVideoObject.SetActive(true);
    references.WaitingReward = true;
    references.pauseButton.gameObject.SetActive(false);
    references.rewardedCanvasGroup.interactable = false;
    references.RewardedBall.sprite = InventoryManager.instance.CurrentBallParameters.homeSprite;
    references.rewardedYesButtonTransform.localScale = Vector3.zero;
    references.rewardedYesButtonTransform.DOScale(1,0.2f).SetEase(Ease.OutBack);
    DOTween.Sequence().AppendInterval(0.4f).AppendCallback(()=> references.rewardedCanvasGroup.interactable = true );
  }

  /// <summary>
  /// Blocks more input and stops the countdown before notifying GameManager, then hides the prompt
  /// once the yes button has shrunk to zero.
  /// </summary>
  public void CALLBACK_BUTTON_OnAcceptRewardedVideo()
  {
    references.rewardedCanvasGroup.interactable = false;
    if (!GameManager.instance.noRewarded)
      AdManager.instance.ShowRewardedVideo();
    references.WaitingReward = false;
    GameManager.instance.OnAcceptRewardedVideo();
    references.pauseButton.gameObject.SetActive(true);
    references.rewardedYesButtonTransform.DOScale(0,0.2f).SetEase(Ease.InBack).OnComplete(
      delegate()
      {
        references.rewardedVideoObject.SetActive(false);
      }
    );
    AnalyticsManager.LogRewardedVideoContinue();
  }

  /// <summary>
  /// Shared by the no button and by Update when the countdown runs out; clearing WaitingReward
  /// stops that countdown.
  /// </summary>
  public void CALLBACK_BUTTON_OnDeclineRewardedVideo()
  {
    references.rewardedCanvasGroup.interactable = false;
    GameManager.instance.OnDeclineRewardedVideo();
    references.rewardedVideoObject.SetActive(false);
    references.WaitingReward = false;
  }

  public void CALLBACK_BUTTON_OnClickNoAds()
  {
    // Starts the store purchase for a fixed product identifier through IAPManager.
    IAPManager.instance.BuyProductID("com.obrevik.dunkhit.removeads");
  }

  public void CALLBACK_BUTTON_OnClickRestoreIAP()
  {
    IAPManager.instance.RestorePurchases();
  }

  /// <summary>
  /// Shows the no-ads and restore buttons on every layout unless no-ads is already set, and hides
  /// them if it is.
  /// </summary>
  public void SetNoAdsButton()
  {
    if (GameManager.instance.noAds)
    {
      foreach(HomeScreen item in references.homeScreens)
      {
        item.NoAdsButton.gameObject.SetActive(false);
        item.RestoreButton.gameObject.SetActive(false);
      }
    }
    else
    {
      foreach(HomeScreen item in references.homeScreens)
      {
        item.NoAdsButton.gameObject.SetActive(true);
        item.RestoreButton.gameObject.SetActive(true);
      }
    }
  }

  // CROSS PROMO

  public void ResizeHomeForCrossPromotion(bool state)
  {
    // true hides the normal home and puts the best score at -55; false shows it at -230.
    // bestScorePosition is left unchanged, so a later restart moves the text back to that stored
    // value.
    isHomeCompressed = state;
    references.homeNormalObject.SetActive(!state);
    if (isHomeCompressed)
    {
      references.bestScoreText.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f,-55f);
    }
    else
    {
      references.bestScoreText.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f,-230f);
    }
  }

  /// <summary>
  /// Hides every compressed layout, shows the normal home and restores the default best-score
  /// position.
  /// </summary>
  public void ResetResize()
  {
    references.homeCompressed178.SetActive(false);
    references.homeCompressed15.SetActive(false);
    references.homeCompressedSquare.SetActive(false);
    references.homeCompressedBigSquare.SetActive(false);
    references.homeNormalObject.SetActive(true);
    bestScorePosition = -230f;
    references.bestScoreText.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f,bestScorePosition);
  }

  /// <summary>
  /// Hides every layout, then activates the one whose aspect ratio is within 0.1 of 1.78, 1.5 or
  /// 1.0; the ranges don't overlap. For example, 1.72 is 0.06 from 1.78 and picks the 178 layout.
  /// top selects the top-side positions, and otherwise the big square stands in for the square one.
  /// A ratio such as 1.3 matches none of them: every layout stays hidden and bestScorePosition
  /// keeps its previous value.
  /// </summary>
  public void ResizeHomeForCrossPromotion(double ratio,bool top)
  {
    references.homeNormalObject.SetActive(false);
    references.homeCompressed178.SetActive(false);
    references.homeCompressed15.SetActive(false);
    references.homeCompressedSquare.SetActive(false);
    references.homeCompressedBigSquare.SetActive(false);
    if (top)
    {
      if (System.Math.Abs(ratio - 1.78) < 0.1f)
      {
        references.homeCompressed178.SetActive(true);
        references.homeCompressed178.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f,-195f);
        bestScorePosition = -275f;
      }
      else if (System.Math.Abs(ratio - 1.5) < 0.1f)
      {
        references.homeCompressed15.SetActive(true);
        references.homeCompressed15.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f,-230f);
        bestScorePosition = -275f;
      }
      else if (System.Math.Abs(ratio - 1.0) < 0.1f)
      {
        references.homeCompressedSquare.SetActive(true);
        bestScorePosition = -230f;
      }
    }
    else
    {
      if (System.Math.Abs(ratio - 1.78) < 0.1f)
      {
        references.homeCompressed178.SetActive(true);
        references.homeCompressed178.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f,0f);
        bestScorePosition = -85f;
      }
      else if (System.Math.Abs(ratio - 1.5) < 0.1f)
      {
        references.homeCompressed15.SetActive(true);
        references.homeCompressed15.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f,0f);
        bestScorePosition = -45f;
      }
      else if (System.Math.Abs(ratio - 1.0) < 0.1f)
      {
        references.homeCompressedBigSquare.SetActive(true);
        bestScorePosition = 115f;
      }
    }
    // Applies whichever best-score position the branches chose, or the previous one when none
    // matched.
    references.bestScoreText.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f,bestScorePosition);
  }
}
