using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// Sorting method's for the mission events
public class CompareEvents : IComparer {
	// b: InboxMessageData
	// a: InboxMessageData
    int IComparer.Compare(object a, object b) {      
        // Orders by ascending time; the unsigned difference is cast to int, so the sign is right
        // only while the times are less than 2^31 apart.
        return (int)(((InboxMessageData)a).time - ((InboxMessageData)b).time);
    }
}
