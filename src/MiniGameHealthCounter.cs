/*
 * Shows health as "Health: current / initial" on a label. Each hitMonster call takes one point,
 * and once health is zero or below, Update hides the label and shows the background sprite and the
 * game-over text.
 */
using UnityEngine;

public class MiniGameHealthCounter : MonoBehaviour {
	
	public int health = 5;
	int healthInit;
	
	public UILabel gameOverText;
	public UILabel dynamicLabel;
	public UISprite bgSprite;
	string healthText;

	// Use this for initialization
	void Start () {
		healthInit = health;
		healthText = "Health: " + health + " / " + healthInit;
		dynamicLabel.text = healthText;
	}
	
	// Update is called once per frame
	void Update () {
		if (health <= 0){
			dynamicLabel.enabled = false;
			bgSprite.enabled = true;
			gameOverText.enabled = true;
		}
	}
	
	public void hitMonster(){
		health -= 1;
		healthText = "Health: " + health + " / " + healthInit;
		dynamicLabel.text = healthText;
		Debug.Log(health);
	}
}
