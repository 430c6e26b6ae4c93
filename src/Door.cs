/*
 * Opening marks the door open at once and hides its dark zone's shade. Closing marks it shut only
 * after CloseDelay seconds of scaled frame time.
 */
using UnityEngine;

public class Door : MonoBehaviour {
    public DarkZone DarkZone;

    public float CloseDelay;

    public bool FullPermission;

    public bool Opened;

    public void Open(Vector3 direction) {
        Opened = true;
        if (DarkZone) {
            DarkZone.Shade.SetActive(false);
        }
    }

    /// <summary>
    /// The door shuts once CloseDelay has passed.
    /// </summary>
    public void Close() {
        Misc.DelayedAction(this, CloseDelay, () => {
            Opened = false;
        }, false);
    }
}
