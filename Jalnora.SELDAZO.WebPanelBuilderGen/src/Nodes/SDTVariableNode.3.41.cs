/*
 * Describes a designer node bound to one field of an SDT variable and renders it as markup, either
 * for the classic web form or for the abstract web form, chosen by which generator method the
 * caller invokes. Each renderer first checks whether the node sits directly in a GridColumnsNode
 * and then builds either grid-column or attribute-section output. A shared builder fills a
 * property dictionary (keys, sizes, control info), and a flavor-specific method then adds to it
 * before the markup helper receives it. The field's SDT is found by resolving the SDT reference
 * against the model and indexing its items with FieldSpecifier. Default theme helpers pick class
 * names from the item's type and from where the node sits in the tree.
 */
using System;
using System.Collections.Generic;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using System.Text;
using System.Linq;
using System.ComponentModel;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.Common.PackageReference.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Encapsulated;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.UDMAddIn.CodeGenerator;
using Jalnora.SELDAZO.Common.Exceptions;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Common;
using SELDAZO.Packages.Editors.UI.Properties;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The Label and RequiredTextBlock name patterns here match the names GenerateWebDescription
    // builds by hand with string.Format, and LeftText/RightText match GetWebForm, so renaming a
    // pattern means changing those strings as well.
    [NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
    [ControlDef("Variable", ControlType_Enum.Edit, ControlVisibilityType_Enum.Web, "SDTVar_{InternalName}", true)]
    [VariableDef("GridKeySDT", VariableVisibilityType_Enum.Web, "GridKey_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Web, "S_{InternalName}", true)] //Grid selection variable
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Web, "SelectionSummary_{InternalName}", true)] // Grid selection summary variable
    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Web, "IsVisibleSDTVar_{InternalName}", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.Edit, ControlVisibilityType_Enum.Web, "{InternalName}_var_ContextHelpImage", true)]
    [ControlDef("Label", ControlType_Enum.Edit, ControlVisibilityType_Enum.Web, "TextBlock_var_{InternalName}", true)]
    [ControlDef("LeftText", ControlType_Enum.Edit, ControlVisibilityType_Enum.Web, "{InternalName}_var_LeftText", true)]
    [ControlDef("RightText", ControlType_Enum.Edit, ControlVisibilityType_Enum.Web, "{InternalName}_var_RightText", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.Edit, ControlVisibilityType_Enum.Web, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("TableContainer", ControlType_Enum.Edit, ControlVisibilityType_Enum.Web, "Table_Container_{InternalName}", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.Edit, ControlVisibilityType_Enum.Web, "{InternalName}_ColumnsFilterSection", true)]
    [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Edit, ControlVisibilityType_Enum.Web, "RunTimeSelector_TextBlock_{InternalName}", true)]
    public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses
    {
        #region Default values

        #region Default theme values

        // Expects SDT to resolve to an SDT that has an item under FieldSpecifier. The checks run
        // in order: a DATE item gets dateTheme even when its control is a CheckBox, a DATE_TIME
        // item gets dateTimeTheme, and a radio or checkbox control gets checkBoxTheme. Only these
        // three cases wrap the name in a ClassType; otherwise the plain defaultTheme string is
        // returned, which is why the return type is object.
        internal object GetDefaultThemeForItem(KBModel model, string defaultTheme, string dateTheme, string dateTimeTheme, string checkBoxTheme)
        {
            SDTItem currentItem = (SDTItem)this.GetSDTFromReference(SDT).SDTItems[this.FieldSpecifier];
            if (currentItem.Type == eDBType.DATE)
                return new ClassType(model, dateTheme);
            if (currentItem.Type == eDBType.DATE_TIME)
                return new ClassType(model, dateTimeTheme);
            if (IsControlInfo(LanviRaControlType_Enum.RadioButton) || IsControlInfo(LanviRaControlType_Enum.CheckBox))
                return new ClassType(model, checkBoxTheme);

            return defaultTheme;
        }

        // Expects Instance.Root to be a WebFormNode. The abstract generator always gets "Label".
        // Otherwise the placement picks the base name (filters, an attributes node under a grid or
        // multiple selection, or a plain attribute section), and "_Block" is added when
        // DescriptionLayout is "Top". For example, inside filters with Top layout the result is
        // TextBlock_FilterDesc_Block.
        private ClassType GetDefaultDescriptionThemeValue()
        {
            AttributesNode rootNode = this.GetParent<AttributesNode>();
            KBModel model = (KBModel)Instance.Model;

            if ((Instance.Root as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Abstract)
            {
                return new ClassType(model, "Label");
            }
            if(IsInsideParentType<FiltersNode>())
            {
                return new ClassType(model, $"TextBlock_FilterDesc{(DescriptionLayout.Equals("Top") ? "_Block" : "")}"); // Filters
            }
            if(rootNode != null && (rootNode.GetParent() is BaseGridNode || rootNode.GetParent() is MultipleSelectionNode))
            {
                return new ClassType(model, $"TextBlock_BoxTitle{(DescriptionLayout.Equals("Top") ? "_Block" : "")}"); // simple grid
            }
            return new ClassType(model, $"TextBlock_TrnAttDesc{(DescriptionLayout.Equals("Top") ? "_Block" : "")}");
        }

        #endregion //Default Theme values
        #endregion //Default values

        #region Web Form

        public string GenerateWebDescription
        {
            get
            {
                // Joins the label control name, its theme, the description and, only for an
                // editable required field, the required control name, its theme and the symbol,
                // with no separators. With InternalName "Total", Description "Total", no themes,
                // Required true, Readonly false and symbol "*", the result is
                // TextBlock_var_TotalTotalTextBlock_var_Required_Total*.
                return string.Format("TextBlock_var_{0}", this.InternalName) + (DescriptionTheme != null ? DescriptionTheme.ToString() : string.Empty) + Description + (!Readonly && Required ? string.Format("TextBlock_var_Required_{0}", this.InternalName) + (RequiredSymbolTheme != null ? RequiredSymbolTheme.ToString() : string.Empty) + RequiredSymbol : string.Empty);
            }
        }

        /// <summary>
        /// Returns Web Form
        /// </summary>
        public string GetWebForm(WebFormPart webFormPart)
        {
            if (Parent is GridColumnsNode)
            {
                Dictionary<string, object> properties;
                string themeStr;
                // The base properties have to be built before AppendWebFormSpecificProperties.
                // That method adds "title" with Add, which throws if the key is already there, for
                // example from ControlInfo properties.
                GetPropertiesForGridVariable(out properties, out themeStr);
                AppendWebFormSpecificProperties(properties);

                // In a grid the required marker goes into the column title text, so "Amount"
                // becomes "Amount *" when the field is editable and required. Visibility is passed
                // as an argument, not as a property.
                return Jalnora.Genexus.Common.Helpers.WebForm.GridVariable(GetVariableSDT(),
                                                    themeStr,
                                                    Description + (!Readonly && Required ? " *" : ""),
                                                    Visible,
                                                    null, // no control info needed in a grid
                                                    properties);
            }
            else
            {
                StringBuilder sb = new StringBuilder();
                Dictionary<string, object> properties;
                string themeStr;
                GetPropertiesForAttributesSectionVariable(out properties, out themeStr);
                AppendWebFormSpecificProperties(properties);

                // Left and right texts are emitted only when they are non-empty, as a control name
                // plus theme plus text placed before and after the variable markup.
                if (!string.IsNullOrEmpty(LeftText)) sb.Append(string.Format("{0}_var_LeftText", this.InternalName) + (LeftTextTheme != null ? LeftTextTheme.ToString() : string.Empty) + LeftText);

                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(GetVariableSDT(),
                                           themeStr,
                                           null, // no controlinfo needed in HTML
                                           properties));

                if (!string.IsNullOrEmpty(RightText)) sb.Append(string.Format("{0}_var_RightText", this.InternalName) + (RightTextTheme != null ? RightTextTheme.ToString() : string.Empty) + RightText);
                return sb.ToString();
            }
        }

        private void AppendWebFormSpecificProperties(Dictionary<string, object> properties)
        {
            // An invite message and a line limit only matter for editable fields, so both are
            // skipped when Readonly. The indexer overwrites any value that is already present.
            if(!Readonly && !String.IsNullOrEmpty(this.InviteMessage))
                properties["invitemsg"] = WebLayoutHelper.ParseQuotesInText(this.InviteMessage);

            if (!Readonly && MaxNumbersOfLines > 0)
                properties["MaxTextNumberLines"] = MaxNumbersOfLines;

            if (!String.IsNullOrEmpty(this.Tooltip))
                properties.Add("title", WebLayoutHelper.ParseQuotesInText(this.Tooltip));
        }

        // Width and height are sent only when AutoResize is off. The format enum is turned into
        // text through its TypeConverter. Properties from a ControlInfo child are merged into the
        // same dictionary last, so they can overwrite the earlier keys.
        private void GetPropertiesForAttributesSectionVariable(out Dictionary<string, object> properties, out string themeStr)
        {
            properties = new Dictionary<string, object>();

            properties.Add("ReadOnly", Readonly);
            properties.Add("AutoResize", this.AutoResize);

            properties.Add("FieldSpecifier", this.FieldSpecifier);
            properties.Add("ControlName", this.ControlName("Variable"));

            if (!AutoResize)
            {
                if (!string.IsNullOrEmpty(Width)) properties.Add("GxWidth", this.Width);
                if (!string.IsNullOrEmpty(Height)) properties.Add("GxHeight", this.Height);
            }

            properties.Add("GxFormat", TypeDescriptor.GetConverter(typeof(Format_Enum)).ConvertToString(this.Format));

            ControlInfoNode controlInfo;
            if ((controlInfo = this.GetChildByType("ControlInfo") as ControlInfoNode) != null) controlInfo.GetControlInfoProperties(properties);

            themeStr = Theme != null ? Theme.ToString() : string.Empty;
        }

        // Unlike the attribute-section version, it uses Col-prefixed keys (except Height), takes
        // GetFieldSpecifier() instead of the FieldSpecifier property, and adds ReturnOnClick.
        private void GetPropertiesForGridVariable(out Dictionary<string, object> properties, out string themeStr)
        {
            properties = new Dictionary<string, object>();

            properties.Add("ColReadOnly", Readonly);
            properties.Add("ColAutoResize", this.AutoResize);

            properties.Add("FieldSpecifier", GetFieldSpecifier());
            properties.Add("ControlName", this.ControlName("Variable"));

            if (!AutoResize)
            {
                if (!string.IsNullOrEmpty(Width)) properties.Add("ColWidth", this.Width);
                if (!string.IsNullOrEmpty(Height)) properties.Add("Height", this.Height);
            }

            themeStr = Theme != null ? Theme.ToString() : string.Empty;
            properties.Add("ReturnOnClick", this.ReturnOnClick);

            //ControlInfo
            ControlInfoNode controlInfo;
            if ((controlInfo = this.GetChildByType("ControlInfo") as ControlInfoNode) != null) controlInfo.GetControlInfoProperties(properties);
        }

        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            return Parent is GridColumnsNode ? GetAbstractWebFormForGrid() : GetAbstractWebFormForAttributesSection();
        }

        // The required class is appended even when the field is read-only, unlike the classic
        // form, which checks !Readonly. With theme "Attribute" the result is "Attribute
        // Attribute_Required"; with no theme it is " Attribute_Required".
        private string GetAbstractWebFormForAttributesSection()
        {
            Dictionary<string, object> properties;
            string themeStr, label = Description;
            GetPropertiesForAttributesSectionVariable(out properties, out themeStr);
            AppendAbstractSpecificProperties(properties);
            
            if(Required)
                themeStr += " Attribute_Required";

            return WebLayoutHelper.Variable(GetVariableSDT(), themeStr, label, null, properties);
        }

        // The abstract form uses the key "inviteMessage" and passes the message without
        // ParseQuotesInText, while the classic form uses "invitemsg" with quotes parsed.
        private void AppendAbstractSpecificProperties(Dictionary<string, object> properties)
        {
            if (!Readonly && !String.IsNullOrEmpty(this.InviteMessage))
                properties["inviteMessage"] = this.InviteMessage;

            if (!Readonly && MaxNumbersOfLines > 0)
                properties["MaxTextNumberLines"] = MaxNumbersOfLines;

            // The control's own label is turned off when there is no description or when
            // WebFormHelper reports that a separate description is generated.
            if (String.IsNullOrEmpty(this.Description) || WebFormHelper.ShouldGenerateSeparateDescription(this))
                properties["labelPosition"] = "None";

            if (!String.IsNullOrEmpty(this.Tooltip))
                properties.Add("title", WebLayoutHelper.ParseQuotesInText(this.Tooltip));

            if (!String.IsNullOrEmpty(this.AlternateText))
                properties["alt"] = WebLayoutHelper.ParseQuotesInText(this.AlternateText);
        }

        private string GetAbstractWebFormForGrid()
        {
            Dictionary<string, object> properties;
            string themeStr;

            GetPropertiesForGridVariable(out properties, out themeStr);
            // Expects a GridNode ancestor. The responsive classes are trimmed and then given a
            // single leading space, so "  hidden-xs " becomes " hidden-xs".
            properties["ColumnClass"] = " " + WebLayoutHelper.GetResponsiveColumnClasses(this.GetParent<GridNode>().GetColumnsNodeFor(this), false, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge).Trim();
            properties["ColVisible"] = Visible;
            if (!Readonly && !string.IsNullOrEmpty(this.InviteMessage)) properties["invitemsg"] = WebLayoutHelper.ParseQuotesInText(this.InviteMessage);
            if (!string.IsNullOrEmpty(this.Tooltip)) properties.Add("title", WebLayoutHelper.ParseQuotesInText(this.Tooltip));
            if (!string.IsNullOrEmpty(this.AlternateText)) properties["alt"] = WebLayoutHelper.ParseQuotesInText(this.AlternateText);
            
            return WebLayoutHelper.SimpleGridVariable(GetVariableSDT(),
                                                       themeStr,
                                                       Description + (!Readonly && Required ? " *" : ""),
                                                       null, // no control info needed in a grid
                                                       properties);
        }

        #endregion //Web Form

        #region Variable methods
        // Does the same SDT item lookup as GetDefaultThemeForItem, with the same precondition, and
        // hands the item to WebFormHelper to shape the variable.
        public void DefineVariableBasedOnSDTITem(Variable var)
        {
            SDTItem sdtItem = (SDTItem)this.GetSDTFromReference(SDT).SDTItems[this.FieldSpecifier];
            WebFormHelper.DefineVariableBasedOnSDTITem(var, sdtItem);
        }

        public IEnumerable<FormVariable> GetVariables(VariablesPart varParts)
        {
            // Being an iterator with only yield break, it returns an empty sequence, so this node
            // adds no FormVariable through this method.
            yield break;
        }

        /// <summary>
        /// Determines whether the SDTVariableNode needs an IsVisible variable.
        /// </summary>
        private bool NeedsIsVisibleVariable()
        {
            // True only when the nearest GridNode ancestor exists, is SDT-based, and reports that
            // it needs an IsVisibleSDTVariable. A missing or non-SDT grid gives false.
            GridNode gridParent = GetParent<GridNode>();
            if (gridParent == null) return false;
            if (!gridParent.IsSDTBased) return false;

            return gridParent.ContainsVariableNeeded<IsVisibleSDTVariable>();
        }

        #endregion //Variable methods;

        #region Column filters

        // Resolves through the ColumnsFilterSection control definition declared on the class.
        public string GetColumnFiltersSectionControlName()
        {
            return this.ControlName("ColumnsFilterSection");
        }

        #endregion

        #region IGridSDTVariableNode Members

        public BaseGridNode GetBaseGridNodeIfInsideGrid()
        {
            // Being nested under a grid is not enough: the grid is returned only if it lists this
            // node in GridSDTVariables, and null is returned otherwise.
            BaseGridNode grid = GetParent<BaseGridNode>();
            if (grid != null && grid.GridSDTVariables.Contains(this)) return grid;

            return null;
        }

        #endregion

        #region SDT

        public SDT GetSDTFromReference(KBObjectReference objref)
        {
            // A null reference and a reference that resolves to something other than an SDT both
            // give null, so callers that index SDTItems need the reference to be valid.
            if (objref != null)
            {
                KBObject obj = objref.Resolve(Instance.Model);
                if (obj != null && obj is SDT) return (SDT)obj;
            }
            return null;
        }

        public string GetVariableSDT()
        {
            // When no SDT source node can be found, the error message is built from Field.
            // Otherwise the work goes to the overload that takes the source node.
            BaseDesignerNode sdtNode = this.FindSDTSourceNode();
            if (sdtNode == null)
                throw new WebPanelDesignerException(string.Format(Resources.SDTNotFoundForField, Field));

            return GetVariableSDT(sdtNode);
        }

        #endregion
    }
}
