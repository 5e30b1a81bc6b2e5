/*
 * Shared enums, a scroll-controller interface and two plain data structs used across the game.
 * CountOfPoints stores its count as its numeric value, so casting Three to int gives 3 and Five
 * gives 5.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;


public enum CountOfPoints
{
    Three = 3,
    Five = 5,
}
public enum LoadingMode
{
    Simple,
    Monster,
    Congrat,
}
[Serializable]
public enum CameraMovingAlign
{
    Top,
    Bottom,
    Left,
    Right,
    Center
}
public enum SceneName
{
    Menu,
    Game,
    Gallery,
    About,
    MonsterShow
}
[Serializable]
public enum TypeOfPager
{
    Numeric,
    Dots,
    Hybrid
}
public enum MenuElementState
{
    Disabled,
    Just_completed,
    Finished,
    Current
}


public interface IGridScrollContrtoller
{
    bool CanScrollLeft();
    bool CanScrollRight();
    bool IsScrollBlocked(Gesture gesture);
}
/// <summary>
/// The struct holds an ID and a 2D position for one vertex.
/// </summary>
public struct VertexInfo
{
    public int ID;
    public Vector2 position;
}
public struct MenuElement
{
    public string IconFill;
    public string IconFillGlow;
    public string IconContour;
    public string IconContourGlow;
    public MenuElementState State;
}
