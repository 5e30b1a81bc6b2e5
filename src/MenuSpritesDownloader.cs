/*
 * Fills the MenuController on the same GameObject with menu sprites from the shared sprite pool,
 * then initializes it.
 */
using UnityEngine;

public class MenuSpritesDownloader : MonoBehaviour {

	void Start ()
	{	
		// Sprites are added to menuController.Sprites in this list's order; the dot sprite is in
		// the list and is also assigned separately below.
		string[] spriteNames = {
    "anchor-fill-glow.png", "fox-fill-glow.png", "sun-fill-glow.png", "anchor-fill.png", "fox-fill.png", "sun-fill.png", 

"anchor-glow.png", "fox-glow.png", "sun-glow.png", "anchor.png", "fox.png", "sun.png", "boss.png","menu-element-dot.png",

"tree-fill-glow.png", "cloud-fill-glow.png", "skull-fill-glow.png", "tree-fill.png", "cloud-fill.png", "skull-fill.png", 

"tree-glow.png", "cloud-glow.png", "skull-glow.png", "tree.png", "cloud.png", "skull.png",

"water-drop-fill-glow.png", "fir-tree-fill-glow.png", "snow-flake-fill-glow.png", "water-drop-fill.png", "fir-tree-fill.png", 
"snow-flake-fill.png",

"water-drop-glow.png", "fir-tree-glow.png", "snow-flake-glow.png", "water-drop.png", "snow-flake.png", "fir-tree.png"

};
		MenuController menuController = this.GetComponent<MenuController>();
		for (int i = 0; i < spriteNames.Length; i++)
		{
			menuController.Sprites.Add(TPSpritePool.Instance[spriteNames[i]]);
		}
		menuController.DotSprite = TPSpritePool.Instance["menu-element-dot.png"];
		// Initialize runs only after every sprite and the dot sprite are set.
		menuController.Initialize();
	}
}
