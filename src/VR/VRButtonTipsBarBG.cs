/*
 * Collider behind the tips bar that ignores gaze: every callback is empty, including the timeout,
 * which therefore never clears isReady.
 */
using UnityEngine;

namespace VELNELIA.VALDEZO.VR
{
    public class VRButtonTipsBarBG : VRButtonBase
    {

        public override void OnGazeEnter()
        {
        }

        public override void OnGazeExit()
        {
        }

        public override void OnGazeTimeout()
        {
        }

        public override void OnGazing()
        {
        }
    }
}
