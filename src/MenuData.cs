/*
 * Keeps each menu level's state and icon names. It reads them from a JSON asset and saves progress
 * as JSON in PlayerPrefs. Start or StartWithFile loads the asset, but ParseLevels swaps in the
 * PlayerPrefs copy whenever one exists, so saved progress wins over the asset, and then rebuilds
 * the id-to-element dictionary from that JSON. The Mark methods change both the dictionary and the
 * in-memory JSON, and WriteNewData saves that JSON, reparses it and tells the scene's menu
 * controller to refresh. A separate PlayerPrefs flag records whether the boss is beaten, and a
 * debug overlay can reset or complete the levels.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Object = UnityEngine.Object;

public class MenuData : Singleton<MenuData>
{
	private const string DataKey = "LevelsData";
	private const string BossKey = "BoosCompleted";

	protected MenuData() {}

	public bool IsDebugModeOn = false;
	public Object JSONFile;
	/// <summary>
	/// The level document that the Mark methods edit. Each parse replaces it from PlayerPrefs when
	/// a save exists, so edits made with writeData false must be written with WriteNewData before
	/// anything reads MenuElements or CountOfLevels, or they are lost.
	/// </summary>
	private JSONObject _jsonData;
	private MenuController _menuController;

	/// <summary>
	/// Maps level id to its element; it is filled only by ParseLevels and changed entry by entry in
	/// MarkLevel.
	/// </summary>
	private readonly Dictionary<int, MenuElement> _menuElements = new Dictionary<int, MenuElement>();

	public bool IsGameCompleted
	{
		// Requires exactly 30 Finished levels, so any level still Just_completed keeps this false
		// even with the boss beaten.
		get { return FinishedLevels().Count == 30 && IsBossCompleted(); }
	}

	public int CountOfLevels
	{
		get { return MenuElements.Count; }
	}

	/// <summary>
	/// Every read reparses the JSON, so CountOfLevels, LevelState and every loop bound that uses
	/// them cost a full parse on each call.
	/// </summary>
	public Dictionary<int, MenuElement> MenuElements
	{
		get
		{
			ParseLevels();
			return _menuElements;
		}
	}

	void Start ()
	{ 
		_jsonData = new JSONObject(JSONFile.ToString(), -2, false, false);
		ParseLevels();
	}
	
	public void StartWithFile(Object file)
	{ 
		JSONFile = file;
		_jsonData = new JSONObject(JSONFile.ToString(), -2, false, false);
		ParseLevels();
	}
	
	private void ParseLevels()
	{
		if (PlayerPrefs.HasKey(DataKey))
		{
			_jsonData = new JSONObject(PlayerPrefs.GetString(DataKey), -2, false, false);
		}

		_menuElements.Clear();
		JSONObject levels = _jsonData["levels"];
        foreach (string key in levels.keys)
        {
            int id = int.Parse(key);
            
            // A repeated id is only logged here; the Add at the end of the loop then throws for
            // that id.
            if (_menuElements.ContainsKey(id))
	        {
		        Debug.LogError("Level" + id + " is already added, please make sure that every level id is unique");
	        }
            
	        JSONObject iconJObject = levels[key]["icon"];
	        JSONObject iconFillJObject = levels[key]["icon-fill"];
	        JSONObject iconContourJObject = levels[key]["icon-contour"];
	        JSONObject stateJObject = levels[key]["state"];

	        // A level without a state stops the whole parse, and levels after it are left out of
	        // the dictionary.
	        if (stateJObject == null)
	        {
		        Debug.LogError("You should provide state for level #" + id);
		        return;
	        }
	        // Missing icons are only logged; the element is still added, with null icon names.
	        if (iconJObject == null && (iconFillJObject == null || iconContourJObject == null))
	        { 
		        Debug.LogError("You should provide fill or contour texture names for level #" + id);
	        }
	        
            MenuElement menuElement = new MenuElement();
	        string strState = stateJObject.str;
	        // The first letter is upper-cased to match the enum names, e.g. "just_completed"
	        // becomes Just_completed; an empty string or an unknown name throws here.
	        menuElement.State = (MenuElementState) Enum.Parse(typeof (MenuElementState), char.ToUpper(strState[0]) + strState.Substring(1));
	        // A single "icon" value such as "fox" gives contour "fox", fill "fox-fill" and the
	        // glows "fox-glow" and "fox-fill-glow"; an explicit icon-fill or icon-contour below
	        // then overrides that half.
	        if (iconJObject != null)
	        {
		        menuElement.IconFill = iconJObject.str + "-fill";
		        menuElement.IconContour = iconJObject.str;
		        
		        menuElement.IconFillGlow = menuElement.IconFill + "-glow";
		        menuElement.IconContourGlow = menuElement.IconContour + "-glow";
	        }
	        if (iconFillJObject != null)
	        {
		        menuElement.IconFill = iconFillJObject.str;
		        menuElement.IconFillGlow = menuElement.IconFill + "-glow";
	        }
	        if (iconContourJObject != null)
	        {
		        menuElement.IconContour = iconContourJObject.str;
		        menuElement.IconContourGlow = menuElement.IconContour + "-glow";
	        }
	        _menuElements.Add(id, menuElement);
        }

	}

	
	public bool IsBossCompleted()
	{
		return PlayerPrefsBool.GetBool(BossKey, false);
	}
	
	public void SetBossCompleted(bool isCompleted = true)
	{
		PlayerPrefsBool.SetBool(BossKey, isCompleted);
	}

	public bool IsBossLevelAvaliable()
	{
		// True once every level is Finished or Just_completed, e.g. 28 finished plus 2 just
		// completed out of 30 levels.
		return FinishedLevels().Count + JustCompletedLevels().Count == CountOfLevels;
	}

	/// <summary>
	/// Returns the first Current level in dictionary order, or failureID (0 by default) when no
	/// level is Current.
	/// </summary>
	public int CurrentLevelID(int failureID=0)
	{
		foreach (int i in _menuElements.Keys)
		{
			MenuElement menuElement = _menuElements[i];
			if (menuElement.State == MenuElementState.Current)
			{
				return i;
			}
		}
		return failureID;
	}

	/// <summary>
	/// Saves first, then reparses the saved text so the dictionary matches it, then refreshes the
	/// menu.
	/// </summary>
	public void WriteNewData()
	{
		PlayerPrefs.SetString(DataKey, _jsonData.Print(false));
		ParseLevels();
		OnDataUpdate();
	}

	public MenuElementState LevelState(int levelID)
	{
		// Ids above the level count (the boss level) report Finished once the boss level is open,
		// Disabled before. Lower ids must exist as keys or the indexer throws.
		return (levelID <= CountOfLevels)? _menuElements[levelID].State: (IsBossLevelAvaliable()? MenuElementState.Finished: MenuElementState.Disabled);
	}

	/// <summary>
	/// Throws if levelID is not a parsed level. The JSON gets the lower-cased state name, e.g.
	/// Just_completed is stored as "just_completed", which ParseLevels turns back into the enum.
	/// </summary>
	public void MarkLevel(int levelID, MenuElementState state, bool writeData=true)
	{
		MenuElement oldElement =  _menuElements[levelID];
		_menuElements[levelID] = new MenuElement()
		{
		    IconFill = oldElement.IconFill,
            IconFillGlow = oldElement.IconFillGlow,
            IconContour = oldElement.IconContour,
            IconContourGlow = oldElement.IconContourGlow,
            State = state
		};
		_jsonData["levels"][levelID.ToString()]["state"] = new JSONObject("\"" + state.ToString().ToLower() + "\"", -2, false, false);
		if (writeData)
		{
			WriteNewData();
		}
	}

    /// <summary>
    /// Example: finishing level 5 of 30 while it is Current and level 6 is Disabled makes 5
    /// Just_completed and 6 Current, with a save and menu refresh after each change. When levelID
    /// equals countOfLevels, no level is unlocked.
    /// </summary>
    public void MarkLevelCompletion(int levelID, int countOfLevels)
    {
        if (LevelState(levelID) == MenuElementState.Current)
        {
            MarkLevel(levelID, MenuElementState.Just_completed);
        }
        if (levelID < countOfLevels && LevelState(levelID + 1) == MenuElementState.Disabled)
        {
            MenuData.Instance.MarkLevel(levelID + 1, MenuElementState.Current);
        }
    }

	public void MarkLevelCompletion()
	{
        MarkLevelCompletion(CurrentLevelNumber.Instance.levelID, CurrentLevelNumber.Instance.countOfLevels);
	}

	public bool IsLeveJustCompleted(int id)
	{
		return LevelState(id) == MenuElementState.Just_completed;
	}

	public bool IsLevelAwailable(int id)
	{
		return LevelState(id) != MenuElementState.Disabled;
	}

	public void MarkLevelAsFinished(int id, bool writeData=true)
	{
		MarkLevel(id, MenuElementState.Finished, writeData);
	}

	public void MarkLevelAsCurrent(int id, bool writeData=true)
	{
		MarkLevel(id, MenuElementState.Current, writeData);
	}

	public void MarkLevelAsDisabled(int id, bool writeData=true)
	{
		MarkLevel(id, MenuElementState.Disabled, writeData);
	}


	/// <summary>
	/// Marks levels without saving and writes once at the end, so the menu refreshes a single time.
	/// </summary>
	public void MarkJustCompletedAsFinished()
	{		
		foreach (int i in JustCompletedLevels())
		{
			if (_menuElements[i].State == MenuElementState.Just_completed)
			{
				MarkLevel(i, MenuElementState.Finished, false);
			}
		}
		WriteNewData();
	}

	public void MarkLevelAsJustCompleted(int id, bool writeData=true)
	{
		MarkLevel(id, MenuElementState.Just_completed, writeData);
	}
	
	public List<int> JustCompletedLevels()
	{
		List<int> result = new List<int>();
		foreach (int i in _menuElements.Keys)
		{
			if (_menuElements[i].State == MenuElementState.Just_completed)
			{
				result.Add(i);
			}
		}
		return result;
	}
	
	public List<int> FinishedLevels()
	{
		List<int> result = new List<int>();
		foreach (int i in _menuElements.Keys)
		{
			if (_menuElements[i].State == MenuElementState.Finished)
			{
				result.Add(i);
			}
		}
		return result;
	}

	/// <summary>
	/// Returns the lowest Current id from 1 to the level count, or 1 when none is Current.
	/// </summary>
	public int FirstUnfinishedLevel()
	{
		for (int i = 1; i <= CountOfLevels; i++)
		{
			MenuElementState state = LevelState(i);
			if (state == MenuElementState.Current)
			{
				return i;
			}
		}
		return 1;
	}
	
	/// <summary>
	/// Both overloads return true when no levels are parsed.
	/// </summary>
	public bool AreAllLevelsHaveState(MenuElementState state)
	{
		foreach (MenuElement menuElement in _menuElements.Values)
		{
			if (menuElement.State != state)
			{
				return false;
			}	
		}
		return true;
	}
	
	public bool AreAllLevelsHaveState(List<MenuElementState> states)
	{
		foreach (MenuElement menuElement in _menuElements.Values)
		{
			if (!states.Contains(menuElement.State))
			{
				return false;
			}	
		}
		return true;
	}
	
	public bool DoesAnyLevelHaveState(MenuElementState state)
	{
		foreach (MenuElement menuElement in _menuElements.Values)
		{
			if (menuElement.State == state)
			{
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Each Mark call here saves on its own, so level 1 becomes Current and every later level
	/// Disabled before the final write and the analytics reset event.
	/// </summary>
	public void ResetData()
	{
		SetBossCompleted(false);
		MarkLevelAsCurrent(1);
		for (int i = 2; i <= CountOfLevels; i++)
		{
			MarkLevelAsDisabled(i);
		}
		WriteNewData();
		Singleton<CharmedAnalytics>.Instance.ProgressReset();
	}
	
	/// <summary>
	/// Searches for the GameObject named Menu only until a controller is cached; with no menu in
	/// the scene the refresh is skipped and the search repeats on the next update.
	/// </summary>
	private void OnDataUpdate()
	{
	    if (_menuController == null)
	    {
	        GameObject menuGO = GameObject.Find("Menu");
	        if (menuGO != null)
	        {
	            _menuController = menuGO.GetComponent<MenuController>();
	        }
	    }

		if (_menuController != null)
		{
			_menuController.UpdateData();
		}
	}

	/// <summary>
	/// Debug buttons sit along the bottom-left edge; JustComplete and Finished mark ids 1 to 30
	/// without saving each one, then write once.
	/// </summary>
	void OnGUI()
	{
		if (!IsDebugModeOn)
		{
			return;
		}
		if (GUI.Button(new Rect(10, Screen.height - 50, 100, 30), "Reset"))
		{
			ResetData();
			SetBossCompleted(false);
		}
		if (GUI.Button(new Rect(130, Screen.height - 50, 100, 30), "JustComplete"))
		{
			for (int i = 1; i <= 30; i++)
			{
				MarkLevelAsJustCompleted(i, false);
			}
			SetBossCompleted(false);
			WriteNewData();
		}
		if (GUI.Button(new Rect(250, Screen.height - 50, 100, 30), "Finished"))
		{
			for (int i = 1; i <= 30; i++)
			{
				MarkLevelAsFinished(i, false);
			}
			SetBossCompleted();
			WriteNewData();
		}
	}

}
