/*
 * Builds and drives a gallery monster that has a dark and a normal (repainted) version, each a
 * child group with its own body, eyes and Animator. Init reads a JSON description to position the
 * monster, create eye instances, assign body and brush-stroke sprites, hide the normal group, and
 * compute SpriteBounds with per-device and per-ID trims. DefaultAnimation enables the animators
 * and starts a looping HOTween motion picked by AnimationType. RepaintingAnimation starts the
 * scare; the first eye's event then calls RunRepaintingAnimation, and the dark handler's event
 * raises Event_MonsterRepainted and restarts DefaultAnimation. Set CameraController and call Init
 * before animating, because Init's FindAllMonsterObjects fills the group references that most
 * methods use.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Holoville.HOTween;

public class GalleryMonster : MonoBehaviour {
	/// <summary>
	/// Assigned only in Init from the JSON MonsterPosition after ApplyQuality scaling; it is the
	/// zero vector until then.
	/// </summary>
	public Vector3 Position {
		get {
			return _position;
		}
	}
	private Vector3 _position;
	/// <summary>
	/// Returns _isRepainted, which becomes true in RunRepaintingAnimation or a forced repaint and
	/// false again in OnDarkRepaintingEnded.
	/// </summary>
	public bool IsNormal {
		get {
			return _isRepainted;
		}
	}
	/// <summary>
	/// Stays empty unless Init finds a SoundType entry in the JSON.
	/// </summary>
	public string MonsterSoundName {
		get {
			return _monsterSoundName;
		}
	}
	private string _monsterSoundName = string.Empty;
	#region Animators

	/// <summary>
	/// Caches this object's own Animator; the GetComponent&lt;Animator&gt;() calls elsewhere in the
	/// class reach the same component.
	/// </summary>
	private Animator MonsterAnimator {
		get {
			if (_animator == null) {
				_animator = GetComponent<Animator>();
			}

			return _animator;
		}
	}
	private Animator _animator;
	#endregion
	public PerspectiveCameraController CameraController {
		get {
			return _cameraController;
		}
		// Every assignment adds a new CameraChild component and registers the object with the
		// controller again, so setting it twice leaves two CameraChild components.
		set {
			_cameraController = value;

			CameraChild cameraChild = gameObject.AddComponent<CameraChild>();
			cameraChild.StartPosition = transform.position;
			cameraChild.IndexOfCurrentStop = 3;

			// Puts this object and every descendant on the same layer as the camera controller's
			// GameObject.
			SetCameraPropertiesRecursively(gameObject, _cameraController);

			_cameraController.AddToObjectsToDraw(gameObject);
		}
	}
	private PerspectiveCameraController _cameraController;

	public int ID {
		get {
			return _id;
		}
	}
	/// <summary>
	/// Stays -1 until Init stores the ID passed to it.
	/// </summary>
	private int _id = -1;

	/// <summary>
	/// Undoes the AddToObjectsToDraw registration made by the CameraController setter; it is
	/// skipped when no controller was set.
	/// </summary>
	private void OnDestroy() {
		if (CameraController != null) {
			CameraController.RemoveFromObjectsToDraw(gameObject);
		}
	}
	
	/// <summary>
	/// Walks depth-first, assigning the layer to a node before visiting its children.
	/// </summary>
	private void SetCameraPropertiesRecursively(GameObject o, PerspectiveCameraController camera) {
		o.layer = camera.gameObject.layer;
		for (int i = 0; i < o.transform.childCount; i++) {
			GameObject child = o.transform.GetChild(i).gameObject;
			SetCameraPropertiesRecursively(child, camera);
		}
	}

	#region Animators
	private void OnEnable() {
		MonsterAnimator.enabled = true;
	}

	private void OnDisable() {
		MonsterAnimator.enabled = false;
	}

	public void Show() {
		SetOpacityRecursivelyForObject(gameObject, 1f);
	}

	public void Hide() {
		SetOpacityRecursivelyForObject(gameObject, 0f);
	}

	/// <summary>
	/// Changes only alpha and keeps RGB; an object without a SpriteRenderer is skipped, but its
	/// children are still visited.
	/// </summary>
	private void SetOpacityRecursivelyForObject(GameObject o, float opacity) {
		SpriteRenderer r = o.GetComponent<SpriteRenderer>();
		if (r != null) {
			r.color = new Color(r.color.r, r.color.g, r.color.b, opacity);
		}
		for (int i = 0; i < o.transform.childCount; i++) {
			GameObject child = o.transform.GetChild(i).gameObject;
			SetOpacityRecursivelyForObject(child, opacity);	
		}
	}
	#endregion
	private Sprite _spriteHelperLight;
	/// <summary>
	/// Parsed from JSON in Init, pushed to every animator, and used by DefaultAnimation to choose
	/// the tween.
	/// </summary>
	private int AnimationType;
	private JSONObject JSONMonsterInfo;

	/// <summary>
	/// Eye instances created in Init; dark eyes are parented under the dark Monster and normal eyes
	/// under the normal Monster.
	/// </summary>
	private List<GameObject> DarkEyes = new List<GameObject>();
	private List<GameObject> NormalEyes = new List<GameObject>();
	/// <summary>
	/// Every positioned body part, split by isDark; Init deactivates all normal ones at its end.
	/// </summary>
	private List<GameObject> AllDarkObjects = new List<GameObject>();
	private List<GameObject> AllNormalObjects = new List<GameObject>();

	private GameObject DarkObjects;
	private GameObject NormalObjects;
	private GameObject Magic;

	private GameObject DarkMonster;
	private GameObject NormalMonster;
	private GameObject DarkBody;
	private GameObject NormalBody;
	private GameObject HelperObject;

	private GameObject _magic;

	/// <summary>
	/// Expects the hierarchy Dark/Monster/{Magic, Body} and Normal/Monster/Body, and subscribes to
	/// the event handlers on both Monster objects. _isAllComponentsFounded is set true only when
	/// DarkBody is found; the normal branch can only keep or clear it.
	/// </summary>
	private void FindAllMonsterObjects() {
		DarkObjects = transform.FindChild("Dark").gameObject;
		if (DarkObjects != null) {
			DarkMonster = DarkObjects.transform.FindChild("Monster").gameObject;
			if (DarkMonster != null) {
				Magic = DarkMonster.transform.FindChild("Magic").gameObject;

				if (Magic == null) {
					Debug.LogWarning("Magic not founded!");
				}

				DarkMonster.GetComponent<DarkEventHandler>().Event_ShowMagicForRepainting += (object s, EventArgs e) => {
					Magic.GetComponent<Animator>().SetBool("NeedMagicAnimation", true);
				};

				// Once the dark side finishes, this raises Event_MonsterRepainted with null args,
				// marks the showing animation as played, and restarts the idle animation.
				DarkMonster.GetComponent<DarkEventHandler>().Event_RunDefaultAnimation += (object s, EventArgs e) => {
					if (Event_MonsterRepainted != null) {
						Event_MonsterRepainted(this, null);
					}
					GetComponent<Animator>().SetBool("IsShowingAnimationPlayed", true);
					DefaultAnimation();
				};

				DarkBody = DarkMonster.transform.FindChild("Body").gameObject;

				if (DarkBody != null) {
					_isAllComponentsFounded = true;
				} else {
					Debug.LogWarning("DarkBody Group not founded!");
				}
			} else {
				Debug.LogWarning("DarkMonster Group not founded!");
			}
		} else {
			Debug.LogWarning("DarkObjects Group not founded!");
		}

		NormalObjects = transform.FindChild("Normal").gameObject;

		if (NormalObjects != null) {
			NormalMonster = NormalObjects.transform.FindChild("Monster").gameObject;
			// When the normal animation ends, every normal eye gets NormalizeEyesAnimation; Init
			// adds these eyes later, and the lambda reads the list when it fires.
			NormalMonster.GetComponent<NormalEventHandler>().Event_NormalAnimationEnded += (object s, EventArgs e) => {
				NormalEyes.ForEach((GameObject eye) => {
					eye.GetComponent<Animator>().SetBool("NormalizeEyesAnimation", true);
				});
			};

			if (NormalMonster != null) {
				NormalBody = NormalMonster.transform.FindChild("Body").gameObject;
				if (NormalBody != null) {
					_isAllComponentsFounded = _isAllComponentsFounded && true;
				} else {
					Debug.LogWarning("NormalBody Group not founded!");
				}
			} else {
				Debug.LogWarning("NormalMonster Group not founded!");
			}
		} else {
			Debug.LogWarning("NormalObjects Group not founded!");
		}
	}

	/// <summary>
	/// Lets DefaultAnimation enable the animators and set up the groups on its first call only.
	/// </summary>
	private bool _isFirstCalling = true;

	// Enable or disable StaticMonst, Eyes, Dark, Normal animators
	private void EnableAnimators(bool isEnabled) {
		MonsterAnimator.enabled = isEnabled;

		DarkEyes.ForEach((GameObject eye) => {
			eye.GetComponent<Animator>().enabled = isEnabled;
		});
		NormalEyes.ForEach((GameObject eye) => {
			eye.GetComponent<Animator>().enabled = isEnabled;
		});

		DarkMonster.GetComponent<Animator>().enabled = isEnabled;
		NormalMonster.GetComponent<Animator>().enabled = isEnabled;
	}

	/// <summary>
	/// Set by a forced repaint and consumed by the next first call of DefaultAnimation, which then
	/// marks the showing animation as played instead of hiding NormalMonster.
	/// </summary>
	private bool _isForceRepainted = false;

	/// <summary>
	/// Jumps straight to the repainted state: normal group and eyes active, dark group and eyes
	/// inactive, normal animator told its scaring is done, and all animators switched off until
	/// DefaultAnimation's first call turns them back on.
	/// </summary>
	public void ForceRepaintMonsterBeforeCongratulationsScreen() {
		_isForceRepainted = true;

		NormalObjects.SetActive(true);
		NormalBody.SetActive(true);
		NormalEyes.ForEach((GameObject eye) => {		
			eye.SetActive(true);
		});

		DarkObjects.SetActive(false);
		DarkBody.SetActive(false);
		DarkEyes.ForEach((GameObject eye) => {		
			eye.SetActive(false);
		});

		NormalMonster.GetComponent<Animator>().SetBool("IsScaringAnimationPlayed", true);
		NormalMonster.GetComponent<Animator>().SetBool("NeedNormalScaringAnimation", true);

		EnableAnimators(false);

		_isRepainted = true;
	}

	public void ForceRepaintMonster() {
		ForceRepaintMonsterBeforeCongratulationsScreen();

		// The stroke helper exists only if the JSON had a dark stroke part, and it is repainted
		// too only when MenuData reports the game completed.
		if (HelperObject != null && Singleton<MenuData>.Instance.IsGameCompleted) {
			HelperObject.GetComponent<RepaintedChild>().ForceRepaint();
		}
	}

	/// <summary>
	/// Requires MagicHighlight and EyePrefab to be assigned. JSON parts are processed only if
	/// JSONMonsterInfo is non-null and the hierarchy was found, but the bounds code at the end
	/// always reads DarkBody.
	/// </summary>
	public void Init (JSONObject JSONMonsterInfo, int zOrder, int ID) {		
		int zPosition = zOrder;
		// The highlight sorts at zOrder itself; every body part below goes at zOrder - zIndex,
		// beneath it.
		MagicHighlight.GetComponent<SpriteRenderer>().sortingOrder = zPosition;
		MagicHighlight.GetComponent<SpriteRenderer>().sprite = Singleton<TPSpritePool>.Instance["gallery_magicDot.png"];

		FindAllMonsterObjects();

		if (JSONMonsterInfo != null && _isAllComponentsFounded) {
			_position = QualitySetter.ApplyQuality(new Vector3(JSONMonsterInfo["MonsterPosition"]["x"].n, JSONMonsterInfo["MonsterPosition"]["y"].n, 0));

			transform.position = _position;
			_id = ID;

			// AnimationType is stored as a JSON string; Convert.ToInt32 returns 0 for null and
			// throws FormatException for non-numeric text.
			AnimationType = Convert.ToInt32(JSONMonsterInfo["AnimationType"].str);

			DarkMonster.GetComponent<Animator>().SetInteger("AnimationType", AnimationType);
			NormalMonster.GetComponent<Animator>().SetInteger("AnimationType", AnimationType);
			GetComponent<Animator>().SetInteger("AnimationType", AnimationType);

			bool isFirstEyeCreated = false;

			// The int overload of Random.Range excludes its upper bound, so the delay is 2, 3, 4
			// or 5 seconds; this one value goes to every eye created below.
			float randomEyesAnimationDuration = UnityEngine.Random.Range(2, 6); // For all bodyparts it is the same !!!!!!!!!!!!

			// Increments for every part, skipped light strokes included, so parts sort in JSON key
			// order: with zOrder 100, the third part gets 97.
			int zIndex = 1;

			if (JSONMonsterInfo["SoundType"] != null) {
				_monsterSoundName = JSONMonsterInfo["SoundType"].str;
			} else {
				Debug.Log("MonsterSoundNotFounded! (" + _position.x + ", " + _position.y + ")");
			}

			foreach (string partName in JSONMonsterInfo["BodyParts"].keys) {
				GameObject bodyPart = null;
				SpriteRenderer bodyPartSpriteRenderer = null;
				bool isDark = false;

				JSONObject partInfo = JSONMonsterInfo["BodyParts"][partName];
				Vector3 position = QualitySetter.ApplyQuality(new Vector3(partInfo["position"]["x"].n, partInfo["position"]["y"].n, 0));
								
				if (partInfo["isDark"] != null) {
					isDark = (bool)partInfo["isDark"];
				}

				// A part is an eye if it has isEyes, a body if it has isBody, and otherwise a
				// paint stroke.
				if (partInfo["isEyes"] != null) {
					if (isDark) {
						bodyPart = (GameObject)GameObject.Instantiate(EyePrefab);

						bodyPart.transform.parent = DarkMonster.transform;

						DarkEyes.Add(bodyPart);
					} else {
						bodyPart = (GameObject)GameObject.Instantiate(EyePrefab);

						bodyPart.transform.parent = NormalMonster.transform;
						NormalEyes.Add(bodyPart);
					}

					// Only the first eye is subscribed, so RunRepaintingAnimation and
					// SetNewDelayForEye run once per event rather than once per eye.
					if (!isFirstEyeCreated) {
						isFirstEyeCreated = true;
						bodyPart.GetComponent<EyesEventHandler>().Event_ScaringAnimationEnded += (object s, EventArgs e) => {
							RunRepaintingAnimation();
						};

						bodyPart.GetComponent<EyesEventHandler>().Event_SetNewDefaultDelay += (object s, EventArgs e) => {
							SetNewDelayForEye();
						};
					}

					bodyPartSpriteRenderer = bodyPart.GetComponent<SpriteRenderer>();
					Animator eyeAnimator = bodyPart.GetComponent<Animator>(); 

					eyeAnimator.SetFloat("DelayClippingAnimation", randomEyesAnimationDuration);
					eyeAnimator.SetInteger("AnimationType", AnimationType);

					// True here only if a forced repaint happened before Init.
					if (IsNormal) {
						eyeAnimator.SetBool("IsNormalEye", true);
					}
				} else if (partInfo["isBody"] != null) {
					// Bodies reuse the existing Body objects instead of instantiating.
					if (isDark) {
						bodyPart = DarkBody;
					} else {
						bodyPart = NormalBody;
					}
					bodyPartSpriteRenderer = bodyPart.GetComponent<SpriteRenderer>();
				} else { // Мазки покраски
					// A dark stroke creates HelperObject, and the following normal stroke attaches
					// RepaintedChild to it, so the dark stroke must come first in the JSON or
					// HelperObject is null.
					if (isDark) {
						HelperObject = new GameObject(partName);
						bodyPart = HelperObject;
						bodyPartSpriteRenderer = bodyPart.AddComponent<SpriteRenderer>();
						bodyPartSpriteRenderer.sortingOrder = zPosition - zIndex;

						bodyPart.transform.parent = gameObject.transform;
					} else {
						// For a light stroke, bodyPart stays null, so it is neither positioned nor
						// listed; its sprite goes only to RepaintedChild.
						_spriteHelperLight = Singleton<TPSpritePool>.Instance[partName + ".png"];

						RepaintedChild repainted = HelperObject.AddComponent<RepaintedChild>();

						repainted.LightSprite = _spriteHelperLight;

						repainted.Init();
					}
				}

				if (bodyPart != null) {
					// Local position is relative to the parent: the dark or normal Monster for
					// eyes, the group's Body itself, or this object for dark strokes.
					bodyPart.transform.localPosition = position;
				
					bodyPartSpriteRenderer.sprite = Singleton<TPSpritePool>.Instance[partName + ".png"];
					bodyPartSpriteRenderer.sortingOrder = zPosition - zIndex;

					if (isDark) {
						AllDarkObjects.Add(bodyPart);	
					} else {
						AllNormalObjects.Add(bodyPart);
					}				
				}
				zIndex++;
			}

			// The normal version stays hidden until repainting reactivates it.
			AllNormalObjects.ForEach((GameObject o) => {
				o.SetActive(false);
			});
		}

		// World bounds of the dark body, then trimmed per device and ID. Here, moving the centre
		// up by 1.48 and shrinking the height by 2.96 (before ApplyQuality) keeps the top edge and
		// raises the bottom edge by 2.96.
		SpriteBounds = DarkBody.GetComponent<SpriteRenderer>().bounds;
		if (QualitySetter.iPad() && ID == MonstersLevelsInfo.GalleryMonsterID(23)) {
			Bounds newBound = new Bounds(SpriteBounds.center + QualitySetter.ApplyQuality(new Vector3(0, 1.48f, 0)), SpriteBounds.size - QualitySetter.ApplyQuality(new Vector3(0, 2.96f, 0)));
			SpriteBounds = newBound;
		}

		if (QualitySetter.iPhone5()) {
			if (ID == MonstersLevelsInfo.GalleryMonsterID(23)) {
				// Centre up 1.49 and height minus 3.52 lowers the top by 0.27 and raises the
				// bottom by 3.25.
				Bounds newBound = new Bounds(SpriteBounds.center + QualitySetter.ApplyQuality(new Vector3(0, 1.49f, 0)), SpriteBounds.size - QualitySetter.ApplyQuality(new Vector3(0, 3.52f, 0)));
				SpriteBounds = newBound;
			}
			
			if (ID == MonstersLevelsInfo.GalleryMonsterID(12)) {
				// Centre up 0.96 and height minus 1.92 keeps the top and raises the bottom by
				// 1.92.
				Bounds newBound = new Bounds(SpriteBounds.center + QualitySetter.ApplyQuality(new Vector3(0, 0.96f, 0)), SpriteBounds.size - QualitySetter.ApplyQuality(new Vector3(0, 1.92f, 0)));
				SpriteBounds = newBound;
			}
		} else {
			// Other iPhones adjust only the ID 23 monster, using the same values as the iPhone 5
			// branch.
			if (QualitySetter.Is_iPhone()) {
				if (ID == MonstersLevelsInfo.GalleryMonsterID(23)) {
					Bounds newBound = new Bounds(SpriteBounds.center + QualitySetter.ApplyQuality(new Vector3(0, 1.49f, 0)), SpriteBounds.size - QualitySetter.ApplyQuality(new Vector3(0, 3.52f, 0)));
					SpriteBounds = newBound;
				}
			}	
		}

		if (ID == MonstersLevelsInfo.GalleryMonsterID(19)) {
			// Centre left 0.16 and width minus 0.32 keeps the left edge and pulls the right edge
			// in by 0.32.
			Bounds newBound = new Bounds(SpriteBounds.center - QualitySetter.ApplyQuality(new Vector3(0.16f, 0f, 0f)), SpriteBounds.size - QualitySetter.ApplyQuality(new Vector3(0.32f, 0f, 0f)));
			SpriteBounds = newBound;
		}
	}

	/// <summary>
	/// Triggered by the first eye's Event_SetNewDefaultDelay; it draws one new 2 to 5 second
	/// integer delay shared by every eye.
	/// </summary>
	private void SetNewDelayForEye() {
		float randomEyesAnimationDuration = UnityEngine.Random.Range(2, 6);

		DarkEyes.ForEach((GameObject eye) => {
			eye.GetComponent<EyesEventHandler>().SetNewDefaultDelay(randomEyesAnimationDuration);
		});
		NormalEyes.ForEach((GameObject eye) => {
			eye.GetComponent<EyesEventHandler>().SetNewDefaultDelay(randomEyesAnimationDuration);
		});
	}

	#region DefaultAction
	/// <summary>
	/// The looping idle tween; it is killed before a new one is built, so at most one runs from
	/// this field.
	/// </summary>
	private Sequence _animationSequence;

	/// <summary>
	/// Kills the tween, fades the highlight, and disables the same animators that
	/// EnableAnimators(false) does.
	/// </summary>
	public void StopDefaultAnimation() {
		if (_animationSequence != null) {
			HOTween.Kill(_animationSequence);
			_animationSequence = null;
		}

		HideHighlight();

		MonsterAnimator.enabled = false;

		DarkEyes.ForEach((GameObject eye) => {
			eye.GetComponent<Animator>().enabled = false;
		});
		NormalEyes.ForEach((GameObject eye) => {
			eye.GetComponent<Animator>().enabled = false;
		});

		DarkMonster.GetComponent<Animator>().enabled = false;
		NormalMonster.GetComponent<Animator>().enabled = false;
	}

	/// <summary>
	/// Each call starts another delayed eye start and rebuilds the tween; only the first call
	/// enables animators and decides whether NormalMonster is hidden.
	/// </summary>
	public void DefaultAnimation() {
		if (_isFirstCalling) {
			EnableAnimators(true);

			_isFirstCalling = false;

			if (_isForceRepainted) {
				_isForceRepainted = false;
				MonsterAnimator.SetBool("IsShowingAnimationPlayed", true);
			} else {
				NormalMonster.SetActive(false);
			}
		}

		StartCoroutine(DefaultAnimationAfterDelay());

		if (_animationSequence != null) {
			HOTween.Kill(_animationSequence);
			_animationSequence = null;
		}

		// Type 3 bobs up by newY and back down over duration each way, with relative moves looping
		// forever (-1); with duration 2.5, one cycle takes 5 seconds.
		if (MonsterAnimator.GetInteger("AnimationType") == 3) {
			float duration = UnityEngine.Random.Range(1f, 4f);
			float newY = QualitySetter.ApplyQuality(0.3f);

			_animationSequence = new Sequence(new SequenceParms().Loops(-1));
			_animationSequence.Append(HOTween.To(gameObject.transform, duration,
				new TweenParms().Prop("position", new Vector3(0, newY, 0), true).Ease(EaseType.Linear)));
			_animationSequence.Append(HOTween.To(gameObject.transform, duration,
				new TweenParms().Prop("position", new Vector3(0, -newY, 0), true).Ease(EaseType.Linear)));
			_animationSequence.Play();
		} else if (GetComponent<Animator>().GetInteger("AnimationType") == 4 || GetComponent<Animator>().GetInteger("AnimationType") == 5) {
			_animationSequence = new Sequence(new SequenceParms().Loops(-1));
			float duration = UnityEngine.Random.Range(1f, 4f);
			float newX = QualitySetter.ApplyQuality((0.3f * (UnityEngine.Random.Range(1, 10) % 2 == 0 ? -1f : 1f)));
			_animationSequence.Append(HOTween.To(transform, duration, 
			                                     new TweenParms().Prop("position", new Vector3(newX, 0, 0), true).Ease(EaseType.Linear)));
			_animationSequence.Append(HOTween.To(transform, duration, 
			                                     new TweenParms().Prop("position", new Vector3(-newX, 0, 0), true).Ease(EaseType.Linear)));
			_animationSequence.Play();
		} else if (GetComponent<Animator>().GetInteger("AnimationType") == 0) {
			float newX = QualitySetter.ApplyQuality((0.05f * (UnityEngine.Random.Range(1, 10) % 2 == 0 ? -1f : 1f)));
			float duration = UnityEngine.Random.Range(2f, 5f);
			_animationSequence = new Sequence(new SequenceParms().Loops(-1));
			_animationSequence.Append(HOTween.To(gameObject.transform, 0.3f, 
			                                     new TweenParms().Prop("position", new Vector3(newX, 0, 0), true).Ease(EaseType.Linear)));
			_animationSequence.Append(HOTween.To(gameObject.transform, duration, 
			                                     new TweenParms().Prop("rotation", gameObject.transform.rotation).Ease(EaseType.Linear)));
			_animationSequence.Append(HOTween.To(gameObject.transform, 0.3f, 
			                                     new TweenParms().Prop("position", new Vector3(-newX, 0, 0), true).Ease(EaseType.Linear).Delay(duration)));
			_animationSequence.Append(HOTween.To(gameObject.transform, duration, 
			                                     new TweenParms().Prop("rotation", gameObject.transform.rotation).Ease(EaseType.Linear)));
			_animationSequence.Play();
		}
	}

	/// <summary>
	/// Waits a random 1 to 6 seconds (float range), then starts all eye animations, with Animator
	/// warnings switched off, and sets DefaultAnimation.
	/// </summary>
	private IEnumerator DefaultAnimationAfterDelay() {
		yield return new WaitForSeconds(UnityEngine.Random.Range(1f, 6f));

		DarkEyes.ForEach((GameObject eye) => { 
			eye.GetComponent<Animator>().logWarnings = false;
			eye.GetComponent<Animator>().SetBool("StartEyesAnimation", true);
		});
		NormalEyes.ForEach((GameObject eye) => { 
			eye.GetComponent<Animator>().logWarnings = false;
			eye.GetComponent<Animator>().SetBool("StartEyesAnimation", true);
		});
		GetComponent<Animator>().SetBool("DefaultAnimation", true);
	}
	#endregion
	#region Repainting
	public void RepaintingAnimationWithDelay(float delayTime) {
		StartCoroutine(RepaintAfterDelay(delayTime));
	}

	private IEnumerator RepaintAfterDelay(float delay) {
		yield return new WaitForSeconds(delay);
		RepaintingAnimation();
	}

	/// <summary>
	/// Starts the repaint chain; the first eye's Event_ScaringAnimationEnded later calls
	/// RunRepaintingAnimation.
	/// </summary>
	public void RepaintingAnimation() {
		if (_animationSequence != null) {
			_animationSequence.Kill();
			_animationSequence = null;
		}

		GetComponent<Animator>().SetBool("NeedScaringAnimation", true);

		DarkEyes.ForEach((GameObject eye) => { 
			eye.GetComponent<EyesEventHandler>().RunRepaintingAnimation(true);
		});
		NormalEyes.ForEach((GameObject eye) => { 
			eye.GetComponent<EyesEventHandler>().RunRepaintingAnimation(true);
		});
	}

	private bool _isRepainted = false;

	/// <summary>
	/// Activates the normal body at alpha 0, together with NormalMonster and its eyes, and then
	/// triggers the scaring transition on both Monster animators.
	/// </summary>
	private void RunRepaintingAnimation() {
		_isRepainted = true;
		NormalBody.SetActive(true);

		Color newColor = NormalBody.GetComponent<SpriteRenderer>().color;
		newColor.a = 0f;
		NormalBody.GetComponent<SpriteRenderer>().color = newColor;
		NormalMonster.SetActive(true);
		NormalEyes.ForEach((GameObject eye) => {			
			eye.SetActive(true);
		});

		DarkMonster.GetComponent<Animator>().SetBool("NeedScaringAnimation", true);
		NormalMonster.GetComponent<Animator>().SetBool("NeedNormalScaringAnimation", true);
	}
	#endregion


	/// <summary>
	/// Start runs before the first frame after enabling, so a Show call made before then is
	/// overwritten by this alpha of 0.
	/// </summary>
	void Start () {
		SetOpacityRecursivelyForObject(gameObject, 0f);
	}

	void OnDefaultActionWithDelayStarted() {
		// Integer range, so the breathing delay is 1, 2, 3 or 4 seconds.
		MonsterAnimator.SetFloat("BreathingDelay", UnityEngine.Random.Range(1, 5));
	}

	/// <summary>
	/// Sets NeedDelay now; DelayBreathingActionStarted clears it after the chosen delay.
	/// </summary>
	void OnDefaultActionEnded() {
		MonsterAnimator.SetBool("NeedDelay", true);

		OnDelayDefaultActionStarted();
	}

	void OnDelayDefaultActionStarted() {
		// Types 4 and 5 wait for the animator's SwimingAnimationDelay; others wait for
		// BreathingDelay.
		if (MonsterAnimator.GetInteger("AnimationType") == 4 || MonsterAnimator.GetInteger("AnimationType") == 5) {
			StartCoroutine(DelayBreathingActionStarted(MonsterAnimator.GetFloat("SwimingAnimationDelay")));
		} else {
			StartCoroutine(DelayBreathingActionStarted(MonsterAnimator.GetFloat("BreathingDelay")));
		}
	}

	IEnumerator DelayBreathingActionStarted(float delay) {
		yield return new WaitForSeconds(delay);
		MonsterAnimator.SetBool("NeedDelay", false);
	}

	public void TapAnimation() {		
		MonsterAnimator.SetBool("Tap", true);
	}

	#region Highlight
	/// <summary>
	/// Tweens the particle start color alpha to 0 over 0.25 s, which affects newly emitted
	/// particles.
	/// </summary>
	public void HideHighlight() {
		ParticleSystem highlightParticles = Highlight.GetComponent<ParticleSystem>();
		Color col = highlightParticles.startColor;
		col.a = 0f;
		HOTween.To(highlightParticles, 0.25f, new TweenParms().Prop("startColor", col));
	}
	#endregion

	/// <summary>
	/// A repainted monster raises Event_ShowBigMonster with null args; otherwise Tap is cleared so
	/// the tap animation can play again.
	/// </summary>
	public void OnTapAnimationEnded() {
		if (_isRepainted) {
			if (Event_ShowBigMonster != null) {
				Event_ShowBigMonster(this, null);
			}
		} else {
			MonsterAnimator.SetBool("Tap", false);
		}
	}

	/// <summary>
	/// Instances need SpriteRenderer, Animator and EyesEventHandler components, because Init and
	/// the eye loops read all three.
	/// </summary>
	public GameObject EyePrefab;

	public Bounds SpriteBounds;

	public GameObject MagicHighlight;
	public GameObject Highlight;

	public EventHandler Event_MonsterRepainted;
	public EventHandler Event_ShowBigMonster;

	/// <summary>
	/// Gates all JSON-driven setup in Init.
	/// </summary>
	private bool _isAllComponentsFounded = false;

	/// <summary>
	/// Returns to the dark state: clears the repainted flag and the showing flag, and hides the
	/// whole normal group.
	/// </summary>
	private void OnDarkRepaintingEnded() {
		Debug.Log("OnDarkRepaintingEnded");
		MonsterAnimator.SetBool("IsShowingAnimationPlayed", false);
		_isRepainted = false;
		NormalObjects.SetActive(false);
	}
}
