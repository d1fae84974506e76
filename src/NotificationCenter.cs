using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sends named notifications to the components that observe them: posting calls, on each observer still
/// alive, the method named like the notification, with a Notification.
/// </summary>
public class NotificationCenter
{
    public class Notification
    {
        public Component sender;
        public string name;

        public Notification(Component sender, string name)
        {
            this.sender = sender;
            this.name = name;
        }
    }

    public static readonly NotificationCenter DefaultCenter = new NotificationCenter();

    readonly Dictionary<string, List<Component>> observers = new Dictionary<string, List<Component>>();

    public void AddObserver(Component observer, string name)
    {
        if (!observers.TryGetValue(name, out List<Component> list))
        {
            observers[name] = list = new List<Component>();
        }

        if (!list.Contains(observer))
        {
            list.Add(observer);
        }
    }

    public void PostNotification(Component sender, string name)
    {
        if (!observers.TryGetValue(name, out List<Component> list))
        {
            return;
        }

        list.RemoveAll(observer => observer == null);
        Notification note = new Notification(sender, name);
        foreach (Component observer in list.ToArray())
        {
            observer.SendMessage(name, note);
        }
    }
}
