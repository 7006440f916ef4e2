/*
 * Builds the form markup for a designer node bound to one field of an SDT variable, as either a
 * grid column or a standalone variable with optional left and right texts. Placement is chosen by
 * whether the nearest BaseNode parent is a GridColumnsNode. There are two output flavours. The
 * concrete form goes through WebForm, and the abstract form goes through WebLayoutHelper. Each
 * starts from a shared property-dictionary builder, appends flavour-specific entries and then
 * renders. Private helpers derive default themes from the field's DB type, the form pattern and
 * where the node sits in the tree.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;

using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.PropertyBrokers;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Types;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Serializer;
using Jalnora.SELDAZO.ObjectDesigner.Interop.Events;

using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The naming templates for Label, RequiredTextBlock, LeftText and RightText use the same
	// prefixes and suffixes that GenerateWebDescription and GetWebForm build from GetJsonHandle,
	// so keep both sides in step when renaming.
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons),
		InternalNameVisible = false,
		InternalNameDescription = "Name",
		CaptionProperties = "SDT:Field")]



	[ControlDef("RequiredTextBlock", ControlType_Enum.Common, ControlVisibilityType_Enum.CanBeEmpty, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Common, ControlVisibilityType_Enum.CanBeEmpty, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.Common, ControlVisibilityType_Enum.CanBeEmpty, "Table_Container_{InternalName}", true)]
	[ControlDef("Label", ControlType_Enum.Common, ControlVisibilityType_Enum.CanBeEmpty, "TextBlock_var_{InternalName}", true)]
	[ControlDef("Variable", ControlType_Enum.Common, ControlVisibilityType_Enum.CanBeEmpty, "SDTVar_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.Common, ControlVisibilityType_Enum.CanBeEmpty, "{InternalName}_var_LeftText", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.Common, ControlVisibilityType_Enum.CanBeEmpty, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("RightText", ControlType_Enum.Common, ControlVisibilityType_Enum.CanBeEmpty, "{InternalName}_var_RightText", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.CanBeEmpty, "S_{InternalName}", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.CanBeEmpty, "IsVisibleSDTVar_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.Common, ControlVisibilityType_Enum.CanBeEmpty, "{InternalName}_GridSettingsContainer", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.CanBeEmpty, "SelectionSummary_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Common, ControlVisibilityType_Enum.CanBeEmpty, "{InternalName}_ColumnsFilterSection", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.CanBeEmpty, "GridKey_{InternalName}", true)]
	public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue,
					IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, Common.CommonGenerationHelpers.ICustomizableColumn

	{
		#region Private methods

		// Resolves the referenced KB object and returns true only for an Attribute or Domain whose
		// DB type is BITMAP. A null reference, or an object of any other kind, gives false because
		// `is` fails on null.
		bool IsImageVariable(BasedOnReference basedOnRef, KBModel model)
		{
			KBObject obj = null;
			if (basedOnRef != null)
				obj = model.Objects.Get(basedOnRef.Key);

			if (obj is Attribute)
				return ((obj as Attribute).GetDBType() == eDBType.BITMAP);

			if (obj is Domain)
				return ((obj as Domain).GetDBType() == eDBType.BITMAP);

			return false;
		}

		// Same lookup as IsImageVariable, but true for a Domain or Attribute typed DATE or
		// DATETIME. Any other case returns false.
		bool IsDateVariable(BasedOnReference basedOnRef, KBModel model)
		{
			KBObject obj = null;
			if (basedOnRef != null)
				obj = model.Objects.Get(basedOnRef.Key);

			if (obj is Domain)
				return ((obj as Domain).GetDBType() == eDBType.DATE || (obj as Domain).GetDBType() == eDBType.DATETIME);

			if (obj is Attribute)
				return ((obj as Attribute).GetDBType() == eDBType.DATE || (obj as Attribute).GetDBType() == eDBType.DATETIME);

			return false;
		}

		// The return type is object because the fallback is the plain defaultTheme string, while
		// the other branches wrap a theme name in ClassType. The field's DB type is checked before
		// the control type. So a DATETIME field shown as a CheckBox still gets dateTimeTheme.
		internal object GetDefaultThemeForItem(KBModel model, string defaultTheme, string dateTheme, string dateTimeTheme, string checkBoxTheme)
		{
			// Finds the field item by FieldSpecifier inside the SDT resolved from the SDT
			// reference.
			SDTItem var = GetSDTFromReference(SDT).Get(FieldSpecifier);
			if (var.GetDBType() == eDBType.DATE)
				return new ClassType(model, dateTheme);
			else if (var.GetDBType() == eDBType.DATETIME)
				return new ClassType(model, dateTimeTheme);
			if (IsControlInfo(LanviRaControlType_Enum.DropDownList) || IsControlInfo(LanviRaControlType_Enum.CheckBox))
				return new ClassType(model, checkBoxTheme);
			return defaultTheme;
		}

		// The cases are checked in priority order: the ExampleAlbum pattern, then inside filters,
		// then an AttributesNode under a grid or multiple selection, then the default. Each name
		// except "Label" gets "_Block" when DescriptionLayout is "Top". For example, a node in
		// filters with a "Top" layout gets "TextBlock_FilterDesc_Block".
		ClassType GetDefaultDescriptionThemeValue()
		{
			if (Manager.FirstOrDefault<WebFormNode>(this).GetPattern() == WebFormGenerators_Enum.ExampleAlbum)
				return new ClassType(this.GetModel(), "Label");

			if (this.IsInsideParentType<FiltersNode>())  //In Filters
				return new ClassType(this.GetModel(), String.Format("TextBlock_FilterDesc{0}", DescriptionLayout == "Top" ? "_Block" : ""));

			// Only the nearest AttributesNode ancestor is checked, and only its direct parent
			// decides the box-title class.
			AttributesNode att = GetParent<AttributesNode>();
			if (att != null && (att.Parent is BaseGridNode || att.Parent is MultipleSelectionNode))
				return new ClassType(this.GetModel(), String.Format("TextBlock_BoxTitle{0}", DescriptionLayout == "Top" ? "_Block" : ""));

			return new ClassType(this.GetModel(), String.Format("TextBlock_TrnAttDesc{0}", DescriptionLayout == "Top" ? "_Block" : ""));
		}


		#endregion

		// Emits the description text block, then the required-symbol block, but the second only
		// when the variable is both editable and required. A null theme becomes an empty class
		// string.
		public string GenerateWebDescription
		{
			get
			{
				return
					WebForm.TextBlock(string.Format("TextBlock_var_{0}", this.GetJsonHandle()), DescriptionTheme != null ? DescriptionTheme.ToString() : string.Empty, Description) +
					(!Readonly && Required ? WebForm.TextBlock(string.Format("TextBlock_var_Required_{0}", this.GetJsonHandle()), RequiredSymbolTheme != null ? RequiredSymbolTheme.ToString() : string.Empty, RequiredSymbol) : string.Empty);
			}
		}

		#region GetWebForm

		// In a grid column the required marker is folded into the column title, so a Description
		// of "Name" becomes "Name *" for an editable required field. Elsewhere the output is left
		// text, variable and right text in that order. Each text appears only when non-empty.
		public string GetWebForm(WebFormPart webFormPart)
		{
			if (FirstParentOfType<BaseNode>() is GridColumnsNode)
			{
				Dictionary<string, object> props;
				string themeStr;
				GetPropertiesForGridVariable(out props, out themeStr);

				// Runs after the grid properties so that its entries land in the same dictionary
				// the renderer receives.
				AppendWebFormSpecificProperties(props);

				return WebForm.GridVariable(GetVariableSDT(), themeStr, string.Format("{0}{1}", Description, (!Readonly && Required) ? " *" : ""),
											Visible, null, props);
			}
			else
			{
				StringBuilder sb = new StringBuilder();
				if (LeftText.IsNotNullOrEmpty())
					sb.Append(WebForm.TextBlock(String.Format("{0}_var_LeftText", this.GetJsonHandle()), LeftTextTheme != null ? LeftTextTheme.ToString() : string.Empty, LeftText));

				Dictionary<string, object> props;
				string themeStr;
				GetPropertiesForAttributesSectionVariable(out props, out themeStr);
				AppendWebFormSpecificProperties(props);

				sb.Append(WebForm.Variable(GetVariableSDT(), themeStr, null, props));

				if (RightText.IsNotNullOrEmpty())
					sb.Append(WebForm.TextBlock(String.Format("{0}_var_RightText", this.GetJsonHandle()), RightTextTheme != null ? RightTextTheme.ToString() : string.Empty, RightText));

				return sb.ToString();
			}
		}

		// Invite message and line limit apply only to editable variables. A MaxNumbersOfLines of
		// zero or less omits the key. Text values pass through ParseQuotesInText before being
		// stored.
		void AppendWebFormSpecificProperties(Dictionary<string, object> properties)
		{
			if (!Readonly && !String.IsNullOrEmpty(InviteMessage))
				properties["invitemsg"] = WebLayoutHelper.ParseQuotesInText(InviteMessage);

			if (!Readonly && MaxNumbersOfLines > 0)
				properties["MaxTextNumberLines"] = MaxNumbersOfLines;

			// Unlike the indexer assignments above, this uses Add, so a "title" key already in the
			// dictionary makes Dictionary throw ArgumentException.
			if (!String.IsNullOrEmpty(Tooltip))
				properties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));

		}

		// Produces the non-grid property set and the theme string shared by both the concrete and
		// abstract renderers. Width and height are emitted only when AutoResize is off and the
		// value is non-empty.
		void GetPropertiesForAttributesSectionVariable(out Dictionary<string, object> properties, out string themeStr)
		{
			properties = new Dictionary<string, object>();
			properties.Add("ReadOnly", Readonly);
			properties.Add("AutoResize", AutoResize);
			properties.Add("FieldSpecifier", FieldSpecifier);
			properties.Add("ControlName", GetProperty("Variable"));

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

			// The Format enum value is turned into its string form through the type's
			// TypeConverter.
			properties.Add("GxFormat", TypeDescriptor.GetConverter(typeof(Format_Enum)).ConvertToString(Format));

			// Control-info properties are added last, into the same dictionary, after the base
			// keys.
			ControlInfoNode ctrlInfo = this.GetChildByType("ControlInfo") as ControlInfoNode;
			if (ctrlInfo != null)
			{
				ctrlInfo.GetControlInfoProperties(properties);
			}

			themeStr = (Theme != null) ? Theme.ToString() : string.Empty;
		}

		// The grid variant uses column-prefixed keys such as ColReadOnly and ColWidth, but plain
		// "Height". It takes the field from GetFieldSpecifier() instead of the FieldSpecifier
		// property, and it adds ReturnOnClick.
		void GetPropertiesForGridVariable(out Dictionary<string, object> properties, out string themeStr)
		{
			properties = new Dictionary<string, object>();
			properties.Add("ColReadOnly", Readonly);
			properties.Add("ColAutoResize", AutoResize);
			properties.Add("FieldSpecifier", GetFieldSpecifier());
			properties.Add("ControlName", GetProperty("Variable"));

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

			themeStr = (Theme != null) ? Theme.ToString() : string.Empty;
			properties.Add("ReturnOnClick", ReturnOnClick);

			ControlInfoNode ctrlInfo = this.GetChildByType("ControlInfo") as ControlInfoNode;
			if (ctrlInfo != null)
			{
				ctrlInfo.GetControlInfoProperties(properties);
			}

		}

		#endregion

		#region GetAbstractWebForm

		// Uses the same grid-or-section dispatch as GetWebForm, but renders through
		// WebLayoutHelper.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			if (FirstParentOfType<BaseNode>() is GridColumnsNode)
			{
				return GetAbstractWebFormForGrid();
			}
			else
			{
				return GetAbstractWebFormForAttributesSection();
			}
		}

		// Here Required alone adds the class, even for read-only fields, unlike the " *" marker. A
		// theme of "Attribute" becomes "Attribute Attribute_Required". A null theme becomes "
		// Attribute_Required".
		string GetAbstractWebFormForAttributesSection()
		{
			Dictionary<string, object> props;
			string themeStr;
			GetPropertiesForAttributesSectionVariable(out props, out themeStr);

			if (Required)
			{
				themeStr += " Attribute_Required";
			}
			string desc = Description;
			AppendAbstractSpecificProperties(props);

			return WebLayoutHelper.Variable(GetVariableSDT(), themeStr, desc, null, props);
		}

		// The abstract invite message is stored unparsed under "inviteMessage". The label is
		// hidden when there is no description or when the description is generated as a separate
		// control. Date-picker properties are appended last.
		void AppendAbstractSpecificProperties(Dictionary<string, object> properties)
		{
			if (!Readonly && !String.IsNullOrEmpty(InviteMessage))
				properties["inviteMessage"] = InviteMessage;

			if (!Readonly && MaxNumbersOfLines > 0)
				properties["MaxTextNumberLines"] = MaxNumbersOfLines;

			if (String.IsNullOrEmpty(Description) ||
				WebFormHelper.ShouldGenerateSeparateDescription(this))
				properties["labelPosition"] = "None";

			if (!String.IsNullOrEmpty(Tooltip))
				properties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));

			if (!String.IsNullOrEmpty(AlternateText))
				properties["alt"] = WebLayoutHelper.ParseQuotesInText(AlternateText);

			AppendDatePickerProperties(properties);
		}

		string GetAbstractWebFormForGrid()
		{
			Dictionary<string, object> props;
			string themeStr;
			GetPropertiesForGridVariable(out props, out themeStr);
			// The column classes come from the nearest GridNode's grid definition and the four
			// ShowIn flags, joined with spaces into a single class string.
			props["ColumnClass"] = string.Join(" ", WebLayoutHelper.GetResponsiveColumnClasses(GetParent<GridNode>().GetBaseGridDefinition(this), false, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge).ToArray());
			props["ColVisible"] = Visible;
			if (!Readonly && !String.IsNullOrEmpty(InviteMessage))
			{
				props["invitemsg"] = WebLayoutHelper.ParseQuotesInText(InviteMessage);
			}

			if (!String.IsNullOrEmpty(Tooltip))
			{
				props.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));
			}

			if (!String.IsNullOrEmpty(AlternateText))
			{
				props["alt"] = WebLayoutHelper.ParseQuotesInText(AlternateText);
			}

			AppendDatePickerProperties(props);

			// As in the concrete grid form, editable required fields get " *" appended to the
			// column title.
			return WebLayoutHelper.SimpleGridVariable(GetVariableSDT(), themeStr, string.Format("{0}{1}", Description, (!Readonly && Required) ? " *" : ""),
										null, props);
		}

		#endregion
	}
}
