/*
 * Checks that the sprite pool loads atlases at a chosen quality level and that a graph is scaled
 * into a given size. Each atlas test calls Play.Begin and sets the quality level before it touches
 * the pool, which it reaches through Singleton<TPSpritePool>.Instance. The third test writes its
 * own atlas into a fresh temporary folder: a copied image and a JSON frame list. The last test
 * needs no engine setup, since it only works on a CustomGraph.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class BuildTests
{
    [Fact]
    public void MultipackAtlasLoadsItsPartsAndAnswersSprites()
    {
        Play.Begin();
        QualitySettings.SetQualityLevel(QualitySetter.QualityLevelIpad, true);
        var pool = Singleton<TPSpritePool>.Instance;

        // Loaded by its base name with multipack set; the asserts then expect frames from the
        // parts, and a part atlas registered under the base name with the suffix _1.
        pool.LoadAtlas("MainScene/menu_info", multipack: true);

        Assert.Equal("anchor", pool["anchor.png"].name);
        Assert.Equal("menu-element-dot", pool["menu-element-dot.png"].name);
        Assert.True(pool.ContainsAtlas("MainScene/menu_info_1"));
        pool.UnloadAtlas("MainScene/menu_info", multipack: true);
        // After unloading by the same base name and flag, looking up a frame from it is expected
        // to give null.
        Assert.Null(pool["anchor.png"]);
    }

    [Fact]
    public void IphoneFiveFallsBackAlongTheDowngradeChain()
    {
        Play.Begin();
        QualitySettings.SetQualityLevel(QualitySetter.QualityLevelIphone5, true);

        // Only that a frame is found is checked here, not which level's files supply it.
        Singleton<TPSpritePool>.Instance.LoadAtlas("MainScene/menu_info", multipack: true);

        Assert.NotNull(Singleton<TPSpritePool>.Instance["boss.png"]);
    }

    [Fact]
    public void AtlasWhoseFrameNamesCarryNoExtensionLoadsEveryFrame()
    {
        Play.Begin();
        QualitySettings.SetQualityLevel(QualitySetter.QualityLevelIpad, true);
        // Resources takes a rooted path as it stands, so the atlas can lie in a folder of its own.
        string atlas = Path.Combine(Directory.CreateTempSubdirectory("atlas").FullName, "plain_info");
        // The image is a copy of a shipped common image, stored as .bytes under the image name
        // that the frame list gives in its meta field, with ~ipad before the extension.
        File.Copy(Path.Combine(Engine.AssetsPath, "Resources", "Common", "common_0~ipad.bytes"), atlas + "_image~ipad.bytes");
        // The frame keys dot and ring carry no .png suffix, and the pool is later indexed by
        // exactly those keys; the two 64 by 64 frames sit side by side in the top row.
        File.WriteAllText(atlas + "~ipad.txt", "{\"frames\":{\"dot\":{\"frame\":{\"x\":0,\"y\":0,\"w\":64,\"h\":64}}," +
            "\"ring\":{\"frame\":{\"x\":64,\"y\":0,\"w\":64,\"h\":64}}},\"meta\":{\"image\":\"plain_info_image~ipad.png\"," +
            "\"format\":\"RGBA8888\",\"size\":{\"w\":1424,\"h\":256}}}");
        var pool = Singleton<TPSpritePool>.Instance;

        // Loaded without multipack and by the full rooted path, which is also the name that
        // ContainsAtlas is asked about below.
        pool.LoadAtlas(atlas);

        Assert.Equal("dot", pool["dot"].name);
        Assert.Equal("ring", pool["ring"].name);
        Assert.True(pool.ContainsAtlas(atlas));
    }

    [Fact]
    public void GraphIsFittedIntoASizeKeepingItsRatio()
    {
        var graph = new CustomGraph();
        graph.AddVertex(new CustomGraph.Vertex(1, new Vector2(0, 0)));
        // Two vertices 200 apart in x and 100 in y, so the box is 200 by 100, a ratio of 2 to 1.
        graph.AddVertex(new CustomGraph.Vertex(2, new Vector2(200, 100)));

        // Fitting into 1 by 1 while keeping the ratio lets the wider side set the scale, 1/200 per
        // unit, which gives a box of 1 by 0.5.
        graph.PlaceInSize(new Vector2(1, 1));

        Vector2 size = graph.GetPositionOfVertex(2) - graph.GetPositionOfVertex(1);
        Assert.Equal(1f, size.x, 3);
        Assert.Equal(0.5f, size.y, 3);
        // The centre is expected at the midpoint of the original coordinates, (100, 50), not of
        // the fitted ones; Assert.Equal goes through Equals, which compares exactly, not through
        // the tolerant ==.
        Assert.Equal(new Vector2(100, 50), graph.GraphCenter());
    }
}
