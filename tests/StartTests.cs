/*
 * Launches the Player, waits five seconds, and checks that it reached Home and wrote seting.json.
 */
using System.IO;
using Xunit;

namespace Tests
{
	public class StartTests
	{
		[Fact]
		public void StartPassesLogoAndLoadingPageToHome()
		{
			var run = new PlayerRun();
			var output = run.Run("wait 5\nshow\n");
			Assert.DoesNotContain("Exception", output);
			Assert.Contains("node   Home", output);
			Assert.Contains("gui AppDelegate/gui/Home", output);
			Assert.NotNull(run.ReadData("seting.json"));
		}
	}
}
