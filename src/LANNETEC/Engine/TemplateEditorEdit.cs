/*
 * Modal dialog for creating a template or changing one's readable name, machine name and category.
 * The opener sets TemplateRec, ParentClass, PreCategory and Mode, and PrepareGUI builds the form
 * from them. P_OnConfirm checks that both names are filled in and then calls
 * TemplateManager.Create or Edit, keeping the dialog open when a check or the manager call fails.
 */
using UnityEngine;
using UnityEditor;
using System.Runtime;
using LANNETEC.OGUI;

namespace LANNETEC.Engine
{
	public class TemplateEditorEdit : Window {
		/// <summary>
		/// The dialog is fixed at 300 x 115, which is also its minimum size.
		/// </summary>
		const int width = 300;
		const int height = 115;
		
		TextBox tbMachineName;
		TextBox tbName;
		TextBox tbCategory;
		
		public enum EditorEditMode { Create = 0, Edit = 1 };
		
		/// <summary>
		/// Required in Edit mode; Create mode never reads it.
		/// </summary>
		public TemplateRecord TemplateRec = null;
		/// <summary>
		/// Machine name of the class that a created template belongs to.
		/// </summary>
		public string ParentClass = "";
		/// <summary>
		/// Category prefilled in Create mode; in Edit mode the record's own category replaces it.
		/// </summary>
		public string PreCategory = "";
		public EditorEditMode Mode = EditorEditMode.Create;

		public TemplateEditorEdit ()
			: base ()
		{
		}

		protected override void PrepareGUI ()
		{
			// After logging and closing, the rest of PrepareGUI still runs, and every fill from
			// the record is guarded by a null check.
			if (TemplateRec == null && Mode == EditorEditMode.Edit) {
				Debug.LogError ("TemplateRec not set while opening TemplateEditorEdit in Edit mode.");
				Close ();
			}

			position = new Rect (position.x, position.y, width, height);
			minSize = new Vector2 (width, height);
			
			string acceptText = Mode == EditorEditMode.Create ? "Create" : "Save";

			DialogConfirmPanel dlg = new DialogConfirmPanel (this, position, acceptText, "Cancel");
			dlg.OnConfirm += new DialogConfirmPanel.OnConfirmHandler (P_OnConfirm);
			
			Label lName = new Label ("Readable name:");
			lName.Position = new Position (10, 10);
			Label lMachine = new Label ("Machine name:");
			lMachine.Position = new Position (10, 35);
			Label lCat = new Label ("Category:");
			lCat.Position = new Position (10, 60);
			
			tbName = new TextBox (31);
			tbName.Anchor = new Anchor (true, true, false, true);
			tbName.Position = new Position (120, 10);
			tbName.Size.Width = 176;
			
			if (Mode == EditorEditMode.Edit && TemplateRec != null) {
				tbName.Value = TemplateRec.TemplateName;
			}
			
			tbMachineName = new TextBox (31);
			tbMachineName.Anchor = new Anchor (true, true, false, true);
			tbMachineName.Position = new Position (120, 35);
			tbMachineName.Size.Width = 176;
			tbMachineName.Mask = MaskTemplates.MachineName;
			
			if (Mode == EditorEditMode.Edit && TemplateRec != null) {
				tbMachineName.Value = TemplateRec.TemplateMachineName;
			}
			
			tbCategory = new TextBox (31);
			tbCategory.Anchor = new Anchor (true, true, false, true);
			tbCategory.Position = new Position (120, 60);
			tbCategory.Size.Width = 176;
			
			if (PreCategory != "") {
				tbCategory.Value = PreCategory;
			}
			// Applied after PreCategory, so an edited template shows its own category.
			if (Mode == EditorEditMode.Edit && TemplateRec != null) {
				tbCategory.Value = TemplateRec.Category;
			}
		}
		
		void P_OnConfirm (DialogConfirmPanel.ConfirmFeedback f)
		{
			if (tbMachineName.Value == "" || tbName.Value == "") {
				EditorUtility.DisplayDialog ("Invalid name", "Template name or machine name is invalid.\nPlease choose another name.", "OK");
				f.Close = false;
			} else {
				// A false return from either manager call sets f.Close to false, keeping the
				// dialog open so the values can be corrected.
				if (Mode == EditorEditMode.Create) {
					if (!TemplateManager.Create (tbName.Value, tbMachineName.Value, ParentClass, tbCategory.Value, true))
						f.Close = false;
				}
				
				if (Mode == EditorEditMode.Edit) {
					if (!TemplateManager.Edit (TemplateRec, tbName.Value, tbMachineName.Value,  tbCategory.Value))
						f.Close = false;
				}
			}
		}
	}
}
