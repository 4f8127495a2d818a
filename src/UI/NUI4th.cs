/*
 * Groups the fourth layer's panels. Show goes to the top bar, buttons, function panel and building
 * list, and Active goes to the top bar, buttons and building list. The room list is hidden by
 * NUI4thBuildList rather than here.
 */
using UnityEngine;

namespace VELNELIA.VALDEZO.UI
{
    public class NUI4th : NUIBase
    {
        public NUI4thTopbar topbar;
        public NUI4thButtons buttons;
        public NUI4thBuildList buildList;
        public NUI4thRoomList roomList;
        public NUI4thFunc func;

        #region ===================================== MONO函数 ======================================

        void Awake()
        {
            // The layer starts hidden.
            Show(false);
        }

        #endregion

        #region ===================================== PUBLIC函数 ======================================

        public void Show(bool state)
        {
            topbar.Show(state);
            buttons.Show(state);
            func.Show(state);
            buildList.Show(state);
        }

        public override void Active(bool state)
        {
            base.Active(state);
            topbar.Active(state);
            buttons.Active(state);
            buildList.Active(state);
        }

        #endregion
    }
}
