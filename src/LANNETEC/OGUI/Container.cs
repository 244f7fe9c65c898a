/*
 * Abstract base for UI containers that registers itself and owns its child controls. It keeps
 * their Order values and list order consistent, and rebuilds a render queue grouped by each
 * control's render priority after every add, remove or reorder. DrawChildren draws the groups from
 * lowest priority to highest, relying on that rebuilt queue.
 */
using UnityEngine;
using LANNETEC;
using System.Collections.Generic;

namespace LANNETEC.OGUI
{
	public abstract class Container {

		public Container() {
			WindowObjectRegister.AddObject(this);
			Controls = new List<Control>();
		}

		List<Control> Controls;
		Dictionary<int, List<Control>> RenderQueue;
		List<int> RenderLayers;

		public abstract int GetRenderPriority();
		public abstract Region GetDrawableArea();

		public List<Control> GetControls() {
			return Controls;
		}

		int ControlCounter = -1;
		int NextControlNumber() {
			ControlCounter++;
			return ControlCounter;
		}

		/// <summary>
		/// Groups controls by priority in list order, then sorts the keys. Example: priorities 2,
		/// 0, 2 give layers [0, 2], with both priority-2 controls in list order.
		/// </summary>
		public void RecomputeRenderQueue() {
			RenderQueue = new Dictionary<int, List<Control>> ();
			RenderLayers = new List<int> ();
			
			foreach (Control c in Controls) {
				int prio = c.GetRenderPriority ();
				if (RenderLayers.IndexOf (prio) != -1) {
					RenderQueue [prio].Add (c);
				} else {
					RenderLayers.Add (prio);
					RenderQueue.Add (prio, new List<Control> ());
					RenderQueue [prio].Add (c);
				}
			}
			
			RenderLayers.Sort ();
		}

		/// <summary>
		/// One past the highest Order, or 0 when the container is empty.
		/// </summary>
		int GetNextOrder() {
			int i = 0;
			foreach(Control a in Controls) {
				if(a.Order >= i)
					i = a.Order+1;
			}
			
			return i;
		}
		
		/// <summary>
		/// Moving the control to the front first shifts higher Orders down, so no gap is left after
		/// it is removed.
		/// </summary>
		public void RemoveControl(Control control) {
			BringToFront (control);
			Controls.Remove (control);
			
			RecomputeRenderQueue ();
		}

		public void AddControl(Control control) {
			control.Order = GetNextOrder ();
			if(control.Name == "")
				control.Name = control.ControlName () + NextControlNumber ().ToString().PadLeft(3, '0');
			control.Parent = this;
			Controls.Add (control);
			
			RecomputeRenderQueue ();
		}

		/// <summary>
		/// Example: Orders 0, 1, 2 with the last control sent back become 1, 2, 0.
		/// </summary>
		public void SendToBack(Control control) {
			foreach (Control c in Controls) {
				if(c.Order < control.Order)
					c.Order++;
			}
			
			control.Order = 0;
			Controls.Remove (control);
			Controls.Insert(0, control);
			
			RecomputeRenderQueue ();
		}

		/// <summary>
		/// Example: Orders 0, 1, 2 with the first control brought forward become 2, 0, 1.
		/// </summary>
		public void BringToFront(Control control) {
			int maxNumber = -1;
			
			foreach(Control c in Controls) {
				if(c.Order > control.Order)
					c.Order -= 1;
				if(c != control && c.Order > maxNumber)
					maxNumber = c.Order;
			}
			
			control.Order = maxNumber + 1;
			Controls.Remove (control);
			Controls.Add (control);
			
			RecomputeRenderQueue ();
		}

		public void DrawChildren() {
			if (Controls.Count == 0)
			return;

			Region controlArea = GetDrawableArea ();

			foreach (int prio in RenderLayers) {
				foreach (Control c in RenderQueue[prio]) {
					// The area is passed by ref, so any change a control's Draw makes is seen by
					// the controls drawn after it.
					c.Draw (ref controlArea);
				}
			}
		}
	}
}
