using System;
using UnityEngine;

/// <summary>
/// Hides a room from the player while its shade is shown.
/// </summary>
public class DarkZone : MonoBehaviour {
    public GameObject Shade;

    public void DelayedShow(float delay, Action callback) {
        Misc.DelayedAction(this, delay, () => {
            Shade.SetActive(true);
            if (callback != null) {
                callback();
            }
        }, false);
    }
}
