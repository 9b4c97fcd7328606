/*
 * Orders construct queue items by ascending timeAtReady for ArrayList.Sort.
 */
using System;
using System.Collections;


public class CompareConstructQueue : IComparer
{
	int IComparer.Compare( System.Object a, System.Object b )
	{
	    return (int)(((ConstructQueue.BuildingQueueItem)a).timeAtReady - ((ConstructQueue.BuildingQueueItem)b).timeAtReady);
	}
}
