/*
 * Features are child components of the manager. At Start it collects every AbstractFeature under
 * it and applies Validated ones unconditionally. Testing ones apply only when the stored AB group
 * equals the feature's ABGroup and the stored install version is in its TestVersions. Disabled
 * ones are skipped.
 */
using UnityEngine;

public abstract class AbstractFeature : MonoBehaviour
{	
	public State state;
	public string[] TestVersions;
	public string ABGroup = string.Empty;

	public void ApplyTesting()
	{
		bool abGroupOk = false;
		bool versionOk = false;

		// An unset group reads as "default", which matches only features whose ABGroup is
		// "default".
		var settingGroup = PlayerPrefs.GetString("ABGroupe", "default");
		if (settingGroup == ABGroup)
			abGroupOk = true;
		
		var version = PlayerPrefs.GetString("App version install", string.Empty);
		
		foreach (var test in TestVersions)
		{
			if (version == test)
				versionOk = true;
		}

		if (versionOk && abGroupOk)
		{
			Debug.Log("FeatureManager : Apply test " + this.name);
			OnApplyTesting();
		}
	}

	public void ForceApplyTesting()
	{
		OnApplyTesting();
	}

	public enum State
	{
		Testing,
		Disabled,
		Validated
	}

	public abstract void OnApplyTesting();
}

public class FeatureManager : MonoBehaviour
{
	public static FeatureManager instance = null;
	public bool debugMode = false;

	void Awake()
	{
		instance = this;
	}

	public void Start()
	{
		var features = this.GetComponentsInChildren<AbstractFeature>();

		foreach (var feature in features)
		{
			if (feature.state == AbstractFeature.State.Validated)
			{
				feature.ForceApplyTesting();
			}
			else if (feature.state == AbstractFeature.State.Testing)
			{
				feature.ApplyTesting();
			}
		}
	}
}
