/*
 * Holds the shared helpers for an attribute node. These are checks that ask the enclosing grid or
 * the ControlInfoNode child about enabled features, and builders for the data the generators
 * consume. CreateWebFormLocationOption assembles the comma-separated location string for a
 * selection variable. GetCombosInfo gathers a dictionary of combo data sources, the default value
 * and the column filters. IsCurrentFilterAutomaticByDataProvider uses the same
 * multiple-or-collection and domain rules, but reads them from the row container state. The
 * remaining members are thin property reads, or lookups of position and template.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	partial class AttributeNode
	{
		/// <summary>
		/// Only a node with no RelativeAttributeWhenVirtual is exported.
		/// </summary>
		public override bool Exportable
		{
			get
			{
				return this.RelativeAttributeWhenVirtual == null;
			}
		}

		private Boolean ShouldGenerateOrderByUserControl()
		{
			if (this.GetParent() is GridNode grid)
			{
				return grid.ShouldGenerateOrderByUserControl();
			}
			return false;
		}

		private Boolean NeedGenerateGridKey
		{
			get
			{
				return this.GetParent<BaseGridNode>().NeedGenerateGridKey;
			}
		}

		private Boolean ShouldGenerateNewRowSelection()
		{
			return this.GetParent<BaseGridNode>().ShouldGenerateNewRowSelection();
		}

		/// <summary>
		/// Each helper below fetches the ControlInfoNode child again and compares its ControlType
		/// against one enum value. The result is true if any one of the five matches.
		/// </summary>
		private Boolean IsDataSelectorControl()
		{
			return this.IsSelectionWithResources() ||
					this.IsSelectionMultipleConfigurableControl() ||
					this.IsAutomaticLoadDataSelector() ||
					this.IsRadioGroupSelector() ||
					this.IsCheckBoxSelector();
		}

		private Boolean IsRadioGroupSelector()
		{
			var controlInfoNode = this.GetChild<ControlInfoNode>();
			return controlInfoNode.ControlType == LanviRaControlType_Enum.RadioGroupSelector;
		}

		private Boolean IsCheckBoxSelector()
		{
			var controlInfoNode = this.GetChild<ControlInfoNode>();
			return controlInfoNode.ControlType == LanviRaControlType_Enum.CheckBox;
		}

		private Boolean IsSelectionWithResources()
		{
			var controlInfoNode = this.GetChild<ControlInfoNode>();
			return controlInfoNode.ControlType == LanviRaControlType_Enum.DataSelectorResources;
		}
		private Boolean IsSelectionMultipleConfigurableControl()
		{
			var controlInfoNode = this.GetChild<ControlInfoNode>();
			return controlInfoNode.ControlType == LanviRaControlType_Enum.DataSelectorMultipleConfigurableControl;
		}

		private Boolean IsAutomaticLoadDataSelector()
		{
			var controlInfoNode = this.GetChild<ControlInfoNode>();
			return controlInfoNode.ControlType == LanviRaControlType_Enum.DataSelectorAutomaticLoad;
		}

		private bool NeedDataSelectorCombobox()
		{
			return ShouldGenerateGridSettings();
		}

		private bool ShouldGenerateGridSettings()
		{
			var grid = GetParent<BaseGridNode>();
			return grid.ShouldGenerateGridSettings();
		}

		/// <summary>
		/// A global stand-alone variable uses its own stand-alone description, and none of the rest
		/// applies. For a node named Country that is not a summary control, the result reads
		/// evt=refresh:Country,ev=onchange:Country,ctrl=Country_Container,role= followed by the
		/// selection-variable role.
		/// </summary>
		private FormVariable.WebFormLocationOptions CreateWebFormLocationOption(VariableNode variable)
		{
			if (variable.VariableType == VariableType_Enum.Global && variable.AttGetIsStandAlone())
			{
				return new FormVariable.WebFormLocationOptions(variable.AttGetStandAloneDescription());
			}

			string description = string.Concat("evt=refresh:", this.Name, ",");
			// An automatic-load selector always counts as a summary control, because
			// IsDataSelectorControl includes that type. Its string therefore never gets the
			// onchange entry.
			if (!this.IsDataSelectorSummaryControl())
			{
				description = string.Concat(description, "ev=onchange:", this.Name, ",");
			}
			description = string.Concat(description, "ctrl=", this.Name, "_Container", ",role=", Constants.VARIABLE_ROLE_SELECTION_VARIABLE);

			// When the variable is the automatic selection variable, a second role entry is
			// appended after the selection role, so the string carries two role entries.
			if (this.IsAutomaticLoadDataSelector())
			{
				var automaticLoadSelectorVariable = this.GetAutomaticSelectionVariable();
				if (variable.GetObjectReference().Equals(automaticLoadSelectorVariable))
				{
					description = string.Concat(description, ",role=", Constants.VARIABLE_ROLE_AUTOMATIC_SELECTOR_VARIABLE);
				}
			}

			return new FormVariable.WebFormLocationOptions(description);
		}

		/// <summary>
		/// Builds the entries Variable, DataProvider, DataProviderParameters, the attribute default
		/// and ColumnsFilter. Each key is added at most once, so Dictionary.Add does not meet a
		/// duplicate.
		/// </summary>
		IEnumerable<KeyValuePair<String, Object>> GetCombosInfo()
		{
			var dict = new Dictionary<String, Object>();
			var attribute = GetReferencedObject<Artech.Genexus.Common.Objects.Attribute>(AttributeAttrib.AttributeName);
			var variableId = "Variable";
			var dataProviderId = "DataProvider";
			var dataProviderParameterId = "DataProviderParameters";

			ControlInfoNode parentControlInfo = this.FirstParent<ControlInfoNode>();
			// A multiple-valued or collection attribute gets an empty dictionary, with no default
			// and no column filters, unless its control is a radio group selector.
			if ((attribute.GetIsMultiple() || attribute.GetIsCollection()) &&
				parentControlInfo.ControlType != LanviRaControlType_Enum.RadioGroupSelector)
			{
				return dict;
			}

			// When the attribute has a domain, the variable and data provider entries are added
			// only if the control is defined by data provider. Without a domain, they are added
			// whenever they are available, whatever DefineBy says.
			if (attribute.HasDomain)
			{
				if (parentControlInfo.DefineBy == DefinitionType_Enum.Dataprovider)
				{
					if (parentControlInfo.IsVariableDefinitionAvalaible())
					{
						dict.Add(variableId, parentControlInfo.VarDefinitionVariable);
					}
					if (parentControlInfo.IsDataProviderDefinitionAvalaible())
					{
						dict.Add(dataProviderId, parentControlInfo.DataSource);
						dict.Add(dataProviderParameterId, parentControlInfo.DataSourceParameters);
					}
				}
			}
			else
			{
				if (parentControlInfo.IsVariableDefinitionAvalaible())
				{
					dict.Add(variableId, parentControlInfo.VarDefinitionVariable);
				}
				if (parentControlInfo.IsDataProviderDefinitionAvalaible())
				{
					dict.Add(dataProviderId, parentControlInfo.DataSource);
					dict.Add(dataProviderParameterId, parentControlInfo.DataSourceParameters);
				}
			}
			var defaultValue = String.Empty;
			// The domain's default value is used only when the control is defined by domain. In
			// every other case, including a domain defined by data provider, the attribute's own
			// default is used.
			if (attribute.HasDomain && parentControlInfo.DefineBy == DefinitionType_Enum.Domain)
			{
				defaultValue = attribute.Domain.DefaultValue;
			}
			else
			{
				defaultValue = attribute.Default;
			}
			dict.Add(CommonHelpers.ATTRIBUTE_DEFAULT, defaultValue);

			IEnumerable<CommonDataSources.IColumnFilter> columnsFilter;
			// Inside a grid, only that grid's columns are offered. Otherwise, the complete column
			// lists of all BaseGridNode objects found through the KB model are flattened into one
			// sequence.
			if (this.IsInsideParentType<BaseGridNode>())
			{
				BaseGridNode grid = GetParent<BaseGridNode>();
				columnsFilter = GridNamespaceHelper.GetCompleteColumnsList(grid);
			}
			else
			{
				columnsFilter = this.KBModel.GetAllInterestUDP <BaseGridNode>((IEnumerable<BaseGridNode> transactions) => from transaction in transactions select transaction.GetCompleteColumnsList()).SelectMany(i => i);
			}
			dict.Add("ColumnsFilter", columnsFilter);

			return dict;
		}

		/// <summary>
		/// Returns true only when all of these hold: the attribute has a domain, it is not a
		/// multiple or collection (unless it is a radio group), its state is not defined by domain,
		/// and no data provider definition is available. Every other case returns false.
		/// </summary>
		public bool IsCurrentFilterAutomaticByDataProvider()
		{
			var parentState = GetRowContainerState();
			var attribute = GetReferencedObject<Artech.Genexus.Common.Objects.Attribute>(AttributeAttrib.AttributeName);

			if ((attribute.GetIsMultiple() || attribute.GetIsCollection()) &&
				parentState.ControlType != LanviRaControlType_Enum.RadioGroupSelector)
			{
				return false;
			}

			if (attribute.HasDomain)
			{
				var defineBy = parentState.DefineBy == DefinitionType_Enum.Domain;
				var hasDataSource = parentState.IsDataProviderDefinitionAvalaible();

				return !(defineBy || hasDataSource);
			}

			return false;
		}

		private List<DataSourceHelper.KeyProviderInfo> GetGridNodesInfo()
		{
			return DataSourceHelper.GetGridNodesInfo(this.KBModel);
		}

		/// <summary>
		/// Builds a new list on every get, with one option per SelectionType entry.
		/// </summary>
		private IEnumerable<SelectionOption> SelectionTypeOptions
		{
			get
			{
				return
					(from selectionType in SelectionType.GetList()
					 select new SelectionOption(selectionType.Caption, selectionType.Value)).ToList();
			}
		}

		private bool ParentIsUserControl()
		{
			return this.GetParent().GetPropertyValue<bool>(UserControlAttributes.IsUserControl.PropertyName);
		}

		private bool ParentIsTransaction()
		{
			return this.GetParent().GetType().IsBasedOn(typeof(TransactionNode));
		}

		private AutoGenerateSelectableAttributesModes ParentAutoGenerateSelectableAttributesMode()
		{
			return GetParent<BaseGridNode>().AutoGenerateSelectableAttributesMode;
		}

		/// <summary>
		/// While the search panel is being generated, only search attributes are rendered.
		/// Otherwise every attribute is rendered.
		/// </summary>
		internal Boolean ShouldRenderAttributeOnRow(XmlDocumentMemento xmlMemento, RenderingReason reason)
		{
			if (GeneratingSearchPanel(xmlMemento))
				return IsSearchAttribute;
			else
				return true;
		}
		/// <summary>
		/// A missing property value comes back as an empty string, never null.
		/// </summary>
		internal string ColumnsTitleHtmlCustomValue
		{
			get
			{
				String value = this.GetPropertyValue<String>(GridAttributes.ColumnsTitleHtmlCustomValueProperty.PropertyName);
				return value == null ? String.Empty : value;
			}
		}

		internal Boolean DisplayFormatAutomaticUsesGridSetting
		{
			get
			{
				return this.GetPropertyValue<Boolean>(GridAttributes.DisplayFormatAutomaticUsesGridSetting.PropertyName);
			}
		}

		internal Boolean IsRelativeToReferencedNode
		{
			get
			{
				return this.GetReferencedObject<Artech.Genexus.Common.Objects.Attribute>(AttributeAttrib.AttributeName) == this.RelativeTo;
			}
		}

		/// <summary>
		/// When the repeated-value grid property is set, the REPEATED container class definition is
		/// chosen.
		/// </summary>
		internal string GetContainerClassTemplate()
		{
			if (this.GetPropertyValue<bool>(GridAttributes.RepeatedValueProperty.PropertyName))
				return ContainerClassDefinition_REPEATED;
			else
				return ContainerClassDefinition;
		}

		/// <summary>
		/// Without a description layout value this returns empty, and no cached template is loaded.
		/// </summary>
		internal string GetColumnTitleLeftTextTemplate()
		{
			if (base.GetPropertyValue<string>(CommonAttributes.DescriptionLayoutProperty.PropertyName) == null)
				return String.Empty;

			string result = this.Model.TemplateManager.GetTemplateContentCached(Constants.TABLE_DATA, Constants.COLUMN_DATA, "WebForm", "ColumnTitleLeftTextContainerClassDefinition");
			return result;
		}

		private bool EnableMobileShowHideColumn()
		{
			return this.GetParent<BaseGridNode>().MobileShowHideColumns;
		}

		private String GetRowsCommonClasses()
		{
			return GridStyleClassesDefinitions(StyleClassesEnum.InlineStyles, false);
		}

		public bool RequiredToSet
		{
			get
			{
				return this.AttGetRequiredToSet();
			}
		}
		public bool SearchOnPrompt
		{
			get
			{
				return this.AttGetSearchOnPrompt();
			}
		}

		/// <summary>
		/// Returns the designer-side name when the order is shown on the column title, and
		/// otherwise the web panel control name for the same ColumnOrderedBy id.
		/// </summary>
		internal string ColumnOrderedByElementName
		{
			get
			{
				var elementUDMName = this.GetControlNameFromId(AttributeNode.Id.ColumnOrderedBy);
				var elementWPName = this.GetControlName(AttributeNode.Id.ColumnOrderedBy);
				return ShouldGenerateOrderOnColumnTitle() ? elementUDMName : elementWPName;
			}
		}

		/// <summary>
		/// True only for the node at index 0 among its parent's children, and only when the order
		/// is shown on the column title.
		/// </summary>
		internal Boolean UseColumnOrederedByAsStartKey()
		{
			if (!ShouldGenerateOrderOnColumnTitle())
				return false;
			var index = this.GetParent().Index(this);
			return index == 0;
		}

		internal override bool CanHaveChildren
		{
			get
			{
				return false;
			}
		}
	}
}
