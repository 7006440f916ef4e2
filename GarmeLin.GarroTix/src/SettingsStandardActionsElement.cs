/*
 * Holds the standard-action settings of a pattern instance: three entity-manager edit-mode strings
 * and one settings object per standard action, each owned by this object as its Parent. LoadFrom
 * rebuilds the whole state from a "StandardActions" PatternInstanceElement. It resets to defaults,
 * copies the attributes with their is-default flags and loads each recognized child into a new
 * object. SaveTo writes the reverse and emits only attributes that are not at their default.
 * GetElement walks a list of child names down into the action objects, and FindAction and
 * FindTabularAction map action names onto those same objects.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Artech.Common.Properties;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;

namespace GarmeLin.GarroTix
{
	/// <summary>
	/// Implements IGarroTixSettingsElement so it can be reached from its GarroTixSettings parent
	/// and cloned through the interface.
	/// </summary>
	public class SettingsStandardActionsElement : IGarroTixSettingsElement
	{
      
		/// <summary>
		/// Allowed values for the insert edit mode; Initialize uses the same literals, with InPlace
		/// as the insert default.
		/// </summary>
		public static class EntityManagerDefaultEditModeInsertValue
		{
			public const string PopUp = "PopUp";
			public const string InPlace = "InPlace";
		}
      
		/// <summary>
		/// Allowed values for the update edit mode; PopUp is the default set by Initialize.
		/// </summary>
		public static class EntityManagerDefaultEditModeUpdateValue
		{
			public const string PopUp = "PopUp";
			public const string InPlace = "InPlace";
		}
      
		/// <summary>
		/// Allowed values for the delete edit mode; PopUp is the default set by Initialize.
		/// </summary>
		public static class EntityManagerDefaultEditModeDeleteValue
		{
			public const string PopUp = "PopUp";
			public const string InPlace = "InPlace";
		}
		/// <summary>
		/// Stays "&lt;Unknown&gt;" until LoadFrom copies the element's name; Clone does not carry
		/// it over.
		/// </summary>
		protected string m_ElementName;
		private string m_EntityManagerDefaultEditModeInsert;
		/// <summary>
		/// True while the insert mode still holds its initial or loaded default, which tells
		/// SaveAttribute to skip writing it; the public setter clears it.
		/// </summary>
		private bool m_IsEntityManagerDefaultEditModeInsertDefault;
		private string m_EntityManagerDefaultEditModeUpdate;
		private bool m_IsEntityManagerDefaultEditModeUpdateDefault;
		private string m_EntityManagerDefaultEditModeDelete;
		private bool m_IsEntityManagerDefaultEditModeDeleteDefault;
		/// <summary>
		/// Each action object below is created by Initialize and replaced only through its setter,
		/// so it always has this instance as Parent.
		/// </summary>
		private SettingsActionElement m_Insert;
		private SettingsActionWidthElement m_Update;
		private SettingsDeleteActionElement m_Delete;
		private SettingsActionDisplayElement m_Display;
		private SettingsTabularUpdateActionElement m_TabularUpdate;
		private SettingsTabularDeleteActionElement m_TabularDelete;
		private SettingsActionElement m_Refresh;
		private SettingsExportActionElement m_Export;
		private SettingsExportToCsvActionElement m_ExportToCsv;
		private SettingsImportFromCsvActionElement m_ImportFromCsv;
		private SettingsReportActionElement m_Report;
		private SettingsTwoPaneUpdateActionElement m_TwoPaneUpdate;
		private SettingsTwoPaneDeleteActionElement m_TwoPaneDelete;
		/// <summary>
		/// Set by the owning GarroTixSettings through the internal setter; Settings depends on it.
		/// </summary>
		private GarroTixSettings m_Parent;
		/// <summary>
		/// Records the InternalPath of the element last loaded from or saved to.
		/// </summary>
		private string m_InternalPath;
		/// <summary>
		/// Runs Initialize so a new instance starts with default edit modes and a fresh, parented
		/// object for every action.
		/// </summary>
		public SettingsStandardActionsElement()
			: base()
		{
			Initialize();
		}
		/// <summary>
		/// Resets all state, including discarding any existing action objects, which is why
		/// LoadFrom calls it before reading so that children missing from the element fall back to
		/// defaults.
		/// </summary>
		public void Initialize()
		{
			m_ElementName = "<Unknown>";
			m_EntityManagerDefaultEditModeInsert = "InPlace";
			m_IsEntityManagerDefaultEditModeInsertDefault = true;
			m_EntityManagerDefaultEditModeUpdate = "PopUp";
			m_IsEntityManagerDefaultEditModeUpdateDefault = true;
			m_EntityManagerDefaultEditModeDelete = "PopUp";
			m_IsEntityManagerDefaultEditModeDeleteDefault = true;
			// Setting Parent right after each construction keeps the ownership rule that every
			// action object points back to this instance.
			m_Insert = new SettingsActionElement();
			m_Insert.Parent = this;
			m_Update = new SettingsActionWidthElement();
			m_Update.Parent = this;
			m_Delete = new SettingsDeleteActionElement();
			m_Delete.Parent = this;
			m_Display = new SettingsActionDisplayElement();
			m_Display.Parent = this;
			m_TabularUpdate = new SettingsTabularUpdateActionElement();
			m_TabularUpdate.Parent = this;
			m_TabularDelete = new SettingsTabularDeleteActionElement();
			m_TabularDelete.Parent = this;
			m_Refresh = new SettingsActionElement();
			m_Refresh.Parent = this;
			m_Export = new SettingsExportActionElement();
			m_Export.Parent = this;
			m_ExportToCsv = new SettingsExportToCsvActionElement();
			m_ExportToCsv.Parent = this;
			m_ImportFromCsv = new SettingsImportFromCsvActionElement();
			m_ImportFromCsv.Parent = this;
			m_Report = new SettingsReportActionElement();
			m_Report.Parent = this;
			m_TwoPaneUpdate = new SettingsTwoPaneUpdateActionElement();
			m_TwoPaneUpdate.Parent = this;
			m_TwoPaneDelete = new SettingsTwoPaneDeleteActionElement();
			m_TwoPaneDelete.Parent = this;
		}
		/// <summary>
		/// Delegates to the parent's Settings through the interface; Parent must be assigned first,
		/// or the call dereferences null.
		/// </summary>
		public GarroTixSettings Settings
		{
			get
			{
				return ((IGarroTixSettingsElement)Parent).Settings;
			}
		}
		public GarroTixSettings Parent
		{
			get
			{
				return this.m_Parent;
			}
			internal set
			{
				this.m_Parent = value;
			}
		}
		/// <summary>
		/// Explicit interface member returning the typed Parent, so generic code can climb the
		/// settings tree without knowing this class.
		/// </summary>
		IGarroTixSettingsElement IGarroTixSettingsElement.Parent
		{
			get
			{
				return Parent;
			}
		}
		internal string ElementName
		{
			get
			{
				return m_ElementName;
			}
		}
		/// <summary>
		/// Assigning any value, even the same as the default, marks the mode as non-default so
		/// SaveTo will write it out.
		/// </summary>
		public string EntityManagerDefaultEditModeInsert
		{
			get
			{
				return this.m_EntityManagerDefaultEditModeInsert;
			}
			set
			{
				this.m_EntityManagerDefaultEditModeInsert = value;
				m_IsEntityManagerDefaultEditModeInsertDefault = false;
			}
		}
		public string EntityManagerDefaultEditModeUpdate
		{
			get
			{
				return this.m_EntityManagerDefaultEditModeUpdate;
			}
			set
			{
				this.m_EntityManagerDefaultEditModeUpdate = value;
				m_IsEntityManagerDefaultEditModeUpdateDefault = false;
			}
		}
		public string EntityManagerDefaultEditModeDelete
		{
			get
			{
				return this.m_EntityManagerDefaultEditModeDelete;
			}
			set
			{
				this.m_EntityManagerDefaultEditModeDelete = value;
				m_IsEntityManagerDefaultEditModeDeleteDefault = false;
			}
		}
		/// <summary>
		/// Each action setter rejects null and reparents the new object to this instance, which
		/// keeps the action properties non-null after construction.
		/// </summary>
		public SettingsActionElement Insert
		{
			get
			{
				return m_Insert;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				m_Insert = value;
				m_Insert.Parent = this;
			}
		}
		public SettingsActionWidthElement Update
		{
			get
			{
				return m_Update;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				m_Update = value;
				m_Update.Parent = this;
			}
		}
		public SettingsDeleteActionElement Delete
		{
			get
			{
				return m_Delete;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				m_Delete = value;
				m_Delete.Parent = this;
			}
		}
		public SettingsActionDisplayElement Display
		{
			get
			{
				return m_Display;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				m_Display = value;
				m_Display.Parent = this;
			}
		}
		public SettingsTabularUpdateActionElement TabularUpdate
		{
			get
			{
				return m_TabularUpdate;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				m_TabularUpdate = value;
				m_TabularUpdate.Parent = this;
			}
		}
		public SettingsTabularDeleteActionElement TabularDelete
		{
			get
			{
				return m_TabularDelete;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				m_TabularDelete = value;
				m_TabularDelete.Parent = this;
			}
		}
		public SettingsActionElement Refresh
		{
			get
			{
				return m_Refresh;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				m_Refresh = value;
				m_Refresh.Parent = this;
			}
		}
		public SettingsExportActionElement Export
		{
			get
			{
				return m_Export;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				m_Export = value;
				m_Export.Parent = this;
			}
		}
		public SettingsExportToCsvActionElement ExportToCsv
		{
			get
			{
				return m_ExportToCsv;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				m_ExportToCsv = value;
				m_ExportToCsv.Parent = this;
			}
		}
		public SettingsImportFromCsvActionElement ImportFromCsv
		{
			get
			{
				return m_ImportFromCsv;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				m_ImportFromCsv = value;
				m_ImportFromCsv.Parent = this;
			}
		}
		public SettingsReportActionElement Report
		{
			get
			{
				return m_Report;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				m_Report = value;
				m_Report.Parent = this;
			}
		}
		public SettingsTwoPaneUpdateActionElement TwoPaneUpdate
		{
			get
			{
				return m_TwoPaneUpdate;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				m_TwoPaneUpdate = value;
				m_TwoPaneUpdate.Parent = this;
			}
		}
		public SettingsTwoPaneDeleteActionElement TwoPaneDelete
		{
			get
			{
				return m_TwoPaneDelete;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				m_TwoPaneDelete = value;
				m_TwoPaneDelete.Parent = this;
			}
		}
		/// <summary>
		/// Set from the element in both LoadFrom and SaveTo, so it tracks the element this object
		/// was last synchronized with.
		/// </summary>
		public string InternalPath
		{
			get
			{
				return m_InternalPath;
			}
			internal set
			{
				this.m_InternalPath = value;
			}
		}
		/// <summary>
		/// Loads state from a PatternInstanceElement, throwing ArgumentNullException for null and
		/// PatternInstanceException if the element type is not "StandardActions".
		/// </summary>
		internal void LoadFrom(PatternInstanceElement element)
		{
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}
			InternalPath = element.InternalPath;
			if (element.Type != "StandardActions")
			{
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", GetType().FullName, "StandardActions"));
			}
			// Resetting here discards earlier state, so a second load does not keep actions from a
			// previous one.
			Initialize();
			m_ElementName = element.Name;
			// Each value is read together with its is-default flag, so a value that was only
			// defaulted in the element stays unwritten on the next SaveTo.
			m_EntityManagerDefaultEditModeInsert = element.Attributes.GetPropertyValue<string>("EntityManagerDefaultEditModeInsert");
			m_IsEntityManagerDefaultEditModeInsertDefault = element.Attributes.IsPropertyDefault("EntityManagerDefaultEditModeInsert");
			m_EntityManagerDefaultEditModeUpdate = element.Attributes.GetPropertyValue<string>("EntityManagerDefaultEditModeUpdate");
			m_IsEntityManagerDefaultEditModeUpdateDefault = element.Attributes.IsPropertyDefault("EntityManagerDefaultEditModeUpdate");
			m_EntityManagerDefaultEditModeDelete = element.Attributes.GetPropertyValue<string>("EntityManagerDefaultEditModeDelete");
			m_IsEntityManagerDefaultEditModeDeleteDefault = element.Attributes.IsPropertyDefault("EntityManagerDefaultEditModeDelete");
			// Children are matched by Name; unrecognized names are ignored, and if a name appears
			// twice the later child replaces the earlier one.
			foreach (PatternInstanceElement child in element.Children)
			{
				switch (child.Name)
				{
					case "Insert":
						// Each child is fully loaded into a new object before being assigned
						// through the property setter, which also sets its Parent.
						SettingsActionElement tmpInsert = new SettingsActionElement();
						tmpInsert.LoadFrom(child);
						Insert = tmpInsert;
					break;
					case "Update":
						SettingsActionWidthElement tmpUpdate = new SettingsActionWidthElement();
						tmpUpdate.LoadFrom(child);
						Update = tmpUpdate;
					break;
					case "Delete":
						SettingsDeleteActionElement tmpDelete = new SettingsDeleteActionElement();
						tmpDelete.LoadFrom(child);
						Delete = tmpDelete;
					break;
					case "Display":
						SettingsActionDisplayElement tmpDisplay = new SettingsActionDisplayElement();
						tmpDisplay.LoadFrom(child);
						Display = tmpDisplay;
					break;
					case "TabularUpdate":
						SettingsTabularUpdateActionElement tmpTabularUpdate = new SettingsTabularUpdateActionElement();
						tmpTabularUpdate.LoadFrom(child);
						TabularUpdate = tmpTabularUpdate;
					break;
					case "TabularDelete":
						SettingsTabularDeleteActionElement tmpTabularDelete = new SettingsTabularDeleteActionElement();
						tmpTabularDelete.LoadFrom(child);
						TabularDelete = tmpTabularDelete;
					break;
					case "Refresh":
						SettingsActionElement tmpRefresh = new SettingsActionElement();
						tmpRefresh.LoadFrom(child);
						Refresh = tmpRefresh;
					break;
					case "Export":
						SettingsExportActionElement tmpExport = new SettingsExportActionElement();
						tmpExport.LoadFrom(child);
						Export = tmpExport;
					break;
					case "ExportToCsv":
						SettingsExportToCsvActionElement tmpExportToCsv = new SettingsExportToCsvActionElement();
						tmpExportToCsv.LoadFrom(child);
						ExportToCsv = tmpExportToCsv;
					break;
					case "ImportFromCsv":
						SettingsImportFromCsvActionElement tmpImportFromCsv = new SettingsImportFromCsvActionElement();
						tmpImportFromCsv.LoadFrom(child);
						ImportFromCsv = tmpImportFromCsv;
					break;
					case "Report":
						SettingsReportActionElement tmpReport = new SettingsReportActionElement();
						tmpReport.LoadFrom(child);
						Report = tmpReport;
					break;
					case "TwoPaneUpdate":
						SettingsTwoPaneUpdateActionElement tmpTwoPaneUpdate = new SettingsTwoPaneUpdateActionElement();
						tmpTwoPaneUpdate.LoadFrom(child);
						TwoPaneUpdate = tmpTwoPaneUpdate;
					break;
					case "TwoPaneDelete":
						SettingsTwoPaneDeleteActionElement tmpTwoPaneDelete = new SettingsTwoPaneDeleteActionElement();
						tmpTwoPaneDelete.LoadFrom(child);
						TwoPaneDelete = tmpTwoPaneDelete;
					break;
				}
			}
		}
		/// <summary>
		/// Writes state into a "StandardActions" element, with the same null and type checks as
		/// LoadFrom.
		/// </summary>
		internal void SaveTo(PatternInstanceElement element)
		{
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}
			if (element.Type != "StandardActions")
			{
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", GetType().FullName, "StandardActions"));
			}
			// The element is re-initialized before writing, so its previous content does not mix
			// with this object's values.
			element.Initialize();
			// This flag is set silently for the duration of the writes and reset at the end of the
			// method.
			element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);
			// Example: after Initialize, the insert mode "InPlace" has its default flag true, so
			// nothing is written; after the setter assigns "PopUp", the flag is false and the
			// attribute is written.
			SaveAttribute(element, "EntityManagerDefaultEditModeInsert", m_EntityManagerDefaultEditModeInsert, m_IsEntityManagerDefaultEditModeInsertDefault);
			SaveAttribute(element, "EntityManagerDefaultEditModeUpdate", m_EntityManagerDefaultEditModeUpdate, m_IsEntityManagerDefaultEditModeUpdateDefault);
			SaveAttribute(element, "EntityManagerDefaultEditModeDelete", m_EntityManagerDefaultEditModeDelete, m_IsEntityManagerDefaultEditModeDeleteDefault);
			if (m_Insert != null)
			{
				// Each action is saved into the element's child of the same name that LoadFrom
				// reads back.
				PatternInstanceElement insert = element.Children["Insert"];
				m_Insert.SaveTo(insert);
			}
			if (m_Update != null)
			{
				PatternInstanceElement update = element.Children["Update"];
				m_Update.SaveTo(update);
			}
			if (m_Delete != null)
			{
				PatternInstanceElement delete = element.Children["Delete"];
				m_Delete.SaveTo(delete);
			}
			if (m_Display != null)
			{
				PatternInstanceElement display = element.Children["Display"];
				m_Display.SaveTo(display);
			}
			if (m_TabularUpdate != null)
			{
				PatternInstanceElement tabularUpdate = element.Children["TabularUpdate"];
				m_TabularUpdate.SaveTo(tabularUpdate);
			}
			if (m_TabularDelete != null)
			{
				PatternInstanceElement tabularDelete = element.Children["TabularDelete"];
				m_TabularDelete.SaveTo(tabularDelete);
			}
			if (m_Refresh != null)
			{
				PatternInstanceElement refresh = element.Children["Refresh"];
				m_Refresh.SaveTo(refresh);
			}
			if (m_Export != null)
			{
				PatternInstanceElement 
				export = element.Children["Export"];
				m_Export.SaveTo(export);
			}
			if (m_ExportToCsv != null)
			{
				PatternInstanceElement exportToCsv = element.Children["ExportToCsv"];
				m_ExportToCsv.SaveTo(exportToCsv);
			}
			if (m_ImportFromCsv != null)
			{
				PatternInstanceElement importFromCsv = element.Children["ImportFromCsv"];
				m_ImportFromCsv.SaveTo(importFromCsv);
			}
			if (m_Report != null)
			{
				PatternInstanceElement report = element.Children["Report"];
				m_Report.SaveTo(report);
			}
			if (m_TwoPaneUpdate != null)
			{
				PatternInstanceElement twoPaneUpdate = element.Children["TwoPaneUpdate"];
				m_TwoPaneUpdate.SaveTo(twoPaneUpdate);
			}
			if (m_TwoPaneDelete != null)
			{
				PatternInstanceElement twoPaneDelete = element.Children["TwoPaneDelete"];
				m_TwoPaneDelete.SaveTo(twoPaneDelete);
			}
			// Records the element's path after saving, matching what LoadFrom does on load.
			InternalPath = element.InternalPath;
			element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
		}
		/// <summary>
		/// Writes an attribute only when it is marked non-default and its value is not null.
		/// </summary>
		private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
		{
			if (!isAttDefault && attValue != null)
			{
				element.Attributes.SilentSetPropertyValue(attName, attValue);
			}
		}
		/// <summary>
		/// Builds a copy through the public setters, so each action is cloned and reparented to the
		/// new instance. ElementName, InternalPath and Parent are not copied. Because the edit
		/// modes go through their setters, the clone marks all three as non-default. For example, a
		/// source still holding the default "InPlace" insert mode produces a clone whose SaveTo
		/// writes "InPlace" explicitly.
		/// </summary>
		public SettingsStandardActionsElement Clone()
		{
			return new SettingsStandardActionsElement
			{
				EntityManagerDefaultEditModeInsert = this.EntityManagerDefaultEditModeInsert,
				EntityManagerDefaultEditModeUpdate = this.EntityManagerDefaultEditModeUpdate,
				EntityManagerDefaultEditModeDelete = this.EntityManagerDefaultEditModeDelete,
				Insert = Insert.Clone(),
				Update = Update.Clone(),
				Delete = Delete.Clone(),
				Display = Display.Clone(),
				TabularUpdate = TabularUpdate.Clone(),
				TabularDelete = TabularDelete.Clone(),
				Refresh = Refresh.Clone(),
				Export = Export.Clone(),
				ExportToCsv = ExportToCsv.Clone(),
				ImportFromCsv = ImportFromCsv.Clone(),
				Report = Report.Clone(),
				TwoPaneUpdate = TwoPaneUpdate.Clone(),
				TwoPaneDelete = TwoPaneDelete.Clone(),
			};
		}
		/// <summary>
		/// Interface form of Clone, returning the same deep copy.
		/// </summary>
		IGarroTixSettingsElement IGarroTixSettingsElement.Clone()
		{
			return Clone();
		}
		/// <summary>
		/// Resolves a path of child segments. An empty list returns this instance; otherwise the
		/// first segment picks an action and the rest of the list is passed to that action's
		/// GetElement.
		/// </summary>
		internal object GetElement(List<String> path)
		{
			if (path.Count == 0)
			{
				return this;
			}
			String childName;
			int childOccurence;
			// ParseChildPath splits the segment into a child name and an occurrence; only the name
			// is used for the match here.
			GarroTixSettings.ParseChildPath(path[0], out childName, out childOccurence);
			// Removes the consumed segment from the caller's list. For example, ["Update", "X"]
			// becomes ["X"] before Update.GetElement is called, so the caller's list is shortened.
			path.RemoveAt(0);
			switch (childName)
			{
				case "Insert":
					if (Insert != null)
						return Insert.GetElement(path);
					return null;
				case "Update":
					if (Update != null)
						return Update.GetElement(path);
					return null;
				case "Delete":
					if (Delete != null)
						return Delete.GetElement(path);
					return null;
				case "Display":
					if (Display != null)
						return Display.GetElement(path);
					return null;
				case "TabularUpdate":
					if (TabularUpdate != null)
						return TabularUpdate.GetElement(path);
					return null;
				case "TabularDelete":
					if (TabularDelete != null)
						return TabularDelete.GetElement(path);
					return null;
				case "Refresh":
					if (Refresh != null)
						return Refresh.GetElement(path);
					return null;
				case "Export":
					if (Export != null)
						return Export.GetElement(path);
					return null;
				case "ExportToCsv":
					if (ExportToCsv != null)
						return ExportToCsv.GetElement(path);
					return null;
				case "ImportFromCsv":
					if (ImportFromCsv != null)
						return ImportFromCsv.GetElement(path);
					return null;
				case "Report":
					if (Report != null)
						return Report.GetElement(path);
					return null;
				case "TwoPaneUpdate":
					if (TwoPaneUpdate != null)
						return TwoPaneUpdate.GetElement(path);
					return null;
				case "TwoPaneDelete":
					if (TwoPaneDelete != null)
						return TwoPaneDelete.GetElement(path);
					return null;
				// A segment that names no action throws PatternInstanceException instead of
				// returning null.
				default:
					throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", childName, this.GetType()));
			}
		}
		/// <summary>
		/// Returns a fixed label regardless of state.
		/// </summary>
		public override string ToString()
		{
			return "Standard actions";
		}
		/// <summary>
		/// Looks up an action by its action name rather than its element name. Several names map to
		/// one element: Delete and MultipleDelete both return Delete, and Display and
		/// LanviRa_Reserved_DisplayDA both return Display. TabularUpdate, TabularDelete and the
		/// CSV actions are never returned here, and unknown names give null.
		/// </summary>
		internal SettingsActionElement FindAction(string name)
		{
			switch (name)
			{
				case "Insert":
					return Insert;
				case "Update":
					return Update;
				case "Delete":
				case "MultipleDelete":
					return Delete;
				case "Display":
					return Display;
				case "Export":
					return Export;
				case "Refresh":
					return Refresh;
				case "Report":
					return Report;
				case "LanviRa_Reserved_DisplayDA":
					return Display;
				case "LanviRa_TwoPaneUpdate":
					return TwoPaneUpdate;
				case "LanviRa_TwoPaneDelete":
					return TwoPaneDelete;
				default:
					return null;
			}
		}
		/// <summary>
		/// Maps only "Update" and "Delete" to their tabular actions and returns null for any other
		/// name; the tabular types are returned as SettingsActionElement.
		/// </summary>
		internal SettingsActionElement FindTabularAction(string action)
		{
			switch (action)
			{
				case "Update":
					return TabularUpdate;
				case "Delete":
					return TabularDelete;
				default:
					return null;
			}
		}
		/// <summary>
		/// Compares the argument with == against the current Update, Delete and Display objects, so
		/// an action object replaced through a setter no longer counts as in the grid.
		/// </summary>
		internal bool IsInGrid(SettingsActionElement action)
		{
			return action == Update || action == Delete || action == Display;
		}
	}
}
