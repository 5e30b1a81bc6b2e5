/*
 * Loads sprite atlases whose frame layout is a JSON text asset in Resources, and keeps every frame
 * as a Sprite by frame name and each atlas texture by its load key. DoLoadAtlas appends a device
 * suffix chosen from the current quality level's name and falls back to lower variants when a file
 * is missing. For multipacked atlases it keeps loading parts _0, _1 and on until one is missing,
 * while UnpackAtlas builds the texture and sprites. The load key never carries the device suffix,
 * so ContainsAtlas and UnloadAtlas take the same base path that was loaded, and unloading drops
 * every sprite tagged with that key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TPSpritePool : Singleton<TPSpritePool>
{
    struct TPSprite
    {
        public Sprite sprite;
        /// <summary>
        /// Load key of the atlas the sprite came from, which unloading uses to find its sprites.
        /// </summary>
        public string atlasName;

        public TPSprite(Sprite sprite, string atlasName)
        {
            this.sprite = sprite;
            this.atlasName = atlasName;
        }
    }

    private const string suffixIphone        = "~iphone";
    private const string suffixIphoneRetina  = "@2x~iphone";
    private const string suffixIphone5       = "-568h@2x";
    private const string suffixIpad          = "~ipad";
    private const string suffixIpadRetina    = "@2x~ipad";
 
    public bool LogWarnings = true;

    /// <summary>
    /// Sprites are keyed by the frame name as written in the JSON, extension and all; atlases by
    /// load key.
    /// </summary>
    private readonly Dictionary<string, TPSprite>   _sprites = new Dictionary<string, TPSprite>();
    private readonly Dictionary<string, Texture2D>  _atlases = new Dictionary<string, Texture2D>();
    private string warningPrefix = "<TPSPritePool> :: ";
    
    protected TPSpritePool(){}

    /// <summary>
    /// A missing name returns null, with a warning only when LogWarnings is set.
    /// </summary>
    public Sprite this[string spriteName] 
    {
        get
        {
            if (!_sprites.ContainsKey(spriteName))
            {
                if (LogWarnings)
                    Debug.LogWarning(warningPrefix + "Couldn't find sprite with name <" + spriteName + "> in existing SpritePool. Returning null instead of sprite.");
                return null;
            }

            return _sprites[spriteName].sprite;
        }
    }

    /// <summary>
    /// Matches an ordinal prefix on the full frame names; results follow the dictionary's
    /// enumeration order, which is not sorted.
    /// </summary>
    public List<Sprite> GetSpritesWithPrefix(string prefix)
    {
        List<Sprite> list = new List<Sprite>();
        foreach (var key in _sprites.Keys)
        {
            if (key.StartsWith(prefix, StringComparison.Ordinal))
            {
                list.Add(_sprites[key].sprite);
            }
        }
        return list;
    } 
     
    /// <summary>
    /// With multipack, the atlas counts as loaded once its first part is.
    /// </summary>
    public bool ContainsAtlas(string atlasDataFilePath, bool multipack = false)
    {
        if (multipack)
        {
            foreach (var key in _atlases.Keys)
            {
                if (key == MultipackedPath(atlasDataFilePath, 0))
                {
                    return true;
                }
            }
            return false;
        }
        return _atlases.Keys.Contains(atlasDataFilePath);
    }

    // NOT READABLE
    public void LoadAtlas(string atlasDataFilePath, bool multipack = false )
    {
        LoadAtlas(atlasDataFilePath, new Vector2(0.5f, 0.5f), multipack);
    }

    // READABLE FOR ANIMATIONS POSSIBILITIES
    public void LoadReadableAtlas(string atlasDataFilePath, Vector2 pivot, bool multipack = false) {
        DoLoadAtlas(atlasDataFilePath, pivot, multipack, makeNoLongerReadable: false);
    }

    public void MarkAtlasReadable()
    {
        
    }

    public void LoadAtlas(string atlasDataFilePath, Vector2 pivot, bool multipack = false ) // atlasDataFilePath is a path in Resources without .txt extension witch holds json data with spritepool's information
    {
        DoLoadAtlas(atlasDataFilePath, pivot, multipack);
    }

    /// <summary>
    /// Each call handles one part. The already-loaded check uses the key without the device suffix,
    /// so a base path loads only once until it is unloaded, whichever variant was found.
    /// </summary>
    private void DoLoadAtlas(string atlasDataFilePath, Vector2 pivot, bool multipack = false, int multipackIndex = 0, int countOfDowngrades = 0, bool makeNoLongerReadable = true, bool lockDowngrade = false) // private method for multipacked branch loading
    {
        string correctAtlasDataFilePath = atlasDataFilePath;
        if (multipack)
            correctAtlasDataFilePath = MultipackedPath(correctAtlasDataFilePath, multipackIndex);

        string loadededAtlasKey = correctAtlasDataFilePath;

        if (_atlases.Keys.Contains(loadededAtlasKey))
        {
            // atlas was already loaded
            if (LogWarnings)
                Debug.LogWarning(warningPrefix + "Failed to load atlas data at <" + correctAtlasDataFilePath + ">. Looks like it was already loaded.");
            return;
        }
        
        correctAtlasDataFilePath = AutoVariantPath(correctAtlasDataFilePath);
        // Each retry starts again from the base path with one more downgrade. For example, on an
        // iphone5 level, part 0 of ui/atlas tries ui/atlas_0-568h@2x, then ui/atlas_0@2x~iphone,
        // then ui/atlas_0~ipad.
        for (var i = 0; i < countOfDowngrades; i++)
        {
            correctAtlasDataFilePath = DowngradeAutovariant(correctAtlasDataFilePath);
        }

        TextAsset atlasInfo = Resources.Load<TextAsset>(correctAtlasDataFilePath);

        if (atlasInfo == null)
        {
            string downgraded = DowngradeAutovariant(correctAtlasDataFilePath);
            if (correctAtlasDataFilePath != downgraded && !lockDowngrade)
            {
                DoLoadAtlas(atlasDataFilePath, pivot, multipack, multipackIndex, countOfDowngrades + 1, makeNoLongerReadable, lockDowngrade: false);
                return;
            }

            // Parts after the first come with lockDowngrade set, so a missing one ends the chain
            // silently instead of downgrading.
            if (multipack && multipackIndex > 0)
            {
                return; // no more branches found
            }
            
            if (LogWarnings)
                Debug.LogWarning(warningPrefix + "Failed to load atlas data at <" + correctAtlasDataFilePath + ">. File doesnt exist. Are you sure that such file exists in Resources folder?");
            return;
        }
        
        // All ok, writing data
        UnpackAtlas(atlasInfo.text, loadededAtlasKey, pivot, makeNoLongerReadable);

        if (multipack)
        {
            // Later parts reuse the downgrade count that worked for this one.
            DoLoadAtlas(atlasDataFilePath, pivot, multipack, multipackIndex + 1, countOfDowngrades, makeNoLongerReadable, lockDowngrade: true);
        }
    }

    private void UnpackAtlas(string atlasInfo, string atlasKey, Vector2 pivot, bool makeNoLongerReadable = true)
    {
        JSONObject obj = new JSONObject(atlasInfo);

        // The height flips frame rectangles below, because Unity texture rectangles start at the
        // bottom and the flip treats JSON y as measured from the top.
        int height = int.Parse(obj["meta"]["size"]["h"].ToString());
        // JSONObject's ToString keeps the quotes of a string value, hence the quoted comparison. A
        // mismatch is only logged, and parsing goes on.
        if (obj["meta"]["format"].ToString() != "\"RGBA8888\"")
        {
            Debug.LogError("Unsupported atlas format found while parsing image <" + atlasKey + ">. Currently only 'RGBA8888' format is supported");
        }

        var image = obj["meta"]["image"].ToString();

        // The image name still has its quotes: for "sheet.png" the substring starts after the
        // opening quote and stops before the dot, giving sheet, which is joined to the load key's
        // folder, so ui/atlas_0 gives ui/sheet.
        var imagePath = atlasKey.Substring(0, atlasKey.LastIndexOf("/") + 1) + image.Substring(1, image.LastIndexOf(".")-1);
        TextAsset textureTextAsset = Resources.Load<TextAsset>(imagePath);

        if (textureTextAsset == null)
        {
            Debug.LogError("Failed to load atlas image at <" + imagePath + ">. Are you sure that such file exists in Resources folder?");
            return;
        }

        // LoadImage replaces the 1x1 placeholder's size with the image's. With
        // makeNoLongerReadable true, Apply frees the CPU-side pixel copy, so scripts can no longer
        // read the texture.
        Texture2D texture = new Texture2D(1, 1, TextureFormat.ARGB32, false);
        texture.name = atlasKey;
        texture.LoadImage(textureTextAsset.bytes);
        texture.Apply(false, makeNoLongerReadable);

        JSONObject spritesData = obj["frames"];
        foreach (var key in spritesData.keys)
        {
            var spriteData = spritesData[key];
            // For an atlas 1024 high, a frame at y 10 with height 100 gets rect y 1024 - 10 - 100
            // = 914.
            Rect textureCoord = new Rect(
                int.Parse(spriteData["frame"]["x"].ToString()), 
                height - int.Parse(spriteData["frame"]["y"].ToString()) - int.Parse(spriteData["frame"]["h"].ToString()),
                int.Parse(spriteData["frame"]["w"].ToString()), 
                int.Parse(spriteData["frame"]["h"].ToString())
            );

            // 100 pixels per unit, fixed for every atlas.
            Sprite sprite = Sprite.Create(texture, textureCoord, pivot, 100);
            // A frame name without an extension is the sprite's name as it stands.
            sprite.name = key.LastIndexOf(".") < 0 ? key : key.Substring(0, key.LastIndexOf("."));
            // A duplicate frame name is skipped; the pool keeps the sprite it already had.
            if (_sprites.ContainsKey(key))
            {
                Debug.LogError("TPSpritePool already has sprite named <" + key + "> from atlas named <" + _sprites[key].atlasName + ">. Error was raised while parsing atlas <" + atlasKey + ">.");
                continue;
            }
            _sprites.Add(key, new TPSprite(sprite, atlasKey));
        }

        // The atlas is recorded even when some of its frames were skipped as duplicates.
        _atlases.Add(atlasKey, texture);
    }

    public void UnloadAtlas(string atlasDataFilePath, bool multipack = false)
    {
        DoUnloadAtlas(atlasDataFilePath, multipack);
    }

    private void DoUnloadAtlas(string atlasDataFilePath, bool multipack = false, int multipackIndex = 0)
    {
        string correctAtlasDataFilePath = atlasDataFilePath;
        if (multipack)
            correctAtlasDataFilePath = MultipackedPath(correctAtlasDataFilePath, multipackIndex);

        var loadedAtlasKey = correctAtlasDataFilePath;
        // For a multipacked atlas, the first missing part ends the walk, and unused assets are
        // released once at that point.
        if (!_atlases.Keys.Contains(loadedAtlasKey))
        {
            if (multipack)
                Resources.UnloadUnusedAssets();
            return;
        }
        
        // ToList copies the matches first, because the dictionary cannot change while it is being
        // enumerated.
        foreach (var pair in _sprites.Where(p => p.Value.atlasName == loadedAtlasKey).ToList())
            _sprites.Remove(pair.Key);
        
        if (!multipack)
            Resources.UnloadUnusedAssets();

        _atlases.Remove(loadedAtlasKey);

        if (multipack)
        {
            DoUnloadAtlas(atlasDataFilePath, true, multipackIndex+1);
        }
    }

    /// <summary>
    /// True when the path contains any of the five device suffixes.
    /// </summary>
    private static bool PathContainsAutoVariant(string input)
    {
        return StringContainsAny(input, new[] {suffixIphone, suffixIphoneRetina, suffixIphone5, suffixIpad, suffixIpadRetina});
    }
    
    private static bool StringContainsAny(string input, string[] ss)
    {
        foreach (string s in ss)
        {
            if (input.Contains(s))
                return true;
        }
        return false;
    }

    private static string AutoVariantPath(string input)
    {
        // The suffix follows the name of the current Unity quality level; a name outside this list
        // leaves the path unchanged.
        switch (QualitySettings.names[QualitySettings.GetQualityLevel()])
        {
            case "iphone":
                return input + suffixIphone;

            case "iphone-retina":
                return input + suffixIphoneRetina;

            case "iphone5":
                return input + suffixIphone5;

            case "ipad":
                return input + suffixIpad;

            case "ipad-retina":
                return input + suffixIpadRetina;
        }
        return input;
    }

    private static string MultipackedPath(string input, int index)
    {
        // ui/atlas with index 2 gives ui/atlas_2.
        return input + "_" + index;
    }

	/// <summary>
	/// Only two steps exist: iPhone 5 to iPhone retina, and iPhone retina to iPad. Every other path
	/// comes back unchanged, which ends the fallback in DoLoadAtlas.
	/// </summary>
	private static string DowngradeAutovariant(string infoPath)
	{
		if (infoPath.Contains(suffixIphoneRetina))
			return infoPath.Replace(suffixIphoneRetina, suffixIpad);
		if (infoPath.Contains(suffixIphone5))
			return infoPath.Replace(suffixIphone5, suffixIphoneRetina);

		return infoPath;
	}

    public override void OnDestroy()
    {
        base.OnDestroy();
    }

}
