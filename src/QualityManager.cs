/*
 * Turns vertical sync on at one sync per frame, or turns it off.
 */
using UnityEngine;

public static class QualityManager {
    public static void EnableVSync(bool enable) {
        QualitySettings.vSyncCount = enable ? 1 : 0;
    }
}
