/*
 * Describes one field of a referenced object, placed on a web form as a designer node. The class
 * attributes give name templates for the variables, controls and methods each instance produces,
 * and the icons it can use. Properties are kept by name through GetPropertyValue and
 * SetPropertyValue, or through dedicated property objects. The resolver attributes list which
 * other properties or events a property's default value or visibility depends on. FieldSpecifier
 * connects the pieces: validation and the description fallback both look it up in the referenced
 * object's attribute list.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.WAMasterPage;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Common.Diagnostics;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Utils;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Common.Localization;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Every template is expanded with the node's InternalName. For a node named Orders, this gives
	// the variables Orders_Iterator and GridKey_Orders, and the controls TextBlock_var_Orders and
	// Table_Container_Orders. The Variable control also lists a second template,
	// SDTVar_{InternalName}.
	[NodeDefinition("SDTVariable", false, "SDT",
		InternalNameVisible = true, InternalNameDescription = "Control Name", CaptionProperties = "Field",
		ImageProperties = "ElementRelativePosition:Visible:Required", ShowInternalNamePropertyAfter = "Field"
	)]
	[VariableDef("SELDAZODynamicComboCategoryValue", VariableVisibilityType_Enum.NotGenerated, "{InternalName}_DynamicComboCategoryValue")]
	[VariableDef("Iterator", VariableVisibilityType_Enum.NotGenerated, "{InternalName}_Iterator")]
	[VariableDef("SELDAZODynamicComboSourceDPItem", VariableVisibilityType_Enum.NotGenerated, "{InternalName}_SourceDPItem")]
	[VariableDef("MatchCount", VariableVisibilityType_Enum.NotGenerated, "{InternalName}_MatchCount")]
	[VariableDef("SELDAZODynamicComboValues", VariableVisibilityType_Enum.NotGenerated, "{InternalName}_DynamicComboValues")]
	[VariableDef("SELDAZODynamicComboValue", VariableVisibilityType_Enum.NotGenerated, "{InternalName}_DynamicComboValue")]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.NotGenerated, "GridKey_{InternalName}")]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.NotGenerated, "IsVisibleSDTVar_{InternalName}")]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.NotGenerated, "S_{InternalName}")]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.NotGenerated, "SelectionSummary_{InternalName}")]
	[ControlDef("Label", ControlType_Enum.Html, ControlVisibilityType_Enum.NotGenerated, "TextBlock_var_{InternalName}")]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Html, ControlVisibilityType_Enum.NotGenerated, "TextBlock_var_Required_{InternalName}")]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Html, ControlVisibilityType_Enum.NotGenerated, "RunTimeSelector_TextBlock_{InternalName}")]
	[ControlDef("Variable", ControlType_Enum.Html, ControlVisibilityType_Enum.NotGenerated, "{InternalName}", true, new string[] { "SDTVar_{InternalName}" })]
	[ControlDef("TableContainer", ControlType_Enum.Html, ControlVisibilityType_Enum.NotGenerated, "Table_Container_{InternalName}")]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Html, ControlVisibilityType_Enum.NotGenerated, "{InternalName}_ColumnsFilterSection")]
	[ControlDef("LeftText", ControlType_Enum.Html, ControlVisibilityType_Enum.NotGenerated, "{InternalName}_var_LeftText")]
	[ControlDef("RightText", ControlType_Enum.Html, ControlVisibilityType_Enum.NotGenerated, "{InternalName}_var_RightText")]
	[ControlDef("ContextHelpImage", ControlType_Enum.Html, ControlVisibilityType_Enum.NotGenerated, "{InternalName}_var_ContextHelpImage")]
	[ControlDef("GridSettingsContainer", ControlType_Enum.Html, ControlVisibilityType_Enum.NotGenerated, "{InternalName}_GridSettingsContainer")]
	[IconDef("SDT")]
	[IconDef("SDTItemSameRow")]
	[IconDef("SDTItemRequired")]
	[IconDef("InvisibleSDTItem")]
	[IconDef("SDTItemSameRowRequired")]
	[MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.Variable, MethodVisibilityType_Enum.NotGenerated, "&{InternalName}.CreateItem")]
	[MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.Provider, MethodVisibilityType_Enum.NotGenerated, "'{InternalName}_SetValues'")]
	public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IGridSDTVariableNode, IGetAvailableConditionalColumnClasses
	{
		#region UDM

		// The caption shown for the node is the Field value, with null turned into an empty string
		// so callers never receive null.
		public override string InternalCaption
		{
			get { return Field ?? ""; }
		}

		public override string ImageName
		{
			get
			{
				// Inside a GridColumnsNode the icon is picked as if the position were Label,
				// whatever ElementRelativePosition holds. Outside it, the stored position is used
				// together with Visible and Required.
				bool isAGridColumnsNode = (Parent is GridColumnsNode);
				return GetImageNameForRelativePositionProperty(Visible, isAGridColumnsNode ? ElementRelativePositionEnum.Label : ElementRelativePosition, Required);
			}
		}

		public string DescriptionLayout
		{
			// Reads the "Layout" property as a WFormLayoutEnum and returns the enum member's name
			// as text.
			get { return GetPropertyValue<WFormLayoutEnum>("Layout").ToString(); }
		}
		// The default-value resolver is keyed on OnParentChange, so the referenced object's
		// default is tied to the parent node.
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition]
		public KBObjectReference SDT
		{
			get { return GetPropertyValue<KBObjectReference>("SDT"); }
			set { SetPropertyValue("SDT", value); }
		}

		public string Field
		{
			// Unlike most properties here, Field goes through the FieldProperty singleton rather
			// than the name-keyed store. Any get or set logic lives there.
			get { return FieldProperty.Instance.GetValue(this); }
			set { FieldProperty.Instance.SetValue(this, value); }
		}

		// The default is resolved from InternalName, the parent change event, FieldSpecifier and
		// SDT. A change to any of these can affect the default description.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("InternalName:OnParentChange:FieldSpecifier:SDT")]
		public string Description
		{
			get { return GetPropertyValue<string>("Description"); }
			set { SetPropertyValue("Description", value); }
		}
		public string CalculatedDescription
		{
			// Stored through the _CalculatedDescription property object, not the name-keyed store.
			get { return _CalculatedDescription.GetValue(this); }
			set { _CalculatedDescription.SetValue(this, value); }
		}
		// Read-only in the property grid. Its default is derived from SDT and Field, and it is the
		// name that validation and GetDescriptionValue look up in the attribute list.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver(@"SDT:Field")]
		[BaseDesignerNodeVisibleResolver("")]
		[ReadOnly(true)]
		public string FieldSpecifier
		{
			get { return GetPropertyValue<string>("FieldSpecifier"); }
			set { SetPropertyValue("FieldSpecifier", value); }
		}
		[NodePropertyDefinition]
		[Category("Behaviour")]
		[Description("Include In Selection Key")]
		[DefaultValue(false)]
		public bool SelectedKey
		{
			get { return GetPropertyValue<bool>("SelectedKey"); }
			set { SetPropertyValue("SelectedKey", value); }
		}
		public string GetDescriptionValue()
		{
			// An explicit Description wins, even when empty. When it is null, a transaction
			// supplies the attribute's own description; any other object gives an empty string. A
			// transaction without that attribute makes GetByName return null, which also gives an
			// empty string.
			return Description ?? ((SDTObject is Jalnora.Genexus.Common.Objects.Transaction) ? (((Jalnora.Genexus.Common.Objects.Transaction)SDTObject).AttDefList.GetByName(FieldSpecifier)?.Description ?? "") : "");
		}

		public string GridKeyVariableName
		{
			// Expands the GridKeySDT template, so a node named Orders gets GridKey_Orders.
			get { return GetVariableName("GridKeySDT"); }
		}

		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			// PopOverNode is the only child type this node accepts.
			yield return typeof(PopOverNode);
		}

		protected override bool InternalValidateData(OutputMessages output)
		{
			bool ret = true;
			// A read-only node skips the field-existence checks entirely. Only the child-node rule
			// below applies to it.
			if (!Readonly)
			{
				// For an SDT, the error message names both the SDT and the missing field.
				if (SDTObject is Jalnora.Genexus.Common.Objects.SDT sdt)
				{
					if (sdt.AttDefList.GetByName(FieldSpecifier) != null) { }
					else
					{
						ret = false;
						output.Add(new OutputError(string.Format(Messages.ErrorAttributeNotFoundInStructure, SDT.Name, FieldSpecifier), MessageLevel.Error, new FormDesignerPosition(this)));
					}
				}
				else if ((SDTObject is Jalnora.Genexus.Common.Objects.Transaction tr))
				{
					// For a transaction, the field must be one of its attributes.
					if (tr.AttDefList.GetByName(FieldSpecifier) == null)
					{
						ret = false;
						output.Add(new OutputError(string.Format(Messages.ErrorAttribNotFoundInTable, FieldSpecifier), MessageLevel.Error, new FormDesignerPosition(this)));
					}
				}
				else
				{
					// Any other object fails validation, and so does a null SDTObject, because the
					// type tests above are false for null.
					ret = false;
					output.Add(new OutputError(string.Format(Messages.ErrorAttribNotFoundInStructure, FieldSpecifier), MessageLevel.Error, new FormDesignerPosition(this)));
				}
			}
			// The child-node check runs only when there is no PopOverNode child. The call comes
			// before "&& ret", so its messages are added even when an earlier check already
			// failed.
			if (this.GetChildByType<PopOverNode>() == null)
				ret = this.ValidateChildNodesAllowed(output) && ret;

			return ret;
		}

		public Dictionary<string, object> GetPropertiesForGridControl()
		{
			Dictionary<string, object> settings;
			string gridControlOrVariable;
			// Only the settings dictionary is returned; the control-or-variable name that comes
			// out alongside it is dropped.
			GetPropertiesForGridVariable(out settings, out gridControlOrVariable);
			return settings;
		}

		public bool GenerateRowSelectionVariable
		{
			get
			{
				// A selection variable is wanted only inside a grid and only when the field is not
				// a key attribute of that grid's identity. A key field outside any grid, or any
				// field inside a grid that is a key, gives false.
				BaseGridNode closestParentGrid = GetBaseGridNodeIfInsideGrid();
				return closestParentGrid != null && !IsKeyAttrOfGridID(StructureObject, FieldSpecifier);
			}
		}

		public string GridRowSelectionVariableName
		{
			// Expands RowSelectionVariable, so a node named Orders gets S_Orders.
			get { return GetVariableName("RowSelectionVariable"); }
		}

		public string SelectionSummaryVariableName
		{
			// Expands SelectionSummaryVariable, so a node named Orders gets
			// SelectionSummary_Orders.
			get { return GetVariableName("SelectionSummaryVariable"); }
		}

		// Defaults to true. The value feeds ImageName and the visibility of Tooltip, LeftText and
		// RightText.
		[NodePropertyDefinition]
		[Category("Form")]
		[DefaultValue(true)]
		public bool Visible
		{
			get { return GetPropertyValue<bool>("Visible"); }
			set { SetPropertyValue("Visible", value); }
		}

		[NodePropertyDefinition(Definition = typeof(ElementRelativePositionProperty))]
		public ElementRelativePositionEnum ElementRelativePosition
		{
			// Kept through _ElementRelativePositionProperty. ImageName ignores it when the parent
			// is a GridColumnsNode.
			get { return _ElementRelativePositionProperty.GetValue(this); }
			set { _ElementRelativePositionProperty.SetValue(this, value); }
		}
		// When true, InternalValidateData skips the field checks. The value also decides whether
		// InviteMessage, MaxNumbersOfLines and ContextualHelpValue are offered.
		[NodePropertyDefinition]
		[Category("Form")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public bool Readonly
		{
			get { return GetPropertyValue<bool>("Readonly"); }
			set { SetPropertyValue("Readonly", value); }
		}
		// Whether this property is shown depends on the parent and on Readonly.
		[NodePropertyDefinition]
		[Category("Form")]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Readonly")]
		public string InviteMessage
		{
			get { return GetPropertyValue<string>("InviteMessage"); }
			set { SetPropertyValue("InviteMessage", value); }
		}
		[NodePropertyDefinition]
		[Category("Form")]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Visible")]
		public string Tooltip
		{
			get { return GetPropertyValue<string>("Tooltip"); }
			set { SetPropertyValue("Tooltip", value); }
		}

		// Paired with the LeftText control, which is named {InternalName}_var_LeftText.
		[NodePropertyDefinition]
		[Category("Form")]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Visible")]
		public string LeftText
		{
			get { return GetPropertyValue<string>("LeftText"); }
			set { SetPropertyValue("LeftText", value); }
		}

		// Paired with the RightText control, which is named {InternalName}_var_RightText.
		[NodePropertyDefinition]
		[Category("Form")]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Visible")]
		public string RightText
		{
			get { return GetPropertyValue<string>("RightText"); }
			set { SetPropertyValue("RightText", value); }
		}
		// Shown depending on both Visible and Readonly. The help image control is named
		// {InternalName}_var_ContextHelpImage.
		[NodePropertyDefinition]
		[Category("Form")]
		[BaseDesignerNodeVisibleResolver("Visible:Readonly")]
		public string ContextualHelpValue
		{
			get { return GetPropertyValue<string>("ContextualHelpValue"); }
			set { SetPropertyValue("ContextualHelpValue", value); }
		}
		[NodePropertyDefinition]
		[Category("Form")]
		public Format_Enum Format
		{
			get { return GetPropertyValue<Format_Enum>("Format"); }
			set { SetPropertyValue("Format", value); }
		}
		// Defaults to 0, and whether it is shown depends on the parent and on Readonly.
		[NodePropertyDefinition]
		[Category("Form")]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Readonly")]
		[DefaultValue(0)]
		public int MaxNumbersOfLines
		{
			get { return GetPropertyValue<int>("MaxNumbersOfLines"); }
			set { SetPropertyValue("MaxNumbersOfLines", value); }
		}
		// The default is resolved from Description, so it follows the description until it is set
		// explicitly. Its visibility depends on BasedOn.
		[NodePropertyDefinition]
		[Category("Form")]
		[BaseDesignerNodeDefaultValueResolver("Description")]
		[BaseDesignerNodeVisibleResolver("BasedOn")]
		public string AlternateText
		{
			get { return GetPropertyValue<string>("AlternateText"); }
			set { SetPropertyValue("AlternateText", value); }
		}
		// Whether these conditional classes are offered depends on the parent node.
		[NodePropertyDefinition]
		[Category("Form")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ConditionalThemeClasses ConditionalCellClasses
		{
			get { return GetPropertyValue<ConditionalThemeClasses>("ConditionalCellClasses"); }
			set { SetPropertyValue("ConditionalCellClasses", value); }
		}
		// Defaults to false. Together with Visible and ElementRelativePosition, it chooses among
		// the required and non-required icon variants in ImageName.
		[NodePropertyDefinition]
		[Category("Behaviour")]
		[DefaultValue(false)]
		[BaseDesignerNodeVisibleResolver("Visible:Readonly")]
		public bool Required
		{
			get { return GetPropertyValue<bool>("Required"); }
			set { SetPropertyValue("Required", value); }
		}
		#endregion
	}
}
