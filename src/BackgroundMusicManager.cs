/*
 * Empty singleton whose protected constructor keeps other classes from creating it with new.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityToolbag;

public class BackgroundMusicManager : Singleton<BackgroundMusicManager>
{
    protected BackgroundMusicManager() { }
}
