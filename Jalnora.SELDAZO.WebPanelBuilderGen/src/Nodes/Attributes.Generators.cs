/*
 * Declares SDTVariableNode's designer metadata and produces its web form markup. The class
 * attributes register icons and name templates for the controls, variables and methods the node
 * owns, each filled from {InternalName}. GetWebForm builds a property dictionary in one of two
 * shapes: grid-column keys when the parent is a GridColumnsNode, attribute-section keys otherwise.
 * AppendWebFormSpecificProperties then adds the invite message, line limit and tooltip, and the
 * WebForm helpers emit the markup. In the attributes section, optional left and right text blocks
 * surround the variable.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using NamingHelpersClass = Jalnora.SELDAZO.Common.Helpers.NamingHelpers;
using Jalnora.SELDAZO.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each ControlDef, VariableDef and MethodDef pairs a logical key with a name template;
	// GetControlName("Variable") below resolves the "SDTVar_{InternalName}" entry.
	[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinitionAttribute("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible = false,
							InternalNameDescription = "Name", CaptionProperties = "SDT:Field", ImageProperties = "ElementRelativePosition:Visible:Required")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.IconDef("SDT", "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons))]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.IconDef("SDTItemRequired", "LanviRa.Resources.Icons, SDTItemRequired", typeof(LanviRa.Resources.Icons))]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.IconDef("SDTItemSameRow", "LanviRa.Resources.Icons, SDTItemSameRow", typeof(LanviRa.Resources.Icons))]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.IconDef("SDTItemSameRowRequired", "LanviRa.Resources.Icons, SDTItemSameRowRequired", typeof(LanviRa.Resources.Icons))]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.IconDef("InvisibleSDTItem", "LanviRa.Resources.Icons, InvisibleSDTItem", typeof(LanviRa.Resources.Icons))]

	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("Variable", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Private, "SDTVar_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("Label", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Private, "TextBlock_var_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("LeftText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Private, "{InternalName}_var_LeftText", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("RightText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Private, "{InternalName}_var_RightText", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("RequiredTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Private, "TextBlock_var_Required_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("ContextHelpImage", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Private, "{InternalName}_var_ContextHelpImage", true)]

	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("Iterator", VariableVisibilityType_Enum.Private, "{InternalName}_Iterator", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("MatchCount", VariableVisibilityType_Enum.Private, "{InternalName}_MatchCount", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("K2BDynamicComboValues", VariableVisibilityType_Enum.Private, "{InternalName}_DynamicComboValues", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("K2BDynamicComboCategoryValue", VariableVisibilityType_Enum.Private, "{InternalName}_DynamicComboCategoryValue", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("K2BDynamicComboValue", VariableVisibilityType_Enum.Private, "{InternalName}_DynamicComboValue", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Private, "S_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Private, "SelectionSummary_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("K2BDynamicComboSourceDPItem", VariableVisibilityType_Enum.Private, "{InternalName}_SourceDPItem", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridKeySDT", VariableVisibilityType_Enum.Private, "GridKey_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Private, "IsVisibleSDTVar_{InternalName}", true)]

	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("GridSettingsContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Private, "{InternalName}_GridSettingsContainer", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("ColumnsFilterSection", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Private, "{InternalName}_ColumnsFilterSection", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("TableContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Private, "Table_Container_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Private, "RunTimeSelector_TextBlock_{InternalName}", true)]

	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("LanviRaDynamicComboCreateItem", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Metadata, MethodVisibilityType_Enum.Private, "&{InternalName}.CreateItem", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("LanviRaDynamicComboSetValues", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Main, MethodVisibilityType_Enum.Private, "'{InternalName}_SetValues'", true)]
	public partial class SDTVariableNode : IVariablesGenerator, IMethodsGenerator, IVariablesDefinitionGenerator, IStandardGridDataColumn, IStandardGridColumn, INodeGetDefaultValue, INodeIsVisibleProperty, IGetAvailableConditionalColumnClasses
    {
		// Returns the markup fragment for this node, using grid-column markup or
		// attributes-section markup depending on the parent.
		public string GetWebForm(Artech.Genexus.Common.Parts.WebFormPart webFormPart)
		{
			if (this.Parent is GridColumnsNode)
			{
				Dictionary<string, object> properties;
				string themeStr;
				// The grid branch uses the Col-prefixed keys from GetPropertiesForGridVariable,
				// because grid columns take different property names than free-standing variables.
				GetPropertiesForGridVariable(out properties, out themeStr);
				AppendWebFormSpecificProperties(properties);
				// The column caption gets " *" only when the node is editable and required; for
				// example, Description "Name" becomes "Name *", while a read-only required column
				// shows just "Name".
				return Artech.Genexus.Common.Helpers.WebForm.GridVariable(GetVariableSDT(), themeStr, String.Format("{0}{1}", this.Description, !this.Readonly && this.Required ? " *" : ""), new bool?(this.Visible), (Artech.Genexus.Common.Helpers.ControlInfo)null, properties);
			}
			else
			{
				// The fragments are concatenated in display order: left text, then the variable,
				// then right text.
				StringBuilder webForm = new StringBuilder();
				Dictionary<string, object> properties;
				string themeStr;
				GetPropertiesForAttributesSectionVariable(out properties, out themeStr);
				AppendWebFormSpecificProperties(properties);
				// Empty or null LeftText emits no text block at all, not an empty one.
				if (!String.IsNullOrEmpty(this.LeftText))
				{
					webForm.Append(Artech.Genexus.Common.Helpers.WebForm.TextBlock(String.Format("{0}_var_LeftText", this.InternalName), this.LeftTextTheme != null ? this.LeftTextTheme.ToString() : string.Empty, this.LeftText));
				}
				// ControlInfo is passed as null because any control-info settings already sit in
				// the properties dictionary.
				webForm.Append(Artech.Genexus.Common.Helpers.WebForm.Variable(GetVariableSDT(), themeStr, (Artech.Genexus.Common.Helpers.ControlInfo)null, properties));
				if (!String.IsNullOrEmpty(this.RightText))
				{
					webForm.Append(Artech.Genexus.Common.Helpers.WebForm.TextBlock(String.Format("{0}_var_RightText", this.InternalName), this.RightTextTheme != null ? this.RightTextTheme.ToString() : string.Empty, this.RightText));
				}
				return webForm.ToString();
			}
		}

		// Adds properties that apply in both grid and attributes-section layouts after the base
		// dictionary is built, so its entries can replace earlier ones.
		private void AppendWebFormSpecificProperties(Dictionary<string, object> properties)
		{
			// The invite message applies only to editable controls, and the indexer overwrites an
			// existing "invitemsg" entry instead of failing on a duplicate key.
			if (!this.Readonly && !String.IsNullOrEmpty(this.InviteMessage))
			{
				properties["invitemsg"] = WebLayoutHelper.ParseQuotesInText(this.InviteMessage);
			}
			// Zero or negative MaxNumbersOfLines leaves the property out, so only a positive limit
			// reaches the control.
			if (!this.Readonly && this.MaxNumbersOfLines > 0)
			{
				properties["MaxTextNumberLines"] = this.MaxNumbersOfLines;
			}
			if (!String.IsNullOrEmpty(this.Tooltip))
			{
				// The tooltip is added for read-only controls too, and its quotes are escaped by
				// ParseQuotesInText before going into markup.
				properties.Add("title", WebLayoutHelper.ParseQuotesInText(this.Tooltip));
			}
		}

		// Builds the attributes-section property set: read-only and resize flags, field path,
		// control name, optional size, format, and then control-info properties.
		private void GetPropertiesForAttributesSectionVariable(out Dictionary<string, object> properties, out string themeStr)
		{
			properties = new Dictionary<string, object>();
			properties.Add("ReadOnly", this.Readonly);
			properties.Add("AutoResize", this.AutoResize);
			properties.Add("FieldSpecifier", this.FieldSpecifier);
			properties.Add("ControlName", this.GetControlName("Variable"));
			// Explicit width and height are written only when AutoResize is off, and empty values
			// are skipped, so an auto-resized control carries no fixed size.
			if (!this.AutoResize)
			{
				if (!String.IsNullOrEmpty(this.Width))
				{
					properties.Add("GxWidth", this.Width);
				}
				if (!String.IsNullOrEmpty(this.Height))
				{
					properties.Add("GxHeight", this.Height);
				}
			}
			// Format is stored as the text produced by the enum's TypeDescriptor converter, not as
			// the enum value.
			properties.Add("GxFormat", TypeDescriptor.GetConverter(typeof(SDTVariableNode.Format_Enum)).ConvertToString(this.Format));

			// A node without a "ControlInfo" child keeps just the base properties.
			ControlInfoNode controlInfo = this.GetChild("ControlInfo") as ControlInfoNode;
			if (controlInfo != null)
			{
				// The control-info helper runs after the base properties, so it can see and extend
				// them. A missing theme is passed as an empty string.
				Jalnora.SELDAZO.Common.ControlInfoHelpers.ControlInfoPropertiesHelper.ControlInfoProperties(controlInfo, properties, this.Theme != null ? this.Theme.ToString() : string.Empty);
			}
			// The attributes-section theme is set after the control-info call, which receives its
			// own copy of the same string.
			themeStr = this.Theme != null ? this.Theme.ToString() : string.Empty;
		}

		// Builds the grid-column property set; it differs from the attributes-section version in
		// its Col-prefixed keys, the ReturnOnClick flag, and the absence of GxFormat.
		private void GetPropertiesForGridVariable(out Dictionary<string, object> properties, out string themeStr)
		{
			properties = new Dictionary<string, object>();
			properties.Add("ColReadOnly", this.Readonly);
			properties.Add("ColAutoResize", this.AutoResize);
			// The grid column takes its field path from GetFieldSpecifier() rather than straight
			// from the FieldSpecifier property.
			properties.Add("FieldSpecifier", GetFieldSpecifier());
			properties.Add("ControlName", this.GetControlName("Variable"));
			if (!this.AutoResize)
			{
				if (!String.IsNullOrEmpty(this.Width))
				{
					properties.Add("ColWidth", this.Width);
				}
				if (!String.IsNullOrEmpty(this.Height))
				{
					properties.Add("Height", this.Height);
				}
			}
			// themeStr is set before the control-info call so the same value can be handed to it
			// below.
			themeStr = this.Theme != null ? this.Theme.ToString() : string.Empty;
			// ReturnOnClick is added for grid columns only.
			properties.Add("ReturnOnClick", this.ReturnOnClick);

			ControlInfoNode controlInfo = this.GetChild("ControlInfo") as ControlInfoNode;
			if (controlInfo != null)
			{
				// Runs last, so it sees every base grid property added above.
				Jalnora.SELDAZO.Common.ControlInfoHelpers.ControlInfoPropertiesHelper.ControlInfoProperties(controlInfo, properties, themeStr);
			}
		}
	}
}
