public class GameSettings : BalanceObject {
    /// <summary>
    /// The game mode being played; saves keep one slot per quest and mode.
    /// </summary>
    public int CURRENT_MODE;

    /// <summary>
    /// The action roomers take when someone dies in their apartment.
    /// </summary>
    public NPCAction m_CryAction;
}
