using UnityEngine;

/// <summary>
/// A place for one poster.
/// </summary>
public class PosterController : MonoBehaviour {
    public InventoryItemFurniture Poster;

    public bool IsEmpty() {
        return Poster == null;
    }

    public void TakePoster() {
        Poster = null;
    }

    public void AddPoster(InventoryItemFurniture poster) {
        Poster = poster;
    }
}
