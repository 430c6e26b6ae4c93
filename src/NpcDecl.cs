// Declarations only, so the tree compiles: to be written for real (issue 8) and split into files.
using System;
using System.Collections.Generic;
using UnityEngine;

public class Npc : MonoBehaviour {
    public enum NPCActions { }
    public enum NPCWalkActions { }
    public bool Settler;
    public bool Dead;
    public bool WaitArrest;
    public Apartment apartment;
    public Transform Target;
    public void ForceApplyAction(NPCAction action, Transform target) { throw new NotImplementedException(); }
    public void MoveOut() { throw new NotImplementedException(); }
    public void SetAlpha(float a) { throw new NotImplementedException(); }
}

public class Apartment : MonoBehaviour {
    public List<Npc> roomers = new List<Npc>();
    public bool FullAccess;
    public bool Access;
    public Door[] Doors;
    public IEnumerable<Prop> GetProps() { throw new NotImplementedException(); }
}

public class Prop : MonoBehaviour {
    public Inventory Inventory;
}

public class Inventory : IEnumerable<InventoryItemBase> {
    public void Remove(InventoryItemBase item, int count, bool notify) { throw new NotImplementedException(); }
    public IEnumerator<InventoryItemBase> GetEnumerator() { throw new NotImplementedException(); }
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return GetEnumerator(); }
}

public class InventoryItemBase : BalanceObject { }
public class InventoryItem : InventoryItemBase { }
public class InventoryItemFurniture : InventoryItemBase { }
public class WayPoint : MonoBehaviour { }

public class Police : BehaviourSingleton<Police> {
    public void StartRemoveBody(Npc npc) { throw new NotImplementedException(); }
    public void StartArrest(Npc npc) { throw new NotImplementedException(); }
}

public class Dossier : BehaviourSingleton<Dossier> {
    public void Arrested(Npc npc) { throw new NotImplementedException(); }
}

public class PosterController : MonoBehaviour {
    public bool IsEmpty() { throw new NotImplementedException(); }
    public void TakePoster() { throw new NotImplementedException(); }
    public void AddPoster(InventoryItemFurniture poster) { throw new NotImplementedException(); }
}

public class Door : MonoBehaviour {
    public DarkZone DarkZone;
    public float CloseDelay;
    public bool FullPermission;
    public void Open(Vector3 direction) { throw new NotImplementedException(); }
    public void Close() { throw new NotImplementedException(); }
}

public class DarkZone : MonoBehaviour {
    public void DelayedShow(float delay, Action callback) { throw new NotImplementedException(); }
}

public class RealTime { public float seconds; }
public class GameTime { }
public class NPCType { public enum NPCTypes { } }
public class NPCStats { }
public class NPCSocialAction : NPCAction { }
public class BubbleController : MonoBehaviour { public enum BubbleActions { } }
public class ActionAudioSettings { }
