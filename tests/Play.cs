using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in is one static world, so tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts each test from an empty world with empty prefs.
/// </summary>
public static class Play
{
    public static void Begin()
    {
        Engine.Reset();
        Engine.PrefsFolder = Directory.CreateTempSubdirectory("prefs").FullName;
    }
}
