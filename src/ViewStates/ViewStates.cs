/*
 * Enumerates five view states, numbered 0 to 4 in declaration order.
 */
using UnityEngine;

namespace ViewStates
{
    public enum viewStates 
    {
        loginView,
        homeTownView,
        otherTownView,
        worldView,
        townBuildingView
    };
}
