/*
 * Vertex view whose size drifts at random: on opening and on reset it tweens to a fresh random
 * scale in [minScale, maxScale], a match plays a short grow-and-shrink pulse, and hit testing uses
 * the sprite bounds.
 */
using System;
using System.Linq;
using UnityEngine;

public class DefaultVertexView : VertexView
{
    
    public Sprite openSprite;
    public Color openColor;   

    public float minScale = 0.68f;
    public float maxScale = 0.84f;

    protected override void OpenInit()
    {
        // On iPhone the range is halved, 0.68–0.84 becoming 0.34–0.42.
        if ( QualitySetter.Is_iPhone() )
        {
            minScale = 0.34f;
            maxScale = 0.42f;
        }

        openScale = 0.4f;     
        spriteRenderer.sprite = openSprite;
        spriteRenderer.color = openColor;
        spriteRenderer.sortingLayerID = sortingLayerID;

        scale = UnityEngine.Random.Range( minScale, maxScale );
    }

    protected override void OpenEnter()
    {
        base.OpenEnter();        
        RescaleAnimation(UnityEngine.Random.Range(minScale, maxScale), 0.4f);
    }

    public override void Reset()
    {
        base.Reset();
        RescaleAnimation(UnityEngine.Random.Range(minScale, maxScale), 0.4f);
    }    

    public override void RescaleAnimation ( float scale, float duration )
    {
        // Running scale tweens are killed first so an earlier pulse or rescale cannot keep pulling
        // against the new target.
        Go.killAllTweensWithTarget ( cachedTransform );

        Go.to ( cachedTransform, duration,
          new GoTweenConfig ().scale ( new Vector3 ( scale, scale, 1f ) ).setEaseType ( GoEaseType.SineInOut ) );
    }

    public override void OnMatch(bool isLast = false)
    {
        if (isLast) return;

        Go.killAllTweensWithTarget(cachedTransform);

        // Both tweens are relative: grow by 0.1 over 0.34 s, pause 0.04 s, shrink by 0.1 over 0.42
        // s, so the net change is zero and z is untouched.
        GoTween wind = new GoTween(cachedTransform, 0.34f,
          new GoTweenConfig().scale(new Vector3(0.1f, 0.1f, 0f), true).setEaseType(GoEaseType.SineIn));

        GoTween fly = new GoTween(cachedTransform, 0.42f,
          new GoTweenConfig().scale(new Vector3(-0.1f, -0.1f, 0f), true).setEaseType(GoEaseType.SineOut));

        GoTweenChain chain = new GoTweenChain();
        chain.autoRemoveOnComplete = true;
        chain.append(wind).appendDelay(0.04f).append(fly);
        chain.play();
    }

    public override bool ContainsPoint(Vector2 point)
    {
        Bounds b = spriteRenderer.bounds;

        if (QualitySetter.Is_iPhone())
        {
            // Bounds is a struct copy, so only this test area grows, by 6/5 per axis: extents of
            // 0.5 become 0.6.
            b.extents = b.extents * (6f / 5f);
        }
        
        return b.Contains(point);
    }
}
