/*
 * Mirrors the shared state of a five-page landscape UI, a picture viewer and a camera control as
 * plain integers so it can be exchanged as bytes. Bind hooks UI events so that each user change
 * updates the fields and calls send. GetBytes and GetData convert the state to bytes and back
 * through SocketTools, using one object list per part. Apply is a coroutine that drives the local
 * UI toward a received target, moving between pages by invoking the same buttons a user would
 * press. Floats are stored scaled and rounded: ×1000 for the viewer, ×100 for positions.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using VELNELIA.VALDEZO.UI;

namespace VELNELIA.VALDEZO
{
	[System.Serializable]
	public class OLData
	{
		public Page_1 p1 = new Page_1();
		public Page_2 p2 = new Page_2();
		public Page_3 p3 = new Page_3();
		public Page_4 p4 = new Page_4();
		public Page_5 p5 = new Page_5();

		public PictureViewerData pvd = new PictureViewerData ();
		public ControlsData csd = new ControlsData ();

		public OLData()
		{
			
		}

		/// <summary>
		/// Shared by every OLData, it carries SmoothDamp's velocity between Apply calls. It is
		/// zeroed whenever the target's controls are inactive, so the next follow starts from rest.
		/// </summary>
		static Vector3 velocityV3 = Vector3.zero;

		public IEnumerator Apply(OLData target)
		{
			if (PictureViewer.current != null)
			{
				// Viewer values are divided back by 1000: 457 becomes 0.457.
				PictureViewer.current.horizontalNormalizedPosition = target.pvd.horizontal * 0.001f;
				PictureViewer.current.verticalNormalizedPosition = target.pvd.vertical * 0.001f;
				PictureViewer.current.scale = target.pvd.scale * 0.001f;
			}

			if (target.csd.active == 1)
			{
				UControls ctrls = null;
				// Uses the main view's controls when no floor is active, otherwise those of the
				// active room.
				if (Manager.activeFloor == RoomFloor.None)
				{
					ctrls = Manager.main.controls;
				}
				else
				{
					ctrls = Manager.activeRoom.controls;
				}
				ctrls.data.angleHA = target.csd.angleH;
				ctrls.data.angleVA = target.csd.angleV;
				ctrls.data.distance = target.csd.distance;

				// One SmoothDamp step per Apply with a 0.1 s smooth time, so the position only
				// converges over repeated calls while the angles and distance jump straight to the
				// target.
				ctrls.transform.position = Vector3.SmoothDamp (ctrls.transform.position, target.csd.targetPos, ref velocityV3, 0.1f);


			}
			else
			{
				velocityV3 = Vector3.zero;
			}

			// Pages run in order, each only if this local copy marks it active. Each compares
			// itself with the target and, if the target shows another page, clicks through to it
			// instead of syncing its own fields.
			if (p1.active == 1)
			{
				yield return UCoroutine.Start (p1.Apply (target));
			}

			if (p2.active == 1)
			{
				yield return UCoroutine.Start (p2.Apply (target));
			}

			if (p3.active == 1)
			{
				yield return UCoroutine.Start (p3.Apply (target));
			}

			if (p4.active == 1)
			{
				yield return UCoroutine.Start (p4.Apply (target));
			}

			if (p5.active == 1)
			{
				yield return UCoroutine.Start (p5.Apply (target));
			}
		}

		/// <summary>
		/// Transport shape: one object list per part, in the order that part's Get writes it.
		/// </summary>
		[SerializeField]
		public class SerializableData
		{
			public List<object> p1;
			public List<object> p2;
			public List<object> p3;
			public List<object> p4;
			public List<object> p5;
			public List<object> pvd;
			public List<object> csd;
		}

		public static byte[] GetBytes(OLData data)
		{
			return SocketTools.ClassToBytes (new SerializableData (){
				p1 = data.p1.Get (),
				p2 = data.p2.Get (),
				p3 = data.p3.Get (),
				p4 = data.p4.Get (),
				p5 = data.p5.Get (),
				pvd = data.pvd.Get (),
				csd = data.csd.Get ()
			});
		}

		/// <summary>
		/// Each Set reads its list by position and unboxes to int, so the lists must come back
		/// holding boxed ints in Get's order.
		/// </summary>
		public static OLData GetData(byte[] bytes)
		{
			OLData result = new OLData ();
			SerializableData sData = SocketTools.BytesToClass<SerializableData> (bytes);
			result.p1.Set (sData.p1);
			result.p2.Set (sData.p2);
			result.p3.Set (sData.p3);
			result.p4.Set (sData.p4);
			result.p5.Set (sData.p5);
			result.pvd.Set (sData.pvd);
			result.csd.Set (sData.csd);
			return result;
		}

		public OLData Clone()
		{
			return new OLData () {
				p1 = p1.Clone(),
				p2 = p2.Clone(),
				p3 = p3.Clone(),
				p4 = p4.Clone(),
				p5 = p5.Clone(),
				pvd = pvd.Clone(),
				csd = csd.Clone()
			};
		}

		public override string ToString ()
		{
			return string.Format("{0}  {1}  {2}  {3}  {4}  {5}  {6}",
				p1.ToString(),
				p2.ToString(),
				p3.ToString(),
				p4.ToString(),
				p5.ToString(),
				pvd.ToString(),
				csd.ToString());
		}

		public void Bind(Callback send)
		{
			NUILandscape land = Manager.nui.landscape;
			// Each page receives its neighbours so its navigation buttons can switch their active
			// flags: pages 1 and 5 have one neighbour, pages 2 to 4 have two.
			p1.Bind (land.first, p2, send);
			p2.Bind (land.second, p1,p3, send);
			p3.Bind (land.third, p2,p4, send);
			p4.Bind (land.fourth, p3,p5, send);
			p5.Bind (land.fifth, p4, send);
		}
	}

	[System.Serializable]
	public class ControlsData
	{
		public int active;
		public int angleH;
		public int angleV;
		public int distance;
		public int targetX;
		public int targetY;
		public int targetZ;

		/// <summary>
		/// Positions are stored in hundredths: targetX 123 gives x 1.23.
		/// </summary>
		public Vector3 targetPos { get { return new Vector3 (targetX * 0.01f, targetY * 0.01f, targetZ * 0.01f); } }

		internal List<object> Get()
		{
			List<object> result = new List<object> ();
			result.Add (active);
			result.Add (angleH);
			result.Add (angleV);
			result.Add (distance);
			result.Add (targetX);
			result.Add (targetY);
			result.Add (targetZ);
			return result;
		}

		internal void Set(List<object> objs)
		{
			active = (int)objs [0];
			angleH = (int)objs [1];
			angleV = (int)objs [2];
			distance = (int)objs [3];
			targetX = (int)objs [4];
			targetY = (int)objs [5];
			targetZ = (int)objs [6];
		}

		public ControlsData Clone()
		{
			return new ControlsData () {
				active = active,
				angleH = angleH,
				angleV = angleV,
				distance = distance,
				targetX = targetX,
				targetY = targetY,
				targetZ = targetZ
			};
		}

		public override string ToString ()
		{
			return "CSD:{active = " + active + 
				", angleH = " + angleH +
				", angleV = " + angleV + 
				", distance = " + distance +
				", targetX = " + targetX + 
				", targetY = " + targetY + 
				", targetZ = " + targetZ + "}";
		}

		/// <summary>
		/// Inverse of targetPos: x 1.234 is stored as 123, angles and distance are rounded to whole
		/// numbers, and active is left unchanged.
		/// </summary>
		public void Update(UControls ctrls)
		{
			angleH = Mathf.RoundToInt (ctrls.data.angleHA);
			angleV = Mathf.RoundToInt (ctrls.data.angleVA);
			distance = Mathf.RoundToInt (ctrls.data.distance);
			targetX = Mathf.RoundToInt (ctrls.transform.position.x * 100);
			targetY = Mathf.RoundToInt (ctrls.transform.position.y * 100);
			targetZ = Mathf.RoundToInt (ctrls.transform.position.z * 100);
		}
	}

	[System.Serializable]
	public class PictureViewerData
	{
		public int horizontal;
		public int vertical;
		public int scale;


		internal List<object> Get()
		{
			List<object> result = new List<object> ();
			result.Add (horizontal);
			result.Add (vertical);
			result.Add (scale);
			return result;
		}

		internal void Set(List<object> objs)
		{
			horizontal = (int)objs [0];
			vertical = (int)objs [1];
			scale = (int)objs [2];
		}

		public PictureViewerData Clone()
		{
			return new PictureViewerData () {
				horizontal = horizontal,
				vertical = vertical,
				scale = scale
			};
		}

		public override string ToString ()
		{
			return "PVD:{horizontal = " + horizontal + 
				", vertical = " + vertical +
				", scale = " + scale + "}";
		}

		public void Update(PictureViewer pv)
		{
			// Stored in thousandths: 0.4567 becomes 457, which Apply turns back into 0.457.
			horizontal = Mathf.RoundToInt (pv.horizontalNormalizedPosition * 1000);
			vertical = Mathf.RoundToInt (pv.verticalNormalizedPosition * 1000);
			scale = Mathf.RoundToInt (pv.scale * 1000);
		}
	}

	//Page1
	[System.Serializable]
	public class Page_1
	{
		public int location;
		public int intro;
		public int supports;
		public int roads;
		/// <summary>
		/// Page 1 starts as the active page; the other pages default to 0.
		/// </summary>
		public int active = 1;

		public IEnumerator Apply(OLData target)
		{
            if (active != 1) { yield break; }
			NUI1st ui = Manager.nui.landscape.first;

			Page_1 p = target.p1;
			// The target shows another page, so step forward through every page in between: target
			// page 4 runs Page_1.Next, Page_2.Next and Page_3.Next. No fields are synced on this
			// pass.
			if (p.active != active)
			{
				if (target.p2.active == 1)
				{
					//切换到二荧幕				
					yield return UCoroutine.Start (Next ());
				}
				else if (target.p3.active == 1)
				{
					yield return UCoroutine.Start (Next ());
					yield return UCoroutine.Start (Page_2.Next ());
				}
				else if (target.p4.active == 1)
				{
					yield return UCoroutine.Start (Next ());
					yield return UCoroutine.Start (Page_2.Next ());
					yield return UCoroutine.Start (Page_3.Next ());
				}
				else if (target.p5.active == 1)
				{
					yield return UCoroutine.Start (Next ());
					yield return UCoroutine.Start (Page_2.Next ());
					yield return UCoroutine.Start (Page_3.Next ());
					yield return UCoroutine.Start (Page_4.Next ());
				}
				yield break;
			}
			if (p.location != location)
			{
				// The field is updated before isOn so that the onValueChanged listener from Bind,
				// which fires when isOn changes, writes the same value back before calling send.
				location = p.location;
				ui.buttons.location.isOn = location == 1;
			}
			if (p.intro != intro)
			{
				intro = p.intro;
				ui.buttons.intro.isOn = intro == 1;
			}
			if (p.supports != supports)
			{
				supports = p.supports;
				ui.buttons.supports.isOn = supports == 1;
			}
			if (p.roads != roads)
			{
				roads = p.roads;
				ui.buttons.roads.isOn = roads == 1;
			}
		}

		public static IEnumerator Next()
		{
			NUI1st ui = Manager.nui.landscape.first;
			// Clicking roomType runs the listener added in Bind, which hands the active flag to
			// page 2 and sends; waiting to the end of the frame lets the UI switch.
			ui.buttons.roomType.onClick.Invoke ();
			yield return new WaitForEndOfFrame ();
		}

		/// <summary>
		/// This order defines the layout that Set reads back by index.
		/// </summary>
		internal List<object> Get()
		{
			List<object> result = new List<object> ();
			result.Add (active);
			result.Add (location);
			result.Add (intro);
			result.Add (supports);
			result.Add (roads);
			return result;
		}

		internal void Set(List<object> objs)
		{
			active = (int)objs [0];
			location = (int)objs [1];
			intro = (int)objs [2];
			supports = (int)objs [3];
			roads = (int)objs [4];
		}

		public Page_1 Clone()
		{
			return new Page_1 () {
				active = active,
				location = location,
				intro = intro,
				supports = supports,
				roads = roads
			};
		}

		public override string ToString ()
		{
			return "P1:{active = " + active + 
				", location = " + location + 
				", intro = " + intro + 
				", supports =" + supports + 
				", roads = " + roads + "}";
		}
			
		public void Bind(NUI1st ui, Page_2 p2, Callback send)
		{
			ui.buttons.location.onValueChanged.AddListener ((bool state) => {
				// Toggles are stored as 1 or 0, and every change is sent.
				location = state == true ? 1 : 0;
				send();
			});
			ui.buttons.intro.onValueChanged.AddListener ((bool state) => {
				intro = state == true ? 1 : 0;
				send();
			});
			ui.buttons.supports.onValueChanged.AddListener ((bool state) => {
				supports = state == true ? 1 : 0;
				send();
			});
			ui.buttons.roads.onValueChanged.AddListener ((bool state) => {
				roads = state == true ? 1 : 0;
				send();
			});
			ui.buttons.roomType.onClick.AddListener (() => {
				// Both flags are switched before sending, so the sent state has page 2 active and
				// page 1 inactive.
				p2.active = 1;
				active = 0;
				send();
			});
            
        }
	}

	//Page_2
	[System.Serializable]
	public class Page_2
	{
		public int active;
		/// <summary>
		/// -1 means no room type is selected, which the unactive toggle shows.
		/// </summary>
		public int activeButton = -1;

		public IEnumerator Apply(OLData target)
		{
            if (active != 1) { yield break; }
			NUI2nd ui = Manager.nui.landscape.second;

			Page_2 p = target.p2;
			if (p.active != active)
			{
				// A target on page 1 means going back; a later page is reached by stepping forward
				// through each page in between.
				if (target.p1.active == 1)
				{
					yield return UCoroutine.Start (Back ());
				}
				else if (target.p3.active == 1)
				{
					yield return UCoroutine.Start (Next ());
				}
				else if (target.p4.active == 1)
				{
					yield return UCoroutine.Start (Next ());
					yield return UCoroutine.Start (Page_3.Next ());
				}
				else if (target.p5.active == 1)
				{
					yield return UCoroutine.Start (Next ());
					yield return UCoroutine.Start (Page_3.Next ());
					yield return UCoroutine.Start (Page_4.Next ());
				}
				yield break;
			}

			if (p.activeButton != activeButton)
			{
				activeButton = p.activeButton;
				if (activeButton == -1)
				{
					ui.buttons.unactive.isOn = true;
				}
				else
				{
					// First throws InvalidOperationException if no button in the list has that
					// index.
					ui.buttons.list.First (b => b.index == activeButton).isOn = true;
				}
			}
		}

        public static IEnumerator Next()
        {
            NUI2nd ui = Manager.nui.landscape.second;
            ui.func.detail.onClick.Invoke();
            yield return new WaitForEndOfFrame();
            // After the detail click, waits frame by frame while Loading.isLoading is true, so any
            // following step runs only after loading ends.
            while (Loading.isLoading)
            {
                yield return new WaitForEndOfFrame();
            }
        }

		public static IEnumerator Back()
		{
			NUI2nd ui = Manager.nui.landscape.second;
			ui.topbar.back.onClick.Invoke ();
			yield return new WaitForEndOfFrame ();
		}

		internal List<object> Get()
		{
			List<object> result = new List<object> ();
			result.Add (active);
			result.Add (activeButton);
			return result;
		}

		internal void Set(List<object> objs)
		{
			active = (int)objs [0];
			activeButton = (int)objs [1];
		}

		public Page_2 Clone()
		{
			return new Page_2 () {
				activeButton = activeButton,
				active = active
			};
		}

		public override string ToString ()
		{
			return "P2:{active = " + active + 
				", activeButton = " + activeButton + "}";
		}

		public void Bind(NUI2nd ui, Page_1 p1, Page_3 p3, Callback send)
		{
			ui.buttons.unactive.onValueChanged.AddListener ((bool state) => {
				// Only a toggle switching on records and sends; switching one off sends nothing.
				if (state)
				{
					activeButton = -1;
					send();
				}
			});
			// Assigned as a hook so that buttons created later also get a listener that records
			// their index.
			ui.buttons.onCreateButton = (NUIRoomTypeButton button) =>
			{
				button.onValueChanged.AddListener ((bool state) => {
					if (state)
					{
						activeButton = button.index;
						send();
					}
				});
			};
			ui.topbar.back.onClick.AddListener (() => {
				// Back and detail hand the active flag to page 1 or page 3 before sending.
				p1.active = 1;
				active = 0;
				send ();
			});
			ui.func.detail.onClick.AddListener (() => {
                p3.active = 1;
				active = 0;
                send();
            });
		}
	}

}
