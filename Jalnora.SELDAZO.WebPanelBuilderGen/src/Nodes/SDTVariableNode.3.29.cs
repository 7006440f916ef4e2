/*
 * Turns a designer node bound to a field of a structured data type into web form markup, either
 * concrete (GetWebForm) or abstract layout (GetAbstractWebForm). Both entry points branch on
 * whether the parent is a GridColumnsNode, choosing grid-column properties or attributes-section
 * properties. Each path first builds a base property dictionary and theme string, then layers on
 * path-specific extras, so the builder must run before the matching Append method. Small helpers
 * pick default theme classes from the field's data type, its control info and where the node sits
 * in the tree.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Drawing.Design;
	using System.Linq;
	using System.Text;
	using System.Windows.Forms;
	using Artech.Architecture.Common.Objects;
	using Artech.Architecture.Common.Objects.Properties;
	using Artech.Core.UI;
	using Artech.Genexus.Common;
	using Artech.Genexus.Common.Annotations;
	using Artech.Genexus.Common.CustomTypes;
	using Artech.Genexus.Common.Entities;
	using Artech.Genexus.Common.Helpers;
	using Artech.Genexus.Common.Objects;
	using Artech.Genexus.Common.Parts;
	using Artech.Genexus.Common.Parts.SDT;
	using Jalnora.SELDAZO.Common;
	using Jalnora.SELDAZO.Common.UIElements;
	using Jalnora.SELDAZO.ObjectDesigner.Attributes;
	using Jalnora.SELDAZO.ObjectDesigner.Forms;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Jalnora.SELDAZO.ObjectDesigner.UIElements;
	using Jalnora.SELDAZO.Common.Helpers;
	using LanviRa.Resources;
	using Jalnora.SELDAZO.ObjectDesigner;
	using Jalnora.SELDAZO.ObjectDesigner.Types;
	using Jalnora.SELDAZO.WebPanelBuilder;
	using Jalnora.SELDAZO.Common.UIElements.PropertyEditors;
	using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Attribute = Artech.Genexus.Common.Objects.Attribute;


	// Every control and variable name below is a template filled from InternalName; for example an
	// InternalName of "Customer" yields the control "SDTVar_Customer" and the variable
	// "S_Customer".
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), CaptionProperties = "SDT:Field", InternalNameDescription = "Name", InternalNameVisible = false)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Internal, ControlVisibilityType_Enum.OnlyVariablePanel, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Internal, ControlVisibilityType_Enum.OnlyVariablePanel, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.Internal, ControlVisibilityType_Enum.OnlyVariablePanel, "Table_Container_{InternalName}", true)]
	[ControlDef("Label", ControlType_Enum.Internal, ControlVisibilityType_Enum.OnlyVariablePanel, "TextBlock_var_{InternalName}", true)]
	[ControlDef("Variable", ControlType_Enum.Internal, ControlVisibilityType_Enum.OnlyVariablePanel, "SDTVar_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.Internal, ControlVisibilityType_Enum.OnlyVariablePanel, "{InternalName}_var_LeftText", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.Internal, ControlVisibilityType_Enum.OnlyVariablePanel, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("RightText", ControlType_Enum.Internal, ControlVisibilityType_Enum.OnlyVariablePanel, "{InternalName}_var_RightText", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.OnlyVariablePanel, "S_{InternalName}", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.OnlyVariablePanel, "IsVisibleSDTVar_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.Internal, ControlVisibilityType_Enum.OnlyVariablePanel, "{InternalName}_GridSettingsContainer", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.OnlyVariablePanel, "SelectionSummary_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Internal, ControlVisibilityType_Enum.OnlyVariablePanel, "{InternalName}_ColumnsFilterSection", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.OnlyVariablePanel, "GridKey_{InternalName}", true)]
	public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn
	{
		// Resolves the reference against the model and returns true only when it resolves to an
		// Attribute or Domain whose type is IMAGE; a null reference or any other object kind gives
		// false.
		private bool IsImageVariable(BasedOnReference basedOnRef, KBModel model)
		{
			KBObject baseObject = null;

			if (basedOnRef != null)
			{
				baseObject = basedOnRef.Get(model);
			}

			// Because && binds tighter than ||, each side pairs a type test with the property
			// lookup for that same type, so the cast on each side only runs after its own type
			// test passes.
			if (baseObject is Attribute && ((Attribute)baseObject).GetPropertyValue<eDBType>(Properties.ATT.Type) == eDBType.IMAGE || baseObject is Domain && ((Domain)baseObject).GetPropertyValue<eDBType>(Properties.DOM.Type) == eDBType.IMAGE)					
			{
				return true;
			}
			return false;
		}

		// Same resolution as IsImageVariable, but accepts both DATE and DATETIME, so a datetime
		// field counts as a date here.
		private bool IsDateVariable(BasedOnReference basedOnRef, KBModel model)
		{
			KBObject baseObject = null;

			if (basedOnRef != null)
			{
				baseObject = basedOnRef.Get(model);
			}

			if (baseObject is Attribute && (((Attribute)baseObject).GetPropertyValue<eDBType>(Properties.ATT.Type) == eDBType.DATE || ((Attribute)baseObject).GetPropertyValue<eDBType>(Properties.ATT.Type) == eDBType.DATETIME)
				|| baseObject is Domain && (((Domain)baseObject).GetPropertyValue<eDBType>(Properties.DOM.Type) == eDBType.DATE || ((Domain)baseObject).GetPropertyValue<eDBType>(Properties.DOM.Type) == eDBType.DATETIME))
			{
				return true;
			}
			return false;
		}

		// Returns object because the last step returns the plain defaultTheme string while the
		// others wrap a ClassType. The data type is checked before the control type, so a DATE
		// field shown as a checkbox still gets dateTheme.
		internal object GetDefaultThemeForItem(KBModel model, String defaultTheme, String dateTheme, String dateTimeTheme, String checkBoxTheme)
		{
			SDTItem item = GetSDTFromReference(SDT).GetItemByFullName(FieldSpecifier);
			if (item.DBType == eDBType.DATE)
			{
				return new ClassType(model, dateTheme);
			}

			if (item.DBType == eDBType.DATETIME)
			{
				return new ClassType(model, dateTimeTheme);
			}

			if (IsControlInfo(LanviRaControlType_Enum.EditBoolean) || IsControlInfo(LanviRaControlType_Enum.CheckBox))
				return new ClassType(model, checkBoxTheme);

			return defaultTheme;
		}

		// Checks run in order of precedence: tablet form, then inside a FiltersNode, then a grid
		// or multiple-selection section, then the general attribute label. The "_Block" suffix is
		// added only when DescriptionLayout is "Top", so a filter with "Top" gets
		// "TextBlock_FilterDesc_Block".
		private ClassType GetDefaultDescriptionThemeValue()
		{
			if (WebFormHelper.IsTablet(this))
				return new ClassType(KBModel, "Label");

			if (IsInsideParentType<FiltersNode>())
				return new ClassType(KBModel, "TextBlock_FilterDesc{0}".FormatWith(DescriptionLayout.Equals("Top") ? "_Block" : ""));

			// The class depends on the AttributesNode's own parent, not on this node's direct
			// parent.
			var rowsSectionNode = GetParent<AttributesNode>();

			if (rowsSectionNode != null && (rowsSectionNode.Parent is BaseGridNode || rowsSectionNode.Parent is MultipleSelectionNode))
				return new ClassType(KBModel, "TextBlock_BoxTitle{0}".FormatWith(DescriptionLayout.Equals("Top") ? "_Block" : ""));

			return new ClassType(KBModel, "TextBlock_TrnAttDesc{0}".FormatWith(DescriptionLayout.Equals("Top") ? "_Block" : ""));
		}

		// Emits the label text block and, only when the field is editable and required, a second
		// block with the required symbol; null themes become empty class strings. The names match
		// the Label and RequiredTextBlock control templates.
		public string GenerateWebDescription
		{
			get { return WebForm.TextBlock("TextBlock_var_{0}".FormatWith(this.InternalName), this.DescriptionTheme == null ? string.Empty : this.DescriptionTheme.ToString(), this.Description) + (!this.Readonly && this.Required ? WebForm.TextBlock("TextBlock_var_Required_{0}".FormatWith(this.InternalName), this.RequiredSymbolTheme == null ? string.Empty : this.RequiredSymbolTheme.ToString(), this.RequiredSymbol) : String.Empty); }
		}

		public string GetWebForm(WebFormPart webFormPart)
		{
			// In a grid the description becomes the column title, with " *" appended when editable
			// and required, so "Name" becomes "Name *".
			if (Parent is GridColumnsNode)
			{
				Dictionary<string, dynamic> gridProperties;
				string gridThemeStr;

				GetPropertiesForGridVariable(out gridProperties, out gridThemeStr);
				AppendWebFormSpecificProperties(gridProperties);

				return WebForm.GridVariable(GetVariableSDT(), gridThemeStr, String.Format("{0}{1}", Description, !Readonly && Required ? " *" : ""), Visible, null, gridProperties);
			}

			StringBuilder webForm = new StringBuilder();
			Dictionary<string, dynamic> properties;
			string themeStr;

			GetPropertiesForAttributesSectionVariable(out properties, out themeStr);
			AppendWebFormSpecificProperties(properties);

			// Left text, the variable and right text are concatenated in that order; empty side
			// texts produce no block at all.
			if (!String.IsNullOrEmpty(LeftText))
				webForm.Append(WebForm.TextBlock("{0}_var_LeftText".FormatWith(InternalName), LeftTextTheme == null ? String.Empty : LeftTextTheme.ToString(), LeftText));

			webForm.Append(WebForm.Variable(GetVariableSDT(), themeStr, null, properties));

			if (!String.IsNullOrEmpty(RightText))
				webForm.Append(WebForm.TextBlock("{0}_var_RightText".FormatWith(InternalName), RightTextTheme == null ? String.Empty : RightTextTheme.ToString(), RightText));

			return webForm.ToString();
		}

		// The invite message and line limit are set only for editable fields and overwrite any
		// existing value. The tooltip uses Add, which throws if a "title" key is already present.
		private void AppendWebFormSpecificProperties(Dictionary<string, dynamic> properties)
		{
			if (!Readonly && !String.IsNullOrEmpty(InviteMessage))
				properties["invitemsg"] = InviteMessage.ParseQuotesInText();
			if (!Readonly && MaxNumbersOfLines > 0)
				properties["MaxTextNumberLines"] = MaxNumbersOfLines;

			if (!String.IsNullOrEmpty(Tooltip))
				properties.Add("title", Tooltip.ParseQuotesInText());
		}

		// Width and height are emitted only when auto-resize is off. The Format enum is turned
		// into its string form through its type converter. Control info properties from the
		// ControlInfo child are merged last, after the base keys.
		private void GetPropertiesForAttributesSectionVariable(out Dictionary<string, dynamic> properties, out string themeStr)
		{
			properties = new Dictionary<string, dynamic>();
			properties.Add("ReadOnly", Readonly);
			properties.Add("AutoResize", AutoResize);
			properties.Add("FieldSpecifier", FieldSpecifier);
			properties.Add("ControlName", this.GetPropertyValue("Variable"));
			if (!AutoResize)
			{
				if (!Width.IsNullOrEmpty())
					properties.Add("GxWidth", Width);
				if (!Height.IsNullOrEmpty())
					properties.Add("GxHeight", Height);
			}
			properties.Add("GxFormat", TypeDescriptor.GetConverter(typeof(Format_Enum)).ConvertToString(Format));

			ControlInfoNode controlInfoNode;
			if ((controlInfoNode = this.GetChild("ControlInfo") as ControlInfoNode) != null)
			{
				controlInfoNode.GetControlInfoProperties(properties);
			}

			themeStr = Theme == null ? String.Empty : Theme.ToString();
		}

		// Uses the column-prefixed keys (ColReadOnly, ColAutoResize, ColWidth) the grid variable
		// expects, and takes the field specifier from GetFieldSpecifier rather than the
		// FieldSpecifier property.
		private void GetPropertiesForGridVariable(out Dictionary<string, dynamic> properties, out string themeStr)
		{
			properties = new Dictionary<string, dynamic>();
			properties.Add("ColReadOnly", Readonly);
			properties.Add("ColAutoResize", AutoResize);
			properties.Add("FieldSpecifier", GetFieldSpecifier());
			properties.Add("ControlName", this.GetPropertyValue("Variable"));
			if (!AutoResize)
			{
				if (!Width.IsNullOrEmpty())
					properties.Add("ColWidth", Width);
				if (!Height.IsNullOrEmpty())
					properties.Add("Height", Height);
			}

			themeStr = Theme == null ? String.Empty : Theme.ToString();
			// ReturnOnClick exists only for grid columns and is added before the control info
			// properties are merged.
			properties.Add("ReturnOnClick", ReturnOnClick);

			ControlInfoNode controlInfoNode;
			if ((controlInfoNode = this.GetChild("ControlInfo") as ControlInfoNode) != null)
			{
				controlInfoNode.GetControlInfoProperties(properties);
			}
		}

		// Dispatches on placement exactly as GetWebForm does, so grid columns and
		// attribute-section fields never share an output path.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			if (Parent is GridColumnsNode)
			{
				return GetAbstractWebFormForGrid();
			}

			return GetAbstractWebFormForAttributesSection();
		}

		// The theme string returned by the builder is reused as the class list, so a required
		// field with theme "Attribute" ends up with "Attribute Attribute_Required". Unlike
		// GetWebForm, this check looks at Required alone, whatever the read-only setting.
		private string GetAbstractWebFormForAttributesSection()
		{
			Dictionary<string, dynamic> properties;
			string name;

			GetPropertiesForAttributesSectionVariable(out properties, out name);

			AppendAbstractSpecificProperties(properties);

			if (Required)
				name += " Attribute_Required";

			string description = Description;

			return WebLayoutHelper.Variable(GetVariableSDT(), name, description, null, properties);
		}

		// Differs from the concrete form: the invite message goes under "inviteMessage" without
		// quote parsing, and alt text is added. The label is suppressed when there is no
		// description or the description is generated separately. Date picker properties are
		// appended last.
		private void AppendAbstractSpecificProperties(Dictionary<string, dynamic> properties)
		{
			if (!Readonly && !String.IsNullOrEmpty(InviteMessage))
				properties["inviteMessage"] = InviteMessage;
			if (!Readonly && MaxNumbersOfLines > 0)
				properties["MaxTextNumberLines"] = MaxNumbersOfLines;

			if (String.IsNullOrEmpty(Description) || WebFormHelper.ShouldGenerateSeparateDescription(this))
				properties["labelPosition"] = "None";

			if (!String.IsNullOrEmpty(Tooltip))
				properties.Add("title", Tooltip.ParseQuotesInText());

			if (!String.IsNullOrEmpty(AlternateText))
				properties["alt"] = AlternateText.ParseQuotesInText();

			AppendDatePickerProperties(properties);
		}
	}
}
