using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The modal yes/no dialog: a message with a Yes and a No button drawn over the screen. While it
/// is up, touches are off and the objects registered by LockScreenObjectToHide are hidden.
/// </summary>
public class LockScreen : Singleton<LockScreen>
{
    private readonly List<GameObject> _objectsToHide = new List<GameObject>();
    private readonly List<GameObject> _hiddenObjects = new List<GameObject>();
    private readonly GUIStyle _messageStyle = new GUIStyle();

    private bool _isShown;
    private string _message;
    private Rect _messageRect;
    private Action _onConfirm;
    private Action _onCancel;

    protected LockScreen() {}

    public void AddObjectToHide(GameObject obj)
    {
        _objectsToHide.Add(obj);
    }

    public void RemoveObjectToHide(GameObject obj)
    {
        _objectsToHide.Remove(obj);
        _hiddenObjects.Remove(obj);
    }

    /// <summary>
    /// size holds the half width and half height, in world units, of the message box centred on
    /// the screen (its sign does not matter). Asking again while the dialog is up only replaces
    /// the message and the answers.
    /// </summary>
    public void CreateLockScreenForQuit(string message, Vector3 size, Action onConfirm, Action onCancel)
    {
        _message = message;
        _onConfirm = onConfirm;
        _onCancel = onCancel;

        float width = Mathf.Abs(size.x) * 2f / MathHelpers.PixelsToUnits(1);
        float height = Mathf.Abs(size.y) * 2f / MathHelpers.PixelsToUnits(1);
        _messageRect = new Rect((Screen.width - width) / 2f, (Screen.height - height) / 2f, width, height);
        _messageStyle.alignment = TextAnchor.MiddleCenter;

        if (_isShown)
        {
            return;
        }
        _isShown = true;
        EasyTouch.SetEnabled(false);

        foreach (GameObject obj in _objectsToHide)
        {
            if (obj.activeSelf)
            {
                obj.SetActive(false);
                _hiddenObjects.Add(obj);
            }
        }
    }

    public void RemoveLockScreen()
    {
        if (!_isShown)
        {
            return;
        }
        _isShown = false;
        EasyTouch.SetEnabled(true);

        _hiddenObjects.ForEach(obj => obj.SetActive(true));
        _hiddenObjects.Clear();
    }

    void OnGUI()
    {
        if (!_isShown)
        {
            return;
        }

        GUI.Label(_messageRect, _message, _messageStyle);

        // The two answers share a row under the message.
        float buttonWidth = _messageRect.width / 2f;
        float buttonY = _messageRect.y + _messageRect.height;
        if (GUI.Button(new Rect(_messageRect.x, buttonY, buttonWidth, 50), "Yes"))
        {
            _onConfirm();
        }
        if (GUI.Button(new Rect(_messageRect.x + buttonWidth, buttonY, buttonWidth, 50), "No"))
        {
            _onCancel();
        }
    }
}
