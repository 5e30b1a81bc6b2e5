/*
 * Finds the PerspectiveCameraController on each direct child, orders them by layer and gives unset
 * perspective cameras a field of view between 45 and 135 degrees. After that, Update watches the
 * 1-based CurrentStop field. When it changes, every camera gets the 0-based index through
 * MoveToStop. A screen shake is started by PlayShakeAnimation. It runs inside Update until its
 * timer is spent, then EndPlayShakeAnimation puts this object back at the origin.
 */
using UnityEngine; 
using System.Collections.Generic;


public class CamerasController : Singleton<CamerasController>
{
	public List<PerspectiveCameraController> Cameras = new List<PerspectiveCameraController>();
	/// <summary>
	/// 1-based stop number; other code writes it, and the next Update passes the change on to every
	/// camera.
	/// </summary>
	public int CurrentStop = 1;
	public int CountOfStops;
	private int _currentStop = 1;
	private bool _isShakeAnimationNeeded = false;
	private float _shake = 0f;
	
	private float _shakeAmount = 0.1f; 
	private float _decreaseFactor = 1f;
	
	protected CamerasController()
	{
	}
	
	// Use this for initialization
	void Start ()
	{

		for (int i = 0; i < transform.childCount; i++) 
		{
			GameObject g = transform.GetChild (i).gameObject;
			PerspectiveCameraController c = g.GetComponent<PerspectiveCameraController>();
			if (c != null)
			{
				Cameras.Add(c);
			}
		}

		float startAngle = 45;
		float endAngle = 135;
		float angleStep = 0;
		
		// With five cameras the step is 90 / 4 = 22.5 degrees, giving 45, 67.5, 90, 112.5, 135;
		// a single camera keeps a step of 0 and gets the start angle.
		if (Cameras.Count > 1)
			angleStep = (endAngle - startAngle) / (Cameras.Count - 1);
		
		// Bubble sort by layer number, ascending, so list order and the IndexOf used for the field
		// of view follow layers; layers 10, 8, 9 become 8, 9, 10.
		for (int i = 0; i < Cameras.Count; ++i)
		{
			for (int j = 0; j < Cameras.Count - 1; ++j)
			{
				if (Cameras[j].gameObject.layer > Cameras[j + 1].gameObject.layer)
				{
					PerspectiveCameraController tmp = Cameras[j];
					Cameras[j] = Cameras[j + 1];
					Cameras[j + 1] = tmp;
				}
			}
		}

		Cameras.ForEach ((PerspectiveCameraController c) => 
		{
			var number = Cameras.IndexOf(c);
			c.CurrentScreen = CurrentStop - 1;
			
			var camera = c.GetComponent<Camera>();
			// Only perspective cameras whose field of view is exactly 1 get the computed angle;
			// any other value is kept.
			if (!camera.orthographic && (camera.fieldOfView == 1))
			{
				camera.fieldOfView = startAngle + angleStep * number;
			}
		});
		
		// With five cameras the main camera gets depth 5, so it draws after any camera of lower
		// depth.
		Camera.main.depth = Cameras.Count;

	}
	
	// Update is called once per frame
	void Update ()
	{
		// Only a change is acted on; writing the same number again does nothing.
		if (CurrentStop != _currentStop)
		{
			_currentStop = CurrentStop;
			MoveToStop(CurrentStop - 1);
		}
		
		if (_isShakeAnimationNeeded)
		{
			UpdateShake();
		}
	}
	
	private void MoveToStop(int index)
	{
		Cameras.ForEach((PerspectiveCameraController c) => c.MoveToStop(index));
	}
	
	/// <summary>
	/// Matches on CameraNumber, not list position, and returns null when no camera carries that
	/// number.
	/// </summary>
	public PerspectiveCameraController GetCameraByNumber(int index)
	{
		for (int i = 0; i < Cameras.Count; ++i)
		{
			if (Cameras[i].CameraNumber == index)
			{
				return Cameras[i];
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// A second call restarts the timer with the new duration rather than adding to what is left.
	/// </summary>
	public void PlayShakeAnimation(float duration)
	{
		_shake = duration;
		
		_isShakeAnimationNeeded = true;
	}
	
	private void UpdateShake()
	{
		if (_shake > 0)
		{
			// The position is absolute: a random point within 0.1 of the origin, not an offset
			// from where the object was.
			transform.position = Random.insideUnitSphere * _shakeAmount;
			// With a factor of 1 the timer counts real seconds, so a duration of 0.5 shakes for
			// about half a second of frames.
			_shake -= Time.deltaTime * _decreaseFactor;
		} else 
		{
			EndPlayShakeAnimation();
			_shake = 0f;
		}
	}
	
	public void EndPlayShakeAnimation()
	{
		_isShakeAnimationNeeded = false;
		transform.position = Vector3.zero;
	}
}
