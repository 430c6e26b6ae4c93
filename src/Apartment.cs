using System.Collections.Generic;
using UnityEngine;

public class Apartment : MonoBehaviour {
    public List<Npc> roomers = new List<Npc>();

    public bool FullAccess;

    public bool Access;

    public Door[] Doors;

    /// <summary>
    /// The props placed in the apartment, in hierarchy order.
    /// </summary>
    public IEnumerable<Prop> GetProps() {
        return GetComponentsInChildren<Prop>();
    }
}
