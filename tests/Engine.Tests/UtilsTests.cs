/*
 * Checks the helpers in GARTATRO.Utils with fixed inputs: the time stamp, file name cleaning, text
 * between markers, and the numeric test.
 */
using System;
using GARTATRO.Utils;
using Xunit;

namespace EvbeNix.Engine.Tests
{
	public class UtilsTests
	{
		[Fact]
		public void GetTimeStampIsTheCurrentTimeWithoutSeparators()
		{
			string stamp = Utils.GetTimeStamp();
			Assert.DoesNotContain("/", stamp);
			Assert.DoesNotContain(":", stamp);
			Assert.Contains(DateTime.Now.Year.ToString(), stamp);
		}

		[Fact]
		public void SanitizeFileNameReplacesUnsafeCharacters()
		{
			// Each of '/', ':' and '?' becomes '_'.
			Assert.Equal("AC_DC - Live_ Part 1_", Utils.SanitizeFileName("AC/DC - Live: Part 1?"));
		}

		[Fact]
		public void ParseStringTakesTheTextBetweenMarkers()
		{
			Assert.Equal("Artist - Title", Utils.ParseString("StreamTitle='Artist - Title';StreamUrl='';", "='", "';"));
			// Missing markers give an empty string, not null.
			Assert.Equal("", Utils.ParseString("no markers here", "='", "';"));
			// An empty start marker reads from the start of the text, and an empty end marker
			// below reads to its end.
			Assert.Equal("ICY 200 OK", Utils.ParseString("ICY 200 OK\r\nicy-br: 128\r\n", "", "\r\n"));
			Assert.Equal(" Title", Utils.ParseString("Artist - Title", "-", ""));
		}

		[Fact]
		public void IsNumericAcceptsSignedDecimals()
		{
			Assert.True(Utils.IsNumeric("-12.5"));
			// A point with no digit before it is refused.
			Assert.False(Utils.IsNumeric(".5"));
			Assert.False(Utils.IsNumeric("12a"));
		}
	}
}
