/*
 * Generates web form markup for a variable bound to one field of an SDT: GetWebForm emits the
 * concrete form, and GetAbstractWebForm emits the abstract layout. Both branch on whether the node
 * sits under a GridColumnsNode. In that case the variable is built as a grid column from
 * GetPropertiesForGridVariable. Otherwise it is built as a standalone variable from
 * GetPropertiesForAttributesSectionVariable. Each builder fills a fresh property dictionary that a
 * form-specific append step then extends before the WebForm or WebLayoutHelper call. Separate
 * helpers resolve the based-on reference through the KB model to classify image or date types, and
 * pick default class names from the node's position in the tree.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;

using Artech.Core;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.SDT;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.WebPanelBuilder;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The control, variable and method names below replace {InternalName} with the node's internal
	// name, so "Customer" gives "SDTVar_Customer" and "TextBlock_var_Customer".
	// GenerateWebDescription and GetWebForm build several of the same names as literal strings, so
	// a pattern changed here must be changed there too.
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
	[ControlDef("Variable", ControlType_Enum.Variable, ControlVisibilityType_Enum.None, "SDTVar_{InternalName}", true)]
	[ControlDef("Label", ControlType_Enum.Variable, ControlVisibilityType_Enum.None, "TextBlock_var_{InternalName}", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Variable, ControlVisibilityType_Enum.None, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Variable, ControlVisibilityType_Enum.None, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.Variable, ControlVisibilityType_Enum.None, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("TableContainer", ControlType_Enum.Variable, ControlVisibilityType_Enum.None, "Table_Container_{InternalName}", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Variable, ControlVisibilityType_Enum.None, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.Variable, ControlVisibilityType_Enum.None, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("LeftText", ControlType_Enum.Variable, ControlVisibilityType_Enum.None, "{InternalName}_var_LeftText", true)]
	[ControlDef("RightText", ControlType_Enum.Variable, ControlVisibilityType_Enum.None, "{InternalName}_var_RightText", true)]
    [VariableDef("K2BDynamicComboValues", VariableVisibilityType_Enum.None, "{InternalName}_DynamicComboValues", true)]
    [VariableDef("K2BDynamicComboCategoryValue", VariableVisibilityType_Enum.None, "{InternalName}_DynamicComboCategoryValue", true)]
    [MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.Event, MethodVisibilityType_Enum.None, "'{InternalName}_SetValues'", true)]
    [VariableDef("K2BDynamicComboSourceDPItem", VariableVisibilityType_Enum.None, "{InternalName}_SourceDPItem", true)]
    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.None, "IsVisibleSDTVar_{InternalName}", true)]
    [VariableDef("GridKeySDT", VariableVisibilityType_Enum.None, "GridKey_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.None, "S_{InternalName}", true)]
    [VariableDef("K2BDynamicComboValue", VariableVisibilityType_Enum.None, "{InternalName}_DynamicComboValue", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.None, "SelectionSummary_{InternalName}", true)]
    [MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.Procedure, MethodVisibilityType_Enum.None, "&{InternalName}.CreateItem", true)]
	public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue,
		IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses,
		ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator
	{
		// A null reference leaves basedOnObj null, so the result is false. An image domain, or an
		// attribute whose domain is an image domain, yields true. The attribute's own type is used
		// only when its domain reference does not resolve.
		bool IsImageVariable(BasedOnReference basedOnRef, KBModel model)
		{
			bool isImage = false;
			KBObject basedOnObj = null;
			if (basedOnRef != null)
				basedOnObj = model.Objects.Get(basedOnRef.GetBaseDomain());

			if (basedOnObj is Domain)
			{
				if ((basedOnObj as Domain).Type == eDBType.IMAGE)
					isImage = true;
			}
			else if (basedOnObj is Attribute)
			{
				Attribute attribute = basedOnObj as Attribute;
				// When the attribute's domain resolves, only that domain decides the result, even
				// if the attribute's own type is IMAGE.
				basedOnObj = model.Objects.Get(attribute.Domain.Reference);
				if (basedOnObj != null)
				{
					if (basedOnObj is Domain && (basedOnObj as Domain).Type == eDBType.IMAGE)
						isImage = true;
				}
				else if (attribute.Type == eDBType.IMAGE)
					isImage = true;
			}
			return isImage;
		}

        // Unlike IsImageVariable, an attribute's own DATE or DATE_TIME type is checked first and
        // its domain second, so either one matching returns true. A null reference returns false.
        bool IsDateVariable(BasedOnReference basedOnRef, KBModel model)
        {
            KBObject basedOnObj = null;
            if (basedOnRef != null)
                basedOnObj = model.Objects.Get(basedOnRef.GetBaseDomain());

            if (basedOnObj is Domain)
            {
                if ((basedOnObj as Domain).Type == eDBType.DATE || (basedOnObj as Domain).Type == eDBType.DATE_TIME)
                    return true;
            }
            else if (basedOnObj is Attribute)
            {
                if ((basedOnObj as Attribute).Type == eDBType.DATE || (basedOnObj as Attribute).Type == eDBType.DATE_TIME)
                    return true;
                basedOnObj = model.Objects.Get((basedOnObj as Attribute).Domain.Reference);
                if (basedOnObj != null && basedOnObj is Domain && ((basedOnObj as Domain).Type == eDBType.DATE || (basedOnObj as Domain).Type == eDBType.DATE_TIME))
                    return true;
            }
            return false;
        }

		// Looks up the SDT item named by FieldSpecifier. Type checks run before control checks, so
		// a DATE item shown as a checkbox still gets dateTheme. The fallback returns the
		// defaultTheme string itself rather than a ClassType, which is why the return type is
		// object.
		internal object GetDefaultThemeForItem(KBModel model, string defaultTheme, string dateTheme, string dateTimeTheme, string checkBoxTheme)
		{
			SDTItem item = GetSDTFromReference(SDT).GetItemByFullyQualifiedName(FieldSpecifier);

			if (item.Type == eDBType.DATE)
				return new ClassType(model, dateTheme);
			if (item.Type == eDBType.DATE_TIME)
				return new ClassType(model, dateTimeTheme);
			if (IsControlInfo(LanviRaControlType_Enum.Checkbox) || IsControlInfo(LanviRaControlType_Enum.Switch))
				return new ClassType(model, checkBoxTheme);
			return defaultTheme;
		}

		// The order of checks decides the class. A node under a VariablesNode gets
		// "TextBlock_TrnAttDesc" (plus "_Block" when DescriptionLayout is "Top") for transactions,
		// otherwise "Label". A node inside a FiltersNode gets "TextBlock_FilterDesc". A node under
		// an AttributesNode is resolved by that node's form generator and parent. Null means no
		// default applies.
		ClassType GetDefaultDescriptionThemeValue()
		{
			if (this.IsInType<VariablesNode>())
			{
				if (this.GetParent<WebFormNode>().GetWebFormGenerator() == WebFormGenerators_Enum.Transaction)
				{
					return new ClassType((KBModel)this.KBVersion.Model, String.Format("TextBlock_TrnAttDesc{0}", this.DescriptionLayout == "Top" ? "_Block" : ""));
				}
				else
					return new ClassType((KBModel)this.KBVersion.Model, "Label");
			}
			if(this.IsInsideParentType<FiltersNode>())
            {
				return new ClassType((KBModel)this.KBVersion.Model, $"TextBlock_FilterDesc{(this.DescriptionLayout == "Top" ? "_Block" : "")}");
			}


			AttributesNode attributes = this.GetParent<AttributesNode>();
			if (attributes != null)
			{
				if (attributes.GetParent<WebFormNode>().GetWebFormGenerator() == WebFormGenerators_Enum.Transaction)
				{
					// This transaction branch adds no "_Block" suffix whatever the description
					// layout.
					return new ClassType((KBModel)this.KBVersion.Model, "TextBlock_TrnAttDesc");
				}
				else if (attributes.GetParent<WebFormNode>().GetWebFormGenerator() == WebFormGenerators_Enum.Prompt)
				{
					return new ClassType((KBModel)this.KBVersion.Model, $"TextBlock_BoxTitle{(this.DescriptionLayout == "Top" ? "_Block" : "")}");
				}

				// Attributes nested in a multiple-selection or grid node use box-title styling, as
				// prompts do.
				if (attributes.GetParent<AttributesNode>() is MultipleSelectionNode || attributes.GetParent<AttributesNode>() is BaseGridNode)
				{
					return new ClassType((KBModel)this.KBVersion.Model, $"TextBlock_BoxTitle{(this.DescriptionLayout == "Top" ? "_Block" : "")}");
				}

				return new ClassType((KBModel)this.KBVersion.Model, $"TextBlock_TrnAttDesc{(this.DescriptionLayout == "Top" ? "_Block" : "")}");

			}
			return null;

		}

		// Emits the label text block, then a second block with the required symbol only when the
		// variable is editable and required. A null theme becomes an empty class string.
		public string GenerateWebDescription
		{
			get
			{
				return WebForm.TextBlock(string.Format("TextBlock_var_{0}", this.InternalName), (this.DescriptionTheme != null ? this.DescriptionTheme.ToString() : string.Empty), this.Description) + (!this.Readonly && this.Required ? WebForm.TextBlock(string.Format("TextBlock_var_Required_{0}", this.InternalName), (this.RequiredSymbolTheme != null ? this.RequiredSymbolTheme.ToString() : string.Empty), this.RequiredSymbol) : string.Empty);
			}
		}

		// In a grid, the required mark is folded into the column title, so "Name" becomes "Name *"
		// when the variable is editable and required. Outside a grid, the left text, the variable
		// and the right text are concatenated in that order, and each text block appears only when
		// its text is non-empty.
		public string GetWebForm(WebFormPart webFormPart)
		{
			Dictionary<string, object> properties;
			string themeStr;

			if (this.IsInType<GridColumnsNode>())
			{
				this.GetPropertiesForGridVariable(out properties, out themeStr);
				this.AppendWebFormSpecificProperties(properties);
				return WebForm.GridVariable(this.GetVariableSDT(), themeStr, this.Description + (!this.Readonly && this.Required ? " *" : ""), this.Visible, null, properties);
			}

			StringBuilder ret = new StringBuilder();
			if (!string.IsNullOrEmpty(this.LeftText))
			{
				ret.Append(WebForm.TextBlock($"{this.InternalName}_var_LeftText", (this.LeftTextTheme != null ? this.LeftTextTheme.ToString() : string.Empty), this.LeftText));
			}

            this.GetPropertiesForAttributesSectionVariable(out properties, out themeStr);
            this.AppendWebFormSpecificProperties(properties);
            ret.Append(WebForm.Variable(this.GetVariableSDT(), themeStr, null, properties));

            if (!string.IsNullOrEmpty(this.RightText))
            {
                ret.Append(WebForm.TextBlock($"{this.InternalName}_var_RightText", (this.RightTextTheme != null ? this.RightTextTheme.ToString() : string.Empty), this.RightText));
            }

            return ret.ToString();
		}

		// The invite message and line limit apply only to editable variables and are set through
		// the indexer, so they replace any earlier value. "title" is added with Add, so the
		// dictionary must not already hold that key.
		private void AppendWebFormSpecificProperties(Dictionary<string, object> properties)
        {
			if (!this.Readonly)
			{
				if (!String.IsNullOrEmpty(this.InviteMessage))
					properties["invitemsg"] = WebLayoutHelper.ParseQuotesInText(this.InviteMessage);
				// A zero or negative MaxNumbersOfLines leaves the property unset.
				if (this.MaxNumbersOfLines > 0)
					properties["MaxTextNumberLines"] = this.MaxNumbersOfLines;
			}

			if (!String.IsNullOrEmpty(this.Tooltip))
				properties.Add("title", WebLayoutHelper.ParseQuotesInText(this.Tooltip));
		}

		// Shared by GetWebForm and the abstract attributes-section path. "ReadOnly" is added only
		// when true. FieldSpecifier is passed raw, whereas the grid path uses GetFieldSpecifier().
		// Control info properties are merged last, after the size and format keys.
		private void GetPropertiesForAttributesSectionVariable(out Dictionary<string, object> properties, out string themeStr)
		{
			properties = new Dictionary<string, object>();

			properties.Add("ControlName", this.NodeVarName("Variable"));

			if (this.Readonly)
				properties.Add("ReadOnly", this.Readonly);
            properties.Add("FieldSpecifier", this.FieldSpecifier);
            if (!String.IsNullOrEmpty(this.Height))
                properties.Add("GxHeight", this.Height);

            if (!String.IsNullOrEmpty(this.Width))
                properties.Add("GxWidth", this.Width);
            if (this.AutoResize)
                properties.Add("AutoResize", this.AutoResize);
            // The format enum is written by its member name; for example, a value named HTML gives
            // "HTML".
            properties.Add("GxFormat", Enum.GetName(typeof(Format_Enum), this.Format));

            ControlInfoNode controlInfo = this.FindChild("ControlInfo") as ControlInfoNode;
			if (controlInfo != null)
				controlInfo.GetControlInfoProperties(properties);

			themeStr = (this.Theme != null ? this.Theme.ToString() : string.Empty); 
		}

		// Grid columns use different keys from the attributes section: Height, ColWidth and
		// ColAutoResize instead of GxHeight, GxWidth and AutoResize.
		private void GetPropertiesForGridVariable(out Dictionary<string, object> properties, out string themeStr)
		{
			properties = new Dictionary<string, object>();

			properties.Add("ControlName", this.NodeVarName("Variable"));

			properties.Add("FieldSpecifier", this.GetFieldSpecifier());
			// The key is added only when the variable is editable, so its value is always false
			// when present.
			if (!this.Readonly)
				properties.Add("ColReadOnly", this.Readonly);
			if (!String.IsNullOrEmpty(this.Height))
				properties.Add("Height", this.Height);

			if (!String.IsNullOrEmpty(this.Width))
				properties.Add("ColWidth", this.Width);
			if (this.AutoResize)
				properties.Add("ColAutoResize", this.AutoResize);

			ControlInfoNode controlInfo = this.FindChild("ControlInfo") as ControlInfoNode;
			if (controlInfo != null)
				controlInfo.GetControlInfoProperties(properties);

			themeStr = (this.Theme != null ? this.Theme.ToString() : string.Empty);
			// ReturnOnClick is always written, after the control info properties.
			properties.Add("ReturnOnClick", ReturnOnClick);
		}

		// Uses the same grid test as GetWebForm, so both outputs describe the variable in the same
		// context.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			if (this.IsInType<GridColumnsNode>())
			{
				return GetAbstractWebFormForGrid();
			}

			return GetAbstractWebFormForAttributesSection();
		}

		private string GetAbstractWebFormForAttributesSection()
		{
			Dictionary<string, object> properties;
			string themeStr;
			string variableName;
			string description;

			this.GetPropertiesForAttributesSectionVariable(out properties, out themeStr);

			this.AppendAbstractSpecificProperties(properties);

            // The theme string becomes the class list. A required variable gets "
            // Attribute_Required" appended whether or not it is read-only, so theme "Attribute"
            // gives "Attribute Attribute_Required".
            variableName = themeStr;
			if (this.Required)
				variableName += " Attribute_Required";
			// The description is always passed here. AppendAbstractSpecificProperties hides it
			// through labelPosition when it is empty or rendered separately.
			description = this.Description;

			return WebLayoutHelper.Variable(this.GetVariableSDT(), variableName, description, null, properties);
		}

		// Uses the key "inviteMessage" with the raw text, whereas the web form uses "invitemsg"
		// with quotes parsed. Both paths share "MaxTextNumberLines".
		private void AppendAbstractSpecificProperties(Dictionary<string, object> properties)
		{
			if (!String.IsNullOrEmpty(this.InviteMessage) && !this.Readonly)
				properties["inviteMessage"] = this.InviteMessage;

			if (!this.Readonly && this.MaxNumbersOfLines > 0)
				properties["MaxTextNumberLines"] = this.MaxNumbersOfLines;

			// An empty description, or one generated as its own text block, turns off the built-in
			// label so the text is not shown twice.
			if (String.IsNullOrEmpty(this.Description) || WebFormHelper.ShouldGenerateSeparateDescription(this))
				properties["labelPosition"] = "None";

			if (!String.IsNullOrEmpty(this.Tooltip))
				properties.Add("title", WebLayoutHelper.ParseQuotesInText(this.Tooltip));
			if (!String.IsNullOrEmpty(this.AlternateText))
				properties["alt"] = WebLayoutHelper.ParseQuotesInText(this.AlternateText);

            // Date picker properties are appended last, after every other key has been set.
            AppendDatePickerProperties(properties);
		}
	}
}
