/*
 * Holds the third page's state as ints: the active flag, plan and size toggles as 0 or 1, and the
 * selected floor, which starts at -1. Bind turns local UI changes into field updates plus a send
 * callback. Apply drives the UI toward a received state by invoking the same buttons. Get and Set
 * flatten the fields into a positional list.
 */
using VELNELIA.VALDEZO.UI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace VELNELIA.VALDEZO
{
    [System.Serializable]
    public class Page_3
    {
        // page states
        public int active;
        // board states
        public int plan;
        public int size;
        public int floor = -1;

        /// <summary>
        /// Acts only while this page is current. If the target shows another page, it walks there
        /// with Back and Next and returns without touching plan, size or floor. Otherwise it
        /// applies only the fields that differ. For example, a target with p5 active runs Next,
        /// then Page_4.Next.
        /// </summary>
        public IEnumerator Apply(OLData target)
        {
            if (active != 1) yield break;

            NUI3rd ui = Manager.nui.landscape.third;

            Page_3 p = target.p3;

            if (p.active != active)
            {
                if (target.p1.active == 1)
                {
                    // 3rd -> 2nd
                    yield return UCoroutine.Start(Back());
                    // 2nd -> 1st
                    yield return UCoroutine.Start(Page_2.Back());
                }
                else if (target.p2.active == 1)
                {
                    // 3rd -> 2nd
                    yield return UCoroutine.Start(Back());
                }
                else if (target.p4.active == 1)
                {
                    // 3rd -> 4th
                    yield return UCoroutine.Start(Next());
                }
                else if (target.p5.active == 1)
                {
                    // 3rd -> 4th
                    yield return UCoroutine.Start(Next());
                    // 4th -> 5th
                    yield return UCoroutine.Start(Page_4.Next());
                }

                yield break;
            }

            if (p.plan != plan)
            {
                plan = p.plan;
                ui.buttons.plan.isOn = plan == 1;
            }
            if (p.size != size)
            {
                size = p.size;
                ui.buttons.size.isOn = size == 1;
            }
            if (p.floor != floor)
            {
                floor = p.floor;
                // First throws InvalidOperationException if no floor button carries this value;
                // afterwards Apply waits out any load before finishing.
                ui.floors.list.First(b => (int)b.floor == floor).isOn = true;
                while (Loading.isLoading)
                {
                    yield return new WaitForEndOfFrame();
                }
            }
        }

        public static IEnumerator Next()
        {
            NUI3rd ui = Manager.nui.landscape.third;
            ui.buttons.walk.onClick.Invoke();
            yield return new WaitForEndOfFrame();
        }
        /// <summary>
        /// Unlike Next, this waits for loading to end after returning to the second page.
        /// </summary>
        public static IEnumerator Back()
        {
            NUI3rd ui = Manager.nui.landscape.third;
            ui.topbar.back.onClick.Invoke();
            yield return new WaitForEndOfFrame();
            while (Loading.isLoading)
            {
                yield return new WaitForEndOfFrame();
            }
        }

        /// <summary>
        /// The order active, plan, size, floor is the order Set reads back.
        /// </summary>
        internal List<object> Get()
        {
            List<object> list = new List<object>();
            list.Add(active);
            list.Add(plan);
            list.Add(size);
            list.Add(floor);
            return list;
        }

        internal void Set(List<object> objs)
        {
            // Each entry must be a boxed int; unboxing any other type throws.
            active = (int)objs[0];
            plan = (int)objs[1];
            size = (int)objs[2];
            floor = (int)objs[3];
        }

        public Page_3 Clone() { return new Page_3() { active = active, plan = plan, size = size, floor = floor }; }

        public override string ToString()
        {
            return "P3:{active = " + active + ", plan = " + plan + ", size = " + size + ", activeFloor =" + floor + "}";
        }

        /// <summary>
        /// The plan and size toggles send only when switched on, so switching one off updates the
        /// field silently. The back and walk buttons set the neighbouring page's active flag before
        /// sending.
        /// </summary>
        public void Bind(NUI3rd ui, Page_2 p2, Page_4 p4, Callback send)
        {
            ui.buttons.plan.onValueChanged.AddListener(state => { plan = (state ? 1 : 0); if (state) send(); });
            ui.buttons.size.onValueChanged.AddListener(state => { size = (state ? 1 : 0); if (state) send(); });
            for (int i = 0, n = ui.floors.list.Count; i < n; i++)
            {
                NUIRoomFloorButton button = ui.floors.list[i];
                button.onValueChanged.AddListener(delegate (bool state)
                {
                    if (state) { floor = (int)button.floor; send(); }
                });
            }
            ui.topbar.back.onClick.AddListener(delegate ()
            {
                p2.active = 1;
                active = 0;
                send();
            });
            ui.buttons.walk.onClick.AddListener(delegate ()
            {
                p4.active = 1;
                active = 0;
                send();
            });
        }
    }
}
