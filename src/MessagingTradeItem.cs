/*
 * Holds label and sprite references for a trade message row; Start and Update are empty, so other
 * code fills these fields.
 */
using UnityEngine;

public class MessagingTradeItem : MonoBehaviour {
	public UILabel actorLabel;
	public UILabel goodsLabel;
	public UILabel priceLabel;
	
	public UILabel actorValue;
	public UILabel buyerValue;
	public UILabel goodsValue;
	public UILabel priceValue;
	
	public UISprite wood;
	public UISprite stone;
	public UISprite iron;
	public UISprite gold;
	
	void Start ()
	{
	}
	
	
	void Update ()
	{
	}
}
