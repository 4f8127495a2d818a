/*
 * Declares an empty MonoBehaviour with no fields or behavior.
 */
using UnityEngine;

namespace VELNELIA.VALDEZO.UI
{
    public class NUIPortrait : MonoBehaviour
    {

    }
}
