/*
 * Defines a designer node for a variable bound to one field of an SDT. The node renders that field
 * either as a concrete web form (GetWebForm) or as an abstract layout (GetAbstractWebForm). Each
 * of these takes a grid-column path when the direct parent is a GridColumnsNode, and an
 * attributes-section path otherwise. Both paths first build a fresh property dictionary with a
 * shared builder, then let a form-specific appender add or overwrite entries, so the builder must
 * run first. Theme defaults and variable definition resolve the SDT reference and read the item at
 * FieldSpecifier.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Types;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Artech.Genexus.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each VariableDef and ControlDef format holds an {InternalName} placeholder, so an
	// InternalName of "Price" gives names such as "GridKey_Price" or "TextBlock_var_Price".
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.FormNoGeneration, GridKeySDTRuleFormat, true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.FormNoGeneration, RowSelectedSDTRuleFormat, true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.FormNoGeneration, SelectedRowSummaryRuleFormat, true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.FormNoGeneration, IsVisibleSDTRuleFormat, true)]

	[ControlDef("Variable", ControlType_Enum.Attribute, ControlVisibilityType_Enum.FormEventsGenerator, SDTVarAssignmentExpRuleFormat, true)]
	[ControlDef("TableContainer", ControlType_Enum.Attribute, ControlVisibilityType_Enum.FormEventsGenerator, ContainerLabelRuleFormat, true)]
	[ControlDef("Label", ControlType_Enum.Attribute, ControlVisibilityType_Enum.FormEventsGenerator, TextBlockAssignmentExpRuleFormat, true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Attribute, ControlVisibilityType_Enum.FormEventsGenerator, RequiredSDTAssignmentRuleFormat, true)]
	[ControlDef("LeftText", ControlType_Enum.Attribute, ControlVisibilityType_Enum.FormEventsGenerator, LeftTextRuleFormat, true)]
	[ControlDef("RightText", ControlType_Enum.Attribute, ControlVisibilityType_Enum.FormEventsGenerator, RightTextRuleFormat, true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Attribute, ControlVisibilityType_Enum.FormEventsGenerator, RuntimeSelectorTextBlockRuleFormat, true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.Attribute, ControlVisibilityType_Enum.FormEventsGenerator, ContextHelpImageRuleFormat, true)]
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons),
		InternalNameVisible = false,
		InternalNameDescription = "Name",
		CaptionProperties = "SDT:Field")]
	public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses
	{
		// Several of these formats are also rebuilt by hand below with Fmt or string
		// interpolation, namely the TextBlock_var_, TextBlock_var_Required_, _var_LeftText and
		// _var_RightText names, so editing a format here means editing those call sites too.
		const string GridKeySDTRuleFormat = "GridKey_{InternalName}";
		const string RowSelectedSDTRuleFormat = "S_{InternalName}";
		const string SelectedRowSummaryRuleFormat = "SelectionSummary_{InternalName}";
		const string SDTVarAssignmentExpRuleFormat = "SDTVar_{InternalName}";
		const string RequiredSDTAssignmentRuleFormat = "TextBlock_var_Required_{InternalName}";
		const string TextBlockAssignmentExpRuleFormat = "TextBlock_var_{InternalName}";
		const string ContainerLabelRuleFormat = "Table_Container_{InternalName}";
		const string RightTextRuleFormat = "{InternalName}_var_RightText";
		const string LeftTextRuleFormat = "{InternalName}_var_LeftText";
		const string ContextHelpImageRuleFormat = "{InternalName}_var_ContextHelpImage";
		const string RuntimeSelectorTextBlockRuleFormat = "RunTimeSelector_TextBlock_{InternalName}";
		const string IsVisibleSDTRuleFormat = "IsVisibleSDTVar_{InternalName}";

		// The checks run in order: a DATE or DATETIME item wins over a check box or radio control
		// info. Only those three cases wrap the theme in a ClassType; otherwise the raw
		// defaultTheme string is returned, which is why the return type is object. The SDT
		// reference must resolve, because a null from GetSDTFromReference is dereferenced
		// directly.
		internal object GetDefaultThemeForItem(KBModel model, string defaultTheme, string dateTheme, string dateTimeTheme, string checkBoxTheme)
		{
			SDTItem item = GetSDTFromReference(this.SDT).InnerStructure.Get(this.FieldSpecifier);

			if (item.Type == eDBType.DATE)
			{
				return new ClassType(model, dateTheme);
			}
			if (item.Type == eDBType.DATETIME)
			{
				return new ClassType(model, dateTimeTheme);
			}
			if (IsControlInfo(ControlInfoNode.LanviRaControlType_Enum.CheckBox) || IsControlInfo(ControlInfoNode.LanviRaControlType_Enum.RadioButton))
			{
				return new ClassType(model, checkBoxTheme);
			}

			return defaultTheme;
		}

		// Non-Advanced generators always get "Label". Otherwise the class depends on the node's
		// position: under filters, under attributes of a grid or multiple selection, or elsewhere.
		// Each of these gets "_Block" appended when DescriptionLayout is "Top", e.g.
		// "TextBlock_FilterDesc_Block".
		private ClassType GetDefaultDescriptionThemeValue()
		{
			if (WebFormHelper.GetFormGeneratorType(GetPartOwner() as WebFormNode) != WebFormGenerators_Enum.Advanced)
			{
				return new ClassType(KBModel, "Label");
			}
			if (this.IsInsideParentType<FiltersNode>())
			{
				return new ClassType(KBModel, "TextBlock_FilterDesc{0}".Fmt(DescriptionLayout == "Top" ? "_Block" : ""));
			}

			AttributesNode parentNode = GetParent<AttributesNode>();
			if (parentNode != null && (parentNode.Parent is BaseGridNode || parentNode.Parent is MultipleSelectionNode))
			{
				return new ClassType(KBModel, "TextBlock_BoxTitle{0}".Fmt(DescriptionLayout == "Top" ? "_Block" : ""));
			}

			return new ClassType(KBModel, "TextBlock_TrnAttDesc{0}".Fmt(DescriptionLayout == "Top" ? "_Block" : ""));
		}

		public string GenerateWebDescription
		{
			get
			{
				// A null theme becomes an empty class string. The required-symbol label is emitted
				// only for editable, required nodes, right after the description label.
				string descriptionWebForm = WebForm.Label("TextBlock_var_{0}".Fmt(InternalName), (DescriptionTheme != null ? DescriptionTheme.ToString() : string.Empty), Description);
				string requiredLabelForm = (!Readonly && Required) ? WebForm.Label("TextBlock_var_Required_{0}".Fmt(InternalName), (RequiredSymbolTheme != null ? RequiredSymbolTheme.ToString() : string.Empty), RequiredSymbol) : string.Empty;
				return $"{descriptionWebForm}{requiredLabelForm}";
			}
		}

		// In a grid the description is carried in the column title. Outside a grid the description
		// is not emitted here, only the optional left and right text labels around the variable.
		public string GetWebForm(WebFormPart webFormPart)
		{
			if (this.GetParent() is GridColumnsNode)
			{
				Dictionary<string, object> properties;
				string themeStr;
				GetPropertiesForGridVariable(out properties, out themeStr);

				// The appender needs the dictionary created by GetPropertiesForGridVariable, so
				// this order cannot be swapped.
				this.AppendWebFormSpecificProperties(properties);

				// The title gets a required marker only when the node is editable and required,
				// e.g. Description "Amount" becomes "Amount *".
				return WebForm.GridVariable(GetVariableSDT(), themeStr.ToString(), "{0}{1}".Fmt(Description, (!Readonly && Required) ? " *" : string.Empty), Visible, null, properties);
			}

			Dictionary<string, object> props;
			string variableUsageClass;

			GetPropertiesForAttributesSectionVariable(out props, out variableUsageClass);
		
			AppendWebFormSpecificProperties(props);

			StringBuilder outputWebForm = new StringBuilder();

			// The left text label is appended before the variable and the right text label after
			// it, giving the on-screen order.
			if (!String.IsNullOrEmpty(LeftText))
			{
				outputWebForm.Append(WebForm.Label($"{InternalName}_var_LeftText", (LeftTextTheme != null ? LeftTextTheme.ToString() : String.Empty), LeftText));
			}

			outputWebForm.Append(WebForm.Variable(GetVariableSDT(), variableUsageClass, null, props));

			if (!String.IsNullOrEmpty(RightText))
			{
				outputWebForm.Append(WebForm.Label("{0}_var_RightText".Fmt(InternalName), (RightTextTheme != null ? RightTextTheme.ToString() : String.Empty), RightText));
			}

			return outputWebForm.ToString();
		}



		// The invite message and line limit apply only to editable nodes and are set through the
		// indexer, replacing any earlier value. "title" uses Add, which throws ArgumentException
		// if a control-info entry already added that key.
		private void AppendWebFormSpecificProperties(Dictionary<string, object> properties)
		{
			if (!Readonly && !String.IsNullOrEmpty(InviteMessage))
			{
				properties["invitemsg"] = WebLayoutHelper.ParseQuotesInText(InviteMessage);
			}

			if (!Readonly && MaxNumbersOfLines > 0)
			{
				properties["MaxTextNumberLines"] = MaxNumbersOfLines;
			}

			if (!String.IsNullOrEmpty(Tooltip))
			{
				properties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));
			}
		}

		// Width and height are emitted only when AutoResize is off, since an auto-resized control
		// ignores them. Format is written as its enum name through the type converter.
		// Control-info properties are merged after the base entries.
		private void GetPropertiesForAttributesSectionVariable(out Dictionary<string, object> properties, out string themeStr)
		{
			properties = new Dictionary<string, object>();

			properties.Add("ReadOnly", Readonly);

			properties.Add("AutoResize", AutoResize);

			properties.Add("FieldSpecifier", FieldSpecifier);

			properties.Add("ControlName", GetControlName("Variable"));

			if (!AutoResize)
			{
				if (!String.IsNullOrEmpty(Width))
				{
					properties.Add("GxWidth", Width);
				}

				if (!String.IsNullOrEmpty(Height))
				{
					properties.Add("GxHeight", Height);
				}
			}

			properties.Add("GxFormat", TypeDescriptor.GetConverter(typeof(Format_Enum)).ConvertToString(Format));

			ControlInfoNode controlInfoNode = GetChild("ControlInfo") as ControlInfoNode;
			if (controlInfoNode != null)
			{
				controlInfoNode.GetControlInfoProperties(properties);
			}

			themeStr = (Theme != null ? Theme.ToString() : String.Empty);
		}

		// This mirrors the attributes-section builder but uses Col-prefixed keys and takes the
		// field specifier from GetFieldSpecifier(). It also adds ReturnOnClick, which only grid
		// columns receive.
		private void GetPropertiesForGridVariable(out Dictionary<string, object> properties, out string themeStr)
		{
			properties = new Dictionary<string, object>();

			properties.Add("ColReadOnly", Readonly);

			properties.Add("ColAutoResize", AutoResize);

			properties.Add("FieldSpecifier", this.GetFieldSpecifier());

			properties.Add("ControlName", GetControlName("Variable"));

			if (!AutoResize)
			{
				if (!String.IsNullOrEmpty(Width))
				{
					properties.Add("ColWidth", Width);
				}

				if (!String.IsNullOrEmpty(Height))
				{
					properties.Add("Height", Height);
				}
			}

			themeStr = (Theme != null ? Theme.ToString() : String.Empty);

			properties.Add("ReturnOnClick", ReturnOnClick);

			ControlInfoNode controlInfoNode = GetChild("ControlInfo") as ControlInfoNode;
			if (controlInfoNode != null)
			{
				controlInfoNode.GetControlInfoProperties(properties);
			}
		}

		// Chooses the grid or attributes-section layout by the same parent test that GetWebForm
		// uses.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			if (this.GetParent() is GridColumnsNode)
			{
				return GetAbstractWebFormForGrid();
			}
			else
			{
				return GetAbstractWebFormForAttributesSection();
			}
		}

		private string GetAbstractWebFormForAttributesSection()
		{
			Dictionary<string, object> properties;
			string variableUsageClass;
			GetPropertiesForAttributesSectionVariable(out properties, out variableUsageClass);

			AppendAbstractSpecificProperties(properties);

			// " Attribute_Required" is added whenever Required is set, even if the node is
			// read-only, unlike the " *" marker, which also requires the node to be editable.
			variableUsageClass = variableUsageClass +
				(this.Required ? " Attribute_Required": String.Empty);
			string webFormDescription = this.Description;

			return WebLayoutHelper.Variable(GetVariableSDT(), variableUsageClass, webFormDescription, null, properties);
		}

		// The abstract form uses the key "inviteMessage" with the raw text, where the concrete
		// form uses "invitemsg" with quotes parsed. The label is hidden when there is no
		// description or when the description is generated as a separate control.
		private void AppendAbstractSpecificProperties(Dictionary<string, object> proprietiesObj)
		{
			if (!this.Readonly && !String.IsNullOrEmpty(InviteMessage))
			{
				proprietiesObj["inviteMessage"] = InviteMessage;
			}

			if (!Readonly && MaxNumbersOfLines > 0)
			{
				proprietiesObj["MaxTextNumberLines"] = MaxNumbersOfLines;
			}

			if (String.IsNullOrEmpty(Description) || WebFormHelper.ShouldGenerateSeparateDescription(this))
			{
				proprietiesObj["labelPosition"] = "None";
			}

			if (!String.IsNullOrEmpty(Tooltip))
			{
				proprietiesObj.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));
			}

			if (!String.IsNullOrEmpty(AlternateText))
			{
				proprietiesObj["alt"] = WebLayoutHelper.ParseQuotesInText(AlternateText);
			}
		}

		private string GetAbstractWebFormForGrid()
		{
			Dictionary<string, object> properties;
			string variableUsageClass;
			GetPropertiesForGridVariable(out properties, out variableUsageClass);

			// The class list is prefixed with a space so it can be concatenated onto an existing
			// class string. The four ShowIn flags select which screen sizes show the column.
			properties["ColumnClass"] = " " + Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClasses(false, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
			
			// This overwrites nothing set by the grid builder; it adds the column visibility only
			// for the abstract grid form.
			properties["ColVisible"] = Visible;

			if (!String.IsNullOrEmpty(InviteMessage) && !this.Readonly)
			{
				properties["invitemsg"] = WebLayoutHelper.ParseQuotesInText(InviteMessage);
			}

			if (!String.IsNullOrEmpty(Tooltip))
			{
				properties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));
			}

			if (!String.IsNullOrEmpty(this.AlternateText))
			{
				properties["alt"] = WebLayoutHelper.ParseQuotesInText(this.AlternateText);
			}


			string webFormDescription = "{0}{1}".Fmt(Description, (!Readonly && Required) ? " *" : String.Empty);


			return WebLayoutHelper.SimpleGridVariable(GetVariableSDT(), variableUsageClass, webFormDescription, null, properties);
		}



		// The Variable takes its type from the SDT item addressed by FieldSpecifier, so the SDT
		// reference must resolve to an SDT object.
		public void DefineVariableBasedOnSDTITem(Variable var)
		{
			SDTItem sdtItem = GetSDTFromReference(SDT).InnerStructure.Get(FieldSpecifier);
			var.DefineBasedOnSDTItem(sdtItem);
		}

		// The variables come entirely from GridHelper for this node; the variables part passed in
		// is not consulted.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varParts)
		{
			return GridHelper.GetGridVariable(this);
		}
		
		// True only inside a free-styled grid whose HasMemberProperties is set; any other parent,
		// or no grid at all, gives false.
		private bool NeedsIsVisibleVariable()
		{
			GridNode gridParent = GetParent<GridNode>();
			if (gridParent != null && gridParent.IsFreeStyled)
			{
				return gridParent.HasMemberProperties;
			}
			return false;
		}

		public BaseGridNode GetBaseGridNodeIfInsideGrid()
		{
			/*
			SDTVariables should be added on BaseGridNode and inherited classes.
			*/

			BaseGridNode parentBaseGrid = GetParent<BaseGridNode>();
			// Being nested under a BaseGridNode is not enough: the node must also be registered in
			// that grid's GridSDTVariables, otherwise null is returned.
			if(null != parentBaseGrid)
			{
				if (parentBaseGrid.GridSDTVariables.Contains(this))
				{
					return parentBaseGrid;
				}
			}

			return null;
		}

		// Returns null both when the reference is null and when it resolves to an object that is
		// not an SDT, so callers cannot tell these two cases apart.
		public SDT GetSDTFromReference(KBObjectReference objref)
		{
			if (objref != null)
			{
				KBObject sdtObj = objref.GetObject(KBModel);

				if (sdtObj is SDT)
					return sdtObj as SDT;
			}

			return null;
		}
	}
}
