/*
 * Models an SDT-typed variable placed on a designed web panel and turns it into form markup,
 * variable definitions and theme defaults. Form generation has a classic and an abstract path, and
 * each path branches on whether the parent collection is a grid's column list or an attributes
 * section. Both paths start from the same property-building helpers, then add mode-specific keys
 * before handing the dictionary to a layout helper. GetVariables yields the SDT-backed variable
 * and, only for grids with a datasource and unmatched items, an extra boolean visibility variable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Helpers;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Helpers.Attributes;
using Jalnora.Common.Helpers.BitmapHelper;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Objects.Procedural;
using Jalnora.Genexus.Common.Objects.Properties;
using Jalnora.Genexus.Common.Outputs;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Services;
using Jalnora.SELDAZO.Common.UI.SearchComponent;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UI;
using Jalnora.SELDAZO.ObjectDesigner.UI.TextEditors.CStyleLanguage;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.Common.UI.PropertyGridSQLDescriptorEditor;
using Jalnora.SELDAZO.Common.Helpers.SearchComponent;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Components;
using Jalnora.SELDAZO.Common.Nodes.WebPanel;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each control and variable name is a template in which {InternalName} is replaced by the
	// node's name; GenerateWebDescription and GetWebForm build some of these names by hand, such
	// as "TextBlock_var_{0}" and "{0}_var_LeftText", so a renamed template here must be matched
	// there.
	[
	NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field"),
	ControlDef("ContextHelpImage", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "{InternalName}_var_ContextHelpImage", true),
	ControlDef("TableContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.Private,"Table_Container_{InternalName}", true),
	ControlDef("RequiredTextBlock", ControlType_Enum.Control, ControlVisibilityType_Enum.Private,"TextBlock_var_Required_{InternalName}", true),
	ControlDef("ColumnsFilterSection", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "{InternalName}_ColumnsFilterSection", true),
	ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "RunTimeSelector_TextBlock_{InternalName}", true),
	ControlDef("RightText", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "{InternalName}_var_RightText", true),
	VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Private, "IsVisibleSDTVar_{InternalName}", true),
	VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Private, "S_{InternalName}", true),
	VariableDef("GridKeySDT", VariableVisibilityType_Enum.Private, "GridKey_{InternalName}", true),
	ControlDef("Label", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "TextBlock_var_{InternalName}", true),
	ControlDef("LeftText", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "{InternalName}_var_LeftText", true),
	VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Private, "SelectionSummary_{InternalName}", true),
	ControlDef("Variable", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "SDTVar_{InternalName}", true)
	]
	public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses
	{
		#region [recursive stuffs]

		// Resolves the SDT item named by FieldSpecifier and tests date, then datetime, then a
		// check box or boolean button control, so a DATE item shown as a check box still gets
		// dateTheme; special cases return a ClassType while the fallback returns the plain
		// defaultTheme string, hence the object return type.
		internal object GetDefaultThemeForItem(Jalnora.Architecture.Common.Objects.KBModel model, string defaultTheme, string dateTheme, string dateTimeTheme, string checkBoxTheme)
		{
			Jalnora.Genexus.Common.Parts.SDT.SDTItem sdtItem =
					GetSDTFromReference(SDT).Cast(FieldSpecifier);
			// Dates
			if (sdtItem.Type == Jalnora.Genexus.Common.eDBType.DATE)
				return new ClassType(model, dateTheme);

			//DateTimes
			if (sdtItem.Type == Jalnora.Genexus.Common.eDBType.DATETIME)
				return new ClassType(model, dateTimeTheme);

			//Controls
			if (IsControlInfo(LanviRaControlType_Enum.CheckBox) || IsControlInfo(LanviRaControlType_Enum.BooleanButton))
				return new ClassType(model, checkBoxTheme);

			//Other Types
			return defaultTheme;
		}

		// Chooses the description text block class by context, with a "_Block" suffix only when
		// DescriptionLayout is "Top"; for example, a node under a FiltersNode with a top layout
		// gets "TextBlock_FilterDesc_Block".
		private ClassType GetDefaultDescriptionThemeValue()
		{
			AttributesNode attrNode;
			WebFormNode webFormNode = Instance.RootNode as WebFormNode;
			// The abstract generator uses one "Label" class whatever the node's position, so this
			// test must come before the context checks.
			if (webFormNode.WebFormGenerator == WebFormGenerators_Enum.Abstract)
			{
				return new ClassType(GetKBModel(), "Label");
			}

			// Filters are checked before grid attributes, so a filter context wins even if an
			// AttributesNode is also an ancestor.
			if (IsInsideParentType<FiltersNode>())
				return new ClassType(GetKBModel(), string.Format("TextBlock_FilterDesc{0}", DescriptionLayout == "Top" ? "_Block" : ""));

			attrNode = GetParent<AttributesNode>();
			if (attrNode != null && (attrNode.Parent is BaseGridNode || attrNode.Parent is MultipleSelectionNode))
			{
				return new ClassType(GetKBModel(), string.Format("TextBlock_BoxTitle{0}", DescriptionLayout == "Top" ? "_Block" : ""));
			}

			return new ClassType(GetKBModel(), string.Format("TextBlock_TrnAttDesc{0}", DescriptionLayout == "Top" ? "_Block" : ""));
		}
		#endregion


		#region Generation methods


		#region Web Form methods
		// Concatenates the label control name, its theme, the description and, only for an
		// editable required field, the required marker block; with InternalName "Age" it starts
		// "TextBlock_var_Age" and may end with "TextBlock_var_Required_Age" plus the required
		// theme and symbol.
		public string GenerateWebDescription
		{
			get
			{
				return string.Format("TextBlock_var_{0}", InternalName) +
						(DescriptionTheme != null ? DescriptionTheme.ToString() : string.Empty) +
						Description +
						(!Readonly && Required ? string.Format("TextBlock_var_Required_{0}", InternalName) + (RequiredSymbolTheme != null ? RequiredSymbolTheme.ToString() : string.Empty) + RequiredSymbol : string.Empty);
			}
		}

		// A node under GridColumnsNode becomes a grid column whose caption gets " *" when editable
		// and required; anywhere else the variable is emitted with optional left and right text
		// blocks around it, in that order.
		public string GetWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
		{
			Dictionary<string, Object> properties;
			string themeStr;

			if (GetParent<BaseCollectionNode>() is GridColumnsNode)
			{
				GetPropertiesForGridVariable(out properties, out themeStr);
				AppendWebFormSpecificProperties(properties);

				return WebForm.GridVariable(GetVariableSDT(), themeStr, string.Format("{0}{1}", Description, !Readonly && Required ? " *" : ""), Visible, null, properties);
			}
			else
			{
				var sb = new StringBuilder();

				GetPropertiesForAttributesSectionVariable(out properties, out themeStr);
				AppendWebFormSpecificProperties(properties);

				//left textblock
				if (!string.IsNullOrEmpty(LeftText))
					sb.Append(string.Format("{0}_var_LeftText", InternalName) + (LeftTextTheme != null ? LeftTextTheme.ToString() : string.Empty) + LeftText);

				sb.Append(WebForm.Variable(GetVariableSDT(), themeStr, null, properties));

				//right textblock
				if (!string.IsNullOrEmpty(RightText))
					sb.Append(string.Format("{0}_var_RightText", InternalName) + (RightTextTheme != null ? RightTextTheme.ToString() : string.Empty) + RightText);

				return sb.ToString();
			}
		}

		// Invite message and line count apply only to editable fields and use the indexer, so they
		// overwrite earlier values; "title" is added with Add, which throws ArgumentException if
		// the key already exists.
		private void AppendWebFormSpecificProperties(Dictionary<string, Object> properties)
		{
			if (!this.Readonly && !string.IsNullOrEmpty(this.InviteMessage))
				properties["invitemsg"] = WebLayoutHelper.ParseQuotesInText(this.InviteMessage);

			if (!this.Readonly && this.MaxNumbersOfLines > 0)
				properties["MaxTextNumberLines"] = this.MaxNumbersOfLines;

			if (!string.IsNullOrEmpty(this.Tooltip))
				properties.Add("title", WebLayoutHelper.ParseQuotesInText(this.Tooltip));
		}

		// Width and height go out only when AutoResize is off and they are non-empty; the theme
		// string is empty when no Theme is set.
		private void GetPropertiesForAttributesSectionVariable(out Dictionary<string, Object> properties, out string themeStr)
		{
			properties = new Dictionary<string, object>();

			properties.Add("ReadOnly", this.Readonly);
			properties.Add("AutoResize", this.AutoResize);
			properties.Add("FieldSpecifier", this.FieldSpecifier);
			properties.Add("ControlName", this.GetOutput("Variable"));

			if (!this.AutoResize)
			{
				if (!string.IsNullOrEmpty(this.Width))
					properties.Add("GxWidth", this.Width);

				if (!string.IsNullOrEmpty(this.Height))
					properties.Add("GxHeight", this.Height);
			}

			// Format is written as its enum description, not as the raw enum value.
			properties.Add("GxFormat", EnumHelper.GetValueIdEnumDescription(typeof(Format_Enum), Format));

			// The ControlInfo child, when present, contributes its properties after the base keys
			// are in place.
			ControlInfoNode infoNode = this.GetChildByType("ControlInfo") as ControlInfoNode;
			if (infoNode != null)
				infoNode.GetControlInfoProperties(properties);

			themeStr = Theme != null ? Theme.ToString() : string.Empty;
		}

		// Grid columns use "Col"-prefixed keys, take the field specifier from GetFieldSpecifier()
		// instead of the FieldSpecifier property, and add ReturnOnClick.
		private void GetPropertiesForGridVariable(out Dictionary<string, Object> properties, out string themeStr)
		{
			properties = new Dictionary<string, object>();

			properties.Add("ColReadOnly", this.Readonly);
			properties.Add("ColAutoResize", this.AutoResize);
			properties.Add("FieldSpecifier", this.GetFieldSpecifier());
			properties.Add("ControlName", this.GetOutput("Variable"));

			if (!this.AutoResize)
			{
				if (!string.IsNullOrEmpty(this.Width))
					properties.Add("ColWidth", this.Width);

				if (!string.IsNullOrEmpty(this.Height))
					properties.Add("Height", this.Height);
			}

			themeStr = Theme != null ? Theme.ToString() : string.Empty;
			properties.Add("ReturnOnClick", this.ReturnOnClick);

			ControlInfoNode infoNode = this.GetChildByType("ControlInfo") as ControlInfoNode;
			if (infoNode != null)
				infoNode.GetControlInfoProperties(properties);
		}
		#endregion

		#region Abstract Web Form methods

		// Uses the same parent test as GetWebForm, so a node is a grid column in both generators
		// or in neither.
		public string GetAbstractWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
		{
			if (GetParent<BaseCollectionNode>() is GridColumnsNode)
				return GetAbstractWebFormForGrid();

			return GetAbstractWebFormForAttributesSection();
		}

		// Unlike the classic path, the required class is added whenever Required is set, even when
		// read-only; a theme "Attribute" becomes "Attribute Attribute_Required".
		private string GetAbstractWebFormForAttributesSection()
		{
			Dictionary<string, Object> properties;
			string themeStr;

			GetPropertiesForAttributesSectionVariable(out properties, out themeStr);
			AppendAbstractSpecificProperties(properties);

			string label = Description;

			string globalLabel = themeStr;
			if (Required)
				globalLabel += " Attribute_Required";

			return WebLayoutHelper.Variable(GetVariableSDT(), globalLabel, label, null, properties);
		}

		// The abstract layout takes "inviteMessage" without quote parsing, whereas the classic
		// path writes "invitemsg" parsed.
		private void AppendAbstractSpecificProperties(Dictionary<string, Object> properties)
		{
			if (!this.Readonly && !string.IsNullOrEmpty(this.InviteMessage))
				properties["inviteMessage"] = this.InviteMessage;

			if (!this.Readonly && this.MaxNumbersOfLines > 0)
				properties["MaxTextNumberLines"] = this.MaxNumbersOfLines;

			// The built-in label is suppressed when there is no description or when a separate
			// description control is generated, so the text does not appear twice.
			if (string.IsNullOrEmpty(this.Description) || WebFormHelper.ShouldGenerateSeparateDescription(this))
				properties["labelPosition"] = "None";

			if (!string.IsNullOrEmpty(this.Tooltip))
				properties.Add("title", WebLayoutHelper.ParseQuotesInText(this.Tooltip));

			if (!string.IsNullOrEmpty(this.AlternateText))
				properties["alt"] = WebLayoutHelper.ParseQuotesInText(this.AlternateText);
		}

		private string GetAbstractWebFormForGrid()
		{
			Dictionary<string, Object> properties;
			string themeStr;

			GetPropertiesForGridVariable(out properties, out themeStr);
			// Responsive classes come from the enclosing grid's layout style and the four ShowIn
			// flags, joined with single spaces into one class attribute.
			properties["ColumnClass"] = String.Join(" ", WebLayoutHelper.GetResponsiveColumnClasses(this.GetParent<GridNode>().GetGridLayoutStyle(this), false, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge).ToArray());

			// Column visibility is carried as a property here, whereas the classic grid path
			// passes Visible as an argument.
			properties["ColVisible"] = Visible;

			if (!this.Readonly && !string.IsNullOrEmpty(this.InviteMessage))
				properties["invitemsg"] = WebLayoutHelper.ParseQuotesInText(this.InviteMessage);

			if (!string.IsNullOrEmpty(this.Tooltip))
				properties.Add("title", WebLayoutHelper.ParseQuotesInText(this.Tooltip));

			if (!string.IsNullOrEmpty(this.AlternateText))
				properties["alt"] = WebLayoutHelper.ParseQuotesInText(AlternateText);

			return WebLayoutHelper.SimpleGridVariable(GetVariableSDT(), themeStr, string.Format("{0}{1}", Description, !Readonly && Required ? " *" : ""), null, properties);
		}

		#endregion

		// Resolves the SDT item for FieldSpecifier and hands it to the grid variable definition
		// routine.
		public void DefineVariableBasedOnSDTITem(Jalnora.Genexus.Common.Variable var)
		{
			Jalnora.Genexus.Common.Parts.SDT.SDTItem sdtItem = GetSDTFromReference(SDT).Cast(FieldSpecifier);
			DefineVariableForGrid(var, sdtItem);
		}

		#endregion

		#region IVariablesGenerator
		// As an iterator, nothing here runs until enumeration; GetTheme is then called before the
		// variable is resolved, and the variable is marked with ItmType "Script".
		public IEnumerable<FormVariable> GetVariables(VariablesPart varParts)
		{
			GetTheme();

			Variable variable = this.GetVariable(FieldSpecifier);
			variable.Properties[Variable.PropertiesNames.ItmType] = "Script";

			yield return new FormVariable(variable);

			// The visibility flag is a boolean, non-SDT "Aux" variable named from the
			// IsVisibleSDTVariable template, e.g. "IsVisibleSDTVar_Age".
			if (NeedsIsVisibleVariable())
			{
				Variable visVariable = new Variable(this.GetKBModel());
				visVariable.Name = GetOutput("IsVisibleSDTVariable");
				visVariable.Type = eDBType.BOOLEAN;
				visVariable.SDTMember = false;
				visVariable.Properties[Variable.PropertiesNames.ItmType] = "Aux";
				yield return new FormVariable(visVariable);
			}
		}

		// True only when an enclosing grid has a datasource and reports unmatched items; without a
		// grid or a datasource no visibility variable is produced.
		private bool NeedsIsVisibleVariable()
		{
			GridNode gridNode = this.GetParent<GridNode>();

			if (gridNode != null && gridNode.HasDatasource)
				return gridNode.HasUnmatchedItems;

			return false;
		}
		#endregion

		// Resolves the ColumnsFilterSection template, e.g. "Age_ColumnsFilterSection" for
		// InternalName "Age".
		public string GetColumnFiltersSectionControlName()
		{
			return this.GetOutput("ColumnsFilterSection");
		}

		// Returns the enclosing grid only if it lists this node among its GridSDTVariables; a node
		// merely nested under a grid gets null.
		public BaseGridNode GetBaseGridNodeIfInsideGrid()
		{
			BaseGridNode gridNode = GetParent<BaseGridNode>();
			if (gridNode != null && gridNode.GridSDTVariables.Contains(this))
			{
				return gridNode;
			}
			return null;
		}
	}
}
