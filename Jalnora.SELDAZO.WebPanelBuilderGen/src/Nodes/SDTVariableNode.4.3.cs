/*
 * Builds the web form markup for a variable bound to a field of a structured data type (SDT), and
 * picks default themes for it. GetWebForm chooses between two shapes: a grid column when the
 * parent is a GridColumnsNode, or a standalone variable with optional left and right text blocks.
 * Both shapes share one dictionary of control properties, filled first by a section-specific
 * builder and then by AppendWebFormSpecificProperties. The remaining helpers resolve the bound SDT
 * item or the based-on attribute or domain to decide themes and data-type checks.
 */
using System;
using System.Collections.Generic;

using Jalnora.SELDAZO.Common;
using Artech.Architecture.Common.Collections;
using Artech.Common.Properties;
using Artech.Common.Helpers.Ide.Modeling.Package.Nodes;

using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;

using Artech.Genexus.Common.Parts.SDT;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common.Objects.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Types;

using Jalnora.SELDAZO.ObjectDesigner.Utils;
using Jalnora.SELDAZO.ObjectDesigner.Exceptions;
using LanviRa.Resources;

using Jalnora.SELDAZO.Common.ControlInfoHelpers;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;

using Artech.Udm.Framework;

using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects.Types;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Udm.Framework.Filtering;
using Artech.Common.Helpers;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.Types.DataProvider;
using Jalnora.SELDAZO.Common.CustomTypes;
using Jalnora.SELDAZO.Common.SDTProperties;
using Jalnora.SELDAZO.ObjectDesigner.KBMapping;
using Artech.Genexus.Common.Parts.SDT.Properties;
using Jalnora.SELDAZO.ObjectDesigner.WebPanel;
using Jalnora.SELDAZO.Common.Types;
using Artech.Genexus.Common.Helpers;
using System.Linq;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Registers the node with its icons and declares its controls, variables and methods by name
	// templates; {InternalName} is replaced by the node's name, so for InternalName "Orders" the
	// Variable control is "SDTVar_Orders" and the Iterator variable is "Orders_Iterator".
	[NodeDefinition("SDTVariable",
		false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible = false,
		InternalNameDescription = "Name", CaptionProperties = "SDT:Field",
		ImageProperties="ElementRelativePosition:Visible:Required")]
	[IconDef("SDT", "LanviRa.Resources.Icons, SDT", typeof(Icons))]
	[IconDef("SDTItemRequired", "LanviRa.Resources.Icons, SDTItemRequired", typeof(Icons))]
	[IconDef("SDTItemSameRowRequired", "LanviRa.Resources.Icons, SDTItemSameRowRequired", typeof(Icons))]
	[IconDef("SDTItemSameRow", "LanviRa.Resources.Icons, SDTItemSameRow", typeof(Icons))]
	[IconDef("InvisibleSDTItem", "LanviRa.Resources.Icons, InvisibleSDTItem", typeof(Icons))]

	[ControlDef("ContextHelpImage", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Local, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("LeftText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Local, "{InternalName}_var_LeftText", true)]
	[ControlDef("RightText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Local, "{InternalName}_var_RightText", true)]
	[ControlDef("Label", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Local, "TextBlock_var_{InternalName}", true)]
	[ControlDef("Variable", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Local, "SDTVar_{InternalName}", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Local, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Local, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Local, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Local, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Local, "Table_Container_{InternalName}", true)]

	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Local, "SelectionSummary_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Local, "S_{InternalName}", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.Local, "GridKey_{InternalName}", true)]
	[VariableDef("Iterator", VariableVisibilityType_Enum.Local, "{InternalName}_Iterator", true)]
	[VariableDef("MatchCount", VariableVisibilityType_Enum.Local, "{InternalName}_MatchCount", true)]
    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Local, "IsVisibleSDTVar_{InternalName}", true)]
    [VariableDef("K2BDynamicComboValues", VariableVisibilityType_Enum.Local, "{InternalName}_DynamicComboValues", true)]
    [VariableDef("K2BDynamicComboValue", VariableVisibilityType_Enum.Local, "{InternalName}_DynamicComboValue", true)]
    [VariableDef("K2BDynamicComboCategoryValue", VariableVisibilityType_Enum.Local, "{InternalName}_DynamicComboCategoryValue", true)]
    [VariableDef("K2BDynamicComboSourceDPItem", VariableVisibilityType_Enum.Local, "{InternalName}_SourceDPItem", true)]

    [MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.Event, MethodVisibilityType_Enum.Local, "'{InternalName}_SetValues'", true)]
    [MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.Callback, MethodVisibilityType_Enum.Local, "&{InternalName}.CreateItem", true)]
	public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator,
		INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem,
		IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator,
		IStandardGridDataColumn, IStandardGridColumn
	{
	    // Concatenates the description text block and, only when the variable is editable (not
	    // Readonly) and Required, a second text block for the required symbol; a null theme
	    // becomes an empty theme string. For InternalName "Qty" the controls are
	    // "TextBlock_var_Qty" and "TextBlock_var_Required_Qty".
	    public string GenerateWebDescription
	    {
	        get
	        {
	            return
	                TextBlockNode.GenerateWebFormForControl("TextBlock_var_{0}".FormatWithInvariantCulture(InternalName),
	                    DescriptionTheme != null ? DescriptionTheme.ToString() : string.Empty,
	                    Description) +
	                (!Readonly && Required
	                    ? TextBlockNode.GenerateWebFormForControl("TextBlock_var_Required_{0}".FormatWithInvariantCulture(InternalName),
	                        RequiredSymbolTheme != null ? RequiredSymbolTheme.ToString() : string.Empty,
	                        RequiredSymbol)
	                    : string.Empty);
	        }
	    }

		// Returns one grid-variable element when the node sits in grid columns, otherwise the left
		// text, the variable and the right text, in that order.
		public string GetWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
		{
			// In a grid the required marker goes into the column title instead of a separate text
			// block: Description "Amount" on an editable required variable gives "Amount *".
			if (Parent is GridColumnsNode)
			{
				Dictionary<string, object> gridProperties;
				string gridThemeStr;
				GetPropertiesForGridVariable(out gridProperties, out gridThemeStr);
				AppendWebFormSpecificProperties(gridProperties);
				return WebForm.GridVariable(GetVariableSDT(), gridThemeStr,
					string.Format("{0}{1}", Description, !Readonly && Required ? " *" : ""),
					Visible, null, gridProperties);
			}

			// Left and right text blocks are emitted only when their text is non-empty, so a plain
			// variable yields just the WebForm.Variable markup.
			StringBuilder webForm = new StringBuilder();
			Dictionary<string, object> properties;
			string themeStr;
			GetPropertiesForAttributesSectionVariable(out properties, out themeStr);
			AppendWebFormSpecificProperties(properties);

			if (!string.IsNullOrEmpty(LeftText))
				webForm.Append(TextBlockNode.GenerateWebFormForControl("{0}_var_LeftText".FormatWithInvariantCulture(InternalName),
					LeftTextTheme != null ? LeftTextTheme.ToString() : string.Empty, LeftText));

			webForm.Append(WebForm.Variable(GetVariableSDT(), themeStr, null, properties));

			if (!string.IsNullOrEmpty(RightText))
				webForm.Append(TextBlockNode.GenerateWebFormForControl("{0}_var_RightText".FormatWithInvariantCulture(InternalName),
					RightTextTheme != null ? RightTextTheme.ToString() : string.Empty, RightText));

			return webForm.ToString();
		}

		// Adds properties that apply to both the grid and the standalone shapes, so it runs after
		// the section-specific properties are built.
		void AppendWebFormSpecificProperties(Dictionary<string, object> properties)
		{
			// The invite message and the line limit only matter for editable controls, so both are
			// skipped when Readonly; a MaxNumbersOfLines of zero or less adds nothing.
			if (!Readonly && !string.IsNullOrEmpty(InviteMessage))
				properties["invitemsg"] = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.ParseQuotesInText(InviteMessage);

			if (!Readonly && MaxNumbersOfLines > 0)
				properties["MaxTextNumberLines"] = MaxNumbersOfLines;

			// The tooltip uses Add rather than the indexer, so the dictionary passed in must not
			// already contain a "title" key.
			if (!string.IsNullOrEmpty(Tooltip))
				properties.Add("title", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.ParseQuotesInText(Tooltip));
		}

		// Builds the property set for a standalone variable; the theme string is returned
		// separately because WebForm.Variable takes it as its own argument.
		void GetPropertiesForAttributesSectionVariable(out Dictionary<string, object> properties, out string themeStr)
		{
			properties = new Dictionary<string, object>();
			properties.Add("ReadOnly", Readonly);
			properties.Add("AutoResize", AutoResize);
			properties.Add("FieldSpecifier", FieldSpecifier);
			properties.Add("ControlName", GetControlName("Variable"));

			// Explicit width and height are sent only when AutoResize is off, and each one only if
			// it is non-empty.
			if (!AutoResize)
			{
				if (!string.IsNullOrEmpty(Width))
					properties.Add("GxWidth", Width);
				if (!string.IsNullOrEmpty(Height))
					properties.Add("GxHeight", Height);
			}

			// The Format enum value is turned into its text form through the enum's type converter
			// rather than ToString.
			properties.Add("GxFormat", System.ComponentModel.TypeDescriptor.GetConverter(typeof(Format_Enum)).ConvertToString(Format));

			// A ControlInfo child is optional; when present it adds its own control properties and
			// receives the current theme name, or an empty string without a theme.
			ControlInfoNode controlInfo = GetChild("ControlInfo") as ControlInfoNode;
			if (controlInfo != null)
				ControlInfoPropertiesHelper.ControlInfoProperties(controlInfo, properties, Theme != null ? Theme.ToString() : string.Empty);

			themeStr = Theme != null ? Theme.ToString() : string.Empty;
		}

		// Chooses a default theme from the bound SDT item: DATE gives dateTheme, DATE_TIME gives
		// dateTimeTheme, then a RadioButton or CheckBox control info gives checkBoxTheme. The
		// order matters, as a date item whose control info is a check box still gets dateTheme.
		// The fallback returns the defaultTheme string itself, not a ClassType, which is why the
		// return type is object.
		internal object GetDefaultThemeForItem(KBModel model, string defaultTheme, string dateTheme, string dateTimeTheme, string checkBoxTheme)
        {
            // FieldSpecifier is a path into the SDT structure, so nested fields resolve to the
            // inner item.
            SDTItem item = GetSDTFromReference(SDT).Structure.GetByPath<SDTItem>(FieldSpecifier);

            if (GetDataType(item) == eDBType.DATE)
                return new ClassType(model, dateTheme);

            if (GetDataType(item) == eDBType.DATE_TIME)
                return new ClassType(model, dateTimeTheme);

            if (IsControlInfo(LanviRaControlType_Enum.RadioButton) || IsControlInfo(LanviRaControlType_Enum.CheckBox))
                return new ClassType(model, checkBoxTheme);

            return defaultTheme;
		}
		
		// Picks the description label class: "Label" for the Default web form generator, otherwise
		// a class that depends on where the node sits. A "Top" DescriptionLayout adds "_Block";
		// inside filters with Top layout this gives "TextBlock_FilterDesc_Block".
		ClassType GetDefaultDescriptionThemeValue()
		{
			if ((this.GetWebFormGeneratorParent() as WebFormNode).GetWebForm() == WebFormGenerators_Enum.Default)
				return new ClassType(this.KBModel, "Label");
			else if (IsInsideParentType<FiltersNode>())
			{
				return new ClassType(this.KBModel, "TextBlock_FilterDesc{0}".FormatWithInvariantCulture(this.DescriptionLayout == "Top" ? "_Block" : ""));
			}
			else {
				AttributesNode parentAttNode = GetParent<AttributesNode>();
				// Attributes directly under a grid or a multiple-selection node get box-title
				// styling; any other attributes section falls back to the transaction attribute
				// description class.
				if (parentAttNode != null && (parentAttNode.Parent is BaseGridNode || parentAttNode.Parent is MultipleSelectionNode))
					return new ClassType(this.KBModel, "TextBlock_BoxTitle{0}".FormatWithInvariantCulture(this.DescriptionLayout == "Top" ? "_Block" : ""));
				else
					return new ClassType(this.KBModel, "TextBlock_TrnAttDesc{0}".FormatWithInvariantCulture(this.DescriptionLayout == "Top" ? "_Block" : ""));
			}
	    }

		// Resolves the SDT item from a property bag instead of the node's own properties; it
		// returns null when the SDT reference does not resolve or when FieldSpecifier is null.
		SDTItem PropertyToSDTITem(IPropertyBag properties)
		{
			SDT sdt = GetSDTFromReference(properties.GetPropertyValue<KBObjectReference>("SDT"));
			if (sdt != null)
			{
				if (properties.GetPropertyValue<string>("FieldSpecifier") != null)
					return sdt.Structure.GetByPath<SDTItem>(properties.GetPropertyValue<string>("FieldSpecifier"));
			}

			return null;
		}

        // Looks up the based-on object in the model and reports true for an attribute whose Type,
        // or a domain whose BaseType, is BITMAP; a null reference or any other object kind gives
        // false.
        bool IsImageVariable(BasedOnReference basedOnRef, KBModel model)
		{
			KBObject basedOnObj = null;
			if (basedOnRef != null)
			{
				basedOnObj = model.Objects.Get(basedOnRef.Key);
			}
			if (basedOnObj is Jalnora.Genexus.Common.Objects.Attribute)
			{
				if ((basedOnObj as Jalnora.Genexus.Common.Objects.Attribute).Type == eDBType.BITMAP)
					return true;
			}
			else if (basedOnObj is Jalnora.Genexus.Common.Objects.Domain)
			{
				if ((basedOnObj as Jalnora.Genexus.Common.Objects.Domain).BaseType == eDBType.BITMAP)
					return true;
			}
			return false;
		}

		// Same lookup as IsImageVariable, but it accepts both DATE and DATE_TIME, so date-time
		// attributes and domains also count as dates.
		bool IsDateVariable(BasedOnReference basedOnRef, KBModel model)
		{
			KBObject basedOnObj = null;
			if (basedOnRef != null)
			{
				basedOnObj = model.Objects.Get(basedOnRef.Key);
			}
			if (basedOnObj is Jalnora.Genexus.Common.Objects.Attribute)
			{
				if ((basedOnObj as Jalnora.Genexus.Common.Objects.Attribute).Type == eDBType.DATE
					|| (basedOnObj as Jalnora.Genexus.Common.Objects.Attribute).Type == eDBType.DATE_TIME)
					return true;
			}
			else if (basedOnObj is Jalnora.Genexus.Common.Objects.Domain)
			{
				if ((basedOnObj as Jalnora.Genexus.Common.Objects.Domain).BaseType == eDBType.DATE
					|| (basedOnObj as Jalnora.Genexus.Common.Objects.Domain).BaseType == eDBType.DATE_TIME)
					return true;
			}
			return false;
		}


	}
}
