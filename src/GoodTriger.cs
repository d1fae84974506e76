/*
 * Tracks which of the assigned goods objects are inside this trigger. Start counts all goods as
 * inside, an entering listed good not yet inside is added, and an exiting object that was inside
 * is removed. Each change recounts totleGoods and posts "GoodChange" through NotificationCenter.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The vehicle's load space: counts the goods inside it and posts "GoodChange" when that changes.
/// </summary>
public class GoodTriger : MonoBehaviour
{
    public GameObject[] goods;

    public int totleGoods;

    List<GameObject> inside = new List<GameObject>();

    void Start()
    {
        inside.AddRange(goods);
        totleGoods = inside.Count;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (System.Array.IndexOf(goods, other.gameObject) >= 0 && !inside.Contains(other.gameObject))
        {
            inside.Add(other.gameObject);
            GoodChange();
        }
    }

    private void OnTriggerExit(Collider other)
    {
        // Remove returns false for objects never inside, so their exits post nothing.
        if (inside.Remove(other.gameObject))
        {
            GoodChange();
        }
    }

    void GoodChange()
    {
        totleGoods = inside.Count;
        NotificationCenter.DefaultCenter.PostNotification(this, "GoodChange");
    }
}
