// Types the NPC actions name only by their fields.
using UnityEngine;

public class RealTime {
    public float seconds;
}

public class GameTime {
}

public class NPCType {
    public enum NPCTypes { }
}

public class NPCStats {
}

public class NPCSocialAction : NPCAction {
}

public class BubbleController : MonoBehaviour {
    public enum BubbleActions { }
}

public class ActionAudioSettings {
}
