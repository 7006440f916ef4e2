/*
 * Turns a designer node bound to one item of a structured data type into web form markup,
 * descriptions and theme classes. GetWebForm checks whether the parent is a GridColumnsNode and
 * takes either the grid-column path or the attributes-section path. Each path builds a property
 * dictionary, merges in properties from a nearby ControlInfo node, then adds the invite message,
 * line limit and tooltip before calling the WebForm helpers. Theme helpers choose class names from
 * the item's data type, its control type and the node's position in the tree. The class attributes
 * declare the variables, methods and controls generated for each node, with names built from
 * templates on {InternalName}.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Properties;
using Jalnora.Common.Properties.Designer;
using Jalnora.Common.Services;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Extensibility;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Objects;
using Jalnora.Genexus.Common.Objects;
using Attribute = Jalnora.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each name pattern carries the {InternalName} placeholder, so one node's generated variables,
	// methods and controls get names that differ from those of other SDTVariable nodes.
	[VariableDef("SELDAZODynamicComboSourceDPItem", VariableVisibilityType_Enum.MethodOnly, "{InternalName}_SourceDPItem")]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.MethodOnly, "IsVisibleSDTVar_{InternalName}")]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.MethodOnly, "GridKey_{InternalName}")]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.MethodOnly, "S_{InternalName}")]
	[VariableDef("SELDAZODynamicComboValue", VariableVisibilityType_Enum.MethodOnly, "{InternalName}_DynamicComboValue")]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.MethodOnly, "SelectionSummary_{InternalName}")]
	[MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.Method, MethodVisibilityType_Enum.MethodOnly, "&{InternalName}.CreateItem")]
	[VariableDef("SELDAZODynamicComboValues", VariableVisibilityType_Enum.MethodOnly, "{InternalName}_DynamicComboValues")]
	[VariableDef("SELDAZODynamicComboCategoryValue", VariableVisibilityType_Enum.MethodOnly, "{InternalName}_DynamicComboCategoryValue")]
	[MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.Procedure, MethodVisibilityType_Enum.MethodOnly, "'{InternalName}_SetValues'")]
	[ControlDef("RightText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.WithContext, "{InternalName}_var_RightText", true)]
	[ControlDef("LeftText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.WithContext, "{InternalName}_var_LeftText", true)]
	[ControlDef("Label", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.WithContext, "TextBlock_var_{InternalName}", true)]
	[ControlDef("Variable", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.WithContext, "SDTVar_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.WithContext, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.WithContext, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.WithContext, "Table_Container_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.WithContext, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.WithContext, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.WithContext, "TextBlock_var_Required_{InternalName}", true)]
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
	public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, Jalnora.SELDAZO.Common.CommonGenerationHelpers.ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator
	{
		#region private methods
		// Resolves the SDT reference and the FieldSpecifier held in the property bag to an item.
		// Returns null when the SDT does not resolve or when no specifier is set.
		private SDTItem PropertyToSDTITem(IPropertyBag properties)
		{
			SDT sdt = null;
			sdt = this.GetSDTFromReference(properties.GetPropertyValue<KBObjectReference>("SDT"));
			if (sdt != null && properties.GetPropertyValue<string>("FieldSpecifier") != null)
			{
				return (SDTItem)sdt.GetItemByExampleSpecifier(properties.GetPropertyValue<string>("FieldSpecifier"));
			}
			return null;
		}

		// Returns true only when the based-on reference resolves in the model to a Domain or an
		// Attribute whose type is BITMAP. A null reference or an unresolved key gives false.
		private bool IsImageVariable(BasedOnReference basedOnRef, KBModel model)
		{
			KBObject typeAsKBObject = null;
			if (basedOnRef != null)
			{
				typeAsKBObject = model.Objects.GetInstance(basedOnRef.GetKey());
			}
			if (typeAsKBObject != null)
			{
				if (typeAsKBObject is Domain && ((Domain)typeAsKBObject).Type == eDBType.BITMAP)
				{
					return true;
				}
				if ((typeAsKBObject is Attribute) && ((Attribute)typeAsKBObject).Type == eDBType.BITMAP)
				{
					return true;
				}
			}
			return false;
		}

		// Same lookup as IsImageVariable, but it matches DATE or DATETIME on either a Domain or an
		// Attribute.
		private bool IsDateVariable(BasedOnReference basedOnRef, KBModel model)
		{
			KBObject typeAsKBObject = null;
			if (basedOnRef != null)
			{
				typeAsKBObject = model.Objects.GetInstance(basedOnRef.GetKey());
			}
			if (typeAsKBObject != null)
			{
				if (typeAsKBObject is Domain && (((Domain)typeAsKBObject).Type == eDBType.DATE || ((Domain)typeAsKBObject).Type == eDBType.DATETIME))
				{
					return true;
				}
				if ((typeAsKBObject is Attribute) && (((Attribute)typeAsKBObject).Type == eDBType.DATE || ((Attribute)typeAsKBObject).Type == eDBType.DATETIME))
				{
					return true;
				}
			}
			return false;
		}

		// The data type is checked before the control type, so a DATE item shown as a checkbox
		// still gets dateTheme. Specific cases return a ClassType, but the fallback returns the
		// plain defaultTheme string, which is why the return type is object. This method has no
		// null check, unlike PropertyToSDTITem, so SDT and FieldSpecifier must resolve to an item.
		internal object GetDefaultThemeForItem(KBModel model, string defaultTheme, string dateTheme, string dateTimeTheme, string checkBoxTheme)
		{
			SDTItem sdtItem = (SDTItem)GetSDTFromReference(SDT).GetItemByExampleSpecifier(FieldSpecifier);
			if (sdtItem.Type == eDBType.DATE)
			{
				return new ClassType(model, dateTheme);
			}
			if (sdtItem.Type == eDBType.DATETIME)
			{
				return new ClassType(model, dateTimeTheme);
			}
			if (IsControlInfo(LanviRaControlType_Enum.BooleanRadio) || IsControlInfo(LanviRaControlType_Enum.CheckBox))
			{
				return new ClassType(model, checkBoxTheme);
			}
			return defaultTheme;
		}

		// Picks the description text block class from where the node sits. Filters come first,
		// then attributes under a grid or a multiple-selection node, which get the box title
		// class, then transaction attribute descriptions. When DescriptionLayout equals "Top" in
		// any letter case, "_Block" is appended; for example, a node inside FiltersNode with
		// layout "top" gets TextBlock_FilterDesc_Block.
		private ClassType GetDefaultDescriptionThemeValue()
		{
			if (GetRootNode() is BaseWebPanelNode)
			{
				if (IsInsideParentType<FiltersNode>())
				{
					return new ClassType(this.GetModel(), $"TextBlock_FilterDesc{( DescriptionLayout.CompareCurrentCultureIgnoreCase("Top") ? "_Block" : "")}");
				}
				else
				{
					var parentWithAttributes = GetParent<AttributesNode>();
					if (parentWithAttributes != null && (parentWithAttributes.GetParent() is BaseGridNode))
					{
						return new ClassType(this.GetModel(), $"TextBlock_BoxTitle{( DescriptionLayout.CompareCurrentCultureIgnoreCase("Top") ? "_Block" : "")}");
					}
					else if (parentWithAttributes != null && (parentWithAttributes.GetParent() is MultipleSelectionNode))
					{
						return new ClassType(this.GetModel(), $"TextBlock_BoxTitle{( DescriptionLayout.CompareCurrentCultureIgnoreCase("Top") ? "_Block" : "")}");
					}
					else
					{
						return new ClassType(this.GetModel(), $"TextBlock_TrnAttDesc{( DescriptionLayout.CompareCurrentCultureIgnoreCase("Top") ? "_Block" : "")}");
					}
				}
			}
			else
			{
				// Roots that are not web panels always use the plain Label class.
				return new ClassType(this.GetModel(), "Label");
			}
		}
		#endregion

		#region properties
		// Emits the description text block, plus a second text block with RequiredSymbol only when
		// the node is editable and required. For example, Readonly false with Required true gives
		// two blocks, and Readonly true gives only the description. Null themes become empty class
		// strings.
		public string GenerateWebDescription => string.Concat(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock($"TextBlock_var_{this.GetGeneratedIdForThemeClasses()}", DescriptionTheme != null ? DescriptionTheme.ToString() : string.Empty, Description), !Readonly && Required ? Jalnora.Genexus.Common.Helpers.WebForm.TextBlock($"TextBlock_var_Required_{this.GetGeneratedIdForThemeClasses()}", RequiredSymbolTheme != null ? RequiredSymbolTheme.ToString() : string.Empty, RequiredSymbol) : string.Empty);
		#endregion

		#region GenerateWebForm override
		public string GetWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
		{
			// Grid columns are rendered as a single GridVariable with column-prefixed properties.
			// LeftText and RightText are not emitted for grid columns.
			if ((this.GetParent() is GridColumnsNode))
			{
				Dictionary<string, object> gridProperties;
				string gridThemeStr;
				GetPropertiesForGridVariable(out gridProperties, out gridThemeStr);
				AppendWebFormSpecificProperties(gridProperties);
				// The column title is Description with " *" appended for editable required fields,
				// so "Name" becomes "Name *".
				return Jalnora.Genexus.Common.Helpers.WebForm.GridVariable(GetVariableSDT(), gridThemeStr, string.Format("{0}{1}", Description, !Readonly && Required ? " *" : ""), Visible, (Jalnora.Genexus.Common.Helpers.ControlInfo)null, gridProperties);
			}
			StringBuilder webForm = new StringBuilder();
			Dictionary<string, object> properties;
			string themeStr;
			GetPropertiesForAttributesSectionVariable(out properties, out themeStr);
			AppendWebFormSpecificProperties(properties);
			// Left text goes before the variable and right text after it; each is skipped when
			// empty.
			if (!string.IsNullOrEmpty(LeftText))
			{
				webForm.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock($"{this.GetGeneratedIdForThemeClasses()}_var_LeftText", LeftTextTheme != null ? LeftTextTheme.ToString() : string.Empty, LeftText));
			}
			webForm.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(GetVariableSDT(), themeStr, (Jalnora.Genexus.Common.Helpers.ControlInfo)null, properties));
			if (!string.IsNullOrEmpty(RightText))
			{
				webForm.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock($"{this.GetGeneratedIdForThemeClasses()}_var_RightText", RightTextTheme != null ? RightTextTheme.ToString() : string.Empty, RightText));
			}
			return webForm.ToString();
		}

		// The invite message and the line limit apply only to editable fields, and a
		// MaxNumbersOfLines of zero or less is ignored. Indexer assignment overwrites any value
		// already set, for example by ControlInfo. "title" uses Add, which throws if the key is
		// already present.
		private void AppendWebFormSpecificProperties(Dictionary<string, object> properties)
		{
			if (!Readonly && !string.IsNullOrEmpty(this.InviteMessage))
			{
				properties["invitemsg"] = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.ParseQuotesInText(this.InviteMessage);
			}
			if (!Readonly && MaxNumbersOfLines > 0)
			{
				properties["MaxTextNumberLines"] = MaxNumbersOfLines;
			}
			if (!string.IsNullOrEmpty(this.Tooltip))
			{
				properties.Add("title", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.ParseQuotesInText(this.Tooltip));
			}
		}

		// Builds the attributes-section properties. Width and height are emitted only when
		// AutoResize is off and the value is not empty, so auto-resized controls carry no size.
		private void GetPropertiesForAttributesSectionVariable(out Dictionary<string, object> properties, out string themeStr)
		{
			properties = new Dictionary<string, object>();
			properties.Add("ReadOnly", Readonly);
			properties.Add("AutoResize", AutoResize);
			properties.Add("FieldSpecifier", FieldSpecifier);
			properties.Add("ControlName", this.GetNodeAttribute("Variable"));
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
			// Format is converted through the enum's type converter to an invariant string, so the
			// result does not depend on the current culture.
			properties.Add("GxFormat", TypeDescriptor.GetConverter(typeof(SDTVariableNode.Format_Enum)).ConvertToInvariantString(Format));
			// The ControlInfo node is looked up among the siblings or this node. Its properties
			// are added after the base keys, so they can extend the dictionary.
			ControlInfoNode controlInfoNode = this.FirstOrDefaultSiblingOrThisOfType("ControlInfo") as ControlInfoNode;
			if (controlInfoNode != null)
			{
				controlInfoNode.GetControlInfoProperties(properties);
			}
			themeStr = Theme != null ? Theme.ToString() : string.Empty;
		}

		// Grid variant of the property builder. It uses "Col"-prefixed keys and takes the field
		// specifier from GetFieldSpecifier rather than the FieldSpecifier property.
		private void GetPropertiesForGridVariable(out Dictionary<string, object> properties, out string themeStr)
		{
			properties = new Dictionary<string, object>();
			properties.Add("ColReadOnly", Readonly);
			properties.Add("ColAutoResize", AutoResize);
			properties.Add("FieldSpecifier", this.GetFieldSpecifier());
			properties.Add("ControlName", this.GetNodeAttribute("Variable"));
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
			if (Theme != null)
			{
				themeStr = Theme.ToString();
			}
			else
			{
				themeStr = string.Empty;
			}
			// ReturnOnClick is set only for grid columns.
			properties.Add("ReturnOnClick", ReturnOnClick);
			ControlInfoNode controlInfoNode = this.FirstOrDefaultSiblingOrThisOfType("ControlInfo") as ControlInfoNode;
			if (controlInfoNode != null)
			{
				controlInfoNode.GetControlInfoProperties(properties);
			}
		}

		public string GetAbstractWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
		{

			// Uses the same parent test as GetWebForm, so the abstract form and the concrete form
			// choose the same layout.
			if ((this.GetParent() is GridColumnsNode))
			{
				return GetAbstractWebFormForGrid();
			}
			return GetAbstractWebFormForAttributesSection();
		}
		#endregion
	}
}
