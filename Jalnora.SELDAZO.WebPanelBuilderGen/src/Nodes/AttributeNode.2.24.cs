/*
 * A partial designer node stands for one attribute placed on a web panel. This part renders the
 * attribute's description text block and decides which designer properties are shown. That choice
 * depends on whether the node sits directly under grid columns, on settings of the enclosing grid
 * and web form, and on the attribute's type, which is resolved through the model. It also builds
 * the property dictionaries used to render the attribute either in a form section or as a grid
 * column. Both builders merge entries from an optional ControlInfo child into the same dictionary.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    using Artech.Architecture.Common.Objects;
    using Artech.Common.Properties;
    using Artech.Genexus.Common;
    using Jalnora.SELDAZO.Common.Report;
    using Jalnora.SELDAZO.ObjectDesigner.Commands;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
    using System.Collections.Generic;
    using System;
    using System.Linq;
    using System.Runtime.CompilerServices;

    // Each ControlDef and VariableDef pairs a key with a name pattern containing {InternalName}.
    // NodeDefinition names Attribute as the caption property and lists NoSkip, Visible and
    // Required as image properties.
    [ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Constant, "RunTimeSelection_TextBlock_{InternalName}", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Constant, "{InternalName}_ColumnsFilterSection", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Constant, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("TableContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Constant, "Table_Container_{InternalName}", true)]
    [ControlDef("GridSettingsContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Constant, "{InternalName}_GridSettingsContainer", true)]
    [NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameReadonly = true, CaptionProperties = "Attribute", ImageProperties = "NoSkip: Visible:Required")]
    [ControlDef("ContextHelpImage", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Constant, "{InternalName}_att_ContextHelpImage", true)]
    [ControlDef("RightText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Constant, "{InternalName}_var_RightText", true)]
    [VariableDef("AggregationVariable", VariableVisibilityType_Enum.Constant, "Aggregation_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Constant, "S_{InternalName}", true)]
    [VariableDef("GridKey", VariableVisibilityType_Enum.Constant, "GridKey_{InternalName}", true)]
    [VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.Constant, "IsVisible_{InternalName}", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Constant, "SelectionSummary_{InternalName}", true)]
    [ControlDef("Label", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Constant, "TextBlock_var_{InternalName}", true)]
    [ControlDef("LeftText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Constant, "{InternalName}_var_LeftText", true)]
    [IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(LanviRa.Resources.Icons))]
    [IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
    public partial class AttributeNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, IGetCommands, IDataItem, ICustomizableColumn
    {
        #region -------------------------- Properties --------------------------

        // The description control name uses the fixed TextBlock_att_ prefix, so for internal name
        // Customer it is TextBlock_att_Customer. A null DescriptionTheme is passed as an empty
        // class.
        public string GenerateWebDescription
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // The description text block: its control name is built from the internal name
                // only, and the theme and description are passed as its class and caption.
                return Artech.Genexus.Common.Helpers.WebForm.TextBlock(string.Format("TextBlock_att_{0}",
                    InternalName), DescriptionTheme != null ? DescriptionTheme.ToString() : string.Empty, Description);
            }
        }

        #endregion // -------------------------- Properties --------------------------

        #region ============================= Private methods =============================


        // Finds the nearest ancestor that is a BaseGridNode, starting from Parent so the node
        // itself is never returned. Every ancestor visited is cast to BaseDesignerNode.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private BaseGridNode GetParentBaseGridNode()
        {
            BaseDesignerNode lvarBaseDesignerNode = (BaseDesignerNode)Parent;

            // Climbing stops at the first grid ancestor or when the chain runs out at a null
            // parent.
            while (lvarBaseDesignerNode != null && !(lvarBaseDesignerNode is BaseGridNode))
            {
                lvarBaseDesignerNode = (BaseDesignerNode)lvarBaseDesignerNode.Parent;
            }

            // When no grid ancestor exists the loop ends on null, and the as cast yields null.
            return lvarBaseDesignerNode as BaseGridNode;
        }

        /// <summary>
        /// Gets whether the specified property is visible or not
        /// </summary>
        /// <param name="propertyName"> The property name</param>
        /// <param name="propertyBag">The property bag</param>
        /// <returns>True if the property should be visible, False otherwise</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Each case reads the node's own state or the property bag being edited. Names with no
            // case reach the default and throw.
            switch (propertyName)
            {
                case "AllowRuntimeColumnSelection":
                    // Offered only when the direct parent is GridColumnsNode and the grandparent
                    // GridNode has runtime column selection turned on.
                    return (this.Parent is GridColumnsNode) && (this.Parent.Parent as GridNode).AllowRuntimeColumnSelection;

                case "RightText":
                case "LeftText":
                    // This compares the exact runtime type, unlike the is checks in other cases,
                    // so a subclass of GridColumnsNode passes this test.
                    return this.Visible && this.Parent.GetType() != typeof(GridColumnsNode);

                case "RightTextTheme":
                    // The theme is offered only once the RightText value in the bag is non-empty.
                    // Because it reads the bag, it follows the value being edited.
                    return this.Visible && !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("RightText")) && this.Parent.GetType() != typeof(GridColumnsNode);

                case "LeftTextTheme":
                    return this.Visible && !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("LeftText")) && this.Parent.GetType() != typeof(GridColumnsNode);

                case "Display":
                    {
                        // A missing attribute reference, or one that does not resolve to an
                        // Attribute, gives null here and hides Display. Only BLOB attributes show
                        // it.
                        Jalnora.Genexus.Common.Objects.Attribute att = Attribute?.GetKBObject(this.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                        return (att != null) && (att.Type == eDBType.BLOB);
                    }

                case "SelectedByDefault":
                    // Requires all three: a grid-columns parent, runtime selection on the grid,
                    // and runtime selection on this column.
                    return (this.Parent is GridColumnsNode) && (this.Parent.Parent as GridNode).AllowRuntimeColumnSelection && this.AllowRuntimeColumnSelection;

                case "DescriptionTheme":
                    return !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("Description")) && this.Parent.GetType() != typeof(GridColumnsNode);

                case "IncludeAggregation":
                    {
                        // Aggregation applies only to grid columns, and only when the attribute
                        // resolves to a NUMERIC type.
                        if (!(Parent is GridColumnsNode))
                            return false;

                        Jalnora.Genexus.Common.Objects.Attribute att = Attribute?.GetKBObject(this.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                        return (att != null) && (att.Type == eDBType.NUMERIC);
                    }

                case "Tooltip":
                    return propertyBag.GetPropertyValue<bool>("Visible");

                case "Width":
                case "Height":
                    // Width and Height are editable only when AutoResize is off in the bag,
                    // matching the builders, which emit sizes only in that case.
                    return !propertyBag.GetPropertyValue<bool>("AutoResize");

                case "ContextualHelpValue":
                    return this.Visible;

                case "AlternateText":
                    // Reads the lowercase attribute key from the bag and resolves it against the
                    // instance's model rather than this.Model.
                    return IsImageAttribute(propertyBag.GetPropertyValue<KBObjectReference>("attribute"), (KBModel)this.Instance.Model);

                case "ShowInExtraSmall":
                case "ShowInSmall":
                case "ShowInMedium":
                case "ShowInLarge":
                    // Breakpoint visibility applies only to grid columns on a web form that uses
                    // the Responsive generator.
                    return (this.Parent is GridColumnsNode) && (this.Instance.WebForm as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive;

                case "UseInExport":
                    // Export use is offered when the grid has at least one Excel report action.
                    return (this.Parent is GridColumnsNode) && (this.Parent.Parent as GridNode).Actions.GetReportActions(ReportTypes.Excel).Any();

                case "ConditionalCellClasses":
                    return (this.Parent is GridColumnsNode);

                case "NoSkip":
                    return this.Parent.GetType() != typeof(GridColumnsNode);

                default:
                    throw new WebPanelDesignerException(string.Format(WdsWebPanelBuilderGenResources.WEBDESIGNER_PROPERTY_NOT_FOUND, propertyName, this.GetType()));
            }
        }
        /// <summary>
        /// Reports whether the referenced attribute is an image attribute
        /// </summary>
        /// <param name="kbObjectReference">The reference to the attribute</param>
        /// <param name="model">The model used to resolve the reference</param>
        /// <returns>True if the attribute is an image, False otherwise</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsImageAttribute(KBObjectReference kbObjectReference, KBModel model)
        {
            // A null reference, or one resolving to something other than an Attribute, gives
            // false. Only BITMAP attributes give true.
            if (kbObjectReference != null)
            {
                Jalnora.Genexus.Common.Objects.Attribute att = kbObjectReference.GetKBObject(model) as Jalnora.Genexus.Common.Objects.Attribute;

                if (att != null)
                    return att.Type == eDBType.BITMAP;
            }

            return false;
        }

        // Builds rendering properties for an attribute outside a grid, using Gx-prefixed size and
        // format keys. Dictionary.Add throws on a repeated key, so ControlInfo must not supply any
        // key added after it.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Dictionary<string, object> GetPropertiesForAttributesSectionAttribute()
        {
            Dictionary<string, object> result = new Dictionary<string, object>();
            // GxFormat is the position of Format within Enum.GetValues. For example, the value at
            // index 2 there gives 2, and a value not defined in the enum gives -1.
            result.Add("GxFormat", Array.IndexOf(Enum.GetValues(typeof(AttributeNode.Format_Enum)), this.Format));

            ControlInfoNode controlInfoNode = this.SelectSingleElement("ControlInfo") as ControlInfoNode;
            if (controlInfoNode != null)
            {
                // ControlInfo entries go into the same dictionary after GxFormat and before the
                // remaining keys.
                controlInfoNode.GetControlInfoProperties(result);
            }

            result.Add("AutoResize", this.AutoResize);
            if (!string.IsNullOrEmpty(this.Tooltip))
            {
                // The tooltip goes through ParseQuotesInText before becoming title, while alt is
                // copied unchanged.
                result.Add("title", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.ParseQuotesInText(this.Tooltip));
            }
            if (!string.IsNullOrEmpty(this.AlternateText))
            {
                result.Add("alt", this.AlternateText);
            }
            // Explicit sizes are emitted only without AutoResize, and empty Width or Height
            // strings are omitted rather than sent empty.
            if (!this.AutoResize)
            {
                if (!string.IsNullOrEmpty(this.Width))
                {
                    result.Add("GxWidth", this.Width);
                }

                if (!string.IsNullOrEmpty(this.Height))
                {
                    result.Add("GxHeight", this.Height);
                }
            }

            Jalnora.Genexus.Common.Objects.Attribute att = Attribute?.GetKBObject(this.Model) as Jalnora.Genexus.Common.Objects.Attribute;
            // The null-conditional means an unresolved attribute adds no display entry. Only BLOB
            // attributes get PROP_BLOB_DISPLAY.
            if (att?.Type == eDBType.BLOB)
            {
                result.Add("PROP_BLOB_DISPLAY", this.Display);
            }

            return result;
        }

        // Builds rendering properties for a grid column. It mirrors the section builder but uses
        // Col-prefixed keys for auto-resize and width, and adds GxFormat last.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Dictionary<string, object> GetPropertiesForGridAttribute()
        {
            Dictionary<string, object> result = new Dictionary<string, object>();
            
            result.Add("ReturnOnClick", this.ReturnOnClick);
            
            // A column that returns on click is always marked read-only. A false ReturnOnClick
            // adds no ColReadOnly entry.
            if (this.ReturnOnClick)
                result.Add("ColReadOnly", true);

            ControlInfoNode controlInfoNode = this.SelectSingleElement("ControlInfo") as ControlInfoNode;
            if (controlInfoNode != null)
            {
                // ControlInfo entries follow ReturnOnClick and ColReadOnly, so a repeated key from
                // either side throws.
                controlInfoNode.GetControlInfoProperties(result);
            }

            result.Add("ColAutoResize", this.AutoResize);
            if (!string.IsNullOrEmpty(this.Tooltip))
            {
                result.Add("title", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.ParseQuotesInText(this.Tooltip));
            }
            if (!string.IsNullOrEmpty(this.AlternateText))
            {
                result.Add("alt", this.AlternateText);
            }
            if (!this.AutoResize)
            {
                if (!string.IsNullOrEmpty(this.Width))
                {
                    result.Add("ColWidth", this.Width);
                }

                if (!string.IsNullOrEmpty(this.Height))
                {
                    // Height keeps an unprefixed key here, while width uses ColWidth.
                    result.Add("Height", this.Height);
                }
            }
            // GxFormat is computed the same way as in the section builder, as the position of
            // Format within the enum's values.
            result.Add("GxFormat", Array.IndexOf(Enum.GetValues(typeof(AttributeNode.Format_Enum)), this.Format));

            Jalnora.Genexus.Common.Objects.Attribute att = Attribute?.GetKBObject(this.Model) as Jalnora.Genexus.Common.Objects.Attribute;
            // The same BLOB rule applies as in the section builder: only resolved BLOB attributes
            // add PROP_BLOB_DISPLAY.
            if (att?.Type == eDBType.BLOB)
            {
                result.Add("PROP_BLOB_DISPLAY", this.Display);
            }
            return result;
        }
        #endregion // ============================= Private methods =============================
    }
}
