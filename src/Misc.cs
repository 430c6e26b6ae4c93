using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

public static class Misc {
    /// <summary>
    /// Runs the action on each item at once.
    /// </summary>
    public static void Modify<T>(this IEnumerable<T> source, Action<T> action) {
        foreach (var item in source) {
            action(item);
        }
    }

    /// <summary>
    /// True when the object is not a T, null included.
    /// </summary>
    public static bool IsNot<T>(this object obj) {
        return !(obj is T);
    }

    public static string GetStringValue(this Match match, int group) {
        return match.Groups[group].Value;
    }

    /// <summary>
    /// The object's path in the hierarchy, e.g. "Room/Door/Lock".
    /// </summary>
    public static string GetFullName(this MonoBehaviour behaviour) {
        var name = behaviour.name;
        for (var t = behaviour.transform.parent; t != null; t = t.parent) {
            name = t.name + "/" + name;
        }
        return name;
    }

    /// <summary>
    /// A copy of the texture that is width pixels wide, with the same aspect ratio.
    /// </summary>
    public static Texture2D ScaleToSize(this Texture2D texture, int width) {
        var height = texture.height * width / texture.width;
        var result = new Texture2D(width, height);
        for (var y = 0; y < height; y++) {
            for (var x = 0; x < width; x++) {
                result.SetPixel(x, y, texture.GetPixel(x * texture.width / width, y * texture.height / height));
            }
        }
        result.Apply();
        return result;
    }

    public static long ToUtcBinary(this DateTime dateTime) {
        return dateTime.ToUniversalTime().ToBinary();
    }

    public static DateTime FromUtcBinary(this long value) {
        return DateTime.FromBinary(value);
    }

    /// <summary>
    /// Runs the action on the owner's coroutine once that many seconds of frames have passed.
    /// </summary>
    public static Coroutine DelayedAction(MonoBehaviour owner, float seconds, Action action, bool realTime) {
        return owner.StartCoroutine(Delay(seconds, action, realTime));
    }

    private static IEnumerator Delay(float seconds, Action action, bool realTime) {
        for (var time = 0f; time < seconds; time += realTime ? Time.unscaledDeltaTime : Time.deltaTime) {
            yield return null;
        }
        action();
    }

    /// <summary>
    /// The nearest active point that no other NPC has as its target, so NPCs sent to the same
    /// points spread out. When every active point is taken, the nearest active point.
    /// </summary>
    public static WayPoint GetNearestValid(WayPoint[] points, Vector3 position, Npc npc) {
        var taken = Resources.FindObjectsOfTypeAll<Npc>().Where(n => n != npc && n.Target != null).Select(n => n.Target).ToList();
        var active = points
            .Where(p => p.gameObject.activeInHierarchy)
            .OrderBy(p => Vector3.Distance(p.transform.position, position))
            .ToList();
        return active.FirstOrDefault(p => !taken.Contains(p.transform)) ?? active.FirstOrDefault();
    }

    /// <summary>
    /// The current chapter's override, else the value.
    /// </summary>
    public static T GetChapterValue<T>(T value, Dictionary<ChaptersSettings.Chapters, T> overrides) {
        T result;
        if (overrides != null && overrides.TryGetValue(BalanceSingleton<ChaptersSettings>.instance.CurrentChapter, out result)) {
            return result;
        }
        return value;
    }

    /// <summary>
    /// Sets the current chapter's override; a new value equal to the value needs none.
    /// </summary>
    public static void SetChapterValue<T>(T value, ref Dictionary<ChaptersSettings.Chapters, T> overrides, T newValue) {
        if (overrides == null) {
            overrides = new Dictionary<ChaptersSettings.Chapters, T>();
        }
        var chapter = BalanceSingleton<ChaptersSettings>.instance.CurrentChapter;
        if (Equals(value, newValue)) {
            overrides.Remove(chapter);
        } else {
            overrides[chapter] = newValue;
        }
    }
}
