/*
 * Builds the web form markup for a designer node that shows one member of a structured data type
 * as a variable, either as a grid column or as a field with an optional label, left text and right
 * text. GetWebForm chooses the path from the node's parent. Each path fills its own property
 * dictionary, then AppendWebFormSpecificProperties adds the editing and tooltip entries, and the
 * result goes to the WebForm helpers. Other helpers find the member by GUID in the referenced
 * type, test whether a based-on domain or attribute is a date or an image, and pick default theme
 * class names from where the node sits in the designer tree.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing.Design;
using System.ComponentModel;
using System.Windows.Forms;
using System.Linq;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.ControlInfoHelpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;

using LanviRa.Resources;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Services;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.Language.Parser.Objects.CodeModel;
using Artech.Architecture.Language.Parser.Objects;
using Artech.Architecture.Language.Services;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;

using Artech.Common.Helpers.Strings;

using Artech.Udm.Framework;
using Artech.Udm.Framework.Models;
using Artech.Udm.Framework.Expressions;

using Artech.Genexus.Common;
using Artech.Genexus.Common.Expressions;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Helpers;
using Artech.GXplorer.Common.Services;
using LanviRa.Utils.UI.Forms.Icon;

using Artech.Common.Helpers;
using Artech.Common.Helpers.Forms;
using Artech.Common.Helpers.IO;
using Artech.Common.Helpers.Reflection;
using Artech.Common.Global;

using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using UDMModelTypes = Artech.Udm.Framework.Types;
using DesignerTypes = Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.Tools.Interop.Caching.Response.Macros;
using Artech.Common.Controls;
using Artech.Architecture.UI.Framework.Helpers;

using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.CodeParseHelper;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Every name template embeds {InternalName}, and the markup code builds some names by hand to
	// match: GenerateWebDescription formats "TextBlock_var_{0}", the same shape as the Label
	// control here. Changing a template without changing that code would make the two names
	// differ.
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons),
		InternalNameVisible = false,
		InternalNameDescription = "Name",
		CaptionProperties = "SDT:Field",
		ImageProperties = "ElementRelativePosition:Visible:Required")]
	[VariableDef("Iterator", VariableVisibilityType_Enum.Method, "{InternalName}_Iterator", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Method, "S_{InternalName}", true)]
	[VariableDef("MatchCount", VariableVisibilityType_Enum.Method, "{InternalName}_MatchCount", true)]
	[VariableDef("SELDAZODynamicComboValues", VariableVisibilityType_Enum.Method, "{InternalName}_DynamicComboValues", true)]
	[VariableDef("SELDAZODynamicComboValue", VariableVisibilityType_Enum.Method, "{InternalName}_DynamicComboValue", true)]

	[VariableDef("SELDAZODynamicComboCategoryValue", VariableVisibilityType_Enum.Method, "{InternalName}_DynamicComboCategoryValue", true)]

	[MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.InvocationMethod, MethodVisibilityType_Enum.Method, "'{InternalName}_SetValues'", true)]
	[VariableDef("SELDAZODynamicComboSourceDPItem", VariableVisibilityType_Enum.Method, "{InternalName}_SourceDPItem", true)]
	[MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.PropertyForReferredObject, MethodVisibilityType_Enum.Method, "&{InternalName}.CreateItem", true)]

	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Method, "SelectionSummary_{InternalName}", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.Method, "GridKey_{InternalName}", true)]

	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Method, "IsVisibleSDTVar_{InternalName}", true)]

	//Controls
	[ControlDef("Label", ControlType_Enum.Class, ControlVisibilityType_Enum.Method, "TextBlock_var_{InternalName}", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.Class, ControlVisibilityType_Enum.Method, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Class, ControlVisibilityType_Enum.Method, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Class, ControlVisibilityType_Enum.Method, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("Variable", ControlType_Enum.Class, ControlVisibilityType_Enum.Method, "SDTVar_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.Class, ControlVisibilityType_Enum.Method, "{InternalName}_var_LeftText", true)]
	[ControlDef("RightText", ControlType_Enum.Class, ControlVisibilityType_Enum.Method, "{InternalName}_var_RightText", true)]
	[ControlDef("TableContainer", ControlType_Enum.Class, ControlVisibilityType_Enum.Method, "Table_Container_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.Class, ControlVisibilityType_Enum.Method, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Class, ControlVisibilityType_Enum.Method, "{InternalName}_ColumnsFilterSection", true)]

	[IconDef("InvisibleSDTItem", "LanviRa.Resources.Icons, InvisibleSDTItem", typeof(LanviRa.Resources.Icons))]
	[IconDef("SDTItemSameRow", "LanviRa.Resources.Icons, SDTItemSameRow", typeof(LanviRa.Resources.Icons))]
	[IconDef("SDTItemSameRowRequired", "LanviRa.Resources.Icons, SDTItemSameRowRequired", typeof(LanviRa.Resources.Icons))]
	[IconDef("SDT", "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons))]
	[IconDef("SDTItemRequired", "LanviRa.Resources.Icons, SDTItemRequired", typeof(LanviRa.Resources.Icons))]

	public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty,
	INodeGetDefaultValue, IVariablesGenerator, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator,
	IGridSDTVariableNode, IStandardGridDataColumn, IStandardGridColumn
	{
		#region Private behaviours

		#region Helpers

		// Returns null when the referenced type cannot be resolved or the bag has no
		// FieldSpecifier. Otherwise it looks the member up by that GUID string, and the direct
		// cast throws if the member found is not an SDTItem.
		private SDTItem PropertyToSDTITem(IPropertyBag properties)
		{
			SDT parentSDT = GetSDTFromReference(properties.GetPropertyValue<KBObjectReference>("SDT"));

			if (parentSDT == null)
				return null;

			if (properties.GetPropertyValue<string>("FieldSpecifier") == null)
				return null;

			return (SDTItem)parentSDT.FindMemberByGuid(properties.GetPropertyValue<string>("FieldSpecifier"));
		}

		// Returns true only when the based-on object is a Domain or an Attribute whose type is
		// IMAGE. A null reference or an object that is not found fails both `is` tests and gives
		// false.
		private bool IsImageVariable(BasedOnReference basedOnRef, KBModel model)
		{
			if (basedOnRef != null)
			{
				KBObject reference = model.Objects.Get(basedOnRef.ToKBObjectGuid());

				if (reference is Domain)
				{
					if ((reference as Domain).Type == eDBType.IMAGE)
						return true;
				}
				else if (reference is Jalnora.Genexus.Common.Objects.Attribute)
				{
					if ((reference as Jalnora.Genexus.Common.Objects.Attribute).Type == eDBType.IMAGE)
						return true;
				}
			}

			return false;
		}

		// Same lookup as IsImageVariable, but it accepts both DATE and DATETIME types and tests
		// explicitly for a missing object before the type checks.
		private bool IsDateVariable(BasedOnReference basedOnRef, KBModel model)
		{
			if (basedOnRef != null)
			{
				KBObject reference = model.Objects.Get(basedOnRef.ToKBObjectGuid());

				if (reference != null)
				{
					if (reference is Domain)
					{
						if ((reference as Domain).Type == eDBType.DATE || (reference as Domain).Type == eDBType.DATETIME)
							return true;
					}
					else if (reference is Jalnora.Genexus.Common.Objects.Attribute)
					{
						if ((reference as Jalnora.Genexus.Common.Objects.Attribute).Type == eDBType.DATE || (reference as Jalnora.Genexus.Common.Objects.Attribute).Type == eDBType.DATETIME)
							return true;
					}
				}
			}

			return false;
		}

		// The member's data type is checked first, so a DATE item gets dateTheme even when its
		// control info is a check box. Only non-date items fall through to the check box and radio
		// button test. The final case returns defaultTheme as a plain string, not a ClassType,
		// which is why the return type is object.
		internal object GetDefaultThemeForItem(KBModel model, string defaultTheme, string dateTheme, string dateTimeTheme, string checkBoxTheme)
		{
			SDTItem sdtItem = ((SDTItem)this.GetSDTFromReference(SDT).FindMemberByGuid(FieldSpecifier));

			switch (sdtItem.Type)
			{
				case eDBType.DATE:
					return new ClassType(model, dateTheme);
				case eDBType.DATETIME:
					return new ClassType(model, dateTimeTheme);
			}

			if (IsControlInfo(LanviRaControlType_Enum.CheckBox) || IsControlInfo(LanviRaControlType_Enum.RadioButton))
				return new ClassType(model, checkBoxTheme);

			return defaultTheme;
		}

		// The branch order decides the result. The abstract generator always gives "Label", even
		// inside filters. A "Top" DescriptionLayout adds "_Block": a node inside a FiltersNode
		// with Top layout gets "TextBlock_FilterDesc_Block", and one with any other layout gets
		// "TextBlock_FilterDesc".
		private ClassType GetDefaultDescriptionThemeValue()
		{
			WebFormNode webFormNode = this.GetTopParent() as WebFormNode;
			if (webFormNode.WebFormGenerator == WebFormGenerators_Enum.Abstract)
			{
				return new ClassType(SELDAZODesignerUtils.GetModelFromNode(this), "Label");
			}
			else if (this.IsInsideParentType<FiltersNode>())
			{
				return new ClassType(SELDAZODesignerUtils.GetModelFromNode(this), string.Format("TextBlock_FilterDesc{0}", this.DescriptionLayout == "Top" ? "_Block" : ""));
			}
			else
			{
				AttributesNode enclosingAttributesNode = this.GetParent<AttributesNode>();

				// Only an AttributesNode whose direct parent is a grid or a multiple selection
				// node uses the box title class. Every other placement, including having no
				// enclosing AttributesNode, falls to the transaction attribute description class.
				if ((enclosingAttributesNode != null) && ((enclosingAttributesNode.GetParent() is BaseGridNode) || (enclosingAttributesNode.GetParent() is MultipleSelectionNode)))
				{
					return new ClassType(SELDAZODesignerUtils.GetModelFromNode(this), string.Format("TextBlock_BoxTitle{0}", this.DescriptionLayout == "Top" ? "_Block" : ""));
				}
				else
				{
					return new ClassType(SELDAZODesignerUtils.GetModelFromNode(this), string.Format("TextBlock_TrnAttDesc{0}", this.DescriptionLayout == "Top" ? "_Block" : ""));
				}
			}
		}

		#endregion

		#endregion

		#region IWebFormGenerator

		// Emits the label text block and then, only for an editable required field, a second block
		// holding RequiredSymbol. A null theme becomes an empty class string.
		public string GenerateWebDescription
		{
			get
			{
				StringBuilder webFormStrBuilder = new StringBuilder();
				webFormStrBuilder.Append(WebForm.Variable(String.Format("TextBlock_var_{0}", InternalName), this.DescriptionTheme != null ? this.DescriptionTheme.ToString() : string.Empty, Description));

				if (!this.Readonly && this.Required)
				{
					webFormStrBuilder.Append(WebForm.Variable(String.Format("TextBlock_var_Required_{0}", InternalName), this.RequiredSymbolTheme != null ? this.RequiredSymbolTheme.ToString() : string.Empty, RequiredSymbol));
				}

				return webFormStrBuilder.ToString();
			}
		}

		public string GetWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
		{
			string theme;
			Dictionary<string, object> properties;
			// A node placed directly under a GridColumnsNode is written as a grid column. Any
			// other parent gives the stand-alone field layout.
			if (this.GetParent() is GridColumnsNode)
			{
				GetPropertiesForGridVariable(out properties, out theme);
				AppendWebFormSpecificProperties(properties);
				// The column caption carries the required marker inline instead of a separate text
				// block, so a Description of "Name" on an editable required column becomes "Name
				// *".
				return WebForm.GridVariable(this.GetVariableSDT(), theme, Description + (!Readonly && Required ? " *" : ""), Visible, null, properties);
			}
			else
			{
				StringBuilder webFormStrBuilder = new StringBuilder();
				// Left text goes before the variable and right text after it. An empty or null
				// text writes no block.
				if (!String.IsNullOrEmpty(LeftText))
				{
					webFormStrBuilder.Append(WebForm.Variable(String.Format("{0}_var_LeftText", InternalName), this.LeftTextTheme != null ? this.LeftTextTheme.ToString() : string.Empty, LeftText));
				}

				GetPropertiesForAttributesSectionVariable(out properties, out theme);
				AppendWebFormSpecificProperties(properties);
				webFormStrBuilder.Append(WebForm.Variable(this.GetVariableSDT(), theme, null, properties));

				if (!String.IsNullOrEmpty(RightText))
				{
					webFormStrBuilder.Append(WebForm.Variable(String.Format("{0}_var_RightText", InternalName), this.RightTextTheme != null ? this.RightTextTheme.ToString() : string.Empty, RightText));
				}

				return webFormStrBuilder.ToString();
			}
		}

		// Runs after the path-specific properties and the control info properties are in the
		// dictionary. The indexer assignments replace any earlier invitemsg or MaxTextNumberLines
		// value, but "title" is added with Add, so the dictionary must not already hold that key.
		private void AppendWebFormSpecificProperties(Dictionary<string, object> properties)
		{
			if (!this.Readonly && !string.IsNullOrEmpty(this.InviteMessage))
			{
				properties["invitemsg"] = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.ParseQuotesInText(this.InviteMessage);
			}

			// A line limit of zero or less writes nothing. Read-only fields never get an invite
			// message or a line limit.
			if (!this.Readonly && this.MaxNumbersOfLines > 0)
			{
				properties["MaxTextNumberLines"] = this.MaxNumbersOfLines;
			}

			if (!string.IsNullOrEmpty(Tooltip))
			{
				properties.Add("title", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.ParseQuotesInText(this.Tooltip));
			}
		}

		// Uses the plain property keys of a stand-alone variable (ReadOnly, GxWidth, GxHeight,
		// GxFormat). The grid path uses column keys for the same settings.
		private void GetPropertiesForAttributesSectionVariable(out Dictionary<string, object> properties, out string themeStr)
		{
			properties = new Dictionary<string, object>();
			properties.Add("ReadOnly", this.Readonly);
			properties.Add("AutoResize", this.AutoResize);
			properties.Add("FieldSpecifier", FieldSpecifier);
			properties.Add("ControlName", GetInternalName("Variable"));
			// With AutoResize on, any Width or Height is ignored. With it off, an empty string is
			// still skipped rather than written as a blank size.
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
			// The Format enum is written as the string produced by its TypeConverter, not as a raw
			// numeric value.
			properties.Add("GxFormat", TypeDescriptor.GetConverter(typeof(SDTVariableNode.Format_Enum)).ConvertToString(Format));

			ControlInfoNode controlInfoNode;
			// A ControlInfo child, when present, adds its own control-type properties, given the
			// node's theme string. When there is none, the variable uses default control settings.
			if ((controlInfoNode = GetChildByType("ControlInfo") as ControlInfoNode) != null)
			{
				ControlInfoPropertiesHelper.ControlInfoProperties((IControlInfoProperties)controlInfoNode, properties, this.Theme != null ? this.Theme.ToString() : string.Empty);
			}

			themeStr = this.Theme != null ? this.Theme.ToString() : string.Empty;
		}

		// Builds the column-style dictionary (ColReadOnly, ColAutoResize, ColWidth) and also adds
		// ReturnOnClick, which the stand-alone path does not write. The field specifier comes from
		// GetFieldSpecifier instead of the FieldSpecifier property.
		private void GetPropertiesForGridVariable(out Dictionary<string, object> properties, out string themeStr)
		{
			properties = new Dictionary<string, object>();
			properties.Add("ColReadOnly", this.Readonly);
			properties.Add("ColAutoResize", this.AutoResize);
			properties.Add("FieldSpecifier", GetFieldSpecifier());
			properties.Add("ControlName", GetInternalName("Variable"));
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

			// The theme string is worked out before the ControlInfo call because that call takes
			// it as an argument.
			themeStr = this.Theme != null ? this.Theme.ToString() : string.Empty;
			properties.Add("ReturnOnClick", this.ReturnOnClick);

			ControlInfoNode controlInfoNode;
			if ((controlInfoNode = GetChildByType("ControlInfo") as ControlInfoNode) != null)
			{
				ControlInfoPropertiesHelper.ControlInfoProperties((IControlInfoProperties)controlInfoNode, properties, themeStr);
			}
		}

		#endregion
	}
}
