/*
 * Maps a hero class id to the prefab assigned for it in the inspector.
 */
using UnityEngine;

public class HeroModels : GameBaseObject
{
	public GameObject AxemanPrefab;

	public GameObject SpearmanPrefab;

	public GameObject SwordmanPrefab;

	public GameObject ArcherPrefab;

	public GameObject HorsemanPrefab;

	public GameObject HealerPrefab;

	public GameObject ThiefPrefab;

	public GameObject GetHeroModelForDialog(ushort classId)
	{
		// Returns the same result as GetHeroModel.
		GameObject heroModel = this.GetHeroModel(classId);
		return heroModel;
	}

	public GameObject GetHeroModel(ushort classId)
	{
		// Ids 1 to 7 map to the seven prefab fields. Id 8, or any other value, returns null, and
		// so does an id whose prefab field is left unassigned.
		GameObject result = null;
		if (classId == 4)
		{
			result = this.ArcherPrefab;
		}
		else if (classId == 3)
		{
			result = this.AxemanPrefab;
		}
		else if (classId == 5)
		{
			result = this.HealerPrefab;
		}
		else if (classId == 6)
		{
			result = this.HorsemanPrefab;
		}
		else if (classId == 7)
		{
			result = this.ThiefPrefab;
		}
		else if (classId == 1)
		{
			result = this.SpearmanPrefab;
		}
		else if (classId == 2)
		{
			result = this.SwordmanPrefab;
		}
		else if (classId == 8)
		{
			result = null;
		}
		return result;
	}
}
