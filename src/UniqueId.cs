using UnityEngine;

public class UniqueIdentifierAttribute : PropertyAttribute { }

public class UniqueId : MonoBehaviour
{
    /// <summary>
    /// The attribute only marks the field for a property drawer; uniqueness is not checked here.
    /// </summary>
    [UniqueIdentifier]
    public string UID;
	
	// Update is called once per frame
	void Update ()
    {
		
	}
}
