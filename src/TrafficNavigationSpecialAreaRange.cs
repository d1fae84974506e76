using UnityEngine;

/// <summary>
/// Base of the areas that traffic navigation treats as one range, such as a group of junctions.
/// </summary>
public class TrafficNavigationSpecialAreaRange : MonoBehaviour
{
}
