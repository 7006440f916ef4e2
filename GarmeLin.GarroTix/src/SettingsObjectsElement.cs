/*
 * Holds the name templates used for generated objects, such as "WW<TrnName>" or
 * "Export<ObjectName>", and one boolean option. Each value has a flag that records whether it
 * still holds its default. Initialize sets every value and flag to its default. The public setters
 * store a value and clear its flag. LoadFrom reads each value and flag back from an element of
 * type "Objects". SaveTo writes only the values that are flagged non-default and are not null, so
 * defaults are never stored in the element. Two helpers fill the <ObjectName> keyword of the
 * Export and Report templates, and Settings is reached through Parent.
 */
using System;
using System.Collections.Generic;
using Artech.Common.Collections;
using Artech.Common.Properties;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using LanviRa.Utils.Helpers;


namespace GarmeLin.GarroTix
{
	public class SettingsObjectsElement : IGarroTixSettingsElement
	{
		/// <summary>
		/// Starts as "&lt;Unknown&gt;" and takes the loaded element's Name in LoadFrom. Clone does
		/// not copy it.
		/// </summary>
		protected string m_ElementName;

		/// <summary>
		/// Each value field is followed by its Is...Default flag. SaveAttribute uses that flag to
		/// decide whether the value is written out.
		/// </summary>
		private string m_EntityManager;
		private bool m_IsEntityManagerDefault;
		private string m_WorkWith;
		private bool m_IsWorkWithDefault;
		private string m_GeneralComponent;
		private bool m_IsGeneralComponentDefault;
		private string m_ParalelTransactionComponent;
		private bool m_IsParalelTransactionComponentDefault;
		private string m_SubWorkWith;
		private bool m_IsSubWorkWithDefault;
		private string m_Export;
		private bool m_IsExportDefault;
		private string m_Report;
		private bool m_IsReportDefault;
		private string m_BusinessAnalysisComponent;
		private bool m_IsBusinessAnalysisComponentDefault;
		private string m_SearchViewer;
		private bool m_IsSearchViewerDefault;
		private string m_SearchGetDataProcedure;
		private bool m_IsSearchGetDataProcedureDefault;
		private string m_HistoryComponent;
		private bool m_IsHistoryComponentDefault;
		private bool m_Use90TransactionPrefixCompatibility;
		private bool m_IsUse90TransactionPrefixCompatibilityDefault;

		/// <summary>
		/// Set only through the internal Parent setter. Clone does not copy it, so a clone has a
		/// null Parent until one is assigned.
		/// </summary>
		private GarroTixSettings m_Parent;
		private string m_InternalPath;

		public SettingsObjectsElement()
		{
			Initialize();
		}

		/// <summary>
		/// Called by the constructor and again at the start of LoadFrom. It resets the element
		/// name, every template and every flag, but leaves Parent and InternalPath untouched.
		/// </summary>
		public void Initialize()
		{
			m_ElementName = "<Unknown>";
			m_EntityManager = "EntityManager<TrnName>";
			m_IsEntityManagerDefault = true;
			m_WorkWith = "WW<TrnName>";
			m_IsWorkWithDefault = true;
			m_GeneralComponent = "<TrnName>General";
			m_IsGeneralComponentDefault = true;
			m_ParalelTransactionComponent = "<MainTrnName><TrnName>";
			m_IsParalelTransactionComponentDefault = true;
			m_SubWorkWith = "<MainTrnName><TrnName>WC";
			m_IsSubWorkWithDefault = true;
			m_Export = "Export<ObjectName>";
			m_IsExportDefault = true;
			m_Report = "Report<ObjectName>";
			m_IsReportDefault = true;
			m_BusinessAnalysisComponent = "BusinessAnalysis<ObjectName>";
			m_IsBusinessAnalysisComponentDefault = true;
			m_SearchViewer = "SearchViewer<TrnName>";
			m_IsSearchViewerDefault = true;
			m_SearchGetDataProcedure = "GetSearchData<TrnName>";
			m_IsSearchGetDataProcedureDefault = true;
			m_HistoryComponent = "History<TrnName>WC";
			m_IsHistoryComponentDefault = true;
			m_Use90TransactionPrefixCompatibility = false;
			m_IsUse90TransactionPrefixCompatibilityDefault = true;
		}

		/// <summary>
		/// Resolves through the parent's interface implementation. With a null Parent this throws
		/// NullReferenceException.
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
				return m_Parent;
			}
			internal set
			{
				m_Parent = value;
			}
		}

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
		/// This pattern holds for every setter below: any assignment clears the default flag, even
		/// one that writes back the default text. SaveTo will then persist the value.
		/// </summary>
		public string EntityManager
		{
			get
			{
				return m_EntityManager;
			}
			set
			{
				m_EntityManager = value;
				m_IsEntityManagerDefault = false;
			}
		}

		public string WorkWith
		{
			get
			{
				return m_WorkWith;
			}
			set
			{
				m_WorkWith = value;
				m_IsWorkWithDefault = false;
			}
		}

		public string GeneralComponent
		{
			get
			{
				return m_GeneralComponent;
			}
			set
			{
				m_GeneralComponent = value;
				m_IsGeneralComponentDefault = false;
			}
		}

		public string ParalelTransactionComponent
		{
			get
			{
				return m_ParalelTransactionComponent;
			}
			set
			{
				m_ParalelTransactionComponent = value;
				m_IsParalelTransactionComponentDefault = false;
			}
		}

		public string SubWorkWith
		{
			get
			{
				return m_SubWorkWith;
			}
			set
			{
				m_SubWorkWith = value;
				m_IsSubWorkWithDefault = false;
			}
		}

		public string Export
		{
			get
			{
				return m_Export;
			}
			set
			{
				m_Export = value;
				m_IsExportDefault = false;
			}
		}

		public string Report
		{
			get
			{
				return m_Report;
			}
			set
			{
				m_Report = value;
				m_IsReportDefault = false;
			}
		}

		public string BusinessAnalysisComponent
		{
			get
			{
				return m_BusinessAnalysisComponent;
			}
			set
			{
				m_BusinessAnalysisComponent = value;
				m_IsBusinessAnalysisComponentDefault = false;
			}
		}

		public string SearchViewer
		{
			get
			{
				return m_SearchViewer;
			}
			set
			{
				m_SearchViewer = value;
				m_IsSearchViewerDefault = false;
			}
		}

		public string SearchGetDataProcedure
		{
			get
			{
				return m_SearchGetDataProcedure;
			}
			set
			{
				m_SearchGetDataProcedure = value;
				m_IsSearchGetDataProcedureDefault = false;
			}
		}

		public string HistoryComponent
		{
			get
			{
				return m_HistoryComponent;
			}
			set
			{
				m_HistoryComponent = value;
				m_IsHistoryComponentDefault = false;
			}
		}

		/// <summary>
		/// Assigning false here still marks the option as non-default, so SaveTo writes an explicit
		/// false.
		/// </summary>
		public bool Use90TransactionPrefixCompatibility
		{
			get
			{
				return m_Use90TransactionPrefixCompatibility;
			}
			set
			{
				m_Use90TransactionPrefixCompatibility = value;
				m_IsUse90TransactionPrefixCompatibilityDefault = false;
			}
		}

		/// <summary>
		/// Refreshed from the element on every LoadFrom and SaveTo.
		/// </summary>
		public string InternalPath
		{
			get
			{
				return m_InternalPath;
			}
			internal set
			{
				m_InternalPath = value;
			}
		}

		internal void LoadFrom(PatternInstanceElement element)
		{
			InternalPath = element.InternalPath;
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}
			// The type must match "Objects" exactly. Any other type raises
			// PatternInstanceException before any field changes.
			if (element.Type != "Objects")
			{
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", GetType().FullName, "Objects"));
			}

			Initialize();

			// Each value and its flag are read under the same attribute name. A value the element
			// reports as default therefore stays flagged default, and a later SaveTo will skip it.
			m_ElementName = element.Name;
			m_EntityManager = element.Attributes.GetPropertyValue<string>("EntityManager");
			m_IsEntityManagerDefault = element.Attributes.IsPropertyDefault("EntityManager");
			m_WorkWith = element.Attributes.GetPropertyValue<string>("WorkWith");
			m_IsWorkWithDefault = element.Attributes.IsPropertyDefault("WorkWith");
			m_GeneralComponent = element.Attributes.GetPropertyValue<string>("GeneralComponent");
			m_IsGeneralComponentDefault = element.Attributes.IsPropertyDefault("GeneralComponent");
			m_ParalelTransactionComponent = element.Attributes.GetPropertyValue<string>("ParalelTransactionComponent");
			m_IsParalelTransactionComponentDefault = element.Attributes.IsPropertyDefault("ParalelTransactionComponent");
			m_SubWorkWith = element.Attributes.GetPropertyValue<string>("SubWorkWith");
			m_IsSubWorkWithDefault = element.Attributes.IsPropertyDefault("SubWorkWith");
			m_Export = element.Attributes.GetPropertyValue<string>("Export");
			m_IsExportDefault = element.Attributes.IsPropertyDefault("Export");
			m_Report = element.Attributes.GetPropertyValue<string>("Report");
			m_IsReportDefault = element.Attributes.IsPropertyDefault("Report");
			m_BusinessAnalysisComponent = element.Attributes.GetPropertyValue<string>("BusinessAnalysisComponent");
			m_IsBusinessAnalysisComponentDefault = element.Attributes.IsPropertyDefault("BusinessAnalysisComponent");
			m_SearchViewer = element.Attributes.GetPropertyValue<string>("SearchViewer");
			m_IsSearchViewerDefault = element.Attributes.IsPropertyDefault("SearchViewer");
			m_SearchGetDataProcedure = element.Attributes.GetPropertyValue<string>("SearchGetDataProcedure");
			m_IsSearchGetDataProcedureDefault = element.Attributes.IsPropertyDefault("SearchGetDataProcedure");
			m_HistoryComponent = element.Attributes.GetPropertyValue<string>("HistoryComponent");
			m_IsHistoryComponentDefault = element.Attributes.IsPropertyDefault("HistoryComponent");

			// Read as bool, unlike the string templates above.
			m_Use90TransactionPrefixCompatibility = element.Attributes.GetPropertyValue<bool>("Use90TransactionPrefixCompatibility");
			m_IsUse90TransactionPrefixCompatibilityDefault = element.Attributes.IsPropertyDefault("Use90TransactionPrefixCompatibility");
		}

		internal void SaveTo(PatternInstanceElement element)
		{
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}
			if (element.Type != "Objects")
			{
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", GetType().FullName, "Objects"));
			}

			// The element is reinitialized before anything is written. The
			// PatternInstanceElementIsSerializing marker is then set silently around the attribute
			// writes and reset once they are done.
			element.Initialize();

			element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);

			SaveAttribute(element, "EntityManager", m_EntityManager, m_IsEntityManagerDefault);
			SaveAttribute(element, "WorkWith", m_WorkWith, m_IsWorkWithDefault);
			SaveAttribute(element, "GeneralComponent", m_GeneralComponent, m_IsGeneralComponentDefault);
			SaveAttribute(element, "ParalelTransactionComponent", m_ParalelTransactionComponent, m_IsParalelTransactionComponentDefault);
			SaveAttribute(element, "SubWorkWith", m_SubWorkWith, m_IsSubWorkWithDefault);
			SaveAttribute(element, "Export", m_Export, m_IsExportDefault);
			SaveAttribute(element, "Report", m_Report, m_IsReportDefault);
			SaveAttribute(element, "BusinessAnalysisComponent", m_BusinessAnalysisComponent, m_IsBusinessAnalysisComponentDefault);
			SaveAttribute(element, "SearchViewer", m_SearchViewer, m_IsSearchViewerDefault);
			SaveAttribute(element, "SearchGetDataProcedure", m_SearchGetDataProcedure, m_IsSearchGetDataProcedureDefault);
			SaveAttribute(element, "HistoryComponent", m_HistoryComponent, m_IsHistoryComponentDefault);
			SaveAttribute(element, "Use90TransactionPrefixCompatibility", m_Use90TransactionPrefixCompatibility, m_IsUse90TransactionPrefixCompatibilityDefault);

			// The path is taken only after all attributes have been written.
			InternalPath = element.InternalPath;
			element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
		}

		/// <summary>
		/// Writes only when the value is non-default and not null. For example, setting
		/// EntityManager to "EM&lt;TrnName&gt;" clears its flag, so it is written. An untouched
		/// WorkWith keeps its flag true and is skipped. A non-default null string is skipped too.
		/// </summary>
		private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
		{
			if (!isAttDefault && attValue != null)
			{
				element.Attributes.SilentSetPropertyValue(attName, attValue);
			}
		}

		/// <summary>
		/// Copies through the public setters, so every flag in the copy is false, even for values
		/// that were default in the source. SaveTo on the clone would therefore write all of them.
		/// </summary>
		public SettingsObjectsElement Clone()
		{
			return new SettingsObjectsElement
			{
				EntityManager = EntityManager,
				WorkWith = WorkWith,
				GeneralComponent = GeneralComponent,
				ParalelTransactionComponent = ParalelTransactionComponent,
				SubWorkWith = SubWorkWith,
				Export = Export,
				Report = Report,
				BusinessAnalysisComponent = BusinessAnalysisComponent,
				SearchViewer = SearchViewer,
				SearchGetDataProcedure = SearchGetDataProcedure,
				HistoryComponent = HistoryComponent,
				Use90TransactionPrefixCompatibility = Use90TransactionPrefixCompatibility
			};
		}

		IGarroTixSettingsElement IGarroTixSettingsElement.Clone()
		{
			return Clone();
		}

		/// <summary>
		/// This element has no children. An empty path returns this, and any remaining segment
		/// throws PatternInstanceException naming the first segment. The list is not modified.
		/// </summary>
		internal object GetElement(List<string> path)
		{
			if (path.Count == 0)
			{
				return this;
			}
			string childName = path[0];

			throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", childName, GetType()));
		}

		public override string ToString()
		{
			return "Generated object's names";
		}

		/// <summary>
		/// Starts from the given panel name. If Use90TransactionPrefixCompatibility is true, the
		/// name first goes through GeneXus90ConversionHelper.Remove90WebPanelPrefix. The result is
		/// then passed to Strings.ReplaceKeyword as the value for "&lt;ObjectName&gt;" in the
		/// Export template.
		/// </summary>
		public string GetGeneratedExportObjectName(string webPanelName)
		{
			string name = webPanelName;

			if (Use90TransactionPrefixCompatibility)
			{
				name = GeneXus90ConversionHelper.Remove90WebPanelPrefix(name);
			}

			return Strings.ReplaceKeyword(Export, "<ObjectName>", name);
		}

		/// <summary>
		/// Same steps as GetGeneratedExportObjectName, but it fills the Report template instead of
		/// Export.
		/// </summary>
		public string GetGeneratedReportObjectName(string webPanelName)
		{
			string name = webPanelName;

			if (Use90TransactionPrefixCompatibility)
			{
				name = GeneXus90ConversionHelper.Remove90WebPanelPrefix(name);
			}

			return Strings.ReplaceKeyword(Report, "<ObjectName>", name);
		}
	}
}
