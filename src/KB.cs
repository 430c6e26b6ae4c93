/*
 * Holds one key per action type. Binding a type again replaces its key, and unbound types have no
 * entry.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's key bindings.
/// </summary>
public static class KB {
    public enum KeyTypes {
        Up,
        Down,
        Left,
        Right,
        Action
    }

    public static readonly Dictionary<KeyTypes, KeyCode> Keys = new Dictionary<KeyTypes, KeyCode>();

    public static void BindKey(KeyTypes type, KeyCode key) {
        Keys[type] = key;
    }
}
