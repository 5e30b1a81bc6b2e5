using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The level pager of the game scene: a centred row of dots, one a page, in which the current
/// page's dot is full and the others are faint.
/// </summary>
public class PageIndicator : MonoBehaviour
{
    private const float DotSpacing = 0.25f;
    private const float FaintAlpha = 0.4f;

    public Sprite DotSprite;

    private readonly List<SpriteRenderer> _dots = new List<SpriteRenderer>();
    private int _currentPage;

    public int CountOfPages
    {
        get { return _dots.Count; }
        set
        {
            _dots.ForEach(d => Destroy(d.gameObject));
            _dots.Clear();
            for (int i = 0; i < value; i++)
            {
                GameObject dot = new GameObject("page #" + (i + 1));
                dot.layer = gameObject.layer;
                dot.transform.parent = transform;
                dot.transform.localPosition = new Vector3((i - (value - 1) / 2f) * DotSpacing, 0f, 0f);

                SpriteRenderer sp = dot.AddComponent<SpriteRenderer>();
                sp.sprite = DotSprite;
                sp.sortingLayerName = "Controls";
                _dots.Add(sp);
            }
            CurrentPage = _currentPage;
        }
    }

    /// <summary>
    /// 1-based, as the level IDs.
    /// </summary>
    public int CurrentPage
    {
        get { return _currentPage; }
        set
        {
            _currentPage = value;
            for (int i = 0; i < _dots.Count; i++)
            {
                _dots[i].color = new Color(1f, 1f, 1f, i == value - 1 ? 1f : FaintAlpha);
            }
        }
    }
}
