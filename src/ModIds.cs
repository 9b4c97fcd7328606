/// <summary>
/// Keys of a character's modding values, as CharacterModDialogScript numbers its features.
/// </summary>
public enum ModIds
{
	gender = CharacterModDialogScript.ModdableFeatures.Gender,
}
