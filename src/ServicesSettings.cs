using System.Collections.Generic;

public class ServicesSettings : BalanceObject {
    /// <summary>
    /// Achievement ids mapped to other ids.
    /// </summary>
    public class IdMap {
        public Dictionary<string, string> Ids = new Dictionary<string, string>();

        /// <summary>
        /// The mapped id, or the id itself when it has none.
        /// </summary>
        public string GetValue(string id) {
            string value;
            return Ids.TryGetValue(id, out value) ? value : id;
        }
    }

    /// <summary>
    /// The companion achievement unlocked with each id.
    /// </summary>
    public IdMap AutoUnlockedMap = new IdMap();

    /// <summary>
    /// The Origin achievement id of each id.
    /// </summary>
    public IdMap OriginMap = new IdMap();
}
