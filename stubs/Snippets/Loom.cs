// Stand-in for the Loom snippet: runs a queued action on the main loop once its delay in game time has passed,
// stepped from the stand-in engine's Engine.OnFrame.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Loom
{
    private sealed class Item
    {
        public float time;
        public Action action;
    }

    private static readonly List<Item> _queue = new List<Item>();

    static Loom()
    {
        Engine.OnFrame += Step;
        Engine.OnReset += _queue.Clear;
    }

    public static void QueueOnMainThread(Action action, float time)
    {
        _queue.Add(new Item { time = Time.time + time, action = action });
    }

    private static void Step()
    {
        List<Item> due = _queue.FindAll(item => item.time <= Time.time);
        _queue.RemoveAll(due.Contains);
        due.ForEach(item => item.action());
    }
}
