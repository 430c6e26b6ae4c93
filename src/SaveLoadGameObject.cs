using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// HandlerID reads UniqueId.UID, so the component has to be present.
/// </summary>
[RequireComponent(typeof(UniqueId))]
public class SaveLoadGameObject : MonoBehaviour, SaveLoadHandler
{
    /// <summary>
    /// Reads exactly the one value OnSave enqueued; both sides must stay in the same order.
    /// </summary>
    void SaveLoadHandler.OnLoad(Queue<object> data)
    {
        gameObject.SetActive((bool)data.Dequeue());
    }

    void SaveLoadHandler.OnSave(Queue<object> data)
    {
        data.Enqueue(gameObject.activeSelf);
    }

    string SaveLoadHandler.HandlerID()
    {
        return gameObject.GetUID();
    }

    // Use this for initialization
    void Awake()
    {
        this.Handle();
    }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }
}
