/*
 * Reports closing through dialogClosedEvent. CloseDialog and BackClicked raise it only when a
 * handler is subscribed.
 */
using UnityEngine;

public class SubDialog : Popup {

	public UILabel dialogHeader;

	public delegate void DialogClosed();
	public event DialogClosed dialogClosedEvent;
	
	protected void BackClicked() {
		if (dialogClosedEvent != null) {
			dialogClosedEvent();
		}
	}

	public override void CloseDialog(){
		LogError("SubDialog::CloseDialog");
		BackClicked();
	}
}
