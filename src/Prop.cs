using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Prop : MonoBehaviour {
    public Inventory Inventory = new Inventory();
}

/// <summary>
/// The items a prop holds, each with its count.
/// </summary>
public class Inventory : IEnumerable<InventoryItemBase> {
    public Dictionary<InventoryItemBase, int> Items = new Dictionary<InventoryItemBase, int>();

    /// <summary>
    /// Takes count units of the held item with the same name; none left removes it.
    /// </summary>
    public void Remove(InventoryItemBase item, int count, bool notify) {
        var held = Items.Keys.First(i => i.name == item.name);
        Items[held] -= count;
        if (Items[held] <= 0) {
            Items.Remove(held);
        }
    }

    public IEnumerator<InventoryItemBase> GetEnumerator() {
        return Items.Keys.GetEnumerator();
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
        return GetEnumerator();
    }
}
