using System.Linq;
using UnityEngine;

/// <summary>
/// Base of the game's balance assets.
/// </summary>
public class BalanceObject : ScriptableObject {
    protected virtual void OnValidate() {
    }

    /// <summary>
    /// The loaded asset of that type with that name, or null.
    /// </summary>
    public static T Find<T>(string name) where T : BalanceObject {
        return Resources.FindObjectsOfTypeAll<T>().FirstOrDefault(o => o.name == name);
    }
}

/// <summary>
/// Balance assets of which the game loads exactly one.
/// </summary>
public static class BalanceSingleton<T> where T : BalanceObject {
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
