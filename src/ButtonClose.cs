/*
 * Hides the unlock menu through Signals whenever this element is clicked.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ButtonClose : MonoBehaviour, IPointerClickHandler
{
	public void OnPointerClick(PointerEventData eventData)
	{
		Signals.HideUnlockMenu();
	}
}
