// Stand-in for the native Android popup plugin (MNPopup): Show prints the title, message and
// numbered actions; the host's "popup N" command or a test chooses one, which runs its callback.
using System;
using System.Collections.Generic;
using System.Linq;

public class MNPopup
{
    private readonly List<KeyValuePair<string, Action>> m_Actions = new List<KeyValuePair<string, Action>>();

    public MNPopup(string title, string message)
    {
        Title = title;
        Message = message;
    }

    /// <summary>The popup on screen, if any.</summary>
    public static MNPopup Shown { get; private set; }

    public string Title { get; }
    public string Message { get; }
    public IEnumerable<string> Actions => m_Actions.Select(a => a.Key);

    public void AddAction(string title, Action callback)
    {
        m_Actions.Add(new KeyValuePair<string, Action>(title, callback));
    }

    public void Show()
    {
        Shown = this;
        UnityEngine.Debug.Log("Popup: " + Title + " - " + Message + " [" +
                              string.Join(", ", m_Actions.Select((a, i) => (i + 1) + ") " + a.Key)) + "]");
    }

    /// <summary>Chooses the action numbered from 1 on the popup shown, which closes it.</summary>
    public static void Choose(int number)
    {
        MNPopup popup = Shown;
        if (popup == null || number < 1 || number > popup.m_Actions.Count)
        {
            UnityEngine.Debug.Log("Popup: no such action");
            return;
        }

        Shown = null;
        popup.m_Actions[number - 1].Value();
    }
}
