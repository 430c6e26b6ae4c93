using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(LocalizedText))]
[RequireComponent(typeof(UniqueId))]
public class SaveLoadText : MonoBehaviour, SaveLoadHandler
{
    /// <summary>
    /// Consumes the single string queued by OnSave.
    /// </summary>
    void SaveLoadHandler.OnLoad(Queue<object> data)
    {
        GetComponent<LocalizedText>().text = (string)data.Dequeue();
    }

    void SaveLoadHandler.OnSave(Queue<object> data)
    {
        // Saves savableText while restoring into text, so the two must hold compatible values.
        data.Enqueue(GetComponent<LocalizedText>().savableText);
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
