/*
 * Decides which designer properties of an attribute node are shown, and renders the node as web
 * form markup. IsVisibleProperty answers per property name, mostly from whether the node sits
 * under a GridColumnsNode, from the node's Visible flag and from the database type of the
 * referenced attribute. GetWebForm branches the same way. Under a GridColumnsNode it builds a
 * column property dictionary and emits a grid attribute; otherwise it builds a form property
 * dictionary and emits the attribute between optional left and right text blocks. Both property
 * builders read the node's current values on each call and keep no state between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

using Jalnora.Architecture.Common;
using Jalnora.Common.Helpers;
using Jalnora.Common.Properties;
using Jalnora.Core.UI;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Architecture.UI.Framework.Controls;
using Jalnora.SELDAZO.Common.UI;
using Jalnora.SELDAZO.Common.UI.Controls.Extensions.ComboBoxExtensions;
using Jalnora.Architecture.Common.Events;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Diagnostics;
using Jalnora.Architecture.UI.Framework.Designer;
using Jalnora.Architecture.Common.Categories;
using Jalnora.Common.TaggedValues;
using Jalnora.Core.Assemblies;

using Jalnora.Web;
using Jalnora.Elderen.Common;
using Jalnora.Elderen.Common.Objects;
using Jalnora.Elderen.Common.Objects.Rules;
using Jalnora.Elderen.Common.Parts;
using Jalnora.Elderen.Common.Expressions;
using Jalnora.Elderen.Common.Helpers;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.ControlInfoHelpers;
using Jalnora.SELDAZO.Common.Report;

using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.WebCustomizations;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;


using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.Common.GXSpecificSupportIssues;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each VariableDef and ControlDef pairs a key with a name template containing {InternalName}.
    // The members below implement IsVisibleProperty and the IWebFormGenerator members, reading
    // node properties such as Visible, Theme, Format and Attribute.
    [NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(LanviRa.Resources.Icons),
        CaptionProperties = "Attribute",
        ImageProperties = "ElementRelativePosition: Visible:Required",
        InternalNameVisible = true, InternalNameReadonly = true)]
    [VariableDef("RowSelectionVariable",
            VariableVisibilityType_Enum.Never,
            "S_{InternalName}",
            true)]
    [VariableDef("IsVisibleVariable",
        VariableVisibilityType_Enum.Never,
        "IsVisible_{InternalName}",
        true)]
    [VariableDef("AggregationVariable",
        VariableVisibilityType_Enum.Never,
        "Aggregation_{InternalName}",
        true)]
    [VariableDef("GridKey",
        VariableVisibilityType_Enum.Never,
        "GridKey_{InternalName}",
        true)]
    [VariableDef("SelectionSummaryVariable",
        VariableVisibilityType_Enum.Never,
        "SelectionSummary_{InternalName}",
        true)]

    [ControlDef("TableContainer",
        ControlType_Enum.Specific,
        ControlVisibilityType_Enum.Never,
        "Table_Container_{InternalName}",
        true)]
    [ControlDef("ColumnsFilterSection",
        ControlType_Enum.Specific,
        ControlVisibilityType_Enum.Never,
        "{InternalName}_ColumnsFilterSection", true)]
    [ControlDef("GridSettingsContainer",
        ControlType_Enum.Specific,
        ControlVisibilityType_Enum.Never,
        "{InternalName}_GridSettingsContainer",
        true)]
    [ControlDef("RunTimeSelectionTextBlock",
        ControlType_Enum.Specific,
        ControlVisibilityType_Enum.Never,
        "RunTimeSelection_TextBlock_{InternalName}",
        true)]
    [ControlDef("RequiredTextBlock",
        ControlType_Enum.Specific,
        ControlVisibilityType_Enum.Never,
        "TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("Label",
        ControlType_Enum.Specific,
        ControlVisibilityType_Enum.Never,
        "TextBlock_var_{InternalName}", true)]
    [ControlDef("ContextHelpImage",
        ControlType_Enum.Specific,
        ControlVisibilityType_Enum.Never,
        "{InternalName}_att_ContextHelpImage", true)]
    [ControlDef("LeftText",
        ControlType_Enum.Specific,
        ControlVisibilityType_Enum.Never,
        "{InternalName}_var_LeftText", true)]
    [ControlDef("RightText",
        ControlType_Enum.Specific,
        ControlVisibilityType_Enum.Never,
        "{InternalName}_var_RightText", true)]
    [IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
    [IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(LanviRa.Resources.Icons))]
    public partial class AttributeNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, IGetCommands, IDataItem, ICustomizableColumn, IStandardGridDataColumn, IStandardGridColumn
    {
        // Tells the designer whether the editor for propertyName is shown. Any name without a case
        // reaches the default branch and throws, so every property whose visibility is routed here
        // needs a case. Some cases read values from propertyBag while others read this node's own
        // properties.
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {

            switch (propertyName)
            {
                case "RightText":
                case "LeftText":
                    // This uses an exact type comparison, so a subclass of GridColumnsNode does
                    // not count as a grid parent here, unlike the `is` checks further down.
                    return Visible && Parent.GetType() != typeof(GridColumnsNode);
                case "RightTextTheme":
                    // The theme editor only appears once the matching text has content. For
                    // example, RightText "" gives false even when the node is visible.
                    return Visible && !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("RightText")) && Parent.GetType() != typeof(GridColumnsNode);
                case "LeftTextTheme":
                    return Visible && !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("LeftText")) && Parent.GetType() != typeof(GridColumnsNode);
                case "Tooltip":
                    // Unlike the cases above, Tooltip reads Visible from propertyBag rather than
                    // from the node itself.
                    return propertyBag.GetPropertyValue<bool>("Visible");
                case "ContextualHelpValue":
                    return Visible;

                case "AlternateText":
                    // AlternateText is offered only when the referenced attribute resolves to an
                    // IMAGE type.
                    return IsImageAttribute(propertyBag.GetPropertyValue<KBObjectReference>("attribute"), Part.Model);
                case "DescriptionTheme":
                    return !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("Description")) && Parent.GetType() != typeof(GridColumnsNode);

                case "Height":
                    // Height and Width are hidden while AutoResize is on, matching both property
                    // builders, which emit sizes only when AutoResize is false.
                    return !propertyBag.GetPropertyValue<bool>("AutoResize");
                case "Width":
                    return !propertyBag.GetPropertyValue<bool>("AutoResize");


                case "ConditionalCellClasses":
                    return Parent is GridColumnsNode;


                case "UseInExport":
                    // Export is offered only in grid columns whose owning grid (the grandparent)
                    // has its Excel report enabled.
                    return Parent is GridColumnsNode && (Parent.Parent as GridNode).Reports.GetReport(ReportTypes.Excel).Enabled;

                case "IncludeAggregation":
                    // A null Attribute, or one that does not resolve to an Attribute, makes the
                    // pattern fail, so the result is false. Only NUMERIC attributes in grid
                    // columns qualify.
                    return Parent is GridColumnsNode
                        && Attribute?.GetKBObject(Model) is Jalnora.Elderen.Common.Objects.Attribute aggregationAttribute
                        && aggregationAttribute.Type == eDBType.NUMERIC;

                case "SelectedByDefault":
                    // Requires runtime column selection on both the owning grid and this column.
                    return Parent is GridColumnsNode && (Parent.Parent as GridNode).AllowRuntimeColumnSelection && AllowRuntimeColumnSelection;

                case "AllowRuntimeColumnSelection":
                    return Parent is GridColumnsNode && (Parent.Parent as GridNode).AllowRuntimeColumnSelection;

                case "Display":
                    // Only BLOB attributes show Display, the same condition under which
                    // PROP_BLOB_DISPLAY is emitted.
                    return Attribute?.GetKBObject(Model) is Jalnora.Elderen.Common.Objects.Attribute a && a.Type == eDBType.BLOB;

                case "ShowInExtraSmall":
                case "ShowInSmall":
                case "ShowInMedium":
                case "ShowInLarge":
                    // The breakpoint flags apply only to grid columns when the root WebFormNode
                    // uses the Responsive generator.
                    return Parent is GridColumnsNode && (Part.RootNode as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive;

                default:
                    // The message carries both the unknown property name and this node's full type
                    // name.
                    throw new WebPanelDesignerException(string.Format(Jalnora.SELDAZO.WebPanelBuilderGen.Resources.WebPanelGeneratorMessages.NonsupportedPropertyController, propertyName, this.GetType().FullName));
            }
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private bool IsImageAttribute(KBObjectReference kbObjectReference, KBModel model)
        {
            if (kbObjectReference == null)
                return false;

            var attribute = kbObjectReference.GetKBObject(model) as Jalnora.Elderen.Common.Objects.Attribute;

            if (attribute == null)
                return false;

            return attribute.Type == eDBType.IMAGE;
        }

        #region IWebFormGenerator Members
        // Builds a text block named TextBlock_att_ plus the node Name, using an empty theme when
        // DescriptionTheme is null.
        public string GenerateWebDescription
        {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            get { return Jalnora.Elderen.Common.Helpers.WebForm.AttTextBlock(string.Format("TextBlock_att_{0}", Name), (DescriptionTheme != null) ? DescriptionTheme.ToString() : string.Empty, Description); }
        }

        // Builds the property set for an attribute placed outside a grid. Keys are added with
        // Dictionary.Add, which throws on a duplicate key, so no key added here may already be
        // present.
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private Dictionary<string, object> GetPropertiesForAttributesSectionAttribute()
        {
            Dictionary<string, object> properties = new Dictionary<string, object>();

            // GxFormat is the position of Format among the values in the order Enum.GetValues
            // returns them, not its underlying value. For example, the third value gives 2, and a
            // value not found gives -1.
            properties.Add("GxFormat", Array.IndexOf(Enum.GetValues(typeof(AttributeNode.Format_Enum)), this.Format));

            // A ControlInfo child contributes its own properties. They are added before
            // AutoResize, title, alt and the size keys, so those keys must not also come from
            // ControlInfo.
            if (SelectSingleElement("ControlInfo") is ControlInfoNode controlInfoNode)
                ControlInfoPropertiesHelper.ControlInfoProperties(controlInfoNode, properties, this.Theme.ToString());

            properties.Add("AutoResize", this.AutoResize);
            if (!string.IsNullOrEmpty(this.Tooltip))
                properties.Add("title", WebLayoutHelper.ParseQuotesInText(this.Tooltip));
            if (!string.IsNullOrEmpty(this.AlternateText))
                properties.Add("alt", this.AlternateText);

            // Sizes are emitted only without auto-resize, and an empty Width or Height string is
            // skipped rather than sent as an empty value.
            if (!this.AutoResize)
            {
                if (!string.IsNullOrEmpty(this.Width))
                    properties.Add("GxWidth", this.Width);
                if (!string.IsNullOrEmpty(this.Height))
                    properties.Add("GxHeight", this.Height);
            }

            Jalnora.Elderen.Common.Objects.Attribute attribute = this.Attribute?.GetKBObject(this.Model) as Jalnora.Elderen.Common.Objects.Attribute;
            // Display is emitted only when the referenced attribute resolves to a BLOB.
            if (attribute?.Type == eDBType.BLOB)
            {
                properties.Add("PROP_BLOB_DISPLAY", this.Display);
            }

            return properties;
        }

        // Grid-column counterpart of the form property builder. It uses different keys
        // (ColAutoResize, ColWidth, Height) and adds GxFormat after the ControlInfo properties
        // rather than before.
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private Dictionary<string, object> GetPropertiesForGridAttribute()
        {
            Dictionary<string, object> properties = new Dictionary<string, object>();

            properties.Add("ReturnOnClick", this.ReturnOnClick);
            // A column that returns on click is also marked read-only.
            if (this.ReturnOnClick)
            {
                properties.Add("ColReadOnly", true);
            }

            if (SelectSingleElement("ControlInfo") is ControlInfoNode controlInfoNode)
                ControlInfoPropertiesHelper.ControlInfoProperties(controlInfoNode, properties, this.Theme.ToString());

            properties.Add("ColAutoResize", this.AutoResize);
            if (!string.IsNullOrEmpty(this.Tooltip))
                properties.Add("title", WebLayoutHelper.ParseQuotesInText(this.Tooltip));
            if (!string.IsNullOrEmpty(this.AlternateText))
                properties.Add("alt", this.AlternateText);
            if (!this.AutoResize)
            {
                if (!string.IsNullOrEmpty(this.Width))
                    properties.Add("ColWidth", this.Width);
                if (!string.IsNullOrEmpty(this.Height))
                    properties.Add("Height", this.Height);
            }

            properties.Add("GxFormat", Array.IndexOf(Enum.GetValues(typeof(AttributeNode.Format_Enum)), this.Format));

            Jalnora.Elderen.Common.Objects.Attribute attribute = this.Attribute?.GetKBObject(this.Model) as Jalnora.Elderen.Common.Objects.Attribute;
            if (attribute?.Type == eDBType.BLOB)
            {
                properties.Add("PROP_BLOB_DISPLAY", this.Display);
            }

            return properties;
        }

        // Returns the markup for this node as text, one line per emitted element. The grid branch
        // and the form branch use different property builders and different output helpers.
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public string GetWebForm(WebFormPart webFormPart)
        {
            string name;
            Dictionary<string, object> properties;
            StringBuilder output = new StringBuilder();

            if (Parent is GridColumnsNode)
            {
                properties = GetPropertiesForGridAttribute();
                // ColumnClass is set through the indexer, so it replaces any value ControlInfo put
                // there instead of throwing. Order-on-title classes are requested only when this
                // column supports them and the designer settings enable OrderOnColumnTitle.
                properties["ColumnClass"] = string.Join(" ", WebLayoutHelper.GetHTMLColumnClasses(
                    ShouldGenerateOrderOnColumnTitle() && ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>().OrderOnColumnTitle));

                // The generated control name comes from the attribute resolved in the model. The
                // node's own Name is used only for the text block ids.
                name = Attribute.GetName(Part.Model);

                // A null Theme is passed as an empty string, and the column's visibility follows
                // the node's Visible flag.
                output.AppendLine(Jalnora.Elderen.Common.Helpers.WebForm.GridAttribute(name, (this.Theme != null) ? this.Theme.ToString() : string.Empty, this.Description, this.Visible, null, properties));
            }
            else
            {
                name = Attribute.GetName(Part.Model);

                properties = GetPropertiesForAttributesSectionAttribute();

                // The left text block is written before the attribute and the right one after it,
                // each only when its text is non-empty. Both text block ids are built from the
                // node Name.
                if (!string.IsNullOrEmpty(this.LeftText))
                {
                    output.AppendLine(Jalnora.Elderen.Common.Helpers.WebForm.AttTextBlock(
                        string.Format("{0}_att_LeftText", Name),
                        ((this.LeftTextTheme != null) ? this.LeftTextTheme.ToString() : string.Empty),
                        this.LeftText
                        ));
                }
                // The form attribute call receives only the name, theme and property set.
                // Description is not passed here, unlike the grid branch.
                output.AppendLine(Jalnora.Elderen.Common.Helpers.WebForm.Attribute(name, (this.Theme != null) ? this.Theme.ToString() : string.Empty, null, properties));
                if (!string.IsNullOrEmpty(this.RightText))
                {
                    output.AppendLine(Jalnora.Elderen.Common.Helpers.WebForm.AttTextBlock(
                        string.Format("{0}_att_RightText", Name),
                        ((this.RightTextTheme != null) ? this.RightTextTheme.ToString() : string.Empty),
                        this.RightText
                        ));
                }
            }

            // Each AppendLine adds a line terminator, so the result ends with a newline after the
            // last element.
            return output.ToString();
        }
        #endregion
    }
}
