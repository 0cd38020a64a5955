// Stand-in for the Mobile Native Popups plug-in's MNPopup (no native dialog here): Show prints the popup and keeps it
// open in MNPopup.Current until the host or a test answers it with Press(button) or Dismiss().
using System;
using System.Collections.Generic;

public class MNPopup
{
    /// <summary>The popup on screen, or null.</summary>
    public static MNPopup Current;
    /// <summary>Every popup shown, in order.</summary>
    public static readonly List<MNPopup> Shown = new List<MNPopup>();

    public readonly string Title, Message;
    public readonly List<string> Buttons = new List<string>();
    readonly List<Action> actions = new List<Action>();
    Action dismissed;

    public MNPopup(string title, string message) { Title = title; Message = message; }

    public void AddAction(string title, Action callback) { Buttons.Add(title); actions.Add(callback); }
    public void AddDismissListener(Action callback) { dismissed += callback; }

    public void Show()
    {
        Current = this;
        Shown.Add(this);
        UnityEngine.Debug.Log("[Popup] " + Title + ": " + Message + " [" + string.Join("] [", Buttons) + "]");
    }

    /// <summary>The user taps the button titled so; the popup closes and the button's callback runs.</summary>
    public void Press(string button)
    {
        int i = Buttons.IndexOf(button);
        if (i < 0) throw new ArgumentException("No button '" + button + "' on popup '" + Title + "'");
        Close();
        actions[i]?.Invoke();
    }

    /// <summary>The user dismisses the popup (back key, tap outside).</summary>
    public void Dismiss() { Close(); dismissed?.Invoke(); }

    void Close() { if (Current == this) Current = null; }
}
