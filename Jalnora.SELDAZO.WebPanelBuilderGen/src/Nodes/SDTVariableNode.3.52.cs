/*
 * Builds the form markup, theme defaults and form variable for a designer node that shows one
 * field of a structured data type, as part of a partial class. Two entry points, GetWebForm and
 * GetAbstractWebForm, each check whether the node's parent is a GridColumnsNode and pick a
 * grid-column path or an attributes-section path. Each path first fills a fresh property
 * dictionary from a shared builder. It then adds keys specific to its output kind and hands the
 * dictionary to a WebForm or WebLayoutHelper call. Theme defaults and variable definitions resolve
 * the bound item through GetSDTFromReference and GetSDTItem, while markup names the control
 * through GetVariableSDT.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Genexus.Common.Parts;
using Variable = Artech.Genexus.Common.Variable;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The ControlDef name formats must match the names built by hand below. For example,
    // GenerateWebDescription writes TextBlock_var_{0} and TextBlock_var_Required_{0}, and
    // GetWebForm writes {0}_var_LeftText and {0}_var_RightText. Changing one side without the
    // other separates the generated control from its declared definition.
    [NodeDefinition("SDTVariable", transactionBased: false, icon: "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons),
        InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
    [ControlDef("Label", ControlType_Enum.Control, visibilityType: ControlVisibilityType_Enum.Normal, nameFormat: "TextBlock_var_{InternalName}", codeName: true)]
    [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Control, visibilityType: ControlVisibilityType_Enum.Normal, nameFormat: "RunTimeSelector_TextBlock_{InternalName}", codeName: true)]
    [ControlDef("TableContainer", ControlType_Enum.Control, visibilityType: ControlVisibilityType_Enum.Normal, nameFormat: "Table_Container_{InternalName}", codeName: true)]
    [ControlDef("RightText", ControlType_Enum.Control, visibilityType: ControlVisibilityType_Enum.Normal, nameFormat: "{InternalName}_var_RightText", codeName: true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.Control, visibilityType: ControlVisibilityType_Enum.Normal, nameFormat: "{InternalName}_var_ContextHelpImage", codeName: true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.Control, visibilityType: ControlVisibilityType_Enum.Normal, nameFormat: "TextBlock_var_Required_{InternalName}", codeName: true)]
    [ControlDef("Variable", ControlType_Enum.Control, visibilityType: ControlVisibilityType_Enum.Normal, nameFormat: "SDTVar_{InternalName}", codeName: true)]
    [ControlDef("LeftText", ControlType_Enum.Control, visibilityType: ControlVisibilityType_Enum.Normal, nameFormat: "{InternalName}_var_LeftText", codeName: true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Private, "SelectionSummary_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Private, "S_{InternalName}", true)]
    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Private, "IsVisibleSDTVar_{InternalName}", true)]
    [VariableDef("GridKeySDT", VariableVisibilityType_Enum.Private, "GridKey_{InternalName}", true)]
    public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses
    {
        // Picks a theme from the bound item's database type first and its control type second. A
        // DATE or DATETIME item gets its date theme even when its control is a check box. Check
        // boxes and radio buttons share checkBoxTheme. Any other case returns the defaultTheme
        // string itself, not a ClassType, so callers receive either type.
        internal object GetDefaultThemeForItem(KBModel model, string defaultTheme, string dateTheme, string dateTimeTheme, string checkBoxTheme)
        {
            // Assumes the SDT reference and FieldSpecifier resolve to an SDTItem; the cast fails
            // for any other item type.
            SDTItem sdtitem = (SDTItem)GetSDTItem(this.GetSDTFromReference(SDT), FieldSpecifier);
            if (sdtitem.DBType == eDBType.DATE)
            {
                return new ClassType(model, dateTheme);
            }
            else if (sdtitem.DBType == eDBType.DATETIME)
            {
                return new ClassType(model, dateTimeTheme);
            }
            if (IsControlInfo(ControlInfoNode.LanviRaControlType_Enum.CheckBox))
            {
                return new ClassType(model, checkBoxTheme);
            }
            else if (IsControlInfo(ControlInfoNode.LanviRaControlType_Enum.RadioButton))
            {
                return new ClassType(model, checkBoxTheme);
            }
            return defaultTheme;
        }

        // Chooses the description label class by where the node sits: "Label" for the abstract
        // generator, a filter class inside a FiltersNode, a box-title class when the enclosing
        // AttributesNode belongs to a grid or multiple selection, and a transaction class
        // otherwise.
        private ClassType GetDefaultDescriptionThemeValue()
        {
            WebFormNode webFormNode = Instance.Root as WebFormNode;
            if (webFormNode.WebFormGenerator == WebFormGenerators_Enum.Abstract)
            {
                return new ClassType(Instance.Model, "Label");
            }
            if (base.IsInsideParentType<FiltersNode>())
            {
                // A DescriptionLayout of "Top" appends "_Block". For example, a filter node with a
                // top description yields TextBlock_FilterDesc_Block, and any other layout yields
                // TextBlock_FilterDesc.
                return new ClassType(Instance.Model, String.Format("TextBlock_FilterDesc{0}", (this.DescriptionLayout == "Top")?"_Block":""));
            }
            else
            {
                AttributesNode attNode = base.GetParent<AttributesNode>();
                // A node with no AttributesNode ancestor skips the grid check and falls through to
                // the TextBlock_TrnAttDesc class.
                if (attNode != null)
                {
                    if (attNode.Parent is BaseGridNode || attNode.Parent is MultipleSelectionNode)
                        return new ClassType(Instance.Model, String.Format("TextBlock_BoxTitle{0}", (this.DescriptionLayout == "Top") ? "_Block" : ""));
                }
                return new ClassType(Instance.Model, String.Format("TextBlock_TrnAttDesc{0}", (this.DescriptionLayout == "Top") ? "_Block" : ""));
            }
        }
        
        public string GenerateWebDescription
        {
            get
            {
                // A null theme becomes an empty class name. The required marker is emitted only
                // when the field is editable, so a read-only required field shows its description
                // alone.
                return string.Concat(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(String.Format("TextBlock_var_{0}", this.InternalName), DescriptionTheme != null ? DescriptionTheme.ToString() : string.Empty, Description),
                       !Readonly && Required ? 
                           Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(String.Format("TextBlock_var_Required_{0}", this.InternalName), RequiredSymbolTheme != null ? RequiredSymbolTheme.ToString() : string.Empty, RequiredSymbol) : 
                           string.Empty
                      );
            }
        }

        public string GetWebForm(WebFormPart webFormPart)
        {
            Dictionary<string, Object> properties;
            string themeStr;
            StringBuilder itemDefinition;
            Dictionary<string, Object> properties2;
            string themeStr2;
            // Grid columns carry their caption inside the column definition, so this path returns
            // early without left or right text blocks.
            if (this.Parent is GridColumnsNode)
            {
                GetPropertiesForGridVariable(out properties2, out themeStr2);
                AppendWebFormSpecificProperties(properties2);
                // The caption gains " *" only for editable required fields. For example,
                // Description "Name" with Required true and Readonly false gives "Name *".
                return Jalnora.Genexus.Common.Helpers.WebForm.GridVariable(this.GetVariableSDT(), themeStr2, String.Format("{0}{1}", Description, !Readonly && Required ? " *" : ""), Visible, null, properties2);
            }
            itemDefinition = new StringBuilder();
            GetPropertiesForAttributesSectionVariable(out properties, out themeStr);
            AppendWebFormSpecificProperties(properties);
            // Left text, the variable and right text are appended in that order, and an empty left
            // or right text emits no block.
            if (!string.IsNullOrEmpty(LeftText))
            {
                itemDefinition.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(String.Format("{0}_var_LeftText", InternalName), LeftTextTheme != null ? LeftTextTheme.ToString() : string.Empty, LeftText));
            }
            string variableGenerator = Jalnora.Genexus.Common.Helpers.WebForm.Variable(GetVariableSDT(), themeStr, null, properties);
            itemDefinition.Append(variableGenerator);
            if (!string.IsNullOrEmpty(RightText))
            {
                itemDefinition.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(String.Format("{0}_var_RightText", InternalName), RightTextTheme != null ? RightTextTheme.ToString() : string.Empty, RightText));
            }
            return itemDefinition.ToString();
        }

        // Adds options that only the classic web form uses. The invite message and line limit are
        // written only for editable fields, and a MaxNumbersOfLines of zero or less writes no
        // limit.
        private void AppendWebFormSpecificProperties(Dictionary<string, Object> properties)
        {
            if ((!Readonly && !String.IsNullOrEmpty(InviteMessage)))
            {
                properties["invitemsg"] = WebLayoutHelper.ParseQuotesInText(InviteMessage);
            }
            if ((!Readonly && MaxNumbersOfLines > 0))
            {
                properties["MaxTextNumberLines"] = MaxNumbersOfLines;
            }
            if (!(string.IsNullOrEmpty(Tooltip)))
            {
                // Unlike the indexer writes above, Add throws if an earlier step already put a
                // "title" key in the dictionary.
                properties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));
            }
        }

        // Builds the base properties for a variable outside a grid. Width and Height are written
        // only when AutoResize is off and the value is non-empty, so an auto-resized variable
        // carries no fixed size.
        private void GetPropertiesForAttributesSectionVariable(out Dictionary<string, Object> properties, out string themeStr)
        {
            properties = new Dictionary<string, Object>();
            properties.Add("ReadOnly", Readonly);
            properties.Add("AutoResize", AutoResize);
            properties.Add("FieldSpecifier", FieldSpecifier);
            properties.Add("ControlName", GetControlName("Variable"));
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
            // Enum.GetName returns null for a Format value that is not a defined Format_Enum
            // member.
            properties.Add("GxFormat", Enum.GetName(typeof(Format_Enum), Format));
            // A ControlInfo child, when present, adds its own properties after the base keys.
            ControlInfoNode node = GetChild("ControlInfo") as ControlInfoNode;
            if (node != null)
            {
                node.GetControlInfoProperties(properties);
            }
            themeStr = this.Theme != null ? this.Theme.ToString() : string.Empty;
        }

        // Grid counterpart of the builder above. It uses column-prefixed keys, takes the field
        // specifier from GetFieldSpecifier() rather than the FieldSpecifier property, and adds
        // ReturnOnClick, which the attributes-section path never sets.
        private void GetPropertiesForGridVariable(out Dictionary<string, Object> properties, out string themeStr)
        {            
            properties = new Dictionary<string, Object>();
            properties.Add("ColReadOnly", Readonly);
            properties.Add("ColAutoResize", AutoResize);
            properties.Add("FieldSpecifier", GetFieldSpecifier());
            properties.Add("ControlName", GetControlName("Variable"));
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
            themeStr = this.Theme != null ? this.Theme.ToString() : string.Empty;
            properties.Add("ReturnOnClick", ReturnOnClick);
            ControlInfoNode node = GetChild("ControlInfo") as ControlInfoNode;
            if (node != null)
            {
                node.GetControlInfoProperties(properties);
            }
        }

        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            if (this.Parent is GridColumnsNode)
            {
                return GetAbstractWebFormForGrid();
            }
            return GetAbstractWebFormForAttributesSection();
        }

        private string GetAbstractWebFormForAttributesSection()
        {
            Dictionary<string, Object> properties;
            string themeStr;
            GetPropertiesForAttributesSectionVariable(out properties, out themeStr);
            AppendAbstractSpecificProperties(properties);
            // Unlike the classic " *" marker, this class is added whenever Required is set, even
            // when the field is read-only. For example, theme "Attribute" becomes "Attribute
            // Attribute_Required", and an empty theme becomes " Attribute_Required".
            themeStr = Required ? string.Concat(themeStr, " Attribute_Required") : themeStr;
            string description = Description;
            return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Variable(this.GetVariableSDT(), themeStr, description, null, properties);
        }

        // Abstract-form counterpart of AppendWebFormSpecificProperties. It writes the invite
        // message under "inviteMessage" rather than "invitemsg" and also handles label position
        // and alternate text.
        private void AppendAbstractSpecificProperties(Dictionary<string, Object> properties)
        {
            if (!(Readonly))
            {
                if (!(string.IsNullOrEmpty(InviteMessage)))
                    properties["inviteMessage"] = InviteMessage;
                if (MaxNumbersOfLines > 0)
                    properties["MaxTextNumberLines"] = MaxNumbersOfLines;
            }
            // The built-in label is suppressed when there is no description, or when the
            // description is generated as a separate control, so the label does not appear empty
            // or twice.
            if (string.IsNullOrEmpty(Description) || WebFormHelper.ShouldGenerateSeparateDescription(this))
            {
                properties["labelPosition"] = "None";
            }
            if (!(string.IsNullOrEmpty(Tooltip)))
            {
                properties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));
            }
            if (!string.IsNullOrEmpty(AlternateText))
            {
                properties["alt"] = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.ParseQuotesInText(AlternateText);
            }
        }

        private string GetAbstractWebFormForGrid()
        {
            Dictionary<string, Object> properties;
            string themeStr;
            GetPropertiesForGridVariable(out properties, out themeStr);
            // The responsive classes for the four screen sizes are prefixed with a single space
            // before being stored as the column class.
            properties["ColumnClass"] = string.Concat(" ", string.Concat(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClasses(false, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge)));
            properties["ColVisible"] = this.Visible;
            // In the grid path the invite message is written without MaxTextNumberLines, which
            // only the non-grid paths set.
            if (!this.Readonly && !string.IsNullOrEmpty(this.InviteMessage))
                properties["invitemsg"] = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.ParseQuotesInText(InviteMessage);
            if (!string.IsNullOrEmpty(Tooltip))
                properties.Add("title", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.ParseQuotesInText(Tooltip));
            if (!string.IsNullOrEmpty(AlternateText))
                properties["alt"] = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.ParseQuotesInText(AlternateText);
            return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SimpleGridVariable(this.GetVariableSDT(), themeStr, string.Format("{0}{1}", Description, !Readonly && Required ? " *" : ""), null, properties);
        }

        // Resolves the bound SDT item in the same way as GetDefaultThemeForItem and passes it to
        // DefineVariableProperties to configure var.
        public void DefineVariableBasedOnSDTITem(Variable var)
        {
            SDTItem sdtItem = (SDTItem)GetSDTItem(this.GetSDTFromReference(SDT), FieldSpecifier);
            DefineVariableProperties(var, sdtItem);
        }

		public IEnumerable<FormVariable> GetVariables(VariablesPart varParts)
		{		   
			// Yields exactly one variable whose name is the bound variable name plus "GridSDT",
			// with "RO" appended when IsReadOnlyVariable is true. For example, "Customer"
			// read-only gives "CustomerGridSDTRO". Because this is an iterator, GetVariableSDT
			// runs, and may throw, only when the sequence is enumerated.
			yield return new FormVariable(String.Concat(GetVariableSDT(),"GridSDT", IsReadOnlyVariable() ? "RO" : ""), "GridSDT", "GridSDT", "", 0, 0, false, false, false, false);
		}

        // Returns true only for a GridNode ancestor with runtime column selection turned on, and
        // then mirrors that grid's IsIsVisibleBehaviorEnabled. With no GridNode ancestor, the
        // pattern match fails and the result is false.
        private bool NeedsIsVisibleVariable()
        {
		    if(GetParent<GridNode>() is GridNode gridNode && gridNode.RuntimeColumnSelection)
            {
                return gridNode.IsIsVisibleBehaviorEnabled;
            }

            return false;
        }

        public BaseGridNode GetBaseGridNodeIfInsideGrid()
        {
            BaseGridNode grid = GetParent<BaseGridNode>();
            // An enclosing grid counts only if it lists this node in GridSDTVariables, so a node
            // nested under a grid without being registered there still gets null.
            if (grid != null && grid.GridSDTVariables.Contains(this))
                return grid;
            return null;
        }
        		
		public SDT GetSDTFromReference(Jalnora.Architecture.Common.Objects.KBObjectReference objref)
		{
			// A null reference, a reference that does not resolve in the current model, and an
			// object that is not an SDT all yield null.
			if (objref != null)
			{
				KBObject Obj = objref.Get(this.Instance.Model);
				if (Obj != null && Obj is SDT)
					return Obj as SDT;
			}
			return null;
		}

		public string GetVariableSDT()
		{
			// The result of GetSDTFromNode is cast directly, so a non-null object that is not a
			// BaseDesignerNode throws before the null check.
			BaseDesignerNode node = (BaseDesignerNode)GetSDTFromNode();
			if (node == null)
			{
				// A missing node is reported as a WebPanelDesignerException whose message is
				// formatted with the node's Field value.
				throw new WebPanelDesignerException(String.Format(WebPanelDesignerException.NO_ERROR_CODE, Field));
			}
			return GetVariableSDT(node);
		}
    }
}
