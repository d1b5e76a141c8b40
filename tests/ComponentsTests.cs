/*
 * Runs each scripted scene of the components' example through the Player host and checks either
 * the lines it prints, which Game.Output captures from the console while the action runs, or the
 * objects and statics left behind afterwards. Find looks up a live object by name once a scene has
 * run, so each test that uses it must run its scene first.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The reusable components, through the components' example.</summary>
public class ComponentsTests
{
    /// <summary>
    /// First throws when no live object has the name. If two objects share a name, the earliest
    /// created wins, because Player.Objects lists objects in creation order.
    /// </summary>
    static GameObject Find(string name) { return Player.Objects.First(o => o.name == name); }

    [Fact]
    public void LabelWritesEveryTextMeshAndReadsTheFirst()
    {
        Assert.Contains("Text1 = Spider, Text2 = Spider; read: Spider", Game.Output(SaExample.Label));
        // Changing only the second TextMesh after both were written shows that the label reads its
        // text from the first one, which still holds "Spider".
        Find("Text2").GetComponent<TextMesh>().text = "other";
        Assert.Equal("Spider", Object.FindObjectOfType<SA_Label>().text);
    }

    [Fact]
    public void StatusBarSetsTitleAndShadowAndReadsEmptyWithoutOne()
    {
        string output = Game.Output(SaExample.StatusBar);
        Assert.Contains("title = Level 3, shadow = Level 3; read: Level 3", output);
        Assert.Contains("without one, read: \"\"", output);
    }

    [Fact]
    public void TextureGetsItsOwnMaterial()
    {
        Assert.Contains("material: True; texture set \"cover\", read: \"cover\", shared material untouched: True", Game.Output(SaExample.Texture));
    }

    [Fact]
    public void ScreenShotIsReadyAtTheEndOfTheFrame()
    {
        // Carriage returns are stripped, so the two-line match holds whichever newline the console
        // writes.
        Assert.Contains("asked for\n4. SA_ScreenShotMaker: screenshot ready, 720 x 1280", Game.Output(SaExample.ScreenShot).Replace("\r", ""));
    }

    [Fact]
    public void LevelLoaderLoadsAndRestartsAndOutlivesTheLoads()
    {
        SaExample.LevelLoader();
        Assert.Equal("Other", Application.loadedLevelName);
        Assert.Equal(2, SaExample.otherLoads);
        Assert.Equal("Scene Loader", SALevelLoader.instance.name);
    }

    [Fact]
    public void ClickActionsOpenTheUrlCallTheReceiverAndLoadTheScene()
    {
        string output = Game.Output(SaExample.ClickActions);
        Assert.Contains("[url] https://example.com/more-games", output);
        // Exactly one line starting with "[receiver] OnButton" means the receiver was called once,
        // not once per matching component.
        Assert.Equal(1, output.Split('\n').Count(line => line.StartsWith("[receiver] OnButton")));
        Assert.Equal("Other", Application.loadedLevelName);
    }

    [Fact]
    public void BackButtonHidesOnTheFirstSceneAndBringsItBack()
    {
        string output = Game.Output(SaExample.BackButton);
        Assert.Contains("on Components: shown False, clickable False; after a click still on Components", output);
        Assert.Contains("on Other: shown True, clickable True; the scene's own back button removed itself: True", output);
        Assert.Equal("Components", Application.loadedLevelName);
        // Only one object with SA_BackButton survives the loads, so the carried-over button and
        // the scene's own one never coexist.
        Assert.Single(Player.Objects, o => o.GetComponent<SA_BackButton>() != null);
    }

    [Fact]
    public void XScaleFitsTheWidthButScaleDownOnlyKeepsANarrowerObject()
    {
        SaExample.Start();
        // With scale-down off, both the 4-wide and the 1-wide object are scaled to fill a 360 px
        // width.
        Assert.Equal(360f, PreviewScreenUtil.getObjectBounds(SaExample.Scaled("Wide", 4f, false)).width, 1);
        Assert.Equal(360f, PreviewScreenUtil.getObjectBounds(SaExample.Scaled("Narrow", 1f, false)).width, 1);
        // With scale-down on, the narrower object keeps its 128 px width, and running half a
        // second of frames shows that no later Update rescales it.
        GameObject kept = SaExample.Scaled("Narrow", 1f, true);
        Assert.Equal(128f, PreviewScreenUtil.getObjectBounds(kept).width, 1);
        Player.Run(0.5f);
        Assert.Equal(128f, PreviewScreenUtil.getObjectBounds(kept).width, 1);
    }

    [Fact]
    public void PlacementOffsetsPointInwardFromEachEdge()
    {
        string output = Game.Output(SaExample.Placement);
        foreach (string placed in new[] { "UpperLeft with (20, 10) px from the edge: screen (20, 1270)",
                     "UpperMiddle with (20, 10) px from the edge: screen (380, 1270)", "UpperRight with (20, 10) px from the edge: screen (700, 1270)",
                     "Left with (20, 10) px from the edge: screen (20, 630)", "Right with (20, 10) px from the edge: screen (700, 630)",
                     "LowerLeft with (20, 10) px from the edge: screen (20, 10)", "LowerRight with (20, 10) px from the edge: screen (700, 10)" })
            Assert.Contains(placed, output);
        Assert.Equal(100f, Find("Placed").transform.position.x, 3);
    }

    [Fact]
    public void SingletonFindsTheSceneOneOrMakesOneNamedAfterTheType()
    {
        string output = Game.Output(SaExample.Singleton);
        Assert.Contains("found \"Scene Loader\"", output);
        Assert.Contains("IsDestroyed True, instance made \"SA_ScreenShotMaker\", IsDestroyed False", output);
        Assert.Contains("after Destroy, IsDestroyed True", output);
    }
}
