/*
 * Defines the designer node that places one knowledge-base attribute on a generated web panel,
 * either as a grid column (parent GridColumnsNode) or as a field inside an attributes, filters or
 * similar section. Its settings live in the node's property bag. GetDefaultValue and
 * IsVisibleProperty answer, by property name, what default each resolver-tagged property gets and
 * whether the designer shows it. They decide mostly from the parent node, the attribute's data
 * type and whether the root form uses the Responsive generator. Generation then reads those
 * properties: GetWebForm and GetAbstractWebForm build form markup, GetVariables declares helper
 * variables, and the Append* methods write event code lines into a StringBuilder. The attribute is
 * resolved from the model on each use rather than cached.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Language;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The control and variable ids declared here are the ones later passed to GetControlNameFromId
	// and GetVariableNameFromId in this class, for example "TableContainer", "GridKey",
	// "AggregationVariable" and "ColumnsFilterSection". The FormVariable ids yielded by
	// GetVariables must match these VariableDef ids. Each name template embeds {InternalName},
	// which ties the generated names to the node's internal name.
	[NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(Icons), InternalNameVisible=true, InternalNameReadonly=true, CaptionProperties="Attribute",ImageProperties="NoSkip: Visible:Required")]
	[ControlDef("TableContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "Table_Container_{InternalName}", true)]
	[IconDefAttribute("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(Icons))]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "TextBlock_var_Required_{InternalName}", true)]
	[IconDefAttribute("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
	[ControlDef("Label", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "TextBlock_var_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "{InternalName}_var_LeftText", true)]
	[ControlDef("RightText", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "{InternalName}_var_RightText", true)]
	[VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.Private, "IsVisible_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Private, "SelectionSummary_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Private, "S_{InternalName}", true)]
	[VariableDef("GridKey", VariableVisibilityType_Enum.Private, "GridKey_{InternalName}", true)]
	[VariableDef("AggregationVariable", VariableVisibilityType_Enum.Private, "Aggregation_{InternalName}", true)]
	[ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "RunTimeSelection_TextBlock_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "{InternalName}_ColumnsFilterSection", true)]
	public partial class AttributeNode : BaseDesignerNode, INoSkip,
		IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty,
		INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses,
		IGetCommands, Jalnora.SELDAZO.Common.Report.IDataItem
	{
		// Reacts only to a change of the "Attribute" property and ignores every other property.
		// The new attribute's name becomes the candidate internal name, and
		// FormDesignerPart.SetNewInternalName is then asked to apply it to this node.
		public void PropertyValueChangedHandler(object sender, PropertyValueChangedArgs e)
		{
			if (e.Name == "Attribute")
			{
				string candidateInternalName = (string)Attribute.GetName(FormDesignerPart.Model); 
				this.CandidateInternalName = candidateInternalName;
				this.FormDesignerPart.SetNewInternalName(this);
			}
		}

		// In a grid column NoSkip is passed as false. There it is hidden (see the NoSkip case in
		// IsVisibleProperty), so a stale stored value must not change the icon.
		public override string ImageName
		{
			get
			{
				if (this.Parent is GridColumnsNode)
				{ 
					return IconHelper.GetIconNameFromProperties(true, Visible, false, false);
				}
				return IconHelper.GetIconNameFromProperties(true, Visible, NoSkip, false);
			}
		}

		// Falls back to the base caption while no attribute is chosen. Otherwise the tree shows
		// the attribute's name rather than the internal name.
		public override string InternalCaption
		{
			get
			{
				if (Attribute == null)
					return base.InternalCaption;

				return (string)Attribute.GetName(FormDesignerPart.Model);
			}
		}

		// Lists the commands offered for this node. Nothing is offered unless the node sits
		// somewhere under a BaseGridNode. Each of the three commands appears only while the
		// matching item is absent: an order for the column title, a detail-section filter and a
		// column-header filter. An iterator, so the checks run lazily as the caller enumerates.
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

		// Resolves the stored reference against the current model. The "as" cast yields null when
		// the object found is not an Attribute, and callers such as the Width/Height default check
		// for that.
		public Attribute GetAttribute()
		{
			return Attribute.GetKBObject(FormDesignerPart.Model) as Attribute;
		}

        // Required reference: the settings forbid "none" and a missing object, so most members
        // read Attribute without a null check.
        [NodePropertyDefinition(NotNull = true)]
        [KBObjectReferenceSettings(typeof(Attribute), AllowNone = false, AllowMissingObject = false)]
        public KBObjectReference Attribute
		{
			get { return GetPropertyValue<KBObjectReference>("Attribute"); }
			set { SetPropertyValue("Attribute", value); }
		}

        // Its default comes from the "Description" case of GetDefaultValue: the attribute's
        // description, or the singular form of InternalName when no attribute is set.
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("Attribute")]
		public string Description
		{
			get { return GetPropertyValue<string>("Description"); }
			set { SetPropertyValue("Description", value); }
		}

		// Drives the icon (ImageName), the visibility of Tooltip, LeftText, RightText and their
		// themes, the hide code in AppendInitializationCode and the ColVisible grid property.
		[DefaultValue(true)]
        [CategoryAttribute("Form")]
        [NodePropertyDefinition]
		public bool Visible
		{
			get { return GetPropertyValue<bool>("Visible"); }
			set {SetPropertyValue("Visible", value);}
		}

		// Shown only outside grid columns, per its case in IsVisibleProperty.
		[CategoryAttribute("Form")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool NoSkip
		{
			get { return GetPropertyValue<bool>("NoSkip"); }
			set { SetPropertyValue("NoSkip", value); }
		}

        // Shown only while Visible is true in the property bag. When non-empty it is emitted as
        // the "title" property after its quotes are parsed.
        [CategoryAttribute("Form")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange:Visible")]
		public string Tooltip
		{
			get { return GetPropertyValue<string>("Tooltip"); }
			set { SetPropertyValue("Tooltip", value); }
		}

        // When non-empty, GetWebForm writes a text block named {InternalName}_att_LeftText before
        // the attribute. Hidden in grid columns and when the node is not visible.
        [BaseDesignerNodeVisibleResolver("OnParentChange:Visible")]
        [CategoryAttribute("Form")]
        [NodePropertyDefinition]
		public string LeftText
		{
			get { return GetPropertyValue<string>("LeftText"); }
			set { SetPropertyValue("LeftText", value); }
		}

        // Mirror of LeftText: emitted as a text block after the attribute.
        [BaseDesignerNodeVisibleResolver("OnParentChange:Visible")]
        [CategoryAttribute("Form")]
        [NodePropertyDefinition]
		public string RightText
		{
			get { return GetPropertyValue<string>("RightText"); }
			set { SetPropertyValue("RightText", value); }
		}

        // Emitted as "GxFormat", using the value's position in Enum.GetValues rather than its
        // numeric value (see GetPropertiesForAttributesSectionAttribute).
        [CategoryAttribute("Form")]
        [NodePropertyDefinition]
        public Format_Enum Format
		{
			get { return GetPropertyValue<Format_Enum>("Format"); }
			set { SetPropertyValue("Format", value); }
		}

		// Shown and defaulted only for BITMAP attributes, where the default is the Description. It
		// is emitted as "alt" when non-empty.
		[BaseDesignerNodeVisibleResolver("Attribute")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("Attribute")]
		[CategoryAttribute("Form")]
		public string AlternateText
		{
			get { return GetPropertyValue<string>("AlternateText"); }
			set { SetPropertyValue("AlternateText", value); }
		}
		// Only meaningful in grid columns. AppendConditionalCellClassCode turns each condition
		// into a Case branch of generated code.
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		[CategoryAttribute("Form")]
		public ConditionalThemeClasses ConditionalCellClasses
		{
			get { return GetPropertyValue<ConditionalThemeClasses>("ConditionalCellClasses"); }
			set { SetPropertyValue("ConditionalCellClasses", value); }
		}
		// Shown only for NUMERIC attributes in grid columns. GetEffectiveIncludeAggregation
		// applies the same test before honouring this value.
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		[CategoryAttribute("Form")]
		public IncludeAggregation_Enum IncludeAggregation
		{
			get { return GetPropertyValue<IncludeAggregation_Enum>("IncludeAggregation"); }
			set { SetPropertyValue("IncludeAggregation", value); }
		}
		
		[NodePropertyDefinition]
		[CategoryAttribute("Behaviour")]		
		[DefaultValue(false)]
		public bool ReturnOnClick
		{
			get { return GetPropertyValue<bool>("ReturnOnClick"); }
			set { SetPropertyValue("ReturnOnClick", value); }
		}

        // Its default is true only when the attribute belongs to the primary key of the grid's
        // base transaction (see the "SelectedKey" case of GetDefaultValue). When set, GetVariables
        // may add a GridKey variable.
        [NodePropertyDefinition]
		[CategoryAttribute("Behaviour")]
		[BaseDesignerNodeDefaultValueResolver("")]
		[Description("Include In Selection Key")]
		public bool SelectedKey
		{
			get { return GetPropertyValue<bool>("SelectedKey"); }
			set { SetPropertyValue("SelectedKey", value); }
		}

		// Shown only in grid columns whose GridNode allows runtime column selection. It also gates
		// SelectedByDefault.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[CategoryAttribute("Behaviour")]
		[DefaultValue(true)]
		public bool AllowRuntimeColumnSelection
		{
			get { return GetPropertyValue<bool>("AllowRuntimeColumnSelection"); }
			set { SetPropertyValue("AllowRuntimeColumnSelection", value); }
		}

		// Visible only when both the grid and this column allow runtime column selection.
		[NodePropertyDefinition]
		[CategoryAttribute("Behaviour")]
		[BaseDesignerNodeVisibleResolver("OnParentChange:AllowRuntimeColumnSelection")]
		[DefaultValue(true)]
		public bool SelectedByDefault
		{
			get { return GetPropertyValue<bool>("SelectedByDefault"); }
			set { SetPropertyValue("SelectedByDefault", value); }
		}

		// Shown only for grid columns whose GridNode generates an export.
		[NodePropertyDefinition]
		[CategoryAttribute("Behaviour")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue(true)]
		public bool UseInExport
		{
			get { return GetPropertyValue<bool>("UseInExport"); }
			set { SetPropertyValue("UseInExport", value); }
		}

        // Read through GetClassType, so a stored value wins and the "Theme" case of
        // GetDefaultValue supplies the placement-dependent default otherwise.
        [NodePropertyDefinition]
		[CategoryAttribute("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseClassTypeAttribute(BaseClassTypesEnum.ProEmpty)]
		[Description("Class")]
		public ClassType Theme
		{
			get { return GetClassType(this, "Theme"); }
			set { SetPropertyValue("Theme", value); }
		}

        // Hidden when Description is empty or the node is a grid column. Its default comes from
        // GetDescriptionThemeDefaultValue, which ForceGenerateSeparateDescription also compares
        // against.
        [NodePropertyDefinition]
		[CategoryAttribute("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseClassTypeAttribute(BaseClassTypesEnum.Datafield)]
		[Description("Description Class")]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Description")]
		public ClassType DescriptionTheme
		{
			get { return GetClassType(this, "DescriptionTheme"); }
			set { SetPropertyValue("DescriptionTheme", value); }
		}

		// Shown only for BLOB attributes. For those it is emitted as "PROP_BLOB_DISPLAY".
		[NodePropertyDefinition]
		[CategoryAttribute("Appearance")]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Attribute")]
		[DefaultValue(ATT.Display_Enum.Image)]
		public ATT.Display_Enum Display
		{
			get { return GetPropertyValue<ATT.Display_Enum>("Display"); }
			set { SetPropertyValue("Display", value); }
		}

		// Shown only when Visible, LeftText is non-empty and the node is not a grid column.
		// Defaults to "SideLabel" under the Responsive generator, otherwise "TextBlock_LeftText".
		[BaseDesignerNodeVisibleResolver("LeftText")]
		[NodePropertyDefinition]
		[CategoryAttribute("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseClassTypeAttribute(BaseClassTypesEnum.Datafield)]
		[Description("Left Text Class")]
		public ClassType LeftTextTheme
		{
			// Never returns null: an empty-named ClassType stands in when no class is resolved.
			get { return GetClassType(this, "LeftTextTheme") ?? new ClassType(FormDesignerPart.Model, string.Empty); }
			set { SetPropertyValue("LeftTextTheme", value); }
		}

		[BaseDesignerNodeVisibleResolver("RightText")]
		[NodePropertyDefinition]
		[CategoryAttribute("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseClassTypeAttribute(BaseClassTypesEnum.Datafield)]
		[Description("Right Text Class")]
		public ClassType RightTextTheme
		{
			// Never returns null, as with LeftTextTheme.
			get { return GetClassType(this, "RightTextTheme") ?? new ClassType(FormDesignerPart.Model, string.Empty); }
			set { SetPropertyValue("RightTextTheme", value); }
		}

        // Defaults to the attribute's own AutoResize property, or true without an attribute. When
        // true, Width and Height are hidden and not emitted.
        [NodePropertyDefinition]
		[CategoryAttribute("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("Attribute")]
		public bool AutoResize
		{
			get { return GetPropertyValue<bool>("AutoResize"); }
			set { SetPropertyValue("AutoResize", value); }
		}

		// The value is checked by MeasureValidResolver. Its default is the attribute's GxWidth,
		// but it is empty in grid columns or when no attribute resolves.
		[CategoryAttribute("Appearance")]
		[BaseDesignerNodeVisibleResolver("AutoResize")]
		[BaseDesignerNodeDefaultValueResolver("BasedOn")]
		[NodePropertyDefinition(ValidResolverType = typeof(Jalnora.Genexus.Common.Resolvers.MeasureValidResolver))]
		public string Width
		{
			get { return GetPropertyValue<string>("Width"); }
			set { SetPropertyValue("Width", value); }
		}

        // Same rules as Width, read from the attribute's GxHeight.
        [CategoryAttribute("Appearance")]
		[BaseDesignerNodeVisibleResolver("AutoResize")]
		[BaseDesignerNodeDefaultValueResolver("BasedOn")]
		[NodePropertyDefinition(ValidResolverType = typeof(Jalnora.Genexus.Common.Resolvers.MeasureValidResolver))]
		public string Height
		{
			get { return GetPropertyValue<string>("Height"); }
			set { SetPropertyValue("Height", value); }
		}


		// The four ShowIn* flags are visible only for grid columns under the Responsive generator.
		// They feed GetResponsiveColumnClasses. ShowInExtraSmall has its own default rule in
		// GetDefaultValue.
		[NodePropertyDefinition()]
		[CategoryAttribute("Responsive Design")] 
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool ShowInExtraSmall
		{
			get { return GetPropertyValue<bool>("ShowInExtraSmall"); }
			set { SetPropertyValue("ShowInExtraSmall", value); }
		}

		// Defaults to ShowInMedium, which in turn defaults to ShowInLarge. If ShowInLarge is set
		// to false and neither of the others is set, both Medium and Small default to false as
		// well.
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("ShowInMedium")]
		[NodePropertyDefinition()]
		[CategoryAttribute("Responsive Design")]
		public bool ShowInSmall
		{
			get { return GetPropertyValue<bool>("ShowInSmall"); }
			set { SetPropertyValue("ShowInSmall", value); }
		}

		// Defaults to the current ShowInLarge value; ShowInSmall cascades from here.
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("ShowInLarge")]
		[NodePropertyDefinition()]
		[CategoryAttribute("Responsive Design")]
		public bool ShowInMedium
		{
			get { return GetPropertyValue<bool>("ShowInMedium"); }
			set { SetPropertyValue("ShowInMedium", value); }
		}

		// The top of the cascade: a plain default of true, with no resolver.
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue(true)]
		[NodePropertyDefinition]
		[CategoryAttribute("Responsive Design")]
		public bool ShowInLarge
		{
			get { return GetPropertyValue<bool>("ShowInLarge"); }
			set { SetPropertyValue("ShowInLarge", value); }
		}

		// Rejects the node with a critical error when it is a grid attribute of the grid directly
		// under a MultipleSelectionNode (see IsMultirowGridData). Any other placement passes.
		protected override bool InternalValidateData(OutputMessages output)
		{
			if (this.IsMultirowGridData)
			{
				output.Add(new OutputError(Messages.MultirowGridsCannotHaveAttributes, MessageLevel.Critical, new FormDesignerPosition(this)));
				return false;
			}

			return true;
		}
		
		// Default resolver for every property tagged with BaseDesignerNodeDefaultValueResolver.
		// Each case sets value and returns whether a default exists. A property tagged with the
		// resolver but missing here throws WebPanelDesignerException, so adding a tag needs a
		// matching case.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				// The class depends on placement. A grid column gets the image-grid class for
				// BITMAP attributes, otherwise the grid class. Under a FiltersNode it gets the
				// filter class. In an attributes section whose parent is a grid or
				// multiple-selection node it gets the box class; anywhere else the transaction
				// class.
				case "Theme":
					value = null;
					// An exact type test: subclasses of GridColumnsNode fall through to the other
					// branches.
					if (this.Parent.GetType() == typeof(GridColumnsNode))
					{
						// With no attribute yet, the grid branch reports no default instead of
						// resolving a missing object.
						if (properties.GetPropertyValue<KBObjectReference>("Attribute") == null)
							return false;

						if (GetAttribute().Type == eDBType.BITMAP)
							value = new ClassType(FormDesignerPart.Model, "Attribute_Image_Grid");
						else
							value = new ClassType(FormDesignerPart.Model, "Attribute_Grid");
					}
					else if (this.IsInsideParentType<FiltersNode>())
					{
						value = new ClassType(FormDesignerPart.Model, "Attribute_Filter");
					}
					else
					{
						AttributesNode themeAttributesSection = this.GetParent<AttributesNode>();
						if (themeAttributesSection != null &&
							(themeAttributesSection.Parent is BaseGridNode || themeAttributesSection.Parent is MultipleSelectionNode))
							value = new ClassType(FormDesignerPart.Model, "Attribute_Box");
						else
							value = new ClassType(FormDesignerPart.Model, "Attribute_Trn");
					}
					return value != null;
				case "Description":
					// Without an attribute the internal name is singularised. The last argument to
					// the description helper is true except in grid columns.
					if (properties.GetPropertyValue<KBObjectReference>("Attribute") == null)
					{
						value = Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
						return true;
					}
					Attribute descriptionAtt = GetAttribute();
					value = DescriptionHelper.GetSingleAttributeDescription(this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>(), descriptionAtt, this.Parent.GetType() != typeof(GridColumnsNode));
					return true;
				case "DescriptionTheme":
					value = GetDescriptionThemeDefaultValue();
					return true;
				case "Width":
				case "Height":
					// Both Width and Height return an empty string, not "no default", when there
					// is nothing to read.
					if (properties.GetPropertyValue<KBObjectReference>("Attribute") == null)
					{
						value = "";
						return true;
					}
					Attribute att = GetAttribute();
					if (att == null || this.Parent is GridColumnsNode)
					{
						value = "";
						return true;
					}
					// Maps the node property name to the attribute's own property: "Width" reads
					// GxWidth; anything else reaching here is "Height" and reads GxHeight.
					value = ((PropertiesObject)att).GetPropertyValue<string>(propertyName.Equals("Width") ? "GxWidth" : "GxHeight");
					return true;
				case "LeftTextTheme":
					if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive)
						value = new ClassType(FormDesignerPart.Model, "SideLabel");
					else                    
						value = new ClassType(FormDesignerPart.Model, "TextBlock_LeftText");
					return value != null;
				case "RightTextTheme":
					if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive)
						value = new ClassType(FormDesignerPart.Model, "SideLabel");
					else					
						value = new ClassType(FormDesignerPart.Model, "TextBlock_RightText");
					return value != null;
				case "ShowInMedium":
					value = properties.GetPropertyValue<bool>("ShowInLarge");
					return true;
				case "ShowInSmall":
					value = properties.GetPropertyValue<bool>("ShowInMedium");
					return true;
				case "AutoResize":
					if (properties.GetPropertyValue<KBObjectReference>("Attribute") == null)
					{
						value = true;
						return true;
					}
					Attribute autoResizeAtt = GetAttribute();
					value = ((PropertiesObject)autoResizeAtt).GetPropertyValue<bool>("AutoResize");
					return true;
				// Without a grid or base transaction, only the parent's first child shows on
				// extra-small screens. Otherwise the column shows only if the transaction
				// attribute with the same name is a description attribute. With a base transaction
				// whose CustomerName attribute is the description attribute, a CustomerName column
				// defaults to true and every other column to false.
				case "ShowInExtraSmall":
					BaseGridNode baseGrid = GetParentBaseGridNode();
					if (baseGrid == null || baseGrid.BaseTrn == null)
					{
						value = ((IEnumerable<BaseDesignerNode>)((BaseDesignerNode)this.Parent).Children).First() == (object)this;
						return true;
					}
					IEnumerable<TransactionAttribute> trnAttributes = (baseGrid.BaseTrn.GetKBObject(FormDesignerPart.Model) as Transaction).Structure.GetAttributes()
						.Where(tAtt => tAtt.Name == (string)this.Attribute.GetName(FormDesignerPart.Model));
					value = trnAttributes != null && trnAttributes.Count() > 0 && trnAttributes.First().IsDescriptionAttribute;
					return true;
				// Defaults to the description only for BITMAP attributes; otherwise reports no
				// default.
				case "AlternateText":
					value = null;
					if (IsImageAttribute(properties.GetPropertyValue<KBObjectReference>("attribute"), FormDesignerPart.Model))
						value = properties.GetPropertyValue<string>("description");
					return value != null;
				// True only when this node is one of the grid's GridAttributes, the grid has a
				// base transaction, and the attribute's name appears in that transaction's
				// root-level primary key. Every other case yields false.
				case "SelectedKey":
					value = false;
					BaseGridNode parentGrid = this.GetParent<BaseGridNode>();
					if (parentGrid != null && parentGrid.GridAttributes.Contains(this) && parentGrid.BaseTrn != null)
					{
						Transaction trn = parentGrid.BaseTrn.GetKBObject(FormDesignerPart.Model) as Transaction;
						if (((TransactionLevel)trn.Structure.Root).PrimaryKey.Find(trnAtt => trnAtt.Name == (string)GetAttribute().Name) != null)
							value = true;
					}
					return true;
				// Reached by any property tagged for default resolution that has no case above.
				default:
					string errorMessage = string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path);
					throw new WebPanelDesignerException(errorMessage);
			}
		}

		// The Responsive generator always uses "Label". Otherwise the base name depends on
		// placement (filter, grid or multiple-selection box, transaction), and "_Block" is
		// appended when DescriptionLayout is "Top". For example, a filter field in a "Top" layout
		// gets TextBlock_FilterDesc_Block and a transaction field in a "Left" layout gets
		// TextBlock_TrnAttDesc.
		private ClassType GetDescriptionThemeDefaultValue()
		{
			if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive)
				return new ClassType(FormDesignerPart.Model, "Label");

			if (this.IsInsideParentType<FiltersNode>())
				return new ClassType(FormDesignerPart.Model, String.Format("TextBlock_FilterDesc{0}", this.DescriptionLayout == "Top" ? "_Block" : ""));

			AttributesNode attributesSection = this.GetParent<AttributesNode>();
			if (attributesSection != null &&
				(attributesSection.Parent is BaseGridNode || attributesSection.Parent is MultipleSelectionNode))
				return new ClassType(FormDesignerPart.Model, String.Format("TextBlock_BoxTitle{0}", this.DescriptionLayout == "Top" ? "_Block" : ""));
			return new ClassType(FormDesignerPart.Model, String.Format("TextBlock_TrnAttDesc{0}", this.DescriptionLayout == "Top" ? "_Block" : ""));
		}

		// Walks up the Parent chain one level at a time and returns the nearest BaseGridNode. It
		// returns null when the chain ends without one.
		private BaseGridNode GetParentBaseGridNode()
		{
			BaseDesignerNode node = (BaseDesignerNode)this.Parent;
			while (node != null && !(node is BaseGridNode))
			{
				node = (BaseDesignerNode)node.Parent;
			}

			return (BaseGridNode)node;
		}

		// Visibility resolver for every property tagged with BaseDesignerNodeVisibleResolver. Some
		// cases read the live property bag and others read this node's properties. An untagged or
		// unknown name throws WebPanelDesignerException, so each tag needs a case here.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "NoSkip":
					return Parent.GetType() != typeof(GridColumnsNode);
				case "LeftText":
				case "RightText":
					if (!this.Visible)
						return false;
					return Parent.GetType() != typeof(GridColumnsNode);
				case "Tooltip":
					return propertyBag.GetPropertyValue<bool>("Visible");
				case "Width":
				case "Height":
					return !propertyBag.GetPropertyValue<bool>("AutoResize");
				case "UseInExport":
					// Assumes a grid column's grandparent is a GridNode and asks it whether an
					// export is generated.
					return this.Parent is GridColumnsNode && (((BaseDesignerNode)this.Parent).Parent as GridNode).ShouldGenerateExport();
				case "DescriptionTheme":
					if (string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("Description")))
						return false;
					return Parent.GetType() != typeof(GridColumnsNode);
				// Visible only when the reference resolves to a BLOB attribute. A missing
				// reference or object hides it.
				case "Display":
					{
						var kbObjectReference = this.Attribute;
						if (kbObjectReference != null)
						{
							Attribute att = kbObjectReference.GetKBObject(Model) as Attribute;
							if (att != null)
								return att.Type == Jalnora.Genexus.Common.eDBType.BLOB;
						}
						return false;
					}
				case "AllowRuntimeColumnSelection":
					return this.Parent is GridColumnsNode && (((BaseDesignerNode)this.Parent).Parent as GridNode).AllowRuntimeColumnSelection;
				case "LeftTextTheme":
					if (!this.Visible)
						return false;
					if (string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("LeftText")))
						return false;
					return Parent.GetType() != typeof(GridColumnsNode);
				case "RightTextTheme":
					if (!this.Visible)
						return false;
					if (string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("RightText")))
						return false;
					return Parent.GetType() != typeof(GridColumnsNode);
				case "ShowInExtraSmall":
				case "ShowInSmall":
				case "ShowInMedium":
				case "ShowInLarge":
					return this.Parent is GridColumnsNode &&
						(this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive;
				// Requires three things in order: the node is a grid column, the owning grid
				// allows runtime column selection, and this column's own
				// AllowRuntimeColumnSelection is set.
				case "SelectedByDefault":
					if (!(this.Parent is GridColumnsNode))
						return false;
					if (!(((BaseDesignerNode)this.Parent).Parent as GridNode).AllowRuntimeColumnSelection)
						return false;
					return this.AllowRuntimeColumnSelection;
				case "AlternateText":
					return IsImageAttribute(propertyBag.GetPropertyValue<KBObjectReference>("attribute"), FormDesignerPart.Model);
				case "ConditionalCellClasses":
					return this.Parent is GridColumnsNode;
				// Mirrors GetEffectiveIncludeAggregation: a grid column with a resolved NUMERIC
				// attribute.
				case "IncludeAggregation":
					{
						if (!(this.Parent is GridColumnsNode))
							return false;
						Attribute aggregationAtt = this.Attribute?.GetKBObject(Model) as Attribute;
						return aggregationAtt != null && aggregationAtt.Type == Jalnora.Genexus.Common.eDBType.NUMERIC;
					}
				default:
					string errorMessage = string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path);
					throw new WebPanelDesignerException(errorMessage);
			}
		}

		// True only for a resolvable BITMAP attribute; false for a null reference or a
		// non-attribute object.
		private bool IsImageAttribute(KBObjectReference kbObjectReference, KBModel model)
		{
			if (kbObjectReference == null)
				return false;
			Attribute attribute = kbObjectReference.GetKBObject(model) as Attribute;
			if (attribute != null)
				return attribute.Type == eDBType.BITMAP;
			return false;
		}

		#region IWebFormGenerator members
		// Builds the separate description text block, named TextBlock_att_{InternalName}, with the
		// description class or an empty class string when none is set.
		public string GenerateWebDescription
		{
			get
			{
				return WebForm.TextBlock(string.Format("TextBlock_att_{0}", 
					this.InternalName),
					(this.DescriptionTheme != null) ? this.DescriptionTheme.ToString() : string.Empty,
					this.Description);	
			}
		}
	
	
		// Collects the control properties for an attribute outside a grid. Dictionary.Add throws
		// on a repeated key, so keys written by the ControlInfo child must not coincide with those
		// added later. Width and Height are emitted only when AutoResize is off, and
		// PROP_BLOB_DISPLAY only for BLOB attributes.
		private Dictionary<string, object> GetPropertiesForAttributesSectionAttribute()
		{
			Dictionary<string, object> properties = new Dictionary<string, object>();
			// Enum.GetValues orders values by their underlying number, so this stores the position
			// of Format in that order, not its numeric value.
			properties.Add("GxFormat", Array.IndexOf(Enum.GetValues(typeof(Format_Enum)),this.Format));
			ControlInfoNode controlInfoNode = this.SelectSingleElement("ControlInfo") as ControlInfoNode;
			if (controlInfoNode != null)
				controlInfoNode.GetControlInfoProperties(properties);
						
			properties.Add("AutoResize", AutoResize);
			if (!string.IsNullOrEmpty(this.Tooltip))
				properties.Add("title", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.ParseQuotesInText(this.Tooltip));
			if(!string.IsNullOrEmpty(this.AlternateText))
				properties.Add("alt", this.AlternateText);

			if (!AutoResize)
			{
				if (!string.IsNullOrEmpty(this.Width))
					properties.Add("GxWidth", this.Width);
				if (!string.IsNullOrEmpty(this.Height))
					properties.Add("GxHeight", this.Height);

			}
			Attribute att = this.Attribute?.GetKBObject(this.Model) as Attribute;
			
			if (att?.Type == eDBType.BLOB)
				properties.Add("PROP_BLOB_DISPLAY", Display);
				
			return properties;
		}
							
		// The grid-column counterpart of GetPropertiesForAttributesSectionAttribute, using column
		// keys (ColAutoResize, ColWidth). ReturnOnClick also makes the column read-only. GxFormat
		// is added after the ControlInfo child's properties.
		private Dictionary<string, object> GetPropertiesForGridAttribute()
		{
			Dictionary<string, object> properties =  new Dictionary<string, object>();
			
			properties.Add("ReturnOnClick", this.ReturnOnClick);

			if (ReturnOnClick)
				properties.Add("ColReadOnly", true);

			ControlInfoNode controlInfoNode = this.SelectSingleElement("ControlInfo") as ControlInfoNode;
			if (controlInfoNode != null)
				controlInfoNode.GetControlInfoProperties(properties);

			properties.Add("ColAutoResize", AutoResize);
			if (!string.IsNullOrEmpty(this.Tooltip))
				properties.Add("title", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.ParseQuotesInText(this.Tooltip));
			if(!string.IsNullOrEmpty(this.AlternateText))
				properties.Add("alt", this.AlternateText);

			if (!AutoResize)
			{
				if (!string.IsNullOrEmpty(this.Width))
					properties.Add("ColWidth", this.Width);
				if (!string.IsNullOrEmpty(this.Height))
					properties.Add("Height", this.Height);

			}
			properties.Add("GxFormat", Array.IndexOf(Enum.GetValues(typeof(Format_Enum)), this.Format));
			Attribute att = this.Attribute?.GetKBObject(this.Model) as Attribute;

			if (att?.Type == eDBType.BLOB)
				properties.Add("PROP_BLOB_DISPLAY", Display);

			return properties;
		}
		
		// A grid column becomes one grid attribute element. Elsewhere the output is the optional
		// left text block, then the attribute, then the optional right text block, in that order.
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder content = new StringBuilder();
			if (this.Parent is GridColumnsNode)
			{
				var properties = GetPropertiesForGridAttribute();
				// The ordering flag for the header classes is true only when an order exists for
				// the column title and the settings ask for server-side header sorting.
				properties["ColumnClass"] = string.Join(" ", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetHTMLColumnClasses(ShouldGenerateOrderOnColumnTitle() && FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().GenerateColumnHeaderSortingInServer));

				content.Append(WebForm.GridAttribute(
					(string)this.Attribute.GetName(this.Model),
					(this.Theme != null) ? this.Theme.ToString() : string.Empty,
					this.Description,
					this.Visible, null, 
					properties));
			}
			else
			{
				string attName = (string)this.Attribute.GetName(this.Model);
				var properties = GetPropertiesForAttributesSectionAttribute();

				if (!string.IsNullOrEmpty(this.LeftText))
				{
					content.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(string.Format("{0}_att_LeftText", this.InternalName),
						(this.LeftTextTheme != null) ? this.LeftTextTheme.ToString() : string.Empty,
						this.LeftText));
				}
				
				content.Append(Jalnora.Genexus.Common.Helpers.WebForm.Attribute(attName,	
					(this.Theme != null) ? this.Theme.ToString() : string.Empty,
					null,
					properties));

				if (!string.IsNullOrEmpty(this.RightText))
				{
					content.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(string.Format("{0}_att_RightText", this.InternalName),
						(this.RightTextTheme != null) ? this.RightTextTheme.ToString() : string.Empty,
						this.RightText));
				}
			}

			return content.ToString();
		}
		#endregion

		#region IAbstractWebFormGenerator members
		// Picks the grid-column or the section layout, matching the split in GetWebForm.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			if (this.Parent is GridColumnsNode)
				return GetResponsiveWebFormGrid();
			
			return GetResponsiveWebFormAttributesSection();
		}

		private string GetResponsiveWebFormAttributesSection()
		{
			var properties = GetPropertiesForAttributesSectionAttribute();
			AppendAbstractSpecificProperties(properties);

			return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Attribute((string)this.Attribute.GetName(this.Model),
									(this.Theme != null) ? this.Theme.ToString() : string.Empty,
									this.Description, null, properties);
		}

		// Suppresses the built-in label when there is no description, or when the description is
		// generated as a separate control.
		private void AppendAbstractSpecificProperties(Dictionary<string, object> properties)
		{
			if (string.IsNullOrEmpty(Description) || WebFormHelper.ShouldGenerateSeparateDescription(this))
				properties["labelPosition"] = "None";
		}

		// Column classes combine the column-filter flag, the same ordering flag as GetWebForm and
		// the four ShowIn* flags. ColVisible carries the Visible setting into the grid.
		private string GetResponsiveWebFormGrid()
		{
			var properties = GetPropertiesForGridAttribute();
			properties["ColumnClass"] = string.Join(" ", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClasses(this.GetParent<GridNode>().ColumnFiltersExistForColumn(this), ShouldGenerateOrderOnColumnTitle() && FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().GenerateColumnHeaderSortingInServer, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge).ToArray());
			properties["ColVisible"] = this.Visible;
			return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SimpleGridAttribute((string)this.Attribute.GetName(this.Model),
									(this.Theme != null) ? this.Theme.ToString() : string.Empty,
									this.Description, 
									null, 
									properties);
		}
		#endregion

		#region INoSkipableElement
		/// <summary>
		/// Whether this item should be included in the form or not.
		/// </summary>
		public bool ShouldBeIncludedInForm()
		{
			return true;
		}
		#endregion

		// Looks for any descendant Variable of the grid's FiltersNode that is based on this
		// attribute and displayed in the detail section. It returns false when there is no grid or
		// no FiltersNode, because the null-propagated result compares unequal to null only when a
		// match exists.
		internal bool DetailedSectionFilterExistsForAttribute()
		{
			BaseGridNode parentGrid = this.GetParent<BaseGridNode>();
			FiltersNode filters = parentGrid?.GetChildByType<FiltersNode>();

			return filters?.SelectElements(".//Variable")
				.FirstOrDefault(
					delegate(BaseDesignerNode v)
						{
							return (v as VariableNode)?.BasedOn?.ObjKey == this.Attribute.EntityKey &&
									(v as VariableNode)?.GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.DetailSection;
						}) != null;
		}

		// Same search as DetailedSectionFilterExistsForAttribute, but for filters displayed in the
		// column header.
		internal bool ColumnFilterExistsForAttribute()
		{
			BaseGridNode parentGrid = this.GetParent<BaseGridNode>();
			FiltersNode filters = parentGrid?.GetChildByType<FiltersNode>();

			return filters?.SelectElements(".//Variable")
				.FirstOrDefault(
					delegate(BaseDesignerNode v)
						{
							return (v as VariableNode)?.BasedOn?.ObjKey == this.Attribute.EntityKey &&
									(v as VariableNode)?.GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.ColumnHeader;
						}) != null;
		}

		// Checks only the direct SimpleOrderNode children of the grid's OrdersNode for one on the
		// same attribute. It returns false without a grid or OrdersNode.
		internal bool OrderExistsForAttribute()
		{
			BaseGridNode parentGrid = this.GetParent<BaseGridNode>();
			
			OrdersNode orders = parentGrid?.GetChildByType<OrdersNode>();
			return orders?.GetChildrenByType<SimpleOrderNode>()
				.FirstOrDefault(delegate(SimpleOrderNode s)
						 		{
						 			return s.Attribute.EntityKey == this.Attribute.EntityKey;
						 		}) != null;
		}

		// True only when the enclosing GridNode generates ordering through a user control and an
		// order on this attribute exists.
		private bool ShouldGenerateOrderOnColumnTitle()
		{
			GridNode grid = this.GetParent<GridNode>();
			if (grid != null && grid.ShouldGenerateOrderByUserControl())
			{
				return OrderExistsForAttribute();
			}
			return false; 
		}

		#region IVariablesGenerator Members
		// Yields variables lazily, in this order: GridKey, IsVisible, RowSelection,
		// SelectionSummary, Aggregation. Each id matches a VariableDef on the class. The last two
		// require an enclosing BaseGridNode; enumeration stops early without one.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varParts)
		{
			if (this.SelectedKey && this.NeedShowGridKey)
			{
				Variable gridKey = new Variable(varParts);
				gridKey.AttributeBasedOn = this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Attribute;

				yield return new FormVariable(gridKey, "GridKey");
			}

			if (this.Visible && this.NeedsIsVisibleVariable())
			{
				Variable visibleVariable = new Variable(varParts);
				visibleVariable.Type = Jalnora.Genexus.Common.eDBType.BOOLEAN;
				yield return new FormVariable(visibleVariable, "IsVisibleVariable");
			}

			if (this.GenerateRowSelectionVariable)
			{
				Variable rowSelection = new Variable(varParts);
				rowSelection.AttributeBasedOn = this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Attribute;

				yield return new FormVariable(rowSelection, "RowSelectionVariable");
			}

			BaseGridNode baseGrid = this.GetParent<BaseGridNode>();
			if (baseGrid == null)
				yield break;

			if (baseGrid.ContainsGridItemInSummary(this))
			{
				Variable selectionSummary = new Variable(varParts);
				selectionSummary.AttributeBasedOn = this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Attribute;

				yield return new FormVariable(selectionSummary, "SelectionSummaryVariable");
			}

			// The aggregation variable is numeric with the attribute's decimals and sign. Its
			// thousand separator comes from the attribute's domain when there is one. Its length
			// is the knowledge base's MAX_NUMERIC_LEN, so sums over many rows have room to grow.
			if (this.GetEffectiveIncludeAggregation() != IncludeAggregation_Enum.None)
			{
				Attribute att = this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Attribute;

				Variable var = new Variable(varParts);
				var.Type = Jalnora.Genexus.Common.eDBType.NUMERIC;
				var.Decimals = att.Decimals;
				var.Signed = att.Signed;
				if (att.DomainBasedOn != null)
					ATT.SetThousandSeparator(var, ATT.GetThousandSeparator(att.DomainBasedOn));
				else
					ATT.SetThousandSeparator(var, ATT.GetThousandSeparator(att));
				var.Length = ((PropertiesObject)this.Model.KB.Properties).GetPropertyValue<int>("MAX_NUMERIC_LEN");

				yield return new FormVariable(var, "AggregationVariable");
			}
		}
		#endregion


		// Takes the layout of the nearest AttributesNode ancestor, then of a FiltersNode ancestor,
		// and falls back to "Left". An AttributesNode anywhere above wins even if a FiltersNode is
		// closer.
		public string DescriptionLayout
        {
			get
			{
				IDescriptionsLayout currentParent = Jalnora.SELDAZO.ObjectDesigner.Helpers.CommonHelpers.GetParentType<AttributesNode>(this);
				if (currentParent == null)
					currentParent = Jalnora.SELDAZO.ObjectDesigner.Helpers.CommonHelpers.GetParentType<FiltersNode>(this);
				
				if (currentParent != null)
					return currentParent.DescriptionsLayout;

				return "Left";
			}
		}

		// Looks only at the nearest MultipleSelectionNode ancestor and its direct BaseGridNode
		// child. It is true when this node is one of that grid's attributes.
		private bool IsMultirowGridData
		{
			get
			{
				MultipleSelectionNode msn = Jalnora.SELDAZO.ObjectDesigner.Helpers.CommonHelpers.GetParentType<MultipleSelectionNode>(this);
				if (msn == null) return false;

				BaseGridNode baseGrid = msn.GetChildByType<BaseGridNode>();
				if (baseGrid == null) return false;

				return baseGrid.GridAttributes.Contains(this);
			}
		}

		// False unless this node is one of the enclosing grid's GridAttributes; otherwise the grid
		// decides whether it needs a grid key.
		internal bool NeedShowGridKey
		{
			get
			{
				BaseGridNode gridNode = this.GetParent<BaseGridNode>();
				if (gridNode != null && gridNode.GridAttributes.Contains(this))
					return gridNode.NeedGenerateGridKey;
				return false;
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
				return GetVariableNameFromId("AggregationVariable");
			}
		}

		// Returns the stored IncludeAggregation only for a grid column bound to a NUMERIC
		// attribute; every other placement or type counts as None. An aggregation value left over
		// after a type change is therefore ignored.
		public IncludeAggregation_Enum GetEffectiveIncludeAggregation()
		{
			Attribute att = this.Attribute is null ? null :
						this.Attribute.GetKBObject(this.Model) as Attribute;


			if (this.Parent is GridColumnsNode && att != null && att.Type == Jalnora.Genexus.Common.eDBType.NUMERIC)
			{
				return this.IncludeAggregation;
			}
			return IncludeAggregation_Enum.None;
		}

		public string GridRowSelectionVariableName
		{
			get
			{
				return this.GetVariableNameFromId("RowSelectionVariable");
			}
		}

		public string SelectionSummaryVariableName
		{
			get
			{
				return this.GetVariableNameFromId("SelectionSummaryVariable");
			}
		}

		public Dictionary<string, object> GetPropertiesForGridControl()
		{
			return GetPropertiesForGridAttribute();
		}

		// Only grid attributes of a grid that generates the new row selection get a selection
		// variable, and only when the attribute's data type supports selection.
		public bool GenerateRowSelectionVariable
		{
			get
			{
				BaseGridNode baseGrid = this.GetParent<BaseGridNode>();
				if (baseGrid == null || !baseGrid.GridAttributes.Contains(this))
					return false;

				if (baseGrid.ShouldGenerateNewRowSelection())
					return !(EDBTypeHelper.IsSelectionUnsupportedDataType(this.Attribute, this.FormDesignerPart.Model));
				return false;
			}
		}

		// The IsVisible variable is needed only inside a GridNode that allows runtime column
		// selection and generates grid settings.
		private bool NeedsIsVisibleVariable()
		{
			GridNode node = this.GetParent<GridNode>();
			return node != null && node.AllowRuntimeColumnSelection && node.ShouldGenerateGridSettings();
		}

		public bool IsSelectedKey()
		{
			return SelectedKey;
		}

		#region GetColumnFiltersSectionControlName
		public string GetColumnFiltersSectionControlName()
		{
			return this.GetControlNameFromId("ColumnsFilterSection");
		}
		#endregion

		#region AppendColumnHeaderInitialization
		// Emits one assignment of the column header class. The class names are joined as
		// ThemeClass terms concatenated with a space literal. For classes ["a","b"] and attribute
		// CustomerName the line is: CustomerName.ColumnHeaderClass = ThemeClass:a + !" " +
		// ThemeClass:b.
		internal void AppendColumnHeaderInitialization(StringBuilder sb)
		{
			string columnInternalName = (string)this.Attribute.GetName(this.Model);
			List<string> classes;
			if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive)
			{
				classes = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClasses(
					this.GetParent<GridNode>().ColumnFiltersExistForColumn(this),
					this.ShouldGenerateOrderOnColumnTitle(),
					this.ShowInExtraSmall,
					this.ShowInSmall,
					this.ShowInMedium,
					this.ShowInLarge);					
				
			}
			else
			{
				// Sorting links are requested only when the column title carries an order and the
				// settings enable server-side header sorting.
				bool genOrderLinks = false;
				if (this.ShouldGenerateOrderOnColumnTitle())
				{
					genOrderLinks = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().GenerateColumnHeaderSortingInServer;
				}
				classes = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetHTMLColumnClasses(genOrderLinks);
			}

			string extendedClasses = String.Join(" + !\" \" + ", classes.Select(s => "ThemeClass:" + s).ToArray());
			sb.AppendLine(columnInternalName + ".ColumnHeaderClass = " + extendedClasses);
		}
		#endregion

		#region AppendConditionalCellClassCode
		// Writes the code that assigns the cell class for this column. With no conditions it
		// writes one assignment, with rowClass appended when given. With conditions it writes a Do
		// Case block: each Case gets the base classes plus that condition's class, and the
		// Otherwise branch gets the base classes plus rowClass.
		public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass )
		{
			string columnInternalName = (string)this.Attribute.GetName(this.Model);
			List<string> classes;
			string classValue;

			if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive)
			{
				classes = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClasses(this.GetParent<GridNode>().ColumnFiltersExistForColumn(this), 
																							   this.ShouldGenerateOrderOnColumnTitle(), 
																							   this.ShowInExtraSmall,
																							   this.ShowInSmall,
																							   this.ShowInMedium,
																							   this.ShowInLarge); 																 
			}
			else
			{
				if (this.ShouldGenerateOrderOnColumnTitle())
					classes = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().GenerateColumnHeaderSortingInServer ? Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetHTMLColumnClasses(true) : Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetHTMLColumnClasses(false);
				else
					classes = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetHTMLColumnClasses(false);
			}

			if (this.ConditionalCellClasses == null || !this.ConditionalCellClasses.ConditionalClasses.Any())
			{ // No hay condiciones para este atributo
				if (!string.IsNullOrEmpty(rowClass))
					classes.Add(rowClass);
				classValue = String.Join(" + !\" \" + ", classes.Select(s => "ThemeClass:"+s).ToArray());
				sb.AppendLine(columnInternalName + ".ColumnClass = " + classValue);
				return;
			}
			// Built before rowClass is added, so Case branches carry the condition class but never
			// the row class. For a condition "&Qty > 10" with class Highlight, the branch is: Case
			// &Qty > 10, then Col.ColumnClass = ThemeClass:x + !" " + ThemeClass:Highlight.
			classValue = String.Join(" + !\" \" + ", classes.Select(s => "ThemeClass:"+s).ToArray());
			sb.AppendLine("Do Case");
			foreach(ConditionalThemeClass condition in this.ConditionalCellClasses.ConditionalClasses)
			{
				sb.AppendLine("Case " + condition.Condition);
				sb.AppendLine(columnInternalName + ".ColumnClass = " + classValue + " + !\" \" + ThemeClass:" + (String) condition.ClassName);
			}
			sb.AppendLine("Otherwise");
			// rowClass is added to the same list only for the Otherwise branch.
			if (!string.IsNullOrEmpty(rowClass))
				classes.Add(rowClass);
			classValue = String.Join(" + !\" \" + ", classes.Select(s => "ThemeClass:" + s).ToArray());
			sb.AppendLine(columnInternalName + ".ColumnClass = " + classValue);
			sb.AppendLine("EndCase");
		}
		#endregion

		#region HideAttribute
		// Under the HTML generator the attribute control itself is hidden. Otherwise
		// WebFormHelper.ShouldHideItem decides between hiding the attribute and hiding its table
		// container, which also holds its label and side texts.
		private void HideAttribute(StringBuilder sb)
		{
			if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.HTML)
			{
				sb.AppendLine((string)this.Attribute.GetName(this.FormDesignerPart.Model) + ".Visible = False");
				return;
			}

			if (WebFormHelper.ShouldHideItem(this)) 
				sb.AppendLine((string)this.Attribute.GetName(this.FormDesignerPart.Model) + ".Visible = False");
			else
				sb.AppendLine(this.GetTableContainerControlName() + ".Visible = False");
		}
		#endregion

		#region AppendInitializationCode
		public void AppendInitializationCode(StringBuilder sb)
		{
			// Hides only standalone attributes. Free-style grid items and grid columns are
			// skipped; the latter carry their visibility through ColVisible in
			// GetResponsiveWebFormGrid.
			if (!this.Visible && !this.IsInsideParentType<FreeStyleGridNode>() && !(this.Parent is GridColumnsNode))
			{
				this.HideAttribute(sb);	
				return;
			}
		}
		#endregion
		
		// Unlike AppendInitializationCode, this applies no placement test: any invisible node gets
		// the hide line.
		public void AppendFreeStyleRefreshCode(StringBuilder sb)
		{
			if (!this.Visible)
				this.HideAttribute(sb);
		}
		
		#region IAttribute members
		// Resolves the attribute on every read, as do TypeInfo and ValueExpression below.
		public eDBType DataType
		{
			get
			{
				return this.GetAttribute().Type;
			}
		}
		
		public ITypedObject TypeInfo
		{
			get
			{ 
				return this.GetAttribute();
			}
		}

		public string ValueExpression
		{
			get
			{
				return (string)this.GetAttribute().Name;
			}
		}
		#endregion
		
		#region ISourceDataItem Members

		public string EffectiveVarAttName
		{
			get { return this.ValueExpression; }
		}
		public bool Required
		{
			get { return false; }
		}

		// True when the description class in effect differs from the computed default, comparing
		// by ToString, so a user-chosen class forces a separate description control.
		public bool ForceGenerateSeparateDescription
		{
			get { return ((object)this.DescriptionTheme).ToString() != ((object)this.GetDescriptionThemeDefaultValue()).ToString(); }
		}

		public bool IsVariableControl
		{
			get
			{
				return true;
			}
		}

		public string GetContextualHelpValue()
		{
			return string.Empty;
		}

		public string GetContextualHelpImageControlName()
		{
			return null;
		}

		public string GetDescriptionTheme()
		{
			return this.DescriptionTheme == null ? string.Empty : this.DescriptionTheme.ToString();
		}

		public string GetTableContainerControlName()
		{
			return this.GetControlNameFromId("TableContainer");
		}

		public string GetLabelControlName()
		{
			return this.GetControlNameFromId("Label");
		}

		public string GetLeftTextControlName()
		{
			return this.GetControlNameFromId("LeftText");
		}

		public string GetRightTextControlName()
		{
			return this.GetControlNameFromId("RightText");
		}

		public string GetLeftTextTheme()
		{
			return CommonHelpers.GetLeftTextClasses(this.LeftTextTheme);
		}

		public string GetRightTextTheme()
		{
			return CommonHelpers.GetRightTextClasses(this.RightTextTheme);
		}

		// Splits the comma-separated setting and trims each entry. For example "Red, Green ,Blue"
		// gives ["Red","Green","Blue"].
		public string[] GetAvailableClasses()
		{
			return this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AvailableConditionalClasses.Split(new char[] {','}).Select(s => s.Trim()).ToArray();
		}

		public void AppendAssignmentValueCode(StringBuilder sb)
		{
		}

		public bool GetHasRunTimeColumnSelection()
		{
			return this.AllowRuntimeColumnSelection;
		}

		public void AppendGetColumnSelectionVisibilityCode(StringBuilder sb)
		{
		}

		public string CompleteName
		{
			get
			{
				return (string)this.GetAttribute().Name;
			}
		}

		public string FieldName
		{
			get
			{
				return (string)this.GetAttribute().Name;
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
		#endregion
		#region IGridItem Members


		// Grid columns and other placements point to different help pages.
		public override int GetHelpPageId()
		{
			if (Parent is GridColumnsNode)
				return 20007;

			return 19988;
		}
		#endregion

		#region IGridAttributeNode members
		// Explicit IGridItem implementation that forwards to the node's own InternalName.
		string IGridItem.InternalName
		{
			get
			{
				return this.InternalName;
			}
		}
		#endregion
	}
}
