/*
 * Default night and episode numbers, both 1, and a fixed list of eleven display labels for
 * episodes, days and nights.
 */
namespace ZALRIVAN
{
	using System.Collections.Generic;

	public static class LevelConstants
	{
		public static int DefaultNightNumber => 1;
		public static int DefaultEpisodeNumber => 1;

		public static readonly List<string> StringsCollection = new()
		{
			"Episode 1",
			"Episode 2",
            "Night 1",
			"Day 2",
			"Night 2",
			"Day 3",
			"Night 3",
			"Day 4",
			"Night 4",
			"Day 5",
			"Night 5"
		};
	}
}
