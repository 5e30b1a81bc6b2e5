using System;

/// <summary>
/// How far the rune has been traced, from 0 (nothing traced) to 1 (complete).
/// </summary>
public class RuneCompletionEventArgs : EventArgs
{
    public float ProcentOfRuneCompletion;

    public RuneCompletionEventArgs(float procentOfRuneCompletion)
    {
        ProcentOfRuneCompletion = procentOfRuneCompletion;
    }
}
