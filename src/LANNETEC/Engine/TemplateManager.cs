/*
 * Editor-side management of template assets. Each template is a TemplateRecord asset named after
 * its machine name in the templates cache folder, and a TemplatesDB asset lists machine name and
 * parent class pairs. Create, Edit and Remove keep those assets and the DB list in step, and a
 * rename replaces the asset file. PrepareAttributes brings a template's property copies into line
 * with the properties defined along its parent class chain, obtained through ClassManager and
 * PropertyManager. Static state is the lazily loaded DB and the most recently created or edited
 * name.
 */
using UnityEngine;
using UnityEditor;
using System.Collections.Generic;
using System;
using System.IO;

namespace LANNETEC.Engine
{
	public class TemplateManager {
		/// <summary>
		/// Cached database. The DB getter loads the asset, or creates it if loading fails, whenever
		/// this reference tests false under Unity's object check.
		/// </summary>
		static TemplatesDB _db = null;
		static public TemplatesDB DB { get { if(!_db) LoadDatabase(); return _db; } }
		
		private static string _lastManipulatedTemplateName = "";
		static public string LastManipulatedTemplateName { get { return _lastManipulatedTemplateName; } }

		/// <summary>
		/// Creates and saves the database asset at the configured path, then gives it an empty
		/// list.
		/// </summary>
		static private void CreateDatabase() {
			_db = ScriptableObject.CreateInstance<TemplatesDB>();

			AssetDatabase.CreateAsset (_db, Path.Get ("LANNETEC_Output_Cache_Templates_DB"));
			AssetDatabase.Refresh ();
			EditorUtility.SetDirty (_db);
			AssetDatabase.SaveAssets ();

			_db.database = new List<TemplateDBRecord>();
		}

		static private void LoadDatabase() {
			_db = (TemplatesDB)AssetDatabase.LoadAssetAtPath(Path.Get ("LANNETEC_Output_Cache_Templates_DB"), typeof(TemplatesDB));

			if(!_db)
				CreateDatabase ();
		}

		/// <summary>
		/// Path.Resolve leaves text without percent signs unchanged, so Settings.Get receives the
		/// bare key name. The returned folder is created if it does not exist.
		/// </summary>
		static private string OutputCachePath { 
			get {
				string def = Settings.Get (Path.Resolve ("LANNETEC_Output_Cache_Templates"));
				if(!Directory.Exists(def))
					Directory.CreateDirectory(def);
				return def;
			}
		}

		/// <summary>
		/// With virtualTokens the path keeps the unresolved token, e.g.
		/// "%LANNETEC_Output_Cache_Templates%/Foo.asset". Otherwise it uses the concrete folder,
		/// which creates that folder as a side effect.
		/// </summary>
		static private string NameToPath(string name, bool virtualTokens) {
			if(virtualTokens)
				return Path.Token ("LANNETEC_Output_Cache_Templates") + "/" + name + ".asset";
			else
				return OutputCachePath + "/" + name + ".asset";
		}

		
		/// <summary>
		/// Property copies live in a subfolder named after the template, e.g.
		/// &lt;cache&gt;/Foo/health.asset. That subfolder is created on demand in the concrete
		/// case.
		/// </summary>
		static private string NameToPathProperty(string tempName, string propName, bool virtualTokens) {
			if(virtualTokens)
				return Path.Token ("LANNETEC_Output_Cache_Templates") + "/" + tempName + "/" + propName + ".asset";
			else {
				string def = OutputCachePath + "/" + tempName;
				if(!Directory.Exists(def))
				   Directory.CreateDirectory(def);
				return def + "/" + propName + ".asset";
			}
		}

		/// <summary>
		/// The lookup is by file path alone, so the result is null when no asset exists under that
		/// name.
		/// </summary>
		static public TemplateRecord GetTemplateByMachineName(string name) {
			TemplateRecord record = (TemplateRecord)AssetDatabase.LoadAssetAtPath (NameToPath(name, false), typeof(TemplateRecord));
			return record;
		}

		static public bool TemplateExists(string name) {
			TemplateRecord record = GetTemplateByMachineName (name);
			return record != null;
		}

		/// <summary>
		/// Templates and classes share one name space, so a name taken by either blocks creation.
		/// </summary>
		static public bool TemplateOrClassExists(string name) {
			return (TemplateExists (name) || ClassManager.ClassExists (name));
		}

		/// <summary>
		/// Matches parentClass exactly; only direct children are returned. A pair's Value is null
		/// if the DB lists a name whose asset is gone.
		/// </summary>
		static public List<KeyValuePair<TemplateDBRecord, TemplateRecord>> FindTemplatesOfType(string parentalName) {
			List<KeyValuePair<TemplateDBRecord, TemplateRecord>> records = new List<KeyValuePair<TemplateDBRecord, TemplateRecord>>();

			foreach(TemplateDBRecord rec in DB.database) {
				if(rec.parentClass == parentalName) {
					TemplateRecord rec2 = GetTemplateByMachineName(rec.machineName);
					records.Add (new KeyValuePair<TemplateDBRecord, TemplateRecord>(rec, rec2));
				}
			}

			return records;		
		}

		static public bool Create(string templateName, string machineName, string parentalClass, string category = "", bool checkForExistence = true) {
			// An empty name, or a clash when checkForExistence is true, shows a dialog and returns
			// false without touching any assets.
			if(machineName == "" || (checkForExistence && TemplateOrClassExists(machineName))) {
				EditorUtility.DisplayDialog("Can't create the template", "Class or template with the name \""+ machineName + "\" already exists, or the name is invalid.", "OK");
				return false;
			}
			
			TemplateRecord newTemplateInstance = ScriptableObject.CreateInstance<TemplateRecord>();
			
			newTemplateInstance.TemplateName = templateName;
			newTemplateInstance.TemplateMachineName = machineName;
			newTemplateInstance.Category = category;
			newTemplateInstance.MachineParent = parentalClass;
			newTemplateInstance.PropertyRecords = new List<PropertyRecord> ();

			string path = NameToPath(machineName, false);
			AssetDatabase.CreateAsset (newTemplateInstance, path);
			// The DB entry is added in the same step as the asset, and both are marked dirty and
			// saved together below.
			DB.database.Add (new TemplateDBRecord (machineName, parentalClass));
			AssetDatabase.Refresh ();
			
			EditorUtility.SetDirty (newTemplateInstance);
			EditorUtility.SetDirty (DB);
			AssetDatabase.SaveAssets ();

			_lastManipulatedTemplateName = machineName;
			return true;
		}

		static public bool Edit(TemplateRecord rec, string name, string machineName, string category = "") {
			TemplateRecord existing = GetTemplateByMachineName (machineName);
			ClassRecord existingClass = ClassManager.GetClassByMachineName (machineName);
			
			// Keeping the template's own name passes this check; any class with that name blocks
			// the edit.
			if(machineName == "" || (existing != null && existing != rec) || existingClass != null) {
				EditorUtility.DisplayDialog("Can't edit the template", "Template with the name \"" + machineName + "\" already exists, or the name is invalid.", "OK");
				return false;
			}
			
			string oldName = rec.TemplateMachineName;
			
			// The machine name is the file name, so a rename builds a new asset from copied
			// fields, deletes the old file, moves the property folder, destroys the old object and
			// replaces the DB entry.
			if(oldName != machineName) {
				TemplateDBRecord dbEntry = DB.database.Find( x => x.machineName == oldName);
				DB.database.Remove (dbEntry);
				
				TemplateRecord newTemplateInstance = ScriptableObject.CreateInstance<TemplateRecord>();
				
				newTemplateInstance.TemplateName = name;
				newTemplateInstance.TemplateMachineName = machineName;
				newTemplateInstance.Category = category;
				newTemplateInstance.MachineParent = rec.MachineParent;
				// The list is new, but it holds the same PropertyRecord objects as the old
				// template.
				newTemplateInstance.PropertyRecords = new List<PropertyRecord> (rec.PropertyRecords);
				
				string path = NameToPath (machineName, false);
				AssetDatabase.CreateAsset (newTemplateInstance, path);
				AssetDatabase.DeleteAsset (NameToPath (rec.TemplateMachineName, false));
				// The property copies' folder is named after the template, so it moves too.
				if(Directory.Exists(OutputCachePath + "/" + oldName))
					AssetDatabase.MoveAsset (OutputCachePath + "/" + oldName, OutputCachePath + "/" + machineName);
				UnityEngine.Object.DestroyImmediate(rec);
				AssetDatabase.Refresh ();

				DB.database.Add (new TemplateDBRecord (machineName, newTemplateInstance.MachineParent));
				
				EditorUtility.SetDirty (newTemplateInstance);
				EditorUtility.SetDirty (DB);
			}
			else {
				// Without a rename the existing asset is edited in place and only it is marked
				// dirty.
				rec.TemplateName = name;
				rec.TemplateMachineName = machineName;
				rec.Category = category;
				EditorUtility.SetDirty (rec);
			}
			
			AssetDatabase.SaveAssets ();
			_lastManipulatedTemplateName = machineName;
			return true;
		}

		/// <summary>
		/// Returns false if no asset has this name or the user cancels the dialog. Otherwise the DB
		/// entry and the asset are both removed.
		/// </summary>
		static public bool Remove(string machineName, bool confirmationDialog = true) {
			TemplateRecord existing = GetTemplateByMachineName (machineName);
			if(!existing)
				return false;
			
			if(confirmationDialog)
				if(!EditorUtility.DisplayDialog("Remove template " + existing.TemplateName + "?", "Do you wish to remove template " + existing.TemplateName + " (" + existing.TemplateMachineName  + ")?", "Remove", "Cancel"))
					return false;
			
			AssetDatabase.Refresh ();

			// Find yields null when the DB has no entry for the name; the Remove then changes
			// nothing.
			TemplateDBRecord dbEntry = DB.database.Find( x => x.machineName == machineName);
			DB.database.Remove (dbEntry);
			EditorUtility.SetDirty (DB);
			
			AssetDatabase.DeleteAsset (NameToPath (machineName, false));
			UnityEngine.Object.DestroyImmediate(existing);
			AssetDatabase.SaveAssets ();
			return true;
		}

		/// <summary>
		/// Walks the MachineParent chain from the nearest class outward, appending each class's
		/// properties. It stops at an empty name or a class ClassManager cannot find, so the result
		/// lists the nearest definitions first.
		/// </summary>
		static public List<PropertyRecord> FindAllAtributesFor(TemplateRecord record, bool filterForTemplate = true) {
			List<PropertyRecord> fields = new List<PropertyRecord>();
			
			string currentClass = record.MachineParent;
			
			while(currentClass != "") {
				ClassRecord parCls = ClassManager.GetClassByMachineName(currentClass);
				if(!parCls) break;

				List<KeyValuePair<PropertyDBRecord, PropertyRecord>> newFields = null;

				if(!filterForTemplate)
					newFields = PropertyManager.PropertiesOfClass(currentClass);
				else
					newFields = PropertyManager.PropertiesOfClass(currentClass, new PropertyManager.ExposeFilter(PropertyManager.ExposeFilter.Filter.DontCare, PropertyManager.ExposeFilter.Filter.DontCare));

				foreach(KeyValuePair<PropertyDBRecord, PropertyRecord> pair in newFields) {
					fields.Add(pair.Value);
				}
				
				currentClass = parCls.machineParent;
			}
			
			return fields;
		}

		/// <summary>
		/// Three passes: re-blend or mark each existing copy, delete the marked ones, then clone
		/// any inherited property that still has no copy.
		/// </summary>
		static public void PrepareAttributes(TemplateRecord record) {
			List<PropertyRecord> parentFields = FindAllAtributesFor (record);
			List<PropertyRecord> toDelete = new List<PropertyRecord>();
			List<PropertyRecord> toUpdate = new List<PropertyRecord>();

			AssetDatabase.Refresh ();

			foreach(PropertyRecord pRec in record.PropertyRecords) {
				
				PropertyBase property = PropertyBase.FromSerialized(pRec.PropertyType, pRec.PropertySerialized);
				string foundName = property.MachineName;

				// A copy whose name no ancestor defines is scheduled for deletion.
				bool definedOutside = parentFields.Exists( x => x.PropertyMachineName == foundName );
				
				if(!definedOutside) {
					toDelete.Add (pRec);
					continue;
				}
				
				List<PropertyRecord> foundRecords = parentFields.FindAll(x => x.PropertyMachineName == foundName);
				
				PropertyBase outProperty = null;
				
				// Definitions are tried nearest first, and the first one that Blend accepts is
				// used.
				foreach(PropertyRecord parentDef in foundRecords) {
					PropertyBase blended = PropertyBase.Blend(parentDef, pRec, false);
					if(blended != null) {
						outProperty = blended;
						break;
					}
				}

				// A copy that blends with no definition (its type changed) is replaced by a new one.
				if(outProperty == null) {
					toDelete.Add (pRec);
					continue;
				}

				// The copy is re-serialized from the blended value and kept as up to date.
				pRec.PropertySerialized = outProperty.ToSerialized(pRec.PropertyType);
				EditorUtility.SetDirty(pRec);
				toUpdate.Add (pRec);
			}
			
			// Deletion happens after the loop, because removing from PropertyRecords while
			// enumerating it would throw.
			foreach(PropertyRecord pRec in toDelete) {
				record.PropertyRecords.Remove(pRec);
				AssetDatabase.DeleteAsset (NameToPathProperty (record.TemplateMachineName, pRec.PropertyMachineName, false));
				UnityEngine.Object.DestroyImmediate(pRec);
			}
			
			foreach(PropertyRecord par in parentFields) {
				string origName = par.PropertyMachineName;
				
				bool definedInside = toUpdate.Exists(x => x.PropertyMachineName == origName);
				
				if(definedInside)
					continue;
				
				// Blending a definition with itself in the true mode gives the starting value for
				// a new copy, stored in the template's property subfolder.
				PropertyBase base2 = PropertyBase.Blend(par, par, true);
				PropertyRecord record2 = PropertyManager.ClonedProperty(par);
				record2.PropertySerialized = base2.ToSerialized(record2.PropertyType);
				
				AssetDatabase.CreateAsset(record2, NameToPathProperty(record.TemplateMachineName, par.PropertyMachineName, false));
				
				record.PropertyRecords.Add (record2);
				// The nearest definition of a name wins; a farther one of the same name is skipped.
				toUpdate.Add (record2);
				EditorUtility.SetDirty(record2);
			}
			
			EditorUtility.SetDirty (record);
			AssetDatabase.SaveAssets ();
		}
	}
}
