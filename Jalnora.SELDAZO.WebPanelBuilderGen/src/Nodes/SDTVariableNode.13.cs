/*
 * Defines a designer node that binds a form or grid control to one element of an SDT or
 * transaction structure. Its attributes declare the controls, variables, icons and methods
 * generated for the node, with names built from templates that contain {InternalName}. Node
 * settings live in the node's property bag, read either by key through
 * GetPropertyValue/SetPropertyValue or through shared property-definition instances.
 * InternalValidateData uses FieldSpecifier to look up the element inside SDTObject and also checks
 * whether a PopOver child is allowed. Members about grids work only through the enclosing grid
 * node.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Properties;
using Jalnora.Common.Collections;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Language.BaseClasses;
using Jalnora.Architecture.UI.Framework.Forms;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Library;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Log;
using Jalnora.SELDAZO.Common.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Base;
using Jalnora.SELDAZO.WebPanelBuilderGen.UI.Editors;
using Jalnora.SELDAZO.WebPanelBuilderGen.UI.Editors.Options;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Jalnora.SELDAZO.WebPanelBuilderGen.UI.Editors.ControlClass;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using LanviRa.Utils;
using LanviRa.Resources;
using Jalnora.Architecture.Language.UI.Forms.UIDesign;
using Jalnora.SELDAZO.WebPanelBuilderGen.UI.Editors.Generators;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Clauses.Structure;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers.Library;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers.Filters;
using Jalnora.SELDAZO.WebPanelBuilderGen.ConceptHelpers;
using Jalnora.Genexus.Common.Master.Widget;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers.ConcatenatedDataProvider;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.Genexus.Common.Entities.DataItemUtilities;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers.DynamicComboBox;
using Jalnora.SELDAZO.Common.Types.Grid;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Every name template below contains the {InternalName} placeholder, so each node gets
	// distinct names. For example, with InternalName "Amount" the Label template reads
	// TextBlock_var_Amount and the RowSelectionVariable template reads S_Amount.
	[ControlDef("Variable", ControlType_Enum.Container, ControlVisibilityType_Enum.Both, "{InternalName}", true, new string[] { "SDTVar_{InternalName}" })]
	[ControlDef("Label", ControlType_Enum.Container, ControlVisibilityType_Enum.Both, "TextBlock_var_{InternalName}", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.Container, ControlVisibilityType_Enum.Both, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("TableContainer", ControlType_Enum.Container, ControlVisibilityType_Enum.Both, "Table_Container_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.Container, ControlVisibilityType_Enum.Both, "{InternalName}_var_LeftText", true)]
	[ControlDef("RightText", ControlType_Enum.Container, ControlVisibilityType_Enum.Both, "{InternalName}_var_RightText", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Container, ControlVisibilityType_Enum.Both, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Container, ControlVisibilityType_Enum.Both, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.Container, ControlVisibilityType_Enum.Both, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Container, ControlVisibilityType_Enum.Both, "{InternalName}_ColumnsFilterSection", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Both, "S_{InternalName}", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.Both, "GridKey_{InternalName}", true)]
	[VariableDef("Iterator", VariableVisibilityType_Enum.Both, "{InternalName}_Iterator", true)]
	[VariableDef("MatchCount", VariableVisibilityType_Enum.Both, "{InternalName}_MatchCount", true)]
	[VariableDef("SELDAZODynamicComboCategoryValue", VariableVisibilityType_Enum.Both, "{InternalName}_DynamicComboCategoryValue", true)]
	[VariableDef("SELDAZODynamicComboValue", VariableVisibilityType_Enum.Both, "{InternalName}_DynamicComboValue", true)]
    [VariableDef("SELDAZODynamicComboValues", VariableVisibilityType_Enum.Both, "{InternalName}_DynamicComboValues", true)]
    [VariableDef("SELDAZODynamicComboSourceDPItem", VariableVisibilityType_Enum.Both, "{InternalName}_SourceDPItem", true)]
    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Both, "IsVisibleSDTVar_{InternalName}", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Both, "SelectionSummary_{InternalName}", true)]
    [IconDef("InvisibleSDTItem")]
    [IconDef("SDTItemSameRowRequired")]
    [IconDef("SDT")]
    [IconDef("SDTItemSameRow")]
    [IconDef("SDTItemRequired")]
    [NodeDefinition("SDTVariable", false, "SDT",
		InternalNameVisible = true,
		InternalNameDescription = "Control Name",
		ImageProperties = "ElementRelativePosition:Visible:Required",
		CaptionProperties = "Field",
		ShowInternalNamePropertyAfter = "Field")]
	[MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.Function, MethodVisibilityType_Enum.Both, "&{InternalName}.CreateItem", true)]
	[MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Both, "'{InternalName}_SetValues'", true)]
	public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator,
		INodeIsVisibleProperty, INodeGetDefaultValue, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn,
		IMethodsGenerator, IVariablesDefinitionGenerator, IVariablesGenerator, IStandardGridDataColumn, IStandardGridColumn
	{
		#region Base Designer Node Overriden
		// Falls back to InternalName only when Field is null. An empty Field string is kept,
		// because ?? tests for null only.
		public override string InternalCaption
		{
			get { return this.Field ?? this.InternalName; }
		}

		public override string ImageName
		{
			get
			{
				// Inside a GridColumnsNode the position argument is forced to its default, so the
				// icon reflects only Visible and Required.
				if (this.Parent is GridColumnsNode)
					return this.GetImageByElementRelativePosition(this.Visible, default(ElementRelativePositionEnum), this.Required);
				// ElementRelativePosition counts toward the icon only when
				// GetParent<BaseGridNode>() returns a grid. Otherwise the default position is
				// passed, just as in the columns case.
				return this.GetImageByElementRelativePosition(this.Visible,
					this.GetParent<BaseGridNode>() != null ? this.ElementRelativePosition : default(ElementRelativePositionEnum),
					this.Required);
			}
		}

		public string DescriptionLayout { get { return this.GetDescriptionLayout(); } }

		// A PopOverNode is the only child type offered, and only under the listed parent types.
		// Under any other parent the iterator yields nothing, so no child types are supported.
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			if (this.Parent is GridNode || this.Parent is GridColumnsNode || this.Parent is SDTSectionNode || this.Parent is ComboColumnsNode || this.Parent is GridColumnsNode )
			{
				yield return typeof(PopOverNode);
			}
		}
		#endregion

		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("")]
		[NodePropertyDefinition]
		public KBObjectReference SDT
		{
			get { return this.GetPropertyValue<KBObjectReference>("SDT"); }
			set { this.SetPropertyValue("SDT", value); }
		}

		// Read and written through the FieldProperty instance on the property bag rather than by a
		// key string. InternalCaption and the icon caption properties depend on it.
		public string Field
		{
			get { return FieldProperty.Instance.GetValue(this.PropertiesBag); }
			set { FieldProperty.Instance.SetValue(this.PropertiesBag, value); }
		}

		[BaseDesignerNodeDefaultValueResolver("InternalName:OnParentChange:FieldSpecifier:SDT")]
		[NodePropertyDefinition]
		public string Description
		{
			get { return this.GetPropertyValue<string>("Description"); }
			set { this.SetPropertyValue("Description", value); }
		}

		public string CalculatedDescription
		{
			get { return CalculatedDescriptionProperty.Instance.GetValue(this.PropertiesBag); }
			set { CalculatedDescriptionProperty.Instance.SetValue(this.PropertiesBag, value); }
		}

		// Marked read-only in the property grid, and its default comes from SDT and Field.
		// InternalValidateData uses this value, not Field, as the lookup key into the transaction
		// or SDT structure.
		[BaseDesignerNodeDefaultValueResolver("SDT:Field")]
		[BaseDesignerNodeVisibleResolver("")]
		[NodePropertyDefinition]
		[ReadOnly(true)]
		public string FieldSpecifier
		{
			get { return this.GetPropertyValue<string>("FieldSpecifier"); }
			set { this.SetPropertyValue("FieldSpecifier", value); }
		}

		[NodePropertyDefinition]
		[Category("Behaviour")]
		[Description("Include In Selection Key")]
		[DefaultValue(false)]
		public bool SelectedKey
		{
			get { return this.GetPropertyValue<bool>("SelectedKey"); }
			set { this.SetPropertyValue("SelectedKey", value); }
		}

		// Returns Description when set; otherwise WithDefault falls back to the structure
		// description looked up from FieldSpecifier.
		public string GetDescriptionValue()
		{
			return this.Description.WithDefault(this.GetStructureDescriptionFromFieldSpecifier());
		}

		public string GridKeyVariableName
		{
			// Resolves the name declared by the GridKeySDT VariableDef, for example GridKey_Amount
			// for InternalName "Amount".
			get { return this.GetVariableName("GridKeySDT"); }
		}

		// Every check runs and adds its own error, so one call reports all problems instead of
		// stopping at the first. The result is false if any check below fails.
		protected override bool InternalValidateData(OutputMessages output)
		{
			// Messages from event validation are added to output but never change the valid flag.
			output.AddRange(ValidHelper.ValidateEventsOfLoadedFunctions(this.Object, this.Object, this));
			bool valid = this.ValidateProperties(output);
			GXObject foundObject = this.SDTObject;
			PopOverNode popOver = GetChildByType<PopOverNode>();
			// A PopOver child is accepted only on a Readonly node. On an editable node it yields
			// ErrorPopOverNotRequired and makes the node invalid.
			if (popOver != null)
			{
				if (!this.Readonly)
				{
					output.Add(new OutputError(
						string.Format(SDTVariableNodeStrings.ErrorPopOverNotRequired, this.FieldSpecifier),
						MessageLevel.Error,
						new FormDesignerPosition(this)));
					valid = false;
				}
			}
			Transaction transaction;
			SDT sdt;
			// For a transaction, the element must be found through PackageInfo.GetField with
			// FieldSpecifier as the key.
			if ((transaction = foundObject as Transaction) != null)
			{
				string field = this.FieldSpecifier;
				if (transaction.PackageInfo.GetField(field) == null)
				{

					output.Add(new OutputError(
						string.Format(SDTVariableNodeStrings.ErrorElementOfSDTNotFound, transaction.Name, this.FieldSpecifier),
						MessageLevel.Error,
						new FormDesignerPosition(this)));
					valid = false;
				}
			}
			else
			{
				// For an SDT, the element is looked up by its structure name instead.
				if ((sdt = foundObject as SDT) != null)
				{
					if (sdt.GetElementByStructureName(this.FieldSpecifier) == null)
					{
						valid = false;
						output.Add(new OutputError(
							string.Format(SDTVariableNodeStrings.ErrorElementOfSDTNotFound, sdt.Name, this.FieldSpecifier),
							MessageLevel.Error,
							new FormDesignerPosition(this)));
					}
				}
				else
				{
					// Reached when SDTObject is neither a Transaction nor an SDT, including when
					// it is null, so an unset or unresolved SDT reference is reported as an object
					// that was not found.
					output.Add(new OutputError(
						string.Format(StructureMetadataNodeStrings.ErrorObjectNotFound, this.FieldSpecifier),
						MessageLevel.Error,
						new FormDesignerPosition(this)));
					valid = false;
				}
			}
			return valid;
		}

		// Only extendedProperties is returned; the registration name produced by
		// GetPropertiesForGridVariable is dropped.
		public Dictionary<string, object> GetPropertiesForGridControl()
		{
			Dictionary<string, object> extendedProperties;
			string gridRegistrationName;
			this.GetPropertiesForGridVariable(out extendedProperties, out gridRegistrationName);
			return extendedProperties;
		}


		#region IGridSDTVariableNode Implementation

		public bool GenerateRowSelectionVariable
		{
			get
			{
				// Outside a grid this returns false, so no row selection variable is requested.
				var gridNode = this.GetBaseGridNodeIfInsideGrid();
				if (gridNode != null)
				{
					// True only when at least one structure object of the grid has a business
					// component for which IsWorkingWith accepts FieldSpecifier. An empty list of
					// structure objects makes Any, and therefore the property, false.
					var structureObjects = gridNode.GetStructureObjectsWithLevel();
					return
						structureObjects.Any(structureObj => this.IsWorkingWith(structureObj.BusinessComponent, this.FieldSpecifier));
				}
				return false;
			}
		}
		public string GridRowSelectionVariableName
		{
			// Resolves the name declared by the RowSelectionVariable VariableDef, for example
			// S_Amount.
			get{ return this.GetVariableName("RowSelectionVariable"); }
		}
		public string SelectionSummaryVariableName
		{
			// Resolves the name declared by the SelectionSummaryVariable VariableDef, for example
			// SelectionSummary_Amount.
			get{ return this.GetVariableName("SelectionSummaryVariable"); }
		}
		

		#endregion

		// Category Form ----------------------------------------------------------------------
		[NodePropertyDefinition]
		[Category("Form")]
		[DefaultValue(true)]
		public bool Visible
		{
			// Also feeds the node icon through ImageName. Several Form properties below list
			// Visible in their visibility resolvers.
			get { return this.GetPropertyValue<bool>("Visible"); }
			set { this.SetPropertyValue("Visible", value); }
		}

		[NodePropertyDefinition(Definition = typeof(ElementRelativePositionProperty))]
		public ElementRelativePositionEnum ElementRelativePosition
		{
			// Stored through the ElementRelativePositionProperty instance; ImageName takes this
			// value into account only when the node sits in a grid.
			get { return ElementRelativePositionProperty.Instance.GetValue(this.PropertiesBag); }
			set { ElementRelativePositionProperty.Instance.SetValue(this.PropertiesBag, value); }
		}


		// Besides its own meaning, this flag decides whether a PopOver child passes validation. It
		// also appears in the visibility resolvers of InviteMessage, ContextualHelpValue,
		// MaxNumbersOfLines and Required.
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition]
		[Category("Form")]
		public bool Readonly
		{
			get { return this.GetPropertyValue<bool>("Readonly"); }
			set { this.SetPropertyValue("Readonly", value); }
		}

		[BaseDesignerNodeVisibleResolver("OnParentChange:Readonly")]
		[NodePropertyDefinition]
		[Category("Form")]
		public string InviteMessage
		{
			get { return this.GetPropertyValue<string>("InviteMessage"); }
			set { this.SetPropertyValue("InviteMessage", value); }
		}

		[BaseDesignerNodeVisibleResolver("OnParentChange:Visible")]
		[NodePropertyDefinition]
		[Category("Form")]
		public string Tooltip
		{
			get { return this.GetPropertyValue<string>("Tooltip"); }
			set { this.SetPropertyValue("Tooltip", value); }
		}

		[BaseDesignerNodeVisibleResolver("OnParentChange:Visible")]
		[NodePropertyDefinition]
		[Category("Form")]
		public string LeftText
		{
			get { return this.GetPropertyValue<string>("LeftText"); }
			set { this.SetPropertyValue("LeftText", value); }
		}

		[BaseDesignerNodeVisibleResolver("OnParentChange:Visible")]
		[NodePropertyDefinition]
		[Category("Form")]
		public string RightText
		{
			get { return this.GetPropertyValue<string>("RightText"); }
			set { this.SetPropertyValue("RightText", value); }
		}

		[BaseDesignerNodeVisibleResolver("Visible:Readonly")]
		[NodePropertyDefinition]
		[Category("Form")]
		public string ContextualHelpValue
		{
			get { return this.GetPropertyValue<string>("ContextualHelpValue"); }
			set { this.SetPropertyValue("ContextualHelpValue", value); }
		}

		[NodePropertyDefinition]
		[Category("Form")]
		public Format_Enum Format
		{
			get { return this.GetPropertyValue<Format_Enum>("Format"); }
			set { this.SetPropertyValue("Format", value); }
		}

		// Defaults to 0, and its visibility is tied to the parent and Readonly.
		[DefaultValue(0)]
		[NodePropertyDefinition]
		[Category("Form")]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Readonly")]
		public int MaxNumbersOfLines
		{
			get { return this.GetPropertyValue<int>("MaxNumbersOfLines"); }
			set { this.SetPropertyValue("MaxNumbersOfLines", value); }
		}

		// Its default is resolved from Description, and its visibility depends on a BasedOn
		// property that this node does not declare.
		[BaseDesignerNodeVisibleResolver("BasedOn")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("Description")]
		[Category("Form")]
		public string AlternateText
		{
			get { return this.GetPropertyValue<string>("AlternateText"); }
			set { this.SetPropertyValue("AlternateText", value); }
		}

		// Shown only depending on the parent, through the OnParentChange resolver.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Form")]
		public ConditionalThemeClasses ConditionalCellClasses
		{
			get { return this.GetPropertyValue<ConditionalThemeClasses>("ConditionalCellClasses"); }
			set { this.SetPropertyValue("ConditionalCellClasses", value); }
		}

		// Category Behaviour -----------------------------------------------------------------
		[NodePropertyDefinition]
		[Category("Behaviour")]
		[BaseDesignerNodeVisibleResolver("Visible:Readonly")]
		[DefaultValue(false)]
		public bool Required
		{
			get { return this.GetPropertyValue<bool>("Required"); }
			set { this.SetPropertyValue("Required", value); }
		}
	}
}
