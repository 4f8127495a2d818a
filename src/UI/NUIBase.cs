/*
 * Base for UI panels; Active simply shows or hides the game object.
 */
using UnityEngine;
using UnityEngine.UI;



namespace VELNELIA.VALDEZO.UI
{
    public abstract class NUIBase : MonoBehaviour
    {
        virtual public void Active(bool state)
        {
            gameObject.SetActive(state);
        }
    }
}
