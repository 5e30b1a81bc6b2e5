// Stand-in for the StateMachineBehaviourEx snippet: a MonoBehaviour whose currentState, when set, calls
// <Old>_ExitState and <New>_EnterState on the subclass by name (an IEnumerator result runs as a coroutine that
// stops once the state changes again), and whose Update calls <State>_Update each frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class StateMachineBehaviourEx : MonoBehaviour
{
    private static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> _methods =
        new Dictionary<KeyValuePair<Type, string>, MethodInfo>();

    private Enum _currentState;
    private int _stateVersion;

    public Enum currentState
    {
        get { return _currentState; }
        set
        {
            if (_currentState != null)
            {
                CallState("_ExitState");
            }
            _currentState = value;
            _stateVersion++;
            IEnumerator routine = CallState("_EnterState") as IEnumerator;
            if (routine != null)
            {
                StartCoroutine(RunInState(routine, _stateVersion));
            }
        }
    }

    // A subclass that declares its own Update replaces this one, as the engine calls the most derived.
    private void Update()
    {
        if (_currentState != null)
        {
            CallState("_Update");
        }
    }

    private IEnumerator RunInState(IEnumerator routine, int version)
    {
        while (_stateVersion == version && routine.MoveNext())
        {
            yield return routine.Current;
        }
    }

    private object CallState(string suffix)
    {
        MethodInfo method = FindMethod(GetType(), _currentState + suffix);
        return method == null ? null : method.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);
    }

    private static MethodInfo FindMethod(Type type, string name)
    {
        KeyValuePair<Type, string> key = new KeyValuePair<Type, string>(type, name);
        MethodInfo method;
        if (!_methods.TryGetValue(key, out method))
        {
            BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; method == null && t != null; t = t.BaseType)
            {
                method = t.GetMethod(name, flags, null, Type.EmptyTypes, null);
            }
            _methods[key] = method;
        }
        return method;
    }
}
