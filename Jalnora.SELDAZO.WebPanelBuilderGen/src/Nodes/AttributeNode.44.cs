/*
 * Models one knowledge-base attribute placed on a web panel designer form, either in an attributes
 * or filters section or as a column of a grid, and turns it into form markup, form variables and
 * event code lines. Each setting is stored through GetPropertyValue and SetPropertyValue, and the
 * GetDefaultValue and IsVisibleProperty switches supply defaults and property-grid visibility by
 * property name. Most behaviour depends on where the node sits: a GridColumnsNode parent selects
 * the grid path in GetWebForm and GetAbstractWebForm, and grid, filter and order lookups walk up
 * the node tree. GetVariables yields helper variables whose ids match the VariableDef declarations
 * on the class, and the Append methods write event code into a caller-supplied StringBuilder.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Common.Properties;
using Artech.Common.Helpers;
using Artech.Common.Diagnostics;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Helpers;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Report;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The ids named in these ControlDef and VariableDef declarations ("TableContainer", "Label",
	// "GridKey", "AggregationVariable" and so on) are the same strings this class passes to
	// GetControlNameFromId, GetVariableNameFromId and the FormVariable constructor. Each name
	// template embeds {InternalName}, so the generated names follow the node's internal name.
	[ControlDef(ControlName="TableContainer",Type=ControlType_Enum.TextBlock,Visibility=ControlVisibilityType_Enum.Hidden,Container="Table_Container_{InternalName}")]
	[ControlDef(ControlName="ColumnsFilterSection",Type=ControlType_Enum.TextBlock,Visibility=ControlVisibilityType_Enum.Hidden,Container="{InternalName}_ColumnsFilterSection")]
	[ControlDef(ControlName="RightText",Type=ControlType_Enum.TextBlock,Visibility=ControlVisibilityType_Enum.Hidden,Container="{InternalName}_var_RightText")]
	[ControlDef(ControlName="RequiredTextBlock",Type=ControlType_Enum.TextBlock,Visibility=ControlVisibilityType_Enum.Hidden,Container="TextBlock_var_Required_{InternalName}")]
	[ControlDef(ControlName="RunTimeSelectionTextBlock",Type=ControlType_Enum.TextBlock,Visibility=ControlVisibilityType_Enum.Hidden,Container="RunTimeSelection_TextBlock_{InternalName}")]
	[NodeDefinition("Attribute", false, typeof(Icons), InternalNameVisible=true, InternalNameReadonly=true, CaptionProperties="Attribute", ImageProperties="NoSkip: Visible:Required")]
	[ControlDef(ControlName="LeftText",Type=ControlType_Enum.TextBlock,Visibility=ControlVisibilityType_Enum.Hidden,Container="{InternalName}_var_LeftText")]
	[VariableDef(VariableName="AggregationVariable",Visibility=VariableVisibilityType_Enum.Hidden,InternalName="Aggregation_{InternalName}")]
	[VariableDef(VariableName="RowSelectionVariable",Visibility=VariableVisibilityType_Enum.Hidden,InternalName="S_{InternalName}")]
	[VariableDef(VariableName="GridKey",Visibility=VariableVisibilityType_Enum.Hidden,InternalName="GridKey_{InternalName}")]
	[VariableDef(VariableName="IsVisibleVariable",Visibility=VariableVisibilityType_Enum.Hidden,InternalName="IsVisible_{InternalName}")]
	[IconDef(Name="InvisibleAttribute",Value="InvisibleAtt",Type=typeof(Icons))]
	[ControlDef(ControlName="Label",Type=ControlType_Enum.TextBlock,Visibility=ControlVisibilityType_Enum.Hidden,Container="TextBlock_var_{InternalName}")]
	[VariableDef(VariableName="SelectionSummaryVariable",Visibility=VariableVisibilityType_Enum.Hidden,InternalName="SelectionSummary_{InternalName}")]
	[IconDef(Name="NoSkipAttribute",Value="NoSkipAtt",Type=typeof(Icons))]
	public partial class AttributeNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem,
		IGetAvailableConditionalColumnClasses, IGetCommands, IDataItem
	{
		// Reacts only to changes of the Attribute property. It makes the name of the attribute now
		// referenced the candidate internal name and then asks the owning FormDesignerPart to
		// assign a new internal name to this node. Changes to any other property are ignored here.
		public void PropertyValueChangedHandler(object sender, PropertyValueChangedArgs e)
		{
			if (e.Name == "Attribute")
			{
				string previousAttributeName = Attribute.GetName(Model);
				this.CandidateInternalName = previousAttributeName;
				(this.FormDesignerPart as FormDesignerPart).SetNewInternalName(this);
			}
		}

		// Grid columns always pass false for NoSkip. IsVisibleProperty also hides NoSkip for grid
		// columns, so a value stored before the node was moved into a grid cannot change the icon.
		public override string ImageName
		{
			get 
			{
				if (Parent is GridColumnsNode)
				{
					return IconHelper.GetIconNameFromProperties(true, Visible, false, false);
				}
				return IconHelper.GetIconNameFromProperties(true, Visible, NoSkip, false); 
			}
		}

		// Falls back to the base caption while no attribute is selected. Otherwise the caption is
		// the attribute's name in the current model.
		public override string InternalCaption
		{
			get
			{
				if (Attribute == null)
				{
					return base.InternalCaption;
				}
				return Attribute.GetName(Model);
			}
		}

		// Offers nothing outside a grid. Inside one, each command is offered only while the thing
		// it would add is missing. Example: an attribute that already has a detailed-section
		// filter, but no column filter and no title ordering, yields AddOrderFromAttributeCommand
		// and AddColumnFilterFromAttributeCommand. The order command also appears when an order
		// exists but the grid does not order through its user control, because
		// ShouldGenerateOrderOnColumnTitle needs both conditions.
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			if (!this.IsInsideParentType<BaseGridNode>())
			{
				yield break;
			}

			if (!ShouldGenerateOrderOnColumnTitle())
			{
				yield return new AddOrderFromAttributeCommand();
			}

			if (!DetailedSectionFilterExistsForAttribute())
			{
				yield return new AddFilterFromAttributeCommand();
			}

			if (!ColumnFilterExistsForAttribute())
			{
				yield return new AddColumnFilterFromAttributeCommand();
			}
		}
		
		// Resolves the reference against the current model. The result is null when the resolved
		// object is not an Attribute. Attribute must be set, because GetKBObject is called on it
		// directly.
		public Genexus.Common.Objects.Attribute GetAttribute()
		{
			return this.Attribute.GetKBObject(base.Model) as Genexus.Common.Objects.Attribute;
		}

		// The key property of the node. PropertyValueChangedHandler renames the node when it
		// changes, and most defaults, visibility rules and the generated names read it.
		[KBObjectReferenceSettings(typeof(Genexus.Common.Objects.Attribute), AllowNone=false, AllowMissingObject=false)]
		[NodePropertyDefinition(NotNull=true)]
		public KBObjectReference Attribute
		{
			get { return GetPropertyValue<KBObjectReference>("Attribute"); }
			set { SetPropertyValue("Attribute", value); }
		}

		// The default comes from the Description case of GetDefaultValue. That case uses the
		// attribute's own description, or the singular form of the internal name when no attribute
		// is set.
		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("Attribute")]
		public string Description
		{
			get { return GetPropertyValue<string>("Description"); }
			set { SetPropertyValue("Description", value); }
		}

		[DefaultValue(true)]
		[NodePropertyDefinition()]
		[Category("Form")]
		public bool Visible
		{
			get { return GetPropertyValue<bool>("Visible"); }
			set { SetPropertyValue("Visible", value); }
		}

		// IsVisibleProperty hides this setting for grid columns, and ImageName ignores it there.
		[Category("Form")]
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool NoSkip
		{
			get { return GetPropertyValue<bool>("NoSkip"); }
			set { SetPropertyValue("NoSkip", value); }
		}

		// Shown only while Visible is true. When it is not empty, it is emitted as the "title"
		// property after WebLayoutHelper.ParseQuotesInText has processed it.
		[Category("Form")]
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Visible")]
		public string Tooltip
		{
			get { return GetPropertyValue<string>("Tooltip"); }
			set { SetPropertyValue("Tooltip", value); }
		}

		[NodePropertyDefinition()]
		[Category("Form")]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Visible")]
		public string LeftText
		{
			get { return GetPropertyValue<string>("LeftText"); }
			set { SetPropertyValue("LeftText", value); }
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Visible")]
		[Category("Form")]
		public string RightText
		{
			get { return GetPropertyValue<string>("RightText"); }
			set { SetPropertyValue("RightText", value); }
		}

		// Emitted as "GxFormat" using the zero-based position of this value in the array returned
		// by Enum.GetValues, which .NET sorts by underlying value. It is not the enum's numeric
		// value.
		[NodePropertyDefinition()]
		[Category("Form")]
		public Format_Enum Format
		{
			get { return GetPropertyValue<Format_Enum>("Format"); }
			set { SetPropertyValue("Format", value); }
		}

		// Visible and defaulted only for BITMAP attributes, through IsImageAttribute. It is
		// emitted as "alt" only when it is not empty.
		[BaseDesignerNodeVisibleResolver("Attribute")]
		[BaseDesignerNodeDefaultValueResolver("Attribute")]
		[NodePropertyDefinition()]
		[Category("Form")]
		public string AlternateText
		{
			get { return GetPropertyValue<string>("AlternateText"); }
			set { SetPropertyValue("AlternateText", value); }
		}

		// Used only for grid columns, both by IsVisibleProperty and by
		// AppendConditionalCellClassCode. There, each entry becomes a Case branch that adds its
		// class.
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition()]
		[Category("Form")]
		public ConditionalThemeClasses ConditionalCellClasses
		{
			get { return GetPropertyValue<ConditionalThemeClasses>("ConditionalCellClasses"); }
			set { SetPropertyValue("ConditionalCellClasses", value); }
		}

		// Editable only for grid columns whose attribute is NUMERIC.
		// GetEffectiveIncludeAggregation enforces the same rule at generation time, so a stored
		// value outside those conditions has no effect.
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Form")]
		public IncludeAggregation_Enum IncludeAggregation
		{
			get { return GetPropertyValue<IncludeAggregation_Enum>("IncludeAggregation"); }
			set { SetPropertyValue("IncludeAggregation", value); }
		}

		// When true, GetPropertiesForGridAttribute also marks the column read-only with
		// "ColReadOnly".
		[DefaultValue(false)]
		[NodePropertyDefinition()]
		[Category("Behaviour")]
		public bool ReturnOnClick
		{
			get { return GetPropertyValue<bool>("ReturnOnClick"); }
			set { SetPropertyValue("ReturnOnClick", value); }
		}

		// Its default is true only when the attribute matches a primary key attribute at the root
		// level of the grid's base transaction. GetVariables adds a GridKey variable for it only
		// when the grid also needs a grid key.
		[NodePropertyDefinition()]
		[DescriptionAttribute("Include In Selection Key")]
		[BaseDesignerNodeDefaultValueResolver("")]
		[Category("Behaviour")]
		public bool SelectedKey
		{
			get { return GetPropertyValue<bool>("SelectedKey"); }
			set { SetPropertyValue("SelectedKey", value); }
		}

		// Visible only when the owning grid allows runtime column selection too. SelectedByDefault
		// requires both flags.
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Behaviour")]
		[DefaultValue(true)]
		public bool AllowRuntimeColumnSelection
		{
			get { return GetPropertyValue<bool>("AllowRuntimeColumnSelection"); }
			set { SetPropertyValue("AllowRuntimeColumnSelection", value); }
		}

		[NodePropertyDefinition()]
		[Category("Behaviour")]
		[BaseDesignerNodeVisibleResolver("OnParentChange:AllowRuntimeColumnSelection")]
		[DefaultValue(true)]
		public bool SelectedByDefault
		{
			get { return GetPropertyValue<bool>("SelectedByDefault"); }
			set { SetPropertyValue("SelectedByDefault", value); }
		}

		[NodePropertyDefinition()]
		[Category("Behaviour")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue(true)]
		public bool UseInExport
		{
			get { return GetPropertyValue<bool>("UseInExport"); }
			set { SetPropertyValue("UseInExport", value); }
		}
		
		// Read through GetClassType. The default comes from the Theme case of GetDefaultValue,
		// which depends on where the node sits.
		[BaseClassType(BaseClassTypesEnum.THEME)]
		[NodePropertyDefinition()]
		[Category("Appearance")]
		[DescriptionAttribute("Class")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public ClassType Theme
		{
			get { return (ClassType)GetClassType(this, "Theme"); }
			set { SetPropertyValue("Theme", value); }
		}

		[Category("Appearance")]
		[BaseClassType(BaseClassTypesEnum.LABEL)]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition()]
		[DescriptionAttribute("Description Class")]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Description")]
		public ClassType DescriptionTheme
		{
			get { return (ClassType)GetClassType(this, "DescriptionTheme"); }
			set { SetPropertyValue("DescriptionTheme", value); }
		}

		[DefaultValue(ATT.Display_Enum.EDIT)]
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Attribute")]
		[Category("Appearance")]
		public ATT.Display_Enum Display
		{
			get { return GetPropertyValue<ATT.Display_Enum>("Display"); }
			set { SetPropertyValue("Display", value); }
		}

		// A null class is replaced with an empty-named ClassType, so GetLeftTextTheme and the
		// generators always receive an object.
		[BaseClassType(BaseClassTypesEnum.LABEL)]
		[DescriptionAttribute("Left Text Class")]
		[BaseDesignerNodeVisibleResolver("LeftText")]
		[NodePropertyDefinition()]
		[Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public ClassType LeftTextTheme
		{
			get
			{
				ClassType classType = (ClassType)GetClassType(this, "LeftTextTheme");
				return classType == null ? new ClassType(Model, "") : classType;
			}
			set
			{
				SetPropertyValue("LeftTextTheme", value);
			}
		}

		// Same null replacement as LeftTextTheme.
		[BaseDesignerNodeVisibleResolver("RightText")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseClassType(BaseClassTypesEnum.LABEL)]
		[NodePropertyDefinition()]
		[DescriptionAttribute("Right Text Class")]
		[Category("Appearance")]
		public ClassType RightTextTheme
		{
			get
			{
				ClassType classType = (ClassType)GetClassType(this, "RightTextTheme");
				return classType == null ? new ClassType(Model, "") : classType;
			}
			set
			{
				SetPropertyValue("RightTextTheme", value);
			}
		}

		// The default is copied from the knowledge-base attribute's own AutoResize property. While
		// it is true, Width and Height are hidden and are not emitted.
		[Category("Appearance")]
		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("Attribute")]
		public bool AutoResize
		{
			get { return GetPropertyValue<bool>("AutoResize"); }
			set { SetPropertyValue("AutoResize", value); }
		}

		// Validated by MeasureValidResolver. The default is the attribute's GxWidth or GxHeight,
		// except for grid columns, which default to an empty string.
		[NodePropertyDefinition(ValidResolverType = typeof(Jalnora.Genexus.Common.Resolvers.MeasureValidResolver))]
		[Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("BasedOn")]
		[BaseDesignerNodeVisibleResolver("AutoResize")]
		public string Width
		{
			get { return GetPropertyValue<string>("Width"); }
			set { SetPropertyValue("Width", value); }
		}

		[NodePropertyDefinition(ValidResolverType = typeof(Jalnora.Genexus.Common.Resolvers.MeasureValidResolver))]
		[BaseDesignerNodeVisibleResolver("AutoResize")]
		[BaseDesignerNodeDefaultValueResolver("BasedOn")]
		[Category("Appearance")]
		public string Height
		{
			get { return GetPropertyValue<string>("Height"); }
			set { SetPropertyValue("Height", value); }
		}

		// Visible only for grid columns under the Abstract generator. The default comes from
		// GetDefaultValue, which favours description attributes of the grid's base transaction, or
		// else the first child of the parent.
		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Category("Responsive Design")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool ShowInExtraSmall
		{
			get { return GetPropertyValue<bool>("ShowInExtraSmall"); }
			set { SetPropertyValue("ShowInExtraSmall", value); }
		}

		// The defaults form a chain: Small defaults to Medium, and Medium defaults to Large, which
		// defaults to true. Example: setting only ShowInLarge to false makes unset Medium and
		// Small default to false too, while ExtraSmall is resolved separately.
		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("ShowInMedium")]
		[Category("Responsive Design")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool ShowInSmall
		{
			get { return GetPropertyValue<bool>("ShowInSmall"); }
			set { SetPropertyValue("ShowInSmall", value); }
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("ShowInLarge")]
		[Category("Responsive Design")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool ShowInMedium
		{
			get { return GetPropertyValue<bool>("ShowInMedium"); }
			set { SetPropertyValue("ShowInMedium", value); }
		}

		[NodePropertyDefinition()]
		[Category("Responsive Design")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue(true)]
		public bool ShowInLarge
		{
			get { return GetPropertyValue<bool>("ShowInLarge"); }
			set { SetPropertyValue("ShowInLarge", value); }
		}

		// Rejects an attribute that is a column of the grid directly under a
		// MultipleSelectionNode. It reports one error positioned at this node and fails
		// validation.
		protected override bool InternalValidateData(OutputMessages output)
		{
			if (IsMultirowGridData)
			{
				output.Add(new Jalnora.Common.Diagnostics.OutputError(Messages.MultirowGridsCannotHaveAttributes, MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}

			return true;
		}

		// Returns true with a value for each property it can default. It returns false for no
		// default, which happens for Theme on a grid column with no attribute and for
		// AlternateText on a non-image attribute. Sibling values are read from the supplied
		// property bag. Property names without a case throw WebPanelDesignerException.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				// The root element is expected to be a WebFormNode. Every generator other than
				// Abstract gets "TextBlock_LeftText", and Abstract gets "SideLabel".
				case "LeftTextTheme":
					if (((this.FormDesignerPart as FormDesignerPart).RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Abstract)
					{
						value = new ClassType(Model, "TextBlock_LeftText");
						return true;
					}

					value = new ClassType(Model, "SideLabel");
					return true;
				case "RightTextTheme":
					if (((this.FormDesignerPart as FormDesignerPart).RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Abstract)
					{
						value = new ClassType(Model, "TextBlock_RightText");
						return true;
					}

					value = new ClassType(Model, "SideLabel");
					return true;
				case "DescriptionTheme":
					value = this.GetDescriptionThemeDefaultValue();
					return true;

				// With no attribute, the description is the singular form of the internal name.
				// Otherwise DescriptionHelper builds it from the attribute, and its last argument
				// is true for any placement other than a grid column.
				case "Description":
					if (properties.GetPropertyValue<KBObjectReference>("Attribute") == null)
					{
						value = Jalnora.Common.Helpers.Language.Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
						return true;
					}
					Genexus.Common.Objects.Attribute descriptionAttribute = this.GetAttribute();
					value = DescriptionHelper.GetSingleAttributeDescription((this.FormDesignerPart as FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>(), descriptionAttribute, this.Parent.GetType() != typeof(GridColumnsNode));
					return true;

				// The checks run in a fixed order and the first match wins: grid column, then
				// anywhere inside a FiltersNode, then an AttributesNode owned by a grid or
				// multiple selection, and finally "Attribute_Trn". Example: an attribute in a
				// plain transaction-style section falls through to "Attribute_Trn".
				case "Theme":
					value = null;
					if (this.Parent.GetType() == typeof(GridColumnsNode))
					{
						if (properties.GetPropertyValue<KBObjectReference>("Attribute") == null)
						{
							return false;
						}
						// BITMAP columns get "Attribute_Image_Grid"; all other types get
						// "Attribute_Grid".
						if (this.GetAttribute().Type == eDBType.BITMAP)
						{
							value = new ClassType(Model, "Attribute_Image_Grid");
						}
						else
						{
							value = new ClassType(Model, "Attribute_Grid");
						}
						return true;
					}
					if (this.IsInsideParentType<FiltersNode>())
					{
						value = new ClassType(Model, "Attribute_Filter");
						return true;
					}
					AttributesNode attrParent = this.GetParent<AttributesNode>();
					if (attrParent != null && (attrParent.Parent is BaseGridNode || attrParent.Parent is MultipleSelectionNode))
					{
						value = new ClassType(Model, "Attribute_Box");
						return true;
					}
					value = new ClassType(Model, "Attribute_Trn");
					return true;

				case "AlternateText":
					value = null;
					if (this.IsImageAttribute(properties.GetPropertyValue<KBObjectReference>("attribute"), Model))
					{
						value = properties.GetPropertyValue<string>("description");
					}
					return value != null;

				// Defaults to false. It becomes true only when this node is one of the grid's own
				// attributes, the grid has a base transaction, and a root-level primary key
				// attribute has the same name. Example: a column for the key attribute "Id" of the
				// base transaction yields true.
				case "SelectedKey":
					value = false;
					BaseGridNode grid = this.GetParent<BaseGridNode>();
					if (grid != null && grid.GridAttributes.Contains(this) && grid.BaseTrn != null)
					{
						Transaction baseTransaction = grid.BaseTrn.GetKBObject(Model) as Transaction;
						if (baseTransaction.Structure.Root.PrimaryKey.Find(trnAtt => trnAtt.Name == (this.Attribute.GetKBObject(Model) as Genexus.Common.Objects.Attribute).Name) != null)
						{
							value = true;
						}
					}
					return true;

				// Without an attribute, auto resize defaults to true, so Width and Height start
				// hidden.
				case "AutoResize":
					if (properties.GetPropertyValue<KBObjectReference>("Attribute") == null)
					{
						value = true;
						return true;
					}
					value = ((PropertiesObject)this.GetAttribute()).GetPropertyValue<bool>("AutoResize");
					return true;

				// Reads "GxWidth" or "GxHeight" from the attribute, depending on which property is
				// requested. Grid columns and nodes without a resolvable attribute still return
				// true, with an empty string as the value.
				case "Width":
				case "Height":
					if (properties.GetPropertyValue<KBObjectReference>("Attribute") != null)
					{
						Genexus.Common.Objects.Attribute attribute = this.GetAttribute();
						if (attribute != null && !(this.Parent is GridColumnsNode))
						{
							value = attribute.GetPropertyValue<string>(propertyName.Equals("Width") ? "GxWidth" : "GxHeight");
							return true;
						}
					}
					value = string.Empty;
					return true;

				// With a base transaction, the column shows on extra small screens only if its
				// matching transaction attribute is a description attribute. Without one, it shows
				// only when it is the first child of its parent. Example: the third column of a
				// grid with no base transaction defaults to false.
				case "ShowInExtraSmall":
					BaseGridNode parentGrid = this.GetParentBaseGridNode();
					if (parentGrid != null && parentGrid.BaseTrn != null)
					{
						IEnumerable<TransactionAttribute> trnAttributes = (parentGrid.BaseTrn.GetKBObject(Model) as Transaction).Structure.GetAttributes()
							.Where(tAtt => tAtt.Name == this.Attribute.GetName(Model));
						value = trnAttributes != null && trnAttributes.Count() > 0 && trnAttributes.First().IsDescriptionAttribute;
						return true;
					}
					value = object.ReferenceEquals(((IEnumerable<BaseDesignerNode>)((BaseDesignerNode)this.Parent).Children).First(), this);
					return true;

				case "ShowInSmall":
					value = properties.GetPropertyValue<bool>("ShowInMedium");
					return true;

				case "ShowInMedium":
					value = properties.GetPropertyValue<bool>("ShowInLarge");
					return true;

				default:
					throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}
		}

		// Abstract forms always use "Label". The other branches add "_Block" when
		// DescriptionLayout is "Top". Example: a filter attribute under a Top layout gets
		// "TextBlock_FilterDesc_Block", and one under a Left layout gets "TextBlock_FilterDesc".
		// ForceGenerateSeparateDescription compares against this value.
		private ClassType GetDescriptionThemeDefaultValue()
		{
			AttributesNode attrParent;

			if (((this.FormDesignerPart as FormDesignerPart).RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Abstract)
			{
				return new ClassType(Model, "Label");
			}
			else if (this.IsInsideParentType<FiltersNode>())
			{
				return new ClassType(Model, String.Format("TextBlock_FilterDesc{0}", DescriptionLayout == "Top" ? "_Block" : ""));
			}

			attrParent = this.GetParent<AttributesNode>();

			if (attrParent != null && (attrParent.Parent is BaseGridNode || attrParent.Parent is MultipleSelectionNode))
			{
				return new ClassType(Model, String.Format("TextBlock_BoxTitle{0}", DescriptionLayout == "Top" ? "_Block" : ""));
			}

			return new ClassType(Model, String.Format("TextBlock_TrnAttDesc{0}", DescriptionLayout == "Top" ? "_Block" : ""));
		}

		// Walks up the Parent chain one level at a time and returns the nearest BaseGridNode, or
		// null at the top. Every ancestor is cast to BaseDesignerNode as it goes.
		private BaseGridNode GetParentBaseGridNode()
		{
			BaseDesignerNode parent = (BaseDesignerNode)this.Parent;

			while (parent != null)
			{
				if (parent is BaseGridNode)
				{
					return (BaseGridNode)parent;
				}
				parent = (BaseDesignerNode)parent.Parent;
			}
			return null;
		}
		
		// Answers whether a property is shown in the designer, based on the node's placement and
		// the values in the supplied property bag. Property names without a case throw
		// WebPanelDesignerException.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "LeftText":
				case "RightText":
					return Visible && this.Parent.GetType() != typeof(GridColumnsNode);

				case "DescriptionTheme":
					return !String.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("Description")) && this.Parent.GetType() != typeof(GridColumnsNode);

				case "NoSkip":
					return this.Parent.GetType() != typeof(GridColumnsNode);

				// Display applies only to BINARY attributes. This matches the PROP_BLOB_DISPLAY
				// entry that both property builders add.
				case "Display":
					{
						KBObjectReference attribute = this.Attribute;
						Genexus.Common.Objects.Attribute att = attribute != null ? attribute.GetKBObject(this.Model) as Genexus.Common.Objects.Attribute : null;
						return att != null && att.Type == eDBType.BINARY;
					}

				case "Width":
				case "Height":
					return !propertyBag.GetPropertyValue<bool>("AutoResize");

				case "LeftTextTheme":
					return Visible && !String.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("LeftText")) && this.Parent.GetType() != typeof(GridColumnsNode);

				case "RightTextTheme":
					return Visible && !String.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("RightText")) && this.Parent.GetType() != typeof(GridColumnsNode);

				// Requires a grid column whose attribute resolves to NUMERIC, the same test
				// GetEffectiveIncludeAggregation uses.
				case "IncludeAggregation":
					if (!(Parent is GridColumnsNode))
					{
						return false;
					}
					{
						KBObjectReference attributeRef = this.Attribute;
						Genexus.Common.Objects.Attribute att = attributeRef != null ? attributeRef.GetKBObject(this.Model) as Genexus.Common.Objects.Attribute : null;
						return att != null && att.Type == eDBType.NUMERIC;
					}

				case "ConditionalCellClasses":
					return Parent is GridColumnsNode;

				case "Tooltip":
					return propertyBag.GetPropertyValue<bool>("Visible");

				case "AlternateText":
					return IsImageAttribute(propertyBag.GetPropertyValue<KBObjectReference>("attribute"), Model);

				// The GridColumnsNode's own parent is read as a GridNode, and its
				// AllowRuntimeColumnSelection gates this column's setting.
				case "AllowRuntimeColumnSelection":
					return Parent is GridColumnsNode && (((BaseDesignerNode)Parent).Parent as GridNode).AllowRuntimeColumnSelection;

				case "SelectedByDefault":
					return Parent is GridColumnsNode && (((BaseDesignerNode)Parent).Parent as GridNode).AllowRuntimeColumnSelection && this.AllowRuntimeColumnSelection;

				case "UseInExport":
					return Parent is GridColumnsNode && (((BaseDesignerNode)Parent).Parent as GridNode).ShouldGenerateExport();

				// Responsive visibility flags only matter for grid columns under the Abstract
				// generator. That is the only path that passes them to GetResponsiveColumnClasses.
				case "ShowInExtraSmall":
				case "ShowInSmall":
				case "ShowInMedium":
				case "ShowInLarge":
					return Parent is GridColumnsNode && ((this.FormDesignerPart as FormDesignerPart).RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Abstract;

				default:
					throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
			}
		}

		// Returns false for a null reference or for a reference that does not resolve to an
		// Attribute. It returns true only for BITMAP attributes.
		private bool IsImageAttribute(KBObjectReference kbObjectReference, KBModel model)
		{
			Genexus.Common.Objects.Attribute attribute = null;
			if (!ReferenceEquals(kbObjectReference, null))
			{
				attribute = kbObjectReference.GetKBObject(model) as Genexus.Common.Objects.Attribute;
				if (!ReferenceEquals(attribute, null) && attribute.Type == eDBType.BITMAP)
				{
					return true;
				}
			}
			return false;
		}

		// Produces a text block named "TextBlock_att_" plus the internal name. A null
		// DescriptionTheme becomes an empty class.
		public string GenerateWebDescription
		{
			get
			{
				return WebForm.TextBlock(String.Format("TextBlock_att_{0}", this.InternalName), DescriptionTheme != null ? DescriptionTheme.ToString() : string.Empty, Description);
			}
		}

		// Builds the control properties for a non-grid placement. The key names differ from the
		// grid version ("AutoResize", "GxWidth" and "GxHeight" against "ColAutoResize", "ColWidth"
		// and "Height"). Dictionary.Add throws on a duplicate key, so the keys added after the
		// ControlInfo child fills the dictionary must not be among those it writes.
		private Dictionary<string, object> GetPropertiesForAttributesSectionAttribute()
		{
			Dictionary<string, object> properties = new Dictionary<string, object>();
			properties.Add("GxFormat", Array.IndexOf(Enum.GetValues(typeof(Format_Enum)), this.Format));
			ControlInfoNode controlInfoNode = this.SelectSingleElement("ControlInfo") as ControlInfoNode;
			if (controlInfoNode != null)
			{
				controlInfoNode.GetControlInfoProperties(properties);
			}
			properties.Add("AutoResize", this.AutoResize);
			if (!String.IsNullOrEmpty(this.Tooltip))
			{
				properties.Add("title", WebLayoutHelper.ParseQuotesInText(this.Tooltip));
			}
			if (!String.IsNullOrEmpty(this.AlternateText))
			{
				properties.Add("alt", this.AlternateText);
			}
			// Explicit sizes are emitted only when auto resize is off, and empty values are
			// skipped.
			if (!this.AutoResize)
			{
				if (!String.IsNullOrEmpty(this.Width))
				{
					properties.Add("GxWidth", this.Width);
				}
				if (!String.IsNullOrEmpty(this.Height))
				{
					properties.Add("GxHeight", this.Height);
				}
			}

			// A missing reference or a non-BINARY attribute leaves out PROP_BLOB_DISPLAY.
			Genexus.Common.Objects.Attribute attr = this.Attribute?.GetKBObject(this.Model) as Genexus.Common.Objects.Attribute;
			if (attr?.Type == eDBType.BINARY)
			{
				properties.Add("PROP_BLOB_DISPLAY", this.Display);
			}

			return properties;
		}

		// Builds the column properties for a grid placement. GetPropertiesForGridControl returns
		// the same dictionary, and the generators afterwards overwrite or add "ColumnClass" and
		// "ColVisible" through the indexer.
		private Dictionary<string, object> GetPropertiesForGridAttribute()
		{
			Dictionary<string, object> properties = new Dictionary<string, object>();
			properties.Add("ReturnOnClick", this.ReturnOnClick);
			if (this.ReturnOnClick)
			{
				properties.Add("ColReadOnly", true);
			}
			ControlInfoNode controlInfoNode = this.SelectSingleElement("ControlInfo") as ControlInfoNode;
			if (controlInfoNode != null)
			{
				controlInfoNode.GetControlInfoProperties(properties);
			}
			properties.Add("ColAutoResize", AutoResize);
			if (!String.IsNullOrEmpty(Tooltip))
			{
				properties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));
			}
			if (!String.IsNullOrEmpty(AlternateText))
			{
				properties.Add("alt", AlternateText);
			}
			if (!AutoResize)
			{
				if (!String.IsNullOrEmpty(Width))
				{
					properties.Add("ColWidth", Width);
				}
				if (!String.IsNullOrEmpty(Height))
				{
					properties.Add("Height", Height);
				}
			}

			properties.Add("GxFormat", Array.IndexOf(Enum.GetValues(typeof(Format_Enum)), Format));

			Genexus.Common.Objects.Attribute attr = Attribute?.GetKBObject(this.Model) as Genexus.Common.Objects.Attribute;
			if (attr?.Type == eDBType.BINARY)
			{
				properties.Add("PROP_BLOB_DISPLAY", Display);
			}

			return properties;
		}

		// Grid columns produce a single GridAttribute element and return early. Other placements
		// emit the optional left text block, then the attribute, then the optional right text
		// block, in that order.
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb;
			Dictionary<string, object> propertiesForAttributesSection, propertiesForGrid;
			string variableName;

			sb = new StringBuilder();

			if (this.Parent is GridColumnsNode)
			{
				propertiesForGrid = this.GetPropertiesForGridAttribute();

				// Server-side header sorting classes apply only when the column orders by title
				// and the designer settings enable GenerateColumnHeaderSortingInServer.
				bool useDefaultOrder = this.ShouldGenerateOrderOnColumnTitle() && (this.FormDesignerPart as FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().GenerateColumnHeaderSortingInServer;
				propertiesForGrid["ColumnClass"] = String.Join(" ", WebLayoutHelper.GetHTMLColumnClasses(useDefaultOrder));
				sb.Append(WebForm.GridAttribute(this.Attribute.GetName(Model), this.Theme != null ? this.Theme.ToString() : string.Empty, this.Description, this.Visible, null, propertiesForGrid));
				return sb.ToString();
			}

			variableName = this.Attribute.GetName(Model);
			propertiesForAttributesSection = this.GetPropertiesForAttributesSectionAttribute();

			if (!String.IsNullOrEmpty(this.LeftText))
			{
				sb.Append(WebForm.TextBlock(String.Format("{0}_att_LeftText", this.InternalName), this.LeftTextTheme != null ? this.LeftTextTheme.ToString() : string.Empty, this.LeftText));
			}

			sb.Append(
				WebForm.Attribute(
					variableName,
					this.Theme != null ? this.Theme.ToString() : string.Empty,
					null,
					propertiesForAttributesSection
				)
			);

			if (!String.IsNullOrEmpty(this.RightText))
			{
				sb.Append(
					WebForm.TextBlock(
						String.Format("{0}_att_RightText", this.InternalName),
						this.RightTextTheme != null ? this.RightTextTheme.ToString() : string.Empty,
						this.RightText
					)
				);
			}
			return sb.ToString();
		}

		// Picks the responsive grid column output or the attributes-section output, using the same
		// placement test as GetWebForm.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			if (this.Parent is GridColumnsNode)
			{
				return this.GetResponsiveWebFormGrid();
			}
			return this.GetResponsiveWebFormAttributesSection();
		}

		private string GetResponsiveWebFormAttributesSection()
		{
			Dictionary<string, object> properties = this.GetPropertiesForAttributesSectionAttribute();
			this.AppendAbstractSpecificProperties(properties);
			return WebLayoutHelper.Attribute(this.Attribute.GetName(Model), this.Theme != null ? this.Theme.ToString() : string.Empty, this.Description, null, properties);
		}

		// Sets "labelPosition" to "None" when there is no description, or when WebFormHelper says
		// the description is generated separately, so no label is positioned with the attribute
		// itself.
		private void AppendAbstractSpecificProperties(Dictionary<string, object> properties)
		{
			if (String.IsNullOrEmpty(this.Description) || WebFormHelper.ShouldGenerateSeparateDescription(this))
			{
				properties["labelPosition"] = (object)"None";
			}
		}

		// Unlike the HTML path, the column classes here also reflect column filters and the four
		// responsive flags, and "ColVisible" carries Visible. The node must sit under a GridNode,
		// because GetParent<GridNode>() is dereferenced directly.
		private string GetResponsiveWebFormGrid()
		{
			Dictionary<string, object> properties;
			bool useDefaultOrder;

			properties = this.GetPropertiesForGridAttribute();

			useDefaultOrder = this.ShouldGenerateOrderOnColumnTitle() && (this.FormDesignerPart as FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().GenerateColumnHeaderSortingInServer;
			properties["ColumnClass"] = String.Join(" ", WebLayoutHelper.GetResponsiveColumnClasses(this.GetParent<GridNode>().ColumnFiltersExistForColumn(this), useDefaultOrder, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge).ToArray());
			properties["ColVisible"] = this.Visible;
			return WebLayoutHelper.SimpleGridAttribute(this.Attribute.GetName(Model), this.Theme != null ? this.Theme.ToString() : string.Empty, this.Description, null, properties);
		}

		// Looks at every Variable node at any depth under the grid's FiltersNode. It matches on a
		// BasedOn key equal to the attribute's entity key and an effective display of
		// DetailedSection. With no grid or no FiltersNode, the chain yields null and the result is
		// false.
		internal bool DetailedSectionFilterExistsForAttribute()
		{
			BaseGridNode parentGrid = this.GetParent<BaseGridNode>();

			return
				parentGrid?.GetChildByType<FiltersNode>()
					?.SelectElements(".//Variable")
					.FirstOrDefault(v => ((((VariableNode)v).BasedOn.ObjKey == this.Attribute.EntityKey) &&
					((VariableNode)v).GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.DetailedSection)) != null;
		}

		// Same search as DetailedSectionFilterExistsForAttribute, but it matches filters displayed
		// in the grid columns.
		internal bool ColumnFilterExistsForAttribute()
		{
			BaseGridNode parentGrid = this.GetParent<BaseGridNode>();

			return
				parentGrid?.GetChildByType<FiltersNode>()?.SelectElements(".//Variable"
				).FirstOrDefault(v => ((((VariableNode)v).BasedOn.ObjKey == this.Attribute.EntityKey) &&
					((VariableNode)v).GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.GridColumns)) != null;
		}

		// Checks only the direct SimpleOrderNode children of the grid's OrdersNode, matching on
		// entity key. A missing grid or OrdersNode gives false.
		internal bool OrderExistsForAttribute()
		{
			BaseGridNode parentGrid = this.GetParent<BaseGridNode>();

			return parentGrid?.GetChildByType<OrdersNode>()?.GetChildrenByType<SimpleOrderNode>().
				FirstOrDefault(s => (s.Attribute.EntityKey == this.Attribute.EntityKey)) != null;
		}

		// True only under a GridNode that orders through its user control and that already has an
		// order on this attribute.
		private bool ShouldGenerateOrderOnColumnTitle()
		{
			GridNode parent = this.GetParent<GridNode>();
			return parent != null && parent.ShouldGenerateOrderByUserControl() && this.OrderExistsForAttribute();
		}

		// Yields up to five helper variables, in order: grid key, visibility flag, row selection,
		// selection summary and aggregation. Each is tagged with the id declared in a VariableDef
		// on the class. The sequence is lazy, and a node outside any grid stops after the first
		// three checks.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varParts)
		{
			BaseGridNode grid;
			Variable auxVar;
			Genexus.Common.Objects.Attribute att;

			if (this.SelectedKey && this.NeedShowGridKey)
			{
				auxVar = new Variable(varParts);
				att = Attribute.GetKBObject(Model) as Genexus.Common.Objects.Attribute;
				auxVar.AttributeBasedOn = att;
				yield return new FormVariable(auxVar, "GridKey");
			}

			if (this.Visible && this.NeedsIsVisibleVariable())
			{
				auxVar = new Variable(varParts);
				auxVar.Type = eDBType.Boolean;
				yield return new FormVariable(auxVar, "IsVisibleVariable");
			}

			if (this.GenerateRowSelectionVariable)
			{
				auxVar = new Variable(varParts);
				att = Attribute.GetKBObject(Model) as Genexus.Common.Objects.Attribute;
				auxVar.AttributeBasedOn = att;
				yield return new FormVariable(auxVar, "RowSelectionVariable");
			}

			grid = this.GetParent<BaseGridNode>();
			if (grid == null)
			{
				yield break;
			}

			if (grid.ContainsGridItemInSummary(this))
			{
				auxVar = new Variable(varParts);
				att = Attribute.GetKBObject(Model) as Genexus.Common.Objects.Attribute;
				auxVar.AttributeBasedOn = att;
				yield return new FormVariable(auxVar, "SelectionSummaryVariable");
			}

			// The aggregation variable copies the attribute's decimals and sign. Its thousand
			// separator comes from the domain when the attribute is based on one. Its length is
			// the knowledge base's MAX_NUMERIC_LEN rather than the attribute's length, which
			// leaves a total room beyond any single value.
			if (this.GetEffectiveIncludeAggregation() != IncludeAggregation_Enum.None)
			{
				att = Attribute.GetKBObject(Model) as Genexus.Common.Objects.Attribute;
				auxVar = new Variable(varParts);
				auxVar.Type = eDBType.NUMERIC;
				auxVar.Decimals = att.Decimals;
				auxVar.Signed = att.Signed;
				if (att.DomainBasedOn != null)
				{
					ATT.SetThousandSeparator(auxVar, ATT.GetThousandSeparator(att.DomainBasedOn));
				}
				else
				{
					ATT.SetThousandSeparator(auxVar, ATT.GetThousandSeparator(att));
				}
				auxVar.Length = ((PropertiesObject)this.Model.KB.Properties).GetPropertyValue<int>("MAX_NUMERIC_LEN");

				yield return new FormVariable(auxVar, "AggregationVariable");
			}
		}

		// Uses the nearest AttributesNode ancestor's layout, even if a FiltersNode is closer, and
		// only then a FiltersNode. It returns "Left" when neither exists.
		public string DescriptionLayout
		{
			get
			{
				IDescriptionsLayout layoutParent = CommonHelpers.GetParentType<AttributesNode>(this);
				if (layoutParent == null)
				{
					layoutParent = CommonHelpers.GetParentType<FiltersNode>(this);
				}

				if (layoutParent == null)
				{
					return "Left";
				}

				return layoutParent.DescriptionsLayout;
			}
		}

		// Finds the nearest MultipleSelectionNode and checks whether the grid that is its direct
		// child lists this node among its GridAttributes.
		private bool IsMultirowGridData
		{
			get
			{
				MultipleSelectionNode multipleSelectionAttribute = CommonHelpers.GetParentType<MultipleSelectionNode>(this);

				if (multipleSelectionAttribute == null)
				{
					return false;
				}

				BaseGridNode grid = multipleSelectionAttribute.GetChildByType<BaseGridNode>();

				return (grid != null) ? grid.GridAttributes.Contains(this) : false;
			}
		}

		// True only for the grid's own attributes, and then only when that grid needs a grid key.
		internal bool NeedShowGridKey
		{
			get
			{
				BaseGridNode grid;

				grid = this.GetParent<BaseGridNode>();
				if (grid != null && grid.GridAttributes.Contains(this))
				{
					return grid.NeedGenerateGridKey;
				}
				return false;
			}
		}
		public string GridKeyVariableName
		{
			get { return this.GetVariableNameFromId("GridKey"); }
		}
		public string AggregationVariableName
		{
			get { return this.GetVariableNameFromId("AggregationVariable"); }
		}

		// Reduces the stored setting to None unless the node is a grid column whose attribute
		// resolves to NUMERIC. Example: a numeric column set to a sum that is moved into an
		// attributes section yields None, so GetVariables creates no aggregation variable.
		public IncludeAggregation_Enum GetEffectiveIncludeAggregation()
		{
			if (!(this.Parent is GridColumnsNode))
			{
				return IncludeAggregation_Enum.None;
			}

			Jalnora.Architecture.Common.Objects.KBObjectReference attributeRef = this.Attribute;
			Jalnora.Genexus.Common.Objects.Attribute att = attributeRef != null ? attributeRef.GetKBObject(this.Model) as Genexus.Common.Objects.Attribute : null;
			if (att == null || att.Type != eDBType.NUMERIC)
			{
				return IncludeAggregation_Enum.None;
			}

			return this.IncludeAggregation;
		}
		public string GridRowSelectionVariableName
		{
			get { return this.GetVariableNameFromId("RowSelectionVariable"); }
		}
		public string SelectionSummaryVariableName
		{
			get { return this.GetVariableNameFromId("SelectionSummaryVariable"); }
		}
		
		public Dictionary<string, object> GetPropertiesForGridControl()
		{
			return this.GetPropertiesForGridAttribute();
		}

		// The loop body returns on its first pass, so this is a single check. The variable is
		// needed when this node is one of the grid's attributes, the grid generates new row
		// selection, and the attribute's type supports selection.
		public bool GenerateRowSelectionVariable
		{
			get
			{
				BaseGridNode parentgrid = this.GetParent<BaseGridNode>();
				while (parentgrid != null && parentgrid.GridAttributes.Contains(this))
				{
					if (parentgrid.ShouldGenerateNewRowSelection())
					{
						return !Jalnora.SELDAZO.ObjectDesigner.EDBTypeHelper.IsSelectionUnsupportedDataType(Attribute, Model);
					}
					else
					{
						return false;
					}
				}
				return false;
			}
		}

		// Needs a GridNode ancestor that allows runtime column selection and also generates grid
		// settings.
		private bool NeedsIsVisibleVariable()
		{
			GridNode gridParent = this.GetParent<GridNode>();

			if (gridParent != null && gridParent.AllowRuntimeColumnSelection)
			{
				return gridParent.ShouldGenerateGridSettings();
			}

			return false;
		}
		
		public bool IsSelectedKey()
		{
			return this.SelectedKey;
		}

		public string GetColumnFiltersSectionControlName()
		{
			return (string)this.GetControlNameFromId("ColumnsFilterSection");
		}

		// Writes one assignment of the form "Name.ColumnHeaderClass = ThemeClass:a + !" " +
		// ThemeClass:b". The Abstract generator's classes reflect column filters, title ordering
		// and the responsive flags. The HTML classes reflect only title ordering combined with
		// server sorting.
		internal void AppendColumnHeaderInitialization(StringBuilder sb)
		{
			string objectName;
			List<string> htmlClass;
			string htmlClassExpression;

			objectName = this.Attribute.GetName(Model);
			if (((this.FormDesignerPart as FormDesignerPart).RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Abstract)
			{
				htmlClass = WebLayoutHelper.GetResponsiveColumnClasses(this.GetParent<GridNode>().ColumnFiltersExistForColumn(this), this.ShouldGenerateOrderOnColumnTitle(), ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
			}
			else
			{
				htmlClass = WebLayoutHelper.GetHTMLColumnClasses(this.ShouldGenerateOrderOnColumnTitle() && (this.FormDesignerPart as FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().GenerateColumnHeaderSortingInServer);
			}

			// Each class is prefixed with "ThemeClass:" and the classes are joined with a space
			// literal. Example: classes "A" and "B" give ThemeClass:A + !" " + ThemeClass:B.
			htmlClassExpression = String.Join(" + !\" \" + ", htmlClass.Select(s => String.Concat("ThemeClass:", s)).ToArray());
			sb.AppendLine(objectName + ".ColumnHeaderClass = " + htmlClassExpression);
		}

		// With no conditional classes, writes one ColumnClass assignment that also includes
		// rowClass when it is given. Otherwise it writes a Do Case block with one Case per
		// condition, each adding its class to the base classes, and an Otherwise branch with the
		// base classes plus rowClass.
		public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
		{
			List<string> htmlClass;
			string objectName;
			string htmlClassExpression;

			objectName = this.Attribute.GetName(Model);
			
			if (((this.FormDesignerPart as FormDesignerPart).RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Abstract)
			{
				htmlClass = WebLayoutHelper.GetResponsiveColumnClasses(this.GetParent<GridNode>().ColumnFiltersExistForColumn(this), this.ShouldGenerateOrderOnColumnTitle(), this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
			}
			else
			{
				htmlClass = WebLayoutHelper.GetHTMLColumnClasses(this.ShouldGenerateOrderOnColumnTitle() && (this.FormDesignerPart as FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().GenerateColumnHeaderSortingInServer);
			}

			if (this.ConditionalCellClasses == null || Jalnora.Common.Collections.Enumerable.IsEmpty(this.ConditionalCellClasses.ConditionalClasses))
			{
				if (!String.IsNullOrEmpty(rowClass))
				{
					htmlClass.Add(rowClass);
				}
				htmlClassExpression = String.Join(" + !\" \" + ", htmlClass.Select(s => String.Concat("ThemeClass:", s)).ToArray());
				sb.AppendLine(objectName + ".ColumnClass = " + htmlClassExpression);
			}
			else
			{
				// The expression is built before rowClass is added, so the Case branches never
				// include the row class and only the Otherwise branch does.
				htmlClassExpression = String.Join(" + !\" \" + ", htmlClass.Select(s => String.Concat("ThemeClass:", s)).ToArray());
				sb.AppendLine("Do Case");
				foreach (ConditionalThemeClass conditionalThemeClass in this.ConditionalCellClasses.ConditionalClasses)
				{
					sb.AppendLine("Case " + conditionalThemeClass.Condition);
					sb.AppendLine(objectName + ".ColumnClass = " + htmlClassExpression + " + !\" \" + ThemeClass:" + conditionalThemeClass.ClassName);
				}
				sb.AppendLine("Otherwise");
				if (!String.IsNullOrEmpty(rowClass))
				{
					htmlClass.Add(rowClass);
				}
				htmlClassExpression = String.Join(" + !\" \" + ", htmlClass.Select(s => String.Concat("ThemeClass:", s)).ToArray());
				sb.AppendLine(objectName + ".ColumnClass = " + htmlClassExpression);
				sb.AppendLine("EndCase");
			}
		}

		// Under the HTML generator, or when WebFormHelper asks to hide the item, the attribute
		// control itself is hidden. Otherwise its table container control is hidden, which takes
		// any description and side texts with it.
		private void HideAttribute(StringBuilder sb)
		{
			if (((this.FormDesignerPart as FormDesignerPart).RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.HTML || WebFormHelper.ShouldHideItem(this))
			{
				sb.AppendLine(this.Attribute.GetName(Model) + ".Visible = False");
				return;
			}

			sb.AppendLine(this.GetTableContainerControlName() + ".Visible = False");
		}
		
		// Hides invisible attributes at start-up, except inside free-style grids and in grid
		// columns. Free-style grid items are handled by AppendFreeStyleRefreshCode, and grid
		// columns pass Visible to their column markup instead.
		public void AppendInitializationCode(StringBuilder sb)
		{
			if (!this.Visible && !this.IsInsideParentType<FreeStyleGridNode>() && !(this.Parent is GridColumnsNode))
			{
				HideAttribute(sb);
			}
		}

		public void AppendFreeStyleRefreshCode(StringBuilder sb)
		{
			if (!this.Visible)
			{
				HideAttribute(sb);
			}
		}
		
		// These members resolve the attribute on every call through GetAttribute, so they need a
		// resolvable Attribute reference.
		public eDBType DataType
		{
			get { return (this.GetAttribute()).Type; }
		}

		public ITypedObject TypeInfo
		{
			get { return this.GetAttribute(); }
		}
		
		public string ValueExpression
		{
			get { return (this.GetAttribute()).Name; }
		}

		public string EffectiveVarAttName
		{
			get { return this.ValueExpression; }
		}

		// Always false for attribute nodes.
		public bool Required
		{
			get { return false; }
		}

		// True when the chosen description class differs from the computed default. Example: a
		// default of "TextBlock_TrnAttDesc" with a user-chosen different class gives true. It
		// compares strings and needs a non-null DescriptionTheme.
		public bool ForceGenerateSeparateDescription
		{
			get { return this.DescriptionTheme.ToString() != this.GetDescriptionThemeDefaultValue().ToString(); }
		}

		public bool IsVariableControl
		{
			get { return true; }
		}

		public string GetContextualHelpValue()
		{
			return String.Empty;
		}

		public string GetContextualHelpImageControlName()
		{
			return null;
		}

		public bool ShouldBeIncludedInForm()
		{
			return true;
		}

		public string GetDescriptionTheme()
		{
			return this.DescriptionTheme != null ? this.DescriptionTheme.ToString() : string.Empty;
		}

		public string GetTableContainerControlName()
		{
			return (string)this.GetControlNameFromId("TableContainer");
		}

		public string GetLabelControlName()
		{
			return (string)this.GetControlNameFromId("Label");
		}

		public string GetLeftTextControlName()
		{
			return (string)this.GetControlNameFromId("LeftText");
		}

		public string GetRightTextControlName()
		{
			return (string)this.GetControlNameFromId("RightText");
		}

		public string GetLeftTextTheme()
		{
			return CommonHelpers.GetLeftTextClasses(LeftTextTheme);
		}

		public string GetRightTextTheme()
		{
			return CommonHelpers.GetRightTextClasses(RightTextTheme);
		}

		// Splits the comma-separated setting and trims each entry. Example: "A, B" gives "A" and
		// "B". An empty setting yields a single empty entry.
		public string[] GetAvailableClasses()
		{
			return (this.FormDesignerPart as FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().AvailableConditionalClasses.Split(',').Select(s => s.Trim()).ToArray();
		}

		// Attribute nodes have no value assignment to generate, so this writes nothing.
		public void AppendAssignmentValueCode(StringBuilder sb) { }

		public bool GetHasRunTimeColumnSelection()
		{
			return this.AllowRuntimeColumnSelection;
		}

		// Writes nothing for attribute nodes.
		public void AppendGetColumnSelectionVisibilityCode(StringBuilder sb) { }
		
		public string CompleteName
		{
			get
			{
				return this.GetAttribute().Name;
			}
		}
		public string FieldName
		{
			get
			{
				return this.GetAttribute().Name;
			}
		}

		public bool IsVariable
		{
			get
			{
				return false;
			}
		}

		public ITypedObject GetTypeInfo()
		{
			return this.GetAttribute() as ITypedObject;
		}

		// Grid columns and all other placements point to different help pages.
		public override int GetHelpPageId()
		{
			if (Parent is GridColumnsNode)
			{
				return 20007;
			}
			return 19988;
		}

		// Explicitly implements IGridItem.InternalName by returning the node's own internal name.
		string IGridItem.InternalName => this.InternalName;
	}
}
