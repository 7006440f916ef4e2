/*
 * Builds the form markup for a node bound to one field of a structured-type variable, in both the
 * concrete web form and the abstract layout. GetWebForm and GetAbstractWebForm each branch on
 * whether the parent is a GridColumnsNode. A grid column gets a properties dictionary with
 * column-style keys, and any other placement gets attributes-section keys. Each path builds a
 * fresh dictionary, appends the extras for its output format, then passes it to a helper together
 * with the theme string. Further helpers pick default class names from the field's data type, the
 * control info and where the node sits in the tree.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Services;
using Artech.Core;
using Artech.Common.Helpers.Controls.Controls.Themes;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Expressions;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Attributes;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.UdmFramework;
using LanviRa.Resources;
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using System.Diagnostics;
using Artech.Common.Helpers.Controls.Controls;
using Artech.Common.Helpers.Controls.Controls.Themes.Descriptions;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region Node Definition
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
	#endregion

	#region Generator Definition

	#region LazyLoaded Controls

	[ControlDef("RequiredTextBlock", ControlType_Enum.LazyLoaded, ControlVisibilityType_Enum.Conditional, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.LazyLoaded, ControlVisibilityType_Enum.Conditional, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.LazyLoaded, ControlVisibilityType_Enum.Conditional, "Table_Container_{InternalName}", true)]
	[ControlDef("Label", ControlType_Enum.LazyLoaded, ControlVisibilityType_Enum.Conditional, "TextBlock_var_{InternalName}", true)]
	[ControlDef("Variable", ControlType_Enum.LazyLoaded, ControlVisibilityType_Enum.Conditional, "SDTVar_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.LazyLoaded, ControlVisibilityType_Enum.Conditional, "{InternalName}_var_LeftText", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.LazyLoaded, ControlVisibilityType_Enum.Conditional, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("RightText", ControlType_Enum.LazyLoaded, ControlVisibilityType_Enum.Conditional, "{InternalName}_var_RightText", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.LateLoaded, "S_{InternalName}", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.LateLoaded, "IsVisibleSDTVar_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.LazyLoaded, ControlVisibilityType_Enum.Conditional, "{InternalName}_GridSettingsContainer", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.LateLoaded, "SelectionSummary_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.LazyLoaded, ControlVisibilityType_Enum.Conditional, "{InternalName}_ColumnsFilterSection", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.LateLoaded, "GridKey_{InternalName}", true)]
	#endregion
	#endregion
	public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, Jalnora.SELDAZO.ObjectDesigner.Interop.IGetAvailableConditionalColumnClasses, ICustomizableColumn
	{
		#region Static functions
		// Returns true only when the reference resolves to a Domain or Attribute whose base type
		// in the model is BITMAP. A null reference, an unresolved object or any other object kind
		// gives false.
		private bool IsImageVariable(BasedOnReference basedOnRef, KBModel model)
		{
			if (basedOnRef == null)
				return false;
			KBObject obj = model.Objects.Get(basedOnRef.GetReference());
			if (obj is Domain && ((Domain)obj).GetBaseType(model) == eDBType.BITMAP)
				return true;
			else
			{
				if (obj is Attribute && ((Attribute)obj).GetBaseType(model) == eDBType.BITMAP)
					return true;
			}
			return false;
		}

		// Returns true when the referenced Domain or Attribute has base type DATE or DATETIME. A
		// null reference, an unresolved object or any other kind gives false, so a DATETIME
		// attribute, for example, matches the fourth check.
		private bool IsDateVariable(BasedOnReference basedOnRef, KBModel model)
		{
			if (basedOnRef == null)
				return false;
			KBObject obj = model.Objects.Get(basedOnRef.GetReference());
			if (obj is Domain &&
				((Domain)obj).GetBaseType(model) == eDBType.DATE)
				return true;
			if (obj is Domain &&
				((Domain)obj).GetBaseType(model) == eDBType.DATETIME)
				return true;
			if (obj is Attribute &&
				((Attribute)obj).GetBaseType(model) == eDBType.DATE)
				return true;
			if (obj is Attribute &&
				((Attribute)obj).GetBaseType(model) == eDBType.DATETIME)
				return true;
			return false;
		}

		// Picks a theme from the SDT field that FieldSpecifier selects. DATE is checked first,
		// then DATETIME, then a Date or CheckBox control info, and both of those control kinds map
		// to checkBoxTheme. The first three cases return a ClassType, but the fallback returns the
		// raw defaultTheme string, so callers must handle both kinds of object.
		internal object GetDefaultThemeForItem(KBModel model, string defaultTheme, string dateTheme, string dateTimeTheme, string checkBoxTheme)
		{
			SDTItem sdtField = GetSDTFromReference(SDT).GetItem(FieldSpecifier);
			if (sdtField.GetDBType() == eDBType.DATE)
				return new ClassType(model, dateTheme);
			if (sdtField.GetDBType() == eDBType.DATETIME)
				return new ClassType(model, dateTimeTheme);
			if (IsControlInfo(LanviRaControlType_Enum.Date) || IsControlInfo(LanviRaControlType_Enum.CheckBox))
				return new ClassType(model, checkBoxTheme);
			return defaultTheme;
		}

		// The first matching rule wins: the Default generator gives "Label", a node under
		// FiltersNode gives the filter description class, an attributes section inside a grid or
		// multiple selection gives the box title class, and anything else gives the transaction
		// description class. A DescriptionLayout of "top", matched case-insensitively, appends
		// "_Block", so a filter node yields "TextBlock_FilterDesc_Block".
		private ClassType GetDefaultDescriptionThemeValue()
		{
			if ((GetParentGenerator() as WebFormNode).Generator == WebFormGenerators_Enum.Default)
				return new ClassType(KBObject.Model, "Label");
			if (IsInsideParentType<FiltersNode>())
				return new ClassType(KBObject.Model, "TextBlock_FilterDesc{0}".FormatWith(DescriptionLayout.EqualsIgnoreCase("Top") ? "_Block" : string.Empty));
			AttributesNode attributesNode = GetParent<AttributesNode>();
			if (attributesNode != null &&
				(attributesNode.Parent is BaseGridNode || attributesNode.Parent is MultipleSelectionNode))
				return new ClassType(KBObject.Model, "TextBlock_BoxTitle{0}".FormatWith(DescriptionLayout.EqualsIgnoreCase("Top") ? "_Block" : string.Empty));
			else
				return new ClassType(KBObject.Model, "TextBlock_TrnAttDesc{0}".FormatWith(DescriptionLayout.EqualsIgnoreCase("Top") ? "_Block" : string.Empty));
		}
		#endregion

		// Concatenates the description control name and its theme, then the description text. Only
		// when the node is editable and required does it append the required-symbol control and
		// symbol. For example, InternalName "Amount", no theme, Description "Total" and not
		// required give "TextBlock_var_AmountTotal".
		public string GenerateWebDescription
		{
			get { return "TextBlock_var_{0}{1}".FormatWith(InternalName, DescriptionTheme != null ? DescriptionTheme.ToString() : string.Empty) + Description + ((!Readonly && Required) ? "TextBlock_var_Required_{0}{1}".FormatWith(InternalName, RequiredSymbolTheme != null ? RequiredSymbolTheme.ToString() : string.Empty) + RequiredSymbol : string.Empty); }
		}

		// In a grid the column title is the description plus " *" when the node is editable and
		// required. Elsewhere the output is the optional left text, then the variable, then the
		// optional right text, in that order.
		public string GetWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
		{
			Dictionary<string, object> properties;

			if (this.Parent is GridColumnsNode)
			{
				GetPropertiesForGridVariable(out properties, out string theme);
				// This call must follow the builder above, because it writes into the dictionary
				// that the builder creates.
				AppendWebFormSpecificProperties(properties);
				return Jalnora.Genexus.Common.Helpers.WebForm.GridVariable(GetVariableSDT(), theme, Description + (!Readonly && Required ? " *" : string.Empty), Visible, null, properties);
			}
			else
			{
				StringBuilder stb = new StringBuilder();
				GetPropertiesForAttributesSectionVariable(out properties, out string theme);
				AppendWebFormSpecificProperties(properties);

				if (!string.IsNullOrEmpty(LeftText))
					stb.AppendFormat("{0}_var_LeftText{1}{2}", InternalName, LeftTextTheme != null ? LeftTextTheme.ToString() : string.Empty, LeftText);
				stb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(GetVariableSDT(), theme, null, properties));
				if (!string.IsNullOrEmpty(RightText))
					stb.AppendFormat("{0}_var_RightText{1}{2}", InternalName, RightTextTheme != null ? RightTextTheme.ToString() : string.Empty, RightText);
				return stb.ToString();
			}
		}

		// The invite message and line limit apply only to editable nodes and use the indexer,
		// which replaces any earlier value. The title uses Add, so the dictionary must not already
		// hold a "title" key or Add throws.
		private void AppendWebFormSpecificProperties(Dictionary<string, object> properties)
		{
			if (!Readonly && !string.IsNullOrEmpty(InviteMessage))
				properties["invitemsg"] = WebLayoutHelper.ParseQuotesInText(InviteMessage);
			if (!Readonly && MaxNumbersOfLines > 0)
				properties["MaxTextNumberLines"] = MaxNumbersOfLines;
			if (!string.IsNullOrEmpty(Tooltip))
				properties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));
		}

		// Base keys are always present. Width and height are added only when AutoResize is off and
		// the value is non-empty. The control info node receives the dictionary last, so it can
		// add to or change these entries. The theme becomes empty when Theme is null.
		private void GetPropertiesForAttributesSectionVariable(out Dictionary<string, object> properties, out string themeStr)
		{
			properties = new Dictionary<string, object>();

			properties.Add("ReadOnly", Readonly);
			properties.Add("AutoResize", AutoResize);
			properties.Add("FieldSpecifier", FieldSpecifier);
			properties.Add("ControlName", GetPropertyValue("Variable"));

			if (!AutoResize)
			{
				if (!string.IsNullOrEmpty(Width))
					properties.Add("GxWidth", Width);
				if (!string.IsNullOrEmpty(Height))
					properties.Add("GxHeight", Height);
			}
			// The enum's type converter turns Format into its string name, not its numeric value.
			properties.Add("GxFormat", TypeDescriptor.GetConverter(typeof(Format_Enum)).ConvertToString(Format));

			var controlInfoNode = this.FindNode("ControlInfo") as ControlInfoNode;
			if (controlInfoNode != null)
			{
				controlInfoNode.GetControlInfoProperties(properties);
			}
			themeStr = Theme != null ? Theme.ToString() : string.Empty;
		}

		// Mirrors the attributes-section builder with column keys such as ColReadOnly and
		// ColWidth, though Height keeps its plain name. FieldSpecifier comes from
		// GetFieldSpecifier() rather than the property, and ReturnOnClick is added only here.
		private void GetPropertiesForGridVariable(out Dictionary<string, object> properties, out string themeStr)
		{
			properties = new Dictionary<string, object>();

			properties.Add("ColReadOnly", Readonly);
			properties.Add("ColAutoResize", AutoResize);
			properties.Add("FieldSpecifier", GetFieldSpecifier());
			properties.Add("ControlName", GetPropertyValue("Variable"));
			if (!AutoResize)
			{
				if (!string.IsNullOrEmpty(Width))
					properties.Add("ColWidth", Width);
				if (!string.IsNullOrEmpty(Height))
					properties.Add("Height", Height);
			}
			themeStr = Theme != null ? Theme.ToString() : string.Empty;
			properties.Add("ReturnOnClick", ReturnOnClick);

			var controlInfoNode = this.FindNode("ControlInfo") as ControlInfoNode;
			if (controlInfoNode != null)
			{
				controlInfoNode.GetControlInfoProperties(properties);
			}
		}

		// Uses the same parent test as GetWebForm, so a node produces grid or section output in
		// both formats alike.
		public string GetAbstractWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
		{
			if (this.Parent is GridColumnsNode)
				return GetAbstractWebFormForGrid();

			return GetAbstractWebFormForAttributesSection();
		}

		// Unlike GetWebForm, the required class is added whenever Required is set, even when the
		// node is read-only. A Theme of "Attribute" becomes "Attribute Attribute_Required", while
		// a null Theme leaves " Attribute_Required" with a leading space.
		private string GetAbstractWebFormForAttributesSection()
		{
			Dictionary<string, object> properties;
			string theme;
			GetPropertiesForAttributesSectionVariable(out properties, out theme);
			AppendAbstractSpecificProperties(properties);
			if (Required) theme += " Attribute_Required";
			var description = Description;
			return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Variable(GetVariableSDT(), theme, description, null, properties);
		}

		// The abstract format uses the key "inviteMessage" with the raw text, whereas the web form
		// uses "invitemsg" with quotes parsed. The label is hidden when there is no description or
		// when a separate description control is generated. Date picker properties are appended
		// last, so they can override any key set before them.
		private void AppendAbstractSpecificProperties(Dictionary<string, object> properties)
		{
			if (!Readonly && !string.IsNullOrEmpty(InviteMessage))
				properties["inviteMessage"] = InviteMessage;
			if (!Readonly && MaxNumbersOfLines > 0)
				properties["MaxTextNumberLines"] = MaxNumbersOfLines;
			if (string.IsNullOrEmpty(Description) || WebFormHelper.ShouldGenerateSeparateDescription(this))
				properties["labelPosition"] = "None";
			if (!string.IsNullOrEmpty(Tooltip))
				properties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));
			if (!string.IsNullOrEmpty(AlternateText))
				properties["alt"] = WebLayoutHelper.ParseQuotesInText(AlternateText);
			AppendDatePickerProperties(properties);
		}
	}
}
