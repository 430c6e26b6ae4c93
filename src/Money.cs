/*
 * Opens the book's economics page and turns the toggle on if it is off; nothing happens while the
 * book is inactive.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class Money : MonoBehaviour {

    public Toggle Toggle;

	void Start () {
	
	}
	
	void Update () {
	
	}
	public void ShowEconomyTab() {
	    if (Book.instance.gameObject.activeSelf) {
	        Book.instance.OpenEconomicsPage();
	        if (!Toggle.isOn) {
	            Toggle.isOn = true;
	        }
	    }
	}
}
