/*
 * Turns each child DecoratorElement, gathered in Awake, on only while the given value lies in that
 * element's range.
 */
using UnityEngine;

public class DecoratorCollection : MonoBehaviour
{
    private DecoratorElement[] childs;
    
    private void Awake() {
        childs = gameObject.GetComponentsInChildren< DecoratorElement >();
    }
    
    public void SetCurrentValue(int currentValue) {
        foreach( DecoratorElement child in childs ) {
            // The range is enableValue inclusive up to disableValue exclusive, and a disableValue
            // of zero or less means no upper bound. With 3 and 6, a value of 5 is active and 6 is
            // not.
            if(currentValue >= child.enableValue && (child.disableValue > 0 ? currentValue < child.disableValue : true) ) {
                child.gameObject.SetActive(true);
            } else {
                child.gameObject.SetActive(false);
            }
        }
    }
}
