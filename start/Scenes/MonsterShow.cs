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
        var prefab = Engine.CreatePrefab("ShownMonster");
        prefab.AddComponent<DestroyerChild>();
        var monster = prefab.AddComponent<GameMonster>();
        monster.Dust1 = Engine.CreatePrefab("Dust1");
        monster.Dust2 = Engine.CreatePrefab("Dust2");
        monster.Dust3 = Engine.CreatePrefab("Dust3");
        monster.DustSound = AudioClip.Create("dust", 1.5f);
        monster.MonsterReleasingSound = AudioClip.Create("monster_releasing", 2f);
        monster.OnTap_Cat = AudioClip.Create("tap_cat", 1.2f);
        monster.OnTap_MiniU = AudioClip.Create("tap_miniu", 1.2f);
        monster.OnTap_Nut = AudioClip.Create("tap_nut", 1.2f);
        monster.OnTap_OctopusFrog = AudioClip.Create("tap_octopusfrog", 1.2f);
        monster.OnTap_OvalFormed = AudioClip.Create("tap_ovalformed", 1.2f);
        monster.OnTap_Sun = AudioClip.Create("tap_sun", 1.2f);
        monster.OnTap_Bird = AudioClip.Create("tap_bird", 1.2f);
        monster.OnTap_Dolphin = AudioClip.Create("tap_dolphin", 1.2f);
        monster.OnTap_Rabbit = AudioClip.Create("tap_rabbit", 1.2f);
        monster.OnTap_SpheresFromed = AudioClip.Create("tap_spheresformed", 1.2f);
        return prefab;
    }
}
