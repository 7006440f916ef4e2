/*
 * Turns one field of an SDT into web-form markup for a designer node, in two forms: GetWebForm
 * builds classic markup and GetAbstractWebForm builds abstract layout markup. Each form branches
 * on whether the node sits directly under a GridColumnsNode (a grid column) or elsewhere (an
 * attribute section). In each branch a property dictionary is first filled by
 * GetPropertiesForGridVariable or GetPropertiesForAttributesSectionVariable and then extended by a
 * form-specific appender before the helper renders it. Default theme choices depend on the SDT
 * item's type and on the node's position in the tree. The node also offers an IsVisible variable
 * when its grid allows run-time column selection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Extensions;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.SkipRules;
using Jalnora.SELDAZO.WebPanelBuilderGen.SkipRules.Web;
using Jalnora.SELDAZO.WebPanelBuilderGen.TypeRules;
using Jalnora.SELDAZO.WebPanelBuilderGen.VariablesFormatEditors;
using Artech.Udm.Framework;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common.Attributes;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects.Properties;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    #region SDTVariableNode node definition

    // The RequiredTextBlock, Label, LeftText and RightText templates produce the same names that
    // GenerateWebDescription and GetWebForm build with string.Format, so renaming one side means
    // renaming the other. For example, InternalName "Amount" gives "TextBlock_var_Amount" in both
    // places.
    [NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT"
                     , typeof(LanviRa.Resources.Icons),
                     InternalNameVisible = false,
                     InternalNameDescription = "Name",
                     CaptionProperties = "SDT:Field"
        )]


    [ControlDef("ContextHelpImage", ControlType_Enum.Attribute,
        ControlVisibilityType_Enum.All, "{InternalName}_var_ContextHelpImage", true)]

    [ControlDef("TableContainer", ControlType_Enum.Attribute,
    ControlVisibilityType_Enum.All, "Table_Container_{InternalName}", true)]

    [ControlDef("RequiredTextBlock", ControlType_Enum.Attribute,
    ControlVisibilityType_Enum.All, "TextBlock_var_Required_{InternalName}", true)]

    [ControlDef("ColumnsFilterSection", ControlType_Enum.Attribute,
       ControlVisibilityType_Enum.All, "{InternalName}_ColumnsFilterSection", true)]

    [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Attribute,
       ControlVisibilityType_Enum.All, "RunTimeSelector_TextBlock_{InternalName}", true)]

    [ControlDef("RightText", ControlType_Enum.Attribute,
       ControlVisibilityType_Enum.All, "{InternalName}_var_RightText", true)]

    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.All,
        "IsVisibleSDTVar_{InternalName}", true)]

    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.All,
        "S_{InternalName}", true)]    

    [VariableDef("GridKeySDT", VariableVisibilityType_Enum.All,
        "GridKey_{InternalName}", true)]

    [ControlDef("Label", ControlType_Enum.Attribute,
        ControlVisibilityType_Enum.All, "TextBlock_var_{InternalName}", true)]

    [ControlDef("LeftText", ControlType_Enum.Attribute,
       ControlVisibilityType_Enum.All, "{InternalName}_var_LeftText", true)]   

    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.All,
        "SelectionSummary_{InternalName}", true)]

    [ControlDef("Variable", ControlType_Enum.Attribute,
        ControlVisibilityType_Enum.All, "SDTVar_{InternalName}", true)]

    public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator,
                                            INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator,
                                            IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses
    {
        #region Private methods

        #region GetDefaultThemeForItem

      
        // Resolves the SDT item named by FieldSpecifier and picks a theme by checking, in this
        // order: DATE, DATETIME, ComboBox control, CheckBox control. Both control cases return
        // checkBoxTheme. Anything else returns defaultTheme as a plain string rather than a
        // ClassType, which is why the return type is object. SDT must resolve to an SDT, because
        // GetSDTFromReference returns null otherwise and get is then called on it.
        internal object GetDefaultThemeForItem(KBModel model, string defaultTheme, string dateTheme, string dateTimeTheme, string checkBoxTheme)
        {
            SDTItem sdtItem = (SDTItem)this.GetSDTFromReference(this.SDT).get(this.FieldSpecifier);

            if (sdtItem.Type == eDBType.DATE)
                return new ClassType(model, dateTheme);

            if (sdtItem.Type == eDBType.DATETIME)
                return new ClassType(model, dateTimeTheme);

            if (IsControlInfo(LanviRaControlType_Enum.ComboBox))
                return new ClassType(model, checkBoxTheme);

            if (!IsControlInfo(LanviRaControlType_Enum.CheckBox))
                return defaultTheme;

            return new ClassType(model, checkBoxTheme);
        }

        #endregion

        #region GetDefaultDescriptionThemeValue

       
        // The abstract generator check comes first, so abstract forms always get "Label" wherever
        // the node sits. Otherwise the prefix depends on location and gains "_Block" when
        // DescriptionLayout is "Top". For example, a top-layout node inside filters gets
        // "TextBlock_FilterDesc_Block".
        private ClassType GetDefaultDescriptionThemeValue()
        {
            if (this.Model.GetWebFormGenerator() == WebFormGenerators_Enum.Abstract)
                return new ClassType(this.Model, "Label");

            if (base.IsInsideParentType<FiltersNode>())
                return new ClassType(this.Model, string.Format("TextBlock_FilterDesc{0}", (this.DescriptionLayout == "Top") ? "_Block" : ""));

            AttributesNode attributesNode = base.GetParent<AttributesNode>();

            // Only the direct parent of the enclosing AttributesNode is tested, so an attributes
            // section nested deeper under a grid or multiple selection falls through to the
            // TrnAttDesc theme.
            if (attributesNode != null && (attributesNode.GetParent() is BaseGridNode || attributesNode.GetParent() is MultipleSelectionNode))
                return new ClassType(this.Model, string.Format("TextBlock_BoxTitle{0}", (this.DescriptionLayout == "Top") ? "_Block" : ""));

            return new ClassType(this.Model, string.Format("TextBlock_TrnAttDesc{0}", (this.DescriptionLayout == "Top") ? "_Block" : ""));
            
        }
        #endregion

        #endregion

        #region IWebFormGenerator Members

        #region GenerateWebDescription
        // Builds the label text block and, only when the variable is editable and required,
        // appends the required-symbol text block after it. Null themes become empty class strings.
        public string GenerateWebDescription
        {
            get
            {
                string reqTextBlock = string.Empty;
                if (!this.Readonly && this.Required)
                    reqTextBlock = Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(string.Format("TextBlock_var_Required_{0}", this.InternalName),
                    this.RequiredSymbolTheme != null ? this.RequiredSymbolTheme.ToString() : string.Empty, this.RequiredSymbol);

                return Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(string.Format("TextBlock_var_{0}", this.InternalName),
                    this.DescriptionTheme != null ? this.DescriptionTheme.ToString() : string.Empty, this.Description) + reqTextBlock;
            }
        }
        #endregion

        #region GetWebForm
     
        // Grid columns render as one grid variable whose title carries " *" when editable and
        // required, so "Amount" becomes "Amount *". Other positions concatenate the optional left
        // text, the variable, then the optional right text. A text block is emitted only when its
        // text is non-empty.
        public string GetWebForm(WebFormPart webFormPart)
        {

            if (this.GetParent() is GridColumnsNode)
            {
                Dictionary<string, object> properties;
                string themeStr;

                GetPropertiesForGridVariable(out properties, out themeStr);
                // Runs after the base properties and ControlInfo entries, so its indexer
                // assignments overwrite any earlier invitemsg or MaxTextNumberLines value.
                AppendWebFormSpecificProperties(properties);

                return Jalnora.Genexus.Common.Helpers.WebForm.GridVariable(GetVariableSDT(), themeStr, this.Description + 
                    (!this.Readonly && this.Required  ? " *" : ""),
                                                           this.Visible,
                                                           properties: properties);
            }
            else
            {
                StringBuilder stb = new StringBuilder();

                Dictionary<string, object> properties;
                string themeStr;

                GetPropertiesForAttributesSectionVariable(out properties, out themeStr);
                AppendWebFormSpecificProperties(properties);

                if (!string.IsNullOrEmpty(this.LeftText))                
                    stb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(string.Format("{0}_var_LeftText", this.InternalName), this.LeftTextTheme != null ? this.LeftTextTheme.ToString() : string.Empty, this.LeftText));

                stb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(GetVariableSDT(), themeStr, null, properties));

                if (!string.IsNullOrEmpty(this.RightText))
                    stb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(string.Format("{0}_var_RightText", this.InternalName), this.RightTextTheme != null ? this.RightTextTheme.ToString() : string.Empty, this.RightText));

                return stb.ToString();
            }
        }
        #endregion

        #region AppendWebFormSpecificProperties
      
        // Invite message and line limit apply only to editable variables, while the tooltip
        // applies always. Because title uses Add, an existing "title" key makes Dictionary.Add
        // throw ArgumentException, unlike the indexer assignments above it.
        private void AppendWebFormSpecificProperties(Dictionary<string, object> properties)
        {
            if (!this.Readonly && !string.IsNullOrEmpty(this.InviteMessage))
                properties["invitemsg"] = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.ParseQuotesInText(this.InviteMessage);

            if (!this.Readonly && this.MaxNumbersOfLines > 0)
                properties["MaxTextNumberLines"] = this.MaxNumbersOfLines;

            if (!string.IsNullOrEmpty(this.Tooltip))
                properties.Add("title", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.ParseQuotesInText(this.Tooltip));
        }
        #endregion

        #region GetPropertiesForAttributesSectionVariable
        // Width and height are sent only when AutoResize is off and the value is non-empty, so
        // auto-resized controls never carry a fixed size. Format is turned into its string form
        // through the Format_Enum type converter. The ControlInfo child, if present, merges its
        // own entries into the same dictionary after the base keys.
        private void GetPropertiesForAttributesSectionVariable(out Dictionary<string, object> properties,
            out string themeStr)
        {
            properties = new Dictionary<string, object>();

            properties.Add("ReadOnly", this.Readonly);

            properties.Add("AutoResize", this.AutoResize);

            properties.Add("FieldSpecifier", base.FieldSpecifier);

            properties.Add("ControlName", this.GetControlName("Variable"));

            if (!this.AutoResize)
            {
                if (!string.IsNullOrEmpty(this.Width))
                    properties.Add("GxWidth", this.Width);

                if (!string.IsNullOrEmpty(this.Height))
                    properties.Add("GxHeight", this.Height);
            }

            properties.Add("GxFormat", TypeDescriptor.GetConverter(typeof(Format_Enum)).ConvertToString(this.Format));

            ControlInfoNode controlInfo;
            if ((controlInfo = this.GetChildNode("ControlInfo") as ControlInfoNode) != null)
                controlInfo.GetControlInfoProperties(properties);

            themeStr = this.Theme != null ? this.Theme.ToString() : string.Empty;
        }
        #endregion

        #region GetPropertiesForGridVariable
        // Same data as the attribute-section builder, but under grid column keys: ColReadOnly,
        // ColAutoResize and ColWidth, while height stays "Height". It also adds ReturnOnClick.
        // ControlInfo entries are again merged in last.
        private void GetPropertiesForGridVariable(out Dictionary<string, object> properties,
           out string themeStr)
        {
            properties = new Dictionary<string, object>();

            properties.Add("ColReadOnly", this.Readonly);

            properties.Add("ColAutoResize", this.AutoResize);

            properties.Add("FieldSpecifier", base.GetFieldSpecifier());

            properties.Add("ControlName", this.GetControlName("Variable"));

            if (!this.AutoResize)
            {
                if (!string.IsNullOrEmpty(this.Width))
                    properties.Add("ColWidth", this.Width);

                if (!string.IsNullOrEmpty(this.Height))
                    properties.Add("Height", this.Height);
            }

            themeStr = this.Theme != null ? this.Theme.ToString() : string.Empty;

            properties.Add("ReturnOnClick", this.ReturnOnClick);

            ControlInfoNode controlInfo;
            if ((controlInfo = this.GetChildNode("ControlInfo") as ControlInfoNode) != null)
                controlInfo.GetControlInfoProperties(properties);
        }
        #endregion

        #endregion

        #region IAbstractWebFormGenerator Members

        // Uses the same parent test as GetWebForm, so a node moved out of GridColumnsNode switches
        // between the grid and attribute layouts.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            if (this.GetParent() is GridColumnsNode)
                return GetAbstractWebFormForGrid();
            else
                return GetAbstractWebFormForAttributesSection();
        }
        #region GetAbstractWebFormForAttributesSection
       
        // The required class is appended whenever Required is set, even for read-only variables,
        // unlike the " *" title marker. For example, theme "Attribute" becomes "Attribute
        // Attribute_Required". The description is passed to the helper unchanged.
        private string GetAbstractWebFormForAttributesSection()
        {
            Dictionary<string, object> properties;
            string themeStr;
            GetPropertiesForAttributesSectionVariable(out properties, out themeStr);

            AppendAbstractSpecificProperties(properties);

            string defn = themeStr;
            if (this.Required)
                defn = defn + " Attribute_Required";
            string descn = this.Description;

            return WebLayoutHelper.Variable(GetVariableSDT(), defn, descn, null, properties);
          
        }
      
        // Uses abstract key names ("inviteMessage" rather than "invitemsg"). It sets labelPosition
        // to "None" when there is no description or when WebFormHelper decides the description is
        // rendered separately, which stops a second label being drawn. Alternate text goes into
        // "alt" with quotes processed.
        private void AppendAbstractSpecificProperties(Dictionary<string, object> properties)
        {
            if (!this.Readonly && !string.IsNullOrEmpty(this.InviteMessage))
                properties["inviteMessage"] = this.InviteMessage;

            if (!this.Readonly && this.MaxNumbersOfLines > 0)
                properties["MaxTextNumberLines"] = this.MaxNumbersOfLines;

            if (string.IsNullOrEmpty(this.Description) || WebFormHelper.ShouldGenerateSeparateDescription(this))
                properties["labelPosition"] = "None";

            if (!string.IsNullOrEmpty(this.Tooltip))
                properties.Add("title", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.ParseQuotesInText(this.Tooltip));

            if (!string.IsNullOrEmpty(this.AlternateText))
                properties["alt"] = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.ParseQuotesInText(this.AlternateText);
        }
        #endregion

        #region GetAbstractWebFormForGrid
      
        // Requires an enclosing GridNode, because its column index feeds the responsive class
        // list. The classes are joined with spaces into ColumnClass, following the four ShowIn
        // size flags. ColVisible is set here because, unlike GetWebForm, this branch does not pass
        // Visible separately.
        private string GetAbstractWebFormForGrid()
        {
            Dictionary<string, object> properties;
            string themeStr;

            GetPropertiesForGridVariable(out properties, out themeStr);

            properties["ColumnClass"] = string.Join(" ", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClasses(base.GetParent<GridNode>().GetColumnIndex(this),
                false, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge).ToArray());

            properties["ColVisible"] = this.Visible;

            if (!this.Readonly && !string.IsNullOrEmpty(this.InviteMessage))
                properties["invitemsg"] = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.ParseQuotesInText(this.InviteMessage);

            if (!string.IsNullOrEmpty(this.Tooltip))
                properties.Add("title", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.ParseQuotesInText(this.Tooltip));

            if (!string.IsNullOrEmpty(this.AlternateText))
               properties["alt"] = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.ParseQuotesInText(this.AlternateText);

          
            // The title gets the same " *" suffix rule as the classic grid column.
            return WebLayoutHelper.SimpleGridVariable(GetVariableSDT(), themeStr, this.Description + 
                (!this.Readonly && this.Required ? " *" : ""), 
                properties: properties);  
        }
        #endregion

      

        #endregion

        #region IVariablesGenerator Members

        #region DefineVariableBasedOnSDTITem
       
        // Resolves the SDT item for the field and lets VariableHelper shape the given variable
        // from it. The same non-null SDT requirement as GetDefaultThemeForItem applies.
        public void DefineVariableBasedOnSDTITem(Jalnora.Genexus.Common.Variable var)
        {
            SDTItem sdtItem = (SDTItem)this.GetSDTFromReference(this.SDT).get(base.FieldSpecifier);
            VariableHelper.DefineVariableBasedOnSDTItem(var, sdtItem);
        }
        #endregion
        #region GetVariables
      
        // The iterator yields at most one input-only IsVisible variable, and nothing runs until
        // the result is enumerated.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varParts)
        {           
            if (this.NeedsIsVisibleVariable())
                yield return new FormVariable(this.GetVariableIsVisible(varParts), eParameterAccessorType.InputOnly);
        }
        #region NeedsIsVisibleVariable
       
        // Only a GridNode with RuntimeColumnSelection enabled can require the variable, and the
        // grid itself then makes the final decision. Nodes outside such a grid get false.
        private bool NeedsIsVisibleVariable()
        {
            GridNode grid = this.GetParent<GridNode>();
            if (grid != null && grid.RuntimeColumnSelection)
                return grid.NeedsIsVisibleVariable();

            return false;
        }
        #endregion
        #endregion

        #endregion

        #region IGridItemNode Members

        #region GetColumnFiltersSectionControlName
        
        // Returns the control name built from the ColumnsFilterSection template declared on the
        // class.
        public string GetColumnFiltersSectionControlName()
        {
            return this.GetControlName("ColumnsFilterSection");
        }
        #endregion
        #region GetBaseGridNodeIfInsideGrid
        
        // Being a descendant of a grid is not enough: the grid is returned only when its
        // GridSDTVariables list contains this node, and null otherwise.
        public BaseGridNode GetBaseGridNodeIfInsideGrid()
        {
            BaseGridNode grid = this.GetParent<BaseGridNode>();
            if (grid != null && grid.GridSDTVariables.Contains(this))
                return grid;
            return null;
        }
        #endregion

        #endregion

        // Looks up the referenced object in this node's model. It returns null for a null
        // reference or when the object is not an SDT, so callers must handle null.
        public SDT GetSDTFromReference(KBObjectReference objref)
        {
            if (objref != null)
            {
                KBObject sdt = objref.GetObject(this.Model);
                if (sdt is SDT)
                    return sdt as SDT;
            }
            return null;
        }
    }
    #endregion

   
}
