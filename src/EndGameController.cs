using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps whether the game has reached its end; it is saved with every game.
/// </summary>
public class EndGameController : MonoBehaviour, SaveLoadHandler {
    public bool GameEnded;

    void SaveLoadHandler.OnLoad(Queue<object> data) {
        GameEnded = (bool)data.Dequeue();
    }

    void SaveLoadHandler.OnSave(Queue<object> data) {
        data.Enqueue(GameEnded);
    }

    string SaveLoadHandler.HandlerID() {
        return "EndGameController";
    }
}
