/*
 * Builds generated-code fragments and control names for a form element bound to one member of an
 * SDT variable, and serves as a grid column for the grid and form generators. The class attributes
 * declare the controls, variables and methods the element owns, each named from a template on
 * InternalName, and the members fetch those resolved names through GetNodeDescendent. The modal
 * and initialization methods read settings from the web form node and from the child
 * ControlInfoNode, then hand them to ControlUtils or WebPanelBuilderGenUtils, which append to the
 * caller's StringBuilder. Most interface members return fixed values: the node is a variable
 * column with no aggregation, no attribute base and no custom method bodies.
 */
using System;
using System.Linq;
using System.Text;

using Artech.Architecture.Common.Objects;

using LanviRa.Resources;

using Artech.Udm.Framework;

using Artech.Genexus.Common;
using Artech.Genexus.Common.Expressions;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.WebPanel;
using Artech.Genexus.Common.Objects.DataProviderFile;
using Artech.Genexus.Common.Objects.Properties;

using Artech.Core.UI;
using Artech.Common.Helpers;
using Artech.Common.Controls;
using Artech.Architecture.UI.Framework;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Provider;
using Jalnora.SELDAZO.ObjectDesigner.Generator;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Nodes;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.Types.Controls;
using Jalnora.SELDAZO.Common.Types.Settings;
using Jalnora.SELDAZO.Common.Providers;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;

using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Every name template below is filled with the node's InternalName; for InternalName Price the
	// Variable control becomes SDTVar_Price, the Label becomes TextBlock_var_Price and
	// RowSelectionVariable becomes S_Price.
	[NodeDefinition("SDTVariable",
					false,
					"LanviRa.Resources.Icons, SDT",
					typeof(Icons),
					InternalNameVisible = false,
					InternalNameDescription = "Name",
					CaptionProperties = "SDT:Field",
					ImageProperties = "ElementRelativePosition:Visible:Required")]
	[IconDef("SDT", "LanviRa.Resources.Icons, SDT", typeof(Icons))]
	[IconDef("SDTItemRequired", "LanviRa.Resources.Icons, SDTItemRequired", typeof(Icons))]
	[IconDef("SDTItemSameRow", "LanviRa.Resources.Icons, SDTItemSameRow", typeof(Icons))]
	[IconDef("SDTItemSameRowRequired", "LanviRa.Resources.Icons, SDTItemSameRowRequired", typeof(Icons))]
	[IconDef("InvisibleSDTItem", "LanviRa.Resources.Icons, InvisibleSDTItem", typeof(Icons))]

	[ControlDef("Variable", ControlType_Enum.VariableType, ControlVisibilityType_Enum.Visible, "SDTVar_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.VariableType, ControlVisibilityType_Enum.Visible, "{InternalName}_var_LeftText", true)]
	[ControlDef("TableContainer", ControlType_Enum.VariableType, ControlVisibilityType_Enum.Visible, "Table_Container_{InternalName}", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.Visible, "GridKey_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.VariableType, ControlVisibilityType_Enum.Visible, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.VariableType, ControlVisibilityType_Enum.Visible, "{InternalName}_ColumnsFilterSection", true)]

	[ControlDef("ContextHelpImage", ControlType_Enum.VariableType, ControlVisibilityType_Enum.Visible, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.VariableType, ControlVisibilityType_Enum.Visible, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.VariableType, ControlVisibilityType_Enum.Visible, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("RightText", ControlType_Enum.VariableType, ControlVisibilityType_Enum.Visible, "{InternalName}_var_RightText", true)]

	[ControlDef("Label", ControlType_Enum.VariableType, ControlVisibilityType_Enum.Visible, "TextBlock_var_{InternalName}", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Visible, "IsVisibleSDTVar_{InternalName}", true)]
	[VariableDef("Iterator", VariableVisibilityType_Enum.Visible, "{InternalName}_Iterator", true)]
	[VariableDef("MatchCount", VariableVisibilityType_Enum.Visible, "{InternalName}_MatchCount", true)]
	[VariableDef("K2BDynamicComboValues", VariableVisibilityType_Enum.Visible, "{InternalName}_DynamicComboValues", true)]
	[VariableDef("K2BDynamicComboCategoryValue", VariableVisibilityType_Enum.Visible, "{InternalName}_DynamicComboCategoryValue", true)]
	[VariableDef("K2BDynamicComboValue", VariableVisibilityType_Enum.Visible, "{InternalName}_DynamicComboValue", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Visible, "S_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Visible, "SelectionSummary_{InternalName}", true)]
	[VariableDef("K2BDynamicComboSourceDPItem", VariableVisibilityType_Enum.Visible, "{InternalName}_SourceDPItem", true)]

	[MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.WebPanelCallMethod, MethodVisibilityType_Enum.Visible, "'{InternalName}_SetValues'", true)]
	[MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.External, MethodVisibilityType_Enum.Visible, "&{InternalName}.CreateItem", true)]

	public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator,
								   IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator, IStandardGridDataColumn, IStandardGridColumn
	{
		#region ModalEvent Methods

		// Precondition: the designer part's object must be a WebFormNode and the node must have a
		// ControlInfoNode child, because both are dereferenced without a null check.
		internal void AppendModalConfirmedCode(StringBuilder sb)
		{
			ControlInfoNode CurrentControlInfo;

			WebFormNode webForm = FormDesignerPart.GetObject() as WebFormNode;
			CurrentControlInfo = GetChildByType<ControlInfoNode>();

			// The value type part is resolved only when ValueType is set and is passed as null
			// otherwise; the resolved SetValues method name and Variable control name let the
			// appended code refer to this node's own generated members.
			ControlUtils.AppendModalConfirmedCode(sb,
												  CurrentControlInfo.ControlType,
												  false,
												  webForm.GetPropertyValue<Guid>("ModalEventProgramName"),
												  webForm.GetPropertyValue<byte>("ModalEventReturnValues"),
												  webForm.GetPropertyValue<byte>("ModalWindowOrigin"),
												  CurrentControlInfo.ValueType != null ? Model.GetObjectPart(CurrentControlInfo.ValueType) : null,
												  this.GetNodeDescendent("LanviRaDynamicComboSetValues"),
												  webForm.GetPropertyValue<bool>("ModalWindow"),
												  webForm.GetPropertyValue<bool>("ModalWebComponent"),
												  this.ValueExpression,
												  null,
												  this.GetNodeDescendent("Variable"),
												  this.InternalName);
		}

		// The cancelled path has the same preconditions as the confirmed one, but needs only the
		// modal program, window origin, value type and window kind, not the control type, return
		// values or value expression.
		internal void AppendModalCancelledCode(StringBuilder sb)
		{
			ControlInfoNode CurrentControlInfo;

			WebFormNode webForm = FormDesignerPart.GetObject() as WebFormNode;
			CurrentControlInfo = GetChildByType<ControlInfoNode>();

			ControlUtils.AppendModalCancelledCode(sb,
												  webForm.GetPropertyValue<Guid>("ModalEventProgramName"),
												  webForm.GetPropertyValue<byte>("ModalWindowOrigin"),
												  CurrentControlInfo.ValueType != null ? Model.GetObjectPart(CurrentControlInfo.ValueType) : null,
												  webForm.GetPropertyValue<bool>("ModalWindow"),
												  webForm.GetPropertyValue<bool>("ModalWebComponent"),
												  this.InternalName);
		}

		#endregion

		// Appends in up to two stages into the same builder: first the dynamic setup for a dynamic
		// combobox or toggle, then any setup specific to the control type.
		public void AppendControlInfoInitialization(StringBuilder sb)
		{
			ControlInfoNode ControlInfo;

			// Both control types share one initialization, fed by the value, display, data and
			// category members of the control info.
			if (HasDynamicComboboxLanviRaControlType() || HasToggleLanviRaControlType())
			{
				// This method name comes from the LanviRaDynamicComboSetValues MethodDef. For an
				// InternalName of Price it resolves to 'Price_SetValues'.
				string selectMethodName = (string)GetNodeDescendent("LanviRaDynamicComboSetValues");
				ControlInfoNode CurrentControlInfo = GetChildByType<ControlInfoNode>();

				WebPanelBuilderGenUtils.AppendDynamicControlInitialization(sb,
																		   CurrentControlInfo.ControlType,
																		   selectMethodName,
																		   this.ControlName,
																		   CurrentControlInfo.ValueMember,
																		   CurrentControlInfo.DisplayMember,
																		   CurrentControlInfo.DataProperty,
																		   CurrentControlInfo.CategoryMember);
			}

			// This null check guards only the second stage; the first stage runs only when a
			// helper has already found a ControlInfoNode, since each helper returns false without
			// one.
			ControlInfo = GetChildByType<ControlInfoNode>();

			if (ControlInfo == null)
				return;

			switch (ControlInfo.ControlType)
			{
				// The data provider part is cast with as, so a part that is not a DataProvider is
				// passed as null; an unset data source passes a null name.
				case LanviRaControlType_Enum.Tags:
					WebPanelBuilderGenUtils.AppendControlInfoInitializationWithDP(sb,
																				  GetNodeDescendent("Variable"),
																				  (ControlInfo.DataProvider != null ? Model.GetObjectPart(ControlInfo.DataProvider) : null) as DataProvider,
																				  ControlInfo.DataSource != null ? ControlInfo.DataSource.Name : null);
					break;
				// Cascading comboboxes use the separate lists data provider and data source
				// instead of the main ones.
				case LanviRaControlType_Enum.CascadingCombobox:
					WebPanelBuilderGenUtils.AppendControlInfoInitializationWithDPGetLists(sb,
																						  GetNodeDescendent("Variable"),
																						  (ControlInfo.ListsDataProvider != null ? Model.GetObjectPart(ControlInfo.ListsDataProvider) : null) as DataProvider,
																						  ControlInfo.ListsDataSource != null ? ControlInfo.ListsDataSource.Name : null);
					break;
				// Tree setup needs only the member names for id, parent id, description, image and
				// link, with no data provider.
				case LanviRaControlType_Enum.Tree:
					WebPanelBuilderGenUtils.AppendControlInfoInitialization(sb,
																			GetNodeDescendent("Variable"),
																			ControlInfo.IdMember,
																			ControlInfo.ParentIdMember,
																			ControlInfo.DescriptionMember,
																			ControlInfo.ImageMember,
																			ControlInfo.LinkMember);
					break;
				// The picture controls, and any other type such as DynamicCombobox or Toggle,
				// append nothing in this stage.
				case LanviRaControlType_Enum.PIcturesGallery:
				case LanviRaControlType_Enum.PicturesBrowser:
					break;
				default:
					break;
			}
		}

		// Each control-type helper fetches the child ControlInfoNode again and returns false when
		// there is none.
		private bool HasDynamicComboboxLanviRaControlType()
		{
			ControlInfoNode CurrentControlInfo;

			CurrentControlInfo = GetChildByType<ControlInfoNode>();

			if (CurrentControlInfo == null)
				return false;

			return CurrentControlInfo.ControlType == LanviRaControlType_Enum.DynamicCombobox;
		}

		private bool HasToggleLanviRaControlType()
		{
			ControlInfoNode CurrentControlInfo;

			CurrentControlInfo = GetChildByType<ControlInfoNode>();

			if (CurrentControlInfo == null)
				return false;

			return CurrentControlInfo.ControlType == LanviRaControlType_Enum.Toggle;
		}

		// Same pattern as the two helpers above, testing for the Suggest control type.
		private bool HasSuggestLanviRaControlType()
		{
			ControlInfoNode CurrentControlInfo;

			CurrentControlInfo = GetChildByType<ControlInfoNode>();

			if (CurrentControlInfo == null)
				return false;

			return CurrentControlInfo.ControlType == LanviRaControlType_Enum.Suggest;
		}

		public bool ShouldBeIncludedInForm()
		{
			return true;
		}

		// An unset theme gives an empty string rather than null.
		public string GetDescriptionTheme()
		{
			if (this.DescriptionTheme == null)
				return string.Empty;
			return this.DescriptionTheme.ToString();
		}

		// True whenever the node's theme differs from the default; an unset theme compares as an
		// empty string, so it counts as different unless the default also renders as empty.
		public bool ForceGenerateSeparateDescription
		{
			get { return this.GetDescriptionTheme() != this.GetDefaultDescriptionThemeValue().ToString(); }
		}

		public bool IsVariableControl
		{
			get { return true; }
		}

		public string GetTableContainerControlName()
		{
			return (string)this.GetNodeDescendent("TableContainer");
		}

		#region IGridItem Members

		public string GetLabelControlName()
		{
			return (string)this.GetNodeDescendent("Label");
		}

		public string GetLeftTextControlName()
		{
			return (string)this.GetNodeDescendent("LeftText");
		}

		public string GetRightTextControlName()
		{
			return (string)this.GetNodeDescendent("RightText");
		}

		public string GetLeftTextTheme()
		{
			return this.LeftTextTheme.ToString();
		}

		public string GetRightTextTheme()
		{
			return this.RightTextTheme.ToString();
		}

		public string GetContextualHelpImageControlName()
		{
			return (string)this.GetNodeDescendent("ContextHelpImage");
		}

		// Only records the width; nothing is generated here.
		public void SetLabelWidth(string width)
		{
			this.labelWidth = width;
		}

		#endregion

		#region IGridSDTVariableNode Members

		// Resolves the SDT reference again on each access and caches nothing.
		public SDT SDTObject
		{
			get { return this.GetSDTFromReference(this.SDT); }
		}

		// The looked-up member is cast to SDTItem; DataType and TypeInfo both go through this
		// property, so each repeats the SDT and field lookup.
		public SDTItem Item
		{
			get { return (SDTItem)this.SDTObject.GetItemByFieldSpecifier(this.FieldSpecifier); }
		}

		public eDBType DataType
		{
			get { return this.Item.Type; }
		}

		public ITypedObject TypeInfo
		{
			get { return this.Item; }
		}

		// Inside a grid the expression reads from the current item of the grid's SDT variable,
		// otherwise from this node's own SDT variable; for member denomination M, a grid variable
		// Orders gives "&Orders.CurrentItem.M" and a variable Order gives "&Order.M".
		public string ValueExpression
		{
			get
			{
				SDTItem AuxSDTItem;
				BaseGridNode CurrentBaseGridNode;

				AuxSDTItem = (SDTItem)this.GetSDTFromReference(this.SDT).GetItemByFieldSpecifier(this.FieldSpecifier);

				CurrentBaseGridNode = this.GetBaseGridNodeIfInsideGrid();

				if (CurrentBaseGridNode != null)
					return "&" + CurrentBaseGridNode.GetNodeDescendent("SDTVariable") + ".CurrentItem." + AuxSDTItem.GetSDTMemberDenomination();
				else
					return "&" + this.GetVariableSDT() + "." + AuxSDTItem.GetSDTMemberDenomination();
			}
		}

		// An empty name here, a null aggregation variable and an aggregation of None below mark
		// the column as having no attribute variable and no aggregation.
		public string EffectiveVarAttName
		{
			get { return String.Empty; }
		}

		public string AggregationVariableName
		{
			get { return null; }
		}

		public IncludeAggregation_Enum GetEffectiveIncludeAggregation()
		{
			return IncludeAggregation_Enum.None;
		}

		#endregion

		public string IsVisibleColumnVariableName
		{
			get { return (string)this.GetNodeDescendent("IsVisibleSDTVariable"); }
		}

		public string GridSettingsAttributeContainerControlName
		{
			get { return (string)this.GetNodeDescendent("GridSettingsContainer"); }
		}

		public override int GetHelpPageId()
		{
			return -1;
		}

		#region IGetAvailableConditionalColumnClasses Members

		// Splits the comma-separated setting and trims each entry, so "A, B" yields A and B; an
		// empty setting yields one empty entry.
		public string[] GetAvailableClasses()
		{
			return this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AvailableReadOnlyConditionalClasses.Split(new char[] { ',' }).Select(s => s.Trim()).ToArray();
		}

		#endregion

		#region IMethodsGenerator Members

		// The explicit IMethodsGenerator members add no method body or parameters and keep no user
		// parameters for any declared method.
		string IMethodsGenerator.GetMethod(MethodDefAttribute method)
		{
			return null;
		}

		string IMethodsGenerator.GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		bool IMethodsGenerator.KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		#endregion

		// Together with AttributeBasedOn returning null, marks the column as coming from an SDT
		// member rather than from an attribute.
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

		// Fixed type identifier reported for every column of this node kind.
		public string GetColumnType()
		{
			return "sdtvar";
		}

		#region IGridItem Members

		// Explicit implementation that forwards to the node's own InternalName.
		string IGridItem.InternalName
		{
			get { return this.InternalName; }
		}

		#endregion
	}
}
