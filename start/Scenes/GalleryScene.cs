using UnityEngine;

public static partial class SceneTable
{
    /// <summary>
    /// The gallery: its background pictures (named by their sprites, light variants "_1"), the
    /// lights of the congratulations, its music, and the manager that builds the monsters from
    /// the gallery file with the monster prefab. All of it goes when another scene takes over.
    /// </summary>
    private static void BuildGalleryScene()
    {
        var gallery = Place("GalleryController", null);
        gallery.AddComponent<DestroyerChild>();
        var controller = gallery.AddComponent<GalleryController>();
        GalleryPicture("gallery_back", gallery, 0f, 0f, 0);
        GalleryPicture("gallery_hills", gallery, 0f, -6f, 1);
        controller.GalleryBackSound = AudioClip.Create("gallery_back", 90f);
        controller.MainHappy = AudioClip.Create("main_happy", 120f);
        controller.GalleryCrossFadeToLight = AudioClip.Create("gallery_crossfade_to_light", 5f);

        var lights = Engine.CreatePrefab("GalleryLights");
        lights.AddComponent<DestroyerChild>();
        Place("SunLight", lights).AddComponent<ParticleSystem>();
        Place("Sparkles", lights).AddComponent<ParticleSystem>();
        controller.LightPrefab = lights;

        var monsters = Place("GalleryMonsters", null);
        monsters.AddComponent<DestroyerChild>();
        var manager = monsters.AddComponent<GalleryMonstersManager>();
        manager.Monster_iPad = GalleryMonsterPrefab();
        manager.ReleasingMonsterSound = AudioClip.Create("gallery_releasing", 2f);
        manager.BagleSound = AudioClip.Create("gallery_bagle", 1.5f);
        manager.BatSound = AudioClip.Create("gallery_bat", 1.2f);
        manager.CatSound = AudioClip.Create("gallery_cat", 1.4f);
        manager.MiniUSound = AudioClip.Create("gallery_miniu", 1.1f);
        manager.NutSound = AudioClip.Create("gallery_nut", 1.3f);
        manager.OctopusFrogSound = AudioClip.Create("gallery_octopusfrog", 1.6f);
        manager.OvalSound = AudioClip.Create("gallery_oval", 1.2f);
        manager.SunSound = AudioClip.Create("gallery_sun", 1.5f);
        manager.BirdSound = AudioClip.Create("gallery_bird", 1.1f);
        manager.DolphinSound = AudioClip.Create("gallery_dolphin", 1.4f);
        manager.MonkeySound = AudioClip.Create("gallery_monkey", 1.3f);
        manager.RabbitSound = AudioClip.Create("gallery_rabbit", 1.2f);
        manager.SphereSound = AudioClip.Create("gallery_sphere", 1.5f);
        controller.MonsterManager = manager;
    }

    private static void GalleryPicture(string sprite, GameObject gallery, float x, float y, int order)
    {
        var picture = Place(sprite, gallery, x, y);
        picture.AddComponent<SpriteRenderer>().sortingOrder = order;
        picture.AddComponent<RepaintedChild>();
    }

    /// <summary>
    /// A gallery monster: the dark and the repainted (normal) figure, each with its animator and
    /// the handler of its clip's events, the magic of the repaint, the highlights, and the eye
    /// prefab. The clips hold the events the scripts wait for; each starts on its parameter. The
    /// repaint cross-fades the dark figure's body and eye out and the normal one's in.
    /// </summary>
    private static GameObject GalleryMonsterPrefab()
    {
        var monster = Engine.CreatePrefab("GalleryMonster");
        var galleryMonster = monster.AddComponent<GalleryMonster>();
        monster.AddComponent<Animator>().clips.Add(ClipOn("Tap", 1f, At(1f, "OnTapAnimationEnded")));

        var dark = Place("Monster", Place("Dark", monster));
        dark.AddComponent<Animator>().clips.Add(Fading(ClipOn("NeedScaringAnimation", 1.5f,
            At(0.5f, "NeedMagicForRepainting"), At(1.5f, "OnDarkAnimationEnded")), 1f, 0f));
        dark.AddComponent<DarkEventHandler>();
        var magic = Place("Magic", dark);
        magic.AddComponent<Animator>().clips.Add(ClipOn("NeedMagicAnimation", 0.8f,
            At(0f, "OnMagicAnimationStarted"), At(0.8f, "OnMagicAnimationEnded")));
        var magicEvents = magic.AddComponent<MagicEventHandler>();
        Place("Body", dark).AddComponent<SpriteRenderer>();

        var normal = Place("Monster", Place("Normal", monster));
        // A monster repainted on an earlier visit has played its scare, and shows repainted at once.
        normal.AddComponent<Animator>().clips.Add(Fading(ClipOn("NeedNormalScaringAnimation !IsScaringAnimationPlayed", 1.5f,
            At(1.5f, "OnNormalAnimationEnded")), 0f, 1f));
        normal.AddComponent<NormalEventHandler>();
        Place("Body", normal).AddComponent<SpriteRenderer>();

        var magicHighlight = Place("MagicHighlight", monster);
        magicHighlight.AddComponent<SpriteRenderer>();
        magicEvents.MagicHighlight = magicHighlight.AddComponent<ParticleSystem>();
        magicHighlight.AddComponent<Animator>().clips.Add(ClipOn("NeedHighlightAnimation", 1f));
        galleryMonster.MagicHighlight = magicHighlight;
        galleryMonster.Highlight = Place("Highlight", monster);
        galleryMonster.Highlight.AddComponent<ParticleSystem>();

        var eye = Engine.CreatePrefab("GalleryEye");
        eye.AddComponent<SpriteRenderer>();
        eye.AddComponent<Animator>().clips.Add(ClipOn("NeedScaringAnimation", 0.6f, At(0.6f, "OnScaringAnimationEnded")));
        eye.AddComponent<EyesEventHandler>();
        galleryMonster.EyePrefab = eye;
        return monster;
    }

    /// <summary>
    /// The clip, fading the body of its figure and the eye that Init puts beside it (a clone of the
    /// eye prefab) from one alpha to the other.
    /// </summary>
    private static AnimationClip Fading(AnimationClip clip, float from, float to)
    {
        foreach (string path in new[] { "Body", "GalleryEye(Clone)" })
        {
            clip.alphaCurves.Add(new AnimationClip.AlphaCurve { path = path, from = from, to = to });
        }
        return clip;
    }

    /// <summary>
    /// A clip that starts when its animator parameter is set.
    /// </summary>
    private static AnimationClip ClipOn(string condition, float length, params AnimationEvent[] events)
    {
        AnimationClip clip = Animation(condition, length, events);
        clip.condition = condition;
        return clip;
    }
}
