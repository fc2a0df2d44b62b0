/*
 * Compares two fresh runs: the premade map's name shows only once the New game tab has been
 * clicked.
 */
using Xunit;

/// <summary>The host's start: scene 0 and its New game tab.</summary>
public class StartTests
{
    [Fact]
    public void NewGameTabListsThePremadeMap()
    {
        string before = new HostRun().Run("wait 2", "screen", "quit");
        Assert.DoesNotContain("Twin Continents", before);

        string output = new HostRun().Run("wait 2", "click NewGameTab", "wait 1", "screen", "quit");

        Assert.Contains("Twin Continents", output);
        Assert.DoesNotContain("Exception", output);
    }
}
