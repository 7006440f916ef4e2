/*
 * Defines a designer node that binds one item of a structured data type to a web form, as a grid
 * column or as a field in an attributes section. The class attributes declare the builder-only
 * variables, controls, methods and icons it owns, with names built from templates containing
 * {InternalName}. Helper methods resolve the referenced SDT item, classify a based-on object by
 * its database type and pick default themes. GetWebForm and GetAbstractWebForm choose a path by
 * testing whether the nearest BaseGridNode ancestor is a GridColumnsNode. On that path a property
 * dictionary is built, AppendWebFormSpecificProperties adds shared extras, and the WebForm helpers
 * render the markup.
 */
using System;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Udm.Framework;
using LanviRa.Resources;
using System.Text;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Types.WebPanelColumnTypes;
using Jalnora.SELDAZO.Common.ControlInfoHelpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Member names come from these templates with the node's name put in for {InternalName};
	// GetWebForm builds "{0}_var_LeftText" by hand, so a node named Customer yields the control
	// Customer_var_LeftText, matching the LeftText ControlDef below.
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.OnlyBuilder, "GridKey_{InternalName}", true)]
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field", ImageProperties = "ElementRelativePosition:Visible:Required")]
	[IconDef("SDTItemRequired", "LanviRa.Resources.Icons, SDTItemRequired", typeof(LanviRa.Resources.Icons))]
	[ControlDef("ContextHelpImage", ControlType_Enum.HtmlTagStructured, ControlVisibilityType_Enum.OnlyBuilder, "{InternalName}_var_ContextHelpImage", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.OnlyBuilder, "IsVisibleSDTVar_{InternalName}", true)]
	[MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.OnlyBuilder, "'{InternalName}_SetValues'", true)]
	[MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.Method, MethodVisibilityType_Enum.OnlyBuilder, "&{InternalName}.CreateItem", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.HtmlTagStructured, ControlVisibilityType_Enum.OnlyBuilder, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.HtmlTagStructured, ControlVisibilityType_Enum.OnlyBuilder, "Table_Container_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.HtmlTagStructured, ControlVisibilityType_Enum.OnlyBuilder, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.HtmlTagStructured, ControlVisibilityType_Enum.OnlyBuilder, "{InternalName}_ColumnsFilterSection", true)]
	[IconDef("InvisibleSDTItem", "LanviRa.Resources.Icons, InvisibleSDTItem", typeof(LanviRa.Resources.Icons))]
	[IconDef("SDTItemSameRowRequired", "LanviRa.Resources.Icons, SDTItemSameRowRequired", typeof(LanviRa.Resources.Icons))]
	[ControlDef("RequiredTextBlock", ControlType_Enum.HtmlTagStructured, ControlVisibilityType_Enum.OnlyBuilder, "TextBlock_var_Required_{InternalName}", true)]
	[IconDef("SDTItemSameRow", "LanviRa.Resources.Icons, SDTItemSameRow", typeof(LanviRa.Resources.Icons))]
	[VariableDef("SELDAZODynamicComboValues", VariableVisibilityType_Enum.OnlyBuilder, "{InternalName}_DynamicComboValues", true)]
	[VariableDef("SELDAZODynamicComboCategoryValue", VariableVisibilityType_Enum.OnlyBuilder, "{InternalName}_DynamicComboCategoryValue", true)]
	[VariableDef("SELDAZODynamicComboValue", VariableVisibilityType_Enum.OnlyBuilder, "{InternalName}_DynamicComboValue", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.OnlyBuilder, "S_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.OnlyBuilder, "SelectionSummary_{InternalName}", true)]
	[VariableDef("SELDAZODynamicComboSourceDPItem", VariableVisibilityType_Enum.OnlyBuilder, "{InternalName}_SourceDPItem", true)]
	[ControlDef("Label", ControlType_Enum.HtmlTagStructured, ControlVisibilityType_Enum.OnlyBuilder, "TextBlock_var_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.HtmlTagStructured, ControlVisibilityType_Enum.OnlyBuilder, "{InternalName}_var_LeftText", true)]
	[ControlDef("Variable", ControlType_Enum.HtmlTagStructured, ControlVisibilityType_Enum.OnlyBuilder, "SDTVar_{InternalName}", true)]
	[VariableDef("Iterator", VariableVisibilityType_Enum.OnlyBuilder, "{InternalName}_Iterator", true)]
	[VariableDef("MatchCount", VariableVisibilityType_Enum.OnlyBuilder, "{InternalName}_MatchCount", true)]
	[ControlDef("RightText", ControlType_Enum.HtmlTagStructured, ControlVisibilityType_Enum.OnlyBuilder, "{InternalName}_var_RightText", true)]
	[IconDef("SDT", "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons))]
	public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator, IStandardGridDataColumn, IStandardGridColumn
	{
		/// <summary>
		/// Converts the <paramref name="properties"/> object to its corresponding
		/// SDTItem value given its property reference
		/// </summary>
		/// <param name="properties">Property bag to be converted to SDTItem</param>
		/// <returns>SDTItem that corresponds to the given property bag</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private SDTItem PropertyToSDTITem(IPropertyBag properties)
		{
			// Returns null in two cases: the SDT reference does not resolve, or no FieldSpecifier
			// is set. Otherwise the SDT indexer looks the item up by that specifier string.
			SDT sdt = GetSDTFromReference(properties.GetPropertyValue<KBObjectReference>("SDT"));
			if (sdt != null && properties.GetPropertyValue<string>("FieldSpecifier") != null)
			{
				return sdt[properties.GetPropertyValue<string>("FieldSpecifier")];
			}
			return null;
		}

		/// <summary>
		/// Check if a KBObject is basd on image
		/// </summary>
		/// <param name="basedOnRef">object to be checked if is based on image or not</param>
		/// <param name="model">model where the referenced object is looked up</param>
		/// <returns>bool</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool IsImageVariable(BasedOnReference basedOnRef, KBModel model)
		{
			if (basedOnRef != null)
			{
				// The referenced object is found in the model by the reference's full key. Only a
				// Domain or an Attribute whose type is IMAGE counts; any other kind of object, or
				// a null reference, gives false.
				KBObject basedObject = (KBObject)model.Objects[basedOnRef.FullKey];
				if (basedObject is Domain && (basedObject as Domain).Type == eDBType.IMAGE)
					return true;

				if (basedObject is Jalnora.Genexus.Common.Objects.Attribute && (basedObject as Jalnora.Genexus.Common.Objects.Attribute).Type == eDBType.IMAGE)
					return true;
			}
			return false;
		}

		/// <summary>
		/// Check if a KBObject is based on date 
		/// </summary>
		/// <param name="basedOnRef">object to be checked if it's bases on a Date or DateTime</param>
		/// <param name="model">model where the referenced object is looked up</param>
		/// <returns>bool</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool IsDateVariable(BasedOnReference basedOnRef, KBModel model)
		{
			if (basedOnRef != null)
			{
				// Same lookup as IsImageVariable. Here both DATE and DATETIME count as a date, for
				// either a Domain or an Attribute.
				KBObject basedObject = (KBObject)model.Objects[basedOnRef.FullKey];
				if (basedObject is Domain)
				{
					if ((basedObject as Domain).Type == eDBType.DATE || (basedObject as Domain).Type == eDBType.DATETIME)
						return true;
				}
				if (basedObject is Jalnora.Genexus.Common.Objects.Attribute)
				{
					if ((basedObject as Jalnora.Genexus.Common.Objects.Attribute).Type == eDBType.DATE || (basedObject as Jalnora.Genexus.Common.Objects.Attribute).Type == eDBType.DATETIME)
						return true;
				}
			}
			return false;
		}


		// The item is resolved with GetItemOrInvisibleItem, so hidden SDT items still get a theme.
		// The item type is tested before the control type, so a DATE item shown as a combo box
		// gets dateTheme. Only the fallback returns the plain defaultTheme string; the other
		// branches wrap a theme name in a ClassType.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal object GetDefaultThemeForItem(KBModel model, string defaultTheme, string dateTheme, string dateTimeTheme, string checkBoxTheme)
		{
			// The SDT reference and field specifier must resolve here, because the result is used
			// without a null check.
			SDTItem sdtItem = GetSDTFromReference(this.SDT).GetItemOrInvisibleItem(this.FieldSpecifier);
			switch (sdtItem.Type)
			{
				case eDBType.DATE:
					return new ClassType(model, dateTheme);
				case eDBType.DATETIME:
					return new ClassType(model, dateTimeTheme);
			}
			// The checkbox theme goes to non-date items whose control info is a combo box or an
			// edit control.
			if (this.IsControlInfo(LanviRaControlType_Enum.KControlInfoCOMBOBOX) || this.IsControlInfo(LanviRaControlType_Enum.KControlInfoEDIT))
			{
				return new ClassType(model, checkBoxTheme);
			}
			return defaultTheme;
		}

		// The checks run in order and the first match wins: an Rx_15 web form parent, then a
		// filter, then an attributes section inside a grid or multiple selection, then the
		// attributes fallback.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private ClassType GetDefaultDescriptionThemeValue()
		{
			if (this.ParentNode is WebFormNode && ((this.ParentNode as WebFormNode).GeneratorType == WebFormGenerators_Enum.Rx_15))
			{
				return new ClassType(GetModel(), "Label");
			}

			// Example: a filter item whose DescriptionLayout contains "Top" gets
			// "TextBlock_FilterDesc_Block"; with any other layout it gets "TextBlock_FilterDesc".
			if (this.IsInsideParentType<FiltersNode>())
			{
				// Filter SDT
				return new ClassType(GetModel(), string.Format("TextBlock_FilterDesc{0}", this.DescriptionLayout.Contains("Top") ? "_Block" : ""));
			}

			AttributesNode nodeAttribute = GetParent<AttributesNode>();
			if (nodeAttribute != null)
			{
				// Only an AttributesNode whose direct parent is a grid or a multiple-selection
				// node gets the box-title theme; other AttributesNode parents fall through to the
				// attributes theme.
				if (nodeAttribute.GetParent() is BaseGridNode || nodeAttribute.GetParent() is MultipleSelectionNode)
				{
					return new ClassType(GetModel(), string.Format("TextBlock_BoxTitle{0}", this.DescriptionLayout.Contains("Top") ? "_Block" : ""));
				}
			}

			// use attributes theme
			return new ClassType(GetModel(), string.Format("TextBlock_TrnAttDesc{0}", this.DescriptionLayout.Contains("Top") ? "_Block" : ""));
		}

		public string GenerateWebDescription
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// A null theme becomes an empty string. The required-symbol label is added only
				// when the item is both required and editable, so a read-only required item shows
				// no symbol.
				return WebForm.Label(ControlName: "TextBlock_var_{InternalName}".ResolveWithNodeTokens(this), LabelTheme: this.DescriptionTheme == null ? string.Empty : this.DescriptionTheme.ToString(), Text: this.Description) +
					(!this.Readonly && this.Required ?  WebForm.Label(ControlName: string.Format("TextBlock_var_Required_{0}", this.InternalName), LabelTheme: this.RequiredSymbolTheme == null ? string.Empty : this.RequiredSymbolTheme.ToString(), Text: this.RequiredSymbol) : string.Empty);
						
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetWebForm(WebFormPart webFormPart)
		{
			string theme;
			Dictionary<string, object> properties;
			Dictionary<string, object> gridVariableProperties;
			string theme2;
			// A grid column is rendered only when the nearest grid ancestor is a GridColumnsNode.
			// Other grid kinds and non-grid parents take the attributes-section path.
			if (this.GetFirstParent<BaseGridNode>() is GridColumnsNode)
			{
				GetPropertiesForGridVariable(out gridVariableProperties, out theme2);
				AppendWebFormSpecificProperties(gridVariableProperties);
				// The column title marks editable required items. For example, Description "Name"
				// with Required set and Readonly cleared gives "Name *".
				return WebForm.GridVariable(variableInfo: GetVariableSDT(), theme: theme2, columnTitle: string.Format("{0}{1}", this.Description, (!this.Readonly && this.Required) ? " *" : ""), visible: Visible, controlInfo: null, gridVariableProperties: gridVariableProperties);
			}
			else
			{
				// Markup is appended in order: the optional left label, then the variable, then
				// the optional right label. An empty LeftText or RightText adds no label.
				StringBuilder sb = new StringBuilder();
				GetPropertiesForAttributesSectionVariable(out properties, out theme);
				AppendWebFormSpecificProperties(properties);

				if (!String.IsNullOrEmpty(LeftText))
				{
					sb.Append(WebForm.Label(
						ControlName: string.Format("{0}_var_LeftText", this.InternalName),
						LabelTheme: this.LeftTextTheme == null ? string.Empty : this.LeftTextTheme.ToString(),
						Text: this.LeftText
						));
				}

				sb.Append(WebForm.Variable(
					variableInfo: GetVariableSDT(),
					theme: theme,
					controlInfo: null,
					properties: properties
					));

				if (!String.IsNullOrEmpty(RightText))
				{
					sb.Append(WebForm.Label(
						ControlName: string.Format("{0}_var_RightText", this.InternalName),
						LabelTheme: this.RightTextTheme == null ? string.Empty : this.RightTextTheme.ToString(),
						Text: this.RightText
						));

				}

				return sb.ToString();
			}
		}

		// Runs after the base property dictionary is built and adds to that same dictionary. The
		// invite message and line limit apply only to editable items, while the tooltip applies in
		// every case.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendWebFormSpecificProperties(Dictionary<string, object> properties)
		{
			if (!Readonly && !String.IsNullOrEmpty(InviteMessage))
				properties["invitemsg"] = WebLayoutHelper.ParseQuotesInText(InviteMessage);

			if (!Readonly && MaxNumbersOfLines > 0)
				properties["MaxTextNumberLines"] = MaxNumbersOfLines;

			// Add throws ArgumentException if a "title" key is already in the dictionary.
			if (!String.IsNullOrEmpty(Tooltip))
				properties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));
		}

		// Builds the property set for a variable outside a grid. The theme string is returned
		// separately from the dictionary.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void GetPropertiesForAttributesSectionVariable(out Dictionary<string, object> properties, out string themeStr)
		{
			properties = new Dictionary<string, object>();

			properties.Add("ReadOnly", this.Readonly);
			properties.Add("AutoResize", this.AutoResize);
			properties.Add("FieldSpecifier", FieldSpecifier);
			properties.Add("ControlName", this.GetMemberName("Variable"));
			// An explicit size is sent only when AutoResize is off, and only for dimensions that
			// are not empty.
			if (!AutoResize)
			{
				if (!String.IsNullOrEmpty(Width))
				{
					properties.Add("GxWidth", this.Width);
				}
				if (!String.IsNullOrEmpty(Height))
				{
					properties.Add("GxHeight", this.Height);
				}
			}
			// The format enum value is turned into its string form through its TypeConverter.
			properties.Add("GxFormat", System.ComponentModel.TypeDescriptor.GetConverter(typeof(Format_Enum)).ConvertToString(Format));

			ControlInfoNode controlInfoNode = null;
			// When a ControlInfo child node exists, the helper adds its control-specific entries
			// to the same dictionary, using the node's theme.
			if ((controlInfoNode = GetNode("ControlInfo") as ControlInfoNode) != null)
			{
				ControlInfoPropertiesHelper.ControlInfoProperties(controlInfoNode, properties, this.Theme.ToString());
			}
			themeStr = this.Theme == null ? string.Empty : this.Theme.ToString();
		}

		// Mirrors the attributes-section builder but uses grid column keys (ColReadOnly,
		// ColAutoResize, ColWidth). Height keeps its plain key here. The field specifier comes
		// from GetFieldSpecifier() rather than the FieldSpecifier property.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void GetPropertiesForGridVariable(out Dictionary<string, object> properties, out string themeStr)
		{
			properties = new Dictionary<string, object>();
			properties.Add("ColReadOnly", this.Readonly);
			properties.Add("ColAutoResize", AutoResize);
			properties.Add("FieldSpecifier", GetFieldSpecifier());
			properties.Add("ControlName", this.GetMemberName("Variable"));
			if (!AutoResize)
			{
				if (!String.IsNullOrEmpty(this.Width))
					properties.Add("ColWidth", this.Width);
				if (!String.IsNullOrEmpty(this.Height))
					properties.Add("Height", this.Height);
			}
			// The theme string is computed before the control info step so it can be passed on; a
			// null theme is passed as an empty string.
			themeStr = this.Theme == null ? string.Empty : this.Theme.ToString();
			properties.Add("ReturnOnClick", this.ReturnOnClick);
			ControlInfoNode controlInfoNode = null;
			if ((controlInfoNode = GetNode("ControlInfo") as ControlInfoNode) != null)
			{
				ControlInfoPropertiesHelper.ControlInfoProperties(controlInfoNode, properties, themeStr);
			}
		}

		// Uses the same grid test as GetWebForm, so both outputs take matching paths.
		// labelPosition and labelWidth are used only on the attributes-section path.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetAbstractWebForm(WebFormPart webFormPart, string labelPosition, string labelWidth)
		{
			if (GetFirstParent<BaseGridNode>() is GridColumnsNode)
			{
				return GetAbstractWebFormForGrid();
			}

			return GetAbstractWebFormForAttributesSection(labelPosition, labelWidth);
		}
	}
}
