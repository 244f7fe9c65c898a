/*
 * Adds a scene object from a template. A combo lists every non-abstract class in the class
 * database. Choosing a class fills a panel with one button for each template of that class,
 * grouped under category headings. Clicking a button creates a new GameObject and adds a component
 * whose type is resolved from a stored namespace and the template's machine name. PrepareGUI must
 * run first because it creates the combo and buttonHolder, which the handlers rely on.
 */
using UnityEngine;
using UnityEditor;
using System;
using System.Linq;
using System.Runtime;
using System.Collections.Generic;
using LANNETEC.OGUI;

namespace LANNETEC.Engine
{
	public class SceneTools : Window {
		float width = 200;
		float height = 500;
		/// <summary>
		/// Receives the template buttons and category labels; it is created in PrepareGUI, so
		/// ReconstructButtons needs PrepareGUI to have run.
		/// </summary>
		Panel buttonHolder;
		
		/// <summary>
		/// Holds every label and button ReconstructButtons attached to buttonHolder, so the next
		/// rebuild can detach them before adding new ones.
		/// </summary>
		List<Inline> buttons = new List<Inline>();
		
		public SceneTools ()
			: base ()
		{
		}
		
		[MenuItem ("Unity++/Scene Tools")]
		public static void ShowWindow ()
		{
			EditorWindow.GetWindow (typeof(SceneTools), false, "Scene Tools");
		}
		
		/// <summary>
		/// Resolves each database record to its ClassRecord, skips abstract classes and sorts the
		/// rest by display name; the machine name is the item key that Cb_OnChange reads back as
		/// SelectedKey.
		/// </summary>
		void FillCombo (ComboBox box)
		{
			box.Clear ();
			
			List<ClassDBRecord> recs = ClassManager.DB.database;
			
			List<ClassRecord> classes = new List<ClassRecord> ();
			foreach (ClassDBRecord rec in recs) {
				ClassRecord cl = ClassManager.GetClassByMachineName (rec.machineName);
				if (cl.isAbstract)
					continue;
				
				classes.Add (cl);
			}
			
			classes.Sort ((x, y) => x.className.CompareTo (y.className));
			
			foreach (ClassRecord cl in classes)
				box.Add (cl.machineName, cl.className, false);

		}

		void ReconstructButtons (ClassRecord SelectedTemplateType)
		{
			// The previous set is detached before anything is added; controls that no longer have
			// a parent are skipped.
			foreach (var button in buttons)
				if (button.Parent != null)
					button.Parent.RemoveControl (button);

			buttons = new List<Inline> ();

			// A null type leaves the panel empty after the old controls are removed.
			if (SelectedTemplateType == null)
				return;

			List<KeyValuePair<TemplateDBRecord, TemplateRecord>> recs = TemplateManager.FindTemplatesOfType (SelectedTemplateType.machineName);

			// Groups templates by category in first-seen order; catzNames holds the same keys as
			// catz so membership is checked on plain strings, and templates with an empty category
			// share one group keyed "".
			List<KeyValuePair<string, List<TemplateRecord>>> catz = new List<KeyValuePair<string, List<TemplateRecord>>> ();
			List<string> catzNames = new List<string> ();
			foreach (var r in recs) {
				TemplateRecord rec = r.Value;
				
				if (!catzNames.Contains (rec.Category)) {
					catzNames.Add (rec.Category);
					catz.Add (new KeyValuePair<string, List<TemplateRecord>> (rec.Category, new List<TemplateRecord> () ));
				}
				
				catz.Find (x => x.Key == rec.Category).Value.Add (rec);
			}
			
			// An empty key sorts before any named category, so the unnamed group is built first
			// and gets no heading.
			catz.Sort ((x, y) => x.Key.CompareTo (y.Key));
			
			foreach (var cat in catz) {
				List<TemplateRecord> temps = cat.Value;
				temps.Sort ((x, y) => x.TemplateName.CompareTo (y.TemplateName));
				
				// A category with a name gets a heading above its buttons; it is removed with them.
				if (cat.Key != "") {
					Label lLab = new Label (cat.Key);
					lLab.Parent = buttonHolder;
					lLab.Dock = DockStyle.Top;
					buttons.Add (lLab);
				}
				
				foreach (TemplateRecord r in temps)
				{
					Button btn = new Button (r.TemplateName);
					btn.Parent = buttonHolder;
					btn.Dock = DockStyle.Top;
					
					buttons.Add (btn);
					
					// The button is passed as sender and the template's machine name selects the
					// component type.
					btn.OnClick += delegate (object sender) {
						BtnClick (btn, r.TemplateMachineName);
					};
				}
			}
		}

		/// <summary>
		/// The component type is resolved as the output namespace plus the template's machine name,
		/// for example "LANNETEC.Game." + "Enemy" gives "LANNETEC.Game.Enemy". The namespace setting is
		/// created with the value "LANNETEC.Game" the first time it is read.
		/// </summary>
		void BtnClick (object sender, string machine)
		{
			GameObject go = new GameObject();
			string ns = Settings.GetOrSet("LANNETEC_Output_Namespace", "LANNETEC.Game") + ".";
			// Without an assembly name, Type.GetType searches only the calling assembly and the
			// core library.
			Type t = Type.GetType(ns + machine);
			go.AddComponent(t);
		}

		protected override void PrepareGUI ()
		{	
			// Resets the window to the fixed 200 x 500 size and keeps its current position.
			position = new Rect(position.x, position.y, width, height);
			
			Panel header = new Panel ();
			header.Dock = DockStyle.Top;
			header.Size.Height = 50;
			header.BackgroundColor = ColorSchemes.BackgroundColorDarker;
			header.BorderColor = ColorSchemes.BorderColor;
			
			Label lab = new Label ("Template type:");
			lab.Position = new Position (3,5);
			lab.Parent = header;
			
			buttonHolder = new Panel ();
			buttonHolder.Dock = DockStyle.Fill;
			
			ComboBox cb = new ComboBox ("<Select>");
			cb.Parent = header;
			cb.Position = new Position (0, 24);
			cb.Anchor = new Anchor (true, true, false, true);
			// The combo is as wide as the window.
			cb.Size.Width = width;
			FillCombo (cb);
			
			cb.OnChange += new ComboBox.OnChangeHandler (Cb_OnChange);
		}
		
		void Cb_OnChange (object sender)
		{
			// Only the header combo is wired to this handler, so sender is always that ComboBox.
			string key = ( sender as ComboBox ).SelectedKey;
			ClassRecord cls = ClassManager.GetClassByMachineName (key);
			
			ReconstructButtons (cls);
		}
	}
}
