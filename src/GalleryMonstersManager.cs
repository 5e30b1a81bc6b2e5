/*
 * Builds the gallery of monsters from a JSON layout in streaming assets, then handles taps, sounds
 * and repaint animations for them. Initialize picks the layout file and starts the downloadFile
 * coroutine. That coroutine parses the text and calls CreateMonsters, which instantiates one
 * prefab per line of each layer, wires their events and repaints those whose levels are already
 * finished. UpdateMonsters later repaints monsters for just-completed levels, and the shared
 * CountOfMonsterToRepaint lets the repaint handler tell when that batch is done.
 * IsMonstersShowingAllowed gates On_TouchStart, which plays a tapped monster's animation and
 * sound.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

public class GalleryMonstersManager : MonoBehaviour 
{
	public GameObject MagicPrefab;

	
	//variables
	
	private bool IsMonstersShowingAllowed;

	//cached variables
	private JSONObject 				JSONFile				=	null;

	public GameObject 	Monster_iPad2x;
	public GameObject 	Monster_iPad;
	public GameObject 	Monster_iPhone2x;

	/// <summary>
	/// Filled by Initialize from CamerasController numbers 4, 6, 9, 11, 13 and 15, in that order;
	/// CreateMonsters hands them to monsters by layer.
	/// </summary>
	private PerspectiveCameraController Camera1							=	null;
	private PerspectiveCameraController Camera2							=	null;
	private PerspectiveCameraController Camera3							=	null;
	private PerspectiveCameraController Camera4							=	null;
	private PerspectiveCameraController Camera5							=	null;
	private PerspectiveCameraController Camera6							=	null;
	
	public bool IsAdultVersion;

	/// <summary>
	/// One entry per instantiated monster, in JSON iteration order; this order decides which
	/// monster wins an overlapping tap and sets each monster's repaint delay in UpdateMonsters.
	/// </summary>
	private List<GalleryMonster> _monsters = new List<GalleryMonster>();
	
	//background sounds
	public AudioClip ReleasingMonsterSound;
	
	
	//monsters sounds
	public AudioClip BagleSound;
	public AudioClip BatSound;
	public AudioClip CatSound;
	public AudioClip MiniUSound;
	public AudioClip NutSound;
	public AudioClip OctopusFrogSound;
	public AudioClip OvalSound;
	public AudioClip SunSound;
	public AudioClip BirdSound;
	public AudioClip DolphinSound;
	public AudioClip MonkeySound;
	public AudioClip RabbitSound;
	public AudioClip SphereSound;
	
	public System.EventHandler Event_ShouldShowBigMonster;
	public bool IsLightGallery;

	public System.EventHandler Event_GameCompleted;
	public System.EventHandler Event_AllMonstersDownloaded;
	/// <summary>
	/// Repaints still pending from the latest UpdateMonsters call; every Event_MonsterRepainted
	/// handler decrements it.
	/// </summary>
	private int CountOfMonsterToRepaint;
	public System.EventHandler Event_AllNeededMonstersRepainted;

	
	/// <summary>
	/// Registers every monster clip and the releasing sound with AudioController and sets the
	/// monster clips to volume 0.1. The releasing sound is also added to the muted list and keeps
	/// its own volume. OnDestroy removes the same clips.
	/// </summary>
	void Start()
	{
		//add audioclips
		Singleton<AudioController>.Instance.AddAudioClip(BagleSound, string.Empty, false);
		Singleton<AudioController>.Instance.AddAudioClip(BatSound, string.Empty, false);
		Singleton<AudioController>.Instance.AddAudioClip(CatSound, string.Empty, false);
		Singleton<AudioController>.Instance.AddAudioClip(MiniUSound, string.Empty, false);
		Singleton<AudioController>.Instance.AddAudioClip(NutSound, string.Empty, false);
		Singleton<AudioController>.Instance.AddAudioClip(OctopusFrogSound, string.Empty, false);
		Singleton<AudioController>.Instance.AddAudioClip(OvalSound, string.Empty, false);
		Singleton<AudioController>.Instance.AddAudioClip(SunSound, string.Empty, false);
		Singleton<AudioController>.Instance.AddAudioClip(BirdSound, string.Empty, false);
		Singleton<AudioController>.Instance.AddAudioClip(DolphinSound, string.Empty, false);
		Singleton<AudioController>.Instance.AddAudioClip(MonkeySound, string.Empty, false);
		Singleton<AudioController>.Instance.AddAudioClip(RabbitSound, string.Empty, false);
		Singleton<AudioController>.Instance.AddAudioClip(SphereSound, string.Empty, false);
		Singleton<AudioController>.Instance.AddAudioClip(ReleasingMonsterSound, string.Empty, false);
		Singleton<AudioController>.Instance.AddToMuted(ReleasingMonsterSound);
		
		//set volumes
		float vol = 0.1f;
		Singleton<AudioController>.Instance.SetVolume(BagleSound, vol);
		Singleton<AudioController>.Instance.SetVolume(BatSound, vol);
		Singleton<AudioController>.Instance.SetVolume(CatSound, vol);
		Singleton<AudioController>.Instance.SetVolume(MiniUSound, vol);
		Singleton<AudioController>.Instance.SetVolume(NutSound, vol);
		Singleton<AudioController>.Instance.SetVolume(OctopusFrogSound, vol);
		Singleton<AudioController>.Instance.SetVolume(OvalSound, vol);
		Singleton<AudioController>.Instance.SetVolume(SunSound, vol);
		Singleton<AudioController>.Instance.SetVolume(BirdSound, vol);
		Singleton<AudioController>.Instance.SetVolume(DolphinSound, vol);
		Singleton<AudioController>.Instance.SetVolume(MonkeySound, vol);
		Singleton<AudioController>.Instance.SetVolume(RabbitSound, vol);
		Singleton<AudioController>.Instance.SetVolume(SphereSound, vol);
		
	}
	
	/// <summary>
	/// Layout file choice: the children layout by default, its iPhone5 variant at that quality
	/// level, and the adult layout whenever IsAdultVersion is set, overriding both. Cameras are
	/// fetched here, before the coroutine builds any monster, so they are in place when
	/// CreateMonsters hands them out.
	/// </summary>
	public void Initialize(bool isLightGallery = false)
	{
		IsLightGallery = isLightGallery;
		Camera1								=	Singleton<CamerasController>.Instance.GetCameraByNumber(4);
		Camera2								=	Singleton<CamerasController>.Instance.GetCameraByNumber(6);
		Camera3								=	Singleton<CamerasController>.Instance.GetCameraByNumber(9);
		Camera4								=	Singleton<CamerasController>.Instance.GetCameraByNumber(11);
		Camera5								=	Singleton<CamerasController>.Instance.GetCameraByNumber(13);
		Camera6								=	Singleton<CamerasController>.Instance.GetCameraByNumber(15);


		string filePath						=	"galleryMonsters_children.json";

		if (QualitySetter.CurrentQualityLevel == QualitySetter.QualityLevelIphone5)
		{
			filePath 							=	"galleryMonsters_children_iPhone5.json";
		}
		
		if (IsAdultVersion)
		{
			filePath							=	"galleryMonsters.json";
		}
		

		string dataPath 					= 	System.IO.Path.Combine(Application.streamingAssetsPath , filePath);

		// Monsters are built only after the file loads, in a later frame, not within this call.
		StartCoroutine("downloadFile", dataPath);
		
	}
	
	IEnumerator downloadFile(string url)
	{
		// Plain file-system paths get a file scheme so WWW can read them; URLs that already carry
		// a scheme are used as they are.
		if (!url.Contains("://"))
		{
			url                                 =   "File://" + url;
		}
		
		WWW myW 								= 	new WWW(url);
		
		yield return myW;
		
		string jsonString						=	myW.text;
		
		JSONFile								=	new JSONObject(jsonString);
		
		// Runs once the text is parsed; JSONFile must hold a "Layers" object for CreateMonsters to
		// read.
		OnAllSpritesLoaded();
		
		yield return 0;
	}
	
	public void 	OnAllSpritesLoaded()
	{
		CreateMonsters();
	}
	
	private void CreateMonsters()
	{
		// Expected shape: Layers maps layer-number keys to objects whose keys are line numbers;
		// both kinds of key must parse as integers or Convert.ToInt32 throws.
		JSONObject layersDescription = JSONFile["Layers"];
		
		// Each created monster gets a zIndex 20 lower than the one before, in iteration order:
		// 600, 580, 560 and so on.
		int zIndex = 600;
		
		//fill all available monsters in Layers
		foreach (string layer in layersDescription.keys)
		{
			JSONObject layerDictionary = layersDescription[layer];
			
			int layerNumber = System.Convert.ToInt32(layer);
			
			foreach (string lineNumber in layerDictionary.keys)
			{
				int line = System.Convert.ToInt32(lineNumber);
				
				JSONObject lineDescription = layersDescription[layer][lineNumber];
				
				GameObject monsterObject 		= 	null;
				GameObject monsterPrefab 		= 	null;
				
				#region choose prefab
				
				// The prefab follows the active quality level's name: all three iPhone levels
				// share Monster_iPhone2x, while ipad and ipad-retina use their own prefabs.
				switch (QualitySettings.names[QualitySettings.GetQualityLevel()])
				{
				case "iphone" :
				{

					
					monsterPrefab				=   Monster_iPhone2x;

					
					break;
				}
				case "iphone-retina" :
				{

					monsterPrefab				=   Monster_iPhone2x;

					
					break;
				}
				case "iphone5" :
				
				{
					monsterPrefab				=   Monster_iPhone2x;
					
					
					break;
				}
				case "ipad" :
				{

					monsterPrefab				=   Monster_iPad;

					
					break;
				}
				case "ipad-retina" :
				{

					monsterPrefab				=   Monster_iPad2x;
					
					break;
				}
				default :
				{

					break;
				}
				}
				
				#endregion
				
				monsterObject = (GameObject)Instantiate(monsterPrefab);
				
				GalleryMonster monster 			= 	monsterObject.GetComponent<GalleryMonster>();
				
				int monsterID					=	(layerNumber + line) * (layerNumber + line + 1) / 2 + line;
				
				monster.Init(lineDescription, zIndex, monsterID);
				
				zIndex		-=	20;
				
				#region setting camera
				
				// Higher layer numbers get lower-numbered cameras: layer 1 uses Camera6 (camera
				// 15) and layer 6 uses Camera1 (camera 4). Any other layer number leaves
				// CameraController unset.
				switch (layerNumber)
				{
				case 1 :
				{
					monster.CameraController       		= Camera6;
					break;
				}
				case 2 :
				{
					monster.CameraController            = Camera5;
					break;
				}
				case 3 :
				{
					monster.CameraController            = Camera4;
					break;
				}
				case 4 :
				{
					monster.CameraController            = Camera3;
					break;
				}
				case 5 :
				{
					monster.CameraController            = Camera2;
					break;
				}
				case 6 :
				{
					monster.CameraController       		= Camera1;
					break;
				}
					
				default:
					break;
				}
				
				#endregion
				
				// Besides the batch count, every repaint marks the monster's level as finished; if
				// that completes the game, Event_GameCompleted is raised, otherwise taps are
				// allowed again.
				monster.Event_MonsterRepainted +=	
					delegate(object s, System.EventArgs e) 
					{
					
					// CountOfMonsterToRepaint is set in UpdateMonsters. Music comes back up to 0.2,
					// and listeners are told, only when the last monster in that batch has finished
					// repainting.
					CountOfMonsterToRepaint--;
					
					if (CountOfMonsterToRepaint == 0)
					{
						Singleton<AudioController>.Instance.SetBackgroundMusicVolume(0.2f);
						if (Event_AllNeededMonstersRepainted != null)
						{
							Event_AllNeededMonstersRepainted(this, null);
						}
					}
					
					
					int levelID	=	MonstersLevelsInfo.LevelID(((GalleryMonster)s).ID);
					Singleton<MenuData>.Instance.MarkLevelAsFinished(levelID, true);
					
					if (Singleton<MenuData>.Instance.IsGameCompleted)
					{
						if (Event_GameCompleted != null)
						{
							Event_GameCompleted(this, null);
						}
					}
					else
					{

						IsMonstersShowingAllowed						=	true;
					}
				};
				
				// A monster's request to be shown large is passed to listeners first, then the
				// transition to its show animation starts with its ID.
				monster.Event_ShowBigMonster +=	
					delegate(object s, System.EventArgs e) 
				{
					if (Event_ShouldShowBigMonster != null)
					{
						Event_ShouldShowBigMonster(this, null);
					}
					
					int id = ((GalleryMonster)s).ID;

					Singleton<TransitionController>.Instance.TransitionToMonsterShowAnimation(id);
				};
				

				
				monsterObject.transform.parent						=	transform;
				
				_monsters.Add(monster);
			}
		}
		
		// The only place the tap handler is subscribed; once On_TouchStart removes itself, nothing
		// in this class adds it back.
		EasyTouch.On_TouchStart += new EasyTouch.TouchStartHandler (On_TouchStart);
		
		if (Event_AllMonstersDownloaded != null)
		{
			Event_AllMonstersDownloaded(this, null);
		}
		
		// Each monster is checked against every finished level mapped to a gallery ID and
		// repainted at most once, stopping at the first match; the light gallery uses the plain
		// forced repaint.
		List<int> FinishedLevels			=	Singleton<MenuData>.Instance.FinishedLevels();
		
		_monsters.ForEach(delegate(GalleryMonster m) 
		                  {
			for (int i = 0; i < FinishedLevels.Count; i++)
			{
				int galleryMonsterID			=	MonstersLevelsInfo.GalleryMonsterID(FinishedLevels[i]);
				
				if (galleryMonsterID == m.ID)
				{
					if (IsLightGallery)
					{
						m.ForceRepaintMonster();
					}
					else
					{
						m.ForceRepaintMonsterBeforeCongratulationsScreen();
					}
					
					break;
				}
				
			}
		});
	}
	
	public void EnableMonsterShowing()
	{
		IsMonstersShowingAllowed		=	true;
	}
	
	public void DisableMonsterShowing()
	{
		IsMonstersShowingAllowed		=	false;
	}
	
	DropDownMenu _dropDownMenu			=	null;

	#region On_TouchStart

	/// <summary>
	/// Ignores taps while showing is disallowed, while the drop-down menu is interacting, or when
	/// the touch falls on its menu button. The touch is converted from pixels to units in the
	/// centered system so it can be compared with SpriteBounds.
	/// </summary>
	public void On_TouchStart (Gesture gesture) 
	{
		if (!IsMonstersShowingAllowed)
			return;
		
		Vector3 cameraTouchPosition		=	MathHelpers.ToCenterCoordinateSystem(MathHelpers.Vector2PixelsToUnits(gesture.position));

		if (_dropDownMenu == null)
		{
			// Looked up by tag on the first allowed touch and cached for later ones.
			_dropDownMenu					=	GameObject.FindGameObjectWithTag("Drop Down Menu").GetComponent<DropDownMenu>();;
		}

		Bounds menuButtonBounds					=	_dropDownMenu.MenuButtonBounds;

		if (_dropDownMenu.IsInteracting() || menuButtonBounds.Contains(cameraTouchPosition))
		{
			return;
		}

		foreach (GalleryMonster monster in _monsters)
		{
			// Only the first monster in _monsters whose bounds contain the touch reacts.
			if (monster.SpriteBounds.Contains(cameraTouchPosition))
			{

				// Tapping a monster that reports IsNormal stops all further tap handling by this
				// manager.
				if (monster.IsNormal)
				{
					EasyTouch.On_TouchStart 	-= 	On_TouchStart;
				}

				monster.TapAnimation();

				// The clip restarts at 0.1 with any running fade stopped, then fades to silence
				// over its own length.
				AudioClip monsterClip		=	GetAudioClipByName(monster.MonsterSoundName);
				
				//setting volume
				Singleton<AudioController>.Instance.SetVolume(monsterClip, 0.1f);
				
				//stop fading
				Singleton<AudioController>.Instance.VolumeStopFade(monsterClip);
				
				//play sound
				Singleton<AudioController>.Instance.PlayAudioClip(monsterClip);
				
				//fade sound
				Singleton<AudioController>.Instance.VolumeFadeTo(monsterClip, 0.0f, monsterClip.length, false);
				
				break;
			}
		}
	}

	#endregion

	/// <summary>
	/// Maps a monster's sound name to the matching clip field; unknown names give null.
	/// </summary>
	private AudioClip GetAudioClipByName(string name)
	{
		if (name == "BagleSound")
			return	BagleSound;
		if (name == "BatSound")
			return	BatSound;
		if (name == "CatSound")
			return	CatSound;
		if( name == "MiniUSound")
			return	MiniUSound;
		if (name == "NutSound")
			return	NutSound;
		if (name == "OctopusFrogSound")
			return	OctopusFrogSound;
		if (name == "OvalSound")
			return	OvalSound;
		if (name == "SunSound")
			return	SunSound;
		if (name == "BirdSound")
			return	BirdSound;
		if (name == "DolphinSound")
			return	DolphinSound;
		if (name == "MonkeySound")
			return	MonkeySound;
		if (name == "RabbitSound")
			return	RabbitSound;
		if (name == "SphereSound")
			return	SphereSound;

		return null;
	}
	
	private void 	ShowMonsters()
	{
        _monsters.ForEach(delegate(GalleryMonster m) 
						  {
						  m.Show();
						  });
	}
	
	private void 	HideMonsters()
	{
        _monsters.ForEach(delegate
		                  (GalleryMonster m) 
						  {
						  m.Hide();
						  });
	}
	
	#region update gallery
	
	/// <summary>
	/// Repaints the monsters of levels just completed. With none, listeners are told at once;
	/// otherwise music is lowered to 0.05 and taps are blocked until the repaint handler counts the
	/// batch down.
	/// </summary>
	public void 	UpdateMonsters()
	{
		
		List<int>	latest							=	Singleton<MenuData>.Instance.JustCompletedLevels();	
		
		CountOfMonsterToRepaint						=	latest.Count;
		
		if (latest.Count > 0)
		{
			Singleton<AudioController>.Instance.SetBackgroundMusicVolume(0.05f);
			
			IsMonstersShowingAllowed				=	false;
		}
		else
		{
			if (Event_AllNeededMonstersRepainted != null)
			{
				Event_AllNeededMonstersRepainted(this, null);
			}
		}
		
		latest.ForEach(delegate(int l) 
		               {
			int id						=	MonstersLevelsInfo.GalleryMonsterID(l);
			
			for (int i= 0; i < _monsters.Count; i++)
			{
				GalleryMonster m		=	_monsters[i];
				
				if (m.ID == id)
				{
					// The delay uses the monster's index in _monsters, not its place in latest:
					// the monster at index 3 starts after 0.3 seconds, with its releasing sound on
					// the same delay unless audio is muted.
					m.RepaintingAnimationWithDelay(i * 0.1f);

					if (!Singleton<AudioController>.Instance.IsMuted())
					{
						Singleton<AudioController>.Instance.PlayClipAfterDelay(ReleasingMonsterSound, i * 0.1f);
					}
					break;
				}
			}
		});
		
	}
	
	public void HideMonsterHighlight()
	{
		_monsters.ForEach(delegate(GalleryMonster m) 
		                  {
			m.HideHighlight();
		});
	}
	
	#endregion
	
	public List<Vector3> MonstersPositions()
	{
		List<Vector3> result							=	new List<Vector3>();
		
		_monsters.ForEach(delegate(GalleryMonster m) 
		                  {
			result.Add(m.Position);
		});
		
		return result;
	}
	
	public void RunMonstersAnimation()
	{
		_monsters.ForEach(delegate(GalleryMonster m)
		                 {
			m.DefaultAnimation();
		});
	}
	
	/// <summary>
	/// Also stops the releasing sound and fades its volume to zero over half a second.
	/// </summary>
	public void StopDefaultAnimation()
	{
		_monsters.ForEach(delegate(GalleryMonster m)
		                 {
			m.StopDefaultAnimation();
		});
		
		Singleton<AudioController>.Instance.StopAudioClip(ReleasingMonsterSound);
		
		Singleton<AudioController>.Instance.VolumeFadeTo(ReleasingMonsterSound, 0, 0.5f);
	}
	
	#region OnDestroy
	
	/// <summary>
	/// Clips are removed only while AudioController still exists; the tap handler is unsubscribed
	/// either way.
	/// </summary>
	void OnDestroy()
	{


		if (Singleton<AudioController>.Instance != null)
		{
			Singleton<AudioController>.Instance.RemoveClip(BagleSound);
			Singleton<AudioController>.Instance.RemoveClip(BatSound);
			Singleton<AudioController>.Instance.RemoveClip(CatSound);
			Singleton<AudioController>.Instance.RemoveClip(MiniUSound);
			Singleton<AudioController>.Instance.RemoveClip(NutSound);
			Singleton<AudioController>.Instance.RemoveClip(OctopusFrogSound);
			Singleton<AudioController>.Instance.RemoveClip(OvalSound);
			Singleton<AudioController>.Instance.RemoveClip(SunSound);
			Singleton<AudioController>.Instance.RemoveClip(BirdSound);
			Singleton<AudioController>.Instance.RemoveClip(DolphinSound);
			Singleton<AudioController>.Instance.RemoveClip(MonkeySound);
			Singleton<AudioController>.Instance.RemoveClip(RabbitSound);
			Singleton<AudioController>.Instance.RemoveClip(SphereSound);
			Singleton<AudioController>.Instance.RemoveClip(ReleasingMonsterSound);
			
		}
		
		
		
		EasyTouch.On_TouchStart 					-= 	On_TouchStart;
	}
	
	#endregion
}
