/*
 * Requests a purchase on click, passing this GameObject's name as the option identifier.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ButtonUnlockOption : MonoBehaviour, IPointerClickHandler
{
    public void OnPointerClick(PointerEventData eventData)
    {
        Signals.RequestPurchase(name);
    }
}
