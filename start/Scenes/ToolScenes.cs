using UnityEngine;

/// <summary>
/// The two developer tool scenes, played with the start's --scene: the puzzle runner on its own
/// (GameflowController without a remote controller: prev, next, give up and the rating panel) and
/// the monster viewer (MonstersController: Next, Prev, Refresh).
/// </summary>
public static partial class SceneTable
{
    public const string GameflowTool = "GameflowTool";
    public const string MonstersViewer = "MonstersViewer";

    private static void BuildGameflowTool()
    {
        MainCamera();
        new GameObject("EasyTouch").AddComponent<EasyTouch>();

        GameflowObject();
    }

    /// <summary>
    /// The viewer registers the sounds of the game's monster prefab, the same sound assets.
    /// </summary>
    private static void BuildMonstersViewer()
    {
        MainCamera();

        var viewer = new GameObject("Monsters").AddComponent<MonstersController>();
        var monster = MonsterPrefab("Monster").GetComponent<GameMonster>();
        viewer.MonsterPrefab = monster.gameObject;
        viewer.CurrentLevelID = 1;
        viewer.DustSound = monster.DustSound;
        viewer.MonsterReleasingSound = monster.MonsterReleasingSound;
        viewer.OnTap_Cat = monster.OnTap_Cat;
        viewer.OnTap_MiniU = monster.OnTap_MiniU;
        viewer.OnTap_Nut = monster.OnTap_Nut;
        viewer.OnTap_OctopusFrog = monster.OnTap_OctopusFrog;
        viewer.OnTap_OvalFormed = monster.OnTap_OvalFormed;
        viewer.OnTap_Sun = monster.OnTap_Sun;
        viewer.OnTap_Bird = monster.OnTap_Bird;
        viewer.OnTap_Dolphin = monster.OnTap_Dolphin;
        viewer.OnTap_Rabbit = monster.OnTap_Rabbit;
        viewer.OnTap_SpheresFromed = monster.OnTap_SpheresFromed;
    }
}
