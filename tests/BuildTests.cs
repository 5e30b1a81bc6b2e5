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

        pool.LoadAtlas("MainScene/menu_info", multipack: true);

        Assert.Equal("anchor", pool["anchor.png"].name);
        Assert.Equal("menu-element-dot", pool["menu-element-dot.png"].name);
        Assert.True(pool.ContainsAtlas("MainScene/menu_info_1"));
        pool.UnloadAtlas("MainScene/menu_info", multipack: true);
        Assert.Null(pool["anchor.png"]);
    }

    [Fact]
    public void IphoneFiveFallsBackAlongTheDowngradeChain()
    {
        Play.Begin();
        QualitySettings.SetQualityLevel(QualitySetter.QualityLevelIphone5, true);

        Singleton<TPSpritePool>.Instance.LoadAtlas("MainScene/menu_info", multipack: true);

        Assert.NotNull(Singleton<TPSpritePool>.Instance["boss.png"]);
    }

    [Fact]
    public void GraphIsFittedIntoASizeKeepingItsRatio()
    {
        var graph = new CustomGraph();
        graph.AddVertex(new CustomGraph.Vertex(1, new Vector2(0, 0)));
        graph.AddVertex(new CustomGraph.Vertex(2, new Vector2(200, 100)));

        graph.PlaceInSize(new Vector2(1, 1));

        Vector2 size = graph.GetPositionOfVertex(2) - graph.GetPositionOfVertex(1);
        Assert.Equal(1f, size.x, 3);
        Assert.Equal(0.5f, size.y, 3);
        Assert.Equal(new Vector2(100, 50), graph.GraphCenter());
    }
}
