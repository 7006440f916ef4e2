/*
 * Builds the web-form markup and extra variable definitions for a designer node that binds one
 * field of a structured data type (SDT) variable, either as a grid column or inside an attributes
 * or layout section. GetAbstractWebForm picks the path from the direct parent's type. Each path
 * fills a property dictionary, adds date-picker flags, and passes it to WebLayoutHelper with the
 * SDT variable name that GetVariableSDT finds by walking up the parent chain. GetVariables adds
 * combo-related variables only for dynamic combo, toggle or suggest control types, and its
 * overload maps them to FormVariable entries.
 */
#region Imports

using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using LanviRa.Resources;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common;
using Artech.Architecture.Common.Packages;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.Session;
using Jalnora.SELDAZO.Common.Settings;
using Jalnora.SELDAZO.Common.Attributes;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.Common.ControlInfoHelpers;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts;
using Artech.Udm.Framework;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.Common.Generators;

#endregion

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The Def attributes declare the icons, controls, variables and methods this node exposes,
	// with name templates containing the {InternalName} placeholder. The keys passed to
	// GetControlName in this class, "Variable" and "ColumnsFilterSection", match ControlDef keys
	// declared here.
	[IconDef("SDT", "LanviRa.Resources.Icons, SDT", typeof(Icons))]
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons),
		CaptionProperties = "SDT:Field",
		ImageProperties = "ElementRelativePosition:Visible:Required",
		InternalNameVisible = false,
		InternalNameDescription = "Name")]
	[VariableDef("GridKeySDT",
		VariableVisibilityType_Enum.Show,
		"GridKey_{InternalName}",
		true)]
	[IconDef("SDTItemRequired", "LanviRa.Resources.Icons, SDTItemRequired", typeof(Icons))]
	[ControlDef("ContextHelpImage",
		ControlType_Enum.ASPxTextBlock,
		ControlVisibilityType_Enum.Show,
		"{InternalName}_var_ContextHelpImage",
		true)]
	[VariableDef("IsVisibleSDTVariable",
		VariableVisibilityType_Enum.Show,
		"IsVisibleSDTVar_{InternalName}",
		true)]
	[MethodDef("LanviRaDynamicComboSetValues",
		MethodType_Enum.ClientSide,
		MethodVisibilityType_Enum.Show,
		"'{InternalName}_SetValues'",
		true)]
	[MethodDef("LanviRaDynamicComboCreateItem",
		MethodType_Enum.ServerSide,
		MethodVisibilityType_Enum.Show,
		"&{InternalName}.CreateItem",
		true)]
	[ControlDef("RunTimeSelectorTextBlock",
		ControlType_Enum.ASPxTextBlock,
		ControlVisibilityType_Enum.Show,
		"RunTimeSelector_TextBlock_{InternalName}",
		true)]
	[ControlDef("TableContainer",
		ControlType_Enum.ASPxTextBlock,
		ControlVisibilityType_Enum.Show,
		"Table_Container_{InternalName}",
		true)]
	[ControlDef("GridSettingsContainer",
		ControlType_Enum.ASPxTextBlock,
		ControlVisibilityType_Enum.Show,
		"{InternalName}_GridSettingsContainer",
		true)]
	[ControlDef("ColumnsFilterSection",
		ControlType_Enum.ASPxTextBlock,
		ControlVisibilityType_Enum.Show,
		"{InternalName}_ColumnsFilterSection",
		true)]
	[IconDef("InvisibleSDTItem", "LanviRa.Resources.Icons, InvisibleSDTItem", typeof(Icons))]
	[IconDef("SDTItemSameRowRequired", "LanviRa.Resources.Icons, SDTItemSameRowRequired", typeof(Icons))]
	[ControlDef("RequiredTextBlock",
		ControlType_Enum.ASPxTextBlock,
		ControlVisibilityType_Enum.Show,
		"TextBlock_var_Required_{InternalName}",
		true)]
	[IconDef("SDTItemSameRow", "LanviRa.Resources.Icons, SDTItemSameRow", typeof(Icons))]
	[VariableDef("SELDAZODynamicComboValues",
		VariableVisibilityType_Enum.Show,
		"{InternalName}_DynamicComboValues",
		true
	)]
	[VariableDef("SELDAZODynamicComboCategoryValue",
		VariableVisibilityType_Enum.Show,
		"{InternalName}_DynamicComboCategoryValue",
		true
	)]
	[VariableDef("SELDAZODynamicComboValue",
		VariableVisibilityType_Enum.Show,
		"{InternalName}_DynamicComboValue",
		true
	)]
	[VariableDef("RowSelectionVariable",
		VariableVisibilityType_Enum.Show,
		"S_{InternalName}",
		true)]
	[VariableDef("SelectionSummaryVariable",
		VariableVisibilityType_Enum.Show,
		"SelectionSummary_{InternalName}",
		true)]

	[VariableDef("SELDAZODynamicComboSourceDPItem", VariableVisibilityType_Enum.Show, "{InternalName}_SourceDPItem", true)]
	[ControlDef("Label",
	   ControlType_Enum.ASPxTextBlock,
	   ControlVisibilityType_Enum.Show,
	   "TextBlock_var_{InternalName}",
	   true)]
	[ControlDef("LeftText",
	   ControlType_Enum.ASPxTextBlock,
	   ControlVisibilityType_Enum.Show,
	   "{InternalName}_var_LeftText",
	   true)]
	[ControlDef("Variable",
	   ControlType_Enum.ASPxTextBlock,
	   ControlVisibilityType_Enum.Show,
	   "SDTVar_{InternalName}",
	   true)]
	[VariableDef("Iterator", VariableVisibilityType_Enum.Show, "{InternalName}_Iterator", true)]
	[VariableDef("MatchCount", VariableVisibilityType_Enum.Show, "{InternalName}_MatchCount", true)]
	[ControlDef("RightText",
	ControlType_Enum.ASPxTextBlock,
	ControlVisibilityType_Enum.Show,
	"{InternalName}_var_RightText",
	true)]
	public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator,
		INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator, IStandardGridDataColumn, IStandardGridColumn
	{
		// Fills the grid-column property dictionary. themeStr is the theme's string form, or empty
		// when Theme is null, and the same string is passed to the control-info helper.
		private void GetPropertiesForGridVariable(out Dictionary<string, object> properties, out string themeStr)
		{
			properties = new Dictionary<string, object>();

			properties.Add("ColReadOnly", Readonly);
			properties.Add("ColAutoResize", AutoResize);
			properties.Add("FieldSpecifier", GetFieldSpecifier());
			properties.Add("ControlName", GetControlName("Variable"));
			// With AutoResize on, Width and Height are left out even when they are set, so the
			// column sizes itself.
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
			themeStr = Theme != null ? Theme.ToString() : String.Empty;
			//Add ReturnOnClick property
			properties.Add("ReturnOnClick", ReturnOnClick);
			// The as-cast yields null when there is no ControlInfo child or it has another type,
			// and then no control-info properties are merged.
			ControlInfoNode controlInfoNode = GetChild("ControlInfo") as ControlInfoNode;
			if (controlInfoNode != null)
				ControlInfoPropertiesHelper.ControlInfoProperties(controlInfoNode, properties, Theme != null ? Theme.ToString() : string.Empty);
		}

		// Passing null label position and width leaves label placement to WebFormHelper's handling
		// of missing values.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			return GetAbstractWebForm(webFormPart, null, null);
		}

		public string GetAbstractWebForm(WebFormPart webFormPart, string labelPosition, string labelWidth)
		{
			// Only the immediate parent is checked. A node under any other parent, even one nested
			// somewhere inside a grid, takes the attributes-section path.
			if (GetParent() is GridColumnsNode)
			{
				return GetAbstractWebFormForGrid();
			}
			return GetAbstractWebFormForAttributesSection(labelPosition, labelWidth);
		}

		private string GetAbstractWebFormForAttributesSection(string labelPosition, string labelWidth)
		{
			Dictionary<string, object> dictionary;
			string labelPrefix;
			GetPropertiesForAttributesSectionVariable(out dictionary, out labelPrefix);
			AppendAbstractSpecificProperties(dictionary, labelPosition, labelWidth);
			// The label class gets " Attribute_Required" appended when Required is set. For
			// example, a prefix "Label" gives "Label Attribute_Required".
			var labelTextVar = ((Required ? labelPrefix + " Attribute_Required" : labelPrefix));
			string labelText = Description;
			return WebLayoutHelper.Variable(GetVariableSDT(), labelTextVar, labelText, null, dictionary);
		}

		private void AppendAbstractSpecificProperties(Dictionary<string, object> properties, string labelPosition, string labelWidth)
		{
			// The invite message and line limit apply only to editable fields. These keys use the
			// indexer and overwrite earlier values, while "title" uses Add, which throws if the
			// key already exists.
			if (!Readonly && !string.IsNullOrEmpty(InviteMessage))
			{
				properties["inviteMessage"] = InviteMessage;
			}
			if (!Readonly && MaxNumbersOfLines > 0)
			{
				properties["MaxTextNumberLines"] = MaxNumbersOfLines;
			}
			WebFormHelper.SetLabelPositionProperty(labelPosition, labelWidth, properties);
			if (!string.IsNullOrEmpty(Tooltip))
			{
				properties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));
			}
			if (!string.IsNullOrEmpty(AlternateText))
			{
				properties["alt"] = WebLayoutHelper.ParseQuotesInText(AlternateText);
			}

			AppendDatePickerProperties(properties);
		}

		// Grid variant: uses lower-case "invitemsg" and escapes texts with EscapeAspInText rather
		// than ParseQuotesInText.
		private string GetAbstractWebFormForGrid()
		{
			Dictionary<string, object> dictionary;
			string text;
			GetPropertiesForGridVariable(out dictionary, out text);
			// The class string starts with a space so it can be appended to other classes. It is
			// derived from the enclosing GridNode's custom-size flag and the four per-size
			// visibility flags.
			dictionary["ColumnClass"] = " " + WebLayoutHelper.GetResponsiveColumnClasses(this.GetParent<GridNode>().UseCustomSizesPerCategory, false, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
			dictionary["ColVisible"] = Visible;
			if (!Readonly && !string.IsNullOrEmpty(InviteMessage))
			{
				dictionary["invitemsg"] = EscapeAspInText(InviteMessage);
			}

			if (!string.IsNullOrEmpty(Tooltip))
			{
				dictionary.Add("title", EscapeAspInText(Tooltip));
			}

			if (!string.IsNullOrEmpty(AlternateText))
			{
				dictionary["alt"] = EscapeAspInText(AlternateText);
			}

			AppendDatePickerProperties(dictionary);

			// The column caption is Description plus " *" only when the field is editable and
			// required. For example, "Amount" becomes "Amount *", while a read-only required field
			// stays "Amount".
			return WebLayoutHelper.SimpleGridVariable(GetVariableSDT(), text, this.Description + (!Readonly && Required ? " *" : ""), null, dictionary);
		}

		// Resolves the SDT item named by FieldSpecifier and adds keys only when that item is based
		// on a date type. DatePicker off adds USE_DATEPICKER = false. DatePicker on adds
		// FLAT_DATEPICKER = DisplayFlat instead. Both keys use Add, so they must not already be in
		// the dictionary.
		private void AppendDatePickerProperties(Dictionary<string, object> properties)
		{
			SDTItem item = CommonHelpers.GetSDTItem(this.GetSDTFromReference(SDT), FieldSpecifier);
			if (item.BasedOn != null && IsDateVariable(item.BasedOn, FormDesignerPart.Model))
			{
				if (!DatePicker)
				{
					if (this.IsInsideParentType<GridColumnsNode>())
					{
						properties.Add("USE_DATEPICKER", false);
					}
					else
					{
						properties.Add("USE_DATEPICKER", false);
					}
				}
				else
				{
					if (this.IsInsideParentType<GridColumnsNode>())
					{
						properties.Add("FLAT_DATEPICKER", DisplayFlat);
					}
					else
					{
						properties.Add("FLAT_DATEPICKER", DisplayFlat);
					}
				}
			}
		}

		public void DefineVariableBasedOnSDTITem(Variable var)
		{
			// The structure item for FieldSpecifier is cast directly to SDTItem, and its type is
			// then copied onto the variable.
			SDTItem sdtItem = (SDTItem)(GetSDTFromReference(SDT).Structure).GetAttributeItem(FieldSpecifier);
			SetVariableType(var, sdtItem);
		}

		public IEnumerable<VariableDefinition> GetVariables()
		{
			// Starts empty so nodes without a matching control type return no definitions. Union
			// also drops duplicates.
			IEnumerable<VariableDefinition> variableDef = Enumerable.Empty<VariableDefinition>();

			Domain domain;
			// The return value is ignored. Only the out domain is used and passed to the helper.
			EDBTypeHelper.IsBasedOnEnumeratedDomain(TypeInfo, out domain);

			// The combo, toggle and suggest checks gate all extra variables. The variable keys
			// passed next match the VariableDef names declared on the class.
			if (this.HasDynamicComboboxLanviRaControlType() || this.HasToggleLanviRaControlType() || HasSuggestLanviRaControlType())
			{
				variableDef = variableDef.Union(LanviRaExtendedControlsHelper.GetExtendedControlValuesVariableDefinitions(Model,
					GetChildByType<ControlInfoNode>(), "SELDAZODynamicComboValue", "SELDAZODynamicComboValues", "SELDAZODynamicComboCategoryValue", "SELDAZODynamicComboSourceDPItem",
					"DomainElement",
					GetChildByType<ControlInfoNode>().DataSourceFrom, GetChildByType<ControlInfoNode>().ItemCategory.GetKBObject(Model).Name,
					domain, GetChildByType<ControlInfoNode>().DataProvider.GetKBObject(Model) as DataProvider, "MatchCount", "Iterator"));
			}
			return variableDef;
		}

		// Returns false when there is no ControlInfo child. Otherwise it reports whether the
		// control's data source uses paging.
		private bool ShouldGenerateMatchCountVariable()
		{
			ControlInfoNode controlInfoNode = GetChildByType<ControlInfoNode>();
			if (controlInfoNode == null)
				return false;
			return WebControlHelper.IsControlUseDatasourceWithPaging(controlInfoNode);
		}

		// Returns false without a ControlInfo child. Otherwise it reports whether the control
		// takes its data from a data provider.
		private bool ShouldGenerateIteratorVariable()
		{
			ControlInfoNode controlInfoNode = GetChildByType<ControlInfoNode>();
			if (controlInfoNode == null)
				return false;

			return WebControlHelper.IsControlUsingDataprovider(controlInfoNode);
		}

		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			// The projection is lazy, so GetVariables runs when the result is enumerated. Session
			// definitions map to session scope and all others to local scope.
			var variableDef = from vd in GetVariables()
							  select new FormVariable()
							  {
								  Name = vd.Name,
								  WebTypeName = vd.WebTypeName,
								  IsCollection = vd.IsCollection,
								  Description = vd.Description,
								  VariableScope = vd.IsSession ? VariableScopeType.Session : VariableScopeType.Local
							  };
			return variableDef;
		}

		private bool NeedsIsVisibleVariable()
		{
			GridNode gridNode = this.GetParent<GridNode>();
			// All four conditions are required: an enclosing GridNode, a read-only field, runtime
			// column selection allowed, and runtime visibility enabled on the grid.
			if (gridNode != null && this.Readonly && AllowRuntimeColumnSelection && gridNode.IsColumnRuntimeVisibilityEnabled)
				return true;
			return false;
		}

		public string GetColumnFiltersSectionControlName()
		{
			return GetControlName("ColumnsFilterSection");
		}

		public BaseGridNode GetBaseGridNodeIfInsideGrid()
		{
			var baseGridNode = this.GetParent<BaseGridNode>();
			// Being nested under a grid is not enough. The grid is returned only if its
			// GridSDTVariables list contains this node, otherwise the result is null.
			if (baseGridNode != null && baseGridNode.GridSDTVariables.Contains(this))
			{
				return baseGridNode;
			}

			return null;
		}

		public SDT GetSDTFromReference(KBObjectReference objref)
		{
			// Returns null when the reference is null, resolves to nothing in the model, or
			// resolves to an object that is not an SDT.
			if (objref != null)
			{
				KBObject sdt = objref.Get(FormDesignerPart.Model);
				if (sdt != null && sdt is SDT)
					return sdt as SDT;
			}
			return null;
		}


		public string GetVariableSDT()
		{
			BaseDesignerNode parent = (BaseDesignerNode)this.GetParent();
			if (parent == null)
			{
				// A node without a parent cannot name its SDT variable, so this throws with the
				// Field value in the message.
				throw new WebPanelDesignerException(WebPanelPackage.WebPanelResources.GetString("SDTVariableNode_ParentNodeNull", Field));
			}
			return GetVariableSDT(parent);
		}

		public string GetVariableSDT(BaseDesignerNode baseDesignerNode)
		{
			// Walks up the tree until a node supplies a name. A grid uses GridName and an
			// attributes node uses Name, and either falls through to its parent when the name is
			// empty. For example, an unnamed grid inside an attributes node named "Customer" gives
			// "Customer".
			if (baseDesignerNode is BaseGridNode)
			{
				BaseGridNode grid = (BaseGridNode)baseDesignerNode;
				if (!string.IsNullOrEmpty(grid.GridName))
				{
					return grid.GridName;
				}
				else
				{
					return GetVariableSDT((BaseDesignerNode)grid.GetParent());
				}
			}

			if (baseDesignerNode is AttributesNode)
			{
				AttributesNode attributesNode = baseDesignerNode as AttributesNode;

				if (!string.IsNullOrEmpty(attributesNode.Name))
				{
					return attributesNode.Name;
				}
				else
				{
					return GetVariableSDT((BaseDesignerNode)baseDesignerNode.GetParent());
				}
			}
			if (baseDesignerNode is LayoutContentNode)
			{
				LayoutContentNode layoutContentNode = baseDesignerNode as LayoutContentNode;
				// Only null falls through to the parent here. An empty SDTVarName is returned as
				// it is.
				if (layoutContentNode.SDTVarName != null)
					return layoutContentNode.SDTVarName;
				else		// in case the content has no name, and the thhemes allows it, return the LayoutSection name
					return GetVariableSDT((BaseDesignerNode)baseDesignerNode.GetParent());
			}
			// Any other node type, and a null parent reached by recursion, gives an empty string.
			return string.Empty;
		}

	}
}
