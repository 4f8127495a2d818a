/*
 * Gives labels access to the label manager through Manager.nui.autoFit.
 */
using UnityEngine;

namespace VELNELIA.VALDEZO.UI
{
    public class NUIAutoFit : MonoBehaviour
    {
        public NUILabelManager labelManager;
    }
}
