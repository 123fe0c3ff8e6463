/*
 * Fixed asset names and the stage id for the opening battle; OpeningUtility reads these arrays to
 * build bundle lists and to load and unload the stage scene.
 */
namespace Jalsato.Service.Noraneco
{
	public class OpeningGameStartConfig
	{
		public static string[] players = new string[]
		{
			"cha_101_001"
		};

		public static string[] refNames = new string[]
		{
			"cha_103_055",
			"sty_001_068",
			"sty_001_069"
		};

		public static string[] weapons = new string[]
		{
			"lsw_003"
		};

		public static string[] enemyList = new string[]
		{
			"cha_500_001"
		};

		public static string stageId = "010_3";
	}
}
