using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Finds a sprite of an inspector list by its name, without the ".png" extension.
/// </summary>
public static class TPSprite
{
    public static Sprite SpriteByName(List<Sprite> sprites, string name)
    {
        return sprites.Find(sprite => sprite.name == name);
    }
}
