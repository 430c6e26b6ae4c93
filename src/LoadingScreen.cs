/*
 * Shows load progress as the fill amount of an image.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadingScreen : MonoBehaviour {
    public Image Progress;

    public void SetProgress(float progress) {
        Progress.fillAmount = progress;
    }
}
