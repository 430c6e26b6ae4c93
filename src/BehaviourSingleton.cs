using System.Linq;
using UnityEngine;

/// <summary>
/// A component of which one lives in the scene, active or not; instance is null when there is none.
/// </summary>
public class BehaviourSingleton<T> : MonoBehaviour where T : MonoBehaviour {
    private static T s_instance;

    public static T instance {
        get {
            if (!s_instance) {
                s_instance = Resources.FindObjectsOfTypeAll<T>().FirstOrDefault();
            }
            return s_instance;
        }
    }
}
