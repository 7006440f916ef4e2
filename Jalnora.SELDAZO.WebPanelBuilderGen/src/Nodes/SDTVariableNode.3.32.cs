/*
 * Builds the web-form and abstract-layout markup for a designer node that holds an SDT-typed
 * variable, shown either as a grid column or as a field in an attributes section. GetWebForm and
 * GetAbstractWebForm both branch on whether the parent is a GridColumnsNode. Each path fills a
 * property dictionary, adds entries for its output kind and passes it to a WebForm or
 * WebLayoutHelper builder. The theme helpers choose a default class from the SDT item's database
 * type, its control info, the generator type and the node's position in the tree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;
using System.Drawing.Design;
using System.Runtime.CompilerServices;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using Attribute = Jalnora.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each ControlDef or VariableDef pairs a role name with a name pattern built on
	// {InternalName}. The property builders look up the "Variable" role through GetRequiredChild
	// to fill ControlName.
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons),
		InternalNameVisible = false,
		InternalNameDescription = "Name",
		CaptionProperties = "SDT:Field")]
	[ControlDef("RequiredTextBlock", ControlType_Enum.WebForm, ControlVisibilityType_Enum.KBVisible, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.WebForm, ControlVisibilityType_Enum.KBVisible, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.WebForm, ControlVisibilityType_Enum.KBVisible, "Table_Container_{InternalName}", true)]
	[ControlDef("Label", ControlType_Enum.WebForm, ControlVisibilityType_Enum.KBVisible, "TextBlock_var_{InternalName}", true)]
	[ControlDef("Variable", ControlType_Enum.WebForm, ControlVisibilityType_Enum.KBVisible, "SDTVar_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.WebForm, ControlVisibilityType_Enum.KBVisible, "{InternalName}_var_LeftText", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.WebForm, ControlVisibilityType_Enum.KBVisible, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("RightText", ControlType_Enum.WebForm, ControlVisibilityType_Enum.KBVisible, "{InternalName}_var_RightText", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.KBVisible, "S_{InternalName}", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.KBVisible, "IsVisibleSDTVar_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.WebForm, ControlVisibilityType_Enum.KBVisible, "{InternalName}_GridSettingsContainer", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.KBVisible, "SelectionSummary_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.WebForm, ControlVisibilityType_Enum.KBVisible, "{InternalName}_ColumnsFilterSection", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.KBVisible, "GridKey_{InternalName}", true)]

	public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses,
		ICustomizableColumn
	{
		// Resolves the based-on reference through the model and returns true only for an Attribute
		// or Domain whose DBType is IMAGE. A null reference leaves basedOnObj null, so both type
		// tests fail and the result is false.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool IsImageVariable(BasedOnReference basedOnRef, KBModel model)
		{
			KBObject basedOnObj = null;

			if (basedOnRef != null)
			{
				basedOnObj = model.Objects.Get(basedOnRef.Reference);
			}

			if (basedOnObj is Attribute && (basedOnObj as Attribute).DBType == eDBType.IMAGE)
			{
				return true;
			}

			if (basedOnObj is Domain && (basedOnObj as Domain).DBType == eDBType.IMAGE)
			{
				return true;
			}

			return false;
		}

		// Works the same way as IsImageVariable but accepts DATE or DATETIME on either an
		// Attribute or a Domain. Any other object type, or a null reference, gives false.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool IsDateVariable(BasedOnReference basedOnRef, KBModel model)
		{
			KBObject basedOnObj = null;

			if (basedOnRef != null)
			{
				basedOnObj = model.Objects.Get(basedOnRef.Reference);
			}

			if (basedOnObj is Attribute && (basedOnObj as Attribute).DBType == eDBType.DATE)
			{
				return true;
			}

			if (basedOnObj is Attribute && (basedOnObj as Attribute).DBType == eDBType.DATETIME)
			{
				return true;
			}

			if (basedOnObj is Domain && (basedOnObj as Domain).DBType == eDBType.DATE)
			{
				return true;
			}

			if (basedOnObj is Domain && (basedOnObj as Domain).DBType == eDBType.DATETIME)
			{
				return true;
			}

			return false;
		}

		// Looks up the SDT item named by FieldSpecifier and tests the database type before the
		// control kind. For example, a DATETIME item rendered as a checkbox still gets
		// dateTimeTheme. When no case matches, the raw defaultTheme string is returned rather than
		// a ClassType, which is why the return type is object.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal object GetDefaultThemeForItem(KBModel model, string defaultTheme, string dateTheme, string dateTimeTheme, string checkBoxTheme)
		{
			SDTItem item = GetSDTFromReference(SDT).GetItem(FieldSpecifier) as SDTItem;

			if (item.DBType == eDBType.DATE)
			{
				return new ClassType(model, dateTheme);
			}
			else if (item.DBType == eDBType.DATETIME)
			{
				return new ClassType(model, dateTimeTheme);
			}
			else if (IsControlInfo(LanviRaControlType_Enum.Combobox) || IsControlInfo(LanviRaControlType_Enum.CheckBox))
			{
				return new ClassType(model, checkBoxTheme);
			}

			return defaultTheme;
		}

		// The first matching case wins: the Classic generator always gets "Label", then a filter
		// context, then an attributes section under a grid or multiple selection, then the
		// transaction-style default. The "_Block" suffix is added only when DescriptionLayout is
		// "Top". For example, a top-aligned field in a plain attributes section gets
		// "TextBlock_TrnAttDesc_Block".
		[MethodImpl(MethodImplOptions.NoInlining)]
		private ClassType GetDefaultDescriptionThemeValue()
		{
			if (WebFormHelper.GetWebFormGeneratorType(Panel) == WebFormGenerators_Enum.Classic)
			{
				return new ClassType(Model, "Label");
			}
			else if (IsInsideParentType<FiltersNode>())
			{
				return new ClassType(Model, String.Format("TextBlock_FilterDesc{0}", DescriptionLayout.Eq("Top") ? "_Block" : ""));
			}

			// If there is no AttributesNode ancestor, or its parent is another kind of node,
			// control falls through to the TrnAttDesc default.
			AttributesNode attributesNode = GetParent<AttributesNode>();

			if (attributesNode != null)
			{
				if (attributesNode.Parent is BaseGridNode || attributesNode.Parent is MultipleSelectionNode)
				{
					return new ClassType(Model,String.Format("TextBlock_BoxTitle{0}", DescriptionLayout.Eq("Top") ? "_Block" : ""));
				}
			}
			return new ClassType(Model, String.Format("TextBlock_TrnAttDesc{0}", DescriptionLayout.Eq("Top") ? "_Block" : ""));
		}

		// Emits the description text block and then, only for an editable required item, a second
		// text block holding RequiredSymbol. A null theme is passed as an empty string.
		public string GenerateWebDescription
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				String ret;
				String requiredSymbol;

				ret = WebForm.TextBlock(String.Format("TextBlock_var_{0}", LayoutItemControlVarName), (DescriptionTheme != null ? DescriptionTheme.ToString() : string.Empty), Description);
				if (!Readonly && Required)
				{
					requiredSymbol = WebForm.TextBlock(String.Format("TextBlock_var_Required_{0}", LayoutItemControlVarName), (RequiredSymbolTheme != null ? RequiredSymbolTheme.ToString() : string.Empty), RequiredSymbol);
				}
				else
				{
					requiredSymbol = String.Empty;
				}

				return ret + requiredSymbol;
			}
		}

		// For a grid column, the required marker goes into the column title: Description "Name" on
		// an editable required item becomes "Name *". Otherwise the optional left text, the
		// variable and the optional right text are concatenated in that order, and an empty
		// LeftText or RightText is skipped.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetWebForm(WebFormPart webFormPart)
		{
			Dictionary<string, object> properties;
			string gxTheme;

			if (Parent is GridColumnsNode)
			{
				GetPropertiesForGridVariable(out properties, out gxTheme);
				AppendWebFormSpecificProperties(properties);
				return WebForm.GridVariable(GetVariableSDT(), gxTheme, String.Format("{0}{1}", Description, (!Readonly && Required)  ? " *" : string.Empty), Visible, null, properties);
			}
			StringBuilder control = new StringBuilder();

			GetPropertiesForAttributesSectionVariable(out properties, out gxTheme);

			AppendWebFormSpecificProperties(properties);

			if (!string.IsNullOrEmpty(LeftText))
			{
				control.Append(WebForm.TextBlock(String.Format("{0}_var_LeftText", LayoutItemControlVarName), (LeftTextTheme != null ? LeftTextTheme.ToString() : string.Empty), LeftText));
			}

			control.Append(WebForm.Variable(GetVariableSDT(), gxTheme, null, properties));

			if (!string.IsNullOrEmpty(RightText))
			{
				control.Append(WebForm.TextBlock(String.Format("{0}_var_RightText", LayoutItemControlVarName), (RightTextTheme != null ? RightTextTheme.ToString() : string.Empty), RightText));
			}

			return control.ToString();
		}

		// The invite message and the line limit apply only to editable items. They are written
		// through the indexer, so they replace any earlier value. "title" is inserted with Add, so
		// the dictionary must not already contain that key.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendWebFormSpecificProperties(Dictionary<string, object> properties)
		{
			if (!Readonly && !string.IsNullOrEmpty(InviteMessage))
			{
				properties["invitemsg"] = WebLayoutHelper.ParseQuotesInText(InviteMessage);
			}

			if (!Readonly && MaxNumbersOfLines > 0)
			{
				properties["MaxTextNumberLines"] = MaxNumbersOfLines;
			}

			if (!string.IsNullOrEmpty(Tooltip))
			{
				properties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));
			}
		}

		// Width and Height are sent only when AutoResize is off and the value is non-empty. Format
		// is turned into its string form through the enum's TypeDescriptor converter. ControlInfo
		// child properties are merged after the base entries.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void GetPropertiesForAttributesSectionVariable(out Dictionary<string, object> properties, out string themeStr)
		{
			properties = new Dictionary<string, object>();
			ControlInfoNode infoChild;

			properties.Add("ReadOnly", Readonly);

			properties.Add("AutoResize", AutoResize);

			properties.Add("FieldSpecifier", FieldSpecifier);
			properties.Add("ControlName", this.GetRequiredChild("Variable"));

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

			properties.Add("GxFormat", TypeDescriptor.GetConverter(typeof(Format_Enum)).ConvertToString(Format));

			if ((infoChild = GetChildByType("ControlInfo") as ControlInfoNode) != null)
			{
				infoChild.GetControlInfoProperties(properties);
			}

			themeStr = (Theme != null ? Theme.ToString() : String.Empty);
		}

		// Mirrors the attributes-section builder but uses column keys (ColReadOnly, ColAutoResize,
		// ColWidth). It takes the field specifier from GetFieldSpecifier() and adds ReturnOnClick
		// for the grid cell.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void GetPropertiesForGridVariable(out Dictionary<string, object> properties, out string themeStr)
		{
			properties = new Dictionary<string, object>();
			ControlInfoNode infoChild;

			properties.Add("ColReadOnly", Readonly);

			properties.Add("ColAutoResize", AutoResize);
			properties.Add("FieldSpecifier", GetFieldSpecifier());
			properties.Add("ControlName", this.GetRequiredChild("Variable"));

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

			themeStr = (Theme != null ? Theme.ToString() : string.Empty);

			properties.Add("ReturnOnClick", ReturnOnClick);

			if ((infoChild = GetChildByType("ControlInfo") as ControlInfoNode) != null)
			{
				infoChild.GetControlInfoProperties(properties);
			}
		}

		// Takes the same grid-or-section branch as GetWebForm, so both outputs treat the node
		// consistently.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			if (Parent is GridColumnsNode)
			{
				return GetAbstractWebFormForGrid();
			}
			else
			{
				return GetAbstractWebFormForAttributesSection();
			}
		}

		// The required class is added whenever Required is true, without the Readonly check that
		// the web form uses. For example, theme "Attribute" becomes "Attribute
		// Attribute_Required", and an empty theme leaves a leading space.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetAbstractWebFormForAttributesSection()
		{
			Dictionary<string, object> properties;
			string gxTheme;
			string requiredSymbol, label;

			GetPropertiesForAttributesSectionVariable(out properties, out gxTheme);

			AppendAbstractSpecificProperties(properties);

			// requiredSymbol here holds the full class string that is passed to
			// WebLayoutHelper.Variable, not a marker text.
			if (Required)
			{
				requiredSymbol = gxTheme + " Attribute_Required";
			}
			else
			{
				requiredSymbol = gxTheme;
			}

			label = Description;

			return WebLayoutHelper.Variable(GetVariableSDT(), requiredSymbol, label, null, properties);
		}

		// Unlike the web-form variant, inviteMessage is stored without quote parsing. The label is
		// hidden when there is no description or when a separate description control is generated.
		// The date-picker entries are added last, after title and alt.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendAbstractSpecificProperties(Dictionary<string, object> properties)
		{
			if (!Readonly && !string.IsNullOrEmpty(InviteMessage))
			{
				properties["inviteMessage"] = InviteMessage;
			}

			if (!Readonly && MaxNumbersOfLines > 0)
			{
				properties["MaxTextNumberLines"] = MaxNumbersOfLines;
			}

			if (string.IsNullOrEmpty(Description) || WebFormHelper.ShouldGenerateSeparateDescription(this))
			{
				properties["labelPosition"] = "None";
			}

			if (!String.IsNullOrEmpty(Tooltip))
			{
				properties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));
			}

			if (!string.IsNullOrEmpty(AlternateText))
			{
				properties["alt"] = WebLayoutHelper.ParseQuotesInText(AlternateText);
			}

			AppendDatePickerProperties(properties);
		}
	}
}
