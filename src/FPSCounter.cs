using UnityEngine;

public class FPSCounter : MonoBehaviour
{
	private const float period = 0.5f;

	private int frames = 0;
	private float elapsed = 0f;
	private float currentFPS = 0f;

	void Update()
	{
		frames++;
		elapsed += Time.unscaledDeltaTime;
		if (elapsed >= period)
		{
			currentFPS = frames / elapsed;
			frames = 0;
			elapsed = 0f;
		}
	}

	/// <summary>
	/// The frame rate over the last half second.
	/// </summary>
	public float GetCurrentFPS()
	{
		return currentFPS;
	}
}
