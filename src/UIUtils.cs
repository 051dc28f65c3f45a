using UnityEngine;

public static class UIUtils
{
	/// <summary>
	/// Sets each camera's viewport so the picture keeps width:height on any screen, centred, with
	/// bars on the long side.
	/// </summary>
	public static void ForceRatio(Camera[] cameras, int width, int height)
	{
		float target = (float)width / height;
		float screen = (float)Screen.width / Screen.height;
		Rect rect = new Rect(0f, 0f, 1f, 1f);
		if (screen > target)
		{
			rect.width = target / screen;
			rect.x = (1f - rect.width) / 2f;
		}
		else
		{
			rect.height = screen / target;
			rect.y = (1f - rect.height) / 2f;
		}
		foreach (Camera camera in cameras)
		{
			camera.rect = rect;
		}
	}
}
