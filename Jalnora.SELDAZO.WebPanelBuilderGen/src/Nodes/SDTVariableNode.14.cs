/*
 * Defines a designer tree node that binds a form element to one field of a structured data type
 * referenced from the knowledge base. Its settings are kept in the base class's keyed property
 * store through GetPropertyValue and SetPropertyValue, and the class attributes declare the
 * controls, variables, methods and icons whose names are built from the node's internal name. The
 * caption, validation and row-selection logic each resolve the same field: GetSDTFromReference
 * turns the SDT reference into its definition, and FindByRecursivePath walks FieldSpecifier
 * through it. When that lookup returns null, the caption falls back to a simple form, validation
 * fails and no row selection variable is generated. The grid members pass data to grid generation
 * through GetPropertiesForGridVariable and through variable names taken from the VariableDef
 * templates.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers;
using Artech.Genexus.Common.Objects.Layout;
using Artech.Genexus.Common.Parts.SDT;
using System;
using System.Collections.Generic;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Utils;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using LanviRa.Resources;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.EditorUtils;
using Jalnora.SELDAZO.Common.CommonPropertiesCalculations;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.Layout.Controls;
using Jalnora.SELDAZO.Common.GenexusVariablesFactory;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// ImageProperties lists Visible, Required and ElementRelativePosition, which are the same
	// three values ImageName passes to ComposeImageProperty. A new property that should affect the
	// icon has to appear in both places. Every control, variable and method name template embeds
	// {InternalName}, so the generated names differ between nodes only as long as their internal
	// names differ.
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), CaptionProperties = "SDT:Field", ImageProperties = "ElementRelativePosition:Visible:Required", 
	InternalNameVisible = false, InternalNameDescription = "Name")]
	[ControlDef("Label", ControlType_Enum.OneLine, ControlVisibilityType_Enum.OnCondition, "TextBlock_var_{InternalName}", true)]
	[ControlDef("Variable", ControlType_Enum.OneLine, ControlVisibilityType_Enum.OnCondition, "SDTVar_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.OneLine, ControlVisibilityType_Enum.OnCondition, "{InternalName}_var_LeftText", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.OneLine, ControlVisibilityType_Enum.OnCondition, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("RightText", ControlType_Enum.OneLine, ControlVisibilityType_Enum.OnCondition, "{InternalName}_var_RightText", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.OneLine, ControlVisibilityType_Enum.OnCondition, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.OneLine, ControlVisibilityType_Enum.OnCondition, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.OneLine, ControlVisibilityType_Enum.OnCondition, "Table_Container_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.OneLine, ControlVisibilityType_Enum.OnCondition, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.OneLine, ControlVisibilityType_Enum.OnCondition, "{InternalName}_ColumnsFilterSection", true)]
	[VariableDef("Iterator", VariableVisibilityType_Enum.OnCondition, "{InternalName}_Iterator", true)]
	[VariableDef("MatchCount", VariableVisibilityType_Enum.OnCondition, "{InternalName}_MatchCount", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.OnCondition, "GridKey_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.OnCondition, "S_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.OnCondition, "SelectionSummary_{InternalName}", true)]
	[VariableDef("SELDAZODynamicComboValues", VariableVisibilityType_Enum.OnCondition, "{InternalName}_DynamicComboValues", true)]
	[VariableDef("SELDAZODynamicComboCategoryValue", VariableVisibilityType_Enum.OnCondition, "{InternalName}_DynamicComboCategoryValue", true)]
	[VariableDef("SELDAZODynamicComboValue", VariableVisibilityType_Enum.OnCondition, "{InternalName}_DynamicComboValue", true)]
	[VariableDef("SELDAZODynamicComboSourceDPItem", VariableVisibilityType_Enum.OnCondition, "{InternalName}_SourceDPItem", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.OnCondition, "IsVisibleSDTVar_{InternalName}", true)]
	[MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.Server, MethodVisibilityType_Enum.OnCondition, "&{InternalName}.CreateItem", true)]
	[MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.Client, MethodVisibilityType_Enum.OnCondition, "'{InternalName}_SetValues'", true)]
	[IconDef("SDT", "LanviRa.Resources.Icons, SDT", typeof(Icons))]
	[IconDef("SDTItemRequired", "LanviRa.Resources.Icons, SDTItemRequired", typeof(Icons))]
	[IconDef("SDTItemSameRow", "LanviRa.Resources.Icons, SDTItemSameRow", typeof(Icons))]
	[IconDef("SDTItemSameRowRequired", "LanviRa.Resources.Icons, SDTItemSameRowRequired", typeof(Icons))]
	[IconDef("InvisibleSDTItem", "LanviRa.Resources.Icons, InvisibleSDTItem", typeof(Icons))]
	public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, IVariablesGenerator,
	INodeGetDefaultValue, IMethodsGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, IVariablesDefinitionGenerator, ICustomizableColumn, IStandardGridDataColumn, IStandardGridColumn
	{        
        // The caption has the form "ItemName.FieldSpecifier" only when the reference is set, the
        // path resolves to an item, and both the item name and FieldSpecifier are non-empty. For
        // example, a path P that resolves to an item named X gives "X.P". Any other case falls
        // back to GetSimpleInternalCaption.
        public override string InternalCaption
        {
			get
			{
                // Without this guard, GetSDTFromReference would be handed a null reference. With
                // it, a node whose SDT has not been assigned still shows a caption.
                if (this.SDT == null)
					return this.GetSimpleInternalCaption();

				SDTItem item = this.GetSDTFromReference(this.SDT).FindByRecursivePath(this.FieldSpecifier);
                // The empty FieldSpecifier check runs after the lookup, so the lookup is still
                // attempted with an empty path. Its result is then ignored in favour of the simple
                // caption.
                if ((item == null) || string.IsNullOrEmpty(item.Name) || string.IsNullOrEmpty(this.FieldSpecifier))
					return this.GetSimpleInternalCaption();
				else
					return string.Format("{0}.{1}", item.Name, this.FieldSpecifier);
            }

        }

        // Inside a GridColumnsNode the relative position is always replaced by the enum default,
        // so only Visible and Required shape a column's icon. Elsewhere the position counts only
        // when HasGroupingInside is true; otherwise 0 is passed.
        public override string ImageName
        {
            get
            {
                if (Parent is GridColumnsNode)
                {
                    return base.ComposeImageProperty(Visible, default(ElementRelativePositionEnum), Required);
                }
                else
                {
                    return base.ComposeImageProperty(Visible, this.HasGroupingInside() ? ElementRelativePosition : 0, Required);
                }
            }
        }

        public string DescriptionLayout
		{
			get
			{
				return getTextBlockVariableValue() ;
			}
		}

		// Marked ReadOnly for the property grid, so it is assigned by code rather than typed by
		// the user. This reference is the root of every field lookup in the class.
		[BaseDesignerNodeDefaultValueResolver("")]
		[ReadOnly(true)]
		[NodePropertyDefinition(NotNull=true)]
		[KBObjectReferenceSettings(typeof(SDT))]
		public KBObjectReference SDT
		{
			get { return base.GetPropertyValue<KBObjectReference>("SDT"); }
			set { base.SetPropertyValue("SDT", value); }
		}

		// Field is stored separately from FieldSpecifier. The lookups in this class read
		// FieldSpecifier, whose default resolver is keyed to Field.
		[NodePropertyDefinition(NotNull = true)]
		public string Field
		{
			get { return base.GetPropertyValue<string>("Field"); }
			set { base.SetPropertyValue("Field", value); }
		}

		// This path is the one fed to FindByRecursivePath. Changing its format changes what the
		// caption, validation and row selection resolve.
		[BaseDesignerNodeDefaultValueResolver("Field")]
		[ReadOnly(true)]
		[NodePropertyDefinition(NotNull=true)]
		public string FieldSpecifier
		{
			get { return base.GetPropertyValue<string>("FieldSpecifier"); }
			set { base.SetPropertyValue("FieldSpecifier", value); }
		}


        [NodePropertyDefinition]
        [Category("Behaviour")]
        [DefaultValue(false)]
        [Description("Include In Selection Key")]
        public bool SelectedKey
        {
            get { return base.GetPropertyValue<bool>("SelectedKey"); }
            set { base.SetPropertyValue("SelectedKey", value); }
        }


        // The default resolver lists InternalName, FieldSpecifier, SDT and parent changes as the
        // inputs for the default description.
        [BaseDesignerNodeDefaultValueResolver("InternalName:OnParentChange:FieldSpecifier:SDT")]
        [NodePropertyDefinition]
        public string Description
        {
            get { return base.GetPropertyValue<string>("Description"); }
            set { base.SetPropertyValue("Description", value); }
        }

        // Goes through the shared DesignerNodeDescriptionProperty instance instead of the keyed
        // store, so any computation lives there rather than in this node.
        public string CalculatedDescription
        {
            get { return DesignerNodeDescriptionProperty.Instance.GetValue(this); }
            set { DesignerNodeDescriptionProperty.Instance.SetValue(this, value); }
        }

        // An empty or null Description falls back to the internal name. For example, a node with
        // internal name Total and no description yields "Total".
        public string GetDescriptionValue()
        {
            return string.IsNullOrEmpty(Description) ? InternalName : Description;
        }

        // Resolved from the "GridKeySDT" VariableDef declared on the class, whose template is
        // GridKey_{InternalName}.
        public string GridKeyVariableName
		{
			get
			{
				return GetDynamicGeneratedVariableName("GridKeySDT");
			}
		}

		// PopOverNode is the only child type this node accepts.
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			yield return typeof(PopOverNode);
		}

        // Every check appends its own error to output and clears the flag, but none of them
        // returns early. A node with several problems therefore reports all of them in one pass.
        protected override bool InternalValidateData(OutputMessages output)
        {
			Validate_HasInvalidPropertiesForCallingParent(output);
			// The flag starts from the accessibility check, so a failure there already makes the
			// whole method return false.
			bool flag = DesignerNodeHelper.Validate_AccesibilityProperties(this, output);
			if (base.GetChildByType<PopOverNode>() != null && !this.Readonly)
			{
				output.Add(new OutputError(string.Format("Popover is mandatory when Readonly is false.", FieldSpecifier), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
				flag = false;
			}
            // Fails when FieldSpecifier does not resolve inside the referenced SDT, for example
            // after the field was renamed or removed.
            if (this.GetSDTFromReference(SDT).FindByRecursivePath(FieldSpecifier) == null)
			{
				output.Add(new OutputError(string.Format("{0}: Not found in SDT", SDT.Name, FieldSpecifier), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
				flag = false;
			}
			return flag;
        }

        #region Grid

        // The column name produced alongside the dictionary is discarded; callers receive only the
        // property map.
        public Dictionary<string, object> GetPropertiesForGridControl()
        {
			Dictionary<string, object> dictionary = null;
            string columnName = null;
            this.GetPropertiesForGridVariable(out dictionary, out columnName);
            return dictionary;
        }

        // True only when three conditions hold: the node sits inside a grid, that grid allows
        // selection, and the field resolves to a non-collection item. The SDT lookup runs even
        // when the node is outside a grid, before the grid check decides the result.
        public bool GenerateRowSelectionVariable
        {
            get
            {
                BaseGridNode parentGrid = this.GetBaseGridNodeIfInsideGrid();
                SDTItem sDTItem = GetSDTFromReference(SDT).FindByRecursivePath(FieldSpecifier);
                if (parentGrid == null || !parentGrid.AllowSelection)
                    return false;
                return sDTItem != null && !sDTItem.IsCollection;
            }
        }

        // The name comes from the "RowSelectionVariable" template S_{InternalName}.
        public string GridRowSelectionVariableName
        {
            get
            {
                return GetDynamicGeneratedVariableName("RowSelectionVariable");
            }
        }

        // The name comes from the "SelectionSummaryVariable" template
        // SelectionSummary_{InternalName}.
        public string SelectionSummaryVariableName
        {
            get
            {
                return GetDynamicGeneratedVariableName("SelectionSummaryVariable");
            }
        }

        #endregion

        #region properties

        // Defaults to true. Visible feeds the node icon, and Tooltip, LeftText, RightText and
        // ContextualHelpValue have visibility resolvers keyed to it.
        [NodePropertyDefinition]
        [DefaultValue(true)]
        [Category("Form")]
        public bool Visible
        {
            get { return base.GetPropertyValue<bool>("Visible"); }
            set { base.SetPropertyValue("Visible", value); }
        }

        // Read and written through the shared ElementRelativePositionProperty instance rather than
        // the keyed store. ImageName may still ignore it, depending on the parent and on grouping.
        [NodePropertyDefinition(Definition = typeof(ElementRelativePositionProperty))]
        public ElementRelativePositionEnum ElementRelativePosition
        {
            get { return ElementRelativePositionProperty.Instance.GetValue(this); }
            set { ElementRelativePositionProperty.Instance.SetValue(this, value); }
        }

        // The default is recomputed when the parent changes. InviteMessage, MaxNumbersOfLines and
        // ContextualHelpValue base their visibility on this value.
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [NodePropertyDefinition]
        [Category("Form")]
        public bool Readonly
        {
            get { return base.GetPropertyValue<bool>("Readonly"); }
            set { base.SetPropertyValue("Readonly", value); }
        }

        [BaseDesignerNodeVisibleResolver("OnParentChange:Readonly")]
        [NodePropertyDefinition]
        [Category("Form")]
        public string InviteMessage
        {
            get { return base.GetPropertyValue<string>("InviteMessage"); }
            set { base.SetPropertyValue("InviteMessage", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange:Visible")]
        [Category("Form")]
        public string Tooltip
        {
            get { return base.GetPropertyValue<string>("Tooltip"); }
            set { base.SetPropertyValue("Tooltip", value); }
        }

        [NodePropertyDefinition]
        [Category("Form")]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Visible")]
		public string LeftText
        {
            get { return base.GetPropertyValue<string>("LeftText"); }
            set { base.SetPropertyValue("LeftText", value); }
        }

        [NodePropertyDefinition]
		[Category("Form")]
        [BaseDesignerNodeVisibleResolver("OnParentChange:Visible")]
		public string RightText
        {
            get { return base.GetPropertyValue<string>("RightText"); }
            set { base.SetPropertyValue("RightText", value); }
        }

        // Unlike the neighbouring text properties, visibility here is keyed to both Visible and
        // Readonly, not to parent changes.
        [NodePropertyDefinition]
        [Category("Form")]
		[BaseDesignerNodeVisibleResolver("Visible:Readonly")] 
		public string ContextualHelpValue
        {
            get { return base.GetPropertyValue<string>("ContextualHelpValue"); }
            set { base.SetPropertyValue("ContextualHelpValue", value); }
        }

        [NodePropertyDefinition]
		[Category("Form")]
		public Format_Enum Format
        {
            get { return base.GetPropertyValue<Format_Enum>("Format"); }
            set { base.SetPropertyValue("Format", value); }
        }

        // Defaults to 0, and its visibility follows Readonly.
        [BaseDesignerNodeVisibleResolver("OnParentChange:Readonly")]
        [NodePropertyDefinition]
        [Category("Form")]
        [DefaultValue(0)]
        public int MaxNumbersOfLines
        {
            get { return base.GetPropertyValue<int>("MaxNumbersOfLines"); }
            set { base.SetPropertyValue("MaxNumbersOfLines", value); }
        }

        // The default is taken from Description, and visibility is keyed to BasedOn.
        [NodePropertyDefinition]
        [Category("Form")]
        [BaseDesignerNodeDefaultValueResolver("Description")]
        [BaseDesignerNodeVisibleResolver("BasedOn")]
        public string AlternateText
        {
            get { return base.GetPropertyValue<string>("AlternateText"); }
            set { base.SetPropertyValue("AlternateText", value); }
        }

        #endregion properties
    }
}
