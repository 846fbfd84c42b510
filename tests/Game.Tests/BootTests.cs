using Xunit;

public class BootTests
{
	[Fact]
	public void BootSceneLoadsGameAndHidesItselfAfterItsInvoke()
	{
		HostRun run = new HostRun().Play("wait 1\nquit\n");

		Assert.Equal(0, run.ExitCode);
		// First start: StartupCount is 0, so the loading screen hides after 0.02 s, well inside the first second.
		Assert.Contains("InitialLoadScene - Update visibility to active = False", run.Output);
		Assert.DoesNotContain("Exception:", run.Output);
	}

	[Fact]
	public void ThePaidBuildIsRefusedAsTheAppStoreSellsIt()
	{
		HostRun run = new HostRun().Play("wait 1\nquit\n", "--platform", "iOS-Payed");

		Assert.Equal(2, run.ExitCode);
		Assert.DoesNotContain("InitialLoadScene", run.Output);
	}
}
