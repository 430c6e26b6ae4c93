/// <summary>
/// Item balance assets; plain items and furniture items share one base type.
/// </summary>
public class InventoryItemBase : BalanceObject {
}

public class InventoryItem : InventoryItemBase {
}

public class InventoryItemFurniture : InventoryItemBase {
}
