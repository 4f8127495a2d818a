/*
 * Rotates a compass graphic to follow whichever camera controller is active: the main scene's when
 * no floor is selected, otherwise the active room's. Once loading finishes, a coroutine updates it
 * every frame, turning it with the controller's yaw and tilting it by its vertical angle. The
 * orientation events move the compass to a different height.
 */
using System.Collections;
using UnityEngine;

namespace VELNELIA.VALDEZO.UI
{
    public class NUICompass : MonoBehaviour
    {
        [SerializeField]
        private RectTransform m_RectTransform;

        public Camera canvasCamera;

        private void Awake()
        {
            Manager.landscapeEvent += () =>
            {
                m_RectTransform.anchoredPosition3D = new Vector3(m_RectTransform.anchoredPosition3D.x, 260, m_RectTransform.anchoredPosition3D.z);
            };
            Manager.portraitEvent += () =>
            {
                m_RectTransform.anchoredPosition3D = new Vector3(m_RectTransform.anchoredPosition3D.x, 350, m_RectTransform.anchoredPosition3D.z);
            };
            Manager.loadDoneEvent += () =>
            {
                UCoroutine.Start(CompassUpdate());
            };
        }

        private IEnumerator CompassUpdate()
        {
            while (true)
            {
                UControls ctrls = null;
                if (Manager.activeFloor == RoomFloor.None)
                {
                    ctrls = Manager.main.controls;
                }
                else
                {
                    ctrls = Manager.activeRoom.controls;
                }
                UpdateRotaionHorizontal(ctrls);
                UpdateRotationVertical(ctrls);
                
                yield return new WaitForEndOfFrame();
            }
        }

        float xVelocity;
        float smooth = 0.3f;
        private void UpdateRotaionHorizontal(UControls ctrl)
        {
            Vector3 eulerAngles = m_RectTransform.eulerAngles;
            // The needle's z follows the yaw plus a quarter turn, so a yaw of 0 gives 90.
            eulerAngles.z = ctrl.transform.eulerAngles.y + 90;
            m_RectTransform.eulerAngles = eulerAngles;
        }
        private void UpdateRotationVertical(UControls ctrl)
        {
            float x = ctrl.data.angleVA;
            // Vertical angles below 35 are held at 35, so the tilt of 90 - x never exceeds 55; an
            // angle of 60 gives a tilt of 30.
            if (x < 35)
            {
                x = 35;
            }
            float tilt = 90 - x;
          // Eases toward the target over about 0.3 s; xVelocity carries the easing speed from one
          // frame to the next.
          tilt = Mathf.SmoothDamp(m_RectTransform.localEulerAngles.x, tilt, ref xVelocity, smooth);   
            Vector3 localEulerAngles = m_RectTransform.localEulerAngles;
            localEulerAngles.x = tilt;
            m_RectTransform.localEulerAngles = localEulerAngles;
        }
    }
}
