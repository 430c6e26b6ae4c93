/*
 * Sets a TextMesh's text once at Start to the LC.T translation of the serialized text, then refits
 * it to width when a WrappedTextMesh is present. It does not follow later language changes.
 */
using UnityEngine;

[RequireComponent(typeof(TextMesh))]
public class LocalizedTextMesh : MonoBehaviour {
    [SerializeField]
    private string Text;
    [SerializeField]
    private bool LocalizeAll;

    private void Start() {
        GetComponent<TextMesh>().text = LC.T(Text, LocalizeAll);
        var w = GetComponent<WrappedTextMesh>();
        if (w) {
            w.FitToWidth();
        }
    }
}
