/*
 * Checks that Loader passes through the LoadingScreen scene before the target scene and calls its
 * callback with the target's name only once that scene has started.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[Collection("Program")]
public class LoaderTests {
    [Fact]
    public void LoaderGoesThroughTheLoadingScreenAndCallsBackWhenTheTargetStarts() {
        var run = new HostRun("Intro");
        string loaded = null;
        Loader.Load("ChooseLanguage", level => loaded = level);
        // One engine step reaches the loading scene, and the callback has not run yet.
        EngineHost.Step();
        Assert.Equal("LoadingScreen", SceneManager.GetActiveScene().name);
        Assert.Null(loaded);
        run.Do("frames 3");
        Assert.Equal("ChooseLanguage", SceneManager.GetActiveScene().name);
        Assert.Equal("ChooseLanguage", loaded);
    }
}
