/*
 * Lets a designer node bound to a knowledge-base attribute decide which of its properties the
 * designer shows, and turn its settings into web form markup. Both depend on where the node sits:
 * under a GridColumnsNode it becomes a grid column, and anywhere else it becomes a standalone
 * attribute that can have optional left and right text blocks. IsVisibleProperty checks the
 * parent, the attribute's database type and the grid or form settings. GetWebForm chooses one of
 * the two property-dictionary builders and passes the result to the WebForm helpers that produce
 * the markup.
 */
using System;
using System.Collections.Generic;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Report;
using Artech.Common;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Architecture.UI.Framework.Wizard;
using Jalnora.SELDAZO.Common.Menus;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Extensibility.IDE;
using Jalnora.SELDAZO.WebPanelBuilderGen.Wizards;
using Artech.Architecture.Common.Services;
using System.Text;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Constants;
using Artech.Architecture.Common.Entities;
using Artech.Architecture.Common.Objects.Properties;
using Artech.Genexus.Common.Properties;
using Artech.GXplorer.Common;
using Jalnora.SELDAZO.Common.ControlInfoHelpers;
using Jalnora.SELDAZO.Common.Objects;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The ControlDef and VariableDef entries give name templates that contain the {InternalName}
    // placeholder, so the names they give differ from one node to the next.
    [ControlDef("Label", ControlType_Enum.Reference, ControlVisibilityType_Enum.Dynamic, "TextBlock_var_{InternalName}", true)]
    [ControlDef("GridSettingsContainer", ControlType_Enum.Reference, ControlVisibilityType_Enum.Dynamic, "{InternalName}_GridSettingsContainer", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.Reference, ControlVisibilityType_Enum.Dynamic, "{InternalName}_ColumnsFilterSection", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.Reference, ControlVisibilityType_Enum.Dynamic, "{InternalName}_att_ContextHelpImage", true)]
    [ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.Reference, ControlVisibilityType_Enum.Dynamic, "RunTimeSelection_TextBlock_{InternalName}", true)]
    [ControlDef("RightText", ControlType_Enum.Reference, ControlVisibilityType_Enum.Dynamic, "{InternalName}_var_RightText", true)]
    [ControlDef("LeftText", ControlType_Enum.Reference, ControlVisibilityType_Enum.Dynamic, "{InternalName}_var_LeftText", true)]
    [ControlDef("TableContainer", ControlType_Enum.Reference, ControlVisibilityType_Enum.Dynamic, "Table_Container_{InternalName}", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.Reference, ControlVisibilityType_Enum.Dynamic, "TextBlock_var_Required_{InternalName}", true)]
    [VariableDef("AggregationVariable", VariableVisibilityType_Enum.Dynamic, "Aggregation_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Dynamic, "S_{InternalName}", true)]
    [VariableDef("GridKey", VariableVisibilityType_Enum.Dynamic, "GridKey_{InternalName}", true)]
    [VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.Dynamic, "IsVisible_{InternalName}", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Dynamic, "SelectionSummary_{InternalName}", true)]
    [NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(Icons),
        InternalNameVisible = true,
        InternalNameReadonly = true,
        CaptionProperties = "Attribute",
        ImageProperties = "ElementRelativePosition: Visible:Required")]
    [IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(Icons))]
    [IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
    public partial class AttributeNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGetAvailableConditionalColumnClasses, IGetCommands, ICustomizableColumn
    {

        #region INodeIsVisibleProperty Members
        // Answers a property-visibility question from the designer for each property name that has
        // a case below. Several cases read this node's own fields, such as Visible or
        // AllowRuntimeColumnSelection, and others read the property bag that was passed in.
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // A property name with no case falls to default, which throws. Every property that
            // asks for visibility must therefore get a case here.
            switch (propertyName)
            {
                // This uses an exact type comparison, unlike the `is` checks further down, so a
                // parent whose type derives from GridColumnsNode counts as not being a grid here.
                case "DescriptionTheme":
                    return !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("Description")) &&
                        Parent.GetType() != typeof(GridColumnsNode);

                case "LeftText":
                case "RightText":
                    return Visible &&
                        Parent.GetType() != typeof(GridColumnsNode);

                // A theme for the left or right text is offered only when that text is set,
                // because GetWebForm writes the text block only when the text is not empty.
                case "LeftTextTheme":
                    return Visible &&
                        !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("LeftText")) &&
                        Parent.GetType() != typeof(GridColumnsNode);

                case "RightTextTheme":
                    return Visible &&
                        !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("RightText")) &&
                        Parent.GetType() != typeof(GridColumnsNode);

                // These match the dictionary builders, which write width and height only when
                // AutoResize is false.
                case "Height":
                case "Width":
                    return !propertyBag.GetPropertyValue<bool>("AutoResize");

                // A null Attribute, or one that does not resolve to an attribute, gives a null
                // type and so false.
                case "Display":
                    var att = Attribute?.GetKBObject(Model) as Jalnora.Genexus.Common.Objects.Attribute;
                    return att?.Type == eDBType.BINARY;

                // Reads the attribute reference from the property bag, not from this node's field,
                // so a value being edited in the bag is used.
                case "AlternateText":
                    return IsImageAttribute(propertyBag.GetPropertyValue<KBObjectReference>("attribute"), GetForm().Model);

                case "Tooltip":
                    return propertyBag.GetPropertyValue<bool>("Visible");

                case "ContextualHelpValue":
                    return Visible;

                case "ConditionalCellClasses":
                    return Parent is GridColumnsNode;

                // Takes for granted that the grandparent of a grid column is a GridNode, because
                // the result of the `as` cast is used without a null check.
                case "UseInExport":
                    return Parent is GridColumnsNode &&
                        (Parent.Parent as GridNode).ReportType == ReportTypes.Excel2019;

                // Aggregation is shown only for numeric attributes inside a grid.
                case "IncludeAggregation":
                    if (!(Parent is GridColumnsNode))
                    {
                        return false;
                    }
                    var aggregationAtt = Attribute?.GetKBObject(Model) as Jalnora.Genexus.Common.Objects.Attribute;
                    return aggregationAtt?.Type == eDBType.NUMERIC;

                case "AllowRuntimeColumnSelection":
                    return Parent is GridColumnsNode &&
                        (Parent.Parent as GridNode).AllowRuntimeColumnSelection;

                // Needs runtime column selection to be on both for the grid and for this column.
                case "SelectedByDefault":
                    return Parent is GridColumnsNode &&
                        (Parent.Parent as GridNode).AllowRuntimeColumnSelection &&
                        AllowRuntimeColumnSelection;

                // Breakpoint visibility applies only to grid columns on a form whose root
                // WebFormNode uses the Responsive generator.
                case "ShowInExtraSmall":
                case "ShowInSmall":
                case "ShowInMedium":
                case "ShowInLarge":
                    return Parent is GridColumnsNode &&
                        (GetForm().RootNode as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive;

                // Gives the property name and this node's type name in the message.
                default:
                    throw new WebPanelDesignerException(string.Format(MessageConstants.MissingGeneratorProperties, propertyName, GetType().FullName));
            }
        }
        #endregion

        // Returns true only when the reference is not null and resolves to an attribute of BITMAP
        // type. Any other kind of object gives false.
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool IsImageAttribute(KBObjectReference kbObjectReference, KBModel model)
        {
            if (kbObjectReference != null)
            {
                bool isImg = kbObjectReference.GetKBObject(model) is Jalnora.Genexus.Common.Objects.Attribute att && att.Type == eDBType.BITMAP;
                return isImg;
            }
            return false;
        }

        // Builds a text block named "TextBlock_att_" followed by InternalName. A null
        // DescriptionTheme is passed as an empty class string.
        public string GenerateWebDescription
        {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(string.Format("TextBlock_att_{0}", InternalName), DescriptionTheme != null ? DescriptionTheme.ToString() : string.Empty, Description);
            }
        }

        #region private methods for getting canvas control properties
        // Builds the custom properties for an attribute outside a grid. Dictionary.Add throws on a
        // duplicate key, so ControlInfoPropertiesHelper must not add any key that is added after
        // it.
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private Dictionary<string, object> GetPropertiesForAttributesSectionAttribute()
        {
            Dictionary<string, object> dict = new Dictionary<string, object>();

            // Stores the position of Format in the array from Enum.GetValues, which is sorted by
            // value, and not the enum's value itself. For example, the member with the lowest
            // value gives 0, and a Format that is not a defined member gives -1.
            dict.Add("GxFormat", Array.IndexOf(Enum.GetValues(typeof(Format_Enum)), Format));
            // Theme is turned into a string here with no null check, so Theme must be set whenever
            // a ControlInfo child exists.
            if (SelectSingleElement("ControlInfo") is ControlInfoNode cin)
            {
                ControlInfoPropertiesHelper.ControlInfoProperties(cin, dict, Theme.ToString());
            }

            dict.Add("AutoResize", AutoResize);
            // The tooltip goes through ParseQuotesInText before it is stored as the HTML title.
            if (!string.IsNullOrEmpty(Tooltip))
            {
                dict.Add("title", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.ParseQuotesInText(Tooltip));
            }
            if (!string.IsNullOrEmpty(AlternateText))
            {
                dict.Add("alt", AlternateText);
            }
            // Explicit sizes are written only when AutoResize is off and a value is given. An
            // empty Width or Height is left out.
            if (!AutoResize && !string.IsNullOrEmpty(Width))
            {
                dict.Add("GxWidth", Width);
            }
            if (!AutoResize && !string.IsNullOrEmpty(Height))
            {
                dict.Add("GxHeight", Height);
            }

            // The blob display mode is written only for BINARY attributes, the same rule that
            // shows the Display property.
            var att = Attribute?.GetKBObject(Model) as Jalnora.Genexus.Common.Objects.Attribute;
            if (att?.Type == eDBType.BINARY)
            {
                dict.Add("PROP_BLOB_DISPLAY", Display);
            }

            return dict;
        }

        // Grid-column version of the builder. It uses the column key names ColAutoResize and
        // ColWidth, keeps the plain Height key, and adds GxFormat after the ControlInfo properties
        // rather than before them.
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private Dictionary<string, object> GetPropertiesForGridAttribute()
        {

            Dictionary<string, object> dict = new Dictionary<string, object>();

            dict.Add("ReturnOnClick", ReturnOnClick);
            // A column that returns on click is always marked read-only.
            if (ReturnOnClick == true)
            {
                dict.Add("ColReadOnly", true);
            }

            if (SelectSingleElement("ControlInfo") is ControlInfoNode cin)
            {
                ControlInfoPropertiesHelper.ControlInfoProperties(cin, dict, Theme.ToString());
            }

            dict.Add("ColAutoResize", AutoResize);
            if (!string.IsNullOrEmpty(Tooltip))
            {
                dict.Add("title", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.ParseQuotesInText(Tooltip));
            }
            if (!string.IsNullOrEmpty(AlternateText))
            {
                dict.Add("alt", AlternateText);
            }
            if (!AutoResize && !string.IsNullOrEmpty(Width))
            {
                dict.Add("ColWidth", Width);
            }
            if (!AutoResize && !string.IsNullOrEmpty(Height))
            {
                dict.Add("Height", Height);
            }

            dict.Add("GxFormat", Array.IndexOf(Enum.GetValues(typeof(Format_Enum)), Format));

            var att = Attribute?.GetKBObject(Model) as Jalnora.Genexus.Common.Objects.Attribute;
            if (att?.Type == eDBType.BINARY)
            {
                dict.Add("PROP_BLOB_DISPLAY", Display);
            }

            return dict;
        }
        #endregion

        #region IWebFormGenerator Members

        // Gives a grid column when the parent is a GridColumnsNode, and otherwise gives an
        // optional left text block, then the attribute, then an optional right text block, in that
        // order.
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder builder = new StringBuilder();

            Dictionary<string, object> customProperties;
            if (Parent is GridColumnsNode)
            {
                customProperties = this.GetPropertiesForGridAttribute();
                // Set through the indexer and not with Add, so this value replaces any ColumnClass
                // that the helper already put in. The class list is joined with single spaces. The
                // flag passed in is true only when ordering on the column title should be
                // generated and the designer setting ForceUseOfSorter is on.
                customProperties["ColumnClass"] = string.Join(" ", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetHTMLColumnClasses(ShouldGenerateOrderOnColumnTitle() && ((FormDesignerPart)GetForm()).GetSettingsProperties<WebPanelDesignerSettings>().ForceUseOfSorter));
                // Attribute is dereferenced here without a check, so a node being generated must
                // have an attribute reference.
                builder.Append(Jalnora.Genexus.Common.Helpers.WebForm.GridAttribute(Attribute.GetName(GetForm().Model), Theme != null ? Theme.ToString() : string.Empty,
                 Description, Visible, null, customProperties));
            }
            else
            {
                // Despite its name, this variable holds the attribute's name, and that name is
                // what gets passed to the attribute control.
                string tableHeaderStyle = Attribute.GetName(GetForm().Model);
                customProperties = this.GetPropertiesForAttributesSectionAttribute();
                if (!string.IsNullOrEmpty(LeftText))
                {
                    builder.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(string.Format("{0}_att_LeftText", InternalName),
                                LeftTextTheme != null ? LeftTextTheme.ToString() : string.Empty, LeftText));
                }
                builder.Append(Jalnora.Genexus.Common.Helpers.WebForm.Attribute(tableHeaderStyle, Theme != null ? Theme.ToString() : string.Empty, null, customProperties));
                // The right text block is written after the attribute, so it appears after it in
                // the markup.
                if (!string.IsNullOrEmpty(RightText))
                {
                    builder.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(string.Format("{0}_att_RightText", InternalName),
                        RightTextTheme != null ? RightTextTheme.ToString() : string.Empty, RightText));
                }
            }

            return builder.ToString();
        }

        #endregion
    }
}
