/*
 * Runs the monster preview scene: it shows the chosen gallery monster, plays background music and
 * manages a close button that returns to the gallery. Start hooks the drop-down menu's show and
 * hide events and sets up the close button, and the first Update fades the button in. While the
 * drop-down opens, the button is hidden at once; when it hides, the button fades back in after the
 * drop-down's Duration. Scene transitions call the two OnTransition methods, which spawn the
 * monster and later stop the music and sounds.
 */
using UnityEngine;
using Holoville.HOTween;

public class MonsterShowingController : MonoBehaviour
{
	public GameObject MonsterPrefab;
	public GameObject WhiteDustPrefab;
	public GameObject ButtonClose;
	public AudioClip MainDark;
	public AudioClip MainHappy;
	public AudioClip ButtonClick;
	
	private GameMonster _monster;
	private DropDownMenu _dropDownMenu;
	private KitsuneButton _button;

	/// <summary>
	/// Makes ShowButton run once, on the first Update after Start.
	/// </summary>
	private bool _isFirstUpdate = true;

	void Start ()
	{
		_dropDownMenu = FindObjectOfType(typeof(DropDownMenu)) as DropDownMenu;
		if (_dropDownMenu != null)
		{
			_dropDownMenu.OnDropDownShowing += OnDropDownShowingEvent;
			_dropDownMenu.OnDropDownHiding += OnDropDownHididngEvent;
		}

		Sprite cancelButtonSprite = TPSpritePool.Instance["monsterPreview_close.png"];
		_button = ButtonClose.GetComponent<KitsuneButton>();
		_button.NormalSprite = cancelButtonSprite;
		_button.ActiveSprite = cancelButtonSprite;
		_button.OnClick += OnCancelButonClicked;

		if (QualitySetter.iPhone5()) 
			ButtonClose.GetComponent<RelativePosition> ().Position = new Vector2 (-0.16f, 0.06f);
	}

	void Update()
	{
		if (_isFirstUpdate)
		{
			_isFirstUpdate = false;
			ShowButton();
		}
	}

	private void OnCancelButonClicked(KitsuneButton b)
	{
		Singleton<AudioController>.Instance.PlayAudioClip (ButtonClick);
		// Removes only the KitsuneButton component; the sprite is then hidden through the
		// drop-down showing handler before the gallery transition starts.
		Destroy(b);
		OnDropDownShowingEvent ();
		Singleton<TransitionController>.Instance.TransitionToGalleryScene();
	}

	void OnDestroy()
	{
		if (_dropDownMenu != null)
		{
			_dropDownMenu.OnDropDownShowing -= OnDropDownShowingEvent;
			_dropDownMenu.OnDropDownHiding -= OnDropDownHididngEvent;
		}
	}

	public void ShowButton()
	{
		SpriteRenderer spriteRenderer = ButtonClose.GetComponent<SpriteRenderer>();
		if (spriteRenderer != null)
		{
			HOTween.Kill(spriteRenderer);
			Color color = _button.NormalColor;
			color.a = 1f;
			HOTween.To(spriteRenderer, 2f, new TweenParms().Prop("color", color).Ease(EaseType.EaseInOutQuad).OnComplete(SetTrueColorAlpha));
		}
	}

	/// <summary>
	/// Stores alpha 1 in the button's normal and active colors, so later reads of NormalColor start
	/// from an opaque color.
	/// </summary>
	private void SetTrueColorAlpha()
	{
		_button.NormalColor = new Color(_button.NormalColor.r, _button.NormalColor.g, _button.NormalColor.b, 1f);
		_button.ActiveColor = new Color(_button.ActiveColor.r, _button.ActiveColor.g, _button.ActiveColor.b, 1f);
	}
	
	private void OnDropDownShowingEvent()
	{
		SpriteRenderer spriteRenderer = ButtonClose.GetComponent<SpriteRenderer>();
		if (spriteRenderer != null)
		{
			HOTween.Kill(spriteRenderer);
			Color color = _button.NormalColor;
			color.a = 0f;
			spriteRenderer.color = color;
		}
	}

	private void OnDropDownHididngEvent()
	{
		SpriteRenderer spriteRenderer = ButtonClose.GetComponent<SpriteRenderer>();
		if (spriteRenderer != null)
		{
			HOTween.Kill(spriteRenderer);
			Color color = _button.NormalColor;
			color.a = 1f;
			// The 0.2 s fade starts only after the drop-down's Duration has passed.
			HOTween.To(spriteRenderer, 0.2f, new TweenParms().Prop("color", color).Delay(_dropDownMenu.Duration).Ease(EaseType.EaseInOutQuad));
		}
	}

	public void OnTransitionToMonsterShowSceneEnded(int monsterIndex, bool shouldPlayBgMusic = true)
	{
		ShowMonster(monsterIndex);
		if(shouldPlayBgMusic)
		{
			if (MenuData.Instance.IsGameCompleted) Singleton<AudioController>.Instance.PlayBackgroundMusic(MainHappy, 1f, 0.35f, 0f);
			else Singleton<AudioController>.Instance.PlayBackgroundMusic(MainDark, 1f, 0.35f, 0f);
		}
	}
	
	public void OnTransitionFromMonsterShowSceneStarted(bool shouldStopBackgroundMusic = true)
	{
		if (shouldStopBackgroundMusic)
		{
			Singleton<AudioController>.Instance.StopBackgroundMusic ();
			// _monster is set only in ShowMonster, so stopping sounds expects the monster to have
			// been shown first.
			_monster.StopSounds ();
		}
	}

	private void ShowMonster(int galleryMonsterID)	
	{
		// An unknown gallery id throws inside this conversion.
		int monsterID = MonstersLevelsInfo.GameMonsterIDBasedOnGalleryID(galleryMonsterID);
		var monsterGO = (GameObject) Instantiate(MonsterPrefab);
		_monster = monsterGO.GetComponent<GameMonster>();
		_monster.Init(monsterID);
		// The monster becomes visible only once it reports that it has loaded.
		_monster.Event_OnMonsterLoaded += 
			(s,e) => { _monster.ShowMonster(); };
	}

	public WaitForSeconds HideMonster()
    {
		_monster.HideAnimated();
		_monster.StopSounds();
		Instantiate(WhiteDustPrefab);
		// Callers yield this to wait one second while the hide animation and dust effect play.
		return new WaitForSeconds(1f);
	}
}
