/*
 * Requests a world pack on click, passing this GameObject's name as the pack identifier.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ButtonWorldPack : MonoBehaviour, IPointerClickHandler
{
    public void OnPointerClick(PointerEventData eventData)
    {
        Signals.RequestWorldPack(name);
    }
}
