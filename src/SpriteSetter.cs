/*
 * Assigns the named TPSpritePool sprite in Start and, when CorrectPosition is set, rescales the
 * world position with ApplyQuality, except on iPhone when DoNotCorrectPosition_ifIPhone is set.
 */
using UnityEngine;

public class SpriteSetter : MonoBehaviour
{
	public string SpriteName;
	public bool CorrectPosition;
	public bool DoNotCorrectPosition_ifIPhone;

	void Start ()
	{
		var _renderer = GetComponent<SpriteRenderer>();
		_renderer.sprite = Singleton<TPSpritePool>.Instance[SpriteName];

		var _transform = transform;

		// The early return skips only the position step; the sprite is already set.
		if(DoNotCorrectPosition_ifIPhone && QualitySetter.Is_iPhone())
		{
			return;
		}

		if (CorrectPosition)
		    _transform.position = QualitySetter.ApplyQuality(_transform.position);
	}
	
	void Update () 
	{
		
	}
}
