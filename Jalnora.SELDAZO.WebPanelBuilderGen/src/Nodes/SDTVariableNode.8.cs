/*
 * Generates web panel code for a node bound to one field of a structured data type (SDT). The
 * class attributes declare the node's controls, hidden variables and methods as name templates
 * keyed on InternalName. The members shown pick what control-info initialization and modal code to
 * emit from the control type of the node's ControlInfoNode child. They resolve the field's value
 * expression, type and data type through a structure object that is built lazily from the SDT
 * reference and then cached. Most grid-column and attribute members return fixed values.
 */
using System;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using LanviRa.Utils.KBObjectUtils;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Architecture.Common.Framework.Services;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.WebPanelBuilderGen.BusinessComponents.Common;
using System.Linq;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Services;
using Jalnora.SELDAZO.Common.Services;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers.SecurityQuery;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Jalnora.SELDAZO.ObjectDesigner.Interop;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each ControlDef, VariableDef and MethodDef template replaces {InternalName} with the node's
	// internal name. For a node named Customer, this gives the control TextBlock_var_Customer, the
	// hidden variable Customer_Iterator and the method 'Customer_SetValues'. The Variable control
	// also passes SDTVar_{InternalName} in its extra name array.
	[NodeDefinition("SDTVariable", false, "SDT",
		InternalNameVisible = true,
		InternalNameDescription = "Control Name",
		ImageProperties = "ElementRelativePosition:Visible:Required",
		CaptionProperties = "Field",
		ShowInternalNamePropertyAfter = "Field")]
	//Control header (SDT Name)
	[ControlDef("Label", ControlType_Enum.Standard, ControlVisibilityType_Enum.Optional, "TextBlock_var_{InternalName}", true)]
	//Required (asterisk) indicator:
	[ControlDef("RequiredTextBlock", ControlType_Enum.Standard, ControlVisibilityType_Enum.Optional, "TextBlock_var_Required_{InternalName}", true)]
	//Left text (expression to the left of the attribute/variable) indicator:
	[ControlDef("LeftText", ControlType_Enum.Standard, ControlVisibilityType_Enum.Optional, "{InternalName}_var_LeftText", true)]
	//Right text (expression to the right of the attribute/variable) indicator:
	[ControlDef("RightText", ControlType_Enum.Standard, ControlVisibilityType_Enum.Optional, "{InternalName}_var_RightText", true)]
	//Contextual Help control
	[ControlDef("ContextHelpImage", ControlType_Enum.Standard, ControlVisibilityType_Enum.Optional, "{InternalName}_var_ContextHelpImage", true)]
	//Columns Filter Section control
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Standard, ControlVisibilityType_Enum.Optional, "{InternalName}_ColumnsFilterSection", true)]
	//Grid settings container control
	[ControlDef("GridSettingsContainer", ControlType_Enum.Standard, ControlVisibilityType_Enum.Optional, "{InternalName}_GridSettingsContainer", true)]
	//Run time selector
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Standard, ControlVisibilityType_Enum.Optional, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.Standard, ControlVisibilityType_Enum.Optional, "Table_Container_{InternalName}", true)]
	//base
	[ControlDef("Variable", ControlType_Enum.Standard, ControlVisibilityType_Enum.Optional, "{InternalName}", true, new string[] { "SDTVar_{InternalName}" })]
	//-------------------------------
	// UserControl / Input control
	//-------------------------------
	// Combobox
	[VariableDef("SELDAZODynamicComboValue", VariableVisibilityType_Enum.Hidden, "{InternalName}_DynamicComboValue", true)]
	[VariableDef("SELDAZODynamicComboCategoryValue", VariableVisibilityType_Enum.Hidden, "{InternalName}_DynamicComboCategoryValue", true)]
	[VariableDef("SELDAZODynamicComboValues", VariableVisibilityType_Enum.Hidden, "{InternalName}_DynamicComboValues", true)]
	//iterator
	[VariableDef("Iterator", VariableVisibilityType_Enum.Hidden, "{InternalName}_Iterator", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Hidden, "IsVisibleSDTVar_{InternalName}", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.Hidden, "GridKey_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Hidden, "SelectionSummary_{InternalName}", true)]
	[VariableDef("MatchCount", VariableVisibilityType_Enum.Hidden, "{InternalName}_MatchCount", true)]
	[VariableDef("SELDAZODynamicComboSourceDPItem", VariableVisibilityType_Enum.Hidden, "{InternalName}_SourceDPItem", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("LanviRaDynamicComboCreateItem", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.DeclaredWithoutParameters, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Hidden, "&{InternalName}.CreateItem", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("LanviRaDynamicComboSetValues", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.DeclaredWithoutAddedParameters, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Hidden, "'{InternalName}_SetValues'", true)]
	//Buttons and toggles
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Hidden, "S_{InternalName}", true)]
	[IconDef("SDT")]
	[IconDef("SDTItemSameRow")]
	[IconDef("SDTItemRequired")]
	[IconDef("InvisibleSDTItem")]
	[IconDef("SDTItemSameRowRequired")]
	public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridSDTVariableNode, IGridItem,
		IGetAvailableConditionalColumnClasses, Jalnora.SELDAZO.Common.CommonGenerationHelpers.ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator, IVariablesGenerator,
		Jalnora.SELDAZO.Common.IStandardGridDataColumn, Jalnora.SELDAZO.Common.IStandardGridColumn
	{
		#region IWebFormGenerator Members
		// Gathers the modal settings from the root WebFormNode properties and from the
		// ControlInfoNode child. It passes them, along with this node's value expression, the
		// resolved SetValues method name and the Variable control name, to the helper that appends
		// to sb. The root must be a WebFormNode and the child must exist, or the property reads
		// throw. A missing ModalObject passes null.
		internal void AppendModalConfirmedCode(System.Text.StringBuilder sb) {
			WebFormNode node = this.Part.RootNode as WebFormNode;
			ControlInfoNode controlInfoNode = this.GetChildByType<ControlInfoNode>();
			ModalGenerationHelper.AppendModalConfirmedCode(sb,
					controlInfoNode.ControlType,
					false,
					node.GetPropertyValue("ModalEventProgramName"),
					node.GetPropertyValue("ModalEventReturnValues"),
					node.GetPropertyValue("ModalWindowOrigin"),
					controlInfoNode.ModalObject?.GetReferenceObject(this.Model),
					GetMethod("LanviRaDynamicComboSetValues"),
					node.GetPropertyValue<bool>("ModalWindow"),
					node.GetPropertyValue<bool>("ModalWebComponent"),
					this.ValueExpression,
					null,
					GetControlName("Variable"),
					this.InternalName
				);
		}

		// Counterpart for the cancelled case. It takes the same root and child preconditions, but
		// the helper gets no control type, value expression or method name.
		internal void AppendModalCancelledCode(System.Text.StringBuilder sb) {
			WebFormNode node = this.Part.RootNode as WebFormNode;
			ControlInfoNode controlInfoNode = this.GetChildByType<ControlInfoNode>();
			ModalGenerationHelper.AppendModalCancelledCode(sb,
					node.GetPropertyValue("ModalEventProgramName"),
					node.GetPropertyValue("ModalWindowOrigin"),
					controlInfoNode.ModalObject?.GetReferenceObject(this.Model),
					node.GetPropertyValue<bool>("ModalWindow"),
					node.GetPropertyValue<bool>("ModalWebComponent"),
					this.InternalName
				);
		}

		// Works in two stages. Dynamic combobox and toggle types get a default-backed dynamic
		// combo initialization built from the child's Items* fields. Then the switch handles the
		// basic data provider, combobox data provider and static combobox types. A control type
		// named in neither stage appends nothing.
		public void AppendControlInfoInitialization(System.Text.StringBuilder sb)
		{
			// Both checks return false when there is no ControlInfoNode. This guarantees the
			// repeated GetChildByType calls inside the block return a non-null child.
			if (HasDynamicComboboxLanviRaControlType() || HasToggleLanviRaControlType())
			{
				string setValuesMethod = GetMethod("LanviRaDynamicComboSetValues");
				string itemsProgramName = this.GetChildByType<ControlInfoNode>().ItemsProgramName;
				string itemsValueField = this.GetChildByType<ControlInfoNode>().ItemsValueField;
				string itemsDescriptionField = this.GetChildByType<ControlInfoNode>().ItemsDescriptionField;
				string itemsCategoryField = this.GetChildByType<ControlInfoNode>().ItemsCategoryField;
				sb.seldazoAppendControlInfoDynamicComboxWithDefault(
					this.GetChildByType<ControlInfoNode>().ControlType,
					setValuesMethod,
					GetControlName("Variable"),
					itemsProgramName,
					itemsValueField,
					itemsDescriptionField,
					itemsCategoryField
				);
			}

			// With no child, the null-conditional gives a null control type. A null switch value
			// matches no case, so nothing more is appended.
			ControlInfoNode controlInfoNode = this.GetChildByType<ControlInfoNode>();
			LanviRaControlType_Enum? controlType = controlInfoNode?.ControlType;
			switch (controlType)
			{
				case LanviRaControlType_Enum.BASIC_DATAPROVIDER:
					// The data provider reference is resolved against the model. The as cast
					// yields null when the reference is missing or is not a DataProvider, and an
					// unset data field passes a null name.
					sb.seldazoAppendControlInfoBasic(
						GetControlName("Variable"),
						(controlInfoNode.DataProvider)?.GetReferenceObject(this.Model) as Jalnora.Genexus.Common.Objects.DataProvider,
						controlInfoNode.BasicDataField?.Name
					);
					break;
				case LanviRaControlType_Enum.COMBOBOX_DATAPROVIDER:
					sb.seldazoAppendControlInfoCombox(
						GetControlName("Variable"),
						(controlInfoNode.DynamicComboboxDataProvider)?.GetReferenceObject(this.Model) as Jalnora.Genexus.Common.Objects.DataProvider,
						controlInfoNode.DynamicComboboxDataField?.Name
					);
					break;
				case LanviRaControlType_Enum.COMBOBOX:
					sb.seldazoAppendControlInfoDynamicCombox(
						GetControlName("Variable"),
						controlInfoNode.Design,
						controlInfoNode.DynamicComboCaption,
						controlInfoNode.DynamicComboDescription,
						controlInfoNode.DynamicComboValues,
						controlInfoNode.DynamicComboProgramNameProperty
					);
					break;
			}
		}

		// Each of these three control type checks returns false when there is no ControlInfoNode
		// child, so callers need no null check of their own.
		private bool HasDynamicComboboxLanviRaControlType()
		{
			ControlInfoNode controlInfoNode = this.GetChildByType<ControlInfoNode>();
			if (controlInfoNode == null)
				return false;
			return controlInfoNode.ControlType == LanviRaControlType_Enum.DYNAMIC_COMBOBOX;
		}

		private bool HasToggleLanviRaControlType()
		{
			ControlInfoNode controlInfoNode = this.GetChildByType<ControlInfoNode>();
			if (controlInfoNode == null)
				return false;
			return controlInfoNode.ControlType == LanviRaControlType_Enum.TOGGLE;
		}

		private bool HasSuggestLanviRaControlType()
		{
			ControlInfoNode controlInfoNode = this.GetChildByType<ControlInfoNode>();
			if (controlInfoNode == null)
				return false;
			return controlInfoNode.ControlType == LanviRaControlType_Enum.SUGGEST;
		}

		// Returns true unconditionally, so form generation includes this node regardless of its
		// settings.
		public bool ShouldBeIncludedInForm() { return true; }

		public string GetDescriptionTheme() //In order to handle null themes in WebPanel attributes & variables, when theme is not modified
		{
			if (this.DescriptionTheme == null)
				return string.Empty;

			return this.DescriptionTheme.ToString();
		}
		// True only when the theme text equals the text of the default description theme value.
		public bool ForceGenerateSeparateDescription
		{
			get
			{
				// This reads the theme through GetDescriptionTheme, so a null theme compares as
				// empty.
				return GetDescriptionTheme().Equals(GetDefaultDescriptionThemeValue().ToString());
			}
		}
		#endregion

		#region IGridSDTVariableNode members
		public bool IsVariableControl
		{
			get
			{
				return true;
			}
		}

		public string GetTableContainerControlName()
		{
			return GetControlName("TableContainer");
		}

		public string GetLabelControlName()
		{
			return GetControlName("Label");
		}

		public string GetLeftTextControlName()
		{
			return GetControlName("LeftText");
		}

		public string GetRightTextControlName()
		{
			return GetControlName("RightText");
		}
		
		// The as cast returns null instead of throwing when the stored theme is not a string.
		public string GetLeftTextTheme()
		{
			return this.LeftTextTheme as string;
		}

		public string GetRightTextTheme()
		{
			return this.RightTextTheme as string;
		}
		public string GetContextualHelpImageControlName()
		{
			return GetControlName("ContextHelpImage");
		}

		// Intentionally does nothing, so a width requested by grid layout code leaves this node
		// unchanged.
		public void SetLabelWidth(string width) { }

		#endregion

		#region SDTItemSameRowRequired
		// Resolved from the SDT reference on every read, with no caching at this level.
		public KBObject SDTObject
		{
			get
			{
				return GetSDTObjectFromReference(this.SDT);
			}
		}

		// Built only the first time it is read while the SDT resolves. After that the cached
		// instance is returned even if the SDT reference later changes. It stays null while the
		// SDT cannot be resolved.
		StructureObject StructureObject
		{
			get
			{
				if (SDTObject != null && m_StructureObject == null)
					m_StructureObject = new StructureObject(SDTObject);
				return m_StructureObject;
			}
		}

		// Derived from TypeInfo, so it requires the same resolvable SDT and field.
		public eDBType DataType
		{
			get
			{
				return Jalnora.Genexus.Common.TypeInfoHelper.GetGxDBType(this.TypeInfo);
			}
		}
		// Looks up FieldSpecifier in the structure object. This requires the SDT reference to
		// resolve; otherwise StructureObject is null and the call throws. The cast throws if the
		// field found is not an ITypedObject.
		public ITypedObject TypeInfo
		{
			get
			{
				return (ITypedObject)this.StructureObject.GetField(this.FieldSpecifier);
			}
		}
		
		// Outside a grid, an SDT variable Customer with Field Name gives "&Customer.Name". Inside
		// a grid whose CurrentItemName is Items, it gives "&Items.CurrentItem.Name".
		public string ValueExpression
		{
			get
			{
				BaseGridNode gridNode = this.GetBaseGridNodeIfInsideGrid();
				if (gridNode == null)
					return "&" + this.GetVariableSDT() + "." + this.Field;
				else
					return "&" + gridNode.CurrentItemName + ".CurrentItem." + this.Field;
			}
		}

		#endregion

		#region IGridColumn Members
		// These grid-column members report no effective attribute or variable name, null
		// aggregation names and IncludeAggregation None. Grid code therefore treats the column as
		// a plain non-aggregated value.
		public string EffectiveVarAttName
		{
			get
			{
				return string.Empty;
			}
		}

		public string AggregationVariableName 
		{ 
			get
			{
				return null;
			}
		}

		public string AggregationCollectionVariableName
		{
			get
			{
				return null;
			}
		}

		public string AggregationRelatedAttribute
		{
			get
			{
				return null;
			}
		}

		public Jalnora.SELDAZO.Common.IncludeAggregation_Enum IncludeAggregation
		{ 
			get
			{
				return Jalnora.SELDAZO.Common.IncludeAggregation_Enum.None;
			}
		}

		public Jalnora.Genexus.Common.Objects.Attribute GetEffectiveAggregateBy()
		{
			return null; //SDTs can't be aggregated, so we don't need to calculate EffectiveAggregateBy
		}

		#endregion

		#region IGridColumn Members
		// Both names come from the class-level templates. For Customer they are
		// IsVisibleSDTVar_Customer and Customer_GridSettingsContainer.
		public string IsVisibleColumnVariableName
		{
			get
			{
				return GetVariableName("IsVisibleSDTVariable");
			}
		}
		public string GridSettingsAttributeContainerControlName
		{
			get
			{
				return GetControlName("GridSettingsContainer");
			}
		}

		#endregion

		public override int GetHelpPageId()
		{
			return -1;
		}

		// Splits the designer settings' StyleSheetList on commas and trims each entry, so "a, b"
		// gives ["a", "b"]. An empty list gives a single empty entry. Part must be a
		// FormDesignerPart or the cast throws.
		public string[] GetAvailableClasses()
		{
			return ((Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)this.Part).GetSettingsProperties<WebPanelDesignerSettings>().StyleSheetList.Split(',').Select(cls=>cls.Trim()).ToArray();
		}

		// The column is never attribute based, which matches AttributeBasedOn returning null.
		public bool IsBasedOnAttribute()
		{
			return false;
		}

		public EntityKey AttributeBasedOn()
		{
			return null;
		}

		public string GetName()
		{
			return this.InternalName;
		}

		// Fixed type tag that identifies this column as an SDT variable column to grid code.
		public string GetColumnType()
		{
			return "sdtvar";
		}

		// Explicit implementation that forwards to the node's own InternalName, so grid items and
		// control templates use the same name.
		string IGridItem.InternalName
		{
			get
			{
				return this.InternalName;
			}
		}

		#region IMethodsGenerator Members
		// The null and false results below leave the names, bodies and parameters of both
		// MethodDef entries entirely to the attribute templates.
		string IMethodsGenerator.GetMethod(Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute method)
		{
			return null; //by default, method generation is defined by means of the [MethodDef] attribute
		}

		string IMethodsGenerator.GetMethodParameters(Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute method)
		{
			return null; //by default, method generation is defined by means of the [MethodDef] attribute
		}

		bool IMethodsGenerator.KeepUserParameters(Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute method)
		{
			return false; //by default, method generation is defined by means of the [MethodDef] attribute
		}
		#endregion
	}
}
