using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the town's villagers walking between building areas on the nav mesh. StartVillagers runs
/// on every resource refresh, so it only adds the villagers still missing.
/// </summary>
public class RandomVillagerEngineNavMesh : GameBaseObject
{
	public GameObject villagerPrefab;
	public int maxVillagers = 30;

	private List<VillagerMoveNavMesh> villagers = new List<VillagerMoveNavMesh>();

	/// <summary>
	/// Tops the villagers up to count, at most maxVillagers. A town without building areas gets
	/// none, since a villager has nowhere to go.
	/// </summary>
	public void StartVillagers(int count)
	{
		count = Mathf.Min(count, maxVillagers);
		while (villagers.Count < count)
		{
			GameObject go = (GameObject)Instantiate(villagerPrefab);
			VillagerMoveNavMesh villager = go.GetComponent<VillagerMoveNavMesh>();
			if (villager.TargetsCount() == 0)
			{
				LogError("RandomVillagerEngineNavMesh::StartVillagers - no building areas to walk to");
				Destroy(go);
				return;
			}
			go.transform.parent = transform;
			// Each villager gets its own avoidance priority (0 to 99), so they give way to each
			// other in order.
			villager.SpawnToRandomTarget(villagers.Count % 100);
			villager.SelectNextRandomtarget();
			villagers.Add(villager);
		}
	}
}
