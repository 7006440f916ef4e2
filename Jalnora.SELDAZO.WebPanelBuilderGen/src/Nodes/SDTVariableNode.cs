/*
 * Models one form field bound to a single item of a structured data type or transaction, placed in
 * a web panel designer tree either as a grid column or inside an attributes section. Property
 * values live in the node's property bag, and two switches keyed by property name decide which
 * ones the designer shows and what their defaults are. At generation time the node builds a
 * property dictionary for its context, then turns it into web form or abstract layout markup,
 * variable definitions and generated event, subroutine and initialization code written into
 * StringBuilders. Most decisions depend on an optional ControlInfoNode child and on which grid,
 * attributes section or layout ancestor encloses the node. The item's type is found through a
 * StructureObject that is built from the SDT reference on first use and then cached.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Common.Helpers.Structure;
using LanviRa.Resources;
using System.IO;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.ControlInfoHelpers;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.PropertyDefinitions.Grid;
using Jalnora.SELDAZO.Common.PropertyDefinitions.Pills;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.Pills;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using LanviRa.Utils.PropertiesDefinition;
using static LanviRa.Utils.KBObjectUtils;
using Jalnora.SELDAZO.Common.Helpers;
using DataProvider = Artech.Genexus.Common.Objects.DataProvider;
using LanviRa.Utils;

using DataItemWithPillsHelper = Jalnora.SELDAZO.Common.Helpers.DataItemWithPillsHelper;
using EDBTypeHelper = Jalnora.SELDAZO.Common.Helpers.EDBTypeHelper;
using Jalnora.SELDAZO.ObjectDesigner.Exception;
using MethodType_Enum = Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum;
using MethodVisibilityType_Enum = Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum;
using OutputError = Artech.Common.Diagnostics.OutputError;
using Messages = LanviRa.Resources.Messages;
using WebForm = Artech.Genexus.Common.Helpers.WebForm;
using BasedOnReference = Artech.Genexus.Common.Parts.SDT.BasedOnReference;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// These attributes declare the icons, allowed children and the named methods, variables and
	// controls this node owns. Their name templates contain {InternalName}, so each node gets its
	// own generated names: a node named Price yields the variable GridKey_Price and the control
	// TextBlock_var_Price. The ids in these attributes must match the constants in ControlsId,
	// EventsId and VariablesInternalId, because the code looks names up by those ids through
	// GetControlNameFromId, GetVariableNameFromId and GetEventNameFromId.
	[IconDef("SDT")]
	[IconDef("SDTItemSameRow")]
	[IconDef("InvisibleSDTItem")]
	[IconDef("SDTItemSameRowRequired")]
	[IconDef("SDTItemRequired")]
	[ChildDefinition(typeof(ControlInfoNode), false, true)]
	[ChildDefinition(typeof(PopOverNode), false, true)]
	[MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Internal, "'{InternalName}_SetValues'", true)]
	[MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "&{InternalName}.CreateItem", true)]
	[MethodDef(EventsId.LoadPills, MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Internal, "'{InternalName}_LoadPills'", true, MayBeDefinedByUser = true)]
	[VariableDef(VariablesInternalId.GridKey, VariableVisibilityType_Enum.Internal, "GridKey_{InternalName}", true)]
	[VariableDef(VariablesInternalId.IsVisibleSDTVariable, VariableVisibilityType_Enum.Internal, "IsVisibleSDTVar_{InternalName}", true)]
	[VariableDef(VariablesInternalId.RowSelectionVariable, VariableVisibilityType_Enum.Internal, "S_{InternalName}", true)]
	[VariableDef(VariablesInternalId.SelectionSummaryVariable, VariableVisibilityType_Enum.Internal, "SelectionSummary_{InternalName}", true)]
	[VariableDef(VariablesInternalId.SELDAZODynamicComboValue, VariableVisibilityType_Enum.Internal, "{InternalName}_DynamicComboValue", true)]
	[VariableDef(VariablesInternalId.SELDAZODynamicComboValues, VariableVisibilityType_Enum.Internal, "{InternalName}_DynamicComboValues", true)]
	[VariableDef(VariablesInternalId.SELDAZODynamicComboCategoryValue, VariableVisibilityType_Enum.Internal, "{InternalName}_DynamicComboCategoryValue", true)]
	[VariableDef(VariablesInternalId.SELDAZODynamicComboSourceDPItem, VariableVisibilityType_Enum.Internal, "{InternalName}_SourceDPItem", true)]
	[VariableDef(VariablesInternalId.Iterator, VariableVisibilityType_Enum.Internal, "{InternalName}_Iterator", true)]
	[VariableDef(VariablesInternalId.MatchCount, VariableVisibilityType_Enum.Internal, "{InternalName}_MatchCount", true)]
	[VariableDef("PillColumnVariableName", VariableVisibilityType_Enum.Internal, "PillColumn_{InternalName}", true)]
	[VariableDef("PillVariableName", VariableVisibilityType_Enum.Internal, "Pill_{InternalName}", true)]
	[VariableDef("PillCollectionVariableName", VariableVisibilityType_Enum.Internal, "PillCollection_{InternalName}", true)]
	[ControlDef(ControlsId.Variable, ControlType_Enum.WebControl, ControlVisibilityType_Enum.Internal, "{InternalName}", true, "SDTVar_{InternalName}")]
	[ControlDef(ControlsId.Label, ControlType_Enum.WebControl, ControlVisibilityType_Enum.Internal, "TextBlock_var_{InternalName}", true)]
	[ControlDef(ControlsId.LeftText, ControlType_Enum.WebControl, ControlVisibilityType_Enum.Internal, "{InternalName}_var_LeftText", true)]
	[ControlDef(ControlsId.RightText, ControlType_Enum.WebControl, ControlVisibilityType_Enum.Internal, "{InternalName}_var_RightText", true)]
	[ControlDef(ControlsId.ContextHelpImage, ControlType_Enum.WebControl, ControlVisibilityType_Enum.Internal, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef(ControlsId.RequiredTextBlock, ControlType_Enum.WebControl, ControlVisibilityType_Enum.Internal, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef(ControlsId.TableContainer, ControlType_Enum.WebControl, ControlVisibilityType_Enum.Internal, "Table_Container_{InternalName}", true)]
	[ControlDef(ControlsId.RunTimeSelectorTextBlock, ControlType_Enum.WebControl, ControlVisibilityType_Enum.Internal, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef(ControlsId.ColumnsFilterSection, ControlType_Enum.WebControl, ControlVisibilityType_Enum.Internal, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef(ControlsId.GridSettingsContainer, ControlType_Enum.WebControl, ControlVisibilityType_Enum.Internal, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef(ControlsId.PillsUserControl, ControlType_Enum.WebControl, ControlVisibilityType_Enum.Internal, "{InternalName}_Pills", true)]
	[NodeDefinition("SDTVariable", false, "SDT", CaptionProperties = "Field", ImageProperties="ElementRelativePosition:Visible:Required", ShowInternalNamePropertyAfter = "Field", InternalNameVisible=true, InternalNameDescription="Control Name")]
	public class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator, IVariablesGenerator, IStandardGridDataColumn, IStandardGridColumn, IDataItem, IDataItemWithPills
	{
		// Ids that GetControlNameFromId resolves against the ControlDef attributes on the class.
		// Renaming a value here without also changing the matching attribute breaks the lookup.
		public static class ControlsId
		{
			public const string Variable = "Variable";
			public const string Label = "Label";
			public const string LeftText = "LeftText";
			public const string RightText = "RightText";
			public const string RequiredTextBlock = "RequiredTextBlock";
			public const string TableContainer = "TableContainer";
			public const string RunTimeSelectorTextBlock = "RunTimeSelectorTextBlock";
			public const string ContextHelpImage = "ContextHelpImage";

			public const string ColumnsFilterSection = "ColumnsFilterSection";
			public const string GridSettingsContainer = "GridSettingsContainer";

			public const string PillsUserControl = "PillsUserControl";
		}

		// Ids of the generated methods. They match the MethodDef attributes and the
		// BaseDesignerNodeMethodImplementer attributes on the generator methods further down.
		internal static class EventsId
		{
			public const string LanviRaDynamicComboSetValues = "LanviRaDynamicComboSetValues";
			public const string LanviRaDynamicComboCreateItem = "LanviRaDynamicComboCreateItem";

			public const string LoadPills = "LoadPills";
		}

		// Ids of the internal variables declared by the VariableDef attributes. Only the string
		// values are matched, so GridKey maps to "GridKeySDT" even though the constant has a
		// different name.
		internal static class VariablesInternalId
		{
			public const string IsVisibleSDTVariable = "IsVisibleSDTVariable";
			public const string GridKey = "GridKeySDT";
			public const string RowSelectionVariable = "RowSelectionVariable";
			public const string SelectionSummaryVariable = "SelectionSummaryVariable";

			public const string SELDAZODynamicComboValue = "SELDAZODynamicComboValue";
			public const string SELDAZODynamicComboValues = "SELDAZODynamicComboValues";
			public const string SELDAZODynamicComboCategoryValue = "SELDAZODynamicComboCategoryValue";
			public const string SELDAZODynamicComboSourceDPItem = "SELDAZODynamicComboSourceDPItem";

			public const string Iterator = "Iterator";
			public const string MatchCount = "MatchCount";
		}

		// Cast to int and emitted as GxFormat in the attributes-section properties, so the
		// declaration order sets the values: Text is 0, HTML 1, RawHTML 2 and
		// TextWithMeaningfulSpaces 3. Reordering the members changes the emitted numbers.
		public enum Format_Enum
		{
			Text,
			HTML,
			[System.ComponentModel.Description("Raw HTML")]
			RawHTML,
			[System.ComponentModel.Description("Text With Meaningful Spaces")]
			TextWithMeaningfulSpaces
		}

		// Serves both as the property bag key and as a case label in IsVisibleProperty and
		// GetDefaultValue, which keeps the three uses in step.
		private const string SDTPropertyName = "SDT";
		private const string FieldSpecifierPropertyName = "FieldSpecifier";
		// Cache filled only by the StructureObject getter, and only while SDTObject resolves.
		// Nothing in this class clears it, so the first structure built stays in use for the
		// node's lifetime.
		private StructureObject m_StructureObject = null;

		public SDTVariableNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart)
		{ }

		// Shows the bound item name in the tree once Field is set, and falls back to the base
		// caption before that.
		public override string InternalCaption
		{
			get { return Field != null ? Field : base.InternalCaption; }
		}

		// Grid columns always pass Automatic as the position. Elsewhere the stored
		// ElementRelativePosition is used only while that property is visible for this node, so a
		// hidden position cannot change the icon.
		public override string ImageName
		{
			get { return Parent is GridColumnsNode ? IconHelper.GetIconNameFromPropertiesFromSDTItem(Visible, ElementRelativePositionEnum.Automatic, Required) : IconHelper.GetIconNameFromPropertiesFromSDTItem(Visible, PropertyDefinitions.ElementRelativePositionProperty.IsVisible(this) ? ElementRelativePosition : ElementRelativePositionEnum.Automatic, Required); }
		}

		// Compared against "Top" in GetDefaultDescriptionThemeValue to choose the "_Block"
		// variants of the description classes.
		public string DescriptionLayout
		{
			get { return FieldGenerationHelper.DescriptionLayout(this); }
		}

		#region Properties
		// Always hidden, because IsVisibleProperty returns false for it. Its default comes from
		// GetParentSDTAndLevel, which takes the data type reference from the enclosing grid,
		// attributes section or layout.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("")]
		public KBObjectReference SDT
		{
			get { return GetPropertyValue<KBObjectReference>(SDTPropertyName); }
			set { SetPropertyValue(SDTPropertyName, value); }
		}

		// Item name relative to the enclosing SDT level. It is also used on its own in
		// ValueExpression and in the exception raised by GetVariableSDT.
		[NodePropertyDefinition(Definition = typeof(PropertyDefinitions.FieldProperty))]
		public string Field
		{
			get { return PropertyDefinitions.FieldProperty.Instance.GetValue(Attributes); }
			set { PropertyDefinitions.FieldProperty.Instance.SetValue(Attributes, value); }
		}		

		// The default is the item's own description: the SDT item's Description, or the
		// transaction attribute's Description when the reference is a transaction.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("InternalName:OnParentChange:FieldSpecifier:SDT")]
		public string Description
		{
			get { return GetPropertyValue<string>("Description"); }
			set { SetPropertyValue("Description", value); }
		}

		[NodePropertyDefinition(Definition = typeof(PropertyDefinitions.CalculatedDescriptionProperty))]
		public string CalculatedDescription
		{
			get { return PropertyDefinitions.CalculatedDescriptionProperty.Instance.GetValue(Attributes); }
			set { PropertyDefinitions.CalculatedDescriptionProperty.Instance.SetValue(Attributes, value); }
		}

		// Full item path used for lookups and validation. It is built from the parent level and
		// Field: level "Lines" with Field "Price" gives "Lines.Price", and an empty level gives
		// "Price". It is hidden and read-only.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("SDT:Field")]
		[BaseDesignerNodeVisibleResolver("")]
		[ReadOnly(true)]
		public string FieldSpecifier
		{
			get { return GetPropertyValue<string>(FieldSpecifierPropertyName); }
			set { SetPropertyValue(FieldSpecifierPropertyName, value); }
		}

		// Shown only when the enclosing grid needs a grid key. Together with NeedShowGridKey it
		// makes GetVariables emit a key variable typed like the item.
		[Category("Behaviour")]
		[DefaultValue(false)]
		[Description("Include In Selection Key")]
		[NodePropertyDefinition]
		public bool SelectedKey
		{
			get { return GetPropertyValue<bool>("SelectedKey"); }
			set { SetPropertyValue("SelectedKey", value); }
		}
		#endregion

		// Resolves the stored Description through the model, so the text used in generated titles
		// can differ from the raw property value.
		public string GetDescriptionValue()
		{
			return DynamicDescriptionResolver.GetDescriptionValue(Description , FormDesignerPart.Model);
		}

		#region GridSDTVariableNode methods
		public string GridKeyVariableName
		{
			get { return GetVariableNameFromId(VariablesInternalId.GridKey); }
		}

		// ControlInfoNode may always be added. PopOverNode is offered only while the field is
		// read-only, and InternalValidateData reports an error if a popover remains after Readonly
		// is turned off.
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			yield return typeof(ControlInfoNode);

			if (this.Readonly)
				yield return typeof(PopOverNode);
		}

		// Every check records its errors and clears valid instead of returning early, so one run
		// reports all problems. The relative-position warning is added before the base checks run.
		protected override bool InternalValidateData(OutputMessages output)
		{
			PropertyDefinitions.ElementRelativePositionProperty.WarningInWebFormDefaultsPreviousVersion(this, output);

			bool valid = base.InternalValidateData(output);

			if (GetChildByType<PopOverNode>() != null && !Readonly)
			{
				output.Add(new OutputError(string.Format(Messages.PopOverReadonly, FieldSpecifier), MessageLevel.Error, new FormDesignerPosition(this)));
				valid = false;
			}

			// For an SDT the full path in FieldSpecifier must name an existing item. A level
			// prefix that no longer matches the SDT's structure fails here.
			var sdt = this.SDTObject as Artech.Genexus.Common.Objects.SDT;
			if (sdt != null)
			{
				if (sdt.GetSDTItem(FieldSpecifier) == null)
				{
					output.Add(new OutputError(string.Format(Messages.SDTUsedInVariableDoestNotContainItem, SDT.GetName(Model), FieldSpecifier), MessageLevel.Error, new FormDesignerPosition(this)));
					valid = false;
				}
			}
			else
			{
				// A transaction reference is checked against its attributes by the same
				// FieldSpecifier.
				Artech.Genexus.Common.Objects.Transaction tranDef = this.SDTObject as Artech.Genexus.Common.Objects.Transaction;
				if (tranDef != null)
				{
					if (tranDef.GetAttribute(FieldSpecifier) == null)
					{
						output.Add(new OutputError(string.Format(Messages.SDTUsedInVariableDoestNotContainItem, SDT.GetName(Model), FieldSpecifier), MessageLevel.Error, new FormDesignerPosition(this)));
						valid = false;
					}
				}
				else
				{
					// Also reached when the SDT reference is missing or does not resolve, because
					// SDTObject is then null and both casts fail.
					output.Add(new OutputError(string.Format(Messages.UnableToIdentifySDT, FieldSpecifier), MessageLevel.Error, new FormDesignerPosition(this)));
					valid = false;
				}
			}

			return valid;
		}

		// Returns the same dictionary the grid markup starts from. The theme is computed and
		// thrown away.
		public Dictionary<string, object> GetPropertiesForGridControl()
		{
			Dictionary<string, object> properties;
			string theme;
			GetPropertiesForGridVariable(out properties, out theme);

			return properties;
		}

		// GetBaseGridNodeIfInsideGrid returns a grid only if it lists this node among its
		// GridSDTVariables, so a field nested under a grid without being one of its SDT columns
		// gets no selection variable.
		public bool GenerateRowSelectionVariable
		{
			get
			{
				// Row selection needs a grid that uses new row selection and a field type
				// supported for selection; a field that no longer resolves gets none.
				BaseGridNode grid = GetBaseGridNodeIfInsideGrid();
				var fieldType = StructureObject?.GetFieldType(FieldSpecifier);
				return grid != null &&
					grid.ShouldGenerateNewRowSelection() &&
					fieldType != null && !EDBTypeHelper.IsSelectionUnsupportedDataType(fieldType.Type);
			}
		}

		public string GridRowSelectionVariableName
		{
			get { return GetVariableNameFromId(VariablesInternalId.RowSelectionVariable); }
		}

		public string SelectionSummaryVariableName
		{
			get { return GetVariableNameFromId(VariablesInternalId.SelectionSummaryVariable); }
		}
		#endregion
	 
		#region Variable's Web Properties
		// Defaults to true. Many visibility resolvers depend on it, and when it is false
		// AppendVisibilityInitializationCode emits code that hides the control outside grids.
		[Category("Form")]
		[DefaultValue(true)]
		[NodePropertyDefinition]
		public bool Visible
		{
			get { return GetPropertyValue<bool>("Visible");}
			set { SetPropertyValue("Visible", value); }
		}

		[NodePropertyDefinition(Definition = typeof(PropertyDefinitions.ElementRelativePositionProperty))]
		public ElementRelativePositionEnum ElementRelativePosition
		{
			get { return PropertyDefinitions.ElementRelativePositionProperty.Instance.GetValue(Attributes); }
			set { PropertyDefinitions.ElementRelativePositionProperty.Instance.SetValue(Attributes, value); }
		}

		// GetDefaultValue makes new fields read-only. Read-only status hides the invite message
		// and the required flag, and only read-only fields may keep popovers.
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Category("Form")]
		[NodePropertyDefinition]
		public bool Readonly
		{
			get { return GetPropertyValue<bool>("Readonly"); }
			set { SetPropertyValue("Readonly", value); }
		}

		[Category("Form")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Readonly")]
		public string InviteMessage
		{
			get { return GetPropertyValue<string>("InviteMessage"); }
			set { SetPropertyValue("InviteMessage", value); }
		}

		[BaseDesignerNodeVisibleResolver("OnParentChange:Visible")]
		[Category("Form")]
		[NodePropertyDefinition]
		public string Tooltip
		{
			get { return GetPropertyValue<string>("Tooltip"); }
			set { SetPropertyValue("Tooltip", value); }
		}

		[BaseDesignerNodeVisibleResolver("OnParentChange:Visible")]
		[Category("Form")]
		[NodePropertyDefinition]
		public string LeftText
		{
			get { return GetPropertyValue<string>("LeftText"); }
			set { SetPropertyValue("LeftText", value); }
		}

		[BaseDesignerNodeVisibleResolver("OnParentChange:Visible")]
		[Category("Form")]
		[NodePropertyDefinition]
		public string RightText
		{
			get { return GetPropertyValue<string>("RightText"); }
			set { SetPropertyValue("RightText", value); }
		}

		[BaseDesignerNodeVisibleResolver("Visible:Readonly")]
		[Category("Form")]
		[NodePropertyDefinition]
		public string ContextualHelpValue
		{
			get { return GetPropertyValue<string>("ContextualHelpValue"); }
			set { SetPropertyValue("ContextualHelpValue", value); }
		}

		[Category("Form")]
		[NodePropertyDefinition]
		public Format_Enum Format
		{
			get { return GetPropertyValue<Format_Enum>("Format"); }
			set { SetPropertyValue("Format", value); }
		}

		// Always hidden in the designer. It is emitted as MaxTextNumberLines only when positive
		// and the field is editable, so the default 0 emits nothing.
		[BaseDesignerNodeVisibleResolver("OnParentChange:Readonly")]
		[DefaultValue(0)]
		[Category("Form")]
		[NodePropertyDefinition]
		public int MaxNumbersOfLines
		{
			get { return GetPropertyValue<int>("MaxNumbersOfLines"); }
			set { SetPropertyValue("MaxNumbersOfLines", value); }
		}

		// Shown only for items based on an image domain or attribute. Its default copies
		// Description, and a non-empty value is emitted as "alt".
		[BaseDesignerNodeDefaultValueResolver("Description")]
		[BaseDesignerNodeVisibleResolver("BasedOn")]
		[Category("Form")]
		[NodePropertyDefinition]
		public string AlternateText
		{
			get { return GetPropertyValue<string>("AlternateText"); }
			set { SetPropertyValue("AlternateText", value); }
		}

		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Form")]
		[NodePropertyDefinition]
		public ConditionalThemeClasses ConditionalCellClasses
		{
			get { return GetPropertyValue<ConditionalThemeClasses>("ConditionalCellClasses"); }
			set { SetPropertyValue("ConditionalCellClasses", value); }
		}
		#endregion

		// Report-related members return constants: this node never takes part in reports and has
		// width 0.
		public bool IsUseInReport { get { return false; } }

		public int GetReportWidth()
		{
			return 0;
		}

		public bool IsDefaultReportWidth { get { return false; } }

		public bool IsMultilineReportColumn { get { return false; } }

		public bool IsVisible { get { return Visible; } }

		public void AppendAssignmentValueCode(StringBuilder sb)
		{
		}

		public bool IsVariable { get { return true; } }

		public ITypedObject GetTypeInfo()
		{
			 return TypeInfo;
		}

		// True only when a ControlInfoNode child exists. Otherwise control type queries fall back
		// to the based-on attribute or domain, as IsControlInfo shows.
		public bool HasDefinedControlType { get { return GetChildByType<ControlInfoNode>() != null; } }

		public bool GetHasRunTimeColumnSelection()
		{
			return AllowRuntimeColumnSelection;
		}

		// Always empty, because EffectiveVarAttName returns string.Empty for this node.
		public string FieldName { get { return EffectiveVarAttName; } }

		// Without a ControlInfoNode child this reports Edit, and does not consult the based-on
		// type as IsControlInfo does.
		public LanviRaControlType_Enum DefinedControlType
		{
			get
			{
				ControlInfoNode controlInfoInfo = GetChildByType<ControlInfoNode>();
				return controlInfoInfo != null ? controlInfoInfo.ControlType : LanviRaControlType_Enum.Edit;
			}
		}

		#region Behaviour properties startsAt82
		// Hidden for read-only or invisible fields. When Required is set and the field is
		// editable, captions get " *", the abstract theme gets Attribute_Required and the required
		// text block is generated.
		[Category("Behaviour")]
		[DefaultValue(false)]
		[BaseDesignerNodeVisibleResolver("Visible:Readonly")]
		[NodePropertyDefinition]
		public bool Required
		{
			get { return GetPropertyValue<bool>("Required"); }
			set { SetPropertyValue("Required", value); }
		}

		[Category("Behaviour")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Required")]
		[NodePropertyDefinition]
		[BaseClassType(BaseClassTypesEnum.Literal)]
		public string RequiredSymbol
		{
			get { return GetPropertyValue<string>("RequiredSymbol"); }
			set { SetPropertyValue("RequiredSymbol", value); }
		}

		[Category("Behaviour")]
		[DefaultValue(false)]
		[BaseDesignerNodeVisibleResolver("Readonly")]
		[NodePropertyDefinition]
		public bool ReturnOnClick
		{
			get { return GetPropertyValue<bool>("ReturnOnClick"); }
			set { SetPropertyValue("ReturnOnClick", value); }
		}

		// Defaults to true, but it is shown only for grid columns whose grid allows runtime column
		// selection. NeedsIsVisibleVariable and SelectedByDefault both depend on it.
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Behaviour")]
		[DefaultValue(true)]
		[NodePropertyDefinition]
		public bool AllowRuntimeColumnSelection
		{
			get { return GetPropertyValue<bool>("AllowRuntimeColumnSelection"); }
			set { SetPropertyValue("AllowRuntimeColumnSelection", value); }
		}

		[BaseDesignerNodeVisibleResolver("OnParentChange:AllowRuntimeColumnSelection")]
		[Category("Behaviour")]
		[DefaultValue(true)]
		[NodePropertyDefinition]
		public bool SelectedByDefault
		{
			get { return GetPropertyValue<bool>("SelectedByDefault"); }
			set { SetPropertyValue("SelectedByDefault", value); }
		}

		// The default follows the knowledge base property idUSE_WEB_DATEPICKER. It is shown only
		// for editable fields whose SDT item is based on a date or datetime type.
		[NodePropertyDefinition]
		[Category("Behaviour")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Readonly")]
		public bool DatePicker
		{
			get { return GetPropertyValue<bool>("DatePicker"); }
			set { SetPropertyValue("DatePicker", value); }
		}

		// Emitted as FLAT_DATEPICKER whenever AppendDatePickerProperties does not turn the
		// datepicker off. It is shown only when DatePicker is on and itself visible.
		[NodePropertyDefinition]
		[Category("Behaviour")]
		[DefaultValue(false)]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Readonly:DatePicker")]
		public bool DisplayFlat
		{
			get { return GetPropertyValue<bool>("DisplayFlat"); }
			set { SetPropertyValue("DisplayFlat", value); }
		}
		#endregion

		#region Apparence properties
		// The default depends on placement: grid columns, boxes in grids or multiple selections,
		// and plain sections each get their own class family, chosen in GetDefaultValue.
		[Description("Class")]
		[Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseClassType(BaseClassTypesEnum.Variable | BaseClassTypesEnum.GroupsClasses)]
		[NodePropertyDefinition]
		public ClassType Theme
		{
			get { return GetPropertyValue<ClassType>("Theme"); }
			set { SetPropertyValue("Theme", value); }
		}

		[NodePropertyDefinition]
		[Description("Description Class")]
		[Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Description")]
		[BaseClassType(BaseClassTypesEnum.Literal)]
		public ClassType DescriptionTheme
		{
			get { return GetPropertyValue<ClassType>("DescriptionTheme"); }
			set { SetPropertyValue("DescriptionTheme", value); }
		}

		[NodePropertyDefinition]		
		[Category("Appearance")]
		[Description("Required Symbol Class")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Required")]		
		[BaseClassType(BaseClassTypesEnum.Literal)]
		public ClassType RequiredSymbolTheme
		{
			get { return GetPropertyValue<ClassType>("RequiredSymbolTheme"); }
			set { SetPropertyValue("RequiredSymbolTheme", value); }
		}

		[Category("Appearance")]
		[Description("Left Text Class")]
		[BaseDesignerNodeVisibleResolver("LeftText")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition]
		[BaseClassType(BaseClassTypesEnum.Literal)]
		public ClassType LeftTextTheme
		{
			get { return GetPropertyValue<ClassType>("LeftTextTheme"); }
			set { SetPropertyValue("LeftTextTheme", value); }
		}

		[Category("Appearance")]
		[BaseClassType(BaseClassTypesEnum.Literal)]
		[BaseDesignerNodeVisibleResolver("RightText")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Description("Right Text Class")]
		[NodePropertyDefinition]
		public ClassType RightTextTheme
		{
			get { return GetPropertyValue<ClassType>("RightTextTheme"); }
			set { SetPropertyValue("RightTextTheme", value); }
		}

		[NodePropertyDefinition(Definition = typeof(PropertyDefinitions.AutoResizeProperty))]
		public bool AutoResize
		{
			get { return PropertyDefinitions.AutoResizeProperty.Instance.GetValue(Attributes); }
			set { PropertyDefinitions.AutoResizeProperty.Instance.SetValue(Attributes, value); }
		}

		[NodePropertyDefinition(Definition = typeof(PropertyDefinitions.WidthProperty))]
		public string Width
		{
			get { return PropertyDefinitions.WidthProperty.Instance.GetValue(Attributes); }
			set { PropertyDefinitions.WidthProperty.Instance.SetValue(Attributes, value); }
		}

		[NodePropertyDefinition(Definition = typeof(PropertyDefinitions.HeightProperty))]
		public string Height
		{
			get { return PropertyDefinitions.HeightProperty.Instance.GetValue(Attributes); }
			set { PropertyDefinitions.HeightProperty.Instance.SetValue(Attributes, value); }
		}

		// The responsive flags cascade. Large defaults to true, Medium copies Large and Small
		// copies Medium, so a node left at defaults is shown in large, medium and small.
		// ExtraSmall defaults to true only for the parent's first child. They are shown only for
		// grid columns under the KBControls generator.
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Responsive Design")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition]
		public bool ShowInExtraSmall
		{
			get { return GetPropertyValue<bool>("ShowInExtraSmall"); }
			set { SetPropertyValue("ShowInExtraSmall", value); }
		}

		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Responsive Design")]
		[BaseDesignerNodeDefaultValueResolver("ShowInMedium")]
		[NodePropertyDefinition]
		public bool ShowInSmall
		{
			get { return GetPropertyValue<bool>("ShowInSmall"); }
			set { SetPropertyValue("ShowInSmall", value); }
		}

		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Responsive Design")]
		[BaseDesignerNodeDefaultValueResolver("ShowInLarge")]
		[NodePropertyDefinition]
		public bool ShowInMedium
		{
			get { return GetPropertyValue<bool>("ShowInMedium"); }
			set { SetPropertyValue("ShowInMedium", value); }
		}

		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Responsive Design")]
		[DefaultValue(true)]
		[NodePropertyDefinition]
		public bool ShowInLarge
		{
			get { return GetPropertyValue<bool>("ShowInLarge"); }
			set { SetPropertyValue("ShowInLarge", value); }
		}

		// The pill settings are read by DataItemWithPillsHelper through the IDataItemWithPills
		// members near the end of the class.
		[NodePropertyDefinition(Definition = typeof(PropertyDefinitions.Pills.ConditionalPillsProperty))]
		public ConditionalPills ConditionalPills
		{
			get { return PropertyDefinitions.Pills.ConditionalPillsProperty.Instance.GetValue(Attributes); }
			set { PropertyDefinitions.Pills.ConditionalPillsProperty.Instance.SetValue(Attributes, value); }
		}

		[NodePropertyDefinition(Definition = typeof(PropertyDefinitions.Pills.PillProviderProperty))]
		public KBObjectReference PillProvider
		{
			get { return PropertyDefinitions.Pills.PillProviderProperty.Instance.GetValue(Attributes); }
			set { PropertyDefinitions.Pills.PillProviderProperty.Instance.SetValue(Attributes, value); }
		}

		[NodePropertyDefinition(Definition = typeof(PropertyDefinitions.Pills.PillProviderParametersProperty))]
		public ObjectParametersType PillProviderParameters
		{
			get { return PropertyDefinitions.Pills.PillProviderParametersProperty.Instance.GetValue(Attributes); }
			set { PropertyDefinitions.Pills.PillProviderParametersProperty.Instance.SetValue(Attributes, value); }
		}

		[NodePropertyDefinition(Definition = typeof(PropertyDefinitions.Pills.ShowPillsOnlyProperty))]
		public bool ShowPillsOnly
		{
			get { return PropertyDefinitions.Pills.ShowPillsOnlyProperty.Instance.GetValue(Attributes); }
			set { PropertyDefinitions.Pills.ShowPillsOnlyProperty.Instance.SetValue(Attributes, value); }
		}
		#endregion

		// Answers the designer's visibility query for each property of this node. Some cases read
		// pending values from propertyBag and others read the node's current properties, so a case
		// may see a change only after it is committed. An unknown name throws, so every property
		// whose visibility is resolved here needs a case.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "LeftTextTheme":
					// The side text classes appear only when the field is visible and the matching
					// text is set.
					return this.Visible && !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("LeftText")); 
				case "RightTextTheme":
					return this.Visible && !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("RightText")); 
				case "DescriptionTheme":
					return !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("Description")) && this.Parent.GetType() != typeof(GridColumnsNode);
				case "LeftText":
				case "RightText":
					return this.Visible && this.Parent.GetType() != typeof(GridColumnsNode);
				case "ContextualHelpValue":
					// Reads the key "ReadOnly", whose casing differs from the "Readonly" key read
					// by the other cases.
					return propertyBag.GetPropertyValue<bool>("Visible")  && !propertyBag.GetPropertyValue<bool>("ReadOnly");
				case "Required":
					return this.Visible && !propertyBag.GetPropertyValue<bool>("Readonly");
				case "Tooltip":					
					return propertyBag.GetPropertyValue<bool>("Visible");
				case "RequiredSymbol":
				case "RequiredSymbolTheme":
					// Assumes the root element is a WebFormNode. The symbol settings are hidden
					// under KBControls, whose markup has no separate required text block.
					return (Required && !Readonly && ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.KBControls));
				case FieldSpecifierPropertyName:
				case "MaxNumbersOfLines":
				case SDTPropertyName:
					return false;
				case "InviteMessage":
					return !propertyBag.GetPropertyValue<bool>("Readonly");
				case "ShowInExtraSmall":
				case "ShowInLarge":
				case "ShowInSmall":
				case "ShowInMedium":
					// Responsive flags matter only in grid columns generated with KBControls.
					return Parent is GridColumnsNode && (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.KBControls;
				case "AllowRuntimeColumnSelection":
					// The && stops at the first test when the parent is not a grid column, so the
					// grandparent is cast only when it should be a GridNode.
					return Parent is GridColumnsNode && (Parent.Parent as GridNode).GetAllowRuntimeColumnSelectionValue();
				case "AlternateText":
					var sdtitem = PropertyToSDTITem(propertyBag);
					// The item is read from the pending property bag, so changing SDT or
					// FieldSpecifier in the same edit is taken into account.
					return sdtitem != null && IsImageVariable(sdtitem.BasedOn, FormDesignerPart.Model);
				case "SelectedKey":
					return NeedShowGridKey;
				case "ConditionalCellClasses":
					return  Parent is GridColumnsNode;
				case "SelectedByDefault":
					return Parent is GridColumnsNode && (Parent.Parent as GridNode).GetAllowRuntimeColumnSelectionValue() && AllowRuntimeColumnSelection;
				case "ReturnOnClick":
					return Readonly;
				case "DatePicker":
					var dataItem = PropertyToSDTITem(propertyBag);
					return !Readonly && dataItem != null && IsDateVariable(dataItem.BasedOn, this.Model);
				case "DisplayFlat":
					// Reuses the DatePicker case, so DisplayFlat also disappears when the
					// datepicker itself would be hidden.
					return DatePicker && IsVisibleProperty("DatePicker", propertyBag);
				default:
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
			}
		}

		// True only when this node is one of the enclosing grid's SDT columns and that grid
		// generates a grid key.
		internal bool NeedShowGridKey
		{
			get 
			{ 
				BaseGridNode grid = GetBaseGridNodeIfInsideGrid();
				return grid != null && grid.NeedGenerateGridKey;
			}
		}

		// Supplies the designer's default for one property. The return value tells whether the
		// default should be applied, so false leaves the property unset. Any name not handled
		// throws.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "Readonly":
					value = true;
					return true;
				case "Description":
					value = string.Empty;
					// With no FieldSpecifier the value stays empty and false is returned. A
					// missing item or attribute gives null, which also returns false.
					string fieldSpecifier = properties.GetPropertyValue<string>(FieldSpecifierPropertyName);
					if (fieldSpecifier != null)
					{
						KBObject sdtObject = GetSDTObjectFromReference(properties.GetPropertyValue<KBObjectReference>(SDTPropertyName));
						Artech.Genexus.Common.Objects.SDT sdt = sdtObject as Artech.Genexus.Common.Objects.SDT;
						if (sdt != null)
							value = sdt.GetSDTItem(fieldSpecifier) != null ? sdt.GetSDTItem(fieldSpecifier).Description : null;
						else
						{
							Artech.Genexus.Common.Objects.Transaction tran = sdtObject as Artech.Genexus.Common.Objects.Transaction;
							if (tran != null)
								value = tran.GetAttribute(fieldSpecifier) != null && tran.GetAttribute(fieldSpecifier).Attribute != null ? tran.GetAttribute(fieldSpecifier).Attribute.Description : null;
						}
					}
					return !string.IsNullOrEmpty((string)value);
				case "DescriptionTheme":
					value = GetDefaultDescriptionThemeValue();
					return true;
				case "RightTextTheme":					
					value = (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.KBControls ? 
						new ClassType(FormDesignerPart.Model, "SideLabel") : 
						new ClassType(FormDesignerPart.Model, "TextBlock_RightText");

					// Always true, because both branches construct a new ClassType.
					return value != null;
				case "LeftTextTheme":					
					value = (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.KBControls ? 
						new ClassType(FormDesignerPart.Model, "SideLabel") : 
						new ClassType(FormDesignerPart.Model, "TextBlock_LeftText");

					return value != null;
				case "Theme":
					// Grid columns pick a class from the item type: IMAGE gets
					// Attribute_Image_Grid, and every other type or an unresolved one gets
					// Attribute_Grid.
					if (this.Parent.GetType() == typeof(GridColumnsNode))
					{
						value = StructureObject?.GetFieldType(FieldSpecifier)?.Type == eDBType.IMAGE ? new ClassType(FormDesignerPart.Model, "Attribute_Image_Grid") : new ClassType(FormDesignerPart.Model, "Attribute_Grid");
					}
					else
					{
						AttributesNode attributeNode = GetParent<AttributesNode>();
						// A box inside a grid or multiple selection gets Attribute_Box. Any other
						// section chooses by date type or check-box control.
						if (attributeNode != null && (attributeNode.Parent is BaseGridNode || attributeNode.Parent is MultipleSelectionNode))
						{
							value = new ClassType(FormDesignerPart.Model, "Attribute_Box");
						}
						else
						{
							value = GetDefaultThemeForItem(FormDesignerPart.Model, "Attribute_Trn", "Attribute_TrnDate", "Attribute_TrnDateTime", "CheckBoxAttribute");
						}
					}

					return true;
				case "RequiredSymbolTheme":
					// Both required-symbol defaults come from the designer settings and apply only
					// when the setting is non-null.
					var settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
					value = settings.RequiredSymbolTheme;
					return value != null;
				case "RequiredSymbol":
					settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings >();
					value = settings.RequiredSymbol;
					return value != null;
				case SDTPropertyName:
					// The level is discarded here, and only the reference is kept.
					value = GetParentSDTAndLevel(this, out string _);
					return value != null;
				case FieldSpecifierPropertyName:
					string levelSDT;
					// Joins the parent's level and Field with a dot. Level "Orders.Lines" and
					// Field "Qty" give "Orders.Lines.Qty". An empty level gives just "Qty".
					KBObjectReference sdtRef = GetParentSDTAndLevel(this, out levelSDT);
					if (string.IsNullOrEmpty(levelSDT))
						value = properties.GetPropertyValue<string>("Field");
					else
						value = levelSDT + "." + properties.GetPropertyValue<string>("Field");

					return value != null;
				case "ShowInExtraSmall":
					// Shows the column on extra-small screens by default only when it is the
					// parent's first child.
					value = this.Parent.Children.First() == this;
					return true;
				case "ShowInSmall":
					value = properties.GetPropertyValue<bool>("ShowInMedium");
					return true;
				case "ShowInMedium":
					value = properties.GetPropertyValue<bool>("ShowInLarge");
					return true;
				case "AlternateText":
					value = null;
					var dataItem = PropertyToSDTITem(properties);
					if (dataItem != null && IsImageVariable(dataItem.BasedOn, FormDesignerPart.Model))
					{
						value = properties.GetPropertyValue<string>("Description");
					}
					return value != null;
				case "DatePicker":
					// Any value other than exactly "No", null included, turns the datepicker on.
					if (FormDesignerPart.KBObject.GetPropertyValue<string>("idUSE_WEB_DATEPICKER") == "No")
					{
						value = false;
					}
					else
					{
						value = true;
					}
					return true;
			}
			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
		}

		// Reads SDT and FieldSpecifier from the given bag rather than from the node. It returns
		// null for transactions, unresolved references or a missing specifier, so AlternateText
		// and DatePicker stay hidden in those cases.
		private SDTItem PropertyToSDTITem(IPropertyBag properties)
		{
			Artech.Genexus.Common.Objects.SDT sdt = GetSDTObjectFromReference(properties.GetPropertyValue<KBObjectReference>(SDTPropertyName)) as Artech.Genexus.Common.Objects.SDT;
			if (sdt != null && properties.GetPropertyValue<string>(FieldSpecifierPropertyName) != null)
			{
				return sdt.GetSDTItem(properties.GetPropertyValue<string>(FieldSpecifierPropertyName));
			}

			return null;
		}

		// True only when the item is based on a domain or an attribute whose type is IMAGE. A null
		// reference or any other based-on object gives false.
		private bool IsImageVariable(BasedOnReference basedOnRef, KBModel model)
		{
			if (basedOnRef != null) {
				KBObject basedOn = KBObject.Get(model, basedOnRef.Key);
				if ((basedOn is Artech.Genexus.Common.Objects.Domain && (basedOn as Artech.Genexus.Common.Objects.Domain).Type == eDBType.IMAGE) ||
					(basedOn is Artech.Genexus.Common.Objects.Attribute && (basedOn as Artech.Genexus.Common.Objects.Attribute).Type == eDBType.IMAGE) )
					return true;
			}

			return false;
		}

		// A date or datetime domain is checked first, then an attribute. Any other based-on kind,
		// or none, gives false.
		private bool IsDateVariable(BasedOnReference basedOnRef, KBModel model)
		{
			if (basedOnRef != null)
			{
				KBObject basedOn = KBObject.Get(model, basedOnRef.Key);
				var domain = basedOn as Artech.Genexus.Common.Objects.Domain;
				if (domain != null && IsDateVariable(domain.Type))
				{
					return true;
				}
				var attribute = basedOn as Artech.Genexus.Common.Objects.Attribute;
				return attribute != null && IsDateVariable(attribute.Type);
			}

			return false;
		}

		private bool IsDateVariable(eDBType type)
		{
			return type == eDBType.DATE || type == eDBType.DATETIME;
		}

		// An unresolved type counts as CHARACTER. The date checks come before the control type
		// check, so a DATE item shown as a check box still gets dateTheme. The check box class
		// also applies to a Switch control, from the child ControlInfoNode or the based-on type.
		internal object GetDefaultThemeForItem(KBModel model, string defaultTheme, string dateTheme, string dateTimeTheme, string checkBoxTheme)
		{
			eDBType eDBType = StructureObject?.GetFieldType(FieldSpecifier)?.Type ?? eDBType.CHARACTER;
			if (eDBType == eDBType.DATE)
				return new ClassType(model, dateTheme);
			if (eDBType == eDBType.DATETIME)
				return new ClassType(model, dateTimeTheme);
			if (IsControlInfo(LanviRaControlType_Enum.CheckBox) || IsControlInfo(LanviRaControlType_Enum.Switch))
			{
				return new ClassType(model, checkBoxTheme);
			}
			else {
				return defaultTheme;
			}
		}
		
		// KBControls always gets "Label". Otherwise the class family comes from placement, and a
		// "Top" layout adds "_Block": inside filters with Top this gives
		// TextBlock_FilterDesc_Block, and in a plain section with another layout it gives
		// TextBlock_TrnAttDesc. ForceGenerateSeparateDescription compares the current class
		// against this value.
		private ClassType GetDefaultDescriptionThemeValue()
		{
			if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.KBControls)
				return new ClassType(FormDesignerPart.Model, "Label");
			else if (IsInsideParentType<FiltersNode>())
				return new ClassType(FormDesignerPart.Model, string.Format("TextBlock_FilterDesc{0}", DescriptionLayout == "Top" ? "_Block" : ""));
			
			AttributesNode attributeNode = GetParent<AttributesNode>();
			if (attributeNode != null && (attributeNode.Parent is BaseGridNode || attributeNode.Parent is MultipleSelectionNode))
			{
				return new ClassType(FormDesignerPart.Model, string.Format("TextBlock_BoxTitle{0}", DescriptionLayout == "Top" ? "_Block" : ""));
			}
			else
			{
				return new ClassType(FormDesignerPart.Model, string.Format("TextBlock_TrnAttDesc{0}", DescriptionLayout == "Top" ? "_Block" : ""));
			}
		}

		// Emits the description text block, followed by the required-symbol block only for an
		// editable required field. The label name goes through GetActualControlName, while the
		// required block name is formatted directly from InternalName.
		public string GenerateWebDescription
		{
			get { return WebForm.TextBlock(LanviRa.Utils.ControlNames.GetActualControlName("TextBlock_var_{InternalName}", this.InternalName), DescriptionTheme != null ? DescriptionTheme.ToString() : string.Empty, Description) +( !Readonly && Required ? WebForm.TextBlock(string.Format("TextBlock_var_Required_{0}", this.InternalName), RequiredSymbolTheme != null ? RequiredSymbolTheme.ToString() : string.Empty, RequiredSymbol) : string.Empty); }
		}

		#region Cancel and Accept methods
		// Grid columns produce a single grid variable whose title gets " *" when the field is
		// editable and required, such as "Qty *". Elsewhere the optional left text, the variable
		// and the optional right text are concatenated in that order.
		public string GetWebForm(WebFormPart webFormPart)
		{
			Dictionary<string, object> properties;
			string theme;
			if (Parent is GridColumnsNode)
			{
				GetPropertiesForGridVariable(out properties, out theme);
				AppendWebFormSpecificProperties(properties);

				return WebForm.GridVariable(GetVariableSDT(), theme, string.Format("{0}{1}", Description, !Readonly && Required ? " *" : ""), Visible, null, properties);
			}
			else
			{
				StringBuilder result = new StringBuilder();
				GetPropertiesForAttributesSectionVariable(out properties, out theme);
				AppendWebFormSpecificProperties(properties);
				if (!string.IsNullOrEmpty(LeftText))
					result.Append(WebForm.TextBlock(string.Format("{0}_var_LeftText", InternalName), LeftTextTheme != null ? LeftTextTheme.ToString() : string.Empty, LeftText));
				
				result.Append(WebForm.Variable(GetVariableSDT(), theme, null, properties));
				
				if (!string.IsNullOrEmpty(RightText))
					result.Append(WebForm.TextBlock(string.Format("{0}_var_RightText", InternalName), RightTextTheme != null ? RightTextTheme.ToString() : string.Empty, RightText));
				
				return result.ToString();
			}
		}

		// Runs after the context-specific dictionary is built. Invite message and line limit apply
		// only to editable fields. "title" is added with Add, so no earlier step may already have
		// put a title key in the dictionary.
		private void AppendWebFormSpecificProperties(Dictionary<string, object> properties)
		{
			if (!Readonly && !string.IsNullOrEmpty(InviteMessage))
			{
				properties["inviteMessage"] = WebLayoutHelper.ParseQuotesInText(InviteMessage);
			}
			if (!Readonly && MaxNumbersOfLines > 0)
			{
				properties["MaxTextNumberLines"] = MaxNumbersOfLines;
			}
			if (!string.IsNullOrEmpty(Tooltip))
			{
				properties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));
			}
		}

		// Width and height are emitted only when AutoResize is off, and each only when non-empty.
		// The keys here are GxWidth and GxHeight, while the grid variant uses ColWidth and Height.
		private void GetPropertiesForAttributesSectionVariable(out Dictionary<string, object> properties, out string themeStr)
		{
			properties = new Dictionary<string, object>
				{
					{ "readonly", Readonly },
					{ "AutoResize", AutoResize },
					{ FieldSpecifierPropertyName, FieldSpecifier },
					{ "ControlName", GetControlNameFromId(ControlsId.Variable) }
				};
			if (!AutoResize)
			{
				if (!string.IsNullOrEmpty(Width))
					properties.Add("GxWidth", Width);
				if (!string.IsNullOrEmpty(Height))
					properties.Add("GxHeight", Height);
			}

			properties.Add("GxFormat", (int)Format);

			themeStr = Theme != null ? Theme.ToString() : string.Empty;

			// The ControlInfo child, when present, adds its own properties on top of this
			// dictionary through the helper.
			ControlInfoNode controlInfo = SelectSingleElement("ControlInfo") as ControlInfoNode;
			if (controlInfo != null)
			{
				// A cleared class is passed as an empty string, as in the grid variant.
				Common.ControlInfoHelpers.ControlInfoPropertiesHelper.ControlInfoProperties(controlInfo, properties, themeStr);
			}
		}

		// StructureObject is dereferenced directly here, so the SDT reference must resolve before
		// grid output is built. The specifier stored here is the one StructureObject derives, not
		// the raw FieldSpecifier.
		private void GetPropertiesForGridVariable(out Dictionary<string, object> properties, out string themeStr)
		{
			properties = new Dictionary<string, object>
				{
					{ "ColReadOnly", Readonly },
					{ "ColAutoResize", AutoResize },
					{ FieldSpecifierPropertyName, StructureObject.GetFieldSpecifier(FieldSpecifier) },
					{ "ControlName", GetControlNameFromId(ControlsId.Variable) },
				};
			if (!AutoResize)
			{
				if (!string.IsNullOrEmpty(Width))
					properties.Add("ColWidth", Width);
				if (!string.IsNullOrEmpty(Height))
					properties.Add("Height", Height);
			}
			themeStr = Theme != null ? Theme.ToString() : string.Empty;

			properties.Add("ReturnOnClick", ReturnOnClick);

			ControlInfoNode controlInfo = SelectSingleElement("ControlInfo") as ControlInfoNode;
			if (controlInfo != null)
			{
				Common.ControlInfoHelpers.ControlInfoPropertiesHelper.ControlInfoProperties(controlInfo, properties, themeStr);
			}
		}

		// Grid columns ignore the label position and width. Attributes sections pass them on to
		// WebFormHelper.
		public string GetAbstractWebForm(WebFormPart webFormPart, string labelPosition, string labelWidth)
		{
			if (Parent is GridColumnsNode)
			{
				return GetAbstractWebFormForGrid();
			}
			else
			{
				return GetAbstractWebFormForAttributesSection(labelPosition, labelWidth);
			}
		}

		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			return GetAbstractWebForm(webFormPart, null, null);
		}

		// A required field gets an extra class: theme "Attribute_Trn" becomes "Attribute_Trn
		// Attribute_Required". The caption is the plain Description, without the asterisk used in
		// the grid variants.
		private string GetAbstractWebFormForAttributesSection(string labelPosition, string labelWidth)
		{
			Dictionary<string, object> properties;
			string theme;
			GetPropertiesForAttributesSectionVariable(out properties, out theme);
			AppendAbstractSpecificProperties(properties, labelPosition, labelWidth);
			theme = Required ? theme + " Attribute_Required" : theme;
			string caption = Description;

			return WebLayoutHelper.Variable(GetVariableSDT(), theme, caption, null, properties);
		}

		// The invite message is skipped when it is only whitespace and is stored without quote
		// parsing. Tooltip and alternate text are quote-parsed. The datepicker keys are appended
		// last.
		private void AppendAbstractSpecificProperties(Dictionary<string, object> properties, string labelPosition, string labelWidth)
		{
			if (!Readonly && !string.IsNullOrWhiteSpace(InviteMessage))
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

		// Starts from the grid dictionary, then adds responsive column classes, which depend on
		// whether column filters exist for this column, along with visibility and texts. Here the
		// invite message key is "invitemsg", not "inviteMessage". Any pill auxiliary column is
		// appended after the grid variable markup.
		private string GetAbstractWebFormForGrid()
		{
			Dictionary<string, object> properties;
			string theme;
			GetPropertiesForGridVariable(out properties, out theme);
			properties["ColumnClass"] = string.Join(" ", WebLayoutHelper.GetResponsiveColumnClasses(GetParent<GridNode>().ColumnFiltersExistForColumn(this), false, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge).ToArray());
			properties["ColVisible"] = Visible;
			if (!Readonly && !string.IsNullOrEmpty(InviteMessage))
			{
				properties["invitemsg"] = WebLayoutHelper.ParseQuotesInText(InviteMessage);
			}
			if (!string.IsNullOrEmpty(Tooltip))
			{
				properties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));
			}
			if (!string.IsNullOrEmpty(AlternateText))
			{
				properties["alt"] = WebLayoutHelper.ParseQuotesInText(AlternateText);
			}
			AppendDatePickerProperties(properties);

			StringBuilder sb = new StringBuilder();
			sb.Append(WebLayoutHelper.SimpleGridVariable(GetVariableSDT(), theme, string.Format("{0}{1}", Description, !Readonly && Required ? " *" : ""), null, properties));
			
			DataItemWithPillsHelper.AppendAttributePillStandardGridAuxiliaryColumn(this, sb);

			return sb.ToString();
		}

		// The datepicker is turned off only for date fields whose DatePicker is false. Every other
		// case, including non-date fields, emits FLAT_DATEPICKER. An unresolved type counts as
		// CHARACTER.
		private void AppendDatePickerProperties(Dictionary<string, object> properties)
		{
			eDBType eDBType = StructureObject?.GetFieldType(FieldSpecifier)?.Type ?? eDBType.CHARACTER;
			if (IsDateVariable(eDBType) && !DatePicker)
			{
				properties.Add("USE_DATEPICKER", false);
			}
			else
			{
				properties.Add("FLAT_DATEPICKER", DisplayFlat);
			}
		}

		// Types the given variable like the bound item. StructureObject is dereferenced directly,
		// so the reference must resolve.
		public void DefineVariableBasedOnSDTITem(Variable var)
		{
			Jalnora.SELDAZO.Common.Helpers.EDBTypeHelper.DefineVariable(var, StructureObject.GetFieldType(FieldSpecifier));
		}
		#endregion

		// Control-type variables are added only for dynamic combo, toggle and suggest controls.
		// Pill variables are always unioned in, and the helper decides whether there are any.
		// Union removes duplicate definitions.
		public IEnumerable<VariableDefinition> GetVariables()
		{
			IEnumerable<VariableDefinition> variables = Enumerable.Empty<VariableDefinition>();
			Artech.Genexus.Common.Objects.Domain enumeratedDomain;
			// Only the out domain is used. It is null when the type is not based on an enumerated
			// domain and is passed to the helper as is.
			Jalnora.SELDAZO.Common.Helpers.EDBTypeHelper.IsBasedOnEnumeratedDomain(TypeInfo, out enumeratedDomain);
			if (HasDynamicComboboxLanviRaControlType() || HasToggleLanviRaControlType() || HasSuggestLanviRaControlType())
			{
				variables = variables.Union(Jalnora.SELDAZO.Common.Helpers.LanviRaExtendedControlsHelper.GetExtendedControlValuesVariableDefinitions(Model, GetChildByType<ControlInfoNode>(), 
					VariablesInternalId.SELDAZODynamicComboValue, VariablesInternalId.SELDAZODynamicComboValues, VariablesInternalId.SELDAZODynamicComboCategoryValue, VariablesInternalId.SELDAZODynamicComboSourceDPItem, null, GetChildByType<ControlInfoNode>().DataSourceFrom,
					GetChildByType<ControlInfoNode>().ItemCategory?.GetKBObject(Model)?.Name, enumeratedDomain, (GetChildByType<ControlInfoNode>().DataProvider?.GetKBObject(Model) as DataProvider), VariablesInternalId.MatchCount, VariablesInternalId.Iterator));
			}
			variables = variables.Union(DataItemWithPillsHelper.GetPillDefinitionVariables(this, Model));
			return variables;
		}
		
		// Yields up to four variables lazily, each tied to an internal id so the VariableDef
		// templates name it. Key, selection and summary variables take the item's type, and the
		// visibility flag is BOOLEAN.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			if (this.Visible && this.NeedsIsVisibleVariable())
			{
				Variable isVisibleVariable = new Variable(varPart);
				isVisibleVariable.Type = eDBType.BOOLEAN;
				yield return new FormVariable(isVisibleVariable, VariablesInternalId.IsVisibleSDTVariable);
			}
			
			if (this.SelectedKey && this.NeedShowGridKey)
			{
				Variable key = new Variable(varPart);
				DefineVariableBasedOnSDTITem(key);
				yield return new FormVariable(key, VariablesInternalId.GridKey);
			}
			
			if (this.GenerateRowSelectionVariable)
			{
				Variable rowSelectionVariable = new Variable(varPart);
				DefineVariableBasedOnSDTITem(rowSelectionVariable);
				yield return new FormVariable(rowSelectionVariable, VariablesInternalId.RowSelectionVariable);
			}
			
			// Uses any enclosing BaseGridNode and leaves it to the grid to decide whether this
			// node is part of its selection summary.
			BaseGridNode grid = this.GetParent<BaseGridNode>();
			if (grid != null && grid.ContainsGridItemInSummary(this))
			{
				Variable selectionSummaryVariable = new Variable(varPart);
				DefineVariableBasedOnSDTITem(selectionSummaryVariable);
				yield return new FormVariable(selectionSummaryVariable, VariablesInternalId.SelectionSummaryVariable);
			}
		}

		// An IsVisible flag is needed only when the grid allows runtime column selection, this
		// column allows it too, and the grid generates its settings panel.
		private bool NeedsIsVisibleVariable()
		{
			GridNode grid = GetParent<GridNode>();
			return grid != null && 
					grid.GetAllowRuntimeColumnSelectionValue() && 
					this.AllowRuntimeColumnSelection &&
					grid.ShouldGenerateGridSettings();
		}

		public string GetColumnFiltersSectionControlName()
		{
			return GetControlNameFromId(ControlsId.ColumnsFilterSection);
		}
		
		// Returns null when the node is not one of the nearest grid's SDT variables, even if a
		// grid encloses it.
		public BaseGridNode GetBaseGridNodeIfInsideGrid()
		{
			BaseGridNode grid = GetParent<BaseGridNode>();
			if (grid != null && grid.GridSDTVariables.Contains(this))
			{
				return grid;
			}

			return null;
		}

		// A null reference gives null, and callers treat that as an unresolved SDT.
		public KBObject GetSDTObjectFromReference(KBObjectReference objref)
		{
			if (objref == null)
				return null;
			return objref.GetKBObject(FormDesignerPart.Model);
		}

		// The enclosing SDT node is required. Without one, generation throws a designer exception
		// naming Field.
		public string GetVariableSDT()
		{
			BaseDesignerNode parent = SDTHandlingHelper.GetParentSDTNode(this);
			if (parent == null)
			{
				throw new WebPanelDesignerException(string.Format(Messages.WPDSDTVariableMustBeInSDTGridOrAttributes, Field));
			}
			else
			{
				return GetVariableSDT(parent);
			}
		}

		// Walks up the SDT holders until one owns the variable. A grid answers when it defines its
		// own SDT or has no SDT parent. An attributes section answers with its own variable unless
		// it must reuse its parent's SDT. A layout answers only when it is based on an SDT.
		// Anything else gives an empty name.
		public string GetVariableSDT(BaseDesignerNode baseDesignerNode)
		{
			BaseGridNode gridNode = baseDesignerNode as BaseGridNode;
			if (gridNode != null)
			{
				if (gridNode.GridDefinesSDT() || SDTHandlingHelper.GetParentSDTNode(gridNode) == null)
				{
					return gridNode.SdtOrBcVariableName;
				}
				return GetVariableSDT(SDTHandlingHelper.GetParentSDTNode(baseDesignerNode));
			}

			AttributesNode attributeSection = baseDesignerNode as AttributesNode;
			if (attributeSection != null)
			{
				BaseDesignerNode sdtParent;
				if (SDTHandlingHelper.MustUseParentSDT(attributeSection, attributeSection.BasedOnSDT, out sdtParent))
				{
					return GetVariableSDT(sdtParent);
				}
				if (attributeSection.BasedOnSDT != null)
				{
					return attributeSection.SdtOrBcVariableName;
				}
				else
				{
					return GetVariableSDT(SDTHandlingHelper.GetParentSDTNode(baseDesignerNode));
				}
			}

			LayoutContentNode freeStyleLayout = baseDesignerNode as LayoutContentNode;
			if (freeStyleLayout != null)
			{
				if (freeStyleLayout.BasedOnSDT != null)
				{
					return freeStyleLayout.GetSDTVariableName();
				}
			}

			return string.Empty;
		}

		// Walks up until it meets an ancestor that fixes the data type, and returns that reference
		// with the level path. With no such ancestor up to the root, it returns null and an empty
		// level.
		internal KBObjectReference GetParentSDTAndLevel(BaseDesignerNode node, out string levelSDT)
		{
			if (node.Parent == null)
			{
				levelSDT = string.Empty;
				return null;
			}
			else if (node.Parent is GridColumnsNode)
			{
				// A grid column's grandparent is the grid, which supplies both the reference and
				// the level.
				BaseGridNode grid = node.Parent.Parent as BaseGridNode;
				levelSDT = grid.SdtOrBcLevel;
				return grid.SdtOrBC;
			}
			else if (node.Parent is AttributesNode)
			{
				AttributesNode attributes = node.Parent as AttributesNode;
				if (attributes.BasedOnSDT != null)
				{
					levelSDT = attributes.BasedOnSDTLevel;
					return attributes.BasedOnSDT;
				}
				else if (node.Parent.Parent is FreeStyleSectionNode)
				{
					// Attributes without their own SDT inside a free-style section use the grid
					// three levels up.
					BaseGridNode grid = node.Parent.Parent.Parent as BaseGridNode;
					levelSDT = grid.SdtOrBcLevel;
					return grid.SdtOrBC;
				}
				else if (node.Parent.Parent is LayoutContentNode)
				{
					// A layout with its own SDT gives an empty level. Without one, the grid above
					// the layout supplies both the reference and the level.
					LayoutContentNode layoutContentSection = node.Parent.Parent as LayoutContentNode;
					if (layoutContentSection.BasedOnSDT == null)
					{
						BaseGridNode grid = node.Parent.Parent.Parent as BaseGridNode;
						levelSDT = grid.SdtOrBcLevel;
						return grid.SdtOrBC;
					}
					else
					{
						levelSDT = string.Empty;
						return layoutContentSection.BasedOnSDT;
					}
				}
			}

			// Every case not settled above, including attributes nodes with no SDT source, repeats
			// the search from the parent.
			return GetParentSDTAndLevel(node.Parent, out levelSDT);
		}

		public void AppendLoadEventInitializationCode(BaseGridNode.GridType_Enum grid_type, BaseGridNode gridNode, System.Text.StringBuilder sb)
		{
			// Only contextual help needs load-event code.
			AppendContextualHelpLoadEventInitializationCode(sb);
		}
		
		// Only the Mobile generator attaches contextual help in the load event. It pairs with
		// ContextHelpIsInitializedInLoadEvent to keep the help from being added twice.
		private void AppendContextualHelpLoadEventInitializationCode(System.Text.StringBuilder sb)
		{
			if (!string.IsNullOrEmpty(this.ContextualHelpValue))
			{
				if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Mobile)
				{
					AppendContextHelpUserControlLoadCode(sb);
				}
			}
		}

		// Appends, in order, the visibility, contextual help and control info code. Pill
		// initialization is added here only outside grids.
		internal void AppendInitializationCode(StringBuilder sb)
		{
			AppendVisibilityInitializationCode(sb);

			AppendContextualHelpInitializationCode(sb);

			AppendControlInfoInitialization(sb);

			if (!IsInsideParentType<BaseGridNode>())
			{
				DataItemWithPillsHelper.AppendPillOusideGridInitialization(this, sb);
			}
		}

		// Grid columns are skipped. Under KBControls, either the variable or its table container
		// is hidden, depending on WebFormHelper.ShouldHideItem. Other generators always hide the
		// variable.
		private void AppendVisibilityInitializationCode(StringBuilder sb)
		{
			if (!this.Visible && !(this.Parent is GridColumnsNode))
			{
				if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.KBControls)
				{
					if (WebFormHelper.ShouldHideItem(this))
					{
						sb.AppendLine(this.GetControlNameFromId(ControlsId.Variable) + ".Visible = False");
					}
					else
					{
						sb.AppendLine(this.GetTableContainerControlName() + ".Visible = False");
					}
				}
				else
				{
					sb.AppendLine(this.GetControlNameFromId(ControlsId.Variable) + ".Visible = False");
				}
			}
		}

		// Grid columns and free-style sections get contextual help in the load event, so the
		// normal initialization path skips it for Mobile.
		private bool ContextHelpIsInitializedInLoadEvent()
		{
			return this.IsInsideParentType<GridColumnsNode>() || this.IsInsideParentType<FreeStyleSectionNode>();  
		}

		// Runs only for visible fields with help text. KBControls grid columns get an HTML title
		// that joins the resolved description and a help element. Other KBControls fields set the
		// help image tooltip. ContextualHelpValue is inserted as an expression, not as a quoted
		// literal.
		internal void AppendContextualHelpInitializationCode(StringBuilder sb)
		{
			if (!string.IsNullOrEmpty(this.ContextualHelpValue) && this.Visible)
			{
				WebFormGenerators_Enum formGenerator = (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator;
				if (formGenerator == WebFormGenerators_Enum.KBControls)
				{
					if (this.Parent is GridColumnsNode)
					{
						sb.AppendLine(this.GetControlNameFromId(ControlsId.Variable) + ".TitleFormat = 3");
						sb.AppendLine(this.GetControlNameFromId(ControlsId.Variable) + ".Title = '<div class=\"LanviRaSection_FloatLeft\">" + this.GetDescriptionValue() + "</div><div class=\"SELDAZOContextHelp\" title=\"' + LanviRaEncodeForHtmlAttribute.Udp(" + ContextualHelpValue + ") + '\"/>'");
					}
					else
					{
						sb.AppendLine(this.GetControlNameFromId(ControlsId.ContextHelpImage) + ".TooltipText = " + this.ContextualHelpValue);
					}
				}
				else if(!ContextHelpIsInitializedInLoadEvent() && formGenerator == WebFormGenerators_Enum.Mobile)
				{
					AppendContextHelpUserControlLoadCode(sb);
				}
			}
		}

		// Builds one controls-list item attached to the variable and adds it to the form-wide help
		// list. Dynamic controls and the CombobMobile control get Position "up".
		private void AppendContextHelpUserControlLoadCode(StringBuilder sb)
		{
			var webForm = this.FormDesignerPart.RootElement as WebFormNode;
			var controlsListItem = webForm.GetVariableNameFromId("ContextualHelpControlsListItem");
			sb.AppendLine("&" + controlsListItem + " = new SELDAZOControlsList.ControlsListItem()");
			sb.AppendLine("&" + controlsListItem + ".AttachedControl = " + GetControlNameFromId(ControlsId.Variable) + ".InternalName");
			if (IsDynamicControlInfo || IsControlInfo(LanviRaControlType_Enum.CombobMobile))
				sb.AppendLine("&" + controlsListItem + ".Position = \"up\"");
			sb.AppendLine("&" + controlsListItem + ".Html = " + ContextualHelpValue);
			sb.AppendLine("&" + webForm.GetVariableNameFromId("ContextualHelpControlsList") + ".Add(&" + controlsListItem + ")");
		}

		// A child ControlInfoNode, when present, settles the Edit case by its input type. Without
		// one, the based-on object's InputType must equal 1. AutoComplete and token controls
		// always count.
		internal bool IsDynamicControlInfo
		{
			get
			{
				if (IsControlInfo(LanviRaControlType_Enum.AutoCompleteGeneXus) || IsControlInfo(LanviRaControlType_Enum.MultipleFieldSelectionMobileToken))
				{
					return true;
				}

				if (IsControlInfo(LanviRaControlType_Enum.Edit))
				{
					ControlInfoNode controlInfoNode = GetChildByType<ControlInfoNode>();
					if (controlInfoNode != null)
					{
						return controlInfoNode.InputType == Artech.Genexus.Common.Properties.ATT.InputType_Enum.Descriptions;
					}

					PropertiesObject attBasedOn = StructureObject?.GetBasedOn(FieldSpecifier);
					return attBasedOn != null && attBasedOn.GetPropertyValue<int>("InputType") == 1;
				}

				return false;
			}
		}

		// A ControlInfoNode child takes precedence. Otherwise the based-on attribute's ControlType
		// is compared, then the domain's. With no based-on type, the result is false.
		internal bool IsControlInfo(LanviRaControlType_Enum controlType)
		{
			ControlInfoNode controlInfoNode;
			if ((controlInfoNode = GetChildByType<ControlInfoNode>()) != null)
			{
				return controlInfoNode.ControlType == controlType;
			}

			LanviRa.Utils.KBObjectUtils.TypeDefinition eDBType = StructureObject?.GetFieldType(FieldSpecifier);
			if (eDBType?.AttributeBasedOn != null)
			{
				return eDBType.AttributeBasedOn.GetPropertyValue<int>("ControlType") == (int)controlType;
			}
			else if (eDBType?.DomainBasedOn != null)
			{
				return eDBType.DomainBasedOn.GetPropertyValue<int>("ControlType") == (int)controlType;
			}
			return false;
		}
		
		public bool IsSelectedKey()
		{
			return SelectedKey;
		}

		public string GetContextualHelpValue()
		{
			return ContextualHelpValue;
		}
		#region IGridItem  startsAt400
		// Implemented explicitly so IGridItem reads the base InternalName.
		string IGridItem.InternalName => base.InternalName;

		public string GetName() => this.InternalName;

		// Identifies this column kind as "sdtvar" to grid generation code.
		public string GetColumnType() { return "sdtvar"; }

		#endregion

		#region IMethodsGenerator
		// Returns null when the node has no pills, so no LoadPills subroutine body is generated.
		[BaseDesignerNodeMethodImplementer(EventsId.LoadPills)]
		public string GenerateLoadPillsSubroutine()
		{
			if (!DataItemWithPillsHelper.HasPills(this))
				return null;

			StringBuilder sb = new StringBuilder();
			DataItemWithPillsHelper.AppendPillLoadCollectionSubrutineContents(this, sb, Model);
			return sb.ToString();
		}

		// Generated only for dynamic combo and toggle controls, not for suggest, even though
		// GetVariables also defines combo variables for suggest. The program name passed to the
		// helper is null.
		[BaseDesignerNodeMethodImplementer("LanviRaDynamicComboSetValues")]
		public string GenerateLanviRaDynamicComboSetValuesSubroutine()
		{
			if (HasDynamicComboboxLanviRaControlType() || HasToggleLanviRaControlType())
			{
				ControlInfoNode controlInfoNode = GetChildByType<ControlInfoNode>();
				string extendedControlValuesVariableName = GetVariableNameFromId(VariablesInternalId.SELDAZODynamicComboValues);
				string extendedControlCategoryValueVariableName = GetVariableNameFromId(VariablesInternalId.SELDAZODynamicComboCategoryValue);
				string extendedControlValueVariableName = GetVariableNameFromId(VariablesInternalId.SELDAZODynamicComboValue);
				string extendedControlSourceDPItemVariableName = GetVariableNameFromId(VariablesInternalId.SELDAZODynamicComboSourceDPItem);

				string programName = null;
				string matchCountVariableName = GetVariableNameFromId(VariablesInternalId.MatchCount);
				string iteratorVariableName = GetVariableNameFromId(VariablesInternalId.Iterator);

				StringBuilder sbSetValuesEvent = new StringBuilder();
				LanviRaExtendedControlsHelper.AppendSetValuesSubroutine(sbSetValuesEvent, Model, controlInfoNode.DataSourceFrom, controlInfoNode, extendedControlValuesVariableName, extendedControlCategoryValueVariableName,
					extendedControlValueVariableName, null, extendedControlSourceDPItemVariableName, GetControlNameFromId(ControlsId.Variable), false, TypeInfo, programName, null, matchCountVariableName, iteratorVariableName);

				return sbSetValuesEvent.ToString();
			}
			return null;
		}
		#endregion
		
		// Each class is prefixed with StyleClass: and joined with a space literal: ["A","B"]
		// becomes StyleClass:A + !" " + StyleClass:B. KBControls uses the responsive classes, and
		// other generators use the plain HTML column classes.
		internal void AppendColumnHeaderInitialization(System.Text.StringBuilder sb)
		{
			string controlName = GetControlNameFromId(ControlsId.Variable);
			List<string> listClass;
			if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.KBControls)
			{
				listClass = WebLayoutHelper.GetResponsiveColumnClasses(GetParent<GridNode>().ColumnFiltersExistForColumn(this), false, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
			}
			else
			{
				listClass = WebLayoutHelper.GetHTMLColumnClasses(false);
			}
			string allClass = string.Join(" + !\" \" + ", listClass.Select<string, string>(s => "StyleClass:" + s).ToArray());
			sb.AppendLine(controlName + ".ColumnHeaderClass = " + allClass);
		}

		// Without conditional classes, a single assignment adds rowClass when it is given.
		// Otherwise a Do Case is emitted in which each condition appends its own class to the base
		// classes, and only the Otherwise branch adds rowClass. With conditions X and Y, the
		// output has two Case branches, then Otherwise and EndCase.
		public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
		{
			string sControlName = this.GetControlNameFromId(ControlsId.Variable);

			List<string> classes;
			if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.KBControls)
			{
				classes = WebLayoutHelper.GetResponsiveColumnClasses(GetParent<GridNode>().ColumnFiltersExistForColumn(this), false, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
			}
			else
			{
				classes = WebLayoutHelper.GetHTMLColumnClasses(false);
			}
			string themesColumnClassConcat;
			// The base classes are joined before rowClass is added, so the Case branches never
			// include the row class.
			if (ConditionalCellClasses == null || !ConditionalCellClasses.ConditionalClasses.Any())
			{
				if (!string.IsNullOrEmpty(rowClass))
				{
					classes.Add(rowClass);
				}
				themesColumnClassConcat = string.Join(" + !\" \" + ", classes.Select<string, string>(s => "StyleClass:" + s).ToArray());
				sb.AppendLine(sControlName + ".ColumnClass = " + themesColumnClassConcat);
				return;
			}
			themesColumnClassConcat = string.Join(" + !\" \" + ", classes.Select<string, string>(s => "StyleClass:" + s).ToArray());
			sb.AppendLine("Do Case");
			foreach (ConditionalThemeClass ctc in ConditionalCellClasses.ConditionalClasses)
			{
				sb.AppendLine("Case " + ctc.Condition);
				sb.AppendLine(sControlName + ".ColumnClass = " + themesColumnClassConcat + " + !\" \" + StyleClass:" + ctc.ClassName);
			}
			sb.AppendLine("Otherwise");
			if (!string.IsNullOrEmpty(rowClass))
			{
				classes.Add(rowClass);
			}
			themesColumnClassConcat = string.Join(" + !\" \" + ", classes.Select<string, string>(s => "StyleClass:" + s).ToArray());
			sb.AppendLine(sControlName + ".ColumnClass = " + themesColumnClassConcat);
			sb.AppendLine("EndCase");
		}

		// Emitted only for a dynamic combo whose control info enables adding items. The helper
		// receives the form's shared modal window names and uses this node's InternalName as the
		// origin value.
		[BaseDesignerNodeMethodImplementer("LanviRaDynamicComboCreateItem")]
		public string GenerateLanviRaDynamicComboCreateItemEvent()
		{
			ControlInfoNode controlInfoNode = GetChildByType<ControlInfoNode>();

			var webForm = FormDesignerPart.RootElement as WebFormNode;
			if (HasDynamicComboboxLanviRaControlType() && controlInfoNode != null && Jalnora.SELDAZO.Common.ControlInfoHelpers.ControlInfoPropertiesHelper.GetEnableAddItemEffectiveValue(controlInfoNode))
			{
				StringBuilder sbCreateItemEvent = new StringBuilder();	
				LanviRaExtendedControlsHelper.AppendCreateItemCode(new LanviRaExtendedControlsHelper.CreateItemCodeParameters()
						{
							createItemOriginValue = this.InternalName,
							createItemOriginVariableName = webForm.GetVariableNameFromId("ModalWindowOrigin"),
							modalWindowControlName = webForm.GetControlNameFromId("ModalWindow"),
							modalWebComponentControlName = webForm.GetControlNameFromId("ModalWebComponent"),
							ModalWindowTitle = controlInfoNode.AddItemComponentTitle,
							WebComponent = controlInfoNode.AddItemComponent?.GetKBObject(this.Model),
							WebComponentParameters = controlInfoNode.AddItemParameters?.Data,
							SetAsContextualDefaultForAttribute = controlInfoNode.SetAsContextualDefaultForAttribute,
							ContextualValueExpression = GetControlNameFromId(ControlsId.Variable) + ".Prefix",
						}, sbCreateItemEvent);
				return sbCreateItemEvent.ToString();
			}
			return null;
		}

		// Dereferences the ControlInfoNode child, so the field must have one. The modal window
		// shared by the form is tied back to this node through its InternalName and the SetValues
		// event.
		internal void AppendModalConfirmedCode(StringBuilder sb)
		{			
			WebFormNode webForm = this.FormDesignerPart.RootElement as WebFormNode;

			ControlInfoNode controlInfo = GetChildByType<ControlInfoNode>();
			LanviRaExtendedControlsHelper.AppendModalConfirmedCode(sb, controlInfo.ControlType, false, webForm.GetVariableNameFromId("ModalEventProgramName"), webForm.GetVariableNameFromId("ModalEventReturnValues"),
				webForm.GetVariableNameFromId("ModalWindowOrigin"), controlInfo.AddItemComponent?.GetKBObject(this.Model), GetEventNameFromId(EventsId.LanviRaDynamicComboSetValues),
				 webForm.GetControlNameFromId("ModalWindow"), webForm.GetControlNameFromId("ModalWebComponent"),
				 ValueExpression, null, GetControlNameFromId(ControlsId.Variable), InternalName);
		}

		// Like the confirmed case, it requires the ControlInfoNode child and identifies this node
		// by InternalName.
		internal void AppendModalCancelledCode(StringBuilder sb)
		{
			WebFormNode webForm = this.FormDesignerPart.RootElement as WebFormNode;

			ControlInfoNode controlInfo = GetChildByType<ControlInfoNode>();
			LanviRaExtendedControlsHelper.AppendModalCancelledCode(sb, webForm.GetVariableNameFromId("ModalEventProgramName"), webForm.GetVariableNameFromId("ModalWindowOrigin"), controlInfo.AddItemComponent?.GetKBObject(this.Model),
				webForm.GetControlNameFromId("ModalWindow"), webForm.GetControlNameFromId("ModalWebComponent"), InternalName);
		}
		
		// The shared combo and toggle initialization is written first. A few control types then
		// append their own setup from the control info.
		public void AppendControlInfoInitialization(System.Text.StringBuilder sb)
		{
			if (HasDynamicComboboxLanviRaControlType() || HasToggleLanviRaControlType())
			{
				string eventSetValuesName = GetEventNameFromId(EventsId.LanviRaDynamicComboSetValues);
				string emptyItemText = GetChildByType<ControlInfoNode>().EmptyItemText;
				string noResultsFoundText = GetChildByType<ControlInfoNode>().NoResultsFoundText;
				string addItemCaption = GetChildByType<ControlInfoNode>().AddItemCaption;
				string searchFieldInviteMessage = GetChildByType<ControlInfoNode>().SearchFieldInviteMessage;
				LanviRaExtendedControlsHelper.AppendLanviRaExtendedControlInitialization(sb, GetChildByType<ControlInfoNode>().ControlType,
					eventSetValuesName, GetControlNameFromId(ControlsId.Variable), emptyItemText, noResultsFoundText, addItemCaption, searchFieldInviteMessage);
			}

			ControlInfoNode controlInfo = GetChildByType<ControlInfoNode>();
			// A missing ControlInfoNode gives null, which matches no case, so nothing more is
			// appended.
			switch (controlInfo?.ControlType)
			{				
				case LanviRaControlType_Enum.ImageRegionSelectorLanviRa:
					LanviRaExtendedControlsHelper.AppendImageRegionSelectorInitialization(sb, GetControlNameFromId(ControlsId.Variable), controlInfo.ImageRegionsDefinitionDataprovider?.GetKBObject(Model) as Artech.Genexus.Common.Objects.DataProvider, controlInfo.ImageRegionsDefinitionDataproviderParameters?.Data);
					break;
				case LanviRaControlType_Enum.ColorOptionPickerLanviRa:
					LanviRaExtendedControlsHelper.AppendColorOptionPickerInitialization(sb, GetControlNameFromId(ControlsId.Variable), controlInfo.ColorOptionPickerDataprovider?.GetKBObject(Model) as Artech.Genexus.Common.Objects.DataProvider, controlInfo.ColorOptionPickerDataproviderParameters?.Data);
					break;
				case LanviRaControlType_Enum.NumericSliderLanviRa:
					LanviRaExtendedControlsHelper.AppendNumericSliderInitialization(sb, GetControlNameFromId(ControlsId.Variable),
						controlInfo.NumericControlTypeMinValue, controlInfo.NumericControlTypeMaxValue, controlInfo.NumericControlTypeStep,
						controlInfo.NumericSliderNumberVisible, controlInfo.NumericSliderNumberReadonly);
					break;
				case LanviRaControlType_Enum.SplitDatepickerLanviRa:
					LanviRaExtendedControlsHelper.AppendSplitDatepickerInitialization(sb, GetControlNameFromId(ControlsId.Variable), controlInfo);
					break;
			}
		}

		// The *Id members return the raw VariableDef keys, and the *Name members resolve those
		// keys to the generated names for this instance.
		public string LoadCollectionSubroutineName { get { return GetEventNameFromId(EventsId.LoadPills); } }

		public string UserControlControlName { get { return GetControlNameFromId(ControlsId.PillsUserControl); } }

		public bool IsInStandardGridContext { get { return IsInsideParentType<GridNode>(); } }

		public string PillsColumnVariableName { get { return GetVariableNameFromId("PillColumnVariableName"); } }

		public string PillVariableName { get { return GetVariableNameFromId("PillVariableName"); } }

		public string PillCollectionVariableName { get { return GetVariableNameFromId("PillCollectionVariableName"); } }
		
		public string PillVariableId { get { return "PillVariableName"; } }
		
		public string PillCollectionVariableId { get { return "PillCollectionVariableName"; } }
		
		public string PillColumnVariableId { get { return "PillColumnVariableName"; } }

		// The three control-type helpers give false when there is no ControlInfoNode child. Unlike
		// IsControlInfo, they do not consult the based-on type.
		private bool HasDynamicComboboxLanviRaControlType()
		{
			ControlInfoNode controlInfoNode = GetChildByType<ControlInfoNode>();
			if (controlInfoNode == null)
				return false;
			return controlInfoNode.ControlType == LanviRaControlType_Enum.DynamicComboBoxLanviRa;
		}

		private bool HasToggleLanviRaControlType()
		{
			ControlInfoNode controlInfoNode = GetChildByType<ControlInfoNode>();
			if (controlInfoNode == null)
				return false;
			return controlInfoNode.ControlType == LanviRaControlType_Enum.ToggleLanviRa;
		}

		private bool HasSuggestLanviRaControlType()
		{
			ControlInfoNode controlInfoNode = GetChildByType<ControlInfoNode>();
			if (controlInfoNode == null)
				return false;
			return controlInfoNode.ControlType == LanviRaControlType_Enum.SuggestLanviRa;
		}

		#region IDataItemDefinition
		
		public bool ShouldBeIncludedInForm()
		{
			return true;
		}

		public string GetDescriptionTheme()
		{
			return DescriptionTheme != null ? DescriptionTheme.ToString() : string.Empty;
		}

		// True when the description class differs from the computed default, for example a custom
		// class set where the default is "Label". Both sides are compared as strings.
		public bool ForceGenerateSeparateDescription => GetDescriptionTheme() != GetDefaultDescriptionThemeValue().ToString();

		public bool IsVariableControl => true;

		public string GetTableContainerControlName()
		{
			return GetControlNameFromId(ControlsId.TableContainer);
		}

		public string GetLabelControlName()
		{
			return GetControlNameFromId(ControlsId.Label);
		}

		public string GetLeftTextControlName()
		{
			return GetControlNameFromId(ControlsId.LeftText);
		}

		public string GetRightTextControlName()
		{
			return GetControlNameFromId(ControlsId.RightText);
		}

		public string GetLeftTextTheme()
		{
			return FieldGenerationHelper.GetLeftTextClasses(LeftTextTheme);
		}

		public string GetRightTextTheme()
		{
			return FieldGenerationHelper.GetRightTextClasses(RightTextTheme);
		}

		public string GetContextualHelpImageControlName()
		{
			return GetControlNameFromId(ControlsId.ContextHelpImage);
		}

		public void SetLabelWidth(string width)
		{
		}
		#endregion

		#region ICustomizableColumn
		// Resolves the reference again on every access. StructureObject caches only the first
		// successful result.
		public KBObject SDTObject => GetSDTObjectFromReference(SDT);

		// Builds the structure on first access once the SDT resolves. It stays null while the SDT
		// does not resolve, so later accesses retry.
		private StructureObject StructureObject
		{
			get
			{
				if (SDTObject != null && m_StructureObject == null)
				{
					m_StructureObject = new LanviRa.Utils.KBObjectUtils.StructureObject(SDTObject);
				}

				return m_StructureObject;
			}
		}

		// Dereferences TypeInfo, so it needs a field type that resolves.
		public eDBType DataType => TypeInfo.Type;

		// Null when the type cannot be resolved, as StructureObject is null then. Used by
		// DataType and variable definitions.
		public ITypedObject TypeInfo => StructureObject?.GetFieldType(FieldSpecifier);

		public string DataItemControlName => GetControlNameFromId(ControlsId.Variable);

		// Outside grids this yields "&" + SDT variable + "." + Field. Inside a grid that lists
		// this node it yields "&GridVar.CurrentItem.Field". Both use Field, not the full
		// FieldSpecifier.
		public string ValueExpression
		{
			get
			{
				BaseGridNode grid = GetBaseGridNodeIfInsideGrid();
				if (grid == null)
				{
					return "&" + GetVariableSDT() + "." + Field;
				}

				return "&" + GetBaseGridNodeIfInsideGrid().SdtOrBcVariableName + ".CurrentItem." + Field;
			}
		}

		public string EffectiveVarAttName => string.Empty;

		public string AggregationVariableName => null;

		public string AggregationCollectionVariableName => null;

		public string AggregationRelatedAttribute => null;

		public IncludeAggregation_Enum IncludeAggregation => IncludeAggregation_Enum.NotSet;

		public Artech.Genexus.Common.Objects.Attribute AggregateBy => null;

		// Resolves the name of the flag yielded by GetVariables(VariablesPart) when runtime column
		// selection applies.
		public string IsVisibleColumnVariableName => GetVariableNameFromId(VariablesInternalId.IsVisibleSDTVariable);

		public string GridSettingsAttributeContainerControlName => GetControlNameFromId(ControlsId.GridSettingsContainer);
		#endregion

		// This node returns -1 as its help page id.
		public override int GetHelpPageId()
		{
			return -1;
		}

		// Splits the comma-separated setting and trims each entry: "A, B ,C" gives A, B and C. An
		// empty setting gives one empty entry.
		public string[] GetAvailableClasses()
		{
			return this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AvailableConditionalClasses.Split(new char[] { ',' }).Select<string, string>(s => s.Trim()).ToArray();
		}

		// These explicit members supply no custom method bodies or parameters, so the
		// attribute-implemented methods above provide the generated content.
		string IMethodsGenerator.GetMethod(MethodDefAttribute method) => null;

		string IMethodsGenerator.GetMethodParameters(MethodDefAttribute method) => null;

		bool IMethodsGenerator.KeepUserParameters(MethodDefAttribute method) => false;

		// The node is never treated as based on an attribute, and its based-on key is null.
		public bool IsBasedOnAttribute()
		{
			return false;
		}

		public Artech.Udm.Framework.EntityKey AttributeBasedOn()
		{
			return null;
		}
	}
}
