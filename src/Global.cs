/*
 * Holds static save settings and null-tolerant parsers that read numbers with the invariant
 * culture, so stored values parse the same under any system locale.
 */
using System.Globalization;
using EasyStorage;

namespace AMG
{
	public class Global
	{
		// IAsyncSaveDevice Variables
		public static string fileName_options = "YourGame_Options";

		/// <summary>
		/// Static and shared across the program.
		/// </summary>
		public static IAsyncSaveDevice SaveDevice;
		public static string containerName = "YourGame_Save";

		public static float ParseFloat(string val) 
		{
			if (val == null)
			{
				// A missing value reads as 0. Malformed text still throws.
				return 0;
			}

			// Invariant culture always uses '.' as the decimal point, so "1.5" parses the same
			// everywhere.
			return float.Parse(val, CultureInfo.InvariantCulture);
		}

		public static int ParseInt(string val)
		{
			if (val == null)
			{
				return 0;
			}

			return int.Parse(val, CultureInfo.InvariantCulture);
		}

		public static bool ParseBool(string val)
		{
			if (val == null)
			{
				return false;
			}

			return bool.Parse(val);
		}
	}
}
