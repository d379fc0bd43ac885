/*
 * Plays the shared hover sound when the pointer enters this button and the click sound when it is
 * clicked, using UISoundPlayer.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[RequireComponent(typeof(Button))]
public class UIButtonSound : MonoBehaviour, IPointerEnterHandler, IPointerClickHandler
{
    public void OnPointerEnter(PointerEventData eventData)
        => UISoundPlayer.Instance?.PlayHover();

    public void OnPointerClick(PointerEventData eventData)
        => UISoundPlayer.Instance?.PlayClick();
}
