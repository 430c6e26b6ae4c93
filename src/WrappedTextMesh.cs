using System.Text;
using UnityEngine;

/// <summary>
/// Breaks the text of its TextMesh into lines no longer than Width characters.
/// </summary>
[RequireComponent(typeof(TextMesh))]
public class WrappedTextMesh : MonoBehaviour {
    public int Width = 40;

    public void FitToWidth() {
        var mesh = GetComponent<TextMesh>();
        var result = new StringBuilder();
        var line = 0;
        foreach (var word in mesh.text.Split(' ')) {
            if (line > 0 && line + 1 + word.Length > Width) {
                result.Append('\n');
                line = 0;
            } else if (line > 0) {
                result.Append(' ');
                line++;
            }
            result.Append(word);
            line += word.Length;
        }
        mesh.text = result.ToString();
    }
}
