/*
 * Opens the economics page by activating its object when asked.
 */
using UnityEngine;

public class Book : BehaviourSingleton<Book> {
    public GameObject EconomicsPage;

    public void OpenEconomicsPage() {
        EconomicsPage.SetActive(true);
    }
}
