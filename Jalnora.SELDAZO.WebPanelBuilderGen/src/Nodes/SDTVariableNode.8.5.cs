/*
 * Describes a form designer node bound to one field of a structured data type, and produces the
 * generated code for that field. The class attributes declare name templates for its controls,
 * variables, icons and methods, and the members below look those names up by key. Each generating
 * method reads the first ControlInfoNode child fresh on every call and writes code into the
 * caller's StringBuilder. The modal and control-info methods cast FormDesignerPart to WebFormNode,
 * and the column members resolve the SDT and its item from SDT and FieldSpecifier on each access,
 * so nothing resolved is cached between calls.
 */
using Artech.Common.Helpers.Structure;
using Jalnora.SELDAZO.Common;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UI;
using Jalnora.SELDAZO.ObjectDesigner.UI.PropertiesPanes;
using LanviRa.Resources;
using System;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.ObjectDesigner.Editor;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.Types;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.Common.Log;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers.Grid;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using LanviRa.Common.BaseFramework;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Generation;
using SELDAZO.Packages.Editors.UI.IconProperty;
using Artech.Core.Controls;
using Artech.Core.Extensions;
using LanviRa.Common.Helpers.Structure;
using Jalnora.SELDAZO.ObjectDesigner.UI.TreeControl;
using Jalnora.SELDAZO.Common.PropertyDefinitions.Enums;
using Jalnora.SELDAZO.ObjectDesigner.Interop.UI.PropertiesPanes;
using Jalnora.SELDAZO.ObjectDesigner.Interop.UI.PropertiesPanes.ProprietaryEditors;
using Jalnora.SELDAZO.ObjectDesigner.PropertySheet.ProprietaryEditors;
using Jalnora.SELDAZO.ObjectDesigner.Interop.UI;
using LanviRa.Utils;
using Artech.Common.UI.Converters;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Artech.Udm.Framework.Core.Designer;
using Jalnora.SELDAZO.ObjectDesigner.Helpers.Extensions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers.Token;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Attributes;
using LanviRa.Common.Nodes.DynamicCombo.Generators;
using Jalnora.SELDAZO.ObjectDesigner.Helpers.OpenEvent;
using Jalnora.SELDAZO.Common.PropertyDefinitions.WEB.TableLayout;
using Jalnora.SELDAZO.WebPanelBuilderGen.Generators.ControlGenerators;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers.DynamicCombos;
using Jalnora.SELDAZO.ObjectDesigner.Generators;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each template replaces {InternalName} with the node's name, so a node named Customer gets a
	// Label control named TextBlock_var_Customer. The first argument is the key that the members
	// below pass to GetVariable, for example "TableContainer" or "ContextHelpImage".
	[ControlDef("ContextHelpImage", ControlType_Enum.Label, ControlVisibilityType_Enum.Internal, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Label, ControlVisibilityType_Enum.Internal, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.Label, ControlVisibilityType_Enum.Internal, "{InternalName}_var_LeftText", true)]
	[ControlDef("RightText", ControlType_Enum.Label, ControlVisibilityType_Enum.Internal, "{InternalName}_var_RightText", true)]
	[ControlDef("TableContainer", ControlType_Enum.Label, ControlVisibilityType_Enum.Internal, "Table_Container_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.Label, ControlVisibilityType_Enum.Internal, "{InternalName}_GridSettingsContainer", true)]
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties="SDT:Field", ImageProperties = "ElementRelativePosition:Visible:Required")]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Label, ControlVisibilityType_Enum.Internal, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Label, ControlVisibilityType_Enum.Internal, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("Label", ControlType_Enum.Label, ControlVisibilityType_Enum.Internal, "TextBlock_var_{InternalName}", true)]
	[IconDef("SDTItemSameRowRequired", "LanviRa.Resources.Icons, SDTItemSameRowRequired", typeof(LanviRa.Resources.Icons))]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Internal, "IsVisibleSDTVar_{InternalName}", true)]
	[IconDef("InvisibleSDTItem", "LanviRa.Resources.Icons, InvisibleSDTItem", typeof(LanviRa.Resources.Icons))]
	[IconDef("SDT", "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons))]
	[IconDef("SDTItemSameRow", "LanviRa.Resources.Icons, SDTItemSameRow", typeof(LanviRa.Resources.Icons))]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.Internal, "GridKey_{InternalName}", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("LanviRaDynamicComboSetValues", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Internal, "'{InternalName}_SetValues'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("LanviRaDynamicComboCreateItem", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Subroutine, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Internal, "&{InternalName}.CreateItem", true)]
	[IconDef("SDTItemRequired", "LanviRa.Resources.Icons, SDTItemRequired", typeof(LanviRa.Resources.Icons))]
	[VariableDef("K2BDynamicComboCategoryValue", VariableVisibilityType_Enum.Internal, "{InternalName}_DynamicComboCategoryValue", true)]
	[ControlDef("Variable", ControlType_Enum.Label, ControlVisibilityType_Enum.Internal, "SDTVar_{InternalName}", true)]
	[VariableDef("K2BDynamicComboSourceDPItem", VariableVisibilityType_Enum.Internal, "{InternalName}_SourceDPItem", true)]
	[VariableDef("MatchCount", VariableVisibilityType_Enum.Internal, "{InternalName}_MatchCount", true)]
	[VariableDef("Iterator", VariableVisibilityType_Enum.Internal, "{InternalName}_Iterator", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Internal, "S_{InternalName}", true)]
	[VariableDef("K2BDynamicComboValues", VariableVisibilityType_Enum.Internal, "{InternalName}_DynamicComboValues", true)]
	[VariableDef("K2BDynamicComboValue", VariableVisibilityType_Enum.Internal, "{InternalName}_DynamicComboValue", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Internal, "SelectionSummary_{InternalName}", true)]
	public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator, IStandardGridDataColumn, IStandardGridColumn
	{
		// FormDesignerPart must be a WebFormNode, because wp is dereferenced with no null check
		// after the as-cast. A missing ControlInfoNode only turns the SDT field argument into null
		// through the null-conditional chain.
		internal void AppendModalConfirmedCode(StringBuilder sb)
		{
			WebFormNode wp = FormDesignerPart as WebFormNode;
			var control = this.GetChildByType<ControlInfoNode>();
			sb.AppendModalConfirmedCode(ControlDefinitionHelper.GetLanviRaControlType(control), false
									  , wp.Get<WebPanelProperties>("ModalEventProgramName")
									  , wp.Get<string>("ModalEventReturnValues")
									  , wp.Get<ModalWindowOrigin>("ModalWindowOrigin")
									  , control?.Get<SDTFieldNode>("SDTField")?.ResolveSDTField()
									  , GetLanviRaDynamicComboObjectEventName("LanviRaDynamicComboSetValues")
									  , wp.Get<ModalWindow>("ModalWindow")
									  , wp.Get<ModalWebComponent>("ModalWebComponent")
									  , ValueExpression
									  , null
									  , GetVariable("Variable")
									  , InternalName);
		}

		// Takes the same modal settings as the confirmed case, but passes no control type, combo
		// event name, value expression or variable, since the cancel snippet is built only from
		// the modal settings, the SDT field and the node name.
		internal void AppendModalCancelledCode(StringBuilder sb)
		{
			WebFormNode wp = FormDesignerPart as WebFormNode;

			var control = this.GetChildByType<ControlInfoNode>();
			sb.AppendModalCanceledCode(wp.Get<WebPanelProperties>("ModalEventProgramName")
									  , wp.Get<ModalWindowOrigin>("ModalWindowOrigin")
									  , control?.Get<SDTFieldNode>("SDTField")?.ResolveSDTField()
									  , wp.Get<ModalWindow>("ModalWindow")
									  , wp.Get<ModalWebComponent>("ModalWebComponent")
									  , InternalName);
		}
		#region ControlInfo

		// Writes up to two independent snippets. One is for dynamic combo or toggle controls, and
		// one is the section wrapper for a run-time selector. ControlType holds one value, so at
		// most one of them is written for a given control.
		public void AppendControlInfoInitialization(StringBuilder sb)
		{
			string toolsDynamicComboSetValues = null, dynamicComboObjectCall = null, cw = null, rows = null, cols = null;
			ControlInfoNode control = this.GetChildByType<ControlInfoNode>();

			// When control is null, the null-conditional skips the ToString call as well, so cols
			// and rows stay null instead of becoming "0".
			cols = control?.Get<int>("Columns").ToString();
			rows = control?.Get<int>("Rows").ToString();
			cw = control?.Get<string>("CssClass");
			dynamicComboObjectCall = control?.Get<string>("DynamicComboObjectCall");

			// Both helpers fetch the ControlInfoNode child again and return false when there is
			// none, so a node with no control info writes nothing here.
			if (HasDynamicComboboxLanviRaControlType() || HasToggleLanviRaControlType())
			{
				toolsDynamicComboSetValues = GetLanviRaDynamicComboObjectEventName("LanviRaDynamicComboSetValues");
				sb.AppendControlInfoInitializationSnippet(ControlDefinitionHelper.GetLanviRaControlType(this.GetChildByType<ControlInfoNode>()), toolsDynamicComboSetValues, ControlName, cw, rows, cols, dynamicComboObjectCall);
			}

			if (control?.ControlType == ControlType_Enum.RunTimeSelector)
			{
				// A missing DataProvider or SDTField reaches FillSectionWrapper as null through
				// the null-conditional resolve calls.
				DataProviderReference dp = control.Get<DataProviderReference>("DataProvider") as DataProviderReference;
				SDTFieldNode sdt = control?.Get<SDTFieldNode>("SDTField");
				sb.FillSectionWrapper(GetVariable("Variable"), dp?.ResolveDataProvider(), sdt?.ResolveSDTField());
			}
		}

		// Returns false when there is no ControlInfoNode child, instead of throwing.
		private bool HasDynamicComboboxLanviRaControlType()
		{
			ControlInfoNode control = this.GetChildByType<ControlInfoNode>();
			return control != null && control.ControlType == ControlType_Enum.DynamicCombobox;
		}

		private bool HasToggleLanviRaControlType()
		{
			ControlInfoNode control = this.GetChildByType<ControlInfoNode>();
			return control != null && control.ControlType == ControlType_Enum.Toggle;
		}

		private bool HasSuggestLanviRaControlType()
		{
			ControlInfoNode control = this.GetChildByType<ControlInfoNode>();
			return control != null && control.ControlType == ControlType_Enum.Suggest;
		}
		#endregion

		#region IWebFormGenerator Members

		// SDT variable nodes are placed in the form unconditionally.
		public bool ShouldBeIncludedInForm()
		{
			return true;
		}
		public string GetDescriptionTheme()
		{
			// A null theme becomes an empty string, so callers always get a class name they can
			// compare as text.
			return (DescriptionTheme == null) ? string.Empty: DescriptionTheme.ToString();
		}
		// Forces a separate description whenever the theme differs from the default. A null
		// DescriptionTheme is read through GetDescriptionTheme, so it compares as an empty class.
		public bool ForceGenerateSeparateDescription
		{
			get { return GetDescriptionTheme() != GetDefaultDescriptionThemeValue().ToString(); }
		}

		#endregion

		#region ICustomizableColumn

		public bool IsVariableControl { get { return true; } }

		public string GetTableContainerControlName()
		{
			return GetVariable("TableContainer");
		}

		public string GetLabelControlName()
		{
			return GetVariable("Label");
		}

		public string GetLeftTextControlName()
		{
			return GetVariable("LeftText");
		}

		public string GetRightTextControlName()
		{
			return GetVariable("RightText");
		}

		public string GetLeftTextTheme()
		{
			return LeftTextTheme.GetTheme();
		}

		public string GetRightTextTheme()
		{
			return RightTextTheme.GetTheme();
		}

		public string GetContextualHelpImageControlName()
		{
			return GetVariable("ContextHelpImage");
		}

		public void SetLabelWidth(string width)
		{
			labelWidth = width;
		}
		#endregion ICustomizableColumn

		#region IStandardGridDataColumn

		// Resolves the SDT from its reference on every read, so later changes to SDT show up
		// without any refresh.
		public SDT SDTObject
		{
			get { return GetSDTFromReference(SDT); }
		}

		public SDTItem Item
		{
			// The explicit cast throws when the element found for FieldSpecifier is not an
			// SDTItem. A null lookup result passes through as null and fails later, in DataType or
			// ValueExpression.
			get { return (SDTItem)SDTObject.Get(FieldSpecifier); }
		}

		public eDBType DataType
		{
			// DataType and TypeInfo both go through Item, so each read repeats the full SDT and
			// field lookup.
			get { return Item.GetAttributeScalarType(); }
		}

		public ITypedObject TypeInfo
		{
			get { return Item as ITypedObject; }
		}

		public string ValueExpression
		{
			get
			{
				// Repeats the lookup Item performs, so this expression fails the same way when
				// FieldSpecifier does not name an SDTItem.
				SDTItem item = (SDTItem)GetSDTFromReference(SDT).Get(FieldSpecifier);

				// Outside a grid, with GetVariableSDT() returning Customer and an item named Id,
				// the result is "&Customer.Id". Inside a grid whose SDTVariable is Lines, it is
				// "&Lines.CurrentItem.Id", which addresses the row currently being processed.
				BaseGridNode gridParent = GetBaseGridNodeIfInsideGrid();
				if (gridParent == null)
					return ("&" + GetVariableSDT() + "." + item.Name);
				else
					return "&" + gridParent.Get("SDTVariable") + ".CurrentItem." + item.Name;
			}
		}

		// An SDT field has no variable-or-attribute name of its own, so the empty string is
		// returned.
		public string EffectiveVarAttName
		{
			get { return string.Empty; }
		}

		// No aggregation variable exists for this column, which fits the fixed ByColumnDefinition
		// value returned below.
		public string AggregationVariableName
		{
			get { return null; }
		}

		#endregion

		#region IGridSDTVariableNode Members

		public IncludeAggregation_Enum GetEffectiveIncludeAggregation()
		{
			return IncludeAggregation_Enum.ByColumnDefinition;
		}

		// Comes from the IsVisibleSDTVariable template, for example IsVisibleSDTVar_Customer for a
		// node named Customer.
		public string IsVisibleColumnVariableName
		{
			get
			{
				return GetVariable("IsVisibleSDTVariable");
			}
		}

		// Resolves through the GridSettingsContainer ControlDef template, giving
		// {InternalName}_GridSettingsContainer.
		public string GridSettingsAttributeContainerControlName
		{
			get
			{
				return GetVariable("GridSettingsContainer");
			}
		}

		#endregion

		public override int GetHelpPageId()
		{
			return -1;
		}

		#region IMethodsGenerator

		// Splits the designer setting on commas and trims each entry. "A, B ,C" gives A, B and C.
		// Empty entries are kept, so "A,,B" yields an empty middle class and an empty setting
		// yields one empty string.
		public string[] GetAvailableClasses()
		{
			return FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AvailableClasses.Split(',').Select(s => s.Trim()).ToArray();
		}

		// These explicit implementations are reachable only through IMethodsGenerator. They supply
		// no method body, no parameters and no request to keep user parameters for any MethodDef
		// declared on the class.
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

		// The column is backed by an SDT field and not by an attribute, so AttributeBasedOn
		// returns null to match.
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
			return InternalName;
		}

		// Fixed tag that identifies this column kind to grid generation code that reads column
		// types.
		public string GetColumnType()
		{
			return "sdtvar";
		}

		// Exposes the node's InternalName to IGridItem callers unchanged, so grid code and the
		// templates above use the same name.
		string IGridItem.InternalName { get { return InternalName; } }
	}
}
