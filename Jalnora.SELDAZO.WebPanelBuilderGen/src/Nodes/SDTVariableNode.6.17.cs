/*
 * Describes one structured-data variable placed on a web panel and turns it into generated
 * variables, controls and event code. The class attributes declare each variable, control and
 * method role with a name pattern built around {InternalName}, and the methods below answer the
 * generator per role key. GetVariables picks which declared variables exist,
 * ProcessControlDefinition and ProcessControlInitialization emit control text, and
 * ProcessSourceCodeGeneration fills or disables the dynamic-combo methods. Reading
 * MultipleSelection stores the pop-over's extern object and parameters in node state, and
 * AppendMultiselectMethodCode later reads that state, so the property must be read first.
 * Conditional column classes are read and written through a lazily created CommonHelpers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each VariableDef, ControlDef and MethodDef pairs a role key with a name pattern. The same
	// key strings reappear below: GetVariables yields FormVariable objects tagged
	// "IsVisibleSDTVariable" and others, and the Process methods switch on controlDef.ControlType
	// or methodDef.ControlType using these keys.
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Designer, "IsVisibleSDTVar_{InternalName}", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.Designer, "GridKey_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Designer, "S_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Designer, "SelectionSummary_{InternalName}", true)]
	[VariableDef("SELDAZODynamicComboCategoryValue", VariableVisibilityType_Enum.Designer, "{InternalName}_DynamicComboCategoryValue", true)]
	[VariableDef("SELDAZODynamicComboValue", VariableVisibilityType_Enum.Designer, "{InternalName}_DynamicComboValue", true)]
	[VariableDef("SELDAZODynamicComboValues", VariableVisibilityType_Enum.Designer, "{InternalName}_DynamicComboValues", true)]
	[VariableDef("SELDAZODynamicComboSourceDPItem", VariableVisibilityType_Enum.Designer, "{InternalName}_SourceDPItem", true)]

	[ControlDef("Variable", ControlType_Enum.Designer, ControlVisibilityType_Enum.Designer, "SDTVar_{InternalName}", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.Designer, ControlVisibilityType_Enum.Designer, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Designer, ControlVisibilityType_Enum.Designer, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Designer, ControlVisibilityType_Enum.Designer, "TextBlock_var_Required_{InternalName}", true)]

	[ControlDef("Label", ControlType_Enum.Designer, ControlVisibilityType_Enum.Designer, "TextBlock_var_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.Designer, ControlVisibilityType_Enum.Designer, "{InternalName}_var_LeftText", true)]
	[ControlDef("RightText", ControlType_Enum.Designer, ControlVisibilityType_Enum.Designer, "{InternalName}_var_RightText", true)]
	[ControlDef("TableContainer", ControlType_Enum.Designer, ControlVisibilityType_Enum.Designer, "Table_Container_{InternalName}", true)]

	[MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.Events, MethodVisibilityType_Enum.Designer, "&{InternalName}.CreateItem", true)]
	[MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.Source, MethodVisibilityType_Enum.Designer, "'{InternalName}_SetValues'", true)]

	[ControlDef("ColumnsFilterSection", ControlType_Enum.Designer, ControlVisibilityType_Enum.Designer, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.Designer, ControlVisibilityType_Enum.Designer, "{InternalName}_GridSettingsContainer", true)]
	
	public partial class SDTVariableNode : BaseDesignerNode, IWebFormGenerator, IElementRelativePosition, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator, IStandardGridDataColumn
	{
		// Backing field for _CommonHelpers. It stays null until first use.
		CommonHelpers _commonHelpers;

		// Builds the helper bound to this node on first read and reuses it afterwards.
		// ProcessControlDefinition reaches it through the node taken from controlInfo.Node, not
		// through this.
		protected CommonHelpers _CommonHelpers
		{
			get
			{
				if (_commonHelpers == null)
					_commonHelpers = new CommonHelpers(this);

				return _commonHelpers;
			}
		}

		// Lists the child node types for this node. ControlInfoNode is always present, and
		// PopOverNode is added only when the node is Readonly.
		private IEnumerable<Type> GetParts()
		{
			yield return typeof(ControlInfoNode);
			if (Readonly)
				yield return typeof(PopOverNode);
		}

		#region Variables Generation

		// Lazy iterator: each condition is checked when the caller enumerates, and up to four
		// variables come out in this order. Apart from the boolean visibility flag, every variable
		// takes its type from the SDT item through DefineVariableBasedOnSDTITem.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varParts)
		{
			if (Visible && NeedsIsVisibleVariable())
			{
				Variable isVisibleVariable = new Variable(varParts);
				isVisibleVariable.Type = eDBType.Boolean; // This sets the distinct type.

				yield return new FormVariable(isVisibleVariable, "IsVisibleSDTVariable");
			}

			// The grid-key variable needs both SelectedKey and NeedShowGridKey to be true.
			if (SelectedKey && NeedShowGridKey)
			{
				Variable _SelectKeyVariable = new Variable(varParts);
				DefineVariableBasedOnSDTITem(_SelectKeyVariable);

				yield return new FormVariable(_SelectKeyVariable, "GridKeySDT");
			}

			// The "S_" row-selection variable depends only on GenerateRowSelectionVariable, not on
			// the grid lookup below.
			if (GenerateRowSelectionVariable)
			{
				Variable rowSelectionVariable = new Variable(varParts);
				DefineVariableBasedOnSDTITem(rowSelectionVariable);

				yield return new FormVariable(rowSelectionVariable, "RowSelectionVariable");
			}

			// GetParent returns null when no BaseGridNode encloses this node. In that case the
			// short-circuit skips ContainsGridItemInSummary and no summary variable is produced.
			BaseGridNode grid = GetParent<BaseGridNode>();
			if ((grid != null) && grid.ContainsGridItemInSummary(this))
			{
				Variable selectionSummaryVariable = new Variable(varParts);
				DefineVariableBasedOnSDTITem(selectionSummaryVariable);

				yield return new FormVariable(selectionSummaryVariable, "SelectionSummaryVariable");
			}
		}

		#endregion

		#region Controls Generation

		public IEnumerable<FormControlNode> GetControls()
		{
			return null;
		}

		// Emits definition text for one declared control. The node is cast from controlInfo.Node,
		// so a node of any other type throws InvalidCastException. Only RequiredTextBlock is
		// handled here, and every other control key is delegated to GenerateControlDefinition.
		public void ProcessControlDefinition(ControlDefAttribute controlDef, ControlInfo controlInfo, Variable controlVariable, int controlType, FormNode controlNode)
		{
			StringBuilder result;

			SDTVariableNode sdtNode = (SDTVariableNode)controlInfo.Node;

			switch (controlDef.ControlType)
			{
				case "RequiredTextBlock":
					// For a read-only variable no "required" marker is emitted, and nothing is
					// appended to controlInfo.
					if (!this.Readonly)
					{
						// Adding RequiredTextBlock controlvariable
						result = new StringBuilder();
						// Builds a generic control from the TextBlockCtrl attribute value, the
						// required-marker text and its CSS classes.
						result = GenericFormNodeHelper.CreateGenericFormControl(controlVariable, GetAttrValue("TextBlockCtrl"), sdtNode._CommonHelpers.GetRequiredTextBlockText(),
							sdtNode._CommonHelpers.GetControlRequiredTextBlockClasses());
						controlInfo.AppendDefinitionResult(result.ToString());
					}
					break;
				default:
					controlInfo.AppendDefinitionResult(sdtNode.GenerateControlDefinition(controlDef, controlInfo, controlVariable, controlType));
					break;
			}
		}

		#region Generate the Control Initialization

		// Only two control keys produce initialization code. Any other key leaves controlInfo
		// untouched.
		public void ProcessControlInitialization(ControlDefAttribute controlDef, ControlInfo controlInfo, Variable controlVariable, int controlType)
		{
			switch (controlDef.ControlType)
			{
				case "RunTimeSelectorTextBlock":
					// Reading MultipleSelection here also caches the pop-over settings as a side
					// effect. If it is false, the runtime selector text block is still initialized
					// when the node sits inside a grid.
					if (MultipleSelection || IsInGrid())
					{
						StringBuilder result = new StringBuilder();
						result.Append(LanviRaRunTimeSelectorHelper.CreateTextBlockRuntimeModeMethodCall(this.ParentNode.ObjectName, this.ParentNode.InternalName, this.Name, controlVariable.Name, _CommonHelpers.GetControlLeafClasses()));
						controlInfo.AppendInitializationResult(result.ToString());
					}
					break;
				case "GridSettingsContainer":
					// A null Node casts to null, and the null check then skips initialization. A
					// read-only node gets no grid settings code.
					SDTVariableNode sdtNode = (SDTVariableNode)controlInfo.Node;
					if (sdtNode != null && !sdtNode.Readonly)
					{
						// Multiple selection takes precedence over the dynamic combo. Reading it
						// here also fills _newMultipleSelectionString, which
						// AppendMultiselectMethodCode needs.
						if (this.MultipleSelection)
						{
							StringBuilder result = new StringBuilder();
							GenericFormNodeHelper.AppendWwpIdentifier(result, sdtNode.GetWwpId());
							sdtNode.AppendMultiselectMethodCode(result);
							controlInfo.AppendInitializationResult(result.ToString());
						}
						else if (sdtNode.NeedsDynamicComboInitialization())
						{
							StringBuilder result = new StringBuilder();
							GenericFormNodeHelper.AppendWwpIdentifier(result, sdtNode.GetWwpId());
							AppendDynamicComboControlInitialization(result);
							controlInfo.AppendInitializationResult(result.ToString());
						}
					}
					break;
			}
		}

		#endregion

		#region Process Methods Generation

		// Fills the body of a declared method. For a read-only node the generator is disabled, so
		// no method is emitted.
		public void ProcessSourceCodeGeneration(MethodDefAttribute methodDef, SourceGenerator sourceGenerator)
		{
			switch (methodDef.ControlType)
			{
				case "LanviRaDynamicComboCreateItem":
					if (!this.Readonly)
					{
						StringBuilder result = new StringBuilder();
						string addNewItemEventExtraParms;

						ControlInfoNode controlInfoNode = this.GetChildByType<ControlInfoNode>();
						// Resolves the event name from the ControlInfo new-item component property
						// id. The same name is passed to both the create-item code and the
						// modal-confirmed code.
						string newItemEventName = GetEventNameFromId(Constants.ContltrolParametersConstants.ControlInfo_NewItemComponentPropertyName);
						LanviRaExtendedControlsHelper.AppendCreateItemCode(result, controlInfoNode.NewItemComponent, controlInfoNode.NewItemParameters, this.Name, newItemEventName, this.WebFormRoot, this.GetWwpId());

						// Modal handling is appended only when the generator is an
						// EventSource_Generator. Otherwise the body holds just the create-item
						// code.
						EventSource_Generator eventSourceNewItem = sourceGenerator as EventSource_Generator;
						if (eventSourceNewItem != null)
						{
							addNewItemEventExtraParms = LanviRaExtendedControlsHelper.GetAddItemEventExtraParms(this);

							LanviRaExtendedControlsHelper.AppendModalConfirmedCode(result, LanviRaControlType_Enum.DynamicCombo, this.Name, eventSourceNewItem.EventName, newItemEventName, this.WebFormRoot
							                                                        , this.GetWwpId()
							                                                        , eventSourceNewItem.SelectedExtendedOptionName, eventSourceNewItem.EventParmAssignments, eventSourceNewItem.LocalVarList
							                                                        , addNewItemEventExtraParms);

							// Cancel handling is added only when NotSendEmptyValue is set.
							if (this.NotSendEmptyValue)
							{
								LanviRaExtendedControlsHelper.AppendModalCancelledCode(result, this.Name, eventSourceNewItem.EventName, this.WebFormRoot, this.GetWwpId(), eventSourceNewItem.SelectedExtendedOptionName, eventSourceNewItem.EventParmAssignments);
							}
						}

						sourceGenerator.MethodBody = result.ToString();
					}
					else
					{
						sourceGenerator.Enabled = false;
					}
					break;

				case "LanviRaDynamicComboSetValues":
					if (!this.Readonly)
					{
						StringBuilder result = new StringBuilder();
						// The as-cast yields null for any other generator type, and its members
						// are read directly below.
						SetDynamicComboValuesSource_Generator setDynamicComboValuesSourceGenerator = sourceGenerator as SetDynamicComboValuesSource_Generator;
						ControlInfoNode controlInfo = this.GetChildByType<ControlInfoNode>();

						// An empty EmptyItemText falls back to the direction prefix plus the
						// default no-results message built from NoResultsFoundText.
						string noResultsFoundMessage = controlInfo.EmptyItemText;
						if (string.IsNullOrEmpty(noResultsFoundMessage))
						{
							noResultsFoundMessage = LanviRaExtendedControlsHelper.GetDirection() + LanviRaExtendedControlsHelper.GetNoResultFoundMessage(controlInfo.NoResultsFoundText);
						}

						string addItemTextDefaultValue = LanviRaExtendedControlsHelper.GetDefaultAddItemText(controlInfo.AddItemCaption);
						// The direction prefix is added to the add-item text only when
						// GetDirection returns a non-empty string.
						if (!string.IsNullOrEmpty(LanviRaExtendedControlsHelper.GetDirection()))
						{
							addItemTextDefaultValue = LanviRaExtendedControlsHelper.GetDirection() + addItemTextDefaultValue;
						}

						LanviRaExtendedControlsHelper.AppendLanviRaExtendedControlInitialization(result, LanviRaControlType_Enum.DynamicCombo, this.GetWwpId(), this.Name
						                                                                           , noResultsFoundMessage
						                                                                           , GetAllSourceValuesString(setDynamicComboValuesSourceGenerator, this), setDynamicComboValuesSourceGenerator.SourceDataElementName
						                                                                           , setDynamicComboValuesSourceGenerator.NeedCategoryValue ? setDynamicComboValuesSourceGenerator.SourceDataCategoryElementName : string.Empty
						                                                                           , addItemTextDefaultValue
						                                                                           , controlInfo.SearchFieldInviteMessage);
						sourceGenerator.MethodBody = result.ToString();
					}
					else
					{
						sourceGenerator.Enabled = false;
					}
					break;
			}
		}

		#endregion

		#endregion

		// True only when ControlInfo has no NewItemComponent and a PopOverNode child exists. On
		// that path the getter also stores the pop-over's ExternObject and parsed
		// ExternParameters, so every read refreshes that state.
		public bool MultipleSelection
		{
			get
			{
				ControlInfoNode controlInfo = this.GetChildByType<ControlInfoNode>();
				if (controlInfo.NewItemComponent == null)
				{
					PopOverNode multipleSelectionNode = this.GetChildByType<PopOverNode>();
					if (multipleSelectionNode != null)
					{
						NewMultipleSelectionString = multipleSelectionNode.ExternObject;
						// ExternParameters is cast to ParseableString, and its Data becomes the
						// visual parameters passed to the multiple selector.
						IEVisualParameters = ((ParseableString)multipleSelectionNode.ExternParameters).Data;
						return true;
					}
				}
				return false;
			}
		}

		// Written only by the MultipleSelection getter through the property below. It keeps the
		// selector kind chosen in the pop-over.
		string _newMultipleSelectionString;

		string NewMultipleSelectionString
		{
			get
			{
				return _newMultipleSelectionString;
			}
			set
			{
				_newMultipleSelectionString = value;
			}
		}

		// Derives the invite, no-results and add-item texts with their defaults, then branches on
		// the cached selector kind using case-insensitive ordinal comparison. The standard text
		// filter emits nothing, the image selector emits region setup, and any other kind gets
		// full multiple-selector initialization.
		private void AppendMultiselectMethodCode(StringBuilder result)
		{
			ControlInfoNode controlInfo = this.GetChildByType<ControlInfoNode>();

			string searchFieldInviteMessage = controlInfo.SearchFieldInviteMessage;
			if (string.IsNullOrEmpty(searchFieldInviteMessage))
			{
				// An empty invite message falls back to the shared multiple-selector default.
				searchFieldInviteMessage = Constants.DefaultControlProperties.MultipleSelectorSearchFieldInviteMessage;
			}

			string noResultsFoundMessage = controlInfo.EmptyItemText;
			if (string.IsNullOrEmpty(noResultsFoundMessage))
			{
				noResultsFoundMessage = LanviRaExtendedControlsHelper.GetDirection() + LanviRaExtendedControlsHelper.GetNoResultFoundMessage(controlInfo.NoResultsFoundText);
			}

			string addItemTextDefaultValue = LanviRaExtendedControlsHelper.GetDefaultAddItemText(controlInfo.AddItemCaption);
			if (!string.IsNullOrEmpty(LanviRaExtendedControlsHelper.GetDirection()))
			{
				addItemTextDefaultValue = LanviRaExtendedControlsHelper.GetDirection() + addItemTextDefaultValue;
			}

			if (string.Equals(_newMultipleSelectionString, Constants.LanviRaExtendedControls.StandardGridTextFilter, StringComparison.OrdinalIgnoreCase))
			{
				// Do nothing, this control doesn't have properties.
			}
			else if (string.Equals(_newMultipleSelectionString, Constants.LanviRaExtendedControls.ImageSelector, StringComparison.OrdinalIgnoreCase))
			{
				// Looks up the named data provider in the model. An empty name or a failed lookup
				// appends nothing.
				string imageRegionsDefinitionBCName = controlInfo.ImageRegionsDefinitionDataprovider;
				if (!string.IsNullOrEmpty(imageRegionsDefinitionBCName))
				{
					DataProvider imageRegionsDefinitionDataProvider = DataProvider.Get(this.Model, new QualifiedName(imageRegionsDefinitionBCName));
					if (imageRegionsDefinitionDataProvider != null)
					{
						LanviRaExtendedControlsHelper.AppendImageRegionSelectorInitialization(result, controlInfo.ImageRegionsDefinitionDataproviderParameters, imageRegionsDefinitionDataProvider, this.Name);
					}

				}
			}
			else
			{
				// The NotSendEmptyValue flag is passed as lowercase text, for example true becomes
				// "True" and then "true".
				LanviRaExtendedControlsHelper.AppendLanviRaExtendedControlInitialization(result, LanviRaControlType_Enum.MultipleSelector, this.GetWwpId(), Name, noResultsFoundMessage, GetAllSourceValuesString(), _newMultipleSelectionString, IEVisualParameters, this.NotSendEmptyValue.ToString().ToLower(), addItemTextDefaultValue, controlInfo.AddItemControls, searchFieldInviteMessage);
			}
		}

		// Classes stored under the "Column" condition. The Title, Cell and Filter variants below
		// add a second key to the same store.
		public ColumnClasses CustomColumnClass
		{
			get { return _CommonHelpers.GetConditionalClassValue("Column"); }
			set { _CommonHelpers.SetConditionalClassValue("Column", value); }
		}

		public ColumnClasses CustomColumnClassTitle
		{
			get { return _CommonHelpers.GetConditionalClassValue("Column", "Title"); }
			set { _CommonHelpers.SetConditionalClassValue("Column", "Title", value); }
		}

		public ColumnClasses CustomColumnClassCells
		{
			get { return _CommonHelpers.GetConditionalClassValue("Column", "Cell"); }
			set { _CommonHelpers.SetConditionalClassValue("Column", "Cell", value); }
		}

		public ColumnClasses CustomColumnClassFilters
		{
			get { return _CommonHelpers.GetConditionalClassValue("Column", "Filter"); }
			set { _CommonHelpers.SetConditionalClassValue("Column", "Filter", value); }
		}

		// Reads the designer settings under WebFormRoot and keeps the classes whose Condition
		// equals "Column" exactly (case-sensitive), sorted by ClassName. Duplicate names are kept.
		List<string> IGetAvailableConditionalColumnClasses.GetAvailableConditionalColumnClasses()
		{
			WebPanelDesignerSettings settingsNode = this.WebFormRoot.GetChildByType<WebPanelDesignerSettings>();

			return (from it in settingsNode.AvailableConditionalClasses
			        where it.Condition == "Column"
			        orderby it.ClassName
			        select it.ClassName).ToList();
		}
	}
}
