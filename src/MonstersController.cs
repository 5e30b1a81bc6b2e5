/*
 * A test screen for browsing monsters by level. Start registers the sound clips with the
 * AudioController and shows the monster for CurrentLevelID. OnGUI draws Next, Prev and Refresh
 * buttons and a label with the current level. Next and Prev move the level only when the matching
 * animation JSON exists under the streaming assets folder. ShowMonster replaces any earlier
 * GameMonster with a new MonsterPrefab instance marked for testing, loads the atlas for the mapped
 * monster ID, and shows the monster once it reports it has loaded.
 */
using System.IO;
using UnityEngine;

public class MonstersController : MonoBehaviour
{
    public GameObject MonsterPrefab;
    public int CurrentLevelID;

    GameMonster _monster;

    public AudioClip DustSound;
    public AudioClip MonsterReleasingSound;

    public AudioClip OnTap_Cat;
    public AudioClip OnTap_MiniU;
    public AudioClip OnTap_Nut;
    public AudioClip OnTap_OctopusFrog;
    public AudioClip OnTap_OvalFormed;
    public AudioClip OnTap_Sun;

    public AudioClip OnTap_Bird;
    public AudioClip OnTap_Dolphin;
    public AudioClip OnTap_Rabbit;
    public AudioClip OnTap_SpheresFromed;

    private void Start()
    {
        Singleton<AudioController>.Instance.AddAudioClip(DustSound, string.Empty, false);
        // The dust and releasing sounds are also passed to AddToMuted, unlike the tap sounds
        // below.
        Singleton<AudioController>.Instance.AddToMuted(DustSound);

        Singleton<AudioController>.Instance.AddAudioClip(MonsterReleasingSound, string.Empty, false);
        Singleton<AudioController>.Instance.AddToMuted(MonsterReleasingSound);

        Singleton<AudioController>.Instance.AddAudioClip(this.OnTap_Cat, string.Empty, false);
        Singleton<AudioController>.Instance.AddAudioClip(this.OnTap_MiniU, string.Empty, false);
        Singleton<AudioController>.Instance.AddAudioClip(this.OnTap_Nut, string.Empty, false);
        Singleton<AudioController>.Instance.AddAudioClip(this.OnTap_OctopusFrog, string.Empty, false);
        Singleton<AudioController>.Instance.AddAudioClip(this.OnTap_OvalFormed, string.Empty, false);
        Singleton<AudioController>.Instance.AddAudioClip(this.OnTap_Sun, string.Empty, false);
        Singleton<AudioController>.Instance.AddAudioClip(this.OnTap_Bird, string.Empty, false);
        Singleton<AudioController>.Instance.AddAudioClip(this.OnTap_Dolphin, string.Empty, false);
        Singleton<AudioController>.Instance.AddAudioClip(this.OnTap_Rabbit, string.Empty, false);
        Singleton<AudioController>.Instance.AddAudioClip(this.OnTap_SpheresFromed, string.Empty, false);
        ShowMonster();
    }

    void OnGUI()
    {
        // Button rectangles are given to MathHelpers.UnitsToPixels before drawing, and the three
        // buttons are stacked 2 apart in y at the same x.
        if (GUI.Button(MathHelpers.UnitsToPixels(new Rect(0.5f, 0.5f, 1.75f, 1.5f)), "Next"))
        {
            // The check uses the level number itself, not the mapped monster ID: at level 4, Next
            // looks for "monsters/m5_Animation.json" and Prev for "monsters/m3_Animation.json".
            var path = Path.Combine(Application.streamingAssetsPath, "monsters/m" + (CurrentLevelID+1) + "_Animation.json");
            if (File.Exists(path))
            {
                CurrentLevelID++;
                ShowMonster();
            }
        }

        if (GUI.Button(MathHelpers.UnitsToPixels(new Rect(0.5f, 2.5f, 1.75f, 1.5f)), "Prev"))
        {
            var path = Path.Combine(Application.streamingAssetsPath, "monsters/m" + (CurrentLevelID-1) + "_Animation.json");
            if (File.Exists(path))
            {
                CurrentLevelID--;
                ShowMonster();
            }
        }

        if (GUI.Button(MathHelpers.UnitsToPixels(new Rect(0.5f, 4.5f, 1.75f, 1.5f)), "Refresh"))
        {
            ShowMonster();
        }


        // Draws the level number in black at font size 20, to the right of the buttons.
        var labelStyle = new GUIStyle();
        labelStyle.normal.textColor = Color.black;
        labelStyle.fontSize = 20;
        GUI.Label(MathHelpers.UnitsToPixels(new Rect(2.5f, 1f, 1.75f, 2.5f)), "Monster " + CurrentLevelID, labelStyle);
    }

    private void ShowMonster()
    {
        // Every show, Refresh included, resets each tap sound to volume 0.1.
        var s = 0.1f;
        
        Singleton<AudioController>.Instance.SetVolume(this.OnTap_Cat, s);
        Singleton<AudioController>.Instance.SetVolume(this.OnTap_MiniU, s);
        Singleton<AudioController>.Instance.SetVolume(this.OnTap_Nut, s);
        Singleton<AudioController>.Instance.SetVolume(this.OnTap_OctopusFrog, s);
        Singleton<AudioController>.Instance.SetVolume(this.OnTap_OvalFormed, s);
        Singleton<AudioController>.Instance.SetVolume(this.OnTap_Sun, s);
        Singleton<AudioController>.Instance.SetVolume(this.OnTap_Bird, s);
        Singleton<AudioController>.Instance.SetVolume(this.OnTap_Dolphin, s);
        Singleton<AudioController>.Instance.SetVolume(this.OnTap_Rabbit, s);
        Singleton<AudioController>.Instance.SetVolume(this.OnTap_SpheresFromed, s);
        
        // Destroying the old monster before making the new one leaves one live GameMonster; Unity
        // carries out Destroy at the end of the frame.
        if (_monster != null) 
            Destroy(_monster.gameObject);

        // The level number is mapped to a monster ID, which names the atlas and is passed to Init.
        var monsterID = MonstersLevelsInfo.GameMonsterID(CurrentLevelID);

        Debug.Log("CurrentMonsterIndex = " + monsterID);

        // The monster's atlas is loaded before the prefab is created and initialized.
        Singleton<TPSpritePool>.Instance.LoadAtlas("monsters/m" + monsterID + "_info", Vector2.zero, true);

        GameObject _monsterObject = (GameObject)Instantiate(MonsterPrefab);
        _monster = _monsterObject.GetComponent<GameMonster>();
        _monster.IsForTesting = true;
        _monster.Init(monsterID);

        // The loaded handler is attached after Init, and it calls the monster's own ShowMonster.
        _monster.Event_OnMonsterLoaded += (sender, e) =>
                                          {
                                              _monster.ShowMonster();
                                          };
        _monster.Event_MonsterShowed += (sender, e) => { };
    }
}
