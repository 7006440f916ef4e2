/*
 * Defines the designer node for an attribute on a form. Attributes on the class declare its icons
 * and the hidden controls and variables it owns, each named from its internal name. Each editable
 * property reads and writes a string-keyed slot in the base node's property store, and its default
 * and visibility resolvers are identified by key strings. Validation runs through the
 * InternalValidateData override, which rejects the node in multirow grid data and for two control
 * types, reporting errors positioned on this node.
 */
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Collections;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Engine;
using Jalnora.Common.Helpers;
using Jalnora.Common.Location;
using Jalnora.Common.Properties;
using Jalnora.Common.Services;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Genexus.Common.Exceptions;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.Parts.WebForm;
using Jalnora.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.ControlVisibility;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Services;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.References;
using LanviRa.Resources;
using LanviRa.Utils;
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Every ControlDef and VariableDef name template contains the {InternalName} placeholder, so
    // attribute nodes with different internal names get distinct control and variable names. All
    // of them are declared with a Hidden visibility type.
    [NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(Icons), InternalNameVisible = true, InternalNameReadonly = true, CaptionProperties = "Attribute", ImageProperties = "ElementRelativePosition: Visible:Required")]
    [IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(Icons))]
    [IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
    [ControlDef("Label", ControlType_Enum.Regular, ControlVisibilityType_Enum.Hidden, "TextBlock_var_{InternalName}", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.Regular, ControlVisibilityType_Enum.Hidden, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.Regular, ControlVisibilityType_Enum.Hidden, "{InternalName}_att_ContextHelpImage", true)]
    [ControlDef("LeftText", ControlType_Enum.Regular, ControlVisibilityType_Enum.Hidden, "{InternalName}_var_LeftText", true)]
    [ControlDef("RightText", ControlType_Enum.Regular, ControlVisibilityType_Enum.Hidden, "{InternalName}_var_RightText", true)]
    [ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.Regular, ControlVisibilityType_Enum.Hidden, "RunTimeSelection_TextBlock_{InternalName}", true)]
    [ControlDef("TableContainer", ControlType_Enum.Regular, ControlVisibilityType_Enum.Hidden, "Table_Container_{InternalName}", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.Regular, ControlVisibilityType_Enum.Hidden, "{InternalName}_ColumnsFilterSection", true)]
    [ControlDef("GridSettingsContainer", ControlType_Enum.Regular, ControlVisibilityType_Enum.Hidden, "{InternalName}_GridSettingsContainer", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Hidden, "S_{InternalName}", true)]
    [VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.Hidden, "IsVisible_{InternalName}", true)] 
    [VariableDef("GridKey", VariableVisibilityType_Enum.Hidden, "GridKey_{InternalName}", true)]
    [VariableDef("AggregationVariable", VariableVisibilityType_Enum.Hidden, "Aggregation_{InternalName}", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Hidden, "SelectionSummary_{InternalName}", true)]
    public class AttributeNode : BaseDesignerNode, IGridAttributeNode, IElementRelativePosition, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IAbstractWebFormGenerator, IWebFormGenerator, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IGetCommands, IStandardGridColumn, IStandardGridDataColumn, IGridItem, IDataItem
    {

        // The value is stored under the key "AutoResize". Width and Height key their visibility
        // resolver on this same name.
        [NodePropertyDefinition]
        [Category("Appearance")]
        [BaseDesignerNodeDefaultValueResolver("Attribute")]
        public bool AutoResize
        {
            get { return GetPropertyValue<bool>("AutoResize"); }
            set { SetPropertyValue("AutoResize", value); }
        }

        // Width is kept as a string and checked by MeasureValidResolver rather than parsed as a
        // number here. Its default resolver key "BasedOn" is shared with Height.
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [Category("Appearance")]
        [BaseDesignerNodeDefaultValueResolver("BasedOn")]
        [BaseDesignerNodeVisibleResolver("AutoResize")]
        public string Width
        {
            get { return GetPropertyValue<string>("Width"); }
            set { SetPropertyValue("Width", value); }
        }

        // Height mirrors Width: a string value, the same validity resolver, and the same "BasedOn"
        // and "AutoResize" resolver keys.
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [Category("Appearance")]
        [BaseDesignerNodeDefaultValueResolver("BasedOn")]
        [BaseDesignerNodeVisibleResolver("AutoResize")]
        public string Height
        {
            get { return GetPropertyValue<string>("Height"); }
            set { SetPropertyValue("Height", value); }
        }

        #region Responsive Design

        // Unlike the three larger sizes, both the visibility and the default resolver are keyed
        // "OnParentChange".
        [NodePropertyDefinition]
        [Category("Responsive Design")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public bool ShowInExtraSmall
        {
            get { return GetPropertyValue<bool>("ShowInExtraSmall"); }
            set { SetPropertyValue("ShowInExtraSmall", value); }
        }

        // The default resolver keys form a chain: ShowInSmall names ShowInMedium, which names
        // ShowInLarge.
        [NodePropertyDefinition]
        [Category("Responsive Design")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("ShowInMedium")]
        public bool ShowInSmall
        {
            get { return GetPropertyValue<bool>("ShowInSmall"); }
            set { SetPropertyValue("ShowInSmall", value); }
        }

        [NodePropertyDefinition]
        [Category("Responsive Design")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("ShowInLarge")]
        public bool ShowInMedium
        {
            get { return GetPropertyValue<bool>("ShowInMedium"); }
            set { SetPropertyValue("ShowInMedium", value); }
        }

        // This is the only responsive property with a fixed DefaultValue (true), and it ends the
        // chain of default resolver keys.
        [Category("Responsive Design")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition]
        [DefaultValue(true)]
        public bool ShowInLarge
        {
            get { return GetPropertyValue<bool>("ShowInLarge"); }
            set { SetPropertyValue("ShowInLarge", value); }
        }
        #endregion


        // Returns false to fail validation. A message is added to output only in the two
        // control-type cases, and the checks stop at the first failure.
        protected override bool InternalValidateData(OutputMessages output)
        {
            // Multirow grid data fails without adding any message to output.
            if (IsMultirowGridData)
                return false;
            // A ControlInfoNode child whose ControlType is Hidden produces an error positioned on
            // this node. A missing ControlInfoNode child passes this check.
            if (GetChildByType<ControlInfoNode>() != null && GetChildByType<ControlInfoNode>().ControlType == ControlType.Hidden)
            {
                output.AddError(Messages.Reference_Of_An_Attribute_Of_Type_Hidden_In_Grid, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) });
                return false;
            }

            // This compares exact runtime types, so only an instance whose type is exactly
            // TableDataNode skips the RunTimeSelection check. Any other type, including
            // AttributeNode itself, is checked.
            if (this.GetType() != typeof(TableDataNode))
            {

                ControlInfoNode c = GetChildByType<ControlInfoNode>();
                // The null test lets nodes without a ControlInfoNode child pass. Only the
                // RunTimeSelection control type is rejected here.
                if (c != null && c.ControlType == ControlType.RunTimeSelection)
                {
                    output.AddError(Messages.rdotsgc_warning4, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) });
                    return false;
                }
            }


            // Reached only when none of the three checks fired.
            return true;
        }
    }
}
