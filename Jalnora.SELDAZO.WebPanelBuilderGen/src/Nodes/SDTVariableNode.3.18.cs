/*
 * Builds web form markup for a designer node bound to one field of a structured data type. Its
 * output depends on where the node sits: under a GridColumnsNode it emits a single grid column
 * variable, and elsewhere it emits optional left text, the variable, and optional right text. Each
 * path first fills a property dictionary from the node's settings, including the settings of a
 * "ControlInfo" child node when one exists. It then adds extras specific to the concrete or
 * abstract form. Default themes are picked from the field's data type, the control kind, the form
 * generator and the enclosing parent nodes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Runtime.CompilerServices;
using System.Text;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.PropertyDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Wizards;
using LanviRa.Resources;
using System.Linq.Expressions;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region Object Generator

	// The {InternalName} id patterns declared here are the same ids that GenerateWebDescription
	// and GetWebForm build with string.Format, such as "TextBlock_var_{0}" and "{0}_var_LeftText",
	// so the two must change together.
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
	[ControlDef("Label", visibility: ControlVisibilityType_Enum.Always, id: "TextBlock_var_{InternalName}")]
	[ControlDef("RequiredTextBlock", visibility: ControlVisibilityType_Enum.Always, id: "TextBlock_var_Required_{InternalName}")]
	[ControlDef("ContextHelpImage", visibility: ControlVisibilityType_Enum.Always, id: "{InternalName}_var_ContextHelpImage")]
	[ControlDef("LeftText", visibility: ControlVisibilityType_Enum.Always, id: "{InternalName}_var_LeftText")]
	[ControlDef("RightText", visibility: ControlVisibilityType_Enum.Always, id: "{InternalName}_var_RightText")]
	[ControlDef("GridSettingsContainer", visibility: ControlVisibilityType_Enum.Always, id: "{InternalName}_GridSettingsContainer")]
	[ControlDef("ColumnsFilterSection", visibility: ControlVisibilityType_Enum.Always, id: "{InternalName}_ColumnsFilterSection")]
	[ControlDef("TableContainer", visibility: ControlVisibilityType_Enum.Always, id: "Table_Container_{InternalName}")]
	[ControlDef("Variable", visibility: ControlVisibilityType_Enum.Always, id: "SDTVar_{InternalName}")]
	[ControlDef("RunTimeSelectorTextBlock", visibility: ControlVisibilityType_Enum.Always, id: "RunTimeSelector_TextBlock_{InternalName}")]
	[VariableDef("IsVisibleSDTVariable", visibility: VariableVisibilityType_Enum.AlwaysHasExactlyOneImplementation, id: "IsVisibleSDTVar_{InternalName}")]
	[VariableDef("SelectionSummaryVariable", visibility: VariableVisibilityType_Enum.AlwaysHasExactlyOneImplementation, id: "SelectionSummary_{InternalName}")]
	[VariableDef("RowSelectionVariable", visibility: VariableVisibilityType_Enum.AlwaysHasExactlyOneImplementation, id: "S_{InternalName}")]
	[VariableDef("GridKeySDT", visibility: VariableVisibilityType_Enum.AlwaysHasExactlyOneImplementation, id: "GridKey_{InternalName}")]
	[VariableDef("K2BDynamicComboValues", visibility: VariableVisibilityType_Enum.AlwaysHasExactlyOneImplementation, id: "{InternalName}_DynamicComboValues")]
	[VariableDef("K2BDynamicComboValue", visibility: VariableVisibilityType_Enum.AlwaysHasExactlyOneImplementation, id: "{InternalName}_DynamicComboValue")]
	[VariableDef("K2BDynamicComboSourceDPItem", visibility: VariableVisibilityType_Enum.AlwaysHasExactlyOneImplementation, id: "{InternalName}_SourceDPItem")]
	[VariableDef("K2BDynamicComboCategoryValue", visibility: VariableVisibilityType_Enum.AlwaysHasExactlyOneImplementation, id: "{InternalName}_DynamicComboCategoryValue")]
	[MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.ClienteventAfterstartup, MethodVisibilityType_Enum.AlwaysHasExactlyOneImplementation, "&{InternalName}.CreateItem")]
	[MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.ClienteventRefresh, MethodVisibilityType_Enum.AlwaysHasExactlyOneImplementation, "'{InternalName}_SetValues'")]
	public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator,
		INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator,
		IStandardGridDataColumn, IStandardGridColumn
	{
		#region UDM

		// Resolves the field from a property bag instead of from the node's own properties. It
		// returns null when the SDT reference does not resolve or when no "FieldSpecifier" value
		// is set.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private SDTItem PropertyToSDTITem(IPropertyBag properties)
		{
			SDT sdt = GetSDTFromReference(properties.GetPropertyValue<KBObjectReference>("SDT"));
			if (sdt != null)
			{
				// A null specifier is checked before the lookup, so the lookup only receives a set
				// value.
				if (properties.GetPropertyValue<string>("FieldSpecifier") != null)
					return sdt.GetItemFormQualifiedName(properties.GetPropertyValue<string>("FieldSpecifier"));
			}

			return null;
		}
		#endregion UDM

		// The return type is object because the date, date-time and checkbox cases return a
		// ClassType, while the fallback returns the plain defaultTheme string. It expects SDT and
		// FieldSpecifier to name an existing item.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal object GetDefaultThemeForItem(KBModel model, string defaultTheme, string dateTheme, string dateTimeTheme, string checkBoxTheme)
		{
			SDTItem item = GetSDTFromReference(SDT).GetItemFormQualifiedName(FieldSpecifier);
			// The data type is checked before the control kind. A DATE field shown as a combo box
			// therefore gets dateTheme, not checkBoxTheme.
			switch (item.DataTypeStruct.DataType)
			{
				case eDBType.DATE:
					return new ClassType(model, dateTheme);
				case eDBType.DATE_TIME:
					return new ClassType(model, dateTimeTheme);
				default:
					break;
			}

			// Boolean and combo box controls share checkBoxTheme.
			if (IsControlInfo(LanviRaControlType_Enum.Boolean) || IsControlInfo(LanviRaControlType_Enum.ComboBox))
				return new ClassType(model, checkBoxTheme);

			return defaultTheme;
		}

		// Returns true only when the based-on object is an Attribute or a Domain whose DBType is
		// IMAGE. A null reference, or any other kind of object, gives false.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool IsImageVariable(BasedOnReference basedOnRef, KBModel model)
		{
			if (basedOnRef != null)
			{
				KBObject basedOnObj = model.Objects.Get(basedOnRef.GetKBObjectKey());
				if (basedOnObj is Attribute &&
						(basedOnObj as Attribute).DBType == eDBType.IMAGE)
					return true;

				if (basedOnObj is Domain &&
						(basedOnObj as Domain).DBType == eDBType.IMAGE)
					return true;
			}
			return false;
		}

		// Same lookup as IsImageVariable, but it accepts both DATE and DATE_TIME from either an
		// Attribute or a Domain. A null reference gives false.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool IsDateVariable(BasedOnReference basedOnRef, KBModel model)
		{

			if (basedOnRef != null)
			{
				KBObject basedOnObj = model.Objects.Get(basedOnRef.GetKBObjectKey());
				if (basedOnObj is Attribute &&
						(basedOnObj as Attribute).DBType == eDBType.DATE)
					return true;

				if (basedOnObj is Domain &&
						(basedOnObj as Domain).DBType == eDBType.DATE)
					return true;

				if (basedOnObj is Attribute &&
						(basedOnObj as Attribute).DBType == eDBType.DATE_TIME)
					return true;

				if (basedOnObj is Domain &&
						(basedOnObj as Domain).DBType == eDBType.DATE_TIME)
					return true;
			}
			return false;
		}

		// The checks run in a fixed order and the first match wins. The abstract generator always
		// yields "Label", whatever the parent. A FiltersNode ancestor comes next, and then an
		// AttributesNode whose parent is a multiple-selection node or a grid. A "Top" description
		// layout adds the "_Block" variant in each later case.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private ClassType GetDefaultDescriptionThemeValue()
		{
			AttributesNode attrNode = null;
			if ((Instance.WebForm as WebFormNode).Generator == WebFormGenerators_Enum.Abstract)
				return new ClassType((KBModel)Instance.Model, "Label");
			// Example: with DescriptionLayout "Top" inside a filter, this gives
			// "TextBlock_FilterDesc_Block". Any other layout gives "TextBlock_FilterDesc".
			if (IsInsideParentType<FiltersNode>())
				return new ClassType((KBModel)Instance.Model, string.Format("TextBlock_FilterDesc{0}", DescriptionLayout.Equals("Top") ? "_Block" : ""));
			else
				attrNode = GetParent<AttributesNode>();

			// Multiple-selection and grid parents map to the same box-title classes. Any other
			// placement, including one with no AttributesNode ancestor, falls through to the
			// TrnAttDesc classes.
			if (attrNode != null && attrNode.Parent is MultipleSelectionNode)
				return new ClassType((KBModel)Instance.Model, (DescriptionLayout.Equals("Top") ? "TextBlock_BoxTitle_Block" : "TextBlock_BoxTitle"));
			else if (attrNode != null && attrNode.Parent is BaseGridNode)
				return new ClassType((KBModel)Instance.Model, (DescriptionLayout.Equals("Top") ? "TextBlock_BoxTitle_Block" : "TextBlock_BoxTitle"));
			else
				return new ClassType((KBModel)Instance.Model, (DescriptionLayout.Equals("Top") ? "TextBlock_TrnAttDesc_Block" : "TextBlock_TrnAttDesc"));
		}

		#region IWebFormGenerator Members

		// Emits the label text block, followed by the required-symbol text block only when the
		// field is both editable and required. Each theme falls back to an empty string when it is
		// unset.
		public string GenerateWebDescription
		{
			get
			{
				return Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(string.Format("TextBlock_var_{0}", InternalName), DescriptionTheme != null ? DescriptionTheme.ToString() : string.Empty, Description)
					 + (!Readonly && Required ? Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(string.Format("TextBlock_var_Required_{0}", InternalName), RequiredSymbolTheme != null ? RequiredSymbolTheme.ToString() : string.Empty, RequiredSymbol) : string.Empty);
			}
		}

		// Grid columns take their label from the column description, while attribute-section
		// variables rely on GenerateWebDescription for the label.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetWebForm(WebFormPart webFormPart)
		{
			if (Parent is GridColumnsNode)
			{
				Dictionary<string, object> properties;
				string themeStr;

				GetPropertiesForGridVariable(out properties, out themeStr);
				AppendWebFormSpecificProperties(properties);
				// The required marker is folded into the column title text. For example, "Name" on
				// an editable required column becomes "Name *". A read-only column keeps "Name".
				return Jalnora.Genexus.Common.Helpers.WebForm.GridVariable(GetVariableSDT(), themeStr, Description + (!Readonly && Required ? " *" : string.Empty), Visible, properties: properties);
			}
			else
			{
				Dictionary<string, object> properties;
				string themeStr;
				StringBuilder sb = new StringBuilder();

				GetPropertiesForAttributesSectionVariable(out properties, out themeStr);
				AppendWebFormSpecificProperties(properties);
				// The left and right text blocks are written only when their text is non-empty.
				// They wrap the variable line in the order left, variable, right.
				if (!string.IsNullOrEmpty(LeftText))
					sb.AppendLine(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(string.Format("{0}_var_LeftText", InternalName), LeftTextTheme != null ? LeftTextTheme.ToString() : string.Empty, LeftText));
				sb.AppendLine(Jalnora.Genexus.Common.Helpers.WebForm.Variable(GetVariableSDT(), themeStr, properties: properties));
				if (!string.IsNullOrEmpty(RightText))
					sb.AppendLine(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(string.Format("{0}_var_RightText", InternalName), RightTextTheme != null ? RightTextTheme.ToString() : string.Empty, RightText));
				return sb.ToString();
			}
		}

		// The invite message and the maximum line count apply only to editable variables, while
		// the tooltip is added either way. The first two use the indexer and so overwrite any
		// existing key. "title" uses Add, which throws ArgumentException if an earlier step
		// already set that key.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendWebFormSpecificProperties(Dictionary<string, object> properties)
		{
			if (!this.Readonly && !string.IsNullOrEmpty(InviteMessage))
				properties["invitemsg"] = WebLayoutHelper.ParseQuotesInText(InviteMessage);

			// A MaxNumbersOfLines value of zero or below leaves the key unset.
			if (!Readonly && MaxNumbersOfLines > 0)
			{
				properties["MaxTextNumberLines"] = MaxNumbersOfLines;
			}

			if (!string.IsNullOrEmpty(Tooltip))
				properties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));
		}

		// Uses the attribute-section keys ("ReadOnly", "AutoResize", "GxWidth", "GxHeight",
		// "GxFormat"), as opposed to the grid's column keys. Width and height are written only
		// when AutoResize is off and the value is non-empty.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void GetPropertiesForAttributesSectionVariable(out Dictionary<string, object> properties, out string themeStr)
		{
			properties = new Dictionary<string, object>();
			properties.Add("ReadOnly", Readonly);
			properties.Add("AutoResize", AutoResize);
			properties.Add("FieldSpecifier", FieldSpecifier);
			properties.Add("ControlName", GetControlName("Variable"));
			if (!AutoResize)
			{
				if (!string.IsNullOrEmpty(Width))
					properties.Add("GxWidth", Width);
				if (!string.IsNullOrEmpty(Height))
					properties.Add("GxHeight", Height);
			}
			// The Format enum is turned into text through its type converter, so the stored value
			// follows the converter's string form rather than a plain ToString.
			properties.Add("GxFormat", TypeDescriptor.GetConverter(typeof(Format_Enum)).ConvertToString(Format));

			ControlInfoNode controlInfo = null;
			// Control info properties are gathered after the base keys are set, so the ControlInfo
			// node sees those keys already present in the dictionary.
			if ((controlInfo = GetChildNode("ControlInfo") as ControlInfoNode) != null)
			{
				controlInfo.GetControlInfoProperties(properties);
			}

			themeStr = Theme == null ? string.Empty : Theme.ToString();
		}

		// The grid variant uses "Col"-prefixed keys, except for a plain "Height" key. It takes the
		// field specifier from GetFieldSpecifier() rather than from the FieldSpecifier property,
		// and it adds ReturnOnClick, which the attribute-section variant does not set.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void GetPropertiesForGridVariable(out Dictionary<string, object> properties, out string themeStr)
		{
			properties = new Dictionary<string, object>();

			properties.Add("ColReadOnly", Readonly);
			properties.Add("ColAutoResize", AutoResize);
			properties.Add("FieldSpecifier", GetFieldSpecifier());
			properties.Add("ControlName", GetControlName("Variable"));
			// As in the attribute-section variant, explicit sizes are dropped whenever AutoResize
			// is on.
			if (!AutoResize)
			{
				if (!string.IsNullOrEmpty(Width))
					properties.Add("ColWidth", Width);
				if (!string.IsNullOrEmpty(Height))
					properties.Add("Height", Height);
			}

			themeStr = Theme == null ? string.Empty : Theme.ToString();
			properties.Add("ReturnOnClick", ReturnOnClick);

			ControlInfoNode controlInfo = null;
			if ((controlInfo = GetChildNode("ControlInfo") as ControlInfoNode) != null)
			{
				controlInfo.GetControlInfoProperties(properties);
			}
		}
		#endregion

		#region IAbstractWebFormGenerator Members

		// Uses the same grid-versus-section dispatch as GetWebForm. The label position and width
		// are passed through only to the section path.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetAbstractWebForm(WebFormPart webFormPart, string labelPosition, string labelWidth)
		{
			if (Parent is GridColumnsNode)
				return GetAbstractWebFormForGrid();
			else
			{
				return GetAbstractWebFormForAttributesSection(labelPosition, labelWidth);
			}
		}

		// Passes null for both label position and label width.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			return GetAbstractWebForm(webFormPart, null, null);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetAbstractWebFormForAttributesSection(string labelPosition, string labelWidth)
		{
			Dictionary<string, object> properties;
			string themeStr, description;
			GetPropertiesForAttributesSectionVariable(out properties, out themeStr);
			AppendAbstractSpecificProperties(properties, labelPosition, labelWidth);
			// Unlike the concrete form, the required class is added even when the variable is
			// read-only. For example, a theme of "Attribute" becomes "Attribute
			// Attribute_Required".
			themeStr = Required ? themeStr + " Attribute_Required" : themeStr;
			// The description goes through unchanged, with no " *" suffix. The required state is
			// signalled only by the added class.
			description = Description;

			return WebLayoutHelper.Variable(GetVariableSDT(), themeStr, description, properties: properties);
		}
		#endregion
	}

	#endregion
}
