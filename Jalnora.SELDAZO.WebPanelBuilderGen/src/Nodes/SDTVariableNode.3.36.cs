/*
 * Turns a designer node bound to one field of an SDT into web form markup, in a classic form
 * (GetWebForm) and an abstract, responsive form (GetAbstractWebForm), and lists the helper
 * variables the node needs. Both form paths branch on whether the parent is a GridColumnsNode.
 * Grid columns get "Col"-prefixed property keys, and other placements get attribute-section keys.
 * Each path builds a property dictionary, appends form-specific entries, then hands it to WebForm
 * or WebLayoutHelper. Default themes come from the SDT item's DB type, its control info and where
 * the node sits in the tree.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Helpers;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.UI.Panes.StandardObjectEditor;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The ControlDef and VariableDef patterns substitute the node's InternalName, so a node named
	// "Price" yields controls such as "SDTVar_Price" and "TextBlock_var_Price" and variables such
	// as "GridKey_Price". The literal names built in GetWebForm and GenerateWebDescription follow
	// the same patterns.
	[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinitionAttribute("SDTVariable",
		false,
		"LanviRa.Resources.Icons, SDT",
		typeof(LanviRa.Resources.Icons),
		InternalNameVisible = false,
		InternalNameDescription = "Name",
		CaptionProperties = "SDT:Field")
	]

	//ControlDef
	[ControlDef("Variable", ControlType_Enum.GxTextBlockControl, ControlVisibilityType_Enum.PartSpecificCondition, "SDTVar_{InternalName}", true)]
	[ControlDef("Label", ControlType_Enum.GxTextBlockControl, ControlVisibilityType_Enum.PartSpecificCondition, "TextBlock_var_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.GxTextBlockControl, ControlVisibilityType_Enum.PartSpecificCondition, "{InternalName}_var_LeftText", true)]
	[ControlDef("RightText", ControlType_Enum.GxTextBlockControl, ControlVisibilityType_Enum.PartSpecificCondition, "{InternalName}_var_RightText", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.GxTextBlockControl, ControlVisibilityType_Enum.PartSpecificCondition, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.GxTextBlockControl, ControlVisibilityType_Enum.PartSpecificCondition, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("TableContainer", ControlType_Enum.GxTextBlockControl, ControlVisibilityType_Enum.PartSpecificCondition, "Table_Container_{InternalName}", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.GxTextBlockControl, ControlVisibilityType_Enum.PartSpecificCondition, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.GxTextBlockControl, ControlVisibilityType_Enum.PartSpecificCondition, "{InternalName}_ColumnsFilterSection", true)]

	//Variable
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.PartSpecificCondition, "SelectionSummary_{InternalName}", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.PartSpecificCondition, "IsVisibleSDTVar_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.PartSpecificCondition, "S_{InternalName}", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.PartSpecificCondition, "GridKey_{InternalName}", true)]
	public partial class SDTVariableNode :
		BaseDesignerNode,
		INoSkip,
		IWebFormGenerator,
		IAbstractWebFormGenerator,
		INodeIsVisibleProperty,
		INodeGetDefaultValue,
		IVariablesGenerator,
		IGridSDTVariableNode,
		IGridItem,
		IGetAvailableConditionalColumnClasses
	{
		// Requires SDT to resolve to an SDT and FieldSpecifier to name an SDTItem, because the
		// result is dereferenced and cast without checks. DATE is tested before DATE_TIME, and
		// both are tested before the checkbox control types. The fallback returns the plain
		// defaultTheme string rather than a ClassType, which is why the return type is object.
		internal object GetDefaultThemeForItem(KBModel model, string defaultTheme, string dateTheme, string dateTimeTheme, string checkBoxTheme)
		{
			SDTItem sdtItem = (SDTItem)GetSDTFromReference(SDT).Structure.Get(FieldSpecifier);

			if (sdtItem.DBType == eDBType.DATE)
				return new ClassType(model, dateTheme);

			if (sdtItem.DBType == eDBType.DATE_TIME)
				return new ClassType(model, dateTimeTheme);

			if (IsControlInfo(Jalnora.SELDAZO.Common.LanviRaControlType_Enum.CheckBoxTag) || IsControlInfo(Jalnora.SELDAZO.Common.LanviRaControlType_Enum.CheckBox))
				return new ClassType(model, checkBoxTheme);

			return defaultTheme;
		}

		// The first matching rule wins: a classic layout always gives "Label" regardless of
		// position. Inside filters, a "Top" DescriptionLayout gives "TextBlock_FilterDesc_Block"
		// and any other layout gives "TextBlock_FilterDesc".
		private ClassType GetDefaultDescriptionThemeValue()
		{
			// Assumes the root node is a WebFormNode; any other root makes the cast null and the
			// property access throws.
			if ((Instance.RootNode as WebFormNode).FormLayout == WebFormGenerators_Enum.Classic)
				return new ClassType(Model, "Label");

			if (IsInsideParentType<FiltersNode>())
				return new ClassType(Model, String.Format("TextBlock_FilterDesc{0}", DescriptionLayout == "Top" ? "_Block" : ""));

			AttributesNode attributesNode = GetParent<AttributesNode>();
			if (attributesNode != null)
			{
				// Only an AttributesNode directly under a multiple-selection or grid node gets the
				// box-title theme; any other AttributesNode falls through to TextBlock_TrnAttDesc.
				if (attributesNode.Parent is MultipleSelectionNode || attributesNode.Parent is BaseGridNode)
					return new ClassType(Model, String.Format("TextBlock_BoxTitle{0}", DescriptionLayout == "Top" ? "_Block" : ""));
			}

			return new ClassType(Model, String.Format("TextBlock_TrnAttDesc{0}", DescriptionLayout == "Top" ? "_Block" : ""));
		}

		public string GenerateWebDescription
		{
			// Emits the label text block and, only for editable required fields, a second block
			// holding RequiredSymbol. A null theme becomes an empty class string.
			get
			{
				return WebForm.TextBlock(string.Format("TextBlock_var_{0}", InternalName), DescriptionTheme != null ? DescriptionTheme.ToString() : String.Empty, Description) +
				((!Readonly && Required) ? WebForm.TextBlock(string.Format("TextBlock_var_Required_{0}", InternalName), RequiredSymbolTheme != null ? RequiredSymbolTheme.ToString() : String.Empty, RequiredSymbol) : string.Empty);
			}
		}

		public string GetWebForm(WebFormPart webFormPart)
		{
			string theme;
			Dictionary<string, object> properties;
			if (Parent is GridColumnsNode)
			{
				// Grid columns carry the description as the column title, so no separate left or
				// right text blocks are produced here.
				GetPropertiesForGridVariable(out properties, out theme);
				AppendWebFormSpecificProperties(properties);
				// An editable required column gets " *" appended, so a description "Name" is
				// emitted as "Name *".
				return WebForm.GridVariable(GetVariableSDT(), theme, string.Format("{0}{1}", Description, (!Readonly && Required) ? " *" : ""), Visible, null, properties);
			}
			else
			{
				// Output order is left text, then the variable, then right text, and each text
				// block is emitted only when its text is non-empty.
				StringBuilder rightAndLeftTextBlocksWebFormText = new StringBuilder();
				GetPropertiesForAttributesSectionVariable(out properties, out theme);
				AppendWebFormSpecificProperties(properties);
				if (!string.IsNullOrEmpty(LeftText))
					rightAndLeftTextBlocksWebFormText.Append(WebForm.TextBlock(string.Format("{0}_var_LeftText", InternalName), LeftTextTheme != null ? LeftTextTheme.ToString() : string.Empty, LeftText));
				rightAndLeftTextBlocksWebFormText.Append(WebForm.Variable(GetVariableSDT(), theme, null, properties));
				if (!string.IsNullOrEmpty(RightText))
					rightAndLeftTextBlocksWebFormText.Append(WebForm.TextBlock(string.Format("{0}_var_RightText", InternalName), RightTextTheme != null ? RightTextTheme.ToString() : string.Empty, RightText));
				return rightAndLeftTextBlocksWebFormText.ToString();
			}
		}

		private void AppendWebFormSpecificProperties(Dictionary<string, object> properties)
		{
			// The indexer is used for invitemsg and MaxTextNumberLines, so they replace any
			// earlier value. "title" uses Add, which throws if that key is already present.
			if (!Readonly && !string.IsNullOrEmpty(InviteMessage))
				properties["invitemsg"] = WebLayoutHelper.ParseQuotesInText(InviteMessage);

			if (!Readonly && MaxNumbersOfLines > 0)
				properties["MaxTextNumberLines"] = MaxNumbersOfLines;

			if (!string.IsNullOrEmpty(Tooltip))
				properties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));
		}

		// Width and Height are emitted only when AutoResize is off, since auto-resize sizing
		// ignores them. Format is turned into its enum string through the type converter, not
		// ToString.
		private void GetPropertiesForAttributesSectionVariable(out Dictionary<string, object> properties, out string themeStr)
		{
			properties = new Dictionary<string, object>();
			properties.Add("ReadOnly", Readonly);
			properties.Add("AutoResize", AutoResize);
			properties.Add("FieldSpecifier", FieldSpecifier);
			properties.Add("ControlName", GetControlNameOverridable("Variable"));
			if (!AutoResize)
			{
				if (!String.IsNullOrEmpty(Width))
					properties.Add("GxWidth", Width);
				if (!String.IsNullOrEmpty(Height))
					properties.Add("GxHeight", Height);
			}
			properties.Add("GxFormat", TypeDescriptor.GetConverter(typeof(Format_Enum)).ConvertToString(Format));

			ControlInfoNode controlInfoNode;
			if ((controlInfoNode = GetChild("ControlInfo") as ControlInfoNode) != null)
			{
				controlInfoNode.GetControlInfoProperties(properties);
			}
			themeStr = Theme != null ? Theme.ToString() : string.Empty;
		}

		// Same shape as the attribute-section builder, but keys carry the "Col" prefix (Height
		// does not), the field comes from GetFieldSpecifier(), and ReturnOnClick is added.
		private void GetPropertiesForGridVariable(out Dictionary<string, object> properties, out string themeStr)
		{
			properties = new Dictionary<string, object>();
			properties.Add("ColReadOnly", Readonly);
			properties.Add("ColAutoResize", AutoResize);
			properties.Add("FieldSpecifier", GetFieldSpecifier());
			properties.Add("ControlName", GetControlNameOverridable("Variable"));
			if (!AutoResize)
			{
				if (!String.IsNullOrEmpty(Width))
					properties.Add("ColWidth", Width);
				if (!String.IsNullOrEmpty(Height))
					properties.Add("Height", Height);
			}
			themeStr = Theme != null ? Theme.ToString() : string.Empty;
			properties.Add("ReturnOnClick", ReturnOnClick);
			ControlInfoNode controlInfoNode;
			if ((controlInfoNode = GetChild("ControlInfo") as ControlInfoNode) != null)
			{
				controlInfoNode.GetControlInfoProperties(properties);
			}
		}

		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			if (Parent is GridColumnsNode)
				return GetAbstractWebFormForGrid();
			else
				return GetAbstractWebFormForAttributesSection();
		}

		private string GetAbstractWebFormForAttributesSection()
		{
			string varName, description;
			Dictionary<string, object> properties;
			// The out value here is the theme string, not a name. Required then appends a class,
			// so theme "Attribute" becomes "Attribute Attribute_Required".
			GetPropertiesForAttributesSectionVariable(out properties, out varName);
			AppendAbstractSpecificProperties(properties);
			if (Required) varName += " " +"Attribute_Required";
			description = Description;

			return WebLayoutHelper.Variable(GetVariableSDT(), varName, description, null, properties);
		}

		private void AppendAbstractSpecificProperties(Dictionary<string, object> properties)
		{
			if (!Readonly && !string.IsNullOrEmpty(InviteMessage))
				properties["inviteMessage"] = InviteMessage;

			if (!Readonly && MaxNumbersOfLines > 0)
				properties["MaxTextNumberLines"] = MaxNumbersOfLines;

			// The built-in label is suppressed when there is no description or when a separate
			// description is generated for this node, so the text does not appear twice.
			if (string.IsNullOrEmpty(Description) || WebFormHelper.ShouldGenerateSeparateDescription(this))
				properties["labelPosition"] = "None";

			if (!string.IsNullOrEmpty(Tooltip))
				properties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));

			// "alt" is added only on the abstract path; the classic path in
			// AppendWebFormSpecificProperties never sets it.
			if (!String.IsNullOrEmpty(AlternateText))
				properties["alt"] = WebLayoutHelper.ParseQuotesInText(AlternateText);
		}

		private string GetAbstractWebFormForGrid()
		{
			string varName; Dictionary<string, object> properties;
			GetPropertiesForGridVariable(out properties, out varName);
			// Requires a GridNode ancestor. Responsive classes for each screen size are joined
			// with spaces, for example two classes become "a b".
			properties["ColumnClass"] = string.Join(" ", WebLayoutHelper.GetResponsiveColumnClasses(GetParent<GridNode>().GetLayoutItemDefinition(this), false, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge).ToArray());
			properties["ColVisible"] = Visible;
			// Unlike the attribute-section path, MaxTextNumberLines and labelPosition are not set
			// for grid columns.
			if (!Readonly && !String.IsNullOrEmpty(InviteMessage))
				properties["invitemsg"] = WebLayoutHelper.ParseQuotesInText(InviteMessage);
			if (!String.IsNullOrEmpty(Tooltip))
				properties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));
			if (!String.IsNullOrEmpty(AlternateText))
				properties["alt"] = WebLayoutHelper.ParseQuotesInText(AlternateText);

			return WebLayoutHelper.SimpleGridVariable(GetVariableSDT(), varName, string.Format("{0}{1}", Description, (!Readonly && Required) ? " *" : ""), null, properties);
		}

		public void DefineVariableBasedOnSDTITem(Variable var)
		{
			// Resolves the same SDT item as GetDefaultThemeForItem, with the same preconditions,
			// and passes it to the variable's IsSameAsSDTItem.
			SDTItem sdtItem = (SDTItem)GetSDTFromReference(SDT).Structure.Get(FieldSpecifier);
			var.IsSameAsSDTItem(sdtItem);
		}

		public IEnumerable<FormVariable> GetVariables(VariablesPart varParts)
		{
			// Concatenates the four helper-variable sources into a single sequence.
			return CollectionUtils.Merge<FormVariable>(
				GetSelectionSummaryVariable(varParts),
				GetIsVisibleSDTVariableForGrid(varParts),
				GetRowSelectionVariableForGrid(),
				GetGridKeyVariable()
			);
		}

		// An IsVisible variable is considered only inside a GridNode that allows column selection;
		// the grid then decides through NeedsEventWithEachCol.
		private bool NeedsIsVisibleVariable()
		{
			GridNode grid = GetParent<GridNode>();
			if (grid != null && grid.AllowColumnsSelection)
				return grid.NeedsEventWithEachCol();

			return false;
		}

		public string GetColumnFiltersSectionControlName()
		{
			return GetControlNameOverridable("ColumnsFilterSection");
		}

		public BaseGridNode GetBaseGridNodeIfInsideGrid()
		{
			// Returns the grid only when this node is registered in its GridSDTVariables. A node
			// nested under a grid without being listed gets null.
			BaseGridNode baseGridNode = GetParent<BaseGridNode>();
			if (baseGridNode != null && baseGridNode.GridSDTVariables.Contains(this))
				return baseGridNode;
			return null;
		}

		public SDT GetSDTFromReference(KBObjectReference objref)
		{
			// A null reference, an unresolved reference or an object of another type all yield
			// null.
			if (objref != null)
			{
				KBObject objectDescriptor = objref.Resolve(Model);
				if (objectDescriptor != null && objectDescriptor is SDT)
					return (SDT)objectDescriptor;
			}
			return null;
		}

		public string GetVariableSDT()
		{
			// Requires a root node; without one it throws a WebPanelDesignerException whose
			// message names Field, otherwise it delegates to the overload that takes the root.
			BaseDesignerNode sdt = GetRootNode();
			if (sdt == null)
				throw new WebPanelDesignerException(string.Format("Error in structure of Transaction: not valid parent found for Field: {0}", Field));

			return GetVariableSDT(sdt);
		}
	}
}
