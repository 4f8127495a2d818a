/*
 * Holds the fifth page's state, which is only its active flag. When this page is current and the
 * target shows another page, Apply calls Back on each page in turn down to the target. Bind marks
 * the fourth page active and sends when back is clicked.
 */
using VELNELIA.VALDEZO.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace VELNELIA.VALDEZO
{
    [System.Serializable]
    public class Page_5
    {
        // page states
        public int active;

        /// <summary>
        /// For example, a target with p2 active runs Back here, then Page_4.Back and Page_3.Back,
        /// three steps in all. A target with no page active changes nothing.
        /// </summary>
        public IEnumerator Apply(OLData target)
        {
            if (active != 1) yield break;

            if (target.p5.active != active)
            {
                if (target.p1.active == 1)
                {
                    // 5th -> 4th
                    yield return UCoroutine.Start(Back());
                    // 4th -> 3rd
                    yield return UCoroutine.Start(Page_4.Back());
                    // 3rd -> 2nd
                    yield return UCoroutine.Start(Page_3.Back());
                    // 2nd -> 1st
                    yield return UCoroutine.Start(Page_2.Back());
                }
                else if (target.p2.active == 1)
                {
                    // 5th -> 4th
                    yield return UCoroutine.Start(Back());
                    // 4th -> 3rd
                    yield return UCoroutine.Start(Page_4.Back());
                    // 3rd -> 2nd
                    yield return UCoroutine.Start(Page_3.Back());
                }
                else if (target.p3.active == 1)
                {
                    // Two steps: fifth to fourth, then fourth to third.
                    yield return UCoroutine.Start(Back());
                    yield return UCoroutine.Start(Page_4.Back());
                }
                else if (target.p4.active == 1)
                {
                    yield return UCoroutine.Start(Back());
                }
                yield break;
            }
        }

        /// <summary>
        /// Invoking onClick also runs any listener that Bind added to the back button.
        /// </summary>
        public static IEnumerator Back()
        {
            NUI5th ui = Manager.nui.landscape.fifth;
            ui.back.onClick.Invoke();
            yield return new WaitForEndOfFrame();
        }

        internal List<object> Get()
        {
            List<object> list = new List<object>();
            list.Add(active);
            return list;
        }

        /// <summary>
        /// objs[0] must be a boxed int.
        /// </summary>
        internal void Set(List<object> objs)
        {
            active = (int)objs[0];
        }

        public Page_5 Clone() { return new Page_5() { active = active }; }

        public override string ToString()
        {
            return "P5:{active = " + active + "}";
        }

        public void Bind(NUI5th ui, Page_4 p4, Callback send)
        {
            ui.back.onClick.AddListener(delegate ()
            {
                p4.active = 1;
                active = 0;
                send();
            });
        }
    }
}
