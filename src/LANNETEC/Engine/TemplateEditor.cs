/*
 * Editor window for browsing and editing templates of a chosen class. Picking a class in the
 * header combo runs SwitchTempType, which stores the class, shows the toolbar and rebuilds a tree
 * of that class's templates grouped by category. Selecting a tree item loads the template's
 * exposed properties into the attribute table. Add and Edit open TemplateEditorEdit as a modal
 * child. Attribute editing opens PropertyWindowInstanceValues and remembers the record, template
 * and property in three fields, which TemplateEditor_OnModalReturn later writes back. Category
 * nodes carry CATEGORY_PREFIX in their machine name so they can be told apart from templates.
 */
using UnityEngine;
using UnityEditor;
using System;
using System.Linq;
using System.Reflection;
using System.Runtime;
using System.Collections.Generic;
using LANNETEC.OGUI;

namespace LANNETEC.Engine
{
	public class TemplateEditor : Window {
		TreeView hierarchyTreeView = null;
		Label infoLabel = null;
		Panel attributeCanvas = null;
		Table attributeTable = null;
		
		ComboBox templateTypesCombo = null;
		/// <summary>
		/// Right-docked toolbar inside the header; SetButtons recomputes its width from the four
		/// buttons.
		/// </summary>
		Panel tools = null;
		Button bAdd;
		Button bEdit;
		Button bRemove;
		Button aEdit;
		
		/// <summary>
		/// Null until a class is picked; every action handler checks it before doing anything.
		/// </summary>
		ClassRecord SelectedTemplateType = null;
		TemplateEditorEdit tempEditorEdit = null;
		
		/// <summary>
		/// Marks tree items that are category nodes, e.g. category "Weapons" gets the machine name
		/// "__CATEGORY__@Weapons".
		/// </summary>
		const string CATEGORY_PREFIX = "__CATEGORY__@";

		[MenuItem ("Unity++/Template Editor")]
		public static void ShowWindow ()
		{
			// Whether the window opens as a utility window comes from a setting that is stored as
			// "True" the first time it is read; bool.Parse throws if the stored text is not a
			// boolean.
			EditorWindow.GetWindow (typeof(TemplateEditor), bool.Parse(Settings.GetOrSet("LANNETEC_windows_as_utility", true.ToString())), "Template Editor");
		}

		/// <summary>
		/// Builds the same listing as the scene tools combo: non-abstract classes sorted by display
		/// name, keyed by machine name.
		/// </summary>
		void FillTemplateCombo ()
		{
			templateTypesCombo.Clear ();
			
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
				templateTypesCombo.Add (cl.machineName, cl.className, false);

		}

		/// <summary>
		/// Groups templates by category, then sorts the categories and the templates within each by
		/// name. Named categories become parent nodes, and templates with an empty category are
		/// added at root level because categoryItem stays null.
		/// </summary>
		void ReconstructTree ()
		{
			hierarchyTreeView.Clear ();
			
			if (SelectedTemplateType == null)
				return;

			List<KeyValuePair<TemplateDBRecord, TemplateRecord>> recs = TemplateManager.FindTemplatesOfType (SelectedTemplateType.machineName);
			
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
			
			catz.Sort ((x, y) => x.Key.CompareTo (y.Key));
			
			foreach (var cat in catz) {
				List<TemplateRecord> temps = cat.Value;
				temps.Sort ((x, y) => x.TemplateName.CompareTo (y.TemplateName));
				
				TreeView.TreeViewItem categoryItem = null;
				if (cat.Key != "") {
					categoryItem = new TreeView.TreeViewItem (CATEGORY_PREFIX + cat.Key, cat.Key);
					hierarchyTreeView.AddItem (categoryItem, null);
				}
				
				foreach (TemplateRecord rec in temps)
				{
					TreeView.TreeViewItem titem = new TreeView.TreeViewItem (rec.TemplateMachineName, rec.TemplateName);
					hierarchyTreeView.AddItem (titem, categoryItem);
				}
			}
			
			hierarchyTreeView.Refresh ();
		}
		
		/// <summary>
		/// Positions chain from left to right. With widths 60, 60, 80 and 90, the buttons start at
		/// 3, 66, 129 and 222 and the last ends at 312. The panel is 290 + 25 = 315 wide, which
		/// leaves a 3 px margin on the right.
		/// </summary>
		void SetButtons (string name)
		{
			bAdd.Text = "New " + name;
			bEdit.Text = "Edit " + name;
			bRemove.Text = "Remove " + name;
			tools.Size.Width = bAdd.Size.Width + bRemove.Size.Width + bEdit.Size.Width + aEdit.Size.Width + 25;
			
			bAdd.Position = new Position (3, 3);
			bEdit.Position = new Position (bAdd.Position.X + bAdd.Size.Width + 3, 3);
			bRemove.Position = new Position (bEdit.Position.X + bEdit.Size.Width + 3, 3);
			aEdit.Position = new Position (bRemove.Position.X + bRemove.Size.Width + 13, 3);
			
			bAdd.Visible = true;
			bEdit.Visible = true;
			bRemove.Visible = true;
			aEdit.Visible = true;
		}
		
		protected override void PrepareGUI ()
		{
			Panel header = new Panel ();
			header.Dock = DockStyle.Top;
			header.Size.Height = 25;
			header.BorderColor = ColorSchemes.BorderColorDarker;
			
			Panel footer = new Panel ();
			footer.Dock = DockStyle.Bottom;
			footer.Size.Height = 25;
			footer.BorderColor = ColorSchemes.BorderColorDarker;
			
			infoLabel = new Label ();
			infoLabel.Parent = footer;
			infoLabel.Size.Width = footer.Size.Width - 16;
			infoLabel.Anchor = new Anchor (true, true, true, true);
			infoLabel.Position = new Position (8, 5);
			
			SplitContainer c = new SplitContainer (SplitContainer.ModeType.Horizontal, 25, SplitContainer.SizeType.Percentage, SplitContainer.PanelWho.First);
			c.Dock = DockStyle.Fill;
			
			attributeCanvas = new Panel ();

			attributeCanvas.Parent = c.GetPanel (SplitContainer.PanelWho.Second);
			attributeCanvas.Dock = DockStyle.Fill;
			attributeCanvas.Size = c.GetPanel (SplitContainer.PanelWho.Second).Size;
			attributeCanvas.BackgroundColor = ColorSchemes.BackgroundColorDarker;
			attributeCanvas.SizeMode = Panel.SizeModeType.Clip;
			
			attributeTable = new Table (new string [] { "Attribute", "Type", "Value" });
			attributeTable.Parent = attributeCanvas;
			attributeTable.Columns[0].Width = 200;
			attributeTable.Columns[1].Width = 100;
			attributeTable.Size.Width = attributeCanvas.Size.Width;
			attributeTable.Anchor = new Anchor(true, true, true, true);
			attributeTable.BackgroundColor = ColorSchemes.BackgroundColor;
			attributeTable.OnDoubleClick += new Table.OnDoubleClickHandler (AttributeTable_OnDoubleClick);
			
			Panel hierarchyCanvas = new Panel ();

			hierarchyCanvas.Parent = c.GetPanel (SplitContainer.PanelWho.First);
			hierarchyCanvas.Dock = DockStyle.Fill;
			
			hierarchyTreeView = new TreeView ();
			hierarchyTreeView.Parent = hierarchyCanvas;
			hierarchyTreeView.Dock = DockStyle.Fill;
			
			// While no class is selected this only clears the tree.
			ReconstructTree ();
			
			hierarchyTreeView.Refresh ();
			
			hierarchyTreeView.OnSelectionChange += new TreeView.OnSelectionChangeHandler (HierarchyTreeView_OnSelectionChange);
			hierarchyTreeView.OnDoubleClick += new TreeView.OnDoubleClickHandler (HierarchyTreeView_OnDoubleClick);
			hierarchyTreeView.ExpandAll ();
			
			Label lab = new Label ("Template type:", true);
			lab.Parent = header;
			lab.Position = new Position (8, 4);
			
			templateTypesCombo = new ComboBox ("<Select Type>");
			templateTypesCombo.Parent = header;
			templateTypesCombo.Position = new Position (120, 2);
			FillTemplateCombo ();
			
			templateTypesCombo.OnChange += new ComboBox.OnChangeHandler (TemplateTypesCombo_OnChange);
			
			// All four toolbar buttons start hidden; SetButtons shows them once a class is chosen,
			// and SwitchTempType hides them again for a null class.
			bAdd = new Button ("Add");
			bAdd.Anchor = new Anchor (true, true, false, false);
			bAdd.Visible = false;
			bAdd.OnClick += new Button.OnClickHandler (BAdd_OnClick);
			
			bEdit = new Button ("Edit");
			bEdit.Anchor = new Anchor (true, true, false, false);
			bEdit.Visible = false;
			bEdit.OnClick += new Button.OnClickHandler (BEdit_OnClick);
			
			bRemove = new Button ("Remove");
			bRemove.Anchor = new Anchor (true, true, false, false);
			bRemove.Visible = false;
			bRemove.OnClick += new Button.OnClickHandler (BRemove_OnClick);
			
			aEdit = new Button ("Edit Attribute");
			aEdit.Anchor = new Anchor (true, true, false, false);
			aEdit.Visible = false;
			aEdit.OnClick += new Button.OnClickHandler (AEdit_OnClick);
			
			tools = new Panel (header);
			tools.Dock = DockStyle.Right;
			
			bAdd.Parent = tools;
			bEdit.Parent = tools;
			bRemove.Parent = tools;
			aEdit.Parent = tools;
			
			// Both kinds of modal dialog report back through this one handler, which tells them
			// apart by childType.
			OnModalReturn += new Window.OnModalReturnHandler (TemplateEditor_OnModalReturn);
		}

		/// <summary>
		/// A row double-click and the Edit Attribute button both act on the table's currently
		/// selected row.
		/// </summary>
		void AttributeTable_OnDoubleClick (object sender, int row)
		{
			EditAttribute ();
		}
		
		void AEdit_OnClick (object sender)
		{
			EditAttribute ();
		}
		
		/// <summary>
		/// Every change of tree selection reloads the attribute table for the new item.
		/// </summary>
		void HierarchyTreeView_OnSelectionChange (object sender, string machineName, string displayName, int internalId)
		{
			SelectedTemplate ();
		}
		
		void BRemove_OnClick (object sender)
		{
			RemoveTemplate ();
		}
		
		void HierarchyTreeView_OnDoubleClick (object sender, string machineName, string displayName, int internalId)
		{
			EditTemplate ();
		}
		
		void BEdit_OnClick (object sender)
		{
			EditTemplate ();
		}
		
		/// <summary>
		/// Editor dialog results refresh the tree and reselect the last template the manager
		/// touched, whatever its category. Attribute dialogs closed with Done are written back: the edited
		/// PropertyBase is serialized into its record, both assets are marked dirty and saved, and
		/// then the table is reloaded.
		/// </summary>
		void TemplateEditor_OnModalReturn (DialogResult result, System.Type childType, object child)
		{
			if (childType == typeof(TemplateEditorEdit)) {
				if (result != DialogResult.Cancel) {
					ReconstructTree ();
					hierarchyTreeView.SelectByMychineName (TemplateManager.LastManipulatedTemplateName);
				}
			}
			
			// Only OK writes back, and it relies on the three lastEdited fields set by the most
			// recent EditAttribute call.
			if (childType == typeof(PropertyWindowInstanceValues) && result == DialogResult.OK) {
				AssetDatabase.Refresh ();
				
				lastEditedProperty.PropertySerialized = lastEditedPropertyBase.ToSerialized (lastEditedProperty.PropertyType);
				EditorUtility.SetDirty (lastEditedProperty);
				EditorUtility.SetDirty (lastEditedTemplate);
				AssetDatabase.SaveAssets ();
				
				LoadAttributes (lastEditedTemplate);
			}
		}
		
		void BAdd_OnClick (object sender)
		{
			AddTemplate ();
		}
		
		/// <summary>
		/// Gives the category to prefill for a new template. A category node yields the text after
		/// the prefix, e.g. "Weapons". A template yields its own category, and no selection or an
		/// unknown machine name yields "".
		/// </summary>
		string CurrentCategory ()
		{
			string currentCategory = "";
			if (hierarchyTreeView.SelectedItem != null) {
				string machine = hierarchyTreeView.SelectedItem.MachineName;
				// An index of 0 means the machine name starts with the prefix.
				if (machine.IndexOf (CATEGORY_PREFIX) == 0) {
					currentCategory = machine.Substring (CATEGORY_PREFIX.Length);
				} else {
					TemplateRecord rec = TemplateManager.GetTemplateByMachineName (machine);
					if (rec != null)
						if (rec.Category != "")
							currentCategory = rec.Category;
				}
			}
			
			return currentCategory;
		}

		/// <summary>
		/// Opens the create dialog as this window's modal child and sets its fields after GetWindow
		/// returns: no record, the parent class, the prefilled category and Create mode.
		/// </summary>
		void AddTemplate ()
		{
			if (SelectedTemplateType != null) {
				tempEditorEdit = EditorWindow.GetWindow (typeof(TemplateEditorEdit), true, "Create " + SelectedTemplateType.className) as TemplateEditorEdit;
				ModalChild = tempEditorEdit;
				
				tempEditorEdit.TemplateRec = null;
				tempEditorEdit.ParentClass = SelectedTemplateType.machineName;
				tempEditorEdit.PreCategory = CurrentCategory ();
				tempEditorEdit.Mode = TemplateEditorEdit.EditorEditMode.Create;
			}
		}
		
		/// <summary>
		/// The edit dialog opens only when the selected item resolves to a template record.
		/// </summary>
		void EditTemplate ()
		{
			if (SelectedTemplateType != null && hierarchyTreeView.SelectedItem != null) {
				string machine = hierarchyTreeView.SelectedItem.MachineName;
				
				TemplateRecord rec = TemplateManager.GetTemplateByMachineName (machine);
				if (rec != null) {
					tempEditorEdit = EditorWindow.GetWindow (typeof(TemplateEditorEdit), true, "Edit " + SelectedTemplateType.className) as TemplateEditorEdit;
					ModalChild = tempEditorEdit;

					tempEditorEdit.TemplateRec = rec;
					tempEditorEdit.ParentClass = SelectedTemplateType.machineName;
					tempEditorEdit.Mode = TemplateEditorEdit.EditorEditMode.Edit;
				}
			}
		}
		
		void RemoveTemplate ()
		{
			if (SelectedTemplateType != null && hierarchyTreeView.SelectedItem != null) {
				string machine = hierarchyTreeView.SelectedItem.MachineName;
				
				// The tree is rebuilt and re-expanded only when the manager reports the removal
				// succeeded.
				if (TemplateManager.Remove (machine, true)) {
					ReconstructTree ();
					hierarchyTreeView.ExpandAll ();
				}
			}
		}

		void TemplateTypesCombo_OnChange (object sender)
		{
			string key = templateTypesCombo.SelectedKey;
			ClassRecord cls = ClassManager.GetClassByMachineName (key);
			
			SwitchTempType (cls);
			
		}
		
		/// <summary>
		/// A null class hides the toolbar. In every case the tree is rebuilt and the attribute
		/// table cleared, because any earlier selection belonged to the previous class.
		/// </summary>
		void SwitchTempType (ClassRecord cls)
		{
			if (cls != null) {
				SelectedTemplateType = cls;
				SetButtons (cls.className);
			} else {
				SelectedTemplateType = null;
				bAdd.Visible = false;
				bEdit.Visible = false;
				bRemove.Visible = false;
				aEdit.Visible = false;
			}

			ReconstructTree ();
			hierarchyTreeView.ExpandAll ();
			
			LoadAttributes (null);
		}

		/// <summary>
		/// Deserializes each property record and skips those not exposed to templates. The rest are
		/// grouped by Category, with groups sorted by name and properties by Name within each. A
		/// group gets a title row, then one row per property with its name, the display name from
		/// its class's PropertyInfo attribute, and its display value.
		/// </summary>
		void LoadAttributes (TemplateRecord templ)
		{
			attributeTable.Clear ();
			
			if (templ == null)
				return;

			Dictionary<string, List<PropertyBase>> cats = new Dictionary<string, List<PropertyBase>> ();
			foreach (PropertyRecord rec in templ.PropertyRecords) {
				PropertyBase pr = PropertyBase.FromSerialized (rec.PropertyType, rec.PropertySerialized);
				if (!pr.ExposeToTemplates)
					continue;

				if (!cats.ContainsKey (pr.Category))
					cats.Add (pr.Category, new List<PropertyBase> ());
				
				cats [pr.Category].Add (pr);
			}
				
			var keys = cats.Keys.ToList ();
			keys.Sort ();

			foreach (var cat in keys) {
				var ps = cats [cat];
				ps.Sort ((x,y) => x.Name.CompareTo (y.Name));
				
				attributeTable.AddTitle (cat);

				foreach (PropertyBase p in ps) {
					List<string> line = new List<string> ();
					
					PropertyInfo inf = (PropertyInfo)Attribute.GetCustomAttribute (p.GetType(), typeof(PropertyInfo));
					
					line.Add (p.Name);
					line.Add (inf.Name);
					line.Add (p.GetDisplayValue (true));
					
					attributeTable.AddRow (line);
					// EditAttribute reads this Tag back to find the property record.
					attributeTable.GetLastRow ().Tag = p.MachineName;
				}
			}
		}
		
		/// <summary>
		/// A machine name without a template record clears the table; otherwise
		/// TemplateManager.PrepareAttributes runs on the record before its properties are read.
		/// </summary>
		void SelectedTemplate ()
		{
			if (SelectedTemplateType != null && hierarchyTreeView.SelectedItem != null) {
				string machine = hierarchyTreeView.SelectedItem.MachineName;
				
				TemplateRecord rec = TemplateManager.GetTemplateByMachineName (machine);
				if (rec == null) {
					LoadAttributes (null);
					return;
				}
				
				TemplateManager.PrepareAttributes (rec);
				
				LoadAttributes (rec);
			}
		}
		
		/// <summary>
		/// State shared by EditAttribute and TemplateEditor_OnModalReturn, which holds the record,
		/// its template and the deserialized property shown in the open dialog. Each new dialog
		/// overwrites them.
		/// </summary>
		PropertyRecord lastEditedProperty = null;
		TemplateRecord lastEditedTemplate = null;
		PropertyBase lastEditedPropertyBase = null;
		
		void EditAttribute ()
		{
			if (SelectedTemplateType != null && hierarchyTreeView.SelectedItem != null && attributeTable.SelectedRow >= 0) {
				// The Tag is the property machine name and the first cell its readable name, which
				// is used in the dialog title.
				string machineProperty = attributeTable.Rows[attributeTable.SelectedRow].Tag;
				string readableName = attributeTable.Rows[attributeTable.SelectedRow].Cells[0];
				
				string machine = hierarchyTreeView.SelectedItem.MachineName;
				
				TemplateRecord rec = TemplateManager.GetTemplateByMachineName (machine);
				if (rec == null)
					return;
				
				var reqs =	rec.PropertyRecords.Where(x => x.PropertyMachineName == machineProperty);
				PropertyRecord prec = null;

				// Exactly one matching record is required; none or several leave prec null and no
				// dialog opens.
				if (reqs.Count () == 1) {
					prec = reqs.ElementAt (0);
				}
				
				if (prec == null)
					return;
				
				PropertyBase prop = PropertyBase.FromSerialized (prec.PropertyType, prec.PropertySerialized);
				lastEditedProperty = prec;
				lastEditedTemplate = rec;
				lastEditedPropertyBase = prop;
				
				// The title joins template and property names, e.g. "Sword - Damage".
				PropertyWindowInstanceValues Win = EditorWindow.GetWindow (typeof(PropertyWindowInstanceValues), true, rec.TemplateName + " - " + readableName) as PropertyWindowInstanceValues;
				
				ModalChild = Win;
				// The dialog gets the same PropertyBase instance stored in lastEditedPropertyBase,
				// which TemplateEditor_OnModalReturn serializes back into the record.
				Win.DeserializedProp = prop;
			}
		}
	}
}
