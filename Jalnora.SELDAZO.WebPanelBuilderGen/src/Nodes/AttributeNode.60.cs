/*
 * Models one attribute placed in a web panel designer tree: a grid column, a filter, or an
 * attributes section. It also produces the form markup and the generated event code for that
 * attribute. Its property values live in the base node's property bag. The designer fills in
 * missing values through GetDefaultValue and decides which properties to show through
 * IsVisibleProperty. Both methods branch on where the node sits: under GridColumnsNode, inside a
 * FiltersNode, or in an AttributesNode whose parent is a grid or a multiple selection. Generation
 * calls GetWebForm or GetAbstractWebForm depending on the root WebFormNode's generator.
 * GetVariables and the Append* methods add the variables and code lines that the placement needs.
 * Changing the Attribute property renames the node after the chosen attribute.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Resolvers;
using Artech.Genexus.Common.Resources;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Services;
using Jalnora.SELDAZO.Common.Types.Attributes;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Modules.Data.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Resources;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.Types;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Language;
using Artech.Genexus.Common.OrderBy;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The control and variable ids declared here ("TableContainer", "Label", "LeftText",
	// "RightText", "GridKey", "RowSelectionVariable", "IsVisibleVariable",
	// "SelectionSummaryVariable") are the same strings passed to GetControlNameFromId and
	// GetVariableNameFromId further down. Renaming one here requires renaming its lookup too. Each
	// name pattern is built around {InternalName}.
	[ControlDefAttribute("RequiredTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.DesignOnly, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDefAttribute("TableContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.DesignOnly, "Table_Container_{InternalName}", true)]
	[ControlDefAttribute("LeftText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.DesignOnly, "{InternalName}_var_LeftText", true)]
	[ControlDefAttribute("RightText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.DesignOnly, "{InternalName}_var_RightText", true)]
	[NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(Icons), InternalNameVisible = true, InternalNameReadonly = true, CaptionProperties = "Attribute", ImageProperties = "NoSkip: Visible:Required")]

	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.DesignOnly, "S_{InternalName}", true)]
	[VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.DesignOnly, "IsVisible_{InternalName}", true)]
	[VariableDef("GridKey", VariableVisibilityType_Enum.DesignOnly, "GridKey_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.DesignOnly, "SelectionSummary_{InternalName}", true)]

	[ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.DesignOnly, "RunTimeSelection_TextBlock_{InternalName}", true)]
	[ControlDef("Label", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.DesignOnly, "TextBlock_var_{InternalName}", true)]
	[IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(Icons))]
	public partial class AttributeNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses
	{
		#region Event Handler
		// Keeps the node's internal name in step with the chosen attribute. On an "Attribute"
		// change it stores the attribute's model name as CandidateInternalName, then asks
		// FormDesignerPart to apply it. Changes to any other property pass through the switch
		// untouched.
		public void PropertyValueChangedHandler(object sender, Jalnora.Common.Properties.PropertyValueChangedArgs e)
		{
			switch (e.Name)
			{
				case "Attribute":
					// The name is resolved against the designer's model, so it reflects the
					// attribute's current name rather than a cached one.
					string internalName = (string)Attribute.GetName(this.FormDesignerPart.Model);
					this.CandidateInternalName = internalName;
					this.FormDesignerPart.SetNewInternalName(this);
					break;
			}
		}
		#endregion
		// The first argument to the icon helper is always true. In a grid column the NoSkip flag
		// is passed as false, which matches IsVisibleProperty hiding NoSkip under GridColumnsNode.
		public override string ImageName
		{
			get
			{
				if (this.Parent is GridColumnsNode)
				{
					return IconHelper.GetIconNameFromProperties(true, this.Visible, false, false);
				}

				return IconHelper.GetIconNameFromProperties(true, this.Visible, NoSkip, false);
			}
		}

		// Falls back to the base caption while no attribute is chosen. Otherwise the tree shows
		// the attribute's name as resolved in the model.
		public override string InternalCaption
		{
			get
			{
				if (this.Attribute == null)
					return base.InternalCaption;

				return (string)this.Attribute.GetName(this.FormDesignerPart.Model);
			}
		}

		// Uses an "as" cast, so the result is null when the reference resolves to something that
		// is not an Attribute.
		public Jalnora.Genexus.Common.Objects.Attribute GetAttribute()
		{
			return this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
		}

		#region Node Properties

		// This reference drives much of the node: the internal name and caption, and the defaults
		// for Description, Theme, Width, Height, AutoResize, AlternateText, SelectedKey and
		// ShowInExtraSmall.
		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
		public KBObjectReference Attribute
		{
			get { return base.GetPropertyValue<KBObjectReference>("Attribute"); }
			set { base.SetPropertyValue("Attribute", value); }
		}

		// Its default comes from the "Description" case of GetDefaultValue, which uses the
		// attribute's description when one is set.
		[BaseDesignerNodeDefaultValueResolver("Attribute")]
		[NodePropertyDefinition]
		public string Description
		{
			get { return base.GetPropertyValue<string>("Description"); }
			set { base.SetPropertyValue("Description", value); }
		}

		[NodePropertyDefinition]
		[Category("Form")]
		[DefaultValue(true)]
		public bool Visible
		{
			get { return base.GetPropertyValue<bool>("Visible"); }
			set { base.SetPropertyValue("Visible", value); }
		}

		// Shown only when the parent is not a GridColumnsNode (see IsVisibleProperty), and ignored
		// by ImageName in that placement.
		[NodePropertyDefinition]
		[Category("Form")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool NoSkip
		{
			get { return base.GetPropertyValue<bool>("NoSkip"); }
			set { base.SetPropertyValue("NoSkip", value); }
		}

		// Shown only while Visible is true. When non-empty it is emitted as the "title" property
		// after ParseQuotesInText.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Visible")]
		[Category("Form")]
		public string Tooltip
		{
			get { return base.GetPropertyValue<string>("Tooltip"); }
			set { base.SetPropertyValue("Tooltip", value); }
		}

		// When non-empty, GetWebForm emits a text block named "{InternalName}_att_LeftText" before
		// the attribute. Its LeftTextTheme only becomes visible once this has text.
		[BaseDesignerNodeVisibleResolver("OnParentChange:Visible")]
		[NodePropertyDefinition]
		[Category("Form")]
		public string LeftText
		{
			get { return base.GetPropertyValue<string>("LeftText"); }
			set { base.SetPropertyValue("LeftText", value); }
		}

		[Category("Form")]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Visible")]
		[NodePropertyDefinition]
		public string RightText
		{
			get { return base.GetPropertyValue<string>("RightText"); }
			set { base.SetPropertyValue("RightText", value); }
		}

		// Emitted as "GxFormat": the position of this value in Enum.GetValues(Format_Enum), which
		// orders members by underlying value. For example, the member with the third-smallest
		// value gives 2.
		[NodePropertyDefinition]
		[Category("Form")]
		public Format_Enum Format
		{
			get { return base.GetPropertyValue<Format_Enum>("Format"); }
			set { base.SetPropertyValue("Format", value); }
		}

		// The default is the description only when the attribute is a bitmap; otherwise no default
		// is produced. Visible only for image attributes, and emitted as "alt" when non-empty.
		[BaseDesignerNodeDefaultValueResolver("Attribute")]
		[Category("Form")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Attribute")]
		public string AlternateText
		{
			get { return base.GetPropertyValue<string>("AlternateText"); }
			set { base.SetPropertyValue("AlternateText", value); }
		}

		// Visible only in grid columns. AppendConditionalCellClassCode turns each condition/class
		// pair into a Case branch of the generated ColumnClass code.
		[NodePropertyDefinition]
		[Category("Form")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ConditionalThemeClasses ConditionalCellClasses
		{
			get { return base.GetPropertyValue<ConditionalThemeClasses>("ConditionalCellClasses"); }
			set { base.SetPropertyValue("ConditionalCellClasses", value); }
		}

		// In the grid property set, turning this on also adds "ColReadOnly" = true.
		[NodePropertyDefinition]
		[Category("Behaviour")]
		[DefaultValue(false)]
		public bool ReturnOnClick
		{
			get { return base.GetPropertyValue<bool>("ReturnOnClick"); }
			set { base.SetPropertyValue("ReturnOnClick", value); }
		}

		// The default is true only when the node is one of its grid's GridAttributes and its
		// attribute is in the root-level primary key of the grid's base transaction. Together with
		// NeedShowGridKey it decides whether a GridKey variable is declared.
		[Category("Behaviour")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		[Description("Include In Selection Key")]
		public bool SelectedKey
		{
			get { return base.GetPropertyValue<bool>("SelectedKey"); }
			set { base.SetPropertyValue("SelectedKey", value); }
		}

		// Visible only in grid columns whose GridNode has runtime column selection enabled.
		// SelectedByDefault is further hidden while this flag is false.
		[Category("Behaviour")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue(true)]
		public bool AllowRuntimeColumnSelection
		{
			get { return base.GetPropertyValue<bool>("AllowRuntimeColumnSelection"); }
			set { base.SetPropertyValue("AllowRuntimeColumnSelection", value); }
		}

		[NodePropertyDefinition]
		[Category("Behaviour")]
		[BaseDesignerNodeVisibleResolver("OnParentChange:AllowRuntimeColumnSelection")]
		[DefaultValue(true)]
		public bool SelectedByDefault
		{
			get { return base.GetPropertyValue<bool>("SelectedByDefault"); }
			set { base.SetPropertyValue("SelectedByDefault", value); }
		}

		#region Appearance

		// The getter goes through GetClassType. The default depends on placement. A grid column
		// gets "Attribute_Grid", or "Attribute_Image_Grid" for bitmaps. A filter gets
		// "Attribute_Filter". An attributes section under a grid or multiple selection gets
		// "Attribute_Box", and anything else gets "Attribute_Trn".
		[NodePropertyDefinition]
		[Description("Class")]
		[BaseClassType(BaseClassTypesEnum.Grid)]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Category("Appearance")]
		public ClassType Theme
		{
			get { return GetClassType(this, "Theme"); }
			set { SetPropertyValue("Theme", value); }
		}

		// The default comes from GetDescriptionThemeDefaultValue. ForceGenerateSeparateDescription
		// compares the current value's text against that default.
		[NodePropertyDefinition]
		[BaseClassType(BaseClassTypesEnum.Description)]
		[Description("Description Class")]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Description")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Category("Appearance")]
		public ClassType DescriptionTheme
		{
			get { return GetClassType(this, "DescriptionTheme"); }
			set { SetPropertyValue("DescriptionTheme", value); }
		}

		// The getter never returns null: when no class is stored it builds a ClassType with an
		// empty name.
		[NodePropertyDefinition]
		[Description("Left Text Class")]
		[BaseClassType(BaseClassTypesEnum.Description)]
		[BaseDesignerNodeVisibleResolver("LeftText")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Category("Appearance")]
		public ClassType LeftTextTheme
		{
			get { return GetClassType(this, "LeftTextTheme") ?? new ClassType(this.FormDesignerPart.Model, string.Empty); }
			set { SetPropertyValue("LeftTextTheme", value); }
		}

		// Same fallback as LeftTextTheme. Visible only once RightText has text and Visible is on,
		// outside grid columns.
		[NodePropertyDefinition]
		[Description("Right Text Class")]
		[BaseClassType(BaseClassTypesEnum.Description)]
		[BaseDesignerNodeVisibleResolver("RightText")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Category("Appearance")]
		public ClassType RightTextTheme
		{
			get { return GetClassType(this, "RightTextTheme") ?? new ClassType(this.FormDesignerPart.Model, string.Empty); }
			set { SetPropertyValue("RightTextTheme", value); }
		}

		// The default copies the attribute's own "AutoResize" property, or is true without an
		// attribute. While true, Width and Height are hidden and left out of the emitted
		// properties.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("Attribute")]
		[Category("Appearance")]
		public bool AutoResize
		{
			get { return base.GetPropertyValue<bool>("AutoResize"); }
			set { base.SetPropertyValue("AutoResize", value); }
		}

		// Values are checked by MeasureValidResolver. The default is the attribute's "GxWidth",
		// except in grid columns or without an attribute, where it is an empty string.
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[BaseDesignerNodeVisibleResolver("AutoResize")]
		[BaseDesignerNodeDefaultValueResolver("BasedOn")]
		[Category("Appearance")]
		public string Width
		{
			get { return base.GetPropertyValue<string>("Width"); }
			set { base.SetPropertyValue("Width", value); }
		}

		// Mirrors Width, using the attribute's "GxHeight" as the default.
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[BaseDesignerNodeVisibleResolver("AutoResize")]
		[BaseDesignerNodeDefaultValueResolver("BasedOn")]
		[Category("Appearance")]
		public string Height
		{
			get { return base.GetPropertyValue<string>("Height"); }
			set { base.SetPropertyValue("Height", value); }
		}
		#endregion
		#region Responsive Layout
		// The four responsive flags are visible only for grid columns under the AbstractLayout
		// generator. Their defaults form a chain: Large is true, Medium copies Large, and Small
		// copies Medium. So setting only ShowInLarge to false also turns Medium and Small off
		// while they keep their defaults. ExtraSmall has its own rule in GetDefaultValue.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Category("Responsive Design")]
		public bool ShowInExtraSmall
		{
			get { return base.GetPropertyValue<bool>("ShowInExtraSmall"); }
			set { base.SetPropertyValue("ShowInExtraSmall", value); }
		}
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("ShowInMedium")]
		[Category("Responsive Design")]
		public bool ShowInSmall
		{
			get { return base.GetPropertyValue<bool>("ShowInSmall"); }
			set { base.SetPropertyValue("ShowInSmall", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("ShowInLarge")]
		[Category("Responsive Design")]
		public bool ShowInMedium
		{
			get { return base.GetPropertyValue<bool>("ShowInMedium"); }
			set { base.SetPropertyValue("ShowInMedium", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue(true)]
		[Category("Responsive Design")]
		public bool ShowInLarge
		{
			get { return base.GetPropertyValue<bool>("ShowInLarge"); }
			set { base.SetPropertyValue("ShowInLarge", value); }
		}
		#endregion
		#endregion

		// Blocks validation for an attribute that is one of the GridAttributes of a grid inside a
		// MultipleSelectionNode. The message is logged at Warning level, yet the method still
		// returns false.
		protected override bool InternalValidateData(OutputMessages output)
		{
			if (IsMultirowGridData)
			{
				output.Add(new OutputError(LanviRa.Resources.Messages.MultirowGridsCannotHaveAttributes, MessageLevel.Warning, new IPosition[] { new FormDesignerPosition(this) }));
				return false;
			}
			return true;
		}

		// Each case sets value and returns whether a default exists. Theme and AlternateText
		// return false when nothing could be computed. Any property name without a case falls
		// through to the exception below, so a new property given a default resolver needs a case
		// here.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "DescriptionTheme":
					value = GetDescriptionThemeDefaultValue();
					return true;
				// Width and Height share one branch. The suffix of propertyName picks "GxWidth" or
				// "GxHeight" on the attribute, and the value stays "" in grid columns.
				case "Width":
				case "Height":
					value = "";
					if (properties.GetPropertyValue<KBObjectReference>("Attribute") != null)
					{
						Jalnora.Genexus.Common.Objects.Attribute attribute = GetAttribute();
						if (attribute != null && !(this.Parent is GridColumnsNode))
							value = attribute.GetPropertyValue<string>(propertyName.Equals("Width") ? "GxWidth" : "GxHeight");
					}
					return true;
				case "Theme":
					// This uses an exact type comparison with GridColumnsNode, whereas the
					// visibility checks elsewhere use "is". In a grid column with no attribute,
					// value stays null and false is returned.
					value = null;
					if (this.Parent.GetType() == typeof(GridColumnsNode))
					{
						if (properties.GetPropertyValue<KBObjectReference>("Attribute") != null)
						{
							if (GetAttribute().Type != eDBType.BITMAP)
								value = new ClassType(this.FormDesignerPart.Model, "Attribute_Grid");
							else
								value = new ClassType(this.FormDesignerPart.Model, "Attribute_Image_Grid");
						}
					}
					else if (this.IsInsideParentType<FiltersNode>())
					{
						value = new ClassType(this.FormDesignerPart.Model, "Attribute_Filter");
					}
					else
					{
						// An attributes section counts as a "box" only when its direct parent is a
						// BaseGridNode or a MultipleSelectionNode; any other section falls to the
						// transaction style.
						AttributesNode attributesNode = this.GetParent<AttributesNode>();
						if (attributesNode != null && (attributesNode.Parent is BaseGridNode || attributesNode.Parent is MultipleSelectionNode))
							value = new ClassType(this.FormDesignerPart.Model, "Attribute_Box");
						else
							value = new ClassType(this.FormDesignerPart.Model, "Attribute_Trn");
					}
					return value != null;
				// With an attribute, DescriptionHelper builds the text from the designer settings.
				// Its last argument is true outside grid columns. Without an attribute, the
				// singular form of the internal name is used.
				case "Description":
					if (properties.GetPropertyValue<KBObjectReference>("Attribute") != null)
					{
						Jalnora.Genexus.Common.Objects.Attribute attribute = GetAttribute();
						value = DescriptionHelper.GetSingleAttributeDescription(FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>(), attribute, this.Parent.GetType() != typeof(GridColumnsNode));
					}
					else
						value = Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
					return true;
				// Both side-text themes become "SideLabel" under AbstractLayout. Otherwise they
				// become "TextBlock_LeftText" or "TextBlock_RightText" respectively.
				case "LeftTextTheme":
					if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.AbstractLayout)
					{
						value = new ClassType(this.FormDesignerPart.Model, "SideLabel");
						return true;
					}
					value = new ClassType(this.FormDesignerPart.Model, "TextBlock_LeftText");
					return true;
				case "RightTextTheme":
					if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.AbstractLayout)
					{
						value = new ClassType(this.FormDesignerPart.Model, "SideLabel");
						return true;
					}
					value = new ClassType(this.FormDesignerPart.Model, "TextBlock_RightText");
					return true;
				case "AlternateText":
					value = null;
					if (IsImageAttribute(properties.GetPropertyValue<KBObjectReference>("attribute"), this.FormDesignerPart.Model))
						value = properties.GetPropertyValue<string>("description");

					return value != null;
				// Defaults to false. It becomes true only when the enclosing grid lists this node
				// among its GridAttributes, has a base transaction, and that transaction's root
				// primary key has an attribute with the same name. For example, with key
				// CustomerId, the CustomerId column defaults to true and CustomerName to false.
				case "SelectedKey":
					{
						value = false;
						BaseGridNode gridNode = this.GetParent<BaseGridNode>();
						if (gridNode != null && gridNode.GridAttributes.Contains(this) && gridNode.BaseTrn != null)
						{
							Transaction transaction = gridNode.BaseTrn.GetKBObject(this.FormDesignerPart.Model) as Transaction;
							TransactionLevel rootLevel = (TransactionLevel)transaction.Structure.Root;
							if (rootLevel.PrimaryKey.Find(trnAtt => trnAtt.Name == GetAttribute().Name) != null)
								value = true;
						}
						return true;
					}
				// Inside a grid with a base transaction, the default is true when the transaction
				// attribute of the same name is its description attribute. Otherwise only the
				// parent's first child defaults to true. For example, of three columns in a grid
				// without a transaction, only the first shows on extra-small screens.
				case "ShowInExtraSmall":
					{
						BaseGridNode gridNode = GetParentBaseGridNode();
						if (gridNode != null && gridNode.BaseTrn != null)
						{
							Transaction transaction = gridNode.BaseTrn.GetKBObject(this.FormDesignerPart.Model) as Transaction;
							string attributeName = (string)Attribute.GetName(this.FormDesignerPart.Model);
							IEnumerable<TransactionAttribute> transactionAttributes = transaction.Structure.GetAttributes().Where(tAtt => tAtt.Name == attributeName);
							value = transactionAttributes != null && transactionAttributes.Count() > 0 && transactionAttributes.First().IsDescriptionAttribute;
						}
						else
						{
							value = object.ReferenceEquals(((BaseDesignerNode)this.Parent).Children.Cast<BaseDesignerNode>().First(), this);
						}
						return true;
					}
				case "ShowInSmall":
					value = properties.GetPropertyValue<bool>("ShowInMedium");
					return true;
				case "ShowInMedium":
					value = properties.GetPropertyValue<bool>("ShowInLarge");
					return true;
				case "AutoResize":
					if (properties.GetPropertyValue<KBObjectReference>("Attribute") != null)
						value = GetAttribute().GetPropertyValue<bool>("AutoResize");
					else
						value = true;
					return true;
				default:
					break;
			}

			// Reached only for property names the switch does not handle. The message carries the
			// property name and the node's Path.
			throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
		}

		// Under AbstractLayout the description class is always "Label". Otherwise the base name
		// comes from placement: FilterDesc in filters, BoxTitle in grid or multiple-selection
		// sections, TrnAttDesc elsewhere. "_Block" is appended when DescriptionLayout is "Top", so
		// a filter with Top layout gets "TextBlock_FilterDesc_Block".
		private ClassType GetDescriptionThemeDefaultValue()
		{
			if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.AbstractLayout)
			{
				return new ClassType(this.FormDesignerPart.Model, "Label");
			}

			if (this.IsInsideParentType<FiltersNode>())
			{
				return new ClassType(this.FormDesignerPart.Model, $"TextBlock_FilterDesc{(DescriptionLayout == "Top" ? "_Block" : "")}");
			}

			AttributesNode attributesNode = this.GetParent<AttributesNode>();

			if (attributesNode != null && (attributesNode.Parent is BaseGridNode || attributesNode.Parent is MultipleSelectionNode))
			{
				return new ClassType(this.FormDesignerPart.Model, $"TextBlock_BoxTitle{(DescriptionLayout=="Top" ? "_Block" : "")}");
			}
			else
			{
				return new ClassType(this.FormDesignerPart.Model, $"TextBlock_TrnAttDesc{(DescriptionLayout == "Top" ? "_Block" : "")}");
			}
		}

		// Walks up the parents, casting each to BaseDesignerNode, until it finds a BaseGridNode.
		// It returns null once the chain ends without one.
		private BaseGridNode GetParentBaseGridNode()
		{
			BaseDesignerNode parent = (BaseDesignerNode)this.Parent;

			while (parent != null && !(parent is BaseGridNode))
				parent = (BaseDesignerNode)parent.Parent;

			return (BaseGridNode)parent;
		}

		// Each case decides whether the designer shows a property. Most cases hide form-only
		// properties under GridColumnsNode and grid-only ones elsewhere. An unknown name throws,
		// mirroring GetDefaultValue.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "NoSkip":
					return this.Parent.GetType() != typeof(GridColumnsNode);
				case "Tooltip":
					return propertyBag.GetPropertyValue<bool>("Visible");
				case "LeftText":
					return Visible && this.Parent.GetType() != typeof(GridColumnsNode);
				case "RightText":
					return Visible && this.Parent.GetType() != typeof(GridColumnsNode);
				case "LeftTextTheme":
					// A side-text theme is only worth showing when the node is visible, the
					// matching text is non-empty, and the node is not a grid column.
					return Visible && !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("LeftText")) && this.Parent.GetType() != typeof(GridColumnsNode);
				case "RightTextTheme":
					return Visible && !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("RightText")) && this.Parent.GetType() != typeof(GridColumnsNode);
				case "DescriptionTheme":
					return !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("Description")) && this.Parent.GetType() != typeof(GridColumnsNode);
				case "AlternateText":
					return IsImageAttribute(propertyBag.GetPropertyValue<KBObjectReference>("attribute"), this.FormDesignerPart.Model);
				case "AllowRuntimeColumnSelection":
					// The grandparent is read as the GridNode that owns the column collection, and
					// its own AllowRuntimeColumnSelection gates this property.
					return this.Parent is GridColumnsNode && (((BaseDesignerNode)this.Parent).Parent as GridNode).AllowRuntimeColumnSelection;
				case "SelectedByDefault":
					return this.Parent is GridColumnsNode && (((BaseDesignerNode)this.Parent).Parent as GridNode).AllowRuntimeColumnSelection && AllowRuntimeColumnSelection;
				case "ConditionalCellClasses":
					return this.Parent is GridColumnsNode;
				case "Width":
					return !propertyBag.GetPropertyValue<bool>("AutoResize");
				case "Height":
					return !propertyBag.GetPropertyValue<bool>("AutoResize");
				case "ShowInExtraSmall":
				case "ShowInSmall":
				case "ShowInMedium":
				case "ShowInLarge":
					// Responsive flags only matter for grid columns when the form is generated
					// with AbstractLayout, the only path that feeds them to
					// GetResponsiveColumnClasses.
					return this.Parent is GridColumnsNode && (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.AbstractLayout;
				default:
					throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
			}
		}

		// Returns false when there is no reference or it does not resolve to an Attribute.
		// Otherwise it returns true only for the BITMAP type.
		private bool IsImageAttribute(KBObjectReference kbObjectReference, KBModel model)
		{
			if (kbObjectReference == null)
				return false;

			Jalnora.Genexus.Common.Objects.Attribute attribute = kbObjectReference.GetKBObject(model) as Jalnora.Genexus.Common.Objects.Attribute;
			if (attribute == null)
				return false;

			return attribute.Type == eDBType.BITMAP;
		}

		#region GRID

		// Takes the layout from the nearest AttributesNode ancestor, or failing that the nearest
		// FiltersNode. Both are read through IDescriptionsLayout, and the result is "Left" when
		// neither exists.
		public string DescriptionLayout
		{
			get
			{
				IDescriptionsLayout layoutNode = Jalnora.SELDAZO.ObjectDesigner.Helpers.CommonHelpers.GetParentType<AttributesNode>(this);
				if (layoutNode == null)
					layoutNode = Jalnora.SELDAZO.ObjectDesigner.Helpers.CommonHelpers.GetParentType<FiltersNode>(this);

				return layoutNode != null ? layoutNode.DescriptionsLayout : "Left";
			}
		}

		// True only when this node is one of the GridAttributes of the BaseGridNode child of an
		// enclosing MultipleSelectionNode. InternalValidateData rejects that case.
		private bool IsMultirowGridData
		{
			get
			{
				MultipleSelectionNode selection = Jalnora.SELDAZO.ObjectDesigner.Helpers.CommonHelpers.GetParentType<MultipleSelectionNode>(this);
				if (selection != null)
				{
					BaseGridNode grid = selection.GetChildByType<BaseGridNode>();
					if (grid != null)
						return grid.GridAttributes.Contains(this);
				}
				return false;
			}
		}

		// Needs all three of: an enclosing grid, this node in its GridAttributes, and the grid
		// reporting NeedGenerateGridKey.
		internal bool NeedShowGridKey
		{
			get
			{
				BaseGridNode grid = this.GetParent<BaseGridNode>();
				bool isGridKey = grid != null ? grid.GridAttributes.Contains(this) : false;
				return grid != null && isGridKey && grid.NeedGenerateGridKey;
			}
		}

		// These names come from the VariableDef ids declared on the class, so they match the
		// variables GetVariables yields.
		public string GridKeyVariableName
		{
			get
			{
                return this.GetVariableNameFromId("GridKey");
			}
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

		// Hands the grid control the same dictionary used for grid-column markup.
		public Dictionary<string, object> GetPropertiesForGridControl()
		{
			return GetPropertiesForGridAttribute();
		}

		// Returns false for selection-unsupported data types, when there is no enclosing grid,
		// when the node is not one of its GridAttributes, or when the grid declines a new row
		// selection. Otherwise the answer is HasMultirrow's result; its three out flags are
		// discarded.
		public bool GenerateRowSelectionVariable
		{
			get
			{
                if (EDBTypeHelper.IsSelectionUnsupportedDataType(this.Attribute, this.FormDesignerPart.Model))
                    return false;

                BaseGridNode baseGridNode = null;
                baseGridNode = GetParent<BaseGridNode>();

                if( baseGridNode == null)
                    return false;

                if (baseGridNode.GridAttributes.Contains(this))
                {
                    if (!baseGridNode.ShouldGenerateNewRowSelection())
                        return false;

                    bool hasMultirowFirst, hasMultirowSecond, hasMultirowThird;
                    return baseGridNode.HasMultirrow(out hasMultirowFirst, out hasMultirowSecond, out hasMultirowThird);
                }

                else
                    return false;
			}
		}

		// An IsVisible variable is only needed when the enclosing GridNode allows runtime column
		// selection and generates grid settings.
		private bool NeedsIsVisibleVariable()
		{
			GridNode gridNode = this.GetParent<GridNode>();
			return (gridNode != null && gridNode.AllowRuntimeColumnSelection && gridNode.ShouldGenerateGridSettings());
		}

		// True when the grid generates the order-by user control and some SimpleOrderNode under
		// its OrdersNode refers to the same entity key as this attribute.
		private bool OrderExistsForAttribute()
		{
			GridNode gridNode = this.GetParent<GridNode>();
			return gridNode.ShouldGenerateOrderByUserControl()
				&& gridNode.GetChildByType<OrdersNode>().GetChildrenByType<SimpleOrderNode>().Any(so => so.Attribute.EntityKey == Attribute.EntityKey);
		}

		// A lazy iterator: conditions are evaluated as the caller enumerates. It yields up to four
		// variables, each tagged with the id of its VariableDef. The GridKey, row selection and
		// summary variables take their type from the attribute, while IsVisible is a plain
		// Boolean.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varParts)
		{
			if (SelectedKey && NeedShowGridKey)
			{
				Jalnora.Genexus.Common.Variable gridKeyVariable = new Jalnora.Genexus.Common.Variable(varParts);
				gridKeyVariable.AttributeBasedOn = GetAttribute();
				yield return new FormVariable(gridKeyVariable, "GridKey");
			}

			// The IsVisible variable is created only for visible columns. A column hidden at
			// design time gets none even when the grid allows runtime selection.
			if (Visible && NeedsIsVisibleVariable())
			{
				Jalnora.Genexus.Common.Variable isVisibleVariable = new Jalnora.Genexus.Common.Variable(varParts);
				isVisibleVariable.Type = eDBType.Boolean;
				yield return new FormVariable(isVisibleVariable, "IsVisibleVariable");
			}

			if (GenerateRowSelectionVariable)
			{
				Jalnora.Genexus.Common.Variable rowSelectionVariable = new Jalnora.Genexus.Common.Variable(varParts);
				rowSelectionVariable.AttributeBasedOn = GetAttribute();
				yield return new FormVariable(rowSelectionVariable, "RowSelectionVariable");
			}

			// The summary variable depends only on the grid listing this node in its selection
			// summary, independent of the checks above.
			BaseGridNode gridNode = this.GetParent<BaseGridNode>();
			if (gridNode != null && gridNode.ContainsGridItemInSummary(this))
			{
				Jalnora.Genexus.Common.Variable selectionSummaryVariable = new Jalnora.Genexus.Common.Variable(varParts);
				selectionSummaryVariable.AttributeBasedOn = GetAttribute();
				yield return new FormVariable(selectionSummaryVariable, "SelectionSummaryVariable");
			}
		}
		#endregion
		#region  Form generation

		public bool IsSelectedKey()
		{
			return this.SelectedKey;
		}

		// Emits one generated-code line. The class list comes from HTML or responsive rules
		// depending on the generator, and each class becomes a ThemeClass reference joined with a
		// space literal. For example, classes A and B for attribute Price produce:
		// Price.ColumnHeaderClass = ThemeClass:A + !" " + ThemeClass:B.
		internal void AppendColumnHeaderInitialization(StringBuilder sb)
		{
			List<string> cssClasses;
			string stmColumnClass;
			string attributeName = (string)Attribute.GetName(this.FormDesignerPart.Model);
			if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.AbstractLayout)
			{
				bool isOrderExist = OrderExistsForAttribute();
				cssClasses = WebLayoutHelper.GetHTMLColumnClasses(isOrderExist && this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().GenerateColumnHeaderSortingInServer);
			}
			else
			{
				cssClasses = WebLayoutHelper.GetResponsiveColumnClasses(OrderExistsForAttribute(), ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
			}

			stmColumnClass = string.Join(" + !\" \" + ", cssClasses.Select(cssClass => "ThemeClass:" + cssClass));
			sb.AppendLine($"{attributeName}.ColumnHeaderClass = {stmColumnClass}");
		}

		// Without conditional classes, it writes one ColumnClass line with rowClass appended when
		// given. With them, it writes a Do Case block: each Case adds its own class to the base
		// classes, and the Otherwise branch uses base plus rowClass.
		public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
		{
			List<string> cssClasses;
			string stmColumnClass = string.Empty;
			string attributeName = (string)Attribute.GetName(this.FormDesignerPart.Model);
			if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.AbstractLayout)
			{
				cssClasses = WebLayoutHelper.GetHTMLColumnClasses(OrderExistsForAttribute() && this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().GenerateColumnHeaderSortingInServer);
			}
			else
			{
				cssClasses = WebLayoutHelper.GetResponsiveColumnClasses(OrderExistsForAttribute(), ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
			}

			if (ConditionalCellClasses == null || ConditionalCellClasses.ConditionalClasses.IsEmpty())
			{
				if (!string.IsNullOrEmpty(rowClass))
					cssClasses.Add(rowClass);
				stmColumnClass = string.Join(" + !\" \" + ", cssClasses.Select(cssClass => "ThemeClass:" + cssClass));
				sb.AppendLine($"{attributeName}.ColumnClass = {stmColumnClass}");
				return;
			}
			// Built before rowClass is appended, so the Case branches never carry the row class.
			// Only the Otherwise line below adds it.
			stmColumnClass = string.Join(" + !\" \" + ", cssClasses.Select(cssClass => "ThemeClass:" + cssClass));
			sb.AppendLine($"Do Case");
			foreach (ConditionalThemeClass conditionalClass in ConditionalCellClasses.ConditionalClasses)
			{
				sb.AppendLine($"Case {conditionalClass.Condition}");
				sb.AppendLine($"{attributeName}.ColumnClass = {stmColumnClass} + !\" \" + ThemeClass:{conditionalClass.ClassName}");
			}
			sb.AppendLine($"Otherwise");
			if (!string.IsNullOrEmpty(rowClass))
				cssClasses.Add(rowClass);
			stmColumnClass = string.Join(" + !\" \" + ", cssClasses.Select(cssClass => "ThemeClass:" + cssClass));
			sb.AppendLine($"{attributeName}.ColumnClass = {stmColumnClass}");
			sb.AppendLine($"EndCase");
		}

		// Under the Masonry generator, or when ShouldHideItem says so, the attribute control
		// itself is hidden. Otherwise its "TableContainer" control is hidden, which also hides the
		// description and side texts around it.
		private void HideAttribute(StringBuilder sb)
		{
			if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.MasonryControl)
				sb.AppendLine($"{Attribute.GetName(this.FormDesignerPart.Model)}.Visible = False");
			else if (WebFormHelper.ShouldHideItem(this))
				sb.AppendLine($"{Attribute.GetName(this.FormDesignerPart.Model)}.Visible = False");
			else
				sb.AppendLine($"{GetTableContainerControlName()}.Visible = False");
		}

		// Hides the attribute at start-up only outside grid columns and outside free-style grids.
		// AppendFreeStyleRefreshCode has no such placement checks.
		public void AppendInitializationCode(StringBuilder sb)
		{
			if (!(this.Parent is GridColumnsNode))
			{
				if (!this.IsInsideParentType<FreeStyleGridNode>() && !Visible)
					HideAttribute(sb);
			}
		}

		public void AppendFreeStyleRefreshCode(StringBuilder sb)
		{
			if (!Visible)
				HideAttribute(sb);
		}
		#endregion

		#region IGetAvailableConditionalColumnClasses
		// Each of these resolves the attribute again through GetAttribute on every read.
		public Jalnora.Genexus.Common.eDBType DataType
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
				return GetAttribute().Name;
			}
		}
		#endregion

		// The attribute's model name, the same value as ValueExpression.
		public string EffectiveVarAttName
		{
			get { return ValueExpression; }
		}

		public bool Required
		{
			get { return false; }
		}

		// True when the user's description class differs, as text, from the computed default. For
		// example, a custom class against a default of "TextBlock_TrnAttDesc" gives true.
		public bool ForceGenerateSeparateDescription
		{
			get { return DescriptionTheme.ToString() != GetDescriptionThemeDefaultValue().ToString(); }
		}
		#region IWebFormGenerator

		// A description text block named "TextBlock_att_{InternalName}", using an empty class when
		// DescriptionTheme is null.
		public string GenerateWebDescription
		{
			get
			{
				return Genexus.Common.Helpers.WebForm.TextBlock(string.Format("TextBlock_att_{0}", this.InternalName), (DescriptionTheme != null ? DescriptionTheme.ToString() : string.Empty), Description);
			}
		}

		// Properties for a form attribute outside grids: "GxFormat" first, then any merged from a
		// ControlInfo child, then "AutoResize". "title" and "alt" are added only when non-empty.
		// "GxWidth" and "GxHeight" are added only when AutoResize is off and they have values.
		private Dictionary<string, object> GetPropertiesForAttributesSectionAttribute()
		{
			Dictionary<string, object> properties = new Dictionary<string, object>();
			properties.Add("GxFormat", Array.IndexOf(Enum.GetValues(typeof(Format_Enum)), Format));
			ControlInfoNode controlInfo = SelectSingleElement("ControlInfo") as ControlInfoNode;
			if (controlInfo != null)
				controlInfo.GetControlInfoProperties(properties);
			properties.Add("AutoResize", AutoResize);
			if (!string.IsNullOrEmpty(Tooltip))
				properties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));
			if (!string.IsNullOrEmpty(AlternateText))
				properties.Add("alt", AlternateText);
			if (!AutoResize)
			{
				if (!string.IsNullOrEmpty(Width))
					properties.Add("GxWidth", Width);
				if (!string.IsNullOrEmpty(Height))
					properties.Add("GxHeight", Height);
			}
			return properties;
		}

		// The grid variant uses column-specific keys ("ColAutoResize", "ColWidth") and adds
		// "GxFormat" last. Callers add "ColumnClass" and, on the responsive path, "ColVisible".
		private Dictionary<string, object> GetPropertiesForGridAttribute()
		{
			Dictionary<string, object> properties = new Dictionary<string, object>();
			properties.Add("ReturnOnClick", ReturnOnClick);
			if (ReturnOnClick)
				properties.Add("ColReadOnly", true);
			ControlInfoNode controlInfo = SelectSingleElement("ControlInfo") as ControlInfoNode;
			if (controlInfo != null)
				controlInfo.GetControlInfoProperties(properties);
			properties.Add("ColAutoResize", AutoResize);
			if (!string.IsNullOrEmpty(Tooltip))
				properties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));
			if (!string.IsNullOrEmpty(AlternateText))
				properties.Add("alt", AlternateText);
			if (!AutoResize)
			{
				if (!string.IsNullOrEmpty(Width))
					properties.Add("ColWidth", Width);
				if (!string.IsNullOrEmpty(Height))
					properties.Add("Height", Height);
			}
			properties.Add("GxFormat", Array.IndexOf(Enum.GetValues(typeof(Format_Enum)), Format));
			return properties;
		}

		// On the HTML path, a grid column gets ColumnClass as plain space-separated class names,
		// not the ThemeClass expressions of the generated code. Any other placement emits the left
		// text block, the attribute, and the right text block in that order, each text only when
		// non-empty.
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			string themeName = Theme != null ? Theme.ToString() : string.Empty;

			if (this.Parent is GridColumnsNode)
			{
				Dictionary<string, object> gridProperties = GetPropertiesForGridAttribute();
				gridProperties["ColumnClass"] = string.Join(" ", WebLayoutHelper.GetHTMLColumnClasses(OrderExistsForAttribute() && this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().GenerateColumnHeaderSortingInServer));
				sb.Append(WebForm.GridAttribute((string)Attribute.GetName(this.FormDesignerPart.Model), themeName, Description, Visible, (ControlInfo)null, gridProperties));
				return sb.ToString();
			}

			string attributeName = (string)Attribute.GetName(this.FormDesignerPart.Model);
			Dictionary<string, object> properties = GetPropertiesForAttributesSectionAttribute();
			if (!string.IsNullOrEmpty(LeftText))
				sb.Append(WebForm.TextBlock(string.Format("{0}_att_LeftText", this.InternalName), LeftTextTheme != null ? LeftTextTheme.ToString() : string.Empty, LeftText));
			sb.Append(WebForm.Attribute(attributeName, themeName, (ControlInfo)null, properties));
			if (!string.IsNullOrEmpty(RightText))
				sb.Append(WebForm.TextBlock(string.Format("{0}_att_RightText", this.InternalName), RightTextTheme != null ? RightTextTheme.ToString() : string.Empty, RightText));
			return sb.ToString();
		}

		// Picks grid-column or attributes-section output for the AbstractLayout generator.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			if (this.Parent is GridColumnsNode)
				return GetResponsiveWebFormGrid();

			return GetResponsiveWebFormAttributesSection();
		}

		private string GetResponsiveWebFormAttributesSection()
		{
			Dictionary<string, object> properties = GetPropertiesForAttributesSectionAttribute();
			AppendAbstractSpecificProperties(properties);
			return WebLayoutHelper.Attribute((string)Attribute.GetName(this.FormDesignerPart.Model), Theme != null ? Theme.ToString() : string.Empty, Description, (ControlInfo)null, properties);
		}

		// Sets "labelPosition" to "None" when there is no description or a separate description
		// element is generated, so the attribute control draws no built-in label.
		private void AppendAbstractSpecificProperties(Dictionary<string, object> properties)
		{
			if (string.IsNullOrEmpty(Description) || WebFormHelper.ShouldGenerateSeparateDescription(this))
				properties["labelPosition"] = "None";
		}

		// Unlike the HTML grid path, visibility is passed as the "ColVisible" property, and the
		// column classes include the four responsive flags.
		private string GetResponsiveWebFormGrid()
		{
			Dictionary<string, object> properties = GetPropertiesForGridAttribute();
			properties["ColumnClass"] = string.Join(" ", WebLayoutHelper.GetResponsiveColumnClasses(OrderExistsForAttribute() && this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().GenerateColumnHeaderSortingInServer, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge).ToArray());
			properties["ColVisible"] = Visible;
			return WebLayoutHelper.SimpleGridAttribute((string)Attribute.GetName(this.FormDesignerPart.Model), Theme != null ? Theme.ToString() : string.Empty, Description, (ControlInfo)null, properties);
		}

		// The remaining members return fixed or derived values for the form generator: no
		// contextual help text or image, and themes reduced to their text or an empty string.
		public bool IsVariableControl
		{
			get { return true; }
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
			return DescriptionTheme != null ? DescriptionTheme.ToString() : string.Empty;
		}

		// Control names are looked up by the ids declared in the ControlDef attributes on the
		// class.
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
			return LeftTextTheme != null ? LeftTextTheme.ToString() : string.Empty;
		}

		public string GetRightTextTheme()
		{
			return RightTextTheme != null ? RightTextTheme.ToString() : string.Empty;
		}

		#endregion
		#region IGetAvailableConditionalColumnClasses
		// Splits the comma-separated setting and trims each entry. "Red, Green" gives ["Red",
		// "Green"]; empty entries are kept, so "a,,b" gives three items.
		public string[] GetAvailableClasses()
		{
			return FormDesignerPart
				.GetSettingsProperties<WebPanelDesignerSettings>()
				.AvailableConditionalClasses.Split(',')
				.Select(s => s.Trim())
				.ToArray();
		}
		#endregion
		#region HelpRegistration
		// Grid columns and other placements each map to their own help page id.
		public override int GetHelpPageId()
		{
			return this.Parent is GridColumnsNode ? 20007 : 19988;
		}
		#endregion

		#region IGridItem members

		// Explicit implementation exposing the node's internal name through IGridItem.
		string IGridItem.InternalName
		{
			get
			{
				return this.InternalName;
			}
		}

		#endregion IGridItem members
	}
}
