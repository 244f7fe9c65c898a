/*
 * Serializable Unity assets: a TemplateRecord holds one template's names, category, parent class
 * name and property copies; TemplatesDB lists name and parent pairs.
 */
using UnityEngine;
using UnityEditor;
using System.Collections.Generic;
using System;

namespace LANNETEC.Engine
{
	[Serializable]
	public class TemplateRecord : ScriptableObject {
		[SerializeField]
		public List<PropertyRecord> PropertyRecords = new List<PropertyRecord>();
		[SerializeField]
		public string TemplateMachineName = "";
		[SerializeField]
		public string TemplateName = "";
		[SerializeField]
		public string Category = "";
		[SerializeField]
		public string MachineParent = "";
	}
	
	[Serializable]
	public class TemplatesDB : ScriptableObject {
		[SerializeField]
		public List<TemplateDBRecord> database;
	}
}
