/*
 * Vertex view with a second sprite drawn over the main one on a child object, and that sprite's
 * look follows the vertex state. When open it shows the flip sprite at full size, when semi-closed
 * it shows the open sprite in white at 0.3125 scale, and when closed it is hidden. OpenInit
 * creates the child and its renderer, so it has to run before the other handlers and SetAlpha
 * touch them.
 */
using UnityEngine;

public class FlippingVertexView : VertexView
{
   // Graphics
    public Sprite openSprite;
    public Color openColor;
    public Sprite flipSprite; 
    public Color flipColor;

    private Transform flippingTransform;
    private SpriteRenderer flippingRenderer;

    protected override void OpenInit()
    {
        base.OpenInit();

        scale = .9375f;

        if ( QualitySetter.Is_iPhone() )
        {
            // On iPhone the vertex uses 0.5625, three fifths of 0.9375; openScale keeps the chosen
            // value for the tween in OpenEnter.
            scale = .5625f;
        }
        else
        {
            scale = 0.9375f;
        }

        openScale = scale;

        spriteRenderer.sprite = openSprite;
        spriteRenderer.color = openColor;
        spriteRenderer.sortingLayerID = sortingLayerID;

        GameObject childObj = new GameObject("flipping sprite");
        Transform childT = childObj.transform;
        childT.parent = cachedTransform;
        childT.localPosition = Vector3.zero;
        flippingTransform = childT;
                
        flippingTransform.localScale = Vector3.one;

        flippingRenderer = childObj.AddComponent<SpriteRenderer>();
        flippingRenderer.sprite = flipSprite;
        flippingRenderer.color = flipColor;
        flippingRenderer.sortingLayerID = sortingLayerID;
        // One sorting order above the main renderer, so the overlay draws on top.
        flippingRenderer.sortingOrder = spriteRenderer.sortingOrder + 1;
    }

    protected override void OpenEnter()
    {
        base.OpenEnter();

        // Semi-closed shrinks the overlay and swaps its sprite and colour, so all three are
        // restored here.
        flippingTransform.localScale = Vector3.one;

        flippingRenderer.sprite = flipSprite;
        flippingRenderer.color = flipColor;
        flippingRenderer.enabled = true;

        Go.to ( cachedTransform, 0.4f,
          new GoTweenConfig ().scale ( new Vector3 ( openScale, openScale, 1f ) ).setEaseType ( GoEaseType.SineInOut ) );
    }

    protected override void SemiClosedEnter()
    {
        base.SemiClosedEnter();

        flippingTransform.localScale = new Vector3 ( 0.3125f, 0.3125f, 1f );

        flippingRenderer.sprite = openSprite;
        flippingRenderer.color = Color.white;
        flippingRenderer.enabled = true;

        // Stops any rotation started by OnMatch so it does not carry on over the semi-closed
        // overlay.
        Go.killAllTweensWithTarget(flippingTransform);
    }

    protected override void ClosedEnter()
    {
        base.ClosedEnter();

        flippingRenderer.enabled = false;
    }

    public override void OnMatch(bool isLast = false)
    {
        // Relative turn of a full -360 degrees over 0.8 s, so the overlay ends at the angle it
        // started from.
        Go.to(flippingTransform, 0.8f,
          new GoTweenConfig().localRotation(new Vector3(0f, 0f, -360f), true).setEaseType(GoEaseType.SineInOut));
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        Go.killAllTweensWithTarget(flippingTransform);
    }

    protected override void SetAlpha ( float a )
    {
        base.SetAlpha ( a );

        // The overlay's alpha is its flip colour's alpha times a, so its base transparency is kept
        // however often it is set.
        flippingRenderer.color = SetAlpha ( flippingRenderer.color, flipColor.a * a );
    }
}
