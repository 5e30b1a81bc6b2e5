/*
 * Moves one perspective camera between numbered stops along a direction derived from its field of
 * view, tweening its position. It also places the objects registered with it. CamerasController
 * sets CurrentScreen and calls MoveToStop, which shows the objects of the chosen stop and hides
 * the rest. On its first Update the camera reads its field of view to build the moving vector.
 * From then on it positions and re-layers registered objects whenever their count changes.
 * Orthographic cameras skip all movement but still switch visibility.
 */
using System.Collections.Generic;
using System.Collections;

using UnityEngine;

using Holoville.HOTween;

public class PerspectiveCameraController : MonoBehaviour
{
	public List<GameObject> ObjectsToDraw;
	public int NumberOfStops;
	public float DistanceBetweenStops;
	public CameraMovingAlign CameraAlign;
	public int CameraNumber = -1;
	public bool IsMonstersCamera;
	
	private Vector3 _movingVector;
	
	private LayerMask _layer;
	
	private float _animationDuration = 1.5f;
	
	private Tweener _prevTweener;
	
	private bool _isCameraProjectionOrthographic;
	
	private float _currentFieldOfView = -1;
	
	private Camera _camera;
	
	private int _currentScreen = 0;
	
	private int _countOfObjectsToDraw = 0;
	
	private	bool _isFirstDraw = true;
	
	public int CurrentScreen 
	{
		get
		{
			return _currentScreen;
		}
		set
		{
			_currentScreen = value;
		}
	}
	
	/// <summary>
	/// Objects without a CameraChild component are ignored.
	/// </summary>
	public void AddToObjectsToDraw(GameObject o)
	{
		var child = o.GetComponent<CameraChild>();
		if (child != null)
		{
			ObjectsToDraw.Add(o);
		}
	}
	
	public void RemoveFromObjectsToDraw(GameObject o)
	{
		ObjectsToDraw.Remove(o);
	}

	void Start () 
	{
		_layer = this.gameObject.layer;
		_camera = this.gameObject.GetComponent<Camera>();
		_isCameraProjectionOrthographic = _camera.orthographic;
		DistanceBetweenStops = QualitySetter.ApplyQuality(DistanceBetweenStops);
	}
	
	void Update () 
	{
		if (_isCameraProjectionOrthographic)
		{
			return;
		}
		
		// Read in Update rather than Start, because every Start has run before the first Update,
		// including CamerasController's, which may set the field of view.
		if (_isFirstDraw)
		{
			_isFirstDraw = false;
			
			_currentFieldOfView = _camera.fieldOfView;
			UpdateMovingVector();
		}
		
		// Any change in count, removal included, refreshes StartPosition for all entries, but
		// IsPositionCorrected lets each child be moved and re-layered only once.
		if (_countOfObjectsToDraw != ObjectsToDraw.Count)
		{
			_countOfObjectsToDraw = ObjectsToDraw.Count;
			ObjectsToDraw.ForEach((GameObject o) => {
							var parentObject = ParentCameraObject(o);
						var child = parentObject.GetComponent<CameraChild>();
						child.StartPosition = parentObject.transform.position;
						if (!child.IsPositionCorrected)
						{
							child.IsPositionCorrected = true;
							
							UpdateObjectPos(parentObject);
							
							SetLayerRecursivelyForObject(parentObject, _layer);
						}
					 });
		}
	}
	
	public void MoveToStop(int stopIndex)
	{
		// A jump of more than one stop, e.g. from 0 to 2, takes 3 seconds instead of 1.5.
		if (Mathf.Abs(_currentScreen - stopIndex) > 1)
		{
			_animationDuration = 3;
		} else
		{
			_animationDuration = 1.5f;
		}
		
		_currentScreen = stopIndex;
		
		// Called before the orthographic return, so orthographic cameras still switch visibility.
		UpdateChildrenVisibility(stopIndex);
		

		if (_isCameraProjectionOrthographic)
		{
			return;
		}
		
		// Killing the old tween keeps two tweens from driving the position at once.
		if (_prevTweener != null)
		{
			_prevTweener.Kill();
			_prevTweener = null;
		}
		
		// The target is absolute: stop 0 is the origin, and with a distance of 10 stop 2 lies at
		// -20 times the unit moving vector.
		var toPos = _movingVector * (-DistanceBetweenStops * stopIndex);
		_prevTweener = HOTween.To(gameObject.transform, _animationDuration, new TweenParms().Prop("position", toPos).Ease(EaseType.EaseInOutCubic));

	}

	private void UpdateObjectPos(GameObject o)
	{
		var child = o.GetComponent<CameraChild>();
		if (child != null)
		{
			// IndexOfCurrentStop is 1-based; the clamp to 0..2 puts every stop from the third on
			// at the third position.
			var index = Mathf.Clamp(child.IndexOfCurrentStop - 1, 0, 2);
			// The depth at which a frustum of this field of view has a half-height equal to the
			// main camera's orthographic size; size 5 at 60 degrees gives 5 / tan 30 ≈ 8.66.
			var z = Camera.main.orthographicSize / Mathf.Tan(_currentFieldOfView * Mathf.Deg2Rad / 2);
			o.transform.position = child.StartPosition + _movingVector * (-DistanceBetweenStops * index) + new Vector3(0, 0, z);
		}
	}
	
	void UpdateMovingVector()
	{
		var angle = _currentFieldOfView * Mathf.Deg2Rad / 2;
		var beta = angle;
		// For side alignment the angle comes from the main camera's half-width over half-height
		// instead of the half field of view.
		if (CameraAlign == CameraMovingAlign.Left || CameraAlign == CameraMovingAlign.Right)
		{
			var z = Camera.main.orthographicSize;
			var x = Camera.main.orthographicSize * Camera.main.aspect;
			beta = Mathf.Atan(x / z);
		}
		// (0, 0, d) is combined with the cosine and sine below, and the align case picks which
		// axis and sign take the sideways part. Normalize then leaves only a direction, so Center
		// always ends as (0, 0, 1).
		_movingVector = new Vector3(0, 0, DistanceBetweenStops);
		var c = Mathf.Cos(angle);
		var s = Mathf.Sin(beta);
		var y2 = _movingVector.y * c - _movingVector.z * s;
		var z2 = _movingVector.y * s + _movingVector.z * c;
		switch (CameraAlign)
		{
				case CameraMovingAlign.Top:
				_movingVector.z = z2;
				_movingVector.y = -y2;
				break;
				
				case CameraMovingAlign.Bottom:
				_movingVector.z = z2;
				_movingVector.y = y2;
				break;
				
				case CameraMovingAlign.Left:
				_movingVector.z = z2;
				_movingVector.x = y2;
				break;
				
				case CameraMovingAlign.Right:
				_movingVector.z = z2;
				_movingVector.x = -y2;
				break;
				
				case CameraMovingAlign.Center:
				_movingVector.z = z2;
				break;
		}
		
		_movingVector.Normalize();
	}

	void UpdateChildrenVisibility(int stopIndex)
	{
		// A copy is walked, so that the entries of destroyed objects can be dropped on the way.
		new List<GameObject>(ObjectsToDraw).ForEach((GameObject o) => 
		{ 
			var parentObject = ParentCameraObject(o);
			if (parentObject != null)
			{
				CameraChild child = parentObject.GetComponent<CameraChild>();
				// The stored stop is 1-based and the index is 0-based.
				if (child.IndexOfCurrentStop - 1 == stopIndex)
				{
					// A monsters camera shows over 2.025 seconds and hides over 0.975; other
					// cameras use 1.5 for both.
					child.Show(1.5f * (IsMonstersCamera ? 1.35f : 1));
				} else 
				{
					child.Hide(1.5f * (IsMonstersCamera ? 0.65f : 1));
				}
			} else
			{
				ObjectsToDraw.Remove(o);
			}
		});
	}
	
	private IEnumerator SetMonsterVisibilityNoAfterDelay()
	{
		yield return new WaitForSeconds(_animationDuration);
		
		ObjectsToDraw.ForEach((GameObject o) =>  
							  	  	  	{ 
											var parentObject = ParentCameraObject(o);
					  	  	  				parentObject.SetActive(false); 
							  	  	  	});	      
	}
	
	GameObject ParentCameraObject(GameObject o)
	{
		// The parent is returned only when it carries a CameraChild; otherwise, and for a null
		// object, the argument comes back unchanged.
		if (o != null && o.transform.parent != null)
		{
			var objParent = o.transform.parent.gameObject;
			return objParent.GetComponent<CameraChild>() != null ? objParent : o;
		}
		
		return o;
	}
	
	
	/// <summary>
	/// The object and every descendant get the camera's layer.
	/// </summary>
	void SetLayerRecursivelyForObject(GameObject o, int layerMask)
	{
		o.layer = layerMask;
		
		for (int i = 0; i < o.transform.childCount; i++)
		{
			GameObject g = o.transform.GetChild(i).gameObject;
			SetLayerRecursivelyForObject(g, layerMask);
		}
	}
	
	private void SetPositionRecursivelyForObject(GameObject o, Vector3 p)
	{
		o.transform.position = p;
		
		for (int i = 0; i < o.transform.childCount; i++)
		{
			GameObject g = o.transform.GetChild(i).gameObject;
			SetPositionRecursivelyForObject(g, p);
		}
	}



}
