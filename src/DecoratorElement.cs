/*
 * Holds a value range read by DecoratorCollection to switch this object on and off.
 */
using UnityEngine;

public class DecoratorElement : MonoBehaviour
{
    public int enableValue;
    public int disableValue;
}
