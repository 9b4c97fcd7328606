/*
 * Floating label and slider above a unit stack that keeps turning toward the first child of the
 * camera tagged ZoomInCamera. SetDamageAmount shows a signed change that rises from
 * damageCountOrigPos to damageCountRisePos through iTween. Update fades the label's alpha by 0.5
 * per second, so a shown number vanishes after about two seconds.
 */
using UnityEngine;

public class UnitHeroVisualizationInfo : GameBaseObject
{
	public UILabel amountLabel;

	public UILabel damageAmountLabel;

	public UISlider heroSlider;

	public UISprite heroIcon;

	public UISlider sliderNormal;

	public UISlider sliderInverted;

	public GameObject damageCountOrigPos;

	public GameObject damageCountRisePos;

	private GameObject zoomIncamera;

	private void Awake()
	{
		// When no object carries the tag, the field stays null and Update skips turning the view.
		this.zoomIncamera = GameObject.FindGameObjectWithTag("ZoomInCamera");
		Color blue = Color.blue;
		blue.a = 0f;
		this.damageAmountLabel.color = blue;
	}

	public void StopAnimations()
	{
		base.Log("UnitHeroVisualizationInfo::StopAnimations - name: " + base.name);
	}

	public void SetDamageAmount(int damage)
	{
		// Positive values, such as heals from TakeHit, show in blue; negative values (losses) show
		// in red with their minus sign; zero hides the label at once.
		if (damage > 0)
		{
			this.damageAmountLabel.text = damage.ToString();
			Color blue = Color.blue;
			blue.a = 1f;
			this.damageAmountLabel.color = blue;
			this.damageAmountLabel.gameObject.transform.position = this.damageCountOrigPos.transform.position;
			iTween.MoveTo(this.damageAmountLabel.gameObject, iTween.Hash(new object[]
			{
				"position",
				this.damageCountRisePos.transform.position,
				"easetype",
				iTween.EaseType.easeInQuart,
				"name",
				base.name
			}));
		}
		else if (damage < 0)
		{
			this.damageAmountLabel.text = damage.ToString();
			Color red = Color.red;
			red.a = 1f;
			this.damageAmountLabel.color = red;
			this.damageAmountLabel.gameObject.transform.position = this.damageCountOrigPos.transform.position;
			iTween.MoveTo(this.damageAmountLabel.gameObject, iTween.Hash(new object[]
			{
				"position",
				this.damageCountRisePos.transform.position,
				"easetype",
				iTween.EaseType.easeInQuart,
				"name",
				base.name
			}));
		}
		else
		{
			Color blue2 = Color.blue;
			blue2.a = 0f;
			this.damageAmountLabel.color = blue2;
		}
	}

	private void Update()
	{
		// Fading continues while alpha is at least zero, so it stops once alpha dips just below
		// zero.
		if (this.damageAmountLabel.color.a >= 0f)
		{
			Color color = this.damageAmountLabel.color;
			color.a -= Time.deltaTime * 0.5f;
			this.damageAmountLabel.color = color;
		}
		if (this.zoomIncamera != null)
		{
			base.gameObject.transform.LookAt(this.zoomIncamera.transform.GetChild(0));
		}
	}
}
