/*
 * A hidden debug panel. Keypad presses build a buffer, and when it ends with a fixed sequence,
 * test mode turns off ads and rewarded ads, unlocks all skins and opens the test window. The
 * window's controls set score, timer and pause visibility, an ads sandbox flag, two exclusive
 * swish overrides, background color, bloom and the stored AB group. The swish properties read
 * false until test mode is on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class DebugManager : MonoBehaviour 
{
    public static DebugManager instance;

    public const string PLAYER_PREFS_ADS_SANDBOX = "AD_SANDBOX";

    [Serializable]
    public class EditorReferences {
        public GameObject testModeWindow;

        [Header ("Marketing")]
        public GameObject       scoreObject;
        public Text             scoreTextPrefab;

        public GameObject       timerObject;
        
        public CanvasGroup      pauseButton;
        public Camera           backgroundCamera;

        public Toggle           permaswishToggle,
                                neverswishToggle;

        [Header("Ads")]
        public Toggle           adsSandboxToggle;

        [Header("AB Tests")]
        public Dropdown abTestDropDown;
    }

    public bool PermaSwish {
        get { return testModeEnabled && permaSwish; }
    }

    public bool NeverSwish {
        get { return testModeEnabled && neverSwish; }
    }

    public bool TestModeEnabled {
        get { return testModeEnabled; }
    }

	private bool testModeEnabled;

    private bool permaSwish,
                neverSwish;

	[SerializeField]
	public EditorReferences references = new EditorReferences();

    private string cheatCode = string.Empty;

    private void Awake() {
        instance = this;
		references.testModeWindow.SetActive(false);
    }

	/// <summary>
	/// This can run more than once, so the dropdown is cleared and rebuilt each time to avoid
	/// duplicate options.
	/// </summary>
	private void EnableTestMode() {
		GameManager.instance.noAds = true;
		GameManager.instance.noRewarded = true;
		UIManager.instance.SetNoAdsButton();
		AdManager.instance.DestroyBanner();

		InventoryManager.instance.UnlockAllSkins();

		references.testModeWindow.SetActive(true);
		testModeEnabled = true;

        //AD TOGGLE
        references.adsSandboxToggle.isOn = PlayerPrefs.HasKey(PLAYER_PREFS_ADS_SANDBOX);

        //AB TEST
        references.abTestDropDown.ClearOptions();

        // Option 0 is None, so list group i maps to option i+1, and a stored group not in the list
        // selects None.
        var groupName = PlayerPrefs.GetString("ABGroupe", string.Empty);
        var currentIndex = 0;

        var optionsDataList = new List<Dropdown.OptionData>();
        optionsDataList.Add(new Dropdown.OptionData("None"));

        for (int i = 0; i < AnalyticsManager.ABGroupList.Count; i++)
        {
            optionsDataList.Add(new Dropdown.OptionData(AnalyticsManager.ABGroupList[i]));
            
            if (groupName == AnalyticsManager.ABGroupList[i])
            {
                currentIndex = i+1;
            }
        }

        references.abTestDropDown.AddOptions(optionsDataList);
        references.abTestDropDown.value = currentIndex;
	}

    public void CALLBACK_TOGGLE_Score(bool state) {
        references.scoreObject.SetActive(state);

        // Besides showing or hiding the object, this sets the score text prefab's alpha to 1 or 0.
        if (state) {
	        references.scoreTextPrefab.color = Color.white;
        }
        else {
	        references.scoreTextPrefab.color = new Color(1f, 1f, 1f, 0f);
        }
    }
    
	public void CALLBACK_TOGGLE_Timer(bool state) {
		references.timerObject.SetActive(state);
	}

	public void CALLBACK_TOGGLE_Pause(bool state) {
		if (state)
		{
			// Only the alpha changes; the pause group's other settings are left as they are.
			references.pauseButton.alpha = 1;
		}
		else
		{
			references.pauseButton.alpha = 0;
		}
	}

    public void CALLBACK_TOGGLE_AdsSandboxMode(bool state) {
        // Sandbox mode means the key exists; the stored 1 is never read here.
        if (state) {
            PlayerPrefs.SetInt(PLAYER_PREFS_ADS_SANDBOX, 1);
        }
        else if (PlayerPrefs.HasKey(PLAYER_PREFS_ADS_SANDBOX)) {
            PlayerPrefs.DeleteKey(PLAYER_PREFS_ADS_SANDBOX);
        }
    }

	public void CALLBACK_TOGGLE_Permaswish(bool state) {
		// Turning one swish mode on while the other is on unchecks the other toggle.
		if (neverSwish && state)
			references.neverswishToggle.isOn = false;
		permaSwish = state;
	}
	
	public void CALLBACK_TOGGLE_Neverswish(bool state) {
		if (permaSwish && state)
			references.permaswishToggle.isOn = false;
		neverSwish = state;
	}

    public void CALLBACK_INPUT_FIELD_SetBackgroundColor(string hexColor) {
        var col = new Color(0.21176471f, 0.21176471f, 0.21176471f, 1f);
        // The input has no leading #; an unparsable value resets the camera to the same fixed
        // color used as the initial value.
        if (ColorUtility.TryParseHtmlString("#" + hexColor, out col)) {
            references.backgroundCamera.backgroundColor = col;
        }
        else {
            references.backgroundCamera.backgroundColor = new Color(0.21176471f, 0.21176471f, 0.21176471f, 1f);
        }
    }

	public void CALLBACK_INPUT_FIELD_SetFireBloom(string val) {
		float newVal = 10;
		// Unparsable bloom input falls back to 10.
		if (float.TryParse(val, out newVal)) {
	        UIManager.instance.references.maxBloom = newVal;
		}
		else {
			UIManager.instance.references.maxBloom = 10;
		}
	}

	public void CALLBACK_BUTTON_PressKey(string key) {
		cheatCode += key;
		// Past 20 characters, the oldest 5 are dropped: 21 characters leave the last 16, so the
		// 12-key sequence still fits.
		if (cheatCode.Length > 20) {
			cheatCode = cheatCode.Substring(5, cheatCode.Length - 5);
		}

		if (cheatCode.EndsWith("745374537453"))
		{
			EnableTestMode();
        }
    }

    public void CALLBACK_EVENT_OnABTestGroupChanged(int group) {
        // Option 0 stores 100 as the mixpanel ID; other options store 1 there and an AB ID of
        // option times floor(100 / group count), so 4 groups and option 2 give 50.
        if (group == 0)
        {
            Debug.Log("Reset mix panel id");
            PlayerPrefs.SetInt("mixpanelGeneratedID", 100);
        }
        else 
        {
            var mod = Mathf.FloorToInt(100f / AnalyticsManager.ABGroupList.Count);

            PlayerPrefs.SetInt("mixpanelGeneratedID", 1);
            PlayerPrefs.SetInt("abtestGeneratedID", group * mod);
            Debug.Log("Set abtest id " + (group * mod));
        }
    }
}
