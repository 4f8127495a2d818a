/*
 * Hands pointer clicks on this object to onPointerClick, with the object and the event data.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace VELNELIA.VALDEZO
{
    public class UIEventListener : MonoBehaviour, IPointerClickHandler
    {
        public delegate void PointerEventCallback(GameObject go, PointerEventData eventData);

        public PointerEventCallback onPointerClick;

        public void OnPointerClick(PointerEventData eventData)
        {
            if (onPointerClick != null)
                onPointerClick(gameObject, eventData);
        }
    }
}
