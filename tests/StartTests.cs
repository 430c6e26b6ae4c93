/*
 * Checks that LogoController shows its logos one at a time, skips the entry whose Id is "store"
 * when no store controller is set, and loads MainMenu after the last one.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StartTests : EngineTest
{
    [Fact]
    public void LogosShowInTurnSkipOtherIdsAndLoadTheMainMenu()
    {
        Chapters();
        ServicesController.s_controller = null;
        var first = new GameObject("First");
        var other = new GameObject("Other");
        var last = new GameObject("Last");
        var logos = Add<LogoController>("Logos", c => c.Logos = new[] {
            new LogoController.LogoById { Logo = first },
            new LogoController.LogoById { Id = "store", Logo = other },
            new LogoController.LogoById { Logo = last } });
        first.SetActive(false);
        other.SetActive(false);
        last.SetActive(false);

        Host.Frame();
        Assert.True(first.activeSelf);
        Assert.False(last.activeSelf);

        // Each logo_finish hides the current logo and shows the next one that applies. After the
        // last logo, the controller disables itself and the scene loads on the next frame.
        logos.OnLogoAnimationFinished("logo_finish");
        Assert.False(first.activeSelf);
        Assert.False(other.activeSelf);
        Assert.True(last.activeSelf);

        logos.OnLogoAnimationFinished("logo_finish");
        Assert.False(logos.enabled);
        Host.Frame();
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
    }
}
