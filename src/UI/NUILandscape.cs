/*
 * Groups the landscape screens (first through fifth, plus VR) and shows or hides them as one
 * through a CanvasGroup; Awake starts it hidden, and Init only initializes the first screen. Show
 * sets alpha and raycast blocking together, so a hidden panel stays active but is neither seen nor
 * clicked.
 */
using UnityEngine;

namespace VELNELIA.VALDEZO.UI
{
    public class NUILandscape : MonoBehaviour
    {
        [SerializeField]
        private CanvasGroup m_CanvasGroup;

        public NUI1st first;
        public NUI2nd second;
        public NUI3rd third;
        public NUI4th fourth;
        public NUI5th fifth;
        public NUIVR vr;

        void Awake()
        {
            Show(false);
        }

        public void Init()
        {
            first.Init();
        }

        public void Show(bool state)
        {
            if (state)
            {
                m_CanvasGroup.alpha = 1;
                m_CanvasGroup.blocksRaycasts = true;
            }
            else
            {
                m_CanvasGroup.alpha = 0;
                m_CanvasGroup.blocksRaycasts = false;
            }
        }
    }
}
