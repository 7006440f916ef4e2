/*
 * Turns a node bound to one field of an SDT into web form markup, either as a grid column or as a
 * standalone variable in an attributes section. GetWebForm builds concrete markup through WebForm,
 * and GetAbstractWebForm builds layout markup through WebLayoutHelper. Both choose the grid path
 * when the direct parent is a GridColumnsNode. Each path first fills a property dictionary in a
 * shared builder, then adds its own invite message, line limit, tooltip and alternate-text
 * entries. Default themes come from the SDT item's type and the node's place in the tree, and the
 * variable name comes from the enclosing SDT container.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Entities;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Services;
using Artech.Udm.Framework;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Services;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Enums;

using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.UI;

using Artech.Common.Properties;

using Artech.Genexus.Common.Helpers;

using Artech.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.UI.Types.Code;

using Artech.Common.Helpers.WindowsFormsFramework;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Actions;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Object;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The name templates on these attributes match the names built below; for example, LeftText's
    // "{InternalName}_var_LeftText" is the same pattern GetWebForm formats with InternalName for
    // the left text block.
    [ControlDef("ContextHelpImage", ControlType_Enum.ControlFromXpz, ControlVisibilityType_Enum.Default, "{InternalName}_var_ContextHelpImage", true)]
    [ControlDef("RightText", ControlType_Enum.ControlFromXpz, ControlVisibilityType_Enum.Default, "{InternalName}_var_RightText", true)]
    [ControlDef("LeftText", ControlType_Enum.ControlFromXpz, ControlVisibilityType_Enum.Default, "{InternalName}_var_LeftText", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.ControlFromXpz, ControlVisibilityType_Enum.Default, "TextBlock_var_Required_{InternalName}", true)]
    [VariableDef("GridKeySDT", VariableVisibilityType_Enum.Default, "GridKey_{InternalName}", true)]
    [ControlDef("TableContainer", ControlType_Enum.ControlFromXpz, ControlVisibilityType_Enum.Default, "Table_Container_{InternalName}", true)]
    [NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Default, "IsVisibleSDTVar_{InternalName}", true)]
    [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.ControlFromXpz, ControlVisibilityType_Enum.Default, "RunTimeSelector_TextBlock_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Default, "S_{InternalName}", true)]
    [ControlDef("Label", ControlType_Enum.ControlFromXpz, ControlVisibilityType_Enum.Default, "TextBlock_var_{InternalName}", true)]
    [ControlDef("Variable", ControlType_Enum.ControlFromXpz, ControlVisibilityType_Enum.Default, "SDTVar_{InternalName}", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Default, "SelectionSummary_{InternalName}", true)]
    public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses
    {   
        #region Variables

        // Finds the SDT item named by FieldSpecifier inside the referenced SDT, so SDT must
        // resolve to an SDT that contains that item. The return type is object because the three
        // special cases return a ClassType and the fallback returns the plain defaultTheme string.
        internal object GetDefaultThemeForItem(KBModel model, string defaultTheme, string dateTheme, string dateTimeTheme, string checkBoxTheme)
        {
            SDTItem item = (SDTItem)GetSDTFromReference(SDT).GetChildByName(FieldSpecifier);

            // Type checks run before the control-type check, so a DATETIME or DATE item gets its
            // date theme even when its ControlInfo makes it a check box or radio button.
            if (item.Type == Genexus.Common.eDBType.DATETIME)
            {
                return new ClassType(model, dateTimeTheme);
            }
            else if (item.Type == Genexus.Common.eDBType.DATE)
            {
                return new ClassType(model, dateTheme);
            }
            else if (IsControlInfo(ControlInfoNode.LanviRaControlType_Enum.CheckBox) || IsControlInfo(ControlInfoNode.LanviRaControlType_Enum.RadioButton))
            {
                return new ClassType(model, checkBoxTheme);
            }
            else
            {
                return defaultTheme;
            }
        }

        // Picks the description class in this order: WAFramework root, then inside filters, then
        // an attributes section of a grid or multiple selection, then the transaction default. The
        // root node must be a WebFormNode.
        private ClassType GetDefaultDescriptionThemeValue()
        {
            if ((MyKBContext.RootNode as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.WAFramework)
            {
                return new ClassType(MyKBContext.Model, "Label");
            }
            else if (IsInsideParentType<FiltersNode>())
            {
                // The "_Block" suffix is added only for a "Top" description layout; for example, a
                // "Top" description inside filters gives "TextBlock_FilterDesc_Block", while any
                // other layout gives "TextBlock_FilterDesc".
                return new ClassType(MyKBContext.Model, GXPatternStringUtil.Format(@"TextBlock_FilterDesc{0}", DescriptionLayout == "Top" ? "_Block" : ""));
            }

            // Only the nearest AttributesNode ancestor is checked, and only its direct parent
            // decides the box-title class.
            AttributesNode attrNode = GetParent<AttributesNode>();
            if (attrNode != null && (attrNode.Parent is BaseGridNode || attrNode.Parent is MultipleSelectionNode))
            {
                return new ClassType(MyKBContext.Model, GXPatternStringUtil.Format(@"TextBlock_BoxTitle{0}", DescriptionLayout == "Top" ? "_Block" : ""));
            }

            return new ClassType(MyKBContext.Model, GXPatternStringUtil.Format(@"TextBlock_TrnAttDesc{0}", DescriptionLayout == "Top" ? "_Block" : ""));
        }

        // Emits the label text block, then a second block holding RequiredSymbol only when the
        // field is editable and required. A null theme becomes an empty class string rather than
        // an error.
        public string GenerateWebDescription { get { return WebForm.TextBlock(String.Format("TextBlock_var_{0}", InternalName), DescriptionTheme != null ? DescriptionTheme.ToString() : string.Empty, Description) + ((!Readonly && Required) ? WebForm.TextBlock(String.Format("TextBlock_var_Required_{0}", InternalName), RequiredSymbolTheme != null ? RequiredSymbolTheme.ToString() : string.Empty, RequiredSymbol) : string.Empty); } }

        public string GetWebForm(WebFormPart webFormPart)
        {
            Dictionary<string, object> properties;
            string themeStr;

            // GetParent() here tests only the direct parent, unlike the GetParent<T>() ancestor
            // searches used elsewhere. The grid caption gets " *" when editable and required, so
            // "Amount" becomes "Amount *".
            if (GetParent() is GridColumnsNode)
            {
                GetPropertiesForGridVariable(out properties, out themeStr);
                AppendWebFormSpecificProperties(properties);
                return WebForm.GridVariable(GetVariableSDT(), themeStr, String.Format("{0}{1}", Description, ((!Readonly && Required) ? " *" : "")), Visible, null, properties);
            }

            // Outside a grid the output is the left text block, then the variable, then the right
            // text block; each text block is skipped when its text is empty.
            StringBuilder sb = new StringBuilder();
            GetPropertiesForAttributesSectionVariable(out properties, out themeStr);
            AppendWebFormSpecificProperties(properties);

            if (!string.IsNullOrEmpty(LeftText))
            {
                sb.Append(WebForm.TextBlock(String.Format("{0}_var_LeftText", InternalName), LeftTextTheme != null ? LeftTextTheme.ToString() : string.Empty, LeftText));
            }

            sb.Append(WebForm.Variable(GetVariableSDT(), themeStr, null, properties));

            if (!string.IsNullOrEmpty(RightText))
            {
                sb.Append(WebForm.TextBlock(String.Format("{0}_var_RightText", InternalName), RightTextTheme != null ? RightTextTheme.ToString() : string.Empty, RightText));
            }

            return sb.ToString();
        }

        // The invite message and line limit are dropped for read-only fields. "title" is inserted
        // with Dictionary.Add, so the dictionary must not already contain that key or Add throws
        // ArgumentException.
        private void AppendWebFormSpecificProperties(Dictionary<string, object> properties)
        {
            if (!Readonly && !string.IsNullOrEmpty(InviteMessage))
            {
                properties["invitemsg"] = WebLayoutHelper.ParseQuotesInText(InviteMessage);
            }

            if(!Readonly && MaxNumbersOfLines > 0)
            {
                // A zero or negative MaxNumbersOfLines means no line limit is written.
                properties["MaxTextNumberLines"] = MaxNumbersOfLines;
            }

            if (!string.IsNullOrEmpty(Tooltip))
            {
                properties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));
            }
        }

        // Builds the properties for a variable outside a grid. Width and height are written only
        // when AutoResize is off and the value is not empty. ControlInfo properties are added
        // last, after the base keys.
        private void GetPropertiesForAttributesSectionVariable(out Dictionary<string, object> properties, out string themeStr)
        {
            properties = new Dictionary<string, object>();

            properties.Add("ReadOnly", Readonly);
            properties.Add("AutoResize", AutoResize);
            properties.Add("FieldSpecifier", FieldSpecifier);
            // "Variable" is the name of one of the ControlDef attributes declared on the class.
            properties.Add("ControlName", QueryString("Variable"));

            if (!AutoResize)
            {
                if (!string.IsNullOrEmpty(Width))
                {
                    properties.Add("GxWidth", Width);
                }

                if (!string.IsNullOrEmpty(Height))
                {
                    properties.Add("GxHeight", Height);
                }
            }

            // The Format enum is converted to text through its TypeConverter rather than ToString,
            // so the stored value follows the converter's spelling.
            properties.Add("GxFormat", TypeDescriptor.GetConverter(typeof(Format_Enum)).ConvertToString(Format));

            ControlInfoNode controlInfo;

            if ((controlInfo = this.GetFirstChildByType("ControlInfo") as ControlInfoNode) != null)
            {
                controlInfo.GetControlInfoProperties(properties);
            }

            themeStr = Theme != null ? Theme.ToString() : string.Empty;
        }

        // Same idea as the attributes-section builder, but with grid column keys (ColReadOnly,
        // ColAutoResize, ColWidth) and an extra ReturnOnClick entry. The field specifier comes
        // from GetFieldSpecifier() instead of the FieldSpecifier property.
        private void GetPropertiesForGridVariable(out Dictionary<string, object> properties, out string themeStr)
        {
            properties = new Dictionary<string, object>();

            properties.Add("ColReadOnly", Readonly);
            properties.Add("ColAutoResize", AutoResize);
            properties.Add("FieldSpecifier", GetFieldSpecifier());
            properties.Add("ControlName", QueryString("Variable"));

            if (!AutoResize)
            {
                if (!string.IsNullOrEmpty(Width))
                {
                    properties.Add("ColWidth", Width);
                }

                if (!string.IsNullOrEmpty(Height))
                {
                    properties.Add("Height", Height);
                }
            }

            themeStr = Theme != null ? Theme.ToString() : String.Empty;
            properties.Add("ReturnOnClick", this.ReturnOnClick);

            ControlInfoNode controlInfo;
            if ((controlInfo = this.GetFirstChildByType("ControlInfo") as ControlInfoNode) != null)
            {
                controlInfo.GetControlInfoProperties(properties);
            }
        }

        // Formato abstracto para el front end.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            // Uses the same direct-parent test as GetWebForm, so both outputs agree on whether the
            // node is laid out as a grid column.
            if (GetParent() is GridColumnsNode)
            {
                return GetAbstractWebFormForGrid();
            }
            return GetAbstractWebFormForAttributesSection();
        }

        // Unlike the concrete path, the " Attribute_Required" class is appended whenever Required
        // is set, even for read-only fields. For example, the theme "Attribute" becomes "Attribute
        // Attribute_Required".
        private string GetAbstractWebFormForAttributesSection()
        {
            Dictionary<string, object> properties;
            string themeStr;

            GetPropertiesForAttributesSectionVariable(out properties, out themeStr);
            string res = themeStr;
            if (Required)
            {
                res += " Attribute_Required";
            }
            string description = Description;
            AppendAbstractSpecificProperties(properties);

            return WebLayoutHelper.Variable(GetVariableSDT(), res, description, null, properties);
        }

        // Uses the key "inviteMessage" with the raw text, while the concrete path uses "invitemsg"
        // with quotes parsed. The "title" key goes through Add, so it must not already be present.
        private void AppendAbstractSpecificProperties(Dictionary<string, object> properties)
        {
            if ((!Readonly && !string.IsNullOrEmpty(InviteMessage)))
            {
                properties["inviteMessage"] = InviteMessage;
            }
            if (!Readonly && MaxNumbersOfLines > 0)
            {
                properties["MaxTextNumberLines"] = MaxNumbersOfLines;
            }

               // labelPosition "None" is forced when there is no description or when the
               // description is generated separately.
               if(string.IsNullOrEmpty(Description) || WebFormHelper.ShouldGenerateSeparateDescription(this))
               {
                   // En el caso de que no tenga descripción, eliminamos el
                   // padding y margin que se le agrega automáticamente por
                   // le MarginTextBlockContainer.
                   // También lo hacemos cuando no vamos a generar un controlLabel por wrapper para que quede consistente
                   properties["labelPosition"] = "None";
               }

            if (!string.IsNullOrEmpty(Tooltip))
            {
                properties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));
            }

            // Alternate text
            if (!string.IsNullOrEmpty(AlternateText))
            {
                properties["alt"] = WebLayoutHelper.ParseQuotesInText(AlternateText);
            }
        }

        // Builds the grid column from the shared grid properties, then adds responsive column
        // classes and visibility. Text values go through FormatVelocity here instead of
        // ParseQuotesInText.
        private string GetAbstractWebFormForGrid()
        {
            Dictionary<string, object> properties;
            string themeStr;

            GetPropertiesForGridVariable(out properties, out themeStr);

            // Trim and then a leading space give exactly one space before the class list; an empty
            // class list yields just " ".
            properties["ColumnClass"] = " " + WebLayoutHelper.GetResponsiveColumnClasses(false, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge).Trim();
            properties["ColVisible"] = Visible;

            if (!Readonly && !string.IsNullOrEmpty(InviteMessage))
            {
                properties["invitemsg"] = InviteMessage.FormatVelocity();
            }
            if (!String.IsNullOrEmpty(Tooltip))
            {
                properties.Add("title", Tooltip.FormatVelocity());
            }
            if (!string.IsNullOrEmpty(AlternateText))
            {
                properties["alt"] = AlternateText.FormatVelocity();
            }

            // Same caption rule as the concrete grid path: " *" is appended only for an editable,
            // required column.
            return WebLayoutHelper.SimpleGridVariable(GetVariableSDT(), themeStr, GXPatternStringUtil.Format(@"{0}{1}", Description, ((!Readonly && Required) ? " *" : "")), null, properties);
        }

        // Reads the SDT item the same way GetDefaultThemeForItem does and lets SetByItem copy the
        // item's definition onto the given variable.
        public void DefineVariableBasedOnSDTITem(Variable var)
        {
            SDTItem item = (SDTItem)GetSDTFromReference(SDT).GetChildByName(FieldSpecifier); 
            var.SetByItem(item);
        }
        #endregion
        #region INodeVariablesGenerator

        // Returns true only when the nearest GridNode ancestor is SDT-based and that grid reports
        // that it needs the visibility variable; otherwise it returns false.
        private bool NeedsIsVisibleVariable()
        {
            GridNode gridParent = GetParent<GridNode>();
            if (gridParent != null && gridParent.IsSDTBased)
            {
                return gridParent.NeedsIsVisibleVariable();
            }
            return false;
        }
        #endregion

        #region IGridSDTVariableNode

        /// <summary>
        /// Retorna el grid nodo en el que este contenido el actual.
        /// </summary>
        /// <returns>Grid nodo en el que este contenido el actual</returns>
        public BaseGridNode GetBaseGridNodeIfInsideGrid()
        {
            // A grid ancestor counts only if its GridSDTVariables list contains this node; any
            // other grid ancestor yields null.
            BaseGridNode grid = GetParent<BaseGridNode>();

            if (grid != null && grid.GridSDTVariables.Contains(this))
            {
                return grid;
            }

            return null;
        }
        #endregion

        #region Funciones Auxiliares
        // Returns null when the reference is null, when it cannot be resolved in the current
        // model, or when it resolves to an object that is not an SDT.
        public SDT GetSDTFromReference(KBObjectReference objref)
        {
            if (objref != null)
            {
                KBObject obj = objref.GetObject(MyKBContext.Model);
                if (obj != null && obj is SDT)
                {
                    return obj as SDT;
                }
            }
            return null;
        }

        // Needs an enclosing SDT container from GetSDTContainer. Without one it throws
        // WebPanelDesignerException naming Field. Otherwise it passes the container to the
        // overload that builds the variable name.
        public string GetVariableSDT()
        {
            BaseDesignerNode node = GetSDTContainer();

            if (node == null)
            {
                throw new WebPanelDesignerException(String.Format("The attribute {0} does not belong to any grid or SDT in the WebPanel.", Field));
            }

            return GetVariableSDT(node); 
        }
        #endregion
    }
}
