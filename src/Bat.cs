/*
 * Animates one bat by alternating two sprite frames. Initialize builds one child object per frame,
 * each with a SpriteRenderer and a RepaintedChild that holds the light sprite. It then starts a
 * coroutine that waits a random 0.2 to 0.4 seconds and afterwards flips which frame is shown about
 * every 0.22 seconds, for as long as the component runs.
 */
using System.Collections;
using UnityEngine;
using Random = UnityEngine.Random;

public class Bat : MonoBehaviour
{
                                 private SpriteRenderer _r1;
                                 private SpriteRenderer _r2;
                                 private Transform _t1;
                                 private Transform _t2;
                                 private bool _isFirstVisible = true;
    /// <summary>
    /// Write-only, and usable only after Initialize, which assigns both renderers.
    /// </summary>
    public int layer { set
    {
        _r1.gameObject.layer = value;
        _r2.gameObject.layer = value;
    }}

    public void Initialize(Sprite s1, Sprite s2, Vector3 p1, Vector3 p2, Sprite ls1, Sprite ls2)
    {
        // The first frame starts shown and the second hidden; the first FlipVisibility call sets
        // _isFirstVisible to false and swaps them.
        _r1 = CreateObject(s1, ls1, p1, transform, true);
        _r2 = CreateObject(s2, ls2, p2, transform, false);

        _t1 = _r1.transform;
        _t2 = _r2.transform;

        StartCoroutine(Animation());
    }

    private SpriteRenderer CreateObject(Sprite s, Sprite ls, Vector3 p, Transform parent, bool visible)
    {
        var obj = new GameObject(s.name);
        var t = obj.transform;
        t.parent = parent;
        t.localPosition = p;

        var renderer = obj.AddComponent<SpriteRenderer>();
        renderer.sprite = s;

        SetIsVisible(renderer, t, visible);

        var repainted = obj.AddComponent<RepaintedChild>();
        repainted.IsNotGalleryObject = true;
        repainted.LightSprite = ls;

        return renderer;
    }

    private void SetIsVisible(SpriteRenderer r, Transform t, bool visible)
    {
        r.enabled = visible;
        // The first child of a frame object, when there is one, is shown or hidden along with it
        // and must carry a SpriteRenderer.
        if (t.childCount > 0)
        {
            t.GetChild(0).GetComponent<SpriteRenderer>().enabled = visible;
        }
    }

    private void FlipVisibility()
    {
        _isFirstVisible = !_isFirstVisible;

        SetIsVisible(_r1, _t1, _isFirstVisible);
        SetIsVisible(_r2, _t2, !_isFirstVisible);
    }

    private IEnumerator Animation()
    {
        float delay = Random.Range(0.2f, 0.4f);
        // Counts the delay down by frame time, yielding once per frame, so bats made in the same
        // frame start flipping at different moments.
        for (float timer = delay; timer >= 0.0f; timer -= Time.deltaTime)
        {
            yield return 0;
        }
        while (true)
        {
            FlipVisibility();
            // Each frame stays up until 0.22 seconds of frame time have passed, rounded up to a
            // whole frame.
            for (float timer = 0.22f; timer >= 0.0f; timer -= Time.deltaTime)
            {
                yield return 0;
            }
        }
    }
}
