/*
 * Holds the settings of an export-to-Excel action: column selection, template, start cell, file
 * type and path, context header, and a layout procedure. Each setting is a value field paired with
 * a default flag. Initialize resets them, LoadFrom and SaveTo exchange them with a
 * PatternInstanceElement of type "ExportAction", and Clone copies them through the public setters.
 * The layout procedure is persisted only as a KBObjectReference. The procedure object and its name
 * are resolved from that reference against Settings.Model on first read and then cached.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using Microsoft.Win32;

namespace GarmeLin.GarroTix
{
	[PropertyTab(typeof(ActionAppearanceTab), PropertyTabScope.Component)]
	[PropertyTab(typeof(ActionLayoutTab), PropertyTabScope.Component)]
	public class SettingsExportActionElement : SettingsActionElement, IGarroTixSettingsElement, IExportToExcel, IExportAction, IActionBase, IStandardAction
	{
		/// <summary>
		/// Each setting is a value plus an Is...Default flag. The flag is true after Initialize,
		/// false once the property is set, and taken from IsPropertyDefault on load. SaveTo writes
		/// the setting only while the flag is false.
		/// </summary>
		private bool m_UseColumnSelectionInExport;
		private bool m_IsUseColumnSelectionInExportDefault;

		private bool m_MainProgram;
		private bool m_IsMainProgramDefault;

		private string m_Template;
		private bool m_IsTemplateDefault;

		private string m_StartRow;
		private bool m_IsStartRowDefault;

		private string m_StartColumn;
		private bool m_IsStartColumnDefault;

		private string m_ExcelFileType;
		private bool m_IsExcelFileTypeDefault;

		private bool m_ShowContextHeader;
		private bool m_IsShowContextHeaderDefault;

		private string m_ExcelFilePath;
		private bool m_IsExcelFilePathDefault;

		/// <summary>
		/// Three views of one layout: the resolved procedure, the reference that is saved, and a
		/// cached name. LoadFrom reads back only the reference, so the other two stay null from
		/// Initialize until first read.
		/// </summary>
		private Procedure m_ExportLayout;
		private KBObjectReference m_ExportLayoutReference;
		private string m_ExportLayoutName;
		private bool m_IsExportLayoutDefault;

		public SettingsExportActionElement() : base()
		{
			Initialize();
		}

		/// <summary>
		/// StartRow and StartColumn are kept as strings that start at "1". ExcelFilePath starts as
		/// expression text, which this class stores and writes as-is without evaluating it.
		/// </summary>
		public override void Initialize()
		{
			base.Initialize();
			m_UseColumnSelectionInExport = true;
			m_IsUseColumnSelectionInExportDefault = true;
			m_MainProgram = false;
			m_IsMainProgramDefault = true;
			m_Template = string.Empty;
			m_IsTemplateDefault = true;
			m_StartRow = "1";
			m_IsStartRowDefault = true;
			m_StartColumn = "1";
			m_IsStartColumnDefault = true;
			m_ExcelFileType = "xlsx";
			m_IsExcelFileTypeDefault = true;
			m_ShowContextHeader = false;
			m_IsShowContextHeaderDefault = true;
			m_ExcelFilePath = "Directory.TemporaryFilesPath + &File.Separator";
			m_IsExcelFilePathDefault = true;
			m_ExportLayout = null;
			m_ExportLayoutReference = null;
			m_ExportLayoutName = null;
			m_IsExportLayoutDefault = true;
		}

		public bool UseColumnSelectionInExport
		{
			get { return m_UseColumnSelectionInExport; }
			set
			{
				m_UseColumnSelectionInExport = value;
				m_IsUseColumnSelectionInExportDefault = false;
			}
		}

		public bool MainProgram
		{
			get { return m_MainProgram; }
			set
			{
				m_MainProgram = value;
				m_IsMainProgramDefault = false;
			}
		}

		public string Template
		{
			get { return m_Template; }
			set
			{
				m_Template = value;
				m_IsTemplateDefault = false;
			}
		}

		public string StartRow
		{
			get { return m_StartRow; }
			set
			{
				m_StartRow = value;
				m_IsStartRowDefault = false;
			}
		}

		public string StartColumn
		{
			get { return m_StartColumn; }
			set
			{
				m_StartColumn = value;
				m_IsStartColumnDefault = false;
			}
		}

		public string ExcelFileType
		{
			get { return m_ExcelFileType; }
			set
			{
				m_ExcelFileType = value;
				m_IsExcelFileTypeDefault = false;
			}
		}

		public bool ShowContextHeader
		{
			get { return m_ShowContextHeader; }
			set
			{
				m_ShowContextHeader = value;
				m_IsShowContextHeaderDefault = false;
			}
		}

		public string ExcelFilePath
		{
			get { return m_ExcelFilePath; }
			set
			{
				m_ExcelFilePath = value;
				m_IsExcelFilePathDefault = false;
			}
		}

		/// <summary>
		/// On read, a null procedure with a reference present is fetched through GetKBObject on
		/// Settings.Model and cached, so later reads skip the lookup. Setting it updates the
		/// reference and the name together, or clears both for null, and marks the layout
		/// non-default.
		/// </summary>
		public Procedure ExportLayout
		{
			get
			{
				if ((m_ExportLayout == null) && (m_ExportLayoutReference != null))
				{
					m_ExportLayout = (Procedure)m_ExportLayoutReference.GetKBObject(Settings.Model);
				}
				return m_ExportLayout;
			}
			set
			{
				m_ExportLayout = value;
				m_ExportLayoutReference = (value != null) ? new KBObjectReference(value) : null;
				m_ExportLayoutName = (value != null) ? value.Name : null;
				m_IsExportLayoutDefault = false;
			}
		}

		/// <summary>
		/// Read-only. When no name is cached but a reference exists, the name is fetched from the
		/// reference via Settings.Model and cached. It stays null when there is no reference.
		/// </summary>
		public string ExportLayoutName
		{
			get
			{
				if ((m_ExportLayoutName == null) && (m_ExportLayoutReference != null))
				{
					m_ExportLayoutName = m_ExportLayoutReference.GetName(Settings.Model);
				}
				return m_ExportLayoutName;
			}
		}


		/// <summary>
		/// Replaces state from an "ExportAction" element. InternalPath is copied before the type
		/// check, so it changes even when the check throws. After Initialize and base.LoadFrom,
		/// each setting reads its value and its default flag from the element's attributes.
		/// </summary>
		internal override void LoadFrom(PatternInstanceElement element)
		{
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}
			this.InternalPath = element.InternalPath;
			if (element.Type != "ExportAction")
			{
				throw new PatternInstanceException(String.Format(CultureInfo.CurrentCulture, "Objects of class '{0}' can only be loaded from elements of type '{1}'", GetType().FullName, "ExportAction"));
			}

			Initialize();
			base.LoadFrom(element);
			m_ElementName = element.Name;
			m_UseColumnSelectionInExport = element.Attributes.GetPropertyValue<bool>("UseColumnSelectionInExport");
			m_IsUseColumnSelectionInExportDefault = element.Attributes.IsPropertyDefault("UseColumnSelectionInExport");
			m_MainProgram = element.Attributes.GetPropertyValue<bool>("MainProgram");
			m_IsMainProgramDefault = element.Attributes.IsPropertyDefault("MainProgram");
			m_Template = element.Attributes.GetPropertyValue<string>("Template");
			m_IsTemplateDefault = element.Attributes.IsPropertyDefault("Template");
			m_StartRow = element.Attributes.GetPropertyValue<string>("StartRow");
			m_IsStartRowDefault = element.Attributes.IsPropertyDefault("StartRow");
			m_StartColumn = element.Attributes.GetPropertyValue<string>("StartColumn");
			m_IsStartColumnDefault = element.Attributes.IsPropertyDefault("StartColumn");
			m_ExcelFileType = element.Attributes.GetPropertyValue<string>("ExcelFileType");
			m_IsExcelFileTypeDefault = element.Attributes.IsPropertyDefault("ExcelFileType");
			m_ShowContextHeader = element.Attributes.GetPropertyValue<bool>("showContextHeader");
			m_IsShowContextHeaderDefault = element.Attributes.IsPropertyDefault("showContextHeader");
			m_ExcelFilePath = element.Attributes.GetPropertyValue<string>("ExcelFilePath");
			m_IsExcelFilePathDefault = element.Attributes.IsPropertyDefault("ExcelFilePath");
			// Only the reference is loaded. Initialize has already cleared the cached procedure
			// and name, so the ExportLayout and ExportLayoutName getters resolve them from this
			// reference on demand.
			m_ExportLayoutReference = element.Attributes.GetPropertyValue<KBObjectReference>("ExportLayoutReference");
			m_IsExportLayoutDefault = element.Attributes.IsPropertyDefault("ExportLayout");
		}

		/// <summary>
		/// Writes into an "ExportAction" element: base settings first, then each non-default,
		/// non-null setting between setting and resetting the serializing marker. A layout set to
		/// null leaves the reference null, so nothing is written for it even though its flag is
		/// false.
		/// </summary>
		internal override void SaveTo(PatternInstanceElement element)
		{
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}
			if (element.Type != "ExportAction")
			{
				throw new PatternInstanceException(String.Format(CultureInfo.CurrentCulture, "Objects of class '{0}' can only be saved to elements of type '{1}'", GetType().FullName, "ExportAction"));
			}
			element.Initialize();
			base.SaveTo(element);
			element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);
			SaveAttribute(element, "UseColumnSelectionInExport", m_UseColumnSelectionInExport, m_IsUseColumnSelectionInExportDefault);
			SaveAttribute(element, "MainProgram", m_MainProgram, m_IsMainProgramDefault);
			SaveAttribute(element, "Template", m_Template, m_IsTemplateDefault);
			SaveAttribute(element, "StartRow", m_StartRow, m_IsStartRowDefault);
			SaveAttribute(element, "StartColumn", m_StartColumn, m_IsStartColumnDefault);
			SaveAttribute(element, "ExcelFileType", m_ExcelFileType, m_IsExcelFileTypeDefault);
			SaveAttribute(element, "showContextHeader", m_ShowContextHeader, m_IsShowContextHeaderDefault);
			SaveAttribute(element, "ExcelFilePath", m_ExcelFilePath, m_IsExcelFilePathDefault);
			SaveAttribute(element, "ExportLayoutReference", m_ExportLayoutReference, m_IsExportLayoutDefault);
			this.InternalPath = element.InternalPath;
			element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
		}

		/// <summary>
		/// Writes silently only when the setting is not default and the value is not null. Boxed
		/// bools are never null, so for them only the flag decides.
		/// </summary>
		private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
		{
			if (!isAttDefault && attValue != null)
			{
				element.Attributes.SilentSetPropertyValue(attName, attValue);
			}
		}

		/// <summary>
		/// Copies the base action settings and every export setting through the public setters, so
		/// each export setting becomes non-default in the clone. Copying ExportLayout goes through
		/// its getter, which may first resolve the procedure from the model. The clone then builds
		/// its own reference from that procedure.
		/// </summary>
		public SettingsExportActionElement Clone()
		{
			SettingsExportActionElement newElement = new SettingsExportActionElement();
			newElement.Caption = this.Caption;
			newElement.Tooltip = this.Tooltip;
			newElement.Layout = this.Layout;
			newElement.DefaultMode = this.DefaultMode;
			newElement.Image = this.Image;
			newElement.DisabledImage = this.DisabledImage;
			newElement.ImageClass = this.ImageClass;
			newElement.AlternateText = this.AlternateText;
			newElement.ButtonClass = this.ButtonClass;
			newElement.EventKey = this.EventKey;
			newElement.ShowActionOnlyIfAvailable = this.ShowActionOnlyIfAvailable;
			newElement.ShowInExtraSmall = this.ShowInExtraSmall;
			newElement.ShowInSmall = this.ShowInSmall;
			newElement.ShowInMedium = this.ShowInMedium;
			newElement.ShowInLarge = this.ShowInLarge;
			newElement.UseColumnSelectionInExport = this.UseColumnSelectionInExport;
			newElement.MainProgram = this.MainProgram;
			newElement.Template = this.Template;
			newElement.StartRow = this.StartRow;
			newElement.StartColumn = this.StartColumn;
			newElement.ExcelFileType = this.ExcelFileType;
			newElement.ShowContextHeader = this.ShowContextHeader;
			newElement.ExcelFilePath = this.ExcelFilePath;
			newElement.ExportLayout = this.ExportLayout;
			return newElement;
		}

		IGarroTixSettingsElement IGarroTixSettingsElement.Clone()
		{
			return Clone();
		}

		/// <summary>
		/// There are no children: an empty path returns this object, and any other path throws
		/// naming its first segment.
		/// </summary>
		internal override object GetElement(List<string> path)
		{
			if (path.Count == 0)
			{
				return this;
			}
			string name = path[0];
			throw new PatternInstanceException(String.Format(CultureInfo.CurrentCulture, "Child '{0}' not found in '{1}'.", name, GetType()));
		}

		public override string ToString()
		{
			return "Export to Excel";
		}

		#region [ExportProperties] Implementación de las propiedades de IExportToExcel

		/// <summary>
		/// Read on each access from Objects.Export two Parent levels up, so nothing is stored here.
		/// </summary>
		public string GeneratedObjectNameFormat
		{
			get { return Parent.Parent.Objects.Export; }
		}

		/// <summary>
		/// Always true.
		/// </summary>
		public bool ColumnTitlesRow
		{
			get { return true; }
		}
		#endregion
	}

}
