using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The warcaster model's customisable parts: its morph, textures, headgears and the camera points
/// the modding dialog moves to. SetValues puts stored modding values (feature id -&gt; byte, as
/// CharacterModDialogScript keeps them) on the model.
/// </summary>
public class Warcaster_morph : MonoBehaviour
{
	public MegaMorph morph;
	public Camera warcaster_camera;

	public GameObject cameraFacePosition;
	public GameObject cameraUpperBodyPosition;
	public GameObject cameraLowerBodyPosition;

	public GameObject shadersBody;
	public GameObject shadersEyes;
	public GameObject[] headGears;

	public Texture2D[] faces;
	public Texture2D[] skins;
	public Texture2D[] skinsBuyable;
	public Texture2D[] eyes;
	public Texture2D[] eyesBuyable;
	public Texture2D[] clothes;
	public Texture2D[] clothesBuyable;

	/// <summary>
	/// The control dialog of a walk, set by the wizard tower with the model it controls.
	/// </summary>
	public GameObject controlDialog;

	public void SetControlDialog(GameObject go)
	{
		controlDialog = go;
	}

	/// <summary>
	/// Sizes are 0..100 between the dialog's scale limits; index features pick a headgear or a
	/// texture, and 255 in a free slot means the choice is in its buyable slot. Features missing
	/// from values keep the model's own look. Both callers pass false for the flag, which changes
	/// nothing here.
	/// </summary>
	public void SetValues(Dictionary<byte, byte> values, bool flag)
	{
		byte value;
		Vector3 scale = transform.localScale;
		if (values.TryGetValue((byte)CharacterModDialogScript.ModdableFeatures.Width, out value))
		{
			scale.x = CharacterModDialogScript.scaleMinWidth + (CharacterModDialogScript.scaleMaxWidth - CharacterModDialogScript.scaleMinWidth) * value / 100f;
		}
		if (values.TryGetValue((byte)CharacterModDialogScript.ModdableFeatures.Heigth, out value))
		{
			scale.y = CharacterModDialogScript.scaleMinHeigth + (CharacterModDialogScript.scaleMaxHeigth - CharacterModDialogScript.scaleMinHeigth) * value / 100f;
		}
		transform.localScale = scale;

		if (values.TryGetValue((byte)CharacterModDialogScript.ModdableFeatures.HeadgearIndex, out value))
		{
			for (int i = 0; i < headGears.Length; i++)
			{
				if (headGears[i] != null)
				{
					headGears[i].SetActive(i == value);
				}
			}
		}

		SetTexture(shadersBody, "_OverlaySkin", values, CharacterModDialogScript.ModdableFeatures.SkinOverlayIndex, skins, CharacterModDialogScript.ModdableFeatures.SkinOverlayIndexBuyable, skinsBuyable);
		SetTexture(shadersEyes, "_MainTex", values, CharacterModDialogScript.ModdableFeatures.EyesIndex, eyes, CharacterModDialogScript.ModdableFeatures.EyesIndexBuyable, eyesBuyable);
		SetTexture(shadersBody, "_OverlayClothes", values, CharacterModDialogScript.ModdableFeatures.ClothesOverlayIndex, clothes, CharacterModDialogScript.ModdableFeatures.ClothesOverlayIndexBuyable, clothesBuyable);
	}

	private void SetTexture(GameObject target, string property, Dictionary<byte, byte> values,
		CharacterModDialogScript.ModdableFeatures freeFeature, Texture2D[] free,
		CharacterModDialogScript.ModdableFeatures buyableFeature, Texture2D[] buyable)
	{
		if (target == null || target.renderer == null)
		{
			return;
		}
		byte index;
		if (values.TryGetValue((byte)freeFeature, out index) && index < free.Length)
		{
			target.renderer.material.SetTexture(property, free[index]);
		}
		else if (values.TryGetValue((byte)buyableFeature, out index) && index < buyable.Length)
		{
			target.renderer.material.SetTexture(property, buyable[index]);
		}
	}
}
