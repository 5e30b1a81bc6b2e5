using UnityEngine;

public static partial class SceneTable
{
    /// <summary>
    /// The full-size monster: its controller with the monster and dust prefabs, the close button
    /// (top left, as the drop-down button has the right; it starts transparent and fades in) and
    /// the music.
    /// </summary>
    private static void BuildMonsterShow()
    {
        var showObject = Place("MonsterShowingController", null);
        showObject.AddComponent<DestroyerChild>();
        var show = showObject.AddComponent<MonsterShowingController>();
        show.MonsterPrefab = ShownMonsterPrefab();
        show.WhiteDustPrefab = Engine.CreatePrefab("WhiteDust");
        show.WhiteDustPrefab.AddComponent<DestroyerChild>();
        show.MainDark = AudioClip.Create("main_dark", 120f);
        show.MainHappy = AudioClip.Create("main_happy", 120f);
        show.ButtonClick = AudioClip.Create("button_click", 0.3f);

        var close = Place("ButtonClose", showObject);
        close.AddComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 0f);
        close.AddComponent<KitsuneButton>();
        var corner = close.AddComponent<RelativePosition>();
        corner.GravityX = RelativePosition.XGravity.Left;
        corner.GravityY = RelativePosition.YGravity.Top;
        corner.Position = new Vector2(1f, -1f);
        show.ButtonClose = close;
    }

    /// <summary>
    /// The monster drawn from its frame file, with its dust prefabs and sounds; it goes with the
    /// scene.
    /// </summary>
    private static GameObject ShownMonsterPrefab()
    {
        var prefab = MonsterPrefab("ShownMonster");
        prefab.AddComponent<DestroyerChild>();
        return prefab;
    }
}
