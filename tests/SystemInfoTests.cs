/*
 * Checks that a version matches a pattern only with the same major and minor numbers, four parts
 * and no empty part.
 */
using Dranero.SourceSharp.Security;
using Xunit;

namespace Backend.Tests
{
	public class SystemInfoTests
	{
		[Fact]
		public void VersionPatternTakesOnlyItsOwnVersions()
		{
			Assert.True(TextHelper.MatchesPattern("2.1.7.15", "2.1.*.*"));
			Assert.False(TextHelper.MatchesPattern("2.2.7.15", "2.1.*.*"));
			Assert.False(TextHelper.MatchesPattern("2.1.7", "2.1.*.*"));
			Assert.False(TextHelper.MatchesPattern("2.1..1", "2.1.*.*"));
		}
	}
}
