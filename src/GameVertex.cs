/*
 * Drives one numbered dot of the game: a root object holds a scaling child with the dot and
 * highlight sprites, and a separate number object with one sprite per digit of the current index.
 * All motion is done with HOTween tweens. Most flows are chains in which each tween's OnComplete
 * starts the next step. Show ends in DefaultAnimation, which starts a scale ease, then an endless
 * pulse, and, unless the vertex is for the splash, an endless wander around _position.
 * ShowNextNumber steps through _indices and finishes in ShowCompleteState, while RestoreNumber and
 * ShowNormalState return to the first index. The Stop, Pause and Resume groups find tweens by
 * target or by sequence id, so every tween must target one of these same objects to be controlled.
 */
using System.Collections.Generic;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using UnityEngine;
using System;
using Random = UnityEngine.Random;

public class GameVertex   {

	/// <summary>
	/// Used in object names, in the stagger delay of RunHighlightDotAnimation and in the id of the
	/// removal sequence.
	/// </summary>
	public int ID;
	public GameObject VertexSprite;
	public GameObject HighlightVertexSprite;
	public bool IsFreeHand = false;
	public GameObject PulsePrefab;
	/// <summary>
	/// Static, so the iPhone branch in the constructor changes it for every vertex. It is the lower
	/// bound of the random scales chosen in ScaleAnimation and the restore, next and normal flows.
	/// </summary>
	public static float MinVertexScale = 0.7f;
	/// <summary>
	/// Raised with this vertex as sender when the yoyo tween of RunHighlightDotAnimation finishes.
	/// </summary>
	public EventHandler Event_HighlightAnimationComplete = null;
	/// <summary>
	/// Raised after OnDotRemovingAnimationComplete has snapped the root to the removal centre and
	/// deactivated it.
	/// </summary>
	public EventHandler Event_DotRemovingAnimationComplete = null;

	private const float SWITCHING_ANIMATION_DURATION = 0.4f;
	private const float COMPLETE_ANIMATION_DURATION = 0.3f;
	private const float RESTORE_ANIMATION_DURATION = 0.3f;
	private const float NEXT_ANIMATION_DURATION = 0.6f;
	private const float NORMAL_ANIMATION_DURATION = 0.3f;

	/// <summary>
	/// Numbers this vertex shows in turn, indexed by _currentShowedNumber. The normal and restore
	/// flows read index 0, so a vertex that is not free hand needs at least one index before they
	/// run.
	/// </summary>
	private readonly List<int> _indices = new List<int>();
	/// <summary>
	/// Digit objects of the number now shown, left to right. Every fade, stop, pause and resume
	/// loop walks this list, and SetNumber clears it before building a new number.
	/// </summary>
	private readonly List<GameObject> _numbers = new List<GameObject>();
	public readonly List<LineVertex> DebugLineVertices = new List<LineVertex>();
	public readonly List<LineVertex> LineVertexes = new List<LineVertex>();
	/// <summary>
	/// Rest centre for MoveAnimation's wander. It is set from info in the constructor and only
	/// changes through SetNewPosition.
	/// </summary>
	private Vector2 _position;
	private int _currentShowedNumber;
	private GameObject _numberObject;

	/// <summary>
	/// Root of the hierarchy. Move, transition and removal tweens target its transform, and
	/// StopMovingAnimation kills them.
	/// </summary>
	private GameObject BIG_VERTEX;
	/// <summary>
	/// Holds only the dot and highlight, so scale pulses resize them without touching the digits,
	/// which sit directly under the root.
	/// </summary>
	private GameObject _objectForScaling;

	/// <summary>
	/// Guard for ShowCompleteState, so a repeated call does not restart the completion animation.
	/// The restore and normal flows clear it.
	/// </summary>
	public bool IsCompleteState = false;

	private bool _isFirstNumber = false;
	/// <summary>
	/// Sticky flag: the setter only assigns while the flag is still false. For example, set true,
	/// then false: the second set is ignored and the highlight stays on. The first true also
	/// creates the pulse once.
	/// </summary>
	public bool IsFirstNumber {
		get { return _isFirstNumber;}
		set {
			if(!_isFirstNumber) {
				_isFirstNumber = value;
				HighlightVertexSprite.GetComponent<SpriteRenderer>().enabled = _isFirstNumber;
			}
			// The pulse is parented under the root at local zero, so it follows the wander but not
			// the scale pulses of the scaling child.
			if(_isFirstNumber && _pulse == null){
				_pulse = UnityEngine.Object.Instantiate(PulsePrefab) as GameObject;
				_pulse.layer = BIG_VERTEX.layer;
				_pulse.transform.position = Vector3.zero;
				_pulse.transform.parent = BIG_VERTEX.transform;
				_pulse.transform.localPosition =  Vector3.zero;
			}
		}
	}
	/// <summary>
	/// Its Animator bool "StopPulseAnimation" is set true by ShowNextNumber and false by
	/// restore_showNormalSprite.
	/// </summary>
	private GameObject _pulse;

	/// <summary>
	/// Builds the root, the scaling child, the dot and the hidden highlight. No number object
	/// exists until SetNumber runs from one of the state flows.
	/// </summary>
	public GameVertex(VertexInfo info, Transform parent, Vector3 scale) {

		ID = info.ID;
		_position = info.position;
		_currentShowedNumber = 0;

		// Sets the static minimum for all vertices, not just this one.
		if(QualitySetter.Is_iPhone()){
			MinVertexScale = 1;
		}

		BIG_VERTEX = new GameObject("VERTEX" + ID);
		BIG_VERTEX.transform.parent = parent;
		BIG_VERTEX.transform.position = info.position;
		BIG_VERTEX.layer = parent.gameObject.layer; 

		//для скалирования вершин (зеленая и нумбер)
		_objectForScaling = new GameObject("For scaling");
		_objectForScaling.layer = parent.gameObject.layer; 
		_objectForScaling.transform.parent = BIG_VERTEX.transform;
		_objectForScaling.transform.localPosition = new Vector2(0,0);

		// green dot
		VertexSprite = new GameObject("Dot" + ID);
		VertexSprite.transform.parent = _objectForScaling.transform;
		VertexSprite.transform.localPosition = new Vector2(0,0);
		VertexSprite.layer = parent.gameObject.layer;

		var sprite = TPSpritePool.Instance["game_dot.png"];
		var sr = VertexSprite.GetComponent<SpriteRenderer>();
		// A freshly created GameObject carries no SpriteRenderer, so this branch adds one and
		// gives it the sorting layer.
		if (sr == null) {
			sr = VertexSprite.AddComponent<SpriteRenderer>();
			sr.sortingLayerName = "GamePoints";
		}
		VertexSprite.transform.localPosition = new Vector2(0, 0);
		sr.sprite = sprite;

		// green highlight dot
		HighlightVertexSprite = new GameObject("HighlightDot" + ID);
		HighlightVertexSprite.layer = parent.gameObject.layer; 
		HighlightVertexSprite.transform.parent = _objectForScaling.transform;
		HighlightVertexSprite.transform.localPosition = new Vector2(0,0);

		var highlightSprite = TPSpritePool.Instance["game_lightDot.png"];
		var hsr = HighlightVertexSprite.GetComponent<SpriteRenderer>();
		if (hsr == null) {
			hsr = HighlightVertexSprite.AddComponent<SpriteRenderer>();
			hsr.sortingLayerName = "GameHighlights";
		}
		hsr.sprite = highlightSprite;  
		// The highlight stays hidden until IsFirstNumber is set or a state flow enables it.
		hsr.enabled = false;

		//применяем скейл
		_objectForScaling.transform.localScale = scale;
		BIG_VERTEX.layer = parent.gameObject.layer;

	}

	/// <summary>
	/// Built from the live world position, so it includes the current wander offset rather than the
	/// rest centre _position.
	/// </summary>
	public VertexInfo Info {
		get {
			VertexInfo info;
			info.ID = ID;
			info.position = CurrentPosition;
			return info;
		}
	}

	public Vector3 CurrentPosition {
		get {
			return BIG_VERTEX.transform.position;
		}
	}

	//глобальный скайл относительно ввода координат
	public float Scale { 
		get{
			return  BIG_VERTEX.transform.localScale.x;
		}
	}

	//глобальный скайл относительно текущего размера вершины
	public Vector3 LocalScale{
		get{
			return new Vector3(
				_objectForScaling.transform.localScale.x * BIG_VERTEX.transform.localScale.x,
				_objectForScaling.transform.localScale.y * BIG_VERTEX.transform.localScale.y,
				_objectForScaling.transform.localScale.z * BIG_VERTEX.transform.localScale.z);
		}
	}

	/// <summary>
	/// Adopts the root's current position as the new wander centre; Translate alone does not change
	/// _position.
	/// </summary>
	public void SetNewPosition() {
		_position = BIG_VERTEX.transform.position;

	}

	/// <summary>
	/// Because the IsFirstNumber setter is sticky, one call with isFirst true marks the vertex as
	/// first, whatever later calls pass.
	/// </summary>
	public void AddPointIndex(int ind, bool isFirst) {
		IsFirstNumber = isFirst;
		AddPointIndex(ind);
	}

	public void AddPointIndex(int ind) {
		_indices.Add(ind);
	}

	/// <summary>
	/// Kills tweens before destroying the root so no tween is left targeting destroyed transforms.
	/// The number object is a child of the root and goes with it.
	/// </summary>
	public void Destroy() {
		StopAllAnimations();
		StopMovingAnimation();
		UnityEngine.Object.Destroy(BIG_VERTEX);
		_numbers.Clear();
	}

	public void AddDebugLineVertexIndex(GameLine line, int vertexIndex) {
		DebugLineVertices.Add(new LineVertex(line, vertexIndex));
	}

	public void AddLineVertexIndex(GameLine line, int vertexIndex) {
		LineVertexes.Add(new LineVertex(line, vertexIndex));
	}

	public void ClearLineVertices() {
		LineVertexes.Clear();
	}

	/// <summary>
	/// Transform.Translate moves in the root's own space by default. Call SetNewPosition afterwards
	/// or the wander pulls the dot back.
	/// </summary>
	public void Translate(Vector2 deltaPos) {
		BIG_VERTEX.transform.Translate(deltaPos);
	}

	/// <summary>
	/// Replaces any current number object, builds one digit sprite per digit of ind, lays them out
	/// centred, attaches the group to the root at unit scale and starts a fade-in.
	/// </summary>
	private void SetNumber(int ind, bool isFirst) {
		if (_numberObject != null) {
			_numbers.Clear();
			GameObject.Destroy(_numberObject);
			_numberObject = null;
		}
	
		_numberObject = new GameObject("Number" + ind);
		_numberObject.layer = BIG_VERTEX.layer; 
		var digits = MathHelpers.NumberToDigits(ind);

		digits.ForEach(d => _numbers.Add(CreateNumberObject(d, (digits.Count > 1), isFirst)));
		if (_numbers.Count == 1) {
			_numbers[0].transform.parent = _numberObject.transform;
		}
		else if (_numbers.Count > 1) {

			//если вводится цифра из 2х и более знаков, то пэддинги между знаками и размер расчитываются следующим образом
			float totalWidth = 0;
			// Gap added per digit in the width sum. With two digits of width 0.2 and a gap o of
			// 0.02, totalWidth is 0.44; the first centre is -0.22 + 0 + 0.02 + 0.1 = -0.1 and the
			// second is -0.22 + 0.2 + 0.02 + 0.1 = 0.1.
			float offset =  MathHelpers.PixelsToUnits(2);
			_numbers.ForEach(n => totalWidth += n.GetComponent<SpriteRenderer>().sprite.bounds.size.x + offset);

			float currentWidth = 0;
			foreach (var n in _numbers) {
				n.transform.localPosition = new Vector2(-(totalWidth/2) + currentWidth + offset + (n.GetComponent<SpriteRenderer>().sprite.bounds.size.x / 2), 0);
				// Only the sprite width is accumulated here, not the gap.
				currentWidth += n.GetComponent<SpriteRenderer>().sprite.bounds.size.x;
			}
		}
		else {
			Debug.Log("error count = " + _numbers.Count);
		}
		_numberObject.transform.parent = BIG_VERTEX.transform;
		_numberObject.transform.localPosition = new Vector2(0, 0);
		// Keeps digit size independent of the scaling child and of any scale tween on the root.
		_numberObject.transform.localScale = new Vector3(1, 1, 1);
		transition_showNumberAnimated();
	}

	//анимирование появления цифры
	private void transition_showNumberAnimated() {
		_numberObject.SetActive(true);
		_numbers.ForEach(n => {
			Color cl = n.renderer.material.color;
			n.renderer.material.color = new Color(cl.r, cl.g, cl.b, 0);
			HOTween.To(n.renderer.material, 0.25f, new TweenParms()
			   .Prop("color", new Color(cl.r, cl.g, cl.b, 1))
			   .Delay(0.02f + 0.01f)
			   .Ease(EaseType.Linear)
			   .OnComplete(ScaleAnimation));
		});
	}

	//создание объекта цифры
	private GameObject CreateNumberObject(int ind, bool isDigitAPartOfBigNumber, bool isFirst) {
		GameObject num = new GameObject(ind.ToString());
		num.layer = BIG_VERTEX.layer; 
		num.transform.parent = _numberObject.transform;
		var sprite = TPSpritePool.Instance["game_" + (isFirst?"firstN":"n") + "um" + ind + ".png"];
		if (sprite != null) {
			var sr = num.AddComponent<SpriteRenderer>();

			sr.sortingLayerName = "GameNumbers";
			sr.sprite = sprite;
		}
		return num;
	}

	#region gameFlow
	//остановка анимаций
	public void PauseVertex(){

		PauseAllAnimations();
	}
	//резьюм
	public void ResumeVertex(){

		ResumeAllAnimations();
	}
	//анимация появлениия дота на сплэше
	public float ShowAnimationForSplash() {
		isForSplash = true;
		return ShowAnimated();
	}
	//переводим вершину в обычное состояние
	public void StopCompleteAnimation() {
		StopAllAnimations();
		ShowNormalState();
	}

	//запуск анимации выделения дота первой цифры
	public void RunHighlightDotAnimation(float duration, float delayDuration) {

		StopMovingAnimation();
		StopAllAnimationsForVertexSprite();

		float scale =  1.2f * 1.5f;

		HOTween.To(HighlightVertexSprite.transform, duration, new TweenParms()
		           .Delay( this.ID * delayDuration)
		           .Loops(2, LoopType.Yoyo)
		           .Prop("localScale", new Vector3(scale, scale, scale))
		           .Ease(EaseType.Linear)
		           .OnComplete(HighlightAnimationComplete));
	}

	//колбэк - выделение точки первой цифры анимация закончена
	private void HighlightAnimationComplete() {
		if (Event_HighlightAnimationComplete != null) {
			Event_HighlightAnimationComplete(this, new EventArgs());
		}
	}

	/// <summary>
	/// Public so it can also serve as the OnComplete of both removal paths in
	/// RunDotRemovingAnimation.
	/// </summary>
	public void OnDotRemovingAnimationComplete() {
		BIG_VERTEX.transform.position = removingCenter;
		BIG_VERTEX.SetActive(false);
		if (Event_DotRemovingAnimationComplete != null) {
			Event_DotRemovingAnimationComplete(this, new EventArgs());
		}
	}

	private void DestroyVertex() {
		Destroy();
	}

	//точки получают свое главное состояние - начало движения
	public void DefaultAnimation() {
		StopAllAnimations();

		ScaleAnimation();
		if(!isForSplash){

			MoveAnimation();
		}
	}

	//движение точек (зеленая и нумбер)
	private void MoveAnimation() {
		float offset = 0.1f;
		offset = QualitySetter.ApplyQuality(offset ); //~32px

		Vector3 newp = _position + new Vector2(Random.Range(-offset, offset), Random.Range(-offset, offset));
		float distance = Vector2.Distance(newp, BIG_VERTEX.transform.position);
		HOTween.To(BIG_VERTEX.transform, (10 * distance)/QualitySetter.ApplyQuality(1), new TweenParms()
			   .Prop("position", newp)
			   .Ease(EaseType.Linear)
			   .OnComplete(MoveAnimation));
	}

	//анимация скейла вершины
	private void ScaleAnimation() {
		float scale = Random.Range(MinVertexScale, 0.8f);//dot-verySmall size 25px, vertex 32px

		float duration = Vector3.Distance(new Vector3(scale, scale,0), _objectForScaling.transform.localScale) * 10/QualitySetter.ApplyQuality(1);

		HOTween.To(_objectForScaling.transform, duration, new TweenParms()
			.Prop("localScale", new Vector3(scale, scale,0))
			.Ease(EaseType.Linear)
			.OnComplete(endlessScaleAnimation));
	}

	//бесконечная пульсация скейла вершины
	private void endlessScaleAnimation() {
		float scale = Random.Range(0.8f, 1f);

		float duration = Vector3.Distance(new Vector3(scale, scale,0), _objectForScaling.transform.localScale) / MathHelpers.PixelsToUnits(10);

		HOTween.To(_objectForScaling.transform, duration, new TweenParms()
			.Prop("localScale", new Vector3(scale, scale,0))
			.Loops(-1, LoopType.Yoyo)
			.Ease(EaseType.Linear));
	}

	/// <summary>
	/// Pops the root from 0.2 to full scale in 0.2 s and then enters the idle state.
	/// </summary>
	public void ShowAfterTransition() {
		StopAllAnimations();
		StopMovingAnimation();
		BIG_VERTEX.transform.localScale = new Vector3(0.2f, 0.2f, 0.2f);
		HOTween.To(BIG_VERTEX.transform, 0.2f, new TweenParms()
			.Prop("localScale", new Vector3(1, 1, 1))
			.Ease(EaseType.EaseInOutQuad)
			.OnComplete(DefaultAnimation));
	}

	/// <summary>
	/// Sets the dot and the digits fully opaque at once, skipping the fade chain of ShowAnimated.
	/// </summary>
	public void ForceShow() {
		StopAllAnimations();
		StopMovingAnimation();
		var dotRenderer = VertexSprite.GetComponent<SpriteRenderer>();
		Color dotColor = dotRenderer.material.color;
		dotRenderer.material.color = new Color(dotColor.r, dotColor.g, dotColor.b, 1);

		_numbers.ForEach(n => {
			var renderer = n.GetComponent<SpriteRenderer>();
			Color cl = renderer.material.color;
			renderer.material.color = new Color(cl.r, cl.g, cl.b, 1);
		});
		DefaultAnimation();
		
	}
	private bool isForSplash = false;

	//анимация появление вершины и ее цифры
	public float ShowAnimated() {
		StopAllAnimations();
		StopMovingAnimation();
		var renderer = VertexSprite.GetComponent<SpriteRenderer>();
		Color cl = renderer.material.color;
		renderer.material.color = new Color(cl.r, cl.g, cl.b, 0);

		// Fades back to the material's colour at full alpha, so a fade-in cut short by another
		// call still ends fully visible.
		HOTween.To(renderer.material, 0.30f, new TweenParms()
		   .Prop("color", new Color(cl.r, cl.g, cl.b, 1))
		   .Ease(EaseType.EaseInOutQuad)
		   .OnComplete(ShowNumberAnimated));

		_numbers.ForEach(n => {
			var r = n.GetComponent<SpriteRenderer>();
			Color c = r.material.color;
			r.material.color = new Color(c.r, c.g, c.b, 0);
		});
		return 0.3f;
	}

	//анимация появление цифры
	private void ShowNumberAnimated(){
		
		if(IsFreeHand){
			DefaultAnimation();
			return;
		}
		bool isFirstTime = true;
		_numbers.ForEach(n => {
			var renderer = n.GetComponent<SpriteRenderer>();
			Color cl = renderer.material.color;
			if (isFirstTime) {
				isFirstTime = false;
				HOTween.To(renderer.material, 0.15f, new TweenParms()
				  .Prop("color", new Color(cl.r, cl.g, cl.b, 1))
				  .Ease(EaseType.EaseInOutQuad)
				  .OnComplete(DefaultAnimation));
			}
			else {
				HOTween.To(renderer.material, 0.15f, new TweenParms()
				  .Prop("color", new Color(cl.r, cl.g, cl.b, 1))
				  .Ease(EaseType.EaseInOutQuad));
			}
		});
	}

	/// <summary>
	/// Fades the digits over 0.25 s and destroys the vertex when the 0.1 s root scale tween ends.
	/// </summary>
	public void HideForTransition() {
		StopAllAnimations();
		StopMovingAnimation();
		transition_hideNumberAnimated();

		HOTween.To(BIG_VERTEX.transform, 0.1f,  new TweenParms()
			.Prop("localScale", new Vector3(1, 1, 1))
			.Ease(EaseType.EaseInOutQuad)
			.OnComplete(this.Destroy));
	}

	//скрытие цифры 
	private void transition_hideNumberAnimated() {
		_numbers.ForEach(n => {
			Color cl = n.renderer.material.color;
			n.renderer.material.color = new Color(cl.r, cl.g, cl.b, 1);
			HOTween.To(n.renderer.material, 0.25f, new TweenParms()
			   .Prop("color", new Color(cl.r, cl.g, cl.b, 0))
			   .Ease(EaseType.Linear));
		});
	}

	//анимация исчезновения вершины с экрана
	private Vector3 removingCenter;
	/// <summary>
	/// Spirals the dot into center and shrinks it. A dot closer than ApplyQuality(1) takes a direct
	/// 0.2 s shrink instead. Otherwise the 20 steps each turn 180/20 = 9 degrees in a random
	/// direction, so the spiral covers half a turn.
	/// </summary>
	public void RunDotRemovingAnimation(Vector3 center) {
		removingCenter = center;
		int n = 20; // amount of animation steps
		int m = 5;  // amount of spiral rounds
		float dir = (Random.Range(0, 100) % 2 == 0 ? 1 : -1); // direction of spiral animation
		float angleAmount = 180.0f * Mathf.Deg2Rad;
		float moveSpeed = QualitySetter.ApplyQuality(10);
		Vector2 prevP = Vector2.zero;
		Vector2 p = new Vector2(this.BIG_VERTEX.transform.position.x - center.x, this.BIG_VERTEX.transform.position.y - center.y);
		// The start angle comes from the dot's position relative to the removal centre, which the
		// spiral turns around.
		p.Normalize();
		float distance = Vector2.Distance(this.BIG_VERTEX.transform.position, center);
		if (distance < QualitySetter.ApplyQuality(1)) {
			float duration = 0.2f;
			float endScale = 0f;
			HOTween.To(this.BIG_VERTEX.transform, duration, new TweenParms()
			   .Prop("position", removingCenter)
			   .Prop("localScale", new Vector3(endScale, endScale, endScale))
			   .Ease(EaseType.Linear)
			   .OnComplete(OnDotRemovingAnimationComplete));
			return;
		}
		// distanceStep here is only a placeholder; it is recomputed at step m - 1 before any
		// shrinking uses it.
		float startAngle = Mathf.Atan2(p.y, p.x); float angleStep = angleAmount / n; float distanceStep = distance / (n - 1);
		float angle = startAngle;
	


		// The id carries ID so the Stop, Pause and Resume methods reach only this vertex's
		// sequence.
		Sequence sequence = new Sequence(new SequenceParms().Id("sequence_RemoveDot" + ID).OnComplete(OnDotRemovingAnimationComplete));
		for (int i = 0; i < n; i++) {
			angle += angleStep * dir;
			float duration = 0;
			Vector3 newp = new Vector3(removingCenter.x + distance * Mathf.Cos(angle), removingCenter.y + distance * Mathf.Sin(angle), 0);
			// Until the first step ends, prevP is zero, so the first segment is measured from the
			// root's current position.
			if (prevP == Vector2.zero) { duration = Vector2.Distance(newp, this.BIG_VERTEX.transform.position); } else { duration = Vector2.Distance(newp, prevP); }
			duration = duration / (moveSpeed);
			// The root scale follows the radius once it drops below one unit. For example, a
			// radius of 0.5 gives scale 0.5, and the final radius of 0 gives scale 0.
			float scale = Mathf.Clamp(distance, 0, 1); // некоторое полезное расстояние, после которого анимация будет продолжаться с постоянным радиусом
			sequence.Append(HOTween.To(this.BIG_VERTEX.transform, duration, new TweenParms()
				.Prop("position", newp)
				.Prop("localScale", new Vector3(scale, scale, scale))
				.Ease(EaseType.Linear)));
			// Radius trace: steps 0 to 4 grow the radius by PixelsToUnits(5) each, except on
			// iPhone where it stays. After step 4 the radius is R and the step becomes R / 14.
			// Steps 5 to 19 then use R, R - R/14, down to R - 14 * R/14 = 0, landing the last
			// point on the centre.
			if (i < m) {
				if(QualitySetter.Is_iPhone()){
					distance = Mathf.Clamp(distance, 0, 100);
				}
				else{
					distance = Mathf.Clamp(distance + MathHelpers.PixelsToUnits(5), 0, 100);
				}
				
				if (i == m - 1) {
					distanceStep = distance / (n - m - 1);
				}
			} else {
				distance = Mathf.Clamp(distance - distanceStep, 0, 100);
			}
			prevP = newp;
			// Speed rises every step, so later, shorter segments also run faster and the spiral
			// accelerates inward.
			moveSpeed += MathHelpers.PixelsToUnits(QualitySetter.ApplyQuality(10));
		}
		sequence.Play();
		
	}

	//прерыание анимаций
	private void StopAllAnimationsForNumber() {
		_numbers.ForEach(n => {
			var tweens = HOTween.GetTweenersByTarget(n.GetComponent<SpriteRenderer>().material, true);
			tweens.ForEach(t => t.Kill());
		});
	}

	//прерыание анимаций
	public void StopMovingAnimation() {
		var tweens = HOTween.GetTweenersByTarget(BIG_VERTEX.transform, true);
		tweens.ForEach(t => t.Kill());
	}

	//прерыание анимаций
	private void StopAllAnimationsForVertexSprite() {
		var tweens = HOTween.GetTweenersByTarget(HighlightVertexSprite.transform, true);
		tweens.ForEach(t => t.Kill());
	}

	//прерыание анимаций
	private void StopAllAnimationsForObjectForScaling() {
		var tweens = HOTween.GetTweenersByTarget(_objectForScaling.transform, true);
		tweens.ForEach(t => t.Kill());
	}

	//прерывание анимации
	public void StopAllAnimations() {

		var sequences = HOTween.GetTweensById("sequence_RemoveAndScaleDot", true);
		sequences.ForEach(t => t.Kill());
		sequences = HOTween.GetTweensById("sequence_RemoveDot" + ID, true);
		sequences.ForEach(t => t.Kill());
		var tweens = HOTween.GetTweenersByTarget(VertexSprite.GetComponent<SpriteRenderer>().material, true);
		tweens.ForEach(t => t.Kill());

		StopAllAnimationsForNumber();
		StopAllAnimationsForVertexSprite();
		StopAllAnimationsForObjectForScaling();
	}

	//пауза для анимаций
	private void PauseAllAnimationsForNumber() {
		_numbers.ForEach(n => {
			var tweens = HOTween.GetTweenersByTarget(n.GetComponent<SpriteRenderer>().material, true);
			tweens.ForEach(t => t.Pause());
		});
	}

	//пауза для анимаций
	public void PauseMovingAnimation() {
		var tweens = HOTween.GetTweenersByTarget(BIG_VERTEX.transform, true);
		tweens.ForEach(t => t.Pause());
	}

	//пауза для анимаций
	private void PauseAllAnimationsForVertexSprite() {
		var tweens = HOTween.GetTweenersByTarget(HighlightVertexSprite.transform, true);
		tweens.ForEach(t => t.Pause());
	}

	//пауза для анимаций
	private void PauseAllAnimationsForObjectForScaling() {
		var tweens = HOTween.GetTweenersByTarget(_objectForScaling.transform, true);
		tweens.ForEach(t => t.Pause());
	}

	//пауза для анимаций
	private void PauseAllAnimations() {

		var sequences = HOTween.GetTweensById("sequence_RemoveAndScaleDot", true);
		sequences.ForEach(t => t.Pause());
		sequences = HOTween.GetTweensById("sequence_RemoveDot" + ID, true);
		sequences.ForEach(t => t.Pause());
		var tweens = HOTween.GetTweenersByTarget(VertexSprite.GetComponent<SpriteRenderer>().material, true);
		tweens.ForEach(t => t.Pause());

		PauseAllAnimationsForNumber();
		PauseAllAnimationsForVertexSprite();
		PauseAllAnimationsForObjectForScaling();
	}

	//резьюм анимаций
	private void ResumeAllAnimationsForNumber() {
		_numbers.ForEach(n => {
			var tweens = HOTween.GetTweenersByTarget(n.GetComponent<SpriteRenderer>().material, true);
			tweens.ForEach(t => t.Play());
		});
	}

	//резьюм анимаций
	public void ResumeMovingAnimation() {
		var tweens = HOTween.GetTweenersByTarget(BIG_VERTEX.transform, true);
		tweens.ForEach(t => t.Play());
	}

	//резьюм анимаций
	private void ResumeAllAnimationsForVertexSprite() {
		var tweens = HOTween.GetTweenersByTarget(HighlightVertexSprite.transform, true);
		tweens.ForEach(t => t.Play());
	}

	//резьюм анимаций
	private void ResumeAllAnimationsForObjectForScaling() {
		var tweens = HOTween.GetTweenersByTarget(_objectForScaling.transform, true);
		tweens.ForEach(t => t.Play());
	}

	//резьюм анимаций
	private void ResumeAllAnimations() {

		var sequences = HOTween.GetTweensById("sequence_RemoveAndScaleDot", true);
		sequences.ForEach(t => t.Play());
		sequences = HOTween.GetTweensById("sequence_RemoveDot" + ID, true);
		sequences.ForEach(t => t.Play());
		var tweens = HOTween.GetTweenersByTarget(VertexSprite.GetComponent<SpriteRenderer>().material, true);
		tweens.ForEach(t => t.Play());

		ResumeAllAnimationsForNumber();
		ResumeAllAnimationsForVertexSprite();
		ResumeAllAnimationsForObjectForScaling();
	}
	#endregion

	#region game states
	//переводим точку в состояние полного соединения
	public void ShowCompleteState() {
		if (IsCompleteState) { return; }
		IsCompleteState = true;
		StopAllAnimations();
		complete_hideNumberAnimated();
		complete_hideSpriteAnimated();
	}

	//скрытие числа
	private void complete_hideNumberAnimated() {
		_numbers.ForEach(n => {
			Color cl = n.renderer.material.color;
			n.renderer.material.color = new Color(cl.r, cl.g, cl.b, 1);
			HOTween.To(n.renderer.material, 0.075f, new TweenParms()
			   .Prop("color", new Color(cl.r, cl.g, cl.b, 0))
			   .Ease(EaseType.Linear));
		});
	}

	//палется маскимальный скайл вершины
	private void complete_hideSpriteAnimated() {
		HOTween.To(_objectForScaling.transform, 0.15f, new TweenParms()
			.Prop("localScale", new Vector3(0.2f, 0.2f, 0))
			.Ease(EaseType.EaseInCirc)
			.OnComplete(complete_showHighlightSprite));
	}

	//ставятся начальные параметры спрайта для точки в состоянии скорейшего выполнения игры
	private void complete_showHighlightSprite() {
		HOTween.To(_objectForScaling.transform, 0.15f, new TweenParms()
			.Prop("localScale", new Vector3(0.5f, 0.5f, 0))
			.Ease(EaseType.Linear)
			.OnComplete(ScaleAnimation));
		HighlightVertexSprite.GetComponent<SpriteRenderer>().enabled = true;
	}

	//переводим точку в состояние восстановления
	public void RestoreNumber() {
		StopAllAnimations();
		if(!IsFreeHand){

			IsCompleteState = false;
			//hide number
			if (_currentShowedNumber != 0) {
				restore_hideNumberAnimated();
			}
			else {
				_numbers.ForEach(n => {
					Color cl = n.renderer.material.color;
					n.renderer.material.color = new Color(cl.r, cl.g, cl.b, 1);
				});
			}
		}

		restore_showNormalSprite();
	}

	//скрытие цифры
	private void restore_hideNumberAnimated() {
		_numbers.ForEach(n => {
			Color cl = n.renderer.material.color;
			n.renderer.material.color = new Color(cl.r, cl.g, cl.b, 1);
			HOTween.To(n.renderer.material, 0.045f, new TweenParms()
			   .Prop("color", new Color(cl.r, cl.g, cl.b, 0))
			   .Ease(EaseType.Linear));
		});
	}

	//палется маскимальный скайл вершины
	private void restore_hideSpriteAnimated() {
		HOTween.To(_objectForScaling.transform, 0.15f, new TweenParms()
			.Prop("localScale", new Vector3(0.2f, 0.2f, 0f))
			.Ease(EaseType.EaseInCirc)
			.OnComplete(restore_showNormalSprite));
	}

	//ставятся начальные параметры спрайта для точки в состоянии скорейшего выполнения игры (продолжаем игру)
	private void restore_showNormalSprite() {
		IsCompleteState = false;
		HighlightVertexSprite.GetComponent<SpriteRenderer>().enabled = IsFirstNumber;

		if (_pulse != null) {
			_pulse.GetComponent<Animator>().SetBool("StopPulseAnimation", false);
		}

		float scale = Random.Range(MinVertexScale, 1f);//dot-verySmall size 25px, vertex 32px
		
		HOTween.To(_objectForScaling.transform, 0.15f, new TweenParms()
			.Prop("localScale", new Vector3(scale, scale,0))
			.Ease(EaseType.Linear));

		restore_onNumberHided();
	}

	
	//колбэк - цифра скрыта
	private void restore_onNumberHided() {
		if (_currentShowedNumber != 0) {
			_currentShowedNumber = 0;
			SetNumber(_indices[_currentShowedNumber],IsFirstNumber);			
			restore_showNumberAnimated();
		}
	}
	//анимирование появления цифры
	private void restore_showNumberAnimated() {
		_numbers.ForEach(n => {
			Color cl = n.renderer.material.color;
			n.renderer.material.color = new Color(cl.r, cl.g, cl.b, 0);
			HOTween.To(n.renderer.material, 0.045f, new TweenParms()
			   .Prop("color", new Color(cl.r, cl.g, cl.b, 1))
			   .Delay(0.02f + 0.01f)
			   .Ease(EaseType.Linear)
			   .OnComplete(ScaleAnimation));
		});
	}


	//деремся на следующую цифру
	public void ShowNextNumber() {

		if (_pulse != null) {
			_pulse.GetComponent<Animator>().SetBool("StopPulseAnimation", true);
		}
		StopAllAnimations();
		if (_indices.Count - 1 > _currentShowedNumber) {
			next_hideNumberAnimated();
			next_hideSpriteAnimated();
		}
		else {
			ShowCompleteState();
		}
	}

	//скрытие цифры
	private void next_hideNumberAnimated() {
		_numbers.ForEach(n => {
			Color cl = n.renderer.material.color;
			n.renderer.material.color = new Color(cl.r, cl.g, cl.b, 1);
			HOTween.To(n.renderer.material, 0.09f , new TweenParms()
			   .Prop("color", new Color(cl.r, cl.g, cl.b, 0))
			   .Ease(EaseType.Linear));
		});
	}

	//скрытие вершины
	private void next_hideSpriteAnimated() {
		HOTween.To(_objectForScaling.transform, 0.15f, new TweenParms()
			.Prop("localScale", new Vector3(0.2f, 0.2f, 0))
			.Ease(EaseType.EaseInCirc)
			.OnComplete(next_showHighlightDot));
	}

	//ставятся начальные параметры спрайта для точки в состоянии обновления цифры
	private void next_showHighlightDot() {
		HighlightVertexSprite.GetComponent<SpriteRenderer>().enabled = true;
		HOTween.To(_objectForScaling.transform, 0.15f, new TweenParms()
			.Prop("localScale", new Vector3(MinVertexScale, MinVertexScale, 0))
			.Ease(EaseType.EaseOutCirc)
			.OnComplete(next_showNormalSpriteState));
	}

	//скрытие спрайта
	private void next_showNormalSpriteState() {
		HOTween.To(_objectForScaling.transform, 0.15f, new TweenParms()
			.Prop("localScale", new Vector3(0.2f, 0.2f, 0))
			.Ease(EaseType.EaseInCirc)
			.OnComplete(next_showNormalDot));
	}

	//ставятся начальные параметры спрайта для следующей точки
	private void next_showNormalDot() {
		HighlightVertexSprite.GetComponent<SpriteRenderer>().enabled = false;
		float scale = Random.Range(MinVertexScale, 1f);//dot-verySmall size 25px, vertex 32px
		HOTween.To(_objectForScaling.transform, 0.15f, new TweenParms()
			.Prop("localScale", new Vector3(scale, scale,0))
			.Ease(EaseType.EaseOutCirc));
		next_showNextNumber();
	}

	//деремся на следующую цифру
	private void next_showNextNumber() {
		// The index is raised before use; ShowNextNumber's bounds check keeps it within _indices.
		_currentShowedNumber++;
		// Later numbers always use the plain digit sprites, even on the first-number vertex.
		SetNumber(_indices[_currentShowedNumber],false);
		next_showNumberAnimated();
	}

	//анимация появления цифры
	private void next_showNumberAnimated() {
		_numbers.ForEach(n => {
			Color cl = n.renderer.material.color;
			n.renderer.material.color = new Color(cl.r, cl.g, cl.b, 0);
			HOTween.To(n.renderer.material, 0.09f, new TweenParms()
			   .Prop("color", new Color(cl.r, cl.g, cl.b, 1))
			   .Delay(0.02f + 0.04f)
			   .Ease(EaseType.Linear)
			   .OnComplete(ScaleAnimation));
		});
	}
	


	//Состояние нормальности вершин
	public void ShowNormalState() {
		StopAllAnimations();
		IsCompleteState = false;
		normal_hideNumberAnimated();
		normal_hideSpriteAnimated();
	}

	//скрытие цифры
	private void normal_hideNumberAnimated() {
		_numbers.ForEach(n => {
			Color cl = n.renderer.material.color;
			n.renderer.material.color = new Color(cl.r, cl.g, cl.b, 1);
			HOTween.To(n.renderer.material, 0.045f, new TweenParms()
			   .Prop("color", new Color(cl.r, cl.g, cl.b, 0))
			   .Ease(EaseType.Linear));
		});
	}

	//скрытие вершины
	private void normal_hideSpriteAnimated() {
		HOTween.To(_objectForScaling.transform, 0.15f, new TweenParms()
			.Prop("localScale", new Vector3(0.2f, 0.2f, 0))
			.Ease(EaseType.EaseInCirc)
			.OnComplete(normal_showSpriteAnimated));
	}

	//ставятся начальные параметры спрайта для обычной точки
	private void normal_showSpriteAnimated() {
		// The first-number vertex keeps its highlight in the normal state.
		if (!IsFirstNumber) {
			HighlightVertexSprite.GetComponent<SpriteRenderer>().enabled = false;
		}
		float scale = Random.Range(MinVertexScale, 1f);//dot-verySmall size 25px, vertex 32px
		HOTween.To(_objectForScaling.transform, 0.15f, new TweenParms()
			.Prop("localScale", new Vector3(scale , scale ,0))
			.Ease(EaseType.EaseOutCirc));
		normal_showAndRestoreNumber();
	}

	//анимация появления цифры
	private void normal_showAndRestoreNumber() {
		// Free-hand vertices keep no digits, so nothing is rebuilt here.
		if (IsFreeHand) {return;}
		_currentShowedNumber = 0;
		SetNumber(_indices[_currentShowedNumber],IsFirstNumber);
		normal_showNumberAnimated();
	}

	//анимация появления цифры
	private void normal_showNumberAnimated() {
		_numbers.ForEach(n => {
			Color cl = n.renderer.material.color;
			n.renderer.material.color = new Color(cl.r,cl.g, cl.b, 0);

			HOTween.To(n.renderer.material, 0.045f , new TweenParms()
			   .Prop("color", new Color(cl.r, cl.g, cl.b, 1))
			   .Delay(0.02f + 0.01f)
			   .Ease(EaseType.Linear )
			   .OnComplete(ScaleAnimation));
		});
	}
	#endregion
}
