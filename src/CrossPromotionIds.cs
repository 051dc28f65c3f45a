/*
 * A static table mapping each promoted game title to its Apple, Facebook and bundle IDs. Games is
 * a public, changeable dictionary built once with a single entry.
 */
using System.Collections.Generic;
using UnityEngine;

public static class CrossPromotionIds
{
	public enum GameTitle
	{
		PaperIo
	}

	public class Game
	{
		public string appleId = string.Empty;
		public string facebookId = string.Empty;
		public string bundleId = string.Empty;

		public Game(string aId, string fbId, string bId)
		{
			appleId = aId;
			facebookId = fbId;
			bundleId = bId;
		}
	}

	public static Dictionary<GameTitle, Game> Games = new Dictionary<GameTitle, Game>
	{
		{GameTitle.PaperIo, new Game("YOUR_APPLE_APP_ID", "YOUR_FACEBOOK_APP_ID", "YOUR_BUNDLE_ID")}
	};
}
