/*
 * Builds a designer node for a form variable bound to one field of a structured data type. The
 * class attributes declare the controls, variables and methods it generates, each named from the
 * node's internal name. Its Append methods gather names and settings from the child
 * ControlInfoNode and the enclosing web form, then pass them to LS_VariablesEvents helpers that
 * write event code into a shared StringBuilder. The SDT and field are resolved again on each
 * property access, and members tied to grids return empty or default values when the node is not
 * inside a grid.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Jalnora.SELDAZO.WebPanelBuilderGen.ProviderNodes;
using LanviRa.Resources;
using LanviRa.Utils;
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The first argument of each ControlDef, VariableDef and MethodDef below is the id that later
	// calls pass to GetVariableName, GetVariableNameFromId or GetMethodName. For example,
	// "Variable" selects the SDTVar_{InternalName} control, and "LanviRaDynamicComboSetValues"
	// selects the quoted SetValues method pattern.
	[NodeDefinition("SDTVariable",//This is the <objectName> part (tag) used in the xml object file.
		 false, //The node has to be a label inside the xml, and not a xml tag.
		"LanviRa.Resources.Icons, SDT",
		typeof(LanviRa.Resources.Icons),
		InternalNameVisible = false,
		InternalNameDescription = "Name",
		CaptionProperties = "SDT:Field")]

	[ControlDef("TableContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Generated, "Table_Container_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Generated, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("Variable", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Generated, "SDTVar_{InternalName}", true)]

	[ControlDef("RequiredTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Generated, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("Label", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Generated, "TextBlock_var_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Generated, "{InternalName}_var_LeftText", true)]
	[ControlDef("RightText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Generated, "{InternalName}_var_RightText", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Generated, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Generated, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Generated, "{InternalName}_ColumnsFilterSection", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Generated, "SelectionSummary_{InternalName}", true)]
	[VariableDef("K2BDynamicComboValues", VariableVisibilityType_Enum.Generated, "{InternalName}_DynamicComboValues", true)]
	[VariableDef("K2BDynamicComboValue", VariableVisibilityType_Enum.Generated, "{InternalName}_DynamicComboValue", true)]
	[VariableDef("K2BDynamicComboSourceDPItem", VariableVisibilityType_Enum.Generated, "{InternalName}_SourceDPItem", true)]
	[VariableDef("K2BDynamicComboCategoryValue", VariableVisibilityType_Enum.Generated, "{InternalName}_DynamicComboCategoryValue", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Generated, "IsVisibleSDTVar_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Generated, "S_{InternalName}", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.Generated, "GridKey_{InternalName}", true)]

	[MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.Event, MethodVisibilityType_Enum.Generated, "&{InternalName}.CreateItem", true)]
	[MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Generated, "'{InternalName}_SetValues'", true)]

	public partial class SDTVariableNode : BaseDesignerNode,
		IElementRelativePosition,
		IWebFormGenerator,
		IAbstractWebFormGenerator,
		INodeIsVisibleProperty,
		INodeGetDefaultValue,
		IVariablesGenerator,
		IGridSDTVariableNode,
		IGridItem,
		IGetAvailableConditionalColumnClasses,
		ICustomizableColumn,
		IMethodsGenerator,
		IVariablesDefinitionGenerator,
		IStandardGridDataColumn,
		IStandardGridColumn
	{

		#region Methods

		// Writes the lines for a confirmed modal. It combines the web form's modal settings
		// (program name, return values, origin, window and web component) with the control's modal
		// object, the SetValues method name and the Variable control name. The definition part's
		// parent must be a WebFormNode and a ControlInfoNode child must exist. If ModalObject is
		// unset, null is passed as the modal object.
		internal void AppendModalConfirmedCode(StringBuilder sb)
		{
			WebFormNode webform = ((FormDesignerPart)FormDesignerPart).DefinitionPart.Parent as WebFormNode;
			ControlInfoNode controlInfo = GetChildByType<ControlInfoNode>();

			LS_VariablesEvents.fj_AddLinesModalConfirmedCode(sb, QA6GDA0Pq8fZtxwr6fw(controlInfo), webform.GetProperty("ModalEventProgramName"), webform.GetProperty("ModalEventReturnValues"), webform.GetProperty("ModalWindowOrigin"),
				controlInfo.ModalObject?.GetObject(Model),
				GetMethodName("LanviRaDynamicComboSetValues"), webform.GetProperty("ModalWindow"), webform.GetProperty("ModalWebComponent"), this.GetVariableName("Variable"), Name);
		}

		// Counterpart for a cancelled modal. It passes fewer values than the confirmed case: no
		// return values, no SetValues method name and no variable control name, only the node's
		// Name.
		internal void AppendModalCancelledCode(StringBuilder sb)
		{
			WebFormNode webform = ((FormDesignerPart)FormDesignerPart).DefinitionPart.Parent as WebFormNode;
			ControlInfoNode controlInfo = GetChildByType<ControlInfoNode>();

			LS_VariablesEvents.fj_AddLinesModalCancelledCode(sb, webform.GetProperty("ModalEventProgramName"), webform.GetProperty("ModalWindowOrigin"),
				controlInfo.ModalObject?.GetObject(Model),
				webform.GetProperty("ModalWindow"), webform.GetProperty("ModalWebComponent"), Name);
		}


		// Emits up to two kinds of initialization. Dynamic combo and toggle controls get a
		// set-control-info line, and Tags controls get an initialize-control-info line. The
		// control type is a single value, so at most one of the two blocks runs. With no
		// ControlInfoNode child, nothing is appended.
		public void AppendControlInfoInitialization(StringBuilder sb)
		{
			string controlInfoSetter = null;
			string dynamicComboValuesSetter = null;
			string leftTextContent = null;
			string rightTextContent = null;
			string locationSubType = null;
			string iconsToDisplay = null;

			//Dynamic Combo has ControlTypeId=401
			if (HasDynamicComboboxLanviRaControlType() || HasToggleLanviRaControlType())
			{
				dynamicComboValuesSetter = GetMethodName("LanviRaDynamicComboSetValues");
				controlInfoSetter = GetVariableName("Variable");

				// Both type checks return false when the ControlInfoNode child is missing, so
				// inside this branch it exists. The unguarded accesses on the next lines therefore
				// never see null.
				leftTextContent = GetChildByType<ControlInfoNode>()?.GetLeftText();
				rightTextContent = GetChildByType<ControlInfoNode>()?.GetRightText();
				locationSubType = GetChildByType<ControlInfoNode>().GridLocationSubType;
				iconsToDisplay = GetChildByType<ControlInfoNode>().GetIconsToDisplay();

				LS_VariablesEvents.fj_AddLinesSetControlInfo(sb, QA6GDA0Pq8fZtxwr6fw(GetChildByType<ControlInfoNode>()), dynamicComboValuesSetter, controlInfoSetter, leftTextContent, rightTextContent, locationSubType, iconsToDisplay);
			}

			ControlInfoNode controlInfo = GetChildByType<ControlInfoNode>();
			if (controlInfo != null && controlInfo.ControlType == LanviRaControlType_Enum.Tags)
			{
				// The as-cast gives null when the referenced object is not a DataProvider, and a
				// missing category list is passed on as null.
				LS_VariablesEvents.fj_AddLinesInitializeControlInfo(sb, GetVariableName("Variable"), controlInfo.DataProvider?.GetObject(Model) as Jalnora.Genexus.Common.Objects.DataProvider, controlInfo.CategoryList?.ToString());
			}
		}

		// Returns false rather than throwing when there is no ControlInfoNode, so callers can test
		// the control type without a separate null check.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool HasDynamicComboboxLanviRaControlType()
		{
			ControlInfoNode controlInfo = GetChildByType<ControlInfoNode>();
			if (controlInfo == null)
			{
				return false;
			}
			return controlInfo.ControlType == LanviRaControlType_Enum.DynamicComboBox;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool HasToggleLanviRaControlType()
		{
			ControlInfoNode controlInfo = GetChildByType<ControlInfoNode>();
			if (controlInfo == null)
			{
				return false;
			}
			return controlInfo.ControlType == LanviRaControlType_Enum.Toggle;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool HasSuggestLanviRaControlType()
		{
			ControlInfoNode controlInfo = GetChildByType<ControlInfoNode>();
			if (controlInfo == null)
			{
				return false;
			}
			return controlInfo.ControlType == LanviRaControlType_Enum.Suggest;
		}

		public bool ShouldBeIncludedInForm()
		{
			return true;
		}


		// An unset theme yields an empty string instead of null.
		public string GetDescriptionTheme()
		{
			if (DescriptionTheme == null)
			{
				return string.Empty;
			}
			return DescriptionTheme.ToString();
		}

		public bool ForceGenerateSeparateDescription
		{
			// The result comes from CommonHelpers.DescriptionLayout applied to the current theme
			// and the default theme, both as strings.
			get { return CommonHelpers.DescriptionLayout(DescriptionTheme.ToString(), GetDefaultDescriptionThemeValue().ToString()); }
		}

		public bool IsVariableControl
		{
			get { return true; }
		}
		public string GetTableContainerControlName()
		{
			return GetVariableName("TableContainer");
		}
		public string GetLabelControlName()
		{
			return GetVariableName("Label");
		}
		public string GetLeftTextControlName()
		{
			return GetVariableName("LeftText");
		}
		public string GetRightTextControlName()
		{
			return GetVariableName("RightText");
		}
		public string GetLeftTextTheme()
		{
			// string.Concat(object) turns a null theme into an empty string, so callers never
			// receive null.
			return string.Concat(LeftTextTheme);
		}
		public string GetRightTextTheme()
		{
			return string.Concat(RightTextTheme);
		}
		public string GetContextualHelpImageControlName()
		{
			return GetVariableName("ContextHelpImage");
		}
		public void SetLabelWidth(string width)
		{
			this.labelWidth = width;
		}

		#endregion //Methods

		#region IDataProvider Members

		// Resolved through the SDT reference on every access, without caching. Item and DataType
		// build on it and repeat that lookup each time.
		public SDT SDTObject
		{
			get { return GetSDTFromReference(SDT); }
		}

		public SDTItem Item
		{
			get
			{
				//In K2B, the SDT.Field has an ObjectReference, but for simplicity, we should be handling the SDT.Field as a SDT Reference instead of as a KB object reference
				return CommonHelpers.GetSDTItem(SDTObject, FieldSpecifier);
			}
		}

		public Jalnora.Genexus.Common.eDBType DataType
		{
			get { return Item.DataType; }
		}

		public ITypedObject TypeInfo
		{
			get { return Item; }
		}

		public string ValueExpression
		{
			get
			{
				// Inside a grid, the expression points at the field of the grid collection's
				// current item. For example, a grid SDTVariable of "Customers" and a field named
				// "Name" give "&Customers.CurrentItem.Name".
				SDTItem item = CommonHelpers.GetSDTItem(GetSDTFromReference(SDT), FieldSpecifier);
				//In Grids there is no XComponent or XControl, so the variable has to be passed
				BaseGridNode baseGrid = GetBaseGridNodeIfInsideGrid();
				if (baseGrid != null)
				{
					return "&" + baseGrid.GetProperty("SDTVariable") + ".CurrentItem." + item.Name;
				}
				else
				{
					// Outside a grid, no expression is produced.
					return string.Empty;
				}
			}
		}

		public string EffectiveVarAttName
		{
			get
			{
				return string.Empty;
			}
		}

		public string AggregationVariableName
		{
			get
			{
				return null;
			}
		}

		public IncludeAggregation_Enum GetEffectiveIncludeAggregation()
		{
			return IncludeAggregation_Enum.Default;
		}
		#endregion

		#region IGridSDTVariableNode Members

		// Looked up with GetVariableNameFromId, unlike the control names in this class, which use
		// GetVariableName.
		public string IsVisibleColumnVariableName
		{
			get { return GetVariableNameFromId("IsVisibleSDTVariable"); }
		}

		public string GridSettingsAttributeContainerControlName
		{
			get { return GetVariableName("GridSettingsContainer"); }
		}

		#endregion

		public override int GetHelpPageId()
		{
			return -1;
		}

		public string[] GetAvailableClasses()
		{
			WebPanelDesignerSettings formProperties = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
			// Splits the comma-separated setting and wraps each entry in single quotes, with no
			// trimming. "Red,Blue" becomes 'Red' and 'Blue', while "Red, Blue" keeps the space
			// inside the quotes. An empty setting yields a single element of two quotes.
			return formProperties.ConditionalColumnClassesAvailable.Split(new char[] { ',' }).Select(c => String.Format("'{0}'", c)).ToArray();
		}

		#region IMethodsGenerator Members

		// This node supplies no method body or parameters of its own, returning null for every
		// MethodDef. KeepUserParameters is always false.
		string IMethodsGenerator.GetMethod(K2B.Common.CodeParseHelper.MethodDefAttribute method)
		{
			return null;
		}


		string IMethodsGenerator.GetMethodParameters(K2B.Common.CodeParseHelper.MethodDefAttribute method)
		{
			return null;
		}

		bool IMethodsGenerator.KeepUserParameters(K2B.Common.CodeParseHelper.MethodDefAttribute methodDef)
		{
			return false;
		}

		#endregion

		#region ICustomizableColumn Members

		public bool IsBasedOnAttribute()
		{
			return false;
		}

		public string GetName()
		{
			return Name;
		}

		public string GetColumnType()
		{
			// Identifies this column to customization code as an SDT variable, as opposed to an
			// attribute-based column, which IsBasedOnAttribute also reports as false.
			return "sdtvar";
		}

		// The explicit interface name returns Name, the same value GetName returns.
		string IGridItem.InternalName
		{
			get
			{
				return Name;
			}
		}

        #endregion
    }
}
