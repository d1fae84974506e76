/*
 * Declares no members; all behaviour comes from TrafficNavigationSpecialAreaRange under its own
 * component type.
 */
using FluffyUnderware.Curvy;
using UnityEngine;

public class TrafficCrossGroup : TrafficNavigationSpecialAreaRange
{
}
