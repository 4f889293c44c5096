/*
 * Static string helpers for a timestamp, file-name sanitizing, extracting text between two
 * delimiters and checking decimal numbers; they share only the underscore replacement and need no
 * call order.
 */
namespace GARTATRO.Utils
{
	using System;
	using System.IO;
    using System.Text.RegularExpressions;

	public sealed class Utils
	{
        const char SANITIZE_CHAR = '_';
        const string SANITIZE_STR = "_";

		/// <summary>
		/// Private, so the class is used only through its static members.
		/// </summary>
		Utils() {}

		public static string GetTimeStamp()
		{
			// The format follows the current culture, so only slashes and colons become
			// underscores and spaces stay.
			return DateTime.Now.ToString().Replace("/", SANITIZE_STR).Replace(":", SANITIZE_STR);
		}

        public static string SanitizeFileName(string fileName)
        {
            string unsafeCharacters = new string(System.IO.Path.GetInvalidFileNameChars());
            string safeFileName = fileName;
            // Adds these characters because the platform's invalid list may not contain them.
            unsafeCharacters += ":/\\*?";

            // sanitize all characters in the string
            for (int i = 0; i < fileName.Length; i++)
                if (unsafeCharacters.IndexOf(fileName[i]) != -1)
                    safeFileName = safeFileName.Replace(fileName[i], SANITIZE_CHAR);

            return safeFileName;
        }

        public static string ParseString(string resource, string delimStart, string delimEnd)
        {
            var start = resource.IndexOf(delimStart);
            if (delimStart.Length == 0)
                start = 0;
            if (start != -1)
            {
                var end = resource.IndexOf(delimEnd, start + delimStart.Length);
                if (delimEnd.Length == 0)
                    end = resource.Length;
                if (end != -1)
                {
                    // Example: "a[bc]d" with "[" and "]" gives start 1 and end 4, so Substring(2,
                    // 2) returns "bc"; an empty end delimiter takes the rest.
                    return resource.Substring(start + delimStart.Length, end - start - delimStart.Length);
                }
            }
            // Reached when either delimiter is not found.
            return "";
        }

        public static bool IsNumeric(string input)
        {
            // Allows an optional minus, then digits, then an optional dot and digits: "-3.5" and
            // "12." match, but ".5" and "1e3" do not.
            var isNumber = new Regex(@"^-?[0-9]{1,}\.?[0-9]{0,}$");
            return isNumber.Match(input).Success;
        }
	}
}
