/*
 * Part of AttributeNode, a designer node for one attribute placed on a web form or used as a grid
 * column, covering which of its properties the designer shows and the property sets it hands to
 * layout generation. IsVisibleProperty decides visibility per property name from the parent node
 * type, values in the property bag, the node's own settings and the resolved attribute's database
 * type. Two private builders turn the node's settings into key/value dictionaries: one for an
 * attribute outside a grid and one for a grid column, using different keys for size and resize.
 * GenerateWebDescription builds a text from the internal name, the description theme and the
 * description.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    using Artech.Common.Properties;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Jalnora.SELDAZO.ObjectDesigner.Types;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Jalnora.SELDAZO.Resources;
    using System.Collections.Generic;
    using System.Linq;
    using System;
    using CommonActions = Jalnora.SELDAZO.Common.CommonActions;
    using CommonGenerationHelpers = Jalnora.SELDAZO.Common.CommonGenerationHelpers;
    using FormDesignerExceptions = Jalnora.SELDAZO.WebPanelDesigner.Exceptions;
    using WLHelpers = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper;
    using WebPanelDesignerActions = Jalnora.SELDAZO.WebPanelDesigner.ProgramActions;
    using WebPanelDesignerDataAccess = Jalnora.SELDAZO.WebPanelDesigner.DataAccess;
    using WebPanelDesignerNodes = Jalnora.SELDAZO.WebPanelDesigner.Nodes;
    using Artech.Architecture.Common.Objects;
    using Artech.Genexus.Common.Objects;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.ObjectDesigner.Commands;
    using Artech.Architecture.Common.Entities;
    using Artech.Architecture.Common.Services;
    using Artech.Genexus.Common;
    using Artech.Common.Helpers.Text;
    using Artech.Common.Helpers.Structure;
    using LanviRa.ErrorHandling;
    using Jalnora.SELDAZO.Common.Report;
    using Jalnora.SELDAZO.Common.IntelliSense;
    using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
    using Artech.Common.Helpers;

    // The VariableDef and ControlDef attributes give each internal variable or control a key and a
    // name pattern containing {InternalName}, so these names differ from node to node.
    [NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(Icons), InternalNameVisible = true, InternalNameReadonly = true, CaptionProperties = "Attribute", ImageProperties = "NoSkip: Visible:Required")]
    [VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.Internal, "IsVisible_{InternalName}", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.Image, ControlVisibilityType_Enum.Internal, "{InternalName}_att_ContextHelpImage", true)]
    [VariableDef("AggregationVariable", VariableVisibilityType_Enum.Internal, "Aggregation_{InternalName}", true)]
    [ControlDef("GridSettingsContainer", ControlType_Enum.Image, ControlVisibilityType_Enum.Internal, "{InternalName}_GridSettingsContainer", true)]
    [VariableDef("GridKey", VariableVisibilityType_Enum.Internal, "GridKey_{InternalName}", true)]
    [ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.Image, ControlVisibilityType_Enum.Internal, "RunTimeSelection_TextBlock_{InternalName}", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.Image, ControlVisibilityType_Enum.Internal, "{InternalName}_ColumnsFilterSection", true)]
    [ControlDef("LeftText", ControlType_Enum.Image, ControlVisibilityType_Enum.Internal, "{InternalName}_var_LeftText", true)]
    [ControlDef("RightText", ControlType_Enum.Image, ControlVisibilityType_Enum.Internal, "{InternalName}_var_RightText", true)]
    [ControlDef("Label", ControlType_Enum.Image, ControlVisibilityType_Enum.Internal, "TextBlock_var_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Internal, "S_{InternalName}", true)]
    [ControlDef("TableContainer", ControlType_Enum.Image, ControlVisibilityType_Enum.Internal, "Table_Container_{InternalName}", true)]
    [IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(Icons))]
    [IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
    [ControlDef("RequiredTextBlock", ControlType_Enum.Image, ControlVisibilityType_Enum.Internal, "TextBlock_var_Required_{InternalName}", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Internal, "SelectionSummary_{InternalName}", true)]
    public partial class AttributeNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, IGetCommands, IDataItem, ICustomizableColumn
    {
        // Always returns null, so no theme class is offered as the DescriptionTheme default.
        private ClassType GetDescriptionThemeDefaultValue()
        {
            return null;
        }

        // Walks up the Parent chain and returns the nearest ancestor that is a BaseGridNode or
        // derives from it. If the node is a grid column under a grid, the grid is found after two
        // steps; if no ancestor qualifies, the loop ends at the root and null is returned.
        private BaseGridNode GetParentBaseGridNode()
        {
            BaseDesignerNode gridNode = this.Parent;
            while (gridNode != null)
            {
                if (gridNode is BaseGridNode)
                    return gridNode as BaseGridNode;
                else
                    gridNode = gridNode.Parent;
            }
            return null;
        }

        // Called with one property name at a time. Most cases hide the property when the parent's
        // exact type is GridColumnsNode (GetType comparison, so subclasses do not count), while
        // grid-only properties use "is GridColumnsNode" and then read the grandparent cast to
        // GridNode. Names not listed throw.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "DescriptionTheme":
                    // DescriptionTheme is offered only when the bag holds a non-empty Description
                    // and the node is not a grid column.
                    if (String.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("Description")))
                        return false;
                    return this.Parent.GetType() != typeof(GridColumnsNode);
                case "NoSkip":
                    return this.Parent.GetType() != typeof(GridColumnsNode);
                case "Tooltip":
                    // Tooltip follows the Visible value in the property bag, whereas the LeftText
                    // and RightText cases below read the node's own Visible property.
                    return propertyBag.GetPropertyValue<bool>("Visible");
                case "RightText":
                case "LeftText":
                    if (Visible)
                        return this.Parent.GetType() != typeof(GridColumnsNode);
                    return false;
                case "LeftTextTheme":
                    // A text theme is only meaningful once the matching text exists, so both
                    // Visible and a non-empty LeftText are required, plus a non-grid-column
                    // parent.
                    if (Visible && !String.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("LeftText")))
                        return this.Parent.GetType() != typeof(GridColumnsNode);
                    return false;
                case "RightTextTheme":
                    if (Visible && !String.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("RightText")))
                        return this.Parent.GetType() != typeof(GridColumnsNode);
                    return false;
                case "AlternateText":
                    // AlternateText is offered only when the referenced attribute resolves to a
                    // BITMAP attribute.
                    return this.IsImageAttribute(propertyBag.GetPropertyValue<KBObjectReference>("attribute"), this.KBModel);
                case "Display":
                    // If Attribute is null or does not resolve to an Attribute, the
                    // null-conditional comparison is false and Display stays hidden; it shows only
                    // for BINARY attributes.
                    Jalnora.Genexus.Common.Objects.Attribute displayAttribute = this.Attribute?.GetKBObject(this.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                    return displayAttribute?.Type == eDBType.BINARY;
                case "UseInExport":
                    if (this.Parent is GridColumnsNode)
                        return (this.Parent.Parent as GridNode).Actions.GetReportActions(ReportTypes.Excel).Any();
                    return false;
                case "AllowRuntimeColumnSelection":
                    if (this.Parent is GridColumnsNode)
                        return (this.Parent.Parent as GridNode).AllowRuntimeColumnSelection;
                    return false;
                case "SelectedByDefault":
                    // SelectedByDefault needs both the grid and this column to allow runtime
                    // column selection.
                    if (this.Parent is GridColumnsNode && (this.Parent.Parent as GridNode).AllowRuntimeColumnSelection)
                        return AllowRuntimeColumnSelection;
                    return false;
                case "ConditionalCellClasses":
                    return this.Parent is GridColumnsNode;
                case "Width":
                case "Height":
                    // Explicit sizes are hidden while AutoResize is on, matching the builders,
                    // which skip Width and Height in that case.
                    return !propertyBag.GetPropertyValue<bool>("AutoResize");
                case "ContextualHelpValue":
                    return Visible;
                case "ShowInExtraSmall":
                case "ShowInSmall":
                case "ShowInMedium":
                case "ShowInLarge":
                    if (this.Parent is GridColumnsNode)
                        return (this.Instance.GetWebForm() as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive;
                    return false;
                case "IncludeAggregation":
                    if (this.Parent is GridColumnsNode)
                    {
                        // Aggregation is offered only for grid columns whose attribute resolves to
                        // a NUMERIC type.
                        Jalnora.Genexus.Common.Objects.Attribute aggregationAttribute = this.Attribute?.GetKBObject(this.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                        return aggregationAttribute?.Type == eDBType.NUMERIC;
                    }
                    return false;
                default:
                    // The message is formatted with the unknown property name and the node's
                    // ToString text.
                    throw new WebPanelDesignerException(string.Format((string)MessagesGenerator.GetMessage(MessagesIDs.UnkownPropertyInNode), propertyName, this.ToString()));
            }
        }

        // Returns false for a null reference, for a reference that does not resolve to an
        // Attribute in the model, or for any type other than BITMAP.
        private bool IsImageAttribute(Jalnora.Architecture.Common.Objects.KBObjectReference kbObjectReference, Jalnora.Architecture.Common.Objects.KBModel model)
        {
            if (kbObjectReference == null)
            {
                return false;
            }

            Jalnora.Genexus.Common.Objects.Attribute kbAttribute = kbObjectReference.Get(model) as Jalnora.Genexus.Common.Objects.Attribute;
            if (kbAttribute != null)
            {
                return (kbAttribute.Type == Jalnora.Genexus.Common.eDBType.BITMAP);
            }
            return false;
        }

        public string GenerateWebDescription
        {
            get
            {
                // Plain concatenation with no separators: for InternalName "CustName", no theme
                // and Description "Name", the result is "TextBlock_att_CustNameName".
                string description = String.Format("TextBlock_att_{0}", this.InternalName) + (this.DescriptionTheme != null ? this.DescriptionTheme.ToString() : string.Empty) + this.Description;
                return description;
            }
        }

        // Builds the property set for an attribute outside a grid. Dictionary.Add throws on a
        // duplicate key, so the keys that GetControlInfoProperties writes must not collide with
        // the ones added here.
        private Dictionary<string, object> GetPropertiesForAttributesSectionAttribute()
        {
            Dictionary<string, object> result = new Dictionary<string, object>();
            // GxFormat is the position of Format among the values returned by Enum.GetValues, so
            // with values A, B, C and Format C it is 2; a value not found gives -1.
            result.Add("GxFormat", Array.IndexOf(Enum.GetValues(typeof(Format_Enum)), this.Format));
            ControlInfoNode controlInfonode = this.SelectSingleElement("ControlInfo") as ControlInfoNode;
            if (controlInfonode != null)
            {
                controlInfonode.GetControlInfoProperties(result);
            }
            result.Add("AutoResize", this.AutoResize);
            if (!string.IsNullOrEmpty(this.Tooltip))
            {
                // The tooltip goes through ParseQuotesInText before being stored as "title".
                result.Add("title", WLHelpers.ParseQuotesInText(this.Tooltip));
            }
            if (!string.IsNullOrEmpty(this.AlternateText))
            {
                result.Add("alt", this.AlternateText);
            }
            // With AutoResize off, only the sizes that are non-empty are written, so an empty
            // Width adds no GxWidth key.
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

            Jalnora.Genexus.Common.Objects.Attribute attribute = this.Attribute?.GetKBObject(this.Model) as Jalnora.Genexus.Common.Objects.Attribute;
            // PROP_BLOB_DISPLAY is added only for BINARY attributes, matching when
            // IsVisibleProperty shows Display.
            if (attribute?.Type == eDBType.BINARY)
                result.Add("PROP_BLOB_DISPLAY", this.Display);

            return result;
        }

        // Grid-column counterpart of the builder above, using ColAutoResize, ColWidth and Height
        // in place of AutoResize, GxWidth and GxHeight. Here GxFormat is added after the
        // ControlInfo properties rather than before.
        private Dictionary<string, object> GetPropertiesForGridAttribute()
        {
            Dictionary<string, object> result = new Dictionary<string, object>();
            result.Add("ReturnOnClick", this.ReturnOnClick);
            // A column that returns on click is also marked ColReadOnly true; otherwise no
            // ColReadOnly key is written.
            if (this.ReturnOnClick)
            {
                result.Add("ColReadOnly", true);
            }
            ControlInfoNode controlInfonode = this.SelectSingleElement("ControlInfo") as ControlInfoNode;
            if (controlInfonode != null)
            {
                controlInfonode.GetControlInfoProperties(result);
            }
            result.Add("ColAutoResize", this.AutoResize);
            if (!string.IsNullOrEmpty(this.Tooltip))
            {
                result.Add("title", WLHelpers.ParseQuotesInText(this.Tooltip));
            }
            if (!string.IsNullOrEmpty(this.AlternateText))
            {
                result.Add("alt", this.AlternateText);
            }
            if (!this.AutoResize)
            {
                // Width and Height follow the same rule as above: written only when AutoResize is
                // off and the value is non-empty.
                if (!string.IsNullOrEmpty(this.Width))
                {
                    result.Add("ColWidth", this.Width);
                }
                if (!string.IsNullOrEmpty(this.Height))
                {
                    result.Add("Height", this.Height);
                }
            }

            result.Add("GxFormat", Array.IndexOf(Enum.GetValues(typeof(Format_Enum)), this.Format));
            Jalnora.Genexus.Common.Objects.Attribute attribute = this.Attribute?.GetKBObject(this.Model) as Jalnora.Genexus.Common.Objects.Attribute;
            if (attribute?.Type == eDBType.BINARY)
                result.Add("PROP_BLOB_DISPLAY", this.Display);

            return result;
        }
    }
}
