/*
 * Builds small scenery setups in code and checks them after engine steps. Strip makes a Dynamic
 * object with BackgroundLayer and GridScroll, drag blocked, and one child per layer, then runs 0.1
 * seconds before returning. Copies finds the object named after the layer plus (root) and returns
 * its children's world x in sorted order, which is how every strip test compares positions. The
 * last two tests build a tiled sheet from a loaded atlas and an anchor with RelativePosition; each
 * changes a value after a first frame, so the test sees the component react to the change.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The world's scenery: the paged strip of background layers, the tiled sheets and the anchored
/// objects.
/// </summary>
public class SceneryTests
{
    /// <summary>
    /// A strip at the given place with a layer for each name, each with a ScrollTarget of the
    /// given parallax factor unless it is 0, after its first frames.
    /// </summary>
    private static GridScroll Strip(Vector3 at, params (string name, float factor, bool stuck)[] layers)
    {
        GameObject dynamic = new GameObject("Dynamic");
        dynamic.transform.position = at;
        dynamic.AddComponent<BackgroundLayer>();
        GridScroll scroll = dynamic.AddComponent<GridScroll>();
        // The drag test is the only one that lifts this block.
        scroll.BlockDrag = true;
        foreach (var layer in layers)
        {
            GameObject child = new GameObject(layer.name);
            child.transform.parent = dynamic.transform;
            // The child is parented first and then set to local zero, so it sits exactly at the
            // strip's place, wherever that is.
            child.transform.localPosition = Vector3.zero;
            // A factor of 0 means no ScrollTarget at all rather than a target with factor 0; the
            // first test uses this for its plain layer.
            if (layer.factor != 0)
            {
                ScrollTarget target = child.AddComponent<ScrollTarget>();
                target.ParalaxFactor = layer.factor;
                target.StickToRoot = layer.stuck;
            }
        }
        Engine.Run(0.1f);
        return scroll;
    }

    /// <summary>
    /// The world x of each copy of a layer, from left to right.
    /// </summary>
    private static float[] Copies(string layer)
    {
        Transform root = GameObject.Find(layer + "(root)").transform;
        // Sorted left to right, so the tests compare positions without depending on the order of
        // the children.
        return Enumerable.Range(0, root.childCount).Select(i => root.GetChild(i).position.x).OrderBy(x => x).ToArray();
    }

    [Fact]
    public void LayerAwayFromTheOriginKeepsItsCopiesAroundItAndALayerWithoutScrollTargetStillScrolls()
    {
        Play.BeginWithCamera();
        Strip(new Vector3(10, 0, 0), ("plain", 0f, false), ("castle", 0.5f, false));
        float width = GameObject.Find("Dynamic").GetComponent<BackgroundLayer>().CanvasWidth;

        // With the strip at x = 10, the copies are expected one canvas width apart on each side of
        // 10, not of 0. The floats are compared exactly.
        Assert.Equal(new[] { 10 - width, 10, 10 + width }, Copies("castle"));
        // The factor given to the ScrollTarget is expected on the BackgroundSprite of the layer's
        // root.
        Assert.Equal(0.5f, GameObject.Find("castle(root)").GetComponent<BackgroundSprite>().ParalaxFactor);
        // The plain layer, with no ScrollTarget, still gets a root with a BackgroundSprite.
        Assert.NotNull(GameObject.Find("plain(root)").GetComponent<BackgroundSprite>());
    }

    [Fact]
    public void ScrollByAGivenDeltaMovesEveryLayerByItWhenAStuckLayerComesFirst()
    {
        Play.BeginWithCamera();
        // The stuck layer is listed first, before the layer it is compared with.
        GridScroll scroll = Strip(Vector3.zero, ("stuck", 0.5f, true), ("castle", 1f, false));
        float[] before = Copies("castle");

        scroll.ScrollLeft(0.1f, 2f);
        Engine.Run(0.5f);
        Assert.Equal(before.Select(x => x + 2), Copies("castle"));
        // Every castle copy must be exactly 2 further right, and the stuck layer's copies must sit
        // at the same x as the castle's despite its factor of 0.5.
        Assert.Equal(Copies("castle"), Copies("stuck"));

        scroll.ScrollRight(0.1f, -2f);
        Engine.Run(0.5f);
        // Scrolling right with -2 must bring both layers back to their starting x.
        Assert.Equal(before, Copies("castle"));
        Assert.Equal(before, Copies("stuck"));
    }

    [Fact]
    public void DragBlockSetAgainWhileAFingerIsDownKeepsTheStripStill()
    {
        Play.BeginWithCamera();
        GridScroll scroll = Strip(Vector3.zero, ("castle", 1f, false));
        float[] before = Copies("castle");

        Engine.Fingers.Add(Camera.main.WorldToScreenPoint(Vector3.zero));
        Engine.Step();
        scroll.BlockDrag = false;
        Engine.Step();
        // A first finger is down while the block is lifted for one step and then set again.
        scroll.BlockDrag = true;
        Engine.Step();
        Engine.Fingers.Clear();
        Engine.Run(0.1f);
        Engine.Fingers.Add(Camera.main.WorldToScreenPoint(Vector3.zero));
        for (int x = 1; x <= 4; x++)
        {
            Engine.Step();
            // Each new spot is set after its step, so the steps see the second finger at x = 0, 1,
            // 2, 3 and then 4.
            Engine.Fingers[0] = Camera.main.WorldToScreenPoint(new Vector3(x, 0, 0));
        }
        Engine.Step();
        Engine.Fingers.Clear();
        Engine.Run(0.5f);

        // Nothing may have moved, because the block set again must also hold for this later drag.
        Assert.Equal(before, Copies("castle"));
    }

    [Fact]
    public void TiledSheetRetilesToANewHeightInItsColour()
    {
        Play.BeginWithCamera();
        QualitySettings.SetQualityLevel(QualitySetter.QualityLevelIpad, true);
        Singleton<TPSpritePool>.Instance.LoadAtlas("Common/common_info", multipack: true);
        GameObject sheet = new GameObject("Sheet");
        sheet.AddComponent<SpriteRenderer>();
        TiledSprite tiled = sheet.AddComponent<TiledSprite>();
        tiled.UseCustomValue = true;
        tiled.DesiredValueX = 2.56f;
        // A custom size of 2.56 by 2.56 for the first frame; the height is tripled to 7.68 after
        // it.
        tiled.DesiredValueY = 2.56f;
        // Half-transparent black, so a tile left in a default colour fails the final check.
        tiled.SpriteColor = new Color(0f, 0f, 0f, 0.5f);
        Engine.Step();

        tiled.DesiredValueY = 3 * 2.56f;
        Engine.Run(0.1f);

        // The third of three tiles along the new height is expected under this name, and in the
        // sheet's colour.
        GameObject top = GameObject.Find("Sheet (3 of 3)");
        Assert.NotNull(top);
        Assert.Equal(tiled.SpriteColor, top.GetComponent<SpriteRenderer>().color);
    }

    [Fact]
    public void ChildrenFollowANewPivotAndGoBackWhenNoLongerAffected()
    {
        Play.BeginWithCamera();
        GameObject anchor = new GameObject("Anchor");
        Transform child = new GameObject("Child").transform;
        child.parent = anchor.transform;
        RelativePosition relative = anchor.AddComponent<RelativePosition>();
        relative.UseCustomSize = true;
        relative.CustomSize = new Vector2(2, 2);
        relative.AffectChildren = true;
        // A 2 by 2 custom size with the children's pivot at the bottom middle for the first frame.
        relative.ChildrenPivot = new Vector2(0.5f, 0);
        Engine.Step();

        relative.ChildrenPivot = new Vector2(1, 0);
        Engine.Step();
        // The expected x of 2 is the pivot x of 1 times the custom width of 2.
        Assert.Equal(new Vector3(2, 0, 0), child.localPosition);

        relative.AffectChildren = false;
        Engine.Step();
        // Once AffectChildren is off, the child must go back to local zero, where it started, and
        // not stay at x = 2.
        Assert.Equal(Vector3.zero, child.localPosition);
    }
}
