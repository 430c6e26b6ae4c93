using System.Collections.Generic;

/// <summary>
/// Something whose state goes into a save: OnSave queues its values, OnLoad takes them back in
/// the same order. HandlerID names its entry in the save.
/// </summary>
public interface SaveLoadHandler {
    void OnLoad(Queue<object> data);
    void OnSave(Queue<object> data);
    string HandlerID();
}
