/*
 * In debug builds only, draws the profiler's total allocated memory in whole megabytes as red text
 * near the top left, and pressing M forces a full garbage collection.
 */
using UnityEngine;

public class MemoryUi : MonoBehaviour {
    private const int MB = 1048576;

    void OnGUI() {
        if (!Debug.isDebugBuild) return;
            string availableRam = getAvailableRAM();
            var style = new GUIStyle(GUI.skin.label);
            style.normal.textColor = Color.red;
            Vector2 textSize = GUI.skin.label.CalcSize(new GUIContent(availableRam));
            GUI.Label(new Rect(new Vector2(0, 20), textSize), availableRam, style);
    }

    void Update() {
        if (!Debug.isDebugBuild) return;
        if (Input.GetKeyDown(KeyCode.M)) {
            // Collecting, waiting for finalizers, then collecting again also frees objects that
            // finalizers released.
            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();
            System.GC.Collect();
        }
    }
    
    static string getAvailableRAM() {
        // Integer division truncates, so 1.9 MB shows as "1MB".
        long availableMemory = Profiler.GetTotalAllocatedMemory()/MB;
        return availableMemory + "MB";
    }
}
