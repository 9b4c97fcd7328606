/*
 * Spawns the terrain prefab at each terrainZero anchor, nearest to the current town first. Awake
 * sorts the anchors and places the first copy; Update then places one per frame and disables the
 * component when all are placed.
 */
using UnityEngine;
using System.Collections.Generic;

public class TerrainCreator : MonoBehaviour
{
	public GameObject terrain;
	public GameObject[] terrainZero;
	
	int currentIndex = 0;
	bool skipUpdate = false;
	
	// Use this for initialization
	void Start () 
	{
		
	}
	
	// Place terrain the correct order.
	void Awake()
	{
		// Keeps Update from running while the array is rebuilt.
		skipUpdate = true;
		currentIndex = 0;
		GameEngine gameEngine = GameEngine.Instance();
		Vector2 currentPos = new Vector2(gameEngine.CurrentTownX(), gameEngine.CurrentTownY());
		List<GameObject> orderedList = new List<GameObject>();
		orderedList.AddRange(terrainZero);
		orderedList.Sort((x, y) => 
					{
						// Distance is measured from each anchor offset by 125 on x and y; an
						// anchor at 0,0 is measured from 125,125.
						Vector2 xp = new Vector2(x.transform.position.x+125, x.transform.position.y+125 );
						Vector2 yp = new Vector2(y.transform.position.x+125, y.transform.position.y+125);
						return Vector2.Distance(xp, currentPos).CompareTo(Vector2.Distance(yp, currentPos));
					}); 
		terrainZero = orderedList.ToArray();
		orderedList.Clear();
		// Needs at least one anchor, because index 0 is read directly.
		Instantiate(terrain, terrainZero[0].transform.position, terrainZero[0].transform.rotation);
		currentIndex = 1;
		skipUpdate = false;
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(currentIndex < terrainZero.Length && !skipUpdate)
		{
			Instantiate(terrain, terrainZero[currentIndex].transform.position, terrainZero[currentIndex].transform.rotation);
			currentIndex++;
		}
		else if(!skipUpdate)
		{
			enabled = false;
		}
	}
}
