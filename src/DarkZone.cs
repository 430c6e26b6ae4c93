using System;
using UnityEngine;

/// <summary>
/// Hides a room from the player while its object is active.
/// </summary>
public class DarkZone : MonoBehaviour {
    public void DelayedShow(float delay, Action callback) {
        Misc.DelayedAction(this, delay, () => {
            gameObject.SetActive(true);
            if (callback != null) {
                callback();
            }
        }, false);
    }
}
