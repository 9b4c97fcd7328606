/*
 * Shared base for coalition pages: Awake caches the game engine, marks the page initialized and
 * takes the town server from the object tagged Landscape, if there is one.
 */
using UnityEngine;

	public class CoalitionPageBase : GameBaseObject
	{
		public UILabel titlelabel;
		protected GameEngine gameEngine;
		protected bool isInitialized;
		protected TownGameServer townServer;
		
		protected void Awake()
		{
			gameEngine = GameEngine.Instance ();
			isInitialized = true;
			
			GameObject landScape = GameObject.FindGameObjectWithTag("Landscape");
			if (landScape != null)
			{
				townServer = landScape.GetComponent<TownGameServer>();
			}
		}
		

		public virtual void SetCoalitionId(ushort id)
		{
		}
	
	}
