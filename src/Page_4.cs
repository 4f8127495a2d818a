/*
 * Holds the fourth page's state: the active flag and the selected trigger, building and room
 * indices, each starting at -1. Bind wires the fixed unactive toggles directly and installs
 * onCreateButton handlers, so buttons passed to them also write their index and call send. Apply
 * mirrors a received state. It either walks pages with Back and Next, or it selects the differing
 * indices through the static Active helpers. Get and Set flatten the four ints in a fixed order.
 */
using VELNELIA.VALDEZO.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace VELNELIA.VALDEZO
{
    [System.Serializable]
    public class Page_4
    {
        // page states
        public int active;
        public int activeTrigger = -1;
        public int activeBuild = -1;
        public int activeRoom = -1;

        /// <summary>
        /// Returns early when the target shows another page, skipping the selection fields. A
        /// target with no page active changes nothing.
        /// </summary>
        public IEnumerator Apply(OLData target)
        {
            if (active != 1) yield break;

            Page_4 p = target.p4;

            if (p.active != active)
            {
                if (target.p1.active == 1)
                {
                    // 4th -> 3rd
                    yield return UCoroutine.Start(Back());
                    // 3rd -> 2nd
                    yield return UCoroutine.Start(Page_3.Back());
                    // 2nd -> 1st
                    yield return UCoroutine.Start(Page_2.Back());
                }
                else if (target.p2.active == 1)
                {
                    // 4th -> 3rd
                    yield return UCoroutine.Start(Back());
                    // 3rd -> 2nd
                    yield return UCoroutine.Start(Page_3.Back());
                }
                else if (target.p3.active == 1)
                {
                    // One step back reaches the third page; the fifth page is one Next away.
                    yield return UCoroutine.Start(Back());
                }
                else if (target.p5.active == 1)
                {
                    yield return UCoroutine.Start(Next());
                }
                yield break;
            }

            // Each selection is compared and applied on its own, so one entry can change the
            // trigger, building and room together.
            if (p.activeTrigger != activeTrigger)
            {
                activeTrigger = p.activeTrigger;
                NUIRoomTriggerButton.Active(activeTrigger);
            }
            if (p.activeBuild != activeBuild)
            {
                activeBuild = p.activeBuild;
                NUIBuildButton.Active(activeBuild);
            }
            if (p.activeRoom != activeRoom)
            {
                activeRoom = p.activeRoom;
                NUIRoomButton.Active(activeRoom);
            }
        }

        public static IEnumerator Next()
        {
            NUI4th ui = Manager.nui.landscape.fourth;
            ui.func.position.onClick.Invoke();
            yield return new WaitForEndOfFrame();
        }
        /// <summary>
        /// Unlike Page_3.Back, this does not wait for loading after the click.
        /// </summary>
        public static IEnumerator Back()
        {
            NUI4th ui = Manager.nui.landscape.fourth;
            ui.topbar.back.onClick.Invoke();
            yield return new WaitForEndOfFrame();
        }

        /// <summary>
        /// The order active, activeTrigger, activeBuild, activeRoom is the order Set reads back.
        /// </summary>
        internal List<object> Get()
        {
            List<object> list = new List<object>();
            list.Add(active);
            list.Add(activeTrigger);
            list.Add(activeBuild);
            list.Add(activeRoom);
            return list;
        }

        internal void Set(List<object> objs)
        {
            active = (int)objs[0];
            activeTrigger = (int)objs[1];
            activeBuild = (int)objs[2];
            activeRoom = (int)objs[3];
        }

        public Page_4 Clone() { return new Page_4() { active = active, activeTrigger = activeTrigger, activeBuild = activeBuild, activeRoom = activeRoom }; }

        public override string ToString()
        {
            return "P4:{active = " + active + ", activeTrigger = " + activeTrigger + ", activeBuild = " + activeBuild + ", activeRoom =" + activeRoom + "}";
        }

        public void Bind(NUI4th ui, Page_3 p3, Page_5 p5, Callback send)
        {
            // Each unactive toggle resets its selection to -1 when switched on.
            ui.buttons.unactive.onValueChanged.AddListener(delegate (bool state)
            {
                if (state)
                {
                    activeTrigger = -1;
                    send();
                }
            });
            // Assigned with =, so this replaces any earlier handler rather than adding one.
            ui.buttons.onCreateButton = delegate (NUIRoomTriggerButton button)
            {
                // Triggers react only to being switched on; switching one off leaves activeTrigger
                // unchanged.
                button.onValueChanged.AddListener(delegate (bool state)
                {
                    if (state)
                    {
                        activeTrigger = button.index;
                        send();
                    }
                });
            };
            ui.buildList.unactive.onValueChanged.AddListener(delegate (bool state)
            {
                if (state)
                {
                    activeBuild = -1;
                    send();
                }
            });
            ui.buildList.onCreateButton = delegate (NUIBuildButton button)
            {
                button.onValueChanged.AddListener(delegate (bool state)
                {
                    if (state)
                    {
                        activeBuild = button.index;
                        send();
                    }
                    else
                    {
                        // Clears the selection only when the button going off is the current one.
                        // If building 5 turns on before building 2 turns off, activeBuild is 5,
                        // the test 2 == 5 fails and nothing extra is sent. In the opposite order,
                        // -1 is sent first, then 5.
                        if (activeBuild == button.index)
                        {
                            activeBuild = -1;
                            send();
                        }
                    }
                });
            };
            ui.roomList.unactive.onValueChanged.AddListener(delegate (bool state)
            {
                if (state)
                {
                    activeRoom = -1;
                    send();
                }
            });
            ui.roomList.onCreateButton = delegate (NUIRoomButton button)
            {
                button.onValueChanged.AddListener(delegate (bool state)
                {
                    if (state)
                    {
                        activeRoom = button.index;
                        send();
                    }
                    else
                    {
                        // Rooms follow the same rule as buildings.
                        if (activeRoom == button.index)
                        {
                            activeRoom = -1;
                            send();
                        }
                    }
                });
            };
            // Back and position set the neighbouring page's active flag before sending.
            ui.topbar.back.onClick.AddListener(delegate ()
            {
                p3.active = 1;
                active = 0;
                send();
            });
            ui.func.position.onClick.AddListener(delegate ()
            {
                p5.active = 1;
                active = 0;
                send();
            });
        }
    }
}
