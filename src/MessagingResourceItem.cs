/*
 * Holds label references for a resource message row and has no behavior of its own.
 */
using UnityEngine;

public class MessagingResourceItem : MonoBehaviour {
	public UILabel woodLabel;
	public UILabel stoneLabel;
	public UILabel ironLabel;
	
	public UILabel actorValue;
	public UILabel buyerValue;
	
}
