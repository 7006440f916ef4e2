/*
 * The partial AttributeNode class decides which designer properties an attribute node shows, and
 * builds the web form markup string for that attribute. IsVisibleProperty switches on the property
 * name, and most cases depend on whether the node's parent is a GridColumnsNode (a grid column) or
 * something else. Some cases also read settings from the grid node two levels up. GetWebForm makes
 * the same parent check to choose between two property-dictionary builders. It then renders the
 * attribute through WebForm.GridAttribute or WebForm.Attribute, and outside grids it wraps the
 * attribute with optional left and right text blocks. Both builders resolve the bound attribute
 * through the model so they can add the BLOB display setting only for BLOB attributes.
 */
using System.Windows.Forms;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Service.Interface;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using ControlInfo = Jalnora.Genexus.Common.Helpers.ControlInfo;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// This node represents attributes in Web panel
    /// </summary>
    [ControlDef("GridSettingsContainer",ControlType_Enum.Standard , ControlVisibilityType_Enum.WithProperty, "{InternalName}_GridSettingsContainer", true)]
    [ControlDef("Label", ControlType_Enum.Standard, ControlVisibilityType_Enum.WithProperty, "TextBlock_var_{InternalName}", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.Standard, ControlVisibilityType_Enum.WithProperty, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.Standard, ControlVisibilityType_Enum.WithProperty, "{InternalName}_ColumnsFilterSection", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.Standard, ControlVisibilityType_Enum.WithProperty, "{InternalName}_att_ContextHelpImage", true)]
    [ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.Standard, ControlVisibilityType_Enum.WithProperty, "RunTimeSelection_TextBlock_{InternalName}", true)]
    [ControlDef("RightText", ControlType_Enum.Standard, ControlVisibilityType_Enum.WithProperty, "{InternalName}_var_RightText", true)]
    [ControlDef("LeftText", ControlType_Enum.Standard, ControlVisibilityType_Enum.WithProperty, "{InternalName}_var_LeftText", true)]
    [ControlDef("TableContainer", ControlType_Enum.Standard, ControlVisibilityType_Enum.WithProperty, "Table_Container_{InternalName}", true)]
    [VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.WithProperty, "IsVisible_{InternalName}", true)]
    [VariableDef("AggregationVariable", VariableVisibilityType_Enum.WithProperty, "Aggregation_{InternalName}", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.WithProperty, "SelectionSummary_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.WithProperty, "S_{InternalName}", true)]
    [VariableDef("GridKey", VariableVisibilityType_Enum.WithProperty, "GridKey_{InternalName}", true)]
    [NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameReadonly = true, CaptionProperties = "Attribute", ImageProperties = "ElementRelativePosition: Visible:Required")]
    [IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
    [IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(LanviRa.Resources.Icons))]
    public partial class AttributeNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty,
        INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, IGetCommands,IDataItem, ICustomizableColumn, IStandardGridDataColumn, IStandardGridColumn
    {
        /// <summary>
        /// Contains logic to render properties of a node based on type of node and other parameters.
        /// </summary>
        /// <param name="propertyName">Name of the property to check visibility for.</param>
        /// <param name="propertyBag">Property bag in which the property lies.</param>
        /// <returns>A boolean value indicating whether to display the property or not.</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Each case returns whether the named property is shown. Any name not listed throws
            // WebPanelDesignerException carrying the property name and InternalName, so every new
            // property needs a case here.
            switch (propertyName)
            {
                case "UseInExport":
                    // Assumes a GridColumnsNode sits directly under a GridNode; otherwise the as
                    // cast yields null and reading Reports throws. Outside grids the Excel export
                    // option is hidden.
                    if (Parent is GridColumnsNode)
                        return (Parent.Parent as GridNode).Reports.GetReport(ReportTypes.Excel).Enabled;
                    return false;

                case "AllowRuntimeColumnSelection":
                    if (Parent is GridColumnsNode)
                        return (Parent.Parent as GridNode).AllowRuntimeColumnSelection;
                    return false;

                case "SelectedByDefault":
                    // Both flags must hold. For example, if the grid allows runtime selection but
                    // this column's AllowRuntimeColumnSelection is false, SelectedByDefault stays
                    // hidden.
                    if (Parent is GridColumnsNode && (Parent.Parent as GridNode).AllowRuntimeColumnSelection)
                        return AllowRuntimeColumnSelection;
                    return false;

                case "IncludeAggregation":
                    // Aggregation is offered only for numeric attributes in grid columns. A null
                    // reference, or a resolved object that is not an Attribute, falls through to
                    // false.
                    if (Parent is GridColumnsNode)
                    {
                        Jalnora.Architecture.Common.Objects.KBObjectReference attribute = Attribute;
                        object obj = (attribute != null) ? attribute.GetKBObject(base.Model) : null;
                        Jalnora.Genexus.Common.Objects.Attribute attribute2 = obj as Jalnora.Genexus.Common.Objects.Attribute;
                        if (attribute2 != null)
                        {
                            return attribute2.Type == eDBType.NUMERIC;
                        }
                    }
                    return false;

                case "ShowInLarge":
                case "ShowInMedium":
                case "ShowInSmall":
                case "ShowInExtraSmall":
                    // The responsive size options appear only when the active section's web form
                    // generator is Bootstrap. Part is hard-cast to FormDesignerPart, so any other
                    // part type throws InvalidCastException.
                    if (Parent is GridColumnsNode)
                        return WebFormDesignerNodeHelper.GetWebFormGenerator(((FormDesignerPart)Part).ActiveSection as WebFormNode) == WebFormGenerators_Enum.Bootstrap;
                    return false;

                case "DescriptionTheme":
                    // The description theme is needed only when a description exists. The GetType
                    // comparison matches GridColumnsNode exactly, so unlike the is checks above, a
                    // subclass of GridColumnsNode counts as a non-grid parent here.
                    return !string.IsNullOrEmpty((string)propertyBag.GetPropertyValue<string>("Description")) && Parent.GetType() != typeof(GridColumnsNode);

                case "ContextualHelpValue":
                    // Contextual help follows this node's own Visible property.
                    return Visible;

                case "Tooltip":
                    // Reads Visible from the property bag being edited rather than from the node's
                    // property.
                    return propertyBag.GetPropertyValue<bool>("Visible");

                case "AlternateText":
                    // Alternate text applies only to IMAGE attributes; the bag key here is the
                    // lowercase "attribute".
                    return IsImageAttribute(propertyBag.GetPropertyValue<KBObjectReference>("attribute"), Part.Model);

                case "Width":
                case "Height":
                    // Size fields are editable only when AutoResize is off, matching both
                    // builders, which emit width and height only in that case.
                    return !propertyBag.GetPropertyValue<bool>("AutoResize");

                case "ConditionalCellClasses":
                    return Parent is GridColumnsNode;

                case "LeftText":
                case "RightText":
                    // Left and right text exist only outside grid columns, which is the only
                    // branch of GetWebForm that renders them.
                    return Visible && Parent.GetType() != typeof(GridColumnsNode);

                case "LeftTextTheme":
                    // A theme is offered only once the visible node actually has left text.
                    return Visible && !string.IsNullOrEmpty((string)propertyBag.GetPropertyValue<string>("LeftText")) && Parent.GetType() != typeof(GridColumnsNode);

                case "RightTextTheme":
                    return Visible && !string.IsNullOrEmpty((string)propertyBag.GetPropertyValue<string>("RightText")) && Parent.GetType() != typeof(GridColumnsNode);

                case "Display":
                   // Display applies only to BLOB attributes, the same condition under which both
                   // builders add PROP_BLOB_DISPLAY.
                   if(this.Attribute != null && this.Attribute.GetKBObject(base.Model) is Jalnora.Genexus.Common.Objects.Attribute attribute && attribute.Type == eDBType.BLOB)
                        return true;
                   else
                        return false;

                default:
                    throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.WebPanelDesigner_PropertyNotFound, propertyName, this.InternalName));
            }
        }

        /// <summary>
        /// Checks if the binded attribute is an image.
        /// </summary>
        /// <param name="kbObjectReference">Attribute referebce.</param>
        /// <param name="model">KB model.</param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool IsImageAttribute(KBObjectReference kbObjectReference, KBModel model)
        {
            // A null reference, or an object that is not an Attribute, gives false.
            if (kbObjectReference != null)
            {
                Jalnora.Genexus.Common.Objects.Attribute attribute = kbObjectReference.GetKBObject(model) as Jalnora.Genexus.Common.Objects.Attribute;
                if (attribute != null)
                {
                    return attribute.Type == eDBType.IMAGE;
                }
            }
            return false;
        }

        /// <summary>
        /// Gets the web description of the attribute.
        /// </summary>
        public string GenerateWebDescription
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // The text block id is "TextBlock_att_" followed by InternalName; a null
                // DescriptionTheme becomes an empty class name.
                return Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(string.Format("TextBlock_att_{0}", this.InternalName),
                                         (DescriptionTheme  != null) ? DescriptionTheme.ToString() : string.Empty, this.Description);
            }
        }

        /// <summary>
        /// Gets the properties for GxAttribute Control if Grid contains attribute inside an attribute section.
        /// We prepare a dictionary of properties to be passed to GetWebFormForControl method of ControlInfoNode.
        /// This dictionary minus the Autogenerated ID is passed to Bootstrap method of Helper Class.
        /// </summary>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private Dictionary<string, object> GetPropertiesForAttributesSectionAttribute()
        {
            // Used by the non-grid branch of GetWebForm. Keys carry the Gx prefix (GxWidth,
            // GxHeight), unlike the Col-prefixed keys of the grid builder.
            Dictionary<string, object> properties = new Dictionary<string, object>();
            // GxFormat stores the position of Format in the array Enum.GetValues returns, not its
            // underlying value. For example, the third entry yields 2, and a value not found
            // yields -1.
            properties.Add("GxFormat", Array.IndexOf(Enum.GetValues(typeof(Format_Enum)), this.Format));
            ControlInfoNode controlInfoNode = this.SelectSingleElement("ControlInfo") as ControlInfoNode;
            if (controlInfoNode != null)
            {
                // The ControlInfo child fills the dictionary first. Every later Add throws
                // ArgumentException if that child already supplied the same key.
                controlInfoNode.GetControlInfoProperties(properties);
            }
            properties.Add("AutoResize", this.AutoResize);
            if (!string.IsNullOrEmpty(this.Tooltip))
            {
                // Tooltip quotes go through ParseQuotesInText; alternate text is added unchanged.
                properties.Add("title", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.ParseQuotesInText(this.Tooltip));
            }
            if (!string.IsNullOrEmpty(this.AlternateText))
            {
                properties.Add("alt", this.AlternateText);
            }
            // With AutoResize on, width and height are left out even when set. Empty strings are
            // skipped as well.
            if (!this.AutoResize)
            {
                if (!string.IsNullOrEmpty(this.Width))
                {
                    properties.Add("GxWidth", this.Width);
                }
                if (!string.IsNullOrEmpty(this.Height))
                {
                    properties.Add("GxHeight", this.Height);
                }
            }

            // The null-conditional chain lets a missing reference or a non-Attribute object skip
            // the BLOB entry instead of throwing.
            Jalnora.Genexus.Common.Objects.Attribute attribute = Attribute?.GetKBObject(base.Model) as Jalnora.Genexus.Common.Objects.Attribute;
            if (attribute?.Type == eDBType.BLOB)
                properties.Add("PROP_BLOB_DISPLAY", Display);

            return properties;
        }

        /// <summary>
        /// Gets the properties for GxAttribute Control if Grid contains only attributes.
        /// We prepare a dictionary of properties to be passed to GetWebFormForControl method of ControlInfoNode.
        /// This dictionary minus the Autogenerated ID is passed to Bootstrap method of Helper Class.
        /// </summary>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private Dictionary<string, object> GetPropertiesForGridAttribute()
        {
            Dictionary<string, object> properties = new Dictionary<string, object>();
            // ReturnOnClick is always written. When it is true, the column is also forced
            // read-only.
            properties.Add("ReturnOnClick", ReturnOnClick);
            if (ReturnOnClick)
            {
                properties.Add("ColReadOnly", true);
            }
            ControlInfoNode controlInfoNode = this.SelectSingleElement("ControlInfo") as ControlInfoNode;
            if (controlInfoNode != null)
            {
                controlInfoNode.GetControlInfoProperties(properties);
            }
            // The autoresize flag uses the Col-prefixed key expected for grid columns.
            properties.Add("ColAutoResize", this.AutoResize);
            if (!string.IsNullOrEmpty(this.Tooltip))
            {
                properties.Add("title", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.ParseQuotesInText(this.Tooltip));
            }
            if (!string.IsNullOrEmpty(this.AlternateText))
            {
                properties.Add("alt", this.AlternateText);
            }
            if (!this.AutoResize)
            {
                if (!string.IsNullOrEmpty(this.Width))
                {
                    properties.Add("ColWidth", this.Width);
                }
                if (!string.IsNullOrEmpty(this.Height))
                {
                    // Height uses the unprefixed key, while width uses ColWidth.
                    properties.Add("Height", this.Height);
                }
            }
            // Here GxFormat is added after the ControlInfo properties, so a ControlInfo-supplied
            // GxFormat makes this Add throw.
            properties.Add("GxFormat", Array.IndexOf(Enum.GetValues(typeof(Format_Enum)), Format));

            // Same BLOB check as the non-grid builder, so Display reaches the output only for BLOB
            // attributes.
            Jalnora.Genexus.Common.Objects.Attribute attribute = Attribute?.GetKBObject(base.Model) as Jalnora.Genexus.Common.Objects.Attribute;
            if (attribute?.Type == eDBType.BLOB)
                properties.Add("PROP_BLOB_DISPLAY", Display);

            return properties;
        }

        /// <summary>
        /// Method that retrieves a string to build a Web Panel context to get a pre-defined layout when an attribute is included inside a Grid.
        /// </summary>
        /// <param name="webFormPart">Web Panel Form Object.</param>
        /// <returns>Web Project string to replicate Web Panel context.</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            // Grid columns take the GridAttribute path; every other parent takes the standalone
            // attribute path.
            if (this.Parent is GridColumnsNode)
            {
                Dictionary<string, object> properties = this.GetPropertiesForGridAttribute();
                // The indexer overwrites any ColumnClass set earlier, including one from
                // ControlInfo. Order-on-title classes are requested only when this node allows it
                // and the designer's GenerateOrderOnColumnTitle setting is also on.
                properties["ColumnClass"] = string.Join(" ", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetHTMLColumnClasses(this.ShouldGenerateOrderOnColumnTitle() && 
                    ((FormDesignerPart)this.Part).GetSettingsProperties<WebPanelDesignerSettings>().GenerateOrderOnColumnTitle));
                // Attribute is dereferenced without a null check, so a grid column must have a
                // bound attribute. A null Theme becomes an empty class.
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.GridAttribute(this.Attribute.XmlEncode(this.Part.Model), Theme != null ? Theme.ToString() : string.Empty,
                    Description, Visible, null, properties));
                // The early return means left and right text are never rendered for grid columns.
                return sb.ToString();
            }
            else
            {
                // Attribute must also be non-null on this path, since XmlEncode is called on it
                // directly.
                string attributeName = this.Attribute.XmlEncode(this.Part.Model);
                Dictionary<string, object> properties = this.GetPropertiesForAttributesSectionAttribute();
                // The left text block goes before the attribute, with the id InternalName +
                // "_att_LeftText".
                if (!string.IsNullOrEmpty(LeftText))
                    sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(string.Format("{0}_att_LeftText", this.InternalName),
                                         (LeftTextTheme != null) ? LeftTextTheme.ToString() : string.Empty, this.LeftText));
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Attribute(attributeName, Theme != null ? Theme.ToString() : string.Empty, null, properties));
            }

            // Reached only in the non-grid branch. The right text block is appended after the
            // attribute, with the id InternalName + "_att_RightText".
            if(!string.IsNullOrEmpty(RightText))
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(string.Format("{0}_att_RightText", this.InternalName),
                                         (RightTextTheme != null) ? RightTextTheme.ToString() : string.Empty, this.RightText));
            return sb.ToString();
        }
    }
}
