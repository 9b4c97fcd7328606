/*
 * Combines tagged scene objects into static batches under root objects. Start batches "Tree"
 * objects under rootLod4 and "deco" under rootLod5. Lod0–Lod3 are combined all at once by Batch,
 * or one tag at a time when its checkBoxerLod flag is set. Update clears each flag after its
 * batch, so each setting acts once.
 */
using UnityEngine;


public class StaticBatcherRT : MonoBehaviour 
{
    	GameObject[] holder, holder2, holder3, holder4, holder5, holder6;
    	
		public bool checkBoxerLod5;
		public bool checkBoxerLod4;
        public bool checkBoxerLod3;
        public bool checkBoxerLod2;
        public bool checkBoxerLod1;
        public bool checkBoxerLod0;
	
    	public GameObject 
		rootLod5,
		rootLod4,
		rootLod3,
		rootLod2,
		rootLod1,
		rootLod0;
		
	    void Start()
	    {

		    BatchTree();
		    BatchDeco();
	    }
    	/// <summary>
    	/// Combines the four Lod tags in order 0 to 3, each under its matching root.
    	/// </summary>
    	public void Batch()
	    {
		    BatchLod0();
		    BatchLod1();
		    BatchLod2();
		    BatchLod3();
	    }
	
	
	void BatchDeco()
	{
		holder6 = GameObject.FindGameObjectsWithTag("deco");
		// FindGameObjectsWithTag returns only active objects, so inactive tagged objects stay
		// unbatched.
		StaticBatchingUtility.Combine( holder6, rootLod5);
	}
	
	
	void BatchTree()
	{
		
		holder5 = GameObject.FindGameObjectsWithTag("Tree");
		StaticBatchingUtility.Combine( holder5, rootLod4);
		
	}
	
	void BatchLod3()
	{
		holder4 = GameObject.FindGameObjectsWithTag("Lod3");
		StaticBatchingUtility.Combine( holder4, rootLod3);
		
	}
	
	void BatchLod2()
	{
		holder3 = GameObject.FindGameObjectsWithTag("Lod2");
		StaticBatchingUtility.Combine( holder3, rootLod2);
	
	}
	
	void BatchLod1()
	{
		holder = GameObject.FindGameObjectsWithTag("Lod1");
		StaticBatchingUtility.Combine( holder, rootLod1);
	}
	
	void BatchLod0()
	{
		holder2 = GameObject.FindGameObjectsWithTag("Lod0");
		StaticBatchingUtility.Combine( holder2, rootLod0);
	}

	
	
	void Update()
        {

	        // A set flag runs its batch in the next Update and is reset; setting it again
	        // rebatches whatever is tagged at that moment.
	        if(checkBoxerLod0)
	        {
		        BatchLod0();
		        checkBoxerLod0 = false;
	        }
	        if(checkBoxerLod1)
	        {
		        BatchLod1();
		        checkBoxerLod1 = false;
	        }
	        if(checkBoxerLod2)
	        {
		        BatchLod2();
		        checkBoxerLod2 = false;
	        }
	        if(checkBoxerLod3)
	        {
		        BatchLod3();
		        checkBoxerLod3 = false;
	        }	
        

        }
    }
