/*
 * Marks a position that Misc.GetNearestValid can pick for NPCs.
 */
using UnityEngine;

public class WayPoint : MonoBehaviour {
}
