/*
 * Models one knowledge-base attribute placed in a web panel designer tree, either as a grid column
 * (parent GridColumnsNode) or as a field in an attributes or filters section. Its properties live
 * in the node's property bag, and GetDefaultValue and IsVisibleProperty work out the default and
 * visibility of each property. Most of those answers depend on the parent node, the enclosing grid
 * or transaction, and whether the root WebFormNode uses the responsive generator. At generation
 * time the node emits HTML or abstract form markup, declares the variables the grid needs and
 * appends event code that sets column classes or hides the control.
 */
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Icons;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The ControlDef and VariableDef ids (Label, TableContainer, GridKey, AggregationVariable and
	// so on) are the same ids passed to GetControlNameFromId and GetVariableNameFromId below and
	// paired with each FormVariable in GetVariables, so renaming one side alone breaks the lookup.
	[NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(Icons), InternalNameVisible = true, InternalNameReadonly = true, CaptionProperties = "Attribute", ImageProperties = "NoSkip: Visible:Required")]
	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(Icons))]
	[IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]

	[ControlDef("Label", ControlType_Enum.HTMLControl, ControlVisibilityType_Enum.AlwaysGenerated, "TextBlock_var_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.HTMLControl, ControlVisibilityType_Enum.AlwaysGenerated, "Table_Container_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.HTMLControl, ControlVisibilityType_Enum.AlwaysGenerated, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("LeftText", ControlType_Enum.HTMLControl, ControlVisibilityType_Enum.AlwaysGenerated, "{InternalName}_var_LeftText", true)]
	[ControlDef("RightText", ControlType_Enum.HTMLControl, ControlVisibilityType_Enum.AlwaysGenerated, "{InternalName}_var_RightText", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.HTMLControl, ControlVisibilityType_Enum.AlwaysGenerated, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.HTMLControl, ControlVisibilityType_Enum.AlwaysGenerated, "RunTimeSelection_TextBlock_{InternalName}", true)]
	[VariableDef("AggregationVariable", VariableVisibilityType_Enum.AlwaysGenerated, "Aggregation_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.AlwaysGenerated, "S_{InternalName}", true)]
	[VariableDef("GridKey", VariableVisibilityType_Enum.AlwaysGenerated, "GridKey_{InternalName}", true)]
	[VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.AlwaysGenerated, "IsVisible_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.AlwaysGenerated, "SelectionSummary_{InternalName}", true)]
	public partial class AttributeNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, IGetCommands, IDataItem
	{
		// Reacts only to a change of the "Attribute" property and ignores every other name. It
		// reads the name from the reference now stored, proposes it as CandidateInternalName, then
		// lets FormDesignerPart assign the internal name. That is why the control and variable
		// names derived from InternalName follow the chosen attribute.
		public void PropertyValueChangedHandler(object sender, PropertyValueChangedArgs e)
		{
			string oldAttributeName;
			if (e.Name == "Attribute")
			{
				oldAttributeName = (string)Attribute.GetName(this.FormDesignerPart.Model);
				CandidateInternalName = oldAttributeName;
				FormDesignerPart.SetNewInternalName(this);
			}
		}
		public override string ImageName
		{
			get
			{
				// Grid columns always pass false for NoSkip, so a column's icon never shows the
				// no-skip state even if the stored NoSkip is true.
				if (this.Parent is GridColumnsNode)
					return IconHelper.GetIconNameFromProperties(true, Visible, false, false);
				else
					return IconHelper.GetIconNameFromProperties(true, Visible, NoSkip, false);
			}
		}

		public override string InternalCaption
		{
			get
			{
				// Without an attribute reference there is no name to show, so the base caption is
				// used instead.
				if (Attribute == null)
					return base.InternalCaption;
				return (string)Attribute.GetName(this.FormDesignerPart.Model);
			}
		}

		// Offers context commands only inside a grid. Each one is yielded only while the thing it
		// would add is still missing. The order command is hidden once
		// ShouldGenerateOrderOnColumnTitle is true, the filter command once a detailed-section
		// filter exists, and the column-filter command once a columns-section filter exists.
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			if (!this.IsInsideParentType<BaseGridNode>())
				yield break;

			if (!this.ShouldGenerateOrderOnColumnTitle())
				yield return new AddOrderFromAttributeCommand();
			if (!this.DetailedSectionFilterExistsForAttribute())
				yield return new AddFilterFromAttributeCommand();
			if (!this.ColumnFilterExistsForAttribute())
				yield return new AddColumnFilterFromAttributeCommand();
		}

		// Resolves the stored reference against the current model. The result is null when the
		// reference resolves to something that is not an Attribute, and calling this with no
		// reference set throws.
		public Attribute GetAttribute()
		{
			return this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Attribute;
		}

		// Marked NotNull with AllowNone false, so the designer expects every node of this type to
		// point at an existing attribute; much of the code below dereferences it without a null
		// check.
		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(Attribute), AllowNone = false, AllowMissingObject = false)]
		public KBObjectReference Attribute
		{
			get { return GetPropertyValue<KBObjectReference>("Attribute"); }
			set { SetPropertyValue("Attribute", value); }
		}


		// The default comes from the "Description" case of GetDefaultValue: the singular form of
		// InternalName when there is no attribute, otherwise a description built from the
		// attribute and the designer settings.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("Attribute")]
		public string Description
		{
			get { return GetPropertyValue<string>("Description"); }
			set { SetPropertyValue("Description", value); }
		}

		// Defaults to true. When false, AppendInitializationCode and AppendFreeStyleRefreshCode
		// emit hiding code, and Tooltip, LeftText and RightText are no longer shown in the
		// property grid.
		[DefaultValue(true)]
		[NodePropertyDefinition]
		[Category("Form")]
		public bool Visible
		{
			get { return GetPropertyValue<bool>("Visible"); }
			set { SetPropertyValue("Visible", value); }
		}

		// Offered only outside grid columns (see IsVisibleProperty); ImageName also ignores it for
		// grid columns.
		[Category("Form")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool NoSkip
		{
			get { return GetPropertyValue<bool>("NoSkip"); }
			set { SetPropertyValue("NoSkip", value); }
		}

		[Category("Form")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Visible")]
		public string Tooltip
		{
			get { return GetPropertyValue<string>("Tooltip"); }
			set { SetPropertyValue("Tooltip", value); }
		}

		[NodePropertyDefinition]
		[Category("Form")]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Visible")]
		public string LeftText
		{
			get { return GetPropertyValue<string>("LeftText"); }
			set { SetPropertyValue("LeftText", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Visible")]
		[Category("Form")]
		public string RightText
		{
			get { return GetPropertyValue<string>("RightText"); }
			set { SetPropertyValue("RightText", value); }
		}

		// Written into generated properties as "GxFormat", which holds the index of this value in
		// Enum.GetValues order, not its name.
		[NodePropertyDefinition]
		[Category("Form")]
		public Format_Enum Format
		{
			get { return GetPropertyValue<Format_Enum>("Format"); }
			set { SetPropertyValue("Format", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Attribute")]
		[BaseDesignerNodeDefaultValueResolver("Attribute")]
		[Category("Form")]
		public string AlternateText
		{
			get { return GetPropertyValue<string>("AlternateText"); }
			set { SetPropertyValue("AlternateText", value); }
		}

		[NodePropertyDefinition]
		[Category("Form")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ConditionalThemeClasses ConditionalCellClasses
		{
			get { return GetPropertyValue<ConditionalThemeClasses>("ConditionalCellClasses"); }
			set { SetPropertyValue("ConditionalCellClasses", value); }
		}

		[NodePropertyDefinition]
		[Category("Form")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public IncludeAggregation_Enum IncludeAggregation
		{
			get { return GetPropertyValue<IncludeAggregation_Enum>("IncludeAggregation"); }
			set { SetPropertyValue("IncludeAggregation", value); }
		}

		[DefaultValue(false)]
		[NodePropertyDefinition]
		[Category("Behaviour")]
		public bool ReturnOnClick
		{
			get { return GetPropertyValue<bool>("ReturnOnClick"); }
			set { SetPropertyValue("ReturnOnClick", value); }
		}

		// Defaults to true only for grid attributes that belong to the root primary key of the
		// grid's base transaction. When true, and the grid needs a grid key, GetVariables declares
		// a GridKey variable based on this attribute.
		[NodePropertyDefinition]
		[Description("Include In Selection Key")]
		[BaseDesignerNodeDefaultValueResolver("")]
		[Category("Behaviour")]
		public bool SelectedKey
		{
			get { return GetPropertyValue<bool>("SelectedKey"); }
			set { SetPropertyValue("SelectedKey", value); }
		}

		// Shown only for grid columns whose grid allows runtime column selection;
		// SelectedByDefault further requires this flag to be true.
		[DefaultValue(true)]
		[NodePropertyDefinition]
		[Category("Behaviour")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool AllowRuntimeColumnSelection
		{
			get { return GetPropertyValue<bool>("AllowRuntimeColumnSelection"); }
			set { SetPropertyValue("AllowRuntimeColumnSelection", value); }
		}

		[DefaultValue(true)]
		[NodePropertyDefinition]
		[Category("Behaviour")]
		[BaseDesignerNodeVisibleResolver("OnParentChange:AllowRuntimeColumnSelection")]
		public bool SelectedByDefault
		{
			get { return GetPropertyValue<bool>("SelectedByDefault"); }
			set { SetPropertyValue("SelectedByDefault", value); }
		}

		[DefaultValue(true)]
		[NodePropertyDefinition]
		[Category("Behaviour")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool UseInExport
		{
			get { return GetPropertyValue<bool>("UseInExport"); }
			set { SetPropertyValue("UseInExport", value); }
		}

		[NodePropertyDefinition]
		[Category("Appearance")]
		[Description("Class")]
		[BaseClassType(BaseClassTypesEnum.AttributeClass)]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public ClassType Theme
		{
			// Read through GetClassType, so a value never set falls back to the "Theme" case of
			// GetDefaultValue, which picks a class by placement.
			get { return (ClassType)GetClassType(this, "Theme"); }
			set { SetPropertyValue("Theme", value); }
		}

		[NodePropertyDefinition]
		[Category("Appearance")]
		[Description("Description Class")]
		[BaseClassType(BaseClassTypesEnum.AttributeDescriptionClass)]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Description")]
		public ClassType DescriptionTheme
		{
			get { return (ClassType)GetClassType(this, "DescriptionTheme"); }
			set { SetPropertyValue("DescriptionTheme", value); }
		}

		[NodePropertyDefinition]
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Attribute")]
		[DefaultValue(Genexus.Common.Properties.ATT.Display_Enum.AsImage)]
		public Genexus.Common.Properties.ATT.Display_Enum Display
		{
			get { return GetPropertyValue<Genexus.Common.Properties.ATT.Display_Enum>("Display"); }
			set { SetPropertyValue("Display", value); }
		}

		[NodePropertyDefinition]
		[Description("Left Text Class")]
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("LeftText")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseClassType(BaseClassTypesEnum.AttributeDescriptionClass)]
		public ClassType LeftTextTheme
		{
			get
			{
				// A missing class is replaced with an empty ClassType, so this getter never
				// returns null and GetWebForm always takes the non-null branch for it.
				ClassType theme = (ClassType)GetClassType(this, "LeftTextTheme");
				if (theme == null) return new ClassType(this.FormDesignerPart.Model, "");
				else return theme;
			}
			set { SetPropertyValue("LeftTextTheme", value); }
		}

		[NodePropertyDefinition]
		[Description("Right Text Class")]
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("RightText")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseClassType(BaseClassTypesEnum.AttributeDescriptionClass)]
		public ClassType RightTextTheme
		{
			get
			{
				// Same null replacement as LeftTextTheme, so callers always receive a ClassType.
				ClassType theme = (ClassType)GetClassType(this, "RightTextTheme");
				if (theme == null) return new ClassType(this.FormDesignerPart.Model, "");
				else return theme;
			}
			set { SetPropertyValue("RightTextTheme", value); }
		}

		// The default is copied from the attribute's own AutoResize property, or is true when no
		// attribute is set. When true, Width and Height are hidden and left out of the generated
		// properties.
		[NodePropertyDefinition]
		[Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("Attribute")]
		public bool AutoResize
		{
			get { return GetPropertyValue<bool>("AutoResize"); }
			set { SetPropertyValue("AutoResize", value); }
		}

		// Default comes from the attribute's GxWidth outside grid columns and is empty inside
		// them. The value is checked by MeasureValidResolver and visible only while AutoResize is
		// false.
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[BaseDesignerNodeVisibleResolver("AutoResize")]
		[BaseDesignerNodeDefaultValueResolver("BasedOn")]
		[Category("Appearance")]
		public string Width
		{
			get { return GetPropertyValue<string>("Width"); }
			set { SetPropertyValue("Width", value); }
		}

		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("AutoResize")]
		[BaseDesignerNodeDefaultValueResolver("BasedOn")]
		public string Height
		{
			get { return GetPropertyValue<string>("Height"); }
			set { SetPropertyValue("Height", value); }
		}

		// For a grid bound to a base transaction the default is true only for that transaction's
		// description attribute; otherwise it is true only for the first sibling node.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Responsive Design")]
		public bool ShowInExtraSmall
		{
			get { return GetPropertyValue<bool>("ShowInExtraSmall"); }
			set { SetPropertyValue("ShowInExtraSmall", value); }
		}

		// Defaults to ShowInMedium, which in turn defaults to ShowInLarge (true). Setting only
		// ShowInLarge to false therefore makes medium and small default to false as well, while
		// ShowInExtraSmall keeps its own rule.
		[NodePropertyDefinition]
		[Category("Responsive Design")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("ShowInMedium")]
		public bool ShowInSmall
		{
			get { return GetPropertyValue<bool>("ShowInSmall"); }
			set { SetPropertyValue("ShowInSmall", value); }
		}

		[NodePropertyDefinition]
		[Category("Responsive Design")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("ShowInLarge")]
		public bool ShowInMedium
		{
			get { return GetPropertyValue<bool>("ShowInMedium"); }
			set { SetPropertyValue("ShowInMedium", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue(true)]
		[Category("Responsive Design")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool ShowInLarge
		{
			get { return GetPropertyValue<bool>("ShowInLarge"); }
			set { SetPropertyValue("ShowInLarge", value); }
		}

		protected override bool InternalValidateData(OutputMessages output)
		{
			// Attributes inside the grid of a multiple-selection node are rejected with an error
			// pointing at this node, and validation fails.
			if (this.IsMultirowGridData)
			{
				output.Add(new OutputError(Messages.MultirowGridsCannotHaveAttributes, MessageLevel.Error, new Jalnora.Common.Location.IPosition[] { new FormDesignerPosition(this) }));
				return false;
			}

			return true;
		}

		// Answers default-value requests for the properties that carry a default-value resolver
		// attribute. The return value tells whether a default was produced. Some cases read the
		// incoming property bag and others read this node directly. Any property name without a
		// case throws WebPanelDesignerException, so a new resolver attribute needs a matching case
		// here.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "Description":
					// With no attribute the description is derived from the node's internal name
					// by making it singular.
					if (properties.GetPropertyValue<KBObjectReference>("Attribute") == null)
					{
						value = Jalnora.Common.Helpers.Language.Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
					}
					else
					{
						Attribute descriptionAttribute = this.GetAttribute();
						// The last argument is true outside grid columns, so the helper can build
						// the description differently for a column title than for a form label.
						value = DescriptionHelper.GetSingleAttributeDescription(((WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()), descriptionAttribute, this.Parent.GetType() != typeof(GridColumnsNode));
					}
					return true;
				case "Width":
				case "Height":
					// Width and Height share this case. The attribute property read is GxWidth or
					// GxHeight according to the requested name, and the default is empty for grid
					// columns or when the reference does not resolve.
					if (properties.GetPropertyValue<KBObjectReference>("Attribute") == null) value = "";
					else
					{
						Attribute sizeAttribute = this.GetAttribute();
						if (sizeAttribute == null || this.Parent is GridColumnsNode) value = "";
						else value = ((PropertiesObject)sizeAttribute).GetPropertyValue<string>(propertyName.Equals("Width") ? "GxWidth" : "GxHeight");
					}
					return true;
				case "AlternateText":
					// Only bitmap attributes get a default alternate text, equal to the
					// description; for any other type this returns false and leaves no default.
					value = null;
					if (this.IsImageAttribute(properties.GetPropertyValue<KBObjectReference>("attribute"), this.FormDesignerPart.Model))
						value = properties.GetPropertyValue<string>("description");
					return value != null;
				case "Theme":
					value = null;
					// Theme defaults by placement. A grid column gets Attribute_Image_Grid for
					// bitmaps and Attribute_Grid otherwise, a filter gets Attribute_Filter, an
					// attributes section under a grid or multiple selection gets Attribute_Box,
					// and anything else gets Attribute_Trn. A grid column without an attribute
					// leaves value null and returns false.
					if (this.Parent.GetType() == typeof(GridColumnsNode))
					{
						if (properties.GetPropertyValue<KBObjectReference>("Attribute") != null)
						{
							if (this.GetAttribute().Type == eDBType.BITMAP)
								value = new ClassType(this.FormDesignerPart.Model, "Attribute_Image_Grid");
							else
								value = new ClassType(this.FormDesignerPart.Model, "Attribute_Grid");
						}
					}
					else if (this.IsInsideParentType<FiltersNode>())
					{
						value = new ClassType(this.FormDesignerPart.Model, "Attribute_Filter");
					}
					else
					{
						AttributesNode attributesNode = this.GetParent<AttributesNode>();
						if (attributesNode != null && (attributesNode.Parent is BaseGridNode || attributesNode.Parent is MultipleSelectionNode))
							value = new ClassType(this.FormDesignerPart.Model, "Attribute_Box");
						else
							value = new ClassType(this.FormDesignerPart.Model, "Attribute_Trn");
					}
					return value != null;
				case "DescriptionTheme":
					value = GetDescriptionThemeDefaultValue();
					return true;
				case "ShowInExtraSmall":
					// ShowInExtraSmall is decided either from the grid's base transaction or, when
					// there is none, from this node's position among its siblings.
					BaseGridNode parentGrid = this.GetParentBaseGridNode();
					if (parentGrid != null && parentGrid.BaseTrn != null)
					{
						Transaction transaction = parentGrid.BaseTrn.GetKBObject(this.FormDesignerPart.Model) as Transaction;
						IEnumerable<TransactionAttribute> trnAttributes = transaction.Structure.GetAttributes().Where(tAtt => tAtt.Name == (string)Attribute.GetName(this.FormDesignerPart.Model));
						// The Where filter matches transaction attributes by name. Only the first
						// match's IsDescriptionAttribute decides the value, and no match gives
						// false.
						value = trnAttributes != null && trnAttributes.Count() > 0 && trnAttributes.First().IsDescriptionAttribute;
					}
					else
					{
						// Without a base transaction only the first child of the parent defaults
						// to visible on extra-small screens; with three columns, the first gets
						// true and the other two false.
						value = ((IEnumerable<BaseDesignerNode>)((BaseDesignerNode)this.Parent).Children).First() == this;
					}
					return true;
				case "ShowInMedium":
					value = properties.GetPropertyValue<bool>("ShowInLarge");
					return true;
				case "ShowInSmall":
					value = properties.GetPropertyValue<bool>("ShowInMedium");
					return true;
				case "LeftTextTheme":
					// Non-responsive forms use TextBlock_LeftText and responsive forms use
					// SideLabel; a value is always set, so this case always returns true.
					if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.ResponsiveWebForm)
						value = new ClassType(this.FormDesignerPart.Model, "TextBlock_LeftText");
					else
						value = new ClassType(this.FormDesignerPart.Model, "SideLabel");
					return value != null;
				case "RightTextTheme":
					if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.ResponsiveWebForm)
						value = new ClassType(this.FormDesignerPart.Model, "TextBlock_RightText");
					else
						value = new ClassType(this.FormDesignerPart.Model, "SideLabel");
					return value != null;
				case "SelectedKey":
					// Starts from false so that a node outside a grid, outside GridAttributes, or
					// in a grid without a base transaction is never a key by default.
					value = false;
					BaseGridNode selectionGrid = this.GetParent<BaseGridNode>();
					if (selectionGrid != null && selectionGrid.GridAttributes.Contains(this) && selectionGrid.BaseTrn != null)
					{
						Transaction baseTransaction = selectionGrid.BaseTrn.GetKBObject(this.FormDesignerPart.Model) as Transaction;
						// Compares names of the root level's primary key attributes with this
						// node's attribute name; a match makes this node part of the selection key
						// by default.
						if (((TransactionLevel)baseTransaction.Structure.Root).PrimaryKey.Find(trnAtt => trnAtt.Name == (Attribute.GetKBObject(this.FormDesignerPart.Model) as Attribute).Name) != null)
							value = true;
					}
					return true;
				case "AutoResize":
					// Without an attribute AutoResize defaults to true; otherwise it mirrors the
					// attribute's own AutoResize property.
					if (properties.GetPropertyValue<KBObjectReference>("Attribute") == null)
						value = true;
					else
						value = ((PropertiesObject)this.GetAttribute()).GetPropertyValue<bool>("AutoResize");
					return true;
				default:
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}
		}

		// Picks the default description class. A responsive form always uses "Label". Otherwise
		// filters, grid or multiple-selection attribute sections, and transaction-style sections
		// get their own base class, with "_Block" added when DescriptionLayout is "Top". For
		// example, a section under a grid with a Top layout gives TextBlock_BoxTitle_Block.
		// ForceGenerateSeparateDescription compares the chosen theme with this value.
		private ClassType GetDescriptionThemeDefaultValue()
		{
			if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.ResponsiveWebForm)
				return new ClassType(this.FormDesignerPart.Model, "Label");

			if (this.IsInsideParentType<FiltersNode>())
				return new ClassType(this.FormDesignerPart.Model, string.Format("TextBlock_FilterDesc{0}", this.DescriptionLayout == "Top" ? "_Block" : ""));

			var parent = this.GetParent<AttributesNode>();
			if (parent != null && (parent.Parent is BaseGridNode || parent.Parent is MultipleSelectionNode))
				return new ClassType(this.FormDesignerPart.Model, string.Format("TextBlock_BoxTitle{0}", this.DescriptionLayout == "Top" ? "_Block" : ""));

			return new ClassType(this.FormDesignerPart.Model, string.Format("TextBlock_TrnAttDesc{0}", this.DescriptionLayout == "Top" ? "_Block" : ""));
		}

		private BaseGridNode GetParentBaseGridNode()
		{
			// Walks up through every ancestor, starting at the parent, and returns the first
			// BaseGridNode, or null when the root is passed without finding one.
			BaseDesignerNode node = (BaseDesignerNode)this.Parent;
			while (node != null)
			{
				if (node is BaseGridNode)
					return (BaseGridNode)node;

				node = (BaseDesignerNode)node.Parent;
			}

			return null;
		}

		// Answers visibility requests for every property that carries a visibility resolver
		// attribute. Most rules hide grid-column-only properties elsewhere and form-only
		// properties in grid columns. Unlisted names throw WebPanelDesignerException, so the
		// switch must stay in step with the attributes.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Width":
				case "Height":
					return propertyBag.GetPropertyValue<bool>("AutoResize") == false;
				case "Tooltip":
					return propertyBag.GetPropertyValue<bool>("Visible");
				case "NoSkip":
					return this.Parent.GetType() != typeof(GridColumnsNode);
				case "LeftText":
				case "RightText":
					// Reads this node's own Visible, not the bag's value, together with the parent
					// type.
					return Visible && this.Parent.GetType() != typeof(GridColumnsNode);
				case "DescriptionTheme":
					return !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("Description")) && this.Parent.GetType() != typeof(GridColumnsNode);
				case "IncludeAggregation":
					// Uses the same rule as GetEffectiveIncludeAggregation: only grid columns
					// whose attribute is numeric can aggregate.
					if (!(this.Parent is GridColumnsNode))
						return false;
					var aggregationAttribute = this.Attribute?.GetKBObject(this.Model) as Attribute;
					return aggregationAttribute != null && aggregationAttribute.Type == eDBType.NUMERIC;
				case "Display":
					var attribute = this.Attribute?.GetKBObject(this.Model) as Attribute;
					// Display only applies to binary attributes, matching the PROP_BLOB_DISPLAY
					// entry added during generation.
					return attribute != null && attribute.Type == eDBType.BINARY;
				case "LeftTextTheme":
					return Visible && !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("LeftText")) && this.Parent.GetType() != typeof(GridColumnsNode);
				case "RightTextTheme":
					return Visible && !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("RightText")) && this.Parent.GetType() != typeof(GridColumnsNode);
				case "ConditionalCellClasses":
					return (this.Parent is GridColumnsNode);
				case "AlternateText":
					return this.IsImageAttribute(propertyBag.GetPropertyValue<KBObjectReference>("attribute"),
						this.FormDesignerPart.Model);
				case "ShowInSmall":
				case "ShowInMedium":
				case "ShowInLarge":
				case "ShowInExtraSmall":
					// The breakpoint flags matter only for grid columns on responsive forms, where
					// GetResponsiveColumnClasses consumes them.
					return ((this.Parent is GridColumnsNode)) && (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.ResponsiveWebForm;
				case "AllowRuntimeColumnSelection":
					// Both selection flags read AllowRuntimeColumnSelection from the grid that is
					// the parent of GridColumnsNode, so that grandparent is expected to be a
					// GridNode.
					return (this.Parent is GridColumnsNode) && (((BaseDesignerNode)this.Parent).Parent as GridNode).AllowRuntimeColumnSelection;
				case "SelectedByDefault":
					return (this.Parent is GridColumnsNode) && (((BaseDesignerNode)this.Parent).Parent as GridNode).AllowRuntimeColumnSelection && this.AllowRuntimeColumnSelection;
				case "UseInExport":
					return (this.Parent is GridColumnsNode) && (((BaseDesignerNode)this.Parent).Parent as GridNode).ShouldGenerateExport();
				default:
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
			}
		}

		// Returns true only when the reference is set, resolves to an Attribute, and that
		// attribute's type is BITMAP.
		private bool IsImageAttribute(KBObjectReference kbObjectReference, KBModel model)
		{
			if (kbObjectReference != null)
			{
				var attr = kbObjectReference.GetKBObject(model) as Attribute;
				if (attr != null)
					return attr.Type == eDBType.BITMAP;
			}
			return false;
		}

		public string GenerateWebDescription
		{
			get
			{
				// Builds a text block control named TextBlock_att_ plus InternalName, with the
				// description class when set and an empty class otherwise.
				return Genexus.Common.Helpers.WebForm.TextBlock(
					string.Format("TextBlock_att_{0}", this.InternalName),
					this.DescriptionTheme != null ? this.DescriptionTheme.ToString() : string.Empty,
					this.Description);
			}
		}

		// Builds the control properties for an attribute outside grids, in a fixed order.
		// Dictionary.Add throws on a duplicate key, so ControlInfo must not add GxFormat,
		// AutoResize, title, alt, GxWidth, GxHeight or PROP_BLOB_DISPLAY.
		private Dictionary<string, Object> GetPropertiesForAttributesSectionAttribute()
		{
			Dictionary<string, Object> properties = new Dictionary<string, Object>();
			// Enum.GetValues lists values sorted by their underlying numbers; if Format is the
			// third value there, GxFormat is 2.
			properties.Add("GxFormat", Array.IndexOf(Enum.GetValues(typeof(Format_Enum)), this.Format));

			ControlInfoNode controlInfoNode;
			// A ControlInfo child is optional; when present it adds its own control properties
			// into the same dictionary.
			if (this.SelectSingleElement("ControlInfo") is ControlInfoNode)
			{
				controlInfoNode = (ControlInfoNode)this.SelectSingleElement("ControlInfo");
				controlInfoNode.GetControlInfoProperties(properties);
			}

			properties.Add("AutoResize", this.AutoResize);

			if (!string.IsNullOrEmpty(this.Tooltip))
				properties.Add("title", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.ParseQuotesInText(this.Tooltip));

			if (!string.IsNullOrEmpty(this.AlternateText))
				properties.Add("alt", this.AlternateText);

			// Explicit sizes are written only when auto-resize is off; an empty Width or Height
			// adds no key.
			if (!this.AutoResize)
			{
				if (!string.IsNullOrEmpty(this.Width))
					properties.Add("GxWidth", this.Width);

				if (!string.IsNullOrEmpty(this.Height))
					properties.Add("GxHeight", this.Height);
			}

			var attribute = this.Attribute?.GetKBObject(this.Model) as Attribute;

			if (attribute?.Type == eDBType.BINARY)
				properties.Add("PROP_BLOB_DISPLAY", this.Display);

			return properties;
		}
		// Builds the column properties for a grid attribute. The keys differ from the form version
		// (ColAutoResize, ColWidth, Height), and GxFormat is added after ControlInfo here, so
		// ControlInfo must not add it either or Add throws.
		private Dictionary<string, Object> GetPropertiesForGridAttribute()
		{
			Dictionary<string, Object> properties = new Dictionary<string, Object>();

			properties.Add("ReturnOnClick", this.ReturnOnClick);
			// A clickable column that returns on click is also marked read-only.
			if (this.ReturnOnClick)
				properties.Add("ColReadOnly", true);

			ControlInfoNode controlInfoNode;
			if (this.SelectSingleElement("ControlInfo") is ControlInfoNode)
			{
				controlInfoNode = (ControlInfoNode)this.SelectSingleElement("ControlInfo");
				controlInfoNode.GetControlInfoProperties(properties);
			}

			properties.Add("ColAutoResize", this.AutoResize);

			if (!string.IsNullOrEmpty(this.Tooltip))
				properties.Add("title", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.ParseQuotesInText(this.Tooltip));

			if (!string.IsNullOrEmpty(this.AlternateText))
				properties.Add("alt", this.AlternateText);

			if (!this.AutoResize)
			{
				if (!string.IsNullOrEmpty(this.Width))
					properties.Add("ColWidth", this.Width);

				if (!string.IsNullOrEmpty(this.Height))
					properties.Add("Height", this.Height);
			}
			properties.Add("GxFormat", Array.IndexOf(Enum.GetValues(typeof(Format_Enum)), this.Format));

			var attribute = this.Attribute?.GetKBObject(this.Model) as Attribute;
			if (attribute?.Type == eDBType.BINARY)
				properties.Add("PROP_BLOB_DISPLAY", this.Display);

			return properties;
		}

		// Produces HTML form markup. Grid columns become one grid attribute whose ColumnClass is
		// set last, so it overrides any ColumnClass from ControlInfo. Other placements emit the
		// optional left text block, the attribute, then the optional right text block, in that
		// order.
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

			if (this.Parent is GridColumnsNode)
			{
				var properties = this.GetPropertiesForGridAttribute();

				// The sorting class is requested only when an order exists for this column and the
				// settings ask for server-side column header sorting.
				properties["ColumnClass"] = string.Join(" ", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetHTMLColumnClasses(ShouldGenerateOrderOnColumnTitle() && ((WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).GenerateColumnHeaderSortingInServer));

				sb.Append(Genexus.Common.Helpers.WebForm.GridAttribute(
					(string)this.Attribute.GetName(this.FormDesignerPart.Model), this.Theme != null ? this.Theme.ToString() : string.Empty,
					this.Description, this.Visible, null, properties)
				);
			}

			else
			{

				var attributeName = (string)this.Attribute.GetName(this.FormDesignerPart.Model);
				var properties = this.GetPropertiesForAttributesSectionAttribute();

				// Generate Left Text
				if (!string.IsNullOrEmpty(this.LeftText))
				{
					sb.Append(Genexus.Common.Helpers.WebForm.TextBlock(
						string.Format("{0}_att_LeftText", this.InternalName),
						this.LeftTextTheme != null ? this.LeftTextTheme.ToString() : string.Empty,
						this.LeftText));
				}

				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Attribute(attributeName, this.Theme != null ? this.Theme.ToString() : string.Empty, null, properties));

				// Generate Right Text
				if (!string.IsNullOrEmpty(this.RightText))
				{
					sb.Append(Genexus.Common.Helpers.WebForm.TextBlock(
						string.Format("{0}_att_RightText", this.InternalName),
						this.RightTextTheme != null ? this.RightTextTheme.ToString() : string.Empty,
						this.RightText));
				}
			}

			return sb.ToString();
		}

		// Chooses the abstract (responsive) markup by placement: grid column markup for
		// GridColumnsNode parents, attributes-section markup otherwise.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			if (this.Parent is GridColumnsNode)
				return this.GetResponsiveWebFormGrid();

			return this.GetResponsiveWebFormAttributesSection();
		}

		private string GetResponsiveWebFormAttributesSection()
		{
			var properties = this.GetPropertiesForAttributesSectionAttribute();

			this.AppendAbstractSpecificProperties(properties);

			return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Attribute(
				(string)this.Attribute.GetName(this.FormDesignerPart.Model),
				this.Theme != null ? this.Theme.ToString() : string.Empty,
				this.Description,
				null,
				properties);
		}

		private void AppendAbstractSpecificProperties(Dictionary<string, object> properties)
		{
			// Turns the built-in label off when there is no description or when the description is
			// generated as a separate control.
			if (string.IsNullOrEmpty(this.Description) || WebFormHelper.ShouldGenerateSeparateDescription(this))
			{
				properties["labelPosition"] = "None";
			}
		}

		private string GetResponsiveWebFormGrid()
		{
			var properties = this.GetPropertiesForGridAttribute();

			// Column classes combine whether column filters exist for this column, whether
			// server-side header sorting applies, and the four breakpoint flags.
			properties["ColumnClass"] = string.Join(" ", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClasses(
																	this.GetParent<GridNode>().ColumnFiltersExistForColumn(this),
																	this.ShouldGenerateOrderOnColumnTitle()
																		&& ((WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).GenerateColumnHeaderSortingInServer,
																	this.ShowInExtraSmall,
																	this.ShowInSmall,
																	this.ShowInMedium,
																	this.ShowInLarge)
																.ToArray());

			// Visibility is passed as ColVisible so the generated column itself carries the
			// Visible setting.
			properties["ColVisible"] = this.Visible;

			return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SimpleGridAttribute(
				(string)this.Attribute.GetName(this.FormDesignerPart.Model),
				this.Theme != null ? this.Theme.ToString() : string.Empty,
				this.Description,
				null,
				properties);
		}

		//Considering that the filter UI in responsive is different than the non responsive, we need to know if the attribute has some filter configured for detailed section.
		internal bool DetailedSectionFilterExistsForAttribute()
		{
			var parentGrid = this.GetParent<BaseGridNode>();
			// Searches every Variable element below the grid's FiltersNode for one based on this
			// attribute whose effective display location is the detailed section; a missing grid
			// or FiltersNode gives false.
			return (parentGrid?.GetChildByType<FiltersNode>()?.SelectElements(".//Variable").FirstOrDefault(
				v => (v as VariableNode)?.BasedOn?.ObjKey == this.Attribute.EntityKey &&
				(v as VariableNode)?.GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.DetailedSection)
			!= null);
		}

		//Considering that the filter UI in responsive is different than the non responsive, we need to know if the attribute has some filter configured for columns section.
		internal bool ColumnFilterExistsForAttribute()
		{
			var parentGrid = this.GetParent<BaseGridNode>();
			// Same search as above, but it matches filters shown in the columns section.
			return (parentGrid?.GetChildByType<FiltersNode>()?.SelectElements(".//Variable").FirstOrDefault(
				v => (v as VariableNode)?.BasedOn?.ObjKey == this.Attribute.EntityKey &&
				(v as VariableNode)?.GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.ColumnsSection)
			!= null);
		}

		internal bool OrderExistsForAttribute()
		{
			var parentGrid = this.GetParent<BaseGridNode>();
			var parentOrders = parentGrid?.GetChildByType<OrdersNode>();
			// Looks only at SimpleOrderNode children directly under the grid's OrdersNode and
			// matches them by attribute entity key; with no grid or no OrdersNode the result is
			// false.
			return (parentOrders?.GetChildrenByType<Nodes.SimpleOrderNode>().FirstOrDefault(
				s => s.Attribute.EntityKey == this.Attribute.EntityKey)
			!= null);
		}

		private bool ShouldGenerateOrderOnColumnTitle()
		{
			// Sorting on the column title applies only when the nearest GridNode generates
			// ordering through its user control and an order exists for this attribute.
			GridNode parentNode = this.GetParent<GridNode>();
			if (parentNode != null && parentNode.ShouldGenerateOrderByUserControl())
				return this.OrderExistsForAttribute();

			return false;
		}

		// Lazily yields the variables this node needs, each paired with a VariableDef id from the
		// class attributes. The id decides the generated name returned later by the *VariableName
		// properties. Outside any grid only the first three checks can yield, because the method
		// stops before the summary and aggregation checks.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varParts)
		{
			// The grid key variable takes its type from the attribute and is needed only for
			// selected-key attributes of a grid that generates a grid key.
			if (this.SelectedKey && this.NeedShowGridKey)
			{
				var currentVariable = new Variable(varParts);
				var attribute = this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Attribute;
				currentVariable.AttributeBasedOn = attribute;
				yield return new FormVariable(currentVariable, "GridKey");
			}

			// A Boolean IsVisible variable is declared only for visible columns of grids that
			// allow runtime column selection and generate grid settings.
			if (this.Visible && this.NeedsIsVisibleVariable())
			{
				var typeSelectionColumn = new Variable(varParts);
				typeSelectionColumn.Type = eDBType.Boolean;
				yield return new FormVariable(typeSelectionColumn, "IsVisibleVariable");
			}

			if (this.GenerateRowSelectionVariable)
			{
				var typeSelectionId = new Variable(varParts);
				typeSelectionId.AttributeBasedOn = this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Attribute;
				yield return new FormVariable(typeSelectionId, "RowSelectionVariable");
			}

			var parentGrid = this.GetParent<BaseGridNode>();
			if (parentGrid == null)
				yield break;

			// A selection summary variable, typed like the attribute, is declared only when the
			// grid lists this item in its summary.
			if (parentGrid.ContainsGridItemInSummary(this))
			{
				var stringSelectionSummary = new Variable(varParts);
				stringSelectionSummary.AttributeBasedOn = this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Attribute;
				yield return new FormVariable(stringSelectionSummary, "SelectionSummaryVariable");
			}

			if (this.GetEffectiveIncludeAggregation() != IncludeAggregation_Enum.Nothing)
			{
				var attribute = this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Attribute;
				var currentVariable = new Variable(varParts);

				currentVariable.Type = eDBType.NUMERIC;
				// The aggregation variable copies the attribute's decimals, sign and
				// thousand-separator setting, taking the separator from the domain when the
				// attribute has one.
				currentVariable.Decimals = attribute.Decimals;
				currentVariable.Signed = attribute.Signed;
				if (attribute.DomainBasedOn != null)
					Genexus.Common.Properties.ATT.SetThousandSeparator((IPropertyBag)currentVariable, Genexus.Common.Properties.ATT.GetThousandSeparator((IPropertyBag)attribute.DomainBasedOn));
				else
					Genexus.Common.Properties.ATT.SetThousandSeparator((IPropertyBag)currentVariable, Genexus.Common.Properties.ATT.GetThousandSeparator((IPropertyBag)attribute));
				// Length is the knowledge base's MAX_NUMERIC_LEN rather than the attribute length,
				// so a total can hold more digits than a single value.
				currentVariable.Length = ((PropertiesObject)this.Model.KB.Properties).GetPropertyValue<int>("MAX_NUMERIC_LEN");

				yield return new FormVariable(currentVariable, "AggregationVariable");
			}
		}

		public string DescriptionLayout
		{
			get
			{
				// Takes the layout from the nearest AttributesNode, then from the nearest
				// FiltersNode, when either implements IDescriptionsLayout; otherwise it is "Left".
				// Only "Top" changes the description classes chosen in
				// GetDescriptionThemeDefaultValue.
				IDescriptionsLayout parentDescriptionLayout = Jalnora.SELDAZO.ObjectDesigner.Helpers.CommonHelpers.GetParentType<AttributesNode>(this) as IDescriptionsLayout;

				if (parentDescriptionLayout != null)
					return parentDescriptionLayout.DescriptionsLayout;

				parentDescriptionLayout = Jalnora.SELDAZO.ObjectDesigner.Helpers.CommonHelpers.GetParentType<FiltersNode>(this) as IDescriptionsLayout;

				if (parentDescriptionLayout != null)
					return parentDescriptionLayout.DescriptionsLayout;

				return "Left";
			}
		}

		/// <summary>
		/// Indicates whether the grid in which it is contained
		/// is a multirow grid.
		/// </summary>
		bool IsMultirowGridData
		{
			get
			{
				// Finds the nearest MultipleSelectionNode and checks whether this node is among
				// the GridAttributes of its BaseGridNode child; any missing link gives false.
				MultipleSelectionNode multipleSelection = Jalnora.SELDAZO.ObjectDesigner.Helpers.CommonHelpers.GetParentType<MultipleSelectionNode>(this);

				if (multipleSelection != null)
				{
					BaseGridNode multirowGrid = multipleSelection.GetChildByType<BaseGridNode>();
					if (multirowGrid != null)
						return multirowGrid.GridAttributes.Contains(this);
				}

				return false;
			}
		}

		internal bool NeedShowGridKey
		{
			get
			{
				BaseGridNode parentGrid = base.GetParent<BaseGridNode>();
				// True only when this node is a grid attribute of its enclosing grid and that grid
				// generates a grid key; GetVariables uses it with SelectedKey.
				return parentGrid != null && parentGrid.GridAttributes.Contains(this) && parentGrid.NeedGenerateGridKey;
			}
		}
		public string GridKeyVariableName
		{
			get
			{
				return this.GetVariableNameFromId("GridKey");
			}
		}

		public string AggregationVariableName
		{
			get
			{
				return this.GetVariableNameFromId("AggregationVariable");
			}
		}

		public IncludeAggregation_Enum GetEffectiveIncludeAggregation()
		{
			// Aggregation is effective only for grid columns bound to a numeric attribute; in
			// every other case the stored IncludeAggregation is ignored and Nothing is returned.
			if (!(this.Parent is GridColumnsNode)) return IncludeAggregation_Enum.Nothing;
			var attribute = this.Attribute?.GetKBObject(this.Model) as Attribute;
			if (attribute == null || attribute.Type != eDBType.NUMERIC) return IncludeAggregation_Enum.Nothing;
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
		public bool GenerateRowSelectionVariable
		{
			get
			{
				// A row selection variable is generated for grid attributes of grids that use the
				// new row selection, except when the attribute's data type is one that
				// EDBTypeHelper reports as unsupported for selection.
				BaseGridNode parentGrid = this.GetParent<BaseGridNode>();
				if (parentGrid != null && parentGrid.GridAttributes.Contains(this) && parentGrid.ShouldGenerateNewRowSelection())
				{
					return !EDBTypeHelper.IsSelectionUnsupportedDataType(this.Attribute, this.FormDesignerPart.Model);
				}
				else
					return false;
			}
		}

		private bool NeedsIsVisibleVariable()
		{
			var parentGrid = this.GetParent<GridNode>();
			return parentGrid != null && parentGrid.AllowRuntimeColumnSelection && parentGrid.ShouldGenerateGridSettings();
		}

		public bool IsSelectedKey()
		{
			return this.SelectedKey;
		}

		public string GetColumnFiltersSectionControlName()
		{
			return this.GetControlNameFromId("ColumnsFilterSection");
		}

		// Emits one event line that assigns the column header class. On responsive forms it uses
		// the breakpoint and filter classes; otherwise it uses the HTML column classes with the
		// server-sorting setting.
		internal void AppendColumnHeaderInitialization(StringBuilder sb)
		{
			var attributeName = (string)this.Attribute.GetName(this.FormDesignerPart.Model);
			List<string> columnClasses;
			if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.ResponsiveWebForm)
			{
				columnClasses = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClasses(
																this.GetParent<GridNode>().ColumnFiltersExistForColumn(this),
																this.ShouldGenerateOrderOnColumnTitle(),
																this.ShowInExtraSmall,
																this.ShowInSmall,
																this.ShowInMedium,
																this.ShowInLarge);
			}
			else
			{
				columnClasses = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetHTMLColumnClasses(ShouldGenerateOrderOnColumnTitle() && ((WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).GenerateColumnHeaderSortingInServer);
			}

			// Each class becomes a ThemeClass term joined by a space literal, so ["A","B"] becomes
			// ThemeClass:A + !" " + ThemeClass:B. An empty list yields an empty right-hand side.
			string responsiveClassName = string.Join(" + !\" \" + ", columnClasses.Select(s => $"ThemeClass:{s}").ToArray());

			sb.AppendLine(attributeName + ".ColumnHeaderClass = " + responsiveClassName);
		}

		// Emits the column class assignment for each row. Without conditional classes it is one
		// assignment that includes rowClass when given. Otherwise it emits a Do Case block where
		// each condition adds its own class and the Otherwise branch adds rowClass.
		public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
		{
			var attributeName = (string)Attribute.GetName(this.FormDesignerPart.Model);

			List<string> columnClasses;
			if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.ResponsiveWebForm)
			{
				columnClasses = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClasses(
																this.GetParent<GridNode>().ColumnFiltersExistForColumn(this),
																this.ShouldGenerateOrderOnColumnTitle(),
																this.ShowInExtraSmall,
																this.ShowInSmall,
																this.ShowInMedium,
																this.ShowInLarge);
			}
			else
			{
				columnClasses = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetHTMLColumnClasses(ShouldGenerateOrderOnColumnTitle() && ((WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).GenerateColumnHeaderSortingInServer);
			}

			string responsiveClassName;

			// Both a null property and an empty class list take the single-assignment path.
			if (ConditionalCellClasses == null || Jalnora.Common.Collections.Enumerable.IsEmpty(ConditionalCellClasses.ConditionalClasses))
			{
				if (!string.IsNullOrEmpty(rowClass))
					columnClasses.Add(rowClass);

				responsiveClassName = string.Join(" + !\" \" + ", columnClasses.Select(s => $"ThemeClass:{s}").ToArray());

				sb.AppendLine(attributeName + ".ColumnClass = " + responsiveClassName);
				return;
			}

			//Case "Condition"
			//	ColumnClass = AElement_Class
			//Otherwise
			//	ColumnClass = AElement_Class + MyRowClass
			//EndCase

			responsiveClassName = string.Join(" + !\" \" + ", columnClasses.Select(s => $"ThemeClass:{s}").ToArray());

			sb.AppendLine("Do Case");
			foreach (var conditionalClass in ConditionalCellClasses.ConditionalClasses)
			{
				sb.AppendLine("Case " + conditionalClass.Condition);
				sb.AppendLine(attributeName + ".ColumnClass = " + responsiveClassName + " + !\" \" + ThemeClass:" + conditionalClass.ClassName);
			}

			sb.AppendLine("Otherwise");
			if (!string.IsNullOrEmpty(rowClass))
				columnClasses.Add(rowClass);

			responsiveClassName = string.Join(" + !\" \" + ", columnClasses.Select(s => $"ThemeClass:{s}").ToArray());

			sb.AppendLine(attributeName + ".ColumnClass = " + responsiveClassName);
			sb.AppendLine("EndCase");
		}

		private void HideAttribute(StringBuilder sb)
		{
			// HTML forms always hide the attribute control itself. Other generators hide either
			// the attribute or its table container, depending on WebFormHelper.ShouldHideItem.
			if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.HTMLWebForm)
			{
				sb.AppendLine(Attribute.GetName(this.FormDesignerPart.Model) + ".Visible = False");
				return;
			}

			if (WebFormHelper.ShouldHideItem(this))
				sb.AppendLine(Attribute.GetName(this.FormDesignerPart.Model) + ".Visible = False");
			else
				sb.AppendLine(this.GetTableContainerControlName() + ".Visible = False");
		}

		public void AppendInitializationCode(StringBuilder sb)
		{
			// Grid columns and free-style grid items are skipped here: columns rely on ColVisible
			// and IsVisible variables, and free-style items use AppendFreeStyleRefreshCode.
			if (this.Parent is GridColumnsNode || base.IsInsideParentType<FreeStyleGridNode>())
				return;

			if (!Visible)
				HideAttribute(sb);
		}

		public void AppendFreeStyleRefreshCode(StringBuilder sb)
		{
			if (!this.Visible)
			{
				HideAttribute(sb);
			}
		}

		public eDBType DataType
		{
			// Expects the reference to resolve to an Attribute; if the resolved object is of
			// another type, the as-cast yields null and reading Type throws.
			get { return (this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Type; }
		}

		public ITypedObject TypeInfo
		{
			get { return this.GetAttribute(); }
		}

		public string ValueExpression
		{
			// Returns the attribute's name, with the same precondition as DataType;
			// EffectiveVarAttName reuses it.
			get { return (this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Name; }
		}

		public string EffectiveVarAttName
		{
			get { return this.ValueExpression; }
		}

		public bool Required
		{
			get { return false; }
		}

		public bool ForceGenerateSeparateDescription
		{
			get
			{
				// True when the description class in use differs from the computed default. For
				// example, a responsive form whose DescriptionTheme is anything other than "Label"
				// forces a separate description control.
				return DescriptionTheme.ToString() != GetDescriptionThemeDefaultValue().ToString();
			}
		}

		public bool IsVariableControl => true;

		public string GetContextualHelpValue()
		{
			return string.Empty;
		}

		public string GetContextualHelpImageControlName()
		{
			return null;
		}

		public bool ShouldBeIncludedInForm()
		{
			return true;// This nodes are always in form
		}

		public string GetDescriptionTheme()
		{
			if (this.DescriptionTheme != null)
				return this.DescriptionTheme.ToString();

			return string.Empty;
		}

		public string GetTableContainerControlName()
		{
			return GetControlNameFromId("TableContainer");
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


		public string[] GetAvailableClasses()
		{
			// Splits the comma-separated AvailableConditionalClasses setting and trims each entry,
			// so "A, B ,C" gives A, B and C. Empty entries such as the middle of "A,,B" are kept
			// as empty strings.
			return ((WebPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).AvailableConditionalClasses.Split(new char[] { ',' }).Select(x => x.Trim()).ToArray();
		}

		public void AppendAssignmentValueCode(StringBuilder sb)
		{
		}

		public bool GetHasRunTimeColumnSelection()
		{
			return AllowRuntimeColumnSelection;
		}

		public void AppendGetColumnSelectionVisibilityCode(StringBuilder sb)
		{
		}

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
			return this.GetAttribute();
		}

		public override int GetHelpPageId()
		{
			// Grid columns and other placements point to different help pages.
			if (this.Parent is GridColumnsNode)
				return 20007;
			else
				return 19988;
		}

		// Explicit IGridItem implementation that exposes InternalName as a string.
		string IGridItem.InternalName => (string)this.InternalName;
	}
}
