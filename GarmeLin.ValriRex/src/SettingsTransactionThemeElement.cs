// The transaction theme of the settings (the classes the generated form's sections, tables,
// texts and controls take), held by SettingsThemeElement and read by the elements, the theme helpers and
// ValriRexTransactionUpdater (009's class of the same name is another pattern's,
// with another parent and fewer classes). As in 009's SettingsTransactionThemeElement: a value per class,
// read from and written to the element's attributes of the same name, the default kept unless one is set. The
// defaults 009's class has are the same here; the line separators', groups' and texts' classes follow 009's
// general theme (SettingsGeneralThemeElement) for its attributes sections.
using System;
using System.Collections.Generic;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common.SettingInterfaces;

namespace GarmeLin.ValriRex
{
	public class SettingsTransactionThemeElement : IValriRexSettingsElement, IImageTheme, IButtonTheme, IErrorViewerTheme
	{
		private static readonly string[] Names = { "Action", "AttributeInGrid", "Attribute", "BigButtonLength", "BigButton", "Button", "CheckBox", "DateAttribute", "DateTimeAttribute", "ErrorViewer", "FreeStyleAttributeDescription", "FreeStyleAttribute", "FreeStyleGrid", "FreeStyleGroup", "FreeStyleLeftText", "FreeStyleLevelHeaderSection", "FreeStyleRightText", "GridAction", "GridLevelContentSection", "GridLevelHeaderSection", "ImageInGrid", "LevelFreeStyleHaderTitle", "LevelGridHeaderTitle", "LineSeparatorColapseCloseFreeStyleSection", "LineSeparatorColapseCloseFreeStyleTitle", "LineSeparatorColapseCloseSummarySection", "LineSeparatorColapseCloseSummaryTitle", "LineSeparatorColapseCloseTabularSection", "LineSeparatorColapseCloseTabularTitle", "LineSeparatorColapseContentCloseFreeStyle", "LineSeparatorColapseContentCloseSummary", "LineSeparatorColapseContentCloseTabular", "LineSeparatorColapseContentOpenFreeStyle", "LineSeparatorColapseContentOpenSummary", "LineSeparatorColapseContentOpenTabular", "LineSeparatorColapseOpenFreeStyleSection", "LineSeparatorColapseOpenFreeStyleTitle", "LineSeparatorColapseOpenSummarySection", "LineSeparatorColapseOpenSummaryTitle", "LineSeparatorColapseOpenTabularSection", "LineSeparatorColapseOpenTabularTitle", "LineSeparatorFreeStyleSection", "LineSeparatorFreeStyleTitle", "LineSeparatorSummarySection", "LineSeparatorSummaryTitle", "LineSeparatorTabularSection", "LineSeparatorTabularTitle", "RadioButton", "RequiredSymbolTheme", "SectionActionsBottom", "SectionDataAreaContainer", "SectionErrorViewer", "SectionFreeStyleLevelContainer", "SectionFreeStyleTabularSectionComponent", "SectionGridLevelContainer", "SectionTrnMain", "SectionTrnSummaryTabularSectionComponent", "SectionTrnTabularTabularSectionComponent", "SummaryAttributeDescription", "SummaryAttribute", "SummaryGroup", "SummaryLeftText", "SummaryRightText", "TableActionsBottom", "TableAttributeContainer", "TableDataAreaContainer", "TableFreeStyleAttributeContainer", "TableSummaryAttributeContainer", "TabularAttributeDescription", "TabularGroup", "TabularLeftText", "TabularRightText" };

		private readonly Dictionary<string, object> m_Values = new Dictionary<string, object>();
		private SettingsThemeElement m_Parent;

		public SettingsTransactionThemeElement()
		{
			Initialize();
		}

		/// <summary>Every value back to its default: a value not in the dictionary is the default.</summary>
		public void Initialize()
		{
			m_Values.Clear();
		}

		public ValriRexSettings Settings => ((IValriRexSettingsElement)Parent).Settings;

		public SettingsThemeElement Parent
		{
			get { return m_Parent; }
			internal set { m_Parent = value; }
		}

		IValriRexSettingsElement IValriRexSettingsElement.Parent => Parent;

		public string InternalPath { get; internal set; }

		private T Get<T>(string name, T defaultValue)
		{
			return m_Values.TryGetValue(name, out object value) ? (T)value : defaultValue;
		}
		public string Action { get { return Get("Action", "Image_Action"); } set { m_Values["Action"] = value; } }
		public string AttributeInGrid { get { return Get("AttributeInGrid", "Attribute_Grid"); } set { m_Values["AttributeInGrid"] = value; } }
		public string Attribute { get { return Get("Attribute", "Attribute_Trn"); } set { m_Values["Attribute"] = value; } }
		public int BigButtonLength { get { return Get("BigButtonLength", 12); } set { m_Values["BigButtonLength"] = value; } }
		public string BigButton { get { return Get("BigButton", "Button_Standard"); } set { m_Values["BigButton"] = value; } }
		public string Button { get { return Get("Button", "Button_Standard"); } set { m_Values["Button"] = value; } }
		public string CheckBox { get { return Get("CheckBox", "CheckBoxAttribute"); } set { m_Values["CheckBox"] = value; } }
		public string DateAttribute { get { return Get("DateAttribute", "Attribute_TrnDate"); } set { m_Values["DateAttribute"] = value; } }
		public string DateTimeAttribute { get { return Get("DateTimeAttribute", "Attribute_TrnDateTime"); } set { m_Values["DateTimeAttribute"] = value; } }
		public string ErrorViewer { get { return Get("ErrorViewer", "ErrorViewer"); } set { m_Values["ErrorViewer"] = value; } }
		public string FreeStyleAttributeDescription { get { return Get("FreeStyleAttributeDescription", ""); } set { m_Values["FreeStyleAttributeDescription"] = value; } }
		public string FreeStyleAttribute { get { return Get("FreeStyleAttribute", "Attribute_Trn"); } set { m_Values["FreeStyleAttribute"] = value; } }
		public string FreeStyleGrid { get { return Get("FreeStyleGrid", "FreeStyleGrid_Transaction"); } set { m_Values["FreeStyleGrid"] = value; } }
		public string FreeStyleGroup { get { return Get("FreeStyleGroup", "Group_FormSection"); } set { m_Values["FreeStyleGroup"] = value; } }
		public string FreeStyleLeftText { get { return Get("FreeStyleLeftText", ""); } set { m_Values["FreeStyleLeftText"] = value; } }
		public string FreeStyleLevelHeaderSection { get { return Get("FreeStyleLevelHeaderSection", "Section_FreeStyleLevelHeaderOpen"); } set { m_Values["FreeStyleLevelHeaderSection"] = value; } }
		public string FreeStyleRightText { get { return Get("FreeStyleRightText", ""); } set { m_Values["FreeStyleRightText"] = value; } }
		public string GridAction { get { return Get("GridAction", "Image_Action"); } set { m_Values["GridAction"] = value; } }
		public string GridLevelContentSection { get { return Get("GridLevelContentSection", "Section_GridLevelContent"); } set { m_Values["GridLevelContentSection"] = value; } }
		public string GridLevelHeaderSection { get { return Get("GridLevelHeaderSection", "Section_GridLevelHeaderOpen"); } set { m_Values["GridLevelHeaderSection"] = value; } }
		public string ImageInGrid { get { return Get("ImageInGrid", "Attribute_Image_Grid"); } set { m_Values["ImageInGrid"] = value; } }
		public string LevelFreeStyleHaderTitle { get { return Get("LevelFreeStyleHaderTitle", "TextBlock_LevelHeaderTitle"); } set { m_Values["LevelFreeStyleHaderTitle"] = value; } }
		public string LevelGridHeaderTitle { get { return Get("LevelGridHeaderTitle", "TextBlock_LevelHeaderTitle"); } set { m_Values["LevelGridHeaderTitle"] = value; } }
		public string LineSeparatorColapseCloseFreeStyleSection { get { return Get("LineSeparatorColapseCloseFreeStyleSection", "Section_LineSeparatorFreeStyleColapseClose"); } set { m_Values["LineSeparatorColapseCloseFreeStyleSection"] = value; } }
		public string LineSeparatorColapseCloseFreeStyleTitle { get { return Get("LineSeparatorColapseCloseFreeStyleTitle", "TextBlock_LineSeparatorFreeStyleColapse"); } set { m_Values["LineSeparatorColapseCloseFreeStyleTitle"] = value; } }
		public string LineSeparatorColapseCloseSummarySection { get { return Get("LineSeparatorColapseCloseSummarySection", "Section_LineSeparatorSummaryColapseClose"); } set { m_Values["LineSeparatorColapseCloseSummarySection"] = value; } }
		public string LineSeparatorColapseCloseSummaryTitle { get { return Get("LineSeparatorColapseCloseSummaryTitle", "TextBlock_LineSeparatorSummaryColapse"); } set { m_Values["LineSeparatorColapseCloseSummaryTitle"] = value; } }
		public string LineSeparatorColapseCloseTabularSection { get { return Get("LineSeparatorColapseCloseTabularSection", "Section_LineSeparatorTabularColapseClose"); } set { m_Values["LineSeparatorColapseCloseTabularSection"] = value; } }
		public string LineSeparatorColapseCloseTabularTitle { get { return Get("LineSeparatorColapseCloseTabularTitle", "TextBlock_LineSeparatorTabularColapse"); } set { m_Values["LineSeparatorColapseCloseTabularTitle"] = value; } }
		public string LineSeparatorColapseContentCloseFreeStyle { get { return Get("LineSeparatorColapseContentCloseFreeStyle", "Section_Basic_DisplayNone"); } set { m_Values["LineSeparatorColapseContentCloseFreeStyle"] = value; } }
		public string LineSeparatorColapseContentCloseSummary { get { return Get("LineSeparatorColapseContentCloseSummary", "Section_Basic_DisplayNone"); } set { m_Values["LineSeparatorColapseContentCloseSummary"] = value; } }
		public string LineSeparatorColapseContentCloseTabular { get { return Get("LineSeparatorColapseContentCloseTabular", "Section_Basic_DisplayNone"); } set { m_Values["LineSeparatorColapseContentCloseTabular"] = value; } }
		public string LineSeparatorColapseContentOpenFreeStyle { get { return Get("LineSeparatorColapseContentOpenFreeStyle", "Section_TabularSectionComponent"); } set { m_Values["LineSeparatorColapseContentOpenFreeStyle"] = value; } }
		public string LineSeparatorColapseContentOpenSummary { get { return Get("LineSeparatorColapseContentOpenSummary", "Section_TabularSectionComponent"); } set { m_Values["LineSeparatorColapseContentOpenSummary"] = value; } }
		public string LineSeparatorColapseContentOpenTabular { get { return Get("LineSeparatorColapseContentOpenTabular", "Section_TabularSectionComponent"); } set { m_Values["LineSeparatorColapseContentOpenTabular"] = value; } }
		public string LineSeparatorColapseOpenFreeStyleSection { get { return Get("LineSeparatorColapseOpenFreeStyleSection", "Section_LineSeparatorFreeStyleColapseOpen"); } set { m_Values["LineSeparatorColapseOpenFreeStyleSection"] = value; } }
		public string LineSeparatorColapseOpenFreeStyleTitle { get { return Get("LineSeparatorColapseOpenFreeStyleTitle", "TextBlock_LineSeparatorFreeStyleColapse"); } set { m_Values["LineSeparatorColapseOpenFreeStyleTitle"] = value; } }
		public string LineSeparatorColapseOpenSummarySection { get { return Get("LineSeparatorColapseOpenSummarySection", "Section_LineSeparatorSummaryColapseOpen"); } set { m_Values["LineSeparatorColapseOpenSummarySection"] = value; } }
		public string LineSeparatorColapseOpenSummaryTitle { get { return Get("LineSeparatorColapseOpenSummaryTitle", "TextBlock_LineSeparatorSummaryColapse"); } set { m_Values["LineSeparatorColapseOpenSummaryTitle"] = value; } }
		public string LineSeparatorColapseOpenTabularSection { get { return Get("LineSeparatorColapseOpenTabularSection", "Section_LineSeparatorTabularColapseOpen"); } set { m_Values["LineSeparatorColapseOpenTabularSection"] = value; } }
		public string LineSeparatorColapseOpenTabularTitle { get { return Get("LineSeparatorColapseOpenTabularTitle", "TextBlock_LineSeparatorTabularColapse"); } set { m_Values["LineSeparatorColapseOpenTabularTitle"] = value; } }
		public string LineSeparatorFreeStyleSection { get { return Get("LineSeparatorFreeStyleSection", "Section_LineSeparatorFreeStyle"); } set { m_Values["LineSeparatorFreeStyleSection"] = value; } }
		public string LineSeparatorFreeStyleTitle { get { return Get("LineSeparatorFreeStyleTitle", "TextBlock_LineSeparatorFreeStyle"); } set { m_Values["LineSeparatorFreeStyleTitle"] = value; } }
		public string LineSeparatorSummarySection { get { return Get("LineSeparatorSummarySection", "Section_LineSeparatorSummary"); } set { m_Values["LineSeparatorSummarySection"] = value; } }
		public string LineSeparatorSummaryTitle { get { return Get("LineSeparatorSummaryTitle", "TextBlock_LineSeparatorSummary"); } set { m_Values["LineSeparatorSummaryTitle"] = value; } }
		public string LineSeparatorTabularSection { get { return Get("LineSeparatorTabularSection", "Section_LineSeparatorTabular"); } set { m_Values["LineSeparatorTabularSection"] = value; } }
		public string LineSeparatorTabularTitle { get { return Get("LineSeparatorTabularTitle", "TextBlock_LineSeparatorTabular"); } set { m_Values["LineSeparatorTabularTitle"] = value; } }
		public string RadioButton { get { return Get("RadioButton", "CheckBoxAttribute"); } set { m_Values["RadioButton"] = value; } }
		public string RequiredSymbolTheme { get { return Get("RequiredSymbolTheme", ""); } set { m_Values["RequiredSymbolTheme"] = value; } }
		public string SectionActionsBottom { get { return Get("SectionActionsBottom", "Section_ActionsBottomTrn"); } set { m_Values["SectionActionsBottom"] = value; } }
		public string SectionDataAreaContainer { get { return Get("SectionDataAreaContainer", "Section_DataAreaContainer"); } set { m_Values["SectionDataAreaContainer"] = value; } }
		public string SectionErrorViewer { get { return Get("SectionErrorViewer", "Section_ErrorViewer"); } set { m_Values["SectionErrorViewer"] = value; } }
		public string SectionFreeStyleLevelContainer { get { return Get("SectionFreeStyleLevelContainer", "Section_FreeStyleLevelContainer"); } set { m_Values["SectionFreeStyleLevelContainer"] = value; } }
		public string SectionFreeStyleTabularSectionComponent { get { return Get("SectionFreeStyleTabularSectionComponent", "Section_TabularSectionComponent"); } set { m_Values["SectionFreeStyleTabularSectionComponent"] = value; } }
		public string SectionGridLevelContainer { get { return Get("SectionGridLevelContainer", "Section_GridLevelContainer"); } set { m_Values["SectionGridLevelContainer"] = value; } }
		public string SectionTrnMain { get { return Get("SectionTrnMain", "Section_TrnMain"); } set { m_Values["SectionTrnMain"] = value; } }
		public string SectionTrnSummaryTabularSectionComponent { get { return Get("SectionTrnSummaryTabularSectionComponent", "Section_TabularSectionComponent"); } set { m_Values["SectionTrnSummaryTabularSectionComponent"] = value; } }
		public string SectionTrnTabularTabularSectionComponent { get { return Get("SectionTrnTabularTabularSectionComponent", "Section_TabularSectionComponent"); } set { m_Values["SectionTrnTabularTabularSectionComponent"] = value; } }
		public string SummaryAttributeDescription { get { return Get("SummaryAttributeDescription", ""); } set { m_Values["SummaryAttributeDescription"] = value; } }
		public string SummaryAttribute { get { return Get("SummaryAttribute", "Attribute_Box"); } set { m_Values["SummaryAttribute"] = value; } }
		public string SummaryGroup { get { return Get("SummaryGroup", "Group_FormSection"); } set { m_Values["SummaryGroup"] = value; } }
		public string SummaryLeftText { get { return Get("SummaryLeftText", ""); } set { m_Values["SummaryLeftText"] = value; } }
		public string SummaryRightText { get { return Get("SummaryRightText", ""); } set { m_Values["SummaryRightText"] = value; } }
		public string TableActionsBottom { get { return Get("TableActionsBottom", "Table_TrnActionsContainer"); } set { m_Values["TableActionsBottom"] = value; } }
		public string TableAttributeContainer { get { return Get("TableAttributeContainer", "Table_AttributeContainer"); } set { m_Values["TableAttributeContainer"] = value; } }
		public string TableDataAreaContainer { get { return Get("TableDataAreaContainer", "Table_DataAreaContainer"); } set { m_Values["TableDataAreaContainer"] = value; } }
		public string TableFreeStyleAttributeContainer { get { return Get("TableFreeStyleAttributeContainer", "Table_AttributeContainer"); } set { m_Values["TableFreeStyleAttributeContainer"] = value; } }
		public string TableSummaryAttributeContainer { get { return Get("TableSummaryAttributeContainer", "Table_Summary"); } set { m_Values["TableSummaryAttributeContainer"] = value; } }
		public string TabularAttributeDescription { get { return Get("TabularAttributeDescription", ""); } set { m_Values["TabularAttributeDescription"] = value; } }
		public string TabularGroup { get { return Get("TabularGroup", "Group_FormSection"); } set { m_Values["TabularGroup"] = value; } }
		public string TabularLeftText { get { return Get("TabularLeftText", ""); } set { m_Values["TabularLeftText"] = value; } }
		public string TabularRightText { get { return Get("TabularRightText", ""); } set { m_Values["TabularRightText"] = value; } }

		internal void LoadFrom(PatternInstanceElement element)
		{
			if (element == null)
				throw new ArgumentNullException("element");
			if (element.Type != ValriRexSettings.ELEMENT_Transaction)
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", GetType().FullName, ValriRexSettings.ELEMENT_Transaction));
			InternalPath = element.InternalPath;
			Initialize();
			foreach (string name in Names)
			{
				if (!element.Attributes.IsPropertyDefault(name))
					m_Values[name] = name == "BigButtonLength" ? element.Attributes.GetPropertyValue<int>(name) : element.Attributes.GetPropertyValue<string>(name);
			}
		}

		internal void SaveTo(PatternInstanceElement element)
		{
			if (element == null)
				throw new ArgumentNullException("element");
			if (element.Type != ValriRexSettings.ELEMENT_Transaction)
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", GetType().FullName, ValriRexSettings.ELEMENT_Transaction));
			element.Initialize();
			foreach (KeyValuePair<string, object> value in m_Values)
			{
				if (value.Value != null)
					element.Attributes.SilentSetPropertyValue(value.Key, value.Value);
			}
			InternalPath = element.InternalPath;
		}

		public SettingsTransactionThemeElement Clone()
		{
			SettingsTransactionThemeElement clone = new SettingsTransactionThemeElement();
			foreach (KeyValuePair<string, object> value in m_Values)
				clone.m_Values[value.Key] = value.Value;
			return clone;
		}

		IValriRexSettingsElement IValriRexSettingsElement.Clone()
		{
			return Clone();
		}

		internal object GetElement(List<string> path)
		{
			if (path.Count == 0)
				return this;
			throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", path[0], GetType()));
		}

		public override string ToString()
		{
			return ValriRexSettings.ELEMENT_Transaction;
		}
	}
}
