/*
 * Records arrested NPCs in order, so a repeated arrest adds a duplicate.
 */
using System.Collections.Generic;

public class Dossier : BehaviourSingleton<Dossier> {
    public List<Npc> Arrests = new List<Npc>();

    public void Arrested(Npc npc) {
        Arrests.Add(npc);
    }
}
