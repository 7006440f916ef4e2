/*
 * Models one knowledge-base attribute placed on a web panel form, either in an attributes or
 * filter section or as a column under a GridColumnsNode, and turns it into form markup, helper
 * variables and event code. Every property is kept in the node's property bag through
 * GetPropertyValue and SetPropertyValue. GetDefaultValue and IsVisibleProperty decide defaults and
 * which properties the editor shows, mostly from the parent node type and from whether the root
 * WebFormNode uses the Abstract generator. GetWebForm and GetAbstractWebForm build controls from
 * property dictionaries, GetVariables yields variables keyed by declared ids, and the Append
 * methods write code lines into a StringBuilder the caller supplies.
 */
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Architecture.Common.Objects;
using Artech.Udm.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Commands.Decoration;
using Jalnora.SELDAZO.ObjectDesigner.Navigation;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Artech.Common.Diagnostics;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.Interop.Messages;
using Artech.Common.Collections;
using Artech.Common.Helpers.Language;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;
using Artech.Common.Helpers.Structure;
using Artech.Common.Location;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each ControlDef and VariableDef pairs an id with a name pattern containing {InternalName}.
	// GetControlNameFromId, GetVariableNameFromId and the FormVariable instances in GetVariables
	// refer to these ids, so renaming an id here breaks those lookups.
	[ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.Static, ControlVisibilityType_Enum.Hidden, "RunTimeSelection_TextBlock_{InternalName}", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Static, ControlVisibilityType_Enum.Hidden, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("RightText", ControlType_Enum.Static, ControlVisibilityType_Enum.Hidden, "{InternalName}_var_RightText", true)]
	[ControlDef("LeftText", ControlType_Enum.Static, ControlVisibilityType_Enum.Hidden, "{InternalName}_var_LeftText", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Static, ControlVisibilityType_Enum.Hidden, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("TableContainer", ControlType_Enum.Static, ControlVisibilityType_Enum.Hidden, "Table_Container_{InternalName}", true)]
	[ControlDef("Label", ControlType_Enum.Static, ControlVisibilityType_Enum.Hidden, "TextBlock_var_{InternalName}", true)]
	[VariableDef("AggregationVariable", VariableVisibilityType_Enum.Hidden, "Aggregation_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Hidden, "S_{InternalName}", true)]
	[VariableDef("GridKey", VariableVisibilityType_Enum.Hidden, "GridKey_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Hidden, "SelectionSummary_{InternalName}", true)]
	[VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.Hidden, "IsVisible_{InternalName}", true)]
	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(LanviRa.Resources.Icons))]
	[IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
	[NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameReadonly = true, CaptionProperties = "Attribute", ImageProperties = "NoSkip: Visible:Required")]
	public partial class AttributeNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, IGetCommands, IDataItem
	{
		// Reacts only to changes of the Attribute property: the attribute's name becomes the
		// candidate internal name. The candidate is stored before the node is passed to
		// SetNewInternalName, so it is already in place when the part assigns the name. Changes to
		// any other property are ignored.
		public void PropertyValueChangedHandler(object sender, PropertyValueChangedArgs e)
		{
			if (e.Name == "Attribute")
			{
				string candidateName = Attribute.GetName(FormDesignerPart.Model);
				CandidateInternalName = candidateName;
				FormDesignerPart.SetNewInternalName(this);
			}
		}
		
		public override string ImageName
		{
			get
			{
				// Grid columns pass false in the NoSkip slot, so the NoSkip icon is not shown on a
				// column even when the property is set; elsewhere the icon follows NoSkip.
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
				// Falls back to the base caption while no attribute is chosen, so a new node
				// without an Attribute still has a caption.
				return Attribute == null ? base.InternalCaption : Attribute.GetName(FormDesignerPart.Model);
			}
		}
		// Offers the add-order, add-filter and add-column-filter commands only for nodes somewhere
		// under a BaseGridNode, and each one only when its target is missing. The order check uses
		// ShouldGenerateOrderOnColumnTitle, so the order command is still offered when an order
		// exists but the grid does not generate ordering through its user control.
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			if (!this.IsInsideParentType<BaseGridNode>())
				yield break;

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

		// Resolves the reference against the part's model and yields null when the object found is
		// not an Attribute. The reference itself must be set, so callers test Attribute first
		// where it can be empty.
		public Jalnora.Genexus.Common.Objects.Attribute GetAttribute()
		{
			return Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
		}
		
		// NotNull and AllowNone = false mark the reference as required.
		// PropertyValueChangedHandler reacts to changes under this property name by renaming the
		// node.
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
		[NodePropertyDefinition(NotNull = true)]
		public KBObjectReference Attribute
		{
			get
			{
				return base.GetPropertyValue<KBObjectReference>("Attribute");
			}
			set
			{
				this.SetPropertyValue("Attribute", value);
			}
		}

		// The default comes from GetDefaultValue: the attribute's description when an attribute is
		// set, otherwise Pluralizer.ToSingular of InternalName.
		[BaseDesignerNodeDefaultValueResolver("Attribute")]
		[NodePropertyDefinition]
		public string Description
		{
			get
			{
				return base.GetPropertyValue<string>("Description");
			}
			set
			{
				this.SetPropertyValue("Description", value);
			}
		}

		[DefaultValue(true)]
		[Category("Form")]
		[NodePropertyDefinition]
		public bool Visible
		{
			get
			{
				return base.GetPropertyValue<bool>("Visible");
			}
			set
			{
				this.SetPropertyValue("Visible", value);
			}
		}

		// Hidden for grid columns by IsVisibleProperty, and ImageName ignores it there as well.
		[Category("Form")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool NoSkip
		{
			get
			{
				return base.GetPropertyValue<bool>("NoSkip");
			}
			set
			{
				this.SetPropertyValue("NoSkip", value);
			}
		}
		[NodePropertyDefinition]
		[Category("Form")]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Visible")]
		public string Tooltip
		{
			get
			{
				return base.GetPropertyValue<string>("Tooltip");
			}
			set
			{
				this.SetPropertyValue("Tooltip", value);
			}
		}

		[NodePropertyDefinition]
		[Category("Form")]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Visible")]
		public string LeftText
		{
			get
			{
				return base.GetPropertyValue<string>("LeftText");
			}
			set
			{
				this.SetPropertyValue("LeftText", value);
			}
		}

		[Category("Form")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Visible")]
		public string RightText
		{
			get
			{
				return base.GetPropertyValue<string>("RightText");
			}
			set
			{
				this.SetPropertyValue("RightText", value);
			}
		}

		// Emitted as GxFormat, which carries this value's position in Enum.GetValues order
		// (ascending by underlying value), not the enum value itself.
		[Category("Form")]
		[NodePropertyDefinition]
		public Format_Enum Format
		{
			get
			{
				return base.GetPropertyValue<Format_Enum>("Format");
			}
			set
			{
				this.SetPropertyValue("Format", value);
			}
		}

		// Shown only when the attribute has BIT type (see IsImageAttribute); only then does it get
		// a default, taken from the node's description.
		[Category("Form")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("Attribute")]
		[BaseDesignerNodeVisibleResolver("Attribute")]
		public string AlternateText
		{
			get
			{
				return base.GetPropertyValue<string>("AlternateText");
			}
			set
			{
				this.SetPropertyValue("AlternateText", value);
			}
		}

		// Shown only for grid columns. AppendConditionalCellClassCode turns each entry into a Case
		// branch of the generated ColumnClass code.
		[Category("Form")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public Jalnora.SELDAZO.Common.Types.ConditionalThemeClasses ConditionalCellClasses
		{
			get
			{
				return base.GetPropertyValue<Jalnora.SELDAZO.Common.Types.ConditionalThemeClasses>("ConditionalCellClasses");
			}
			set
			{
				this.SetPropertyValue("ConditionalCellClasses", value);
			}
		}

		// Shown only for grid columns whose attribute is NUMERIC. GetEffectiveIncludeAggregation
		// applies the same test, so a value left over on a non-numeric attribute has no effect.
		[Category("Form")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public IncludeAggregation_Enum IncludeAggregation
		{
			get
			{
				return base.GetPropertyValue<IncludeAggregation_Enum>("IncludeAggregation");
			}
			set
			{
				this.SetPropertyValue("IncludeAggregation", value);
			}
		}

		[DefaultValue(false)]
		[Category("Behaviour")]
		[NodePropertyDefinition]
		public bool ReturnOnClick
		{
			get
			{
				return base.GetPropertyValue<bool>("ReturnOnClick");
			}
			set
			{
				this.SetPropertyValue("ReturnOnClick", value);
			}
		}

		// The default from GetDefaultValue is true only when the node is one of the grid's
		// GridAttributes and its attribute belongs to the base transaction's root-level primary
		// key.
		[BaseDesignerNodeDefaultValueResolver("")]
		[NodePropertyDefinition]
		[Category("Behaviour")]
		[Description("Include In Selection Key")]
		public bool SelectedKey
		{
			get
			{
				return base.GetPropertyValue<bool>("SelectedKey");
			}
			set
			{
				this.SetPropertyValue("SelectedKey", value);
			}
		}
		// Shown only for grid columns whose owning GridNode allows runtime column selection;
		// GetHasRunTimeColumnSelection reports this value.
		[Category("Behaviour")]
		[NodePropertyDefinition]
		[DefaultValue(true)]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool AllowRuntimeColumnSelection
		{
			get
			{
				return base.GetPropertyValue<bool>("AllowRuntimeColumnSelection");
			}
			set
			{
				this.SetPropertyValue("AllowRuntimeColumnSelection", value);
			}
		}

		// Shown only for grid columns where both the owning grid and this node allow runtime
		// column selection.
		[Category("Behaviour")]
		[NodePropertyDefinition]
		[DefaultValue(true)]
		[BaseDesignerNodeVisibleResolver("OnParentChange:AllowRuntimeColumnSelection")]
		public bool SelectedByDefault
		{
			get
			{
				return base.GetPropertyValue<bool>("SelectedByDefault");
			}
			set
			{
				SetPropertyValue("SelectedByDefault", value);
			}
		}

		// Shown only for grid columns whose owning GridNode generates an export.
		[Category("Behaviour")]
		[NodePropertyDefinition]
		[DefaultValue(true)]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool UseInExport
		{
			get
			{
				return base.GetPropertyValue<bool>("UseInExport");
			}
			set
			{
				this.SetPropertyValue("UseInExport", value);
			}
		}

		// Read through GetClassType. The default depends on placement: Attribute_Grid or
		// Attribute_Image_Grid for grid columns, Attribute_Filter inside filters, Attribute_Box in
		// an attributes section under a grid or multiple selection, and Attribute_Trn otherwise.
		[Category("Appearance")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Description("Class")]
		[BaseClassType(BaseClassTypesEnum.Attribute)]
		public ClassType Theme
		{
			get
			{
				return AttributeNode.GetClassType(this, "Theme");
			}
			set
			{
				SetPropertyValue("Theme", value);
			}
		}
		// The default comes from GetDescriptionThemeDefaultValue, and
		// ForceGenerateSeparateDescription compares the current value with that same default.
		[Category("Appearance")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Description")]
		[Description("Description Class")]
		[BaseClassType(BaseClassTypesEnum.TextBlock)]
		public ClassType DescriptionTheme
		{
			get
			{
				return AttributeNode.GetClassType(this, "DescriptionTheme");
			}
			set
			{
				SetPropertyValue("DescriptionTheme", value);
			}
		}
		// Shown only when the attribute is a BLOB, and only then sent to the generated control as
		// PROP_BLOB_DISPLAY.
		[Category("Appearance")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Attribute")]
		[DefaultValue(Jalnora.Genexus.Common.Properties.ATT.Display_Enum.Raw)]
		public Jalnora.Genexus.Common.Properties.ATT.Display_Enum Display
		{
			get { return base.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.Display_Enum>("Display"); }
			set { SetPropertyValue("Display", value); }
		}

		[Category("Appearance")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("LeftText")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Description("Left Text Class")]
		[BaseClassType(BaseClassTypesEnum.TextBlock)]
		public ClassType LeftTextTheme
		{
			get 
			{
				// Falls back to a ClassType with an empty name when nothing resolves, so this
				// getter does not return null.
				ClassType value = AttributeNode.GetClassType(this, "LeftTextTheme");
				if (value == null)
					value = new ClassType(FormDesignerPart.Model, "");

				return value;
			}
			set
			{
				SetPropertyValue("LeftTextTheme", value);
			}
		}

		[Category("Appearance")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("RightText")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Description("Right Text Class")]
		[BaseClassType(BaseClassTypesEnum.TextBlock)]
		public ClassType RightTextTheme
		{
			get
			{
				// Same empty-name fallback as LeftTextTheme, so this getter does not return null
				// either.
				ClassType value = AttributeNode.GetClassType(this, "RightTextTheme");
				if (value == null)
					value = new ClassType(FormDesignerPart.Model, "");

				return value;
			}
			set
			{
				SetPropertyValue("RightTextTheme", value);
			}
		}

		// The default is the attribute's own AutoResize property, or true while no attribute is
		// set.
		[Category("Appearance")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("Attribute")]
		public bool AutoResize
		{
			get
			{
				return base.GetPropertyValue<bool>("AutoResize");
			}
			set
			{
				this.SetPropertyValue("AutoResize", value);
			}
		}

		// Shown and emitted only while AutoResize is false. The default is the attribute's GxWidth
		// outside grid columns and an empty string inside them.
		[Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("BasedOn")]
		[BaseDesignerNodeVisibleResolver("AutoResize")]
		[NodePropertyDefinition(ValidResolverType = typeof(Jalnora.Genexus.Common.Resolvers.MeasureValidResolver))]
		public string Width
		{
			get
			{
				return base.GetPropertyValue<string>("Width");
			}
			set
			{
				this.SetPropertyValue("Width", value);
			}
		}

		[Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("BasedOn")]
		[BaseDesignerNodeVisibleResolver("AutoResize")]
		[NodePropertyDefinition(ValidResolverType = typeof(Jalnora.Genexus.Common.Resolvers.MeasureValidResolver))]
		public string Height
		{
			get
			{
				return base.GetPropertyValue<string>("Height");
			}
			set
			{
				this.SetPropertyValue("Height", value);
			}
		}

		// The default is true only for the attribute flagged IsDescriptionAttribute in the base
		// transaction. Without a base transaction, only the first child of the parent node
		// defaults to true.
		[Category("Responsive Design")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool ShowInExtraSmall
		{
			get
			{
				return base.GetPropertyValue<bool>("ShowInExtraSmall");
			}
			set
			{
				this.SetPropertyValue("ShowInExtraSmall", value);
			}
		}

		// ShowInSmall defaults to ShowInMedium, which defaults to ShowInLarge, whose declared
		// default is true, so unset values cascade down from the largest size. Example: with
		// ShowInLarge true and nothing else set, Medium resolves to true and then Small to true.
		[Category("Responsive Design")]
		[BaseDesignerNodeDefaultValueResolver("ShowInMedium")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		public bool ShowInSmall
		{
			get
			{
				return base.GetPropertyValue<bool>("ShowInSmall");
			}
			set
			{
				this.SetPropertyValue("ShowInSmall", value);
			}
		}

		[Category("Responsive Design")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("ShowInLarge")]
		public bool ShowInMedium
		{
			get
			{
				return base.GetPropertyValue<bool>("ShowInMedium");
			}
			set
			{
				this.SetPropertyValue("ShowInMedium", value);
			}
		}

		[NodePropertyDefinition]
		[DefaultValue(true)]
		[Category("Responsive Design")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool ShowInLarge
		{
			get
			{
				return base.GetPropertyValue<bool>("ShowInLarge");
			}
			set
			{
				this.SetPropertyValue("ShowInLarge", value);
			}
		}


		// An attribute in a grid under a MultipleSelectionNode is rejected with an error
		// positioned at this node; the return value mirrors that same test.
		protected override bool InternalValidateData(OutputMessages output)
		{
			if (IsMultirowGridData)
				output.Add(new OutputError(LanviRa.Resources.Messages.MultirowGridsCannotHaveAttributes, MessageLevel.Error, new FormDesignerPosition(this)));

			return IsMultirowGridData == false;
		}


		// Resolves the default for each property that names a default-value resolver. Cases that
		// return directly report success even for an empty value. Cases that break fall through to
		// the last line and report success only when a non-null value was produced. An unhandled
		// name throws, so adding a resolver attribute to a property needs a matching case here.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "Width":
				case "Height":
					{
						// With no attribute, no resolvable attribute, or a grid column, the size
						// default is an empty string, which the property-dictionary builders skip.
						if (properties.GetPropertyValue<KBObjectReference>("Attribute") == null)
						{
							value = "";
							return true;
						}

						Jalnora.Genexus.Common.Objects.Attribute uiPropertiesAttribute = GetAttribute();
						if (uiPropertiesAttribute == null || this.Parent is GridColumnsNode)
						{
							value = "";
							return true;
						}

						// Width maps to the attribute's GxWidth property and Height to its
						// GxHeight.
						value = uiPropertiesAttribute.GetPropertyValue<string>(propertyName.Equals("Width") ? "GxWidth" : "GxHeight");
						return true;
					}
				case "Theme":
					value = null;
					// An exact type comparison, so only a direct GridColumnsNode parent counts.
					// While no attribute is set the value stays null, and the method then returns
					// false.
					if (this.Parent.GetType() == typeof(GridColumnsNode))
					{
						if (properties.GetPropertyValue<KBObjectReference>("Attribute") != null)
						{
							// BIT attributes in a grid column get the image class;
							// IsImageAttribute uses the same type test.
							if (GetAttribute().Type == eDBType.BIT)
								value = new ClassType(FormDesignerPart.Model, "Attribute_Image_Grid");
							else
								value = new ClassType(FormDesignerPart.Model, "Attribute_Grid");
						}
					}
					else if (this.IsInsideParentType<FiltersNode>())
					{
						value = new ClassType(FormDesignerPart.Model, "Attribute_Filter");
					}
					else
					{
						AttributesNode attributesNode = GetParent<AttributesNode>();
						// Only an AttributesNode directly under a BaseGridNode or
						// MultipleSelectionNode gets the box class.
						if (attributesNode != null && (attributesNode.Parent is BaseGridNode || attributesNode.Parent is MultipleSelectionNode))
							value = new ClassType(FormDesignerPart.Model, "Attribute_Box");
						else
							value = new ClassType(FormDesignerPart.Model, "Attribute_Trn");
					}
					break;
				case "ShowInExtraSmall":
					{
						BaseGridNode baseGrid = GetParentBaseGridNode();
						if (baseGrid != null && baseGrid.BaseTrn != null)
						{
							Transaction baseTrn = baseGrid.BaseTrn.GetKBObject(FormDesignerPart.Model) as Transaction;
							// Finds this attribute by name among the base transaction's structure
							// attributes.
							var structureItem = baseTrn.Structure.GetAttributes().Where(tAtt => tAtt.Name == Attribute.GetName(FormDesignerPart.Model));
							// If there is no match the result is false; otherwise it is the first
							// match's IsDescriptionAttribute flag.
							value = structureItem != null && structureItem.Count() > 0 && structureItem.First().IsDescriptionAttribute;
							return true;
						}
						// Without a base transaction, only the first sibling is shown at
						// extra-small size by default.
						value = this.Parent.Children.First() == this;
						return true;
					}
				case "ShowInSmall":
					value = properties.GetPropertyValue<bool>("ShowInMedium");
					return true;
				case "ShowInMedium":
					value = properties.GetPropertyValue<bool>("ShowInLarge");
					return true;
				case "AutoResize":
					{
						if (properties.GetPropertyValue<KBObjectReference>("Attribute") == null)
						{
							value = true;
							return true;
						}
						Jalnora.Genexus.Common.Objects.Attribute att = GetAttribute();
						value = att.GetPropertyValue<bool>("AutoResize");
						return true;
					}
				case "SelectedKey":
					{
						value = false;
						BaseGridNode baseGrid = this.GetParent<BaseGridNode>();
						// The grid must list this node in GridAttributes and have a base
						// transaction, otherwise the default stays false. Example: an attribute
						// that appears in the transaction's root primary key gives true.
						if (baseGrid != null && baseGrid.GridAttributes.Contains(this) && baseGrid.BaseTrn != null)
						{
							Transaction baseTrn = baseGrid.BaseTrn.GetKBObject(FormDesignerPart.Model) as Transaction;
							if (baseTrn.Structure.Root.PrimaryKey.Find(trnAtt => trnAtt.Name == (Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Name) != null)
								value = true;
						}
						return true;
					}
				case "Description":
					{
						if (properties.GetPropertyValue<KBObjectReference>("Attribute") == null)
						{
							value = Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
							return true;
						}
						Jalnora.Genexus.Common.Objects.Attribute att = GetAttribute();
						WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
						// Grid columns pass false as the last argument to
						// GetSingleAttributeDescription, and every other placement passes true.
						if (this.Parent.GetType() != typeof(GridColumnsNode))
							value = DescriptionHelper.GetSingleAttributeDescription(settings, att, true);
						else
							value = DescriptionHelper.GetSingleAttributeDescription(settings, att, false);
						return true;
					}
				case "AlternateText":
					value = null;
					// Only BIT attributes get a default, copied from the description held in the
					// bag. Any other attribute leaves the value null, so the method returns false.
					if (IsImageAttribute(properties.GetPropertyValue<KBObjectReference>("attribute"), FormDesignerPart.Model))
						value = properties.GetPropertyValue<string>("description");
					break;
				case "LeftTextTheme":
					// Forms using the Abstract generator get SideLabel for both side texts; other
					// generators get TextBlock_LeftText or TextBlock_RightText.
					if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Abstract)
						value = new ClassType(FormDesignerPart.Model, "TextBlock_LeftText");
					else
						value = new ClassType(FormDesignerPart.Model, "SideLabel");

					break;
				case "RightTextTheme":
					if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Abstract)
						value = new ClassType(FormDesignerPart.Model, "TextBlock_RightText");
					else
						value = new ClassType(FormDesignerPart.Model, "SideLabel");

					break;
				case "DescriptionTheme":
					value = GetDescriptionThemeDefaultValue();
					return true;
				default:
					// Reached for any property whose default resolver points here but has no case
					// above.
					throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}
			return value != null;

		}

		// Walks up starting at this node itself and returns null when no BaseGridNode is found,
		// which sends ShowInExtraSmall to its first-sibling fallback.
		BaseGridNode GetParentBaseGridNode()
		{
			BaseDesignerNode parent = this;
			while (parent != null)
			{
				if (parent is BaseGridNode)
					break;
				parent = (BaseDesignerNode)parent.Parent;
			}
			return (BaseGridNode)parent;
		}

		// Checks in this order: the Abstract generator (Label), then filters, then an attributes
		// section under a grid or multiple selection, then the transaction style. For the last
		// three, a Top description layout adds _Block. Example: a filter with DescriptionLayout
		// "Top" gets TextBlock_FilterDesc_Block, and with "Left" it gets TextBlock_FilterDesc.
		private ClassType GetDescriptionThemeDefaultValue()
		{
			if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Abstract)
				return new ClassType(FormDesignerPart.Model, "Label");

			if (this.IsInsideParentType<FiltersNode>())
				return new ClassType(FormDesignerPart.Model, string.Format("TextBlock_FilterDesc{0}", this.DescriptionLayout == "Top" ? "_Block" : ""));

			AttributesNode container = this.GetParent<AttributesNode>();
			if (container != null && (container.Parent is BaseGridNode || container.Parent is MultipleSelectionNode))
				return new ClassType(FormDesignerPart.Model, string.Format("TextBlock_BoxTitle{0}", this.DescriptionLayout == "Top" ? "_Block" : ""));

			return new ClassType(FormDesignerPart.Model, string.Format("TextBlock_TrnAttDesc{0}", this.DescriptionLayout == "Top" ? "_Block" : ""));
		}

		// Decides whether the editor shows a property, mostly from the parent type and from values
		// already in the bag. A name without a case throws, the same rule GetDefaultValue follows.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Display":
					{
						// Reads the live Attribute rather than the bag. Display is shown only for
						// BLOB attributes and is hidden while the attribute does not resolve.
						KBObjectReference att = this.Attribute;
						object kbobj = null;
						if (att != null)
							kbobj = att.GetKBObject(this.Model);

						Jalnora.Genexus.Common.Objects.Attribute internalAtt = kbobj as Jalnora.Genexus.Common.Objects.Attribute;

						if (internalAtt != null)
							return internalAtt.Type == eDBType.BLOB;
						return false;
					}
				case "Tooltip":
					return propertyBag.GetPropertyValue<bool>("Visible");
				case "Width":
					return !propertyBag.GetPropertyValue<bool>("AutoResize");
				case "Height":
					return !propertyBag.GetPropertyValue<bool>("AutoResize");
				case "LeftText":
				case "RightText":
					// Side texts need a visible node outside grid columns; their theme properties
					// below also need non-empty text.
					if (!this.Visible)
						return false;
					return this.Parent.GetType() != typeof(GridColumnsNode);
				case "DescriptionTheme":
					if (String.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("Description")))
						return false;
					return this.Parent.GetType() != typeof(GridColumnsNode);
				case "LeftTextTheme":
					if (!this.Visible)
						return false;
					if (String.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("LeftText")))
						return false;
					return this.Parent.GetType() != typeof(GridColumnsNode);
				case "RightTextTheme":
					if (!this.Visible)
						return false;
					if (String.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("RightText")))
						return false;
					return this.Parent.GetType() != typeof(GridColumnsNode);
				case "AlternateText":
					return IsImageAttribute(propertyBag.GetPropertyValue<KBObjectReference>("attribute"), FormDesignerPart.Model);
				case "ShowInExtraSmall":
				case "ShowInSmall":
				case "ShowInMedium":
				case "ShowInLarge":
					// The responsive size flags are offered only for grid columns and only under
					// the Abstract generator, the mode whose column classes use them.
					if (!(this.Parent is GridColumnsNode))
						return false;
					return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Abstract;
				case "NoSkip":
					return this.Parent.GetType() != typeof(GridColumnsNode);
				case "AllowRuntimeColumnSelection":
					if (!(this.Parent is GridColumnsNode))
						return false;
					// The grandparent is taken as the GridNode that owns this column list.
					return (this.Parent.Parent as GridNode).AllowRuntimeColumnSelection;
				case "SelectedByDefault":
					if (!(this.Parent is GridColumnsNode))
						return false;
					if (!(this.Parent.Parent as GridNode).AllowRuntimeColumnSelection)
						return false;
					return AllowRuntimeColumnSelection;
				case "UseInExport":
					if (!(this.Parent is GridColumnsNode))
						return false;
					return (this.Parent.Parent as GridNode).ShouldGenerateExport();
				case "ConditionalCellClasses":
					return this.Parent is GridColumnsNode;
				case "IncludeAggregation":
					{
						if (!(this.Parent is GridColumnsNode))
							return false;
						KBObjectReference att = this.Attribute;
						Jalnora.Genexus.Common.Objects.Attribute gxAttribute = (att != null ? att.GetKBObject(this.Model) : null) as Jalnora.Genexus.Common.Objects.Attribute;
						if (gxAttribute == null)
							return false;
						return gxAttribute.Type == eDBType.NUMERIC;
					}

				default:
					throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
			}
		}

		// True only for a resolvable attribute of BIT type; a null reference or an unresolved
		// object gives false.
		private bool IsImageAttribute(KBObjectReference kbObjectReference, KBModel model)
		{
			if (kbObjectReference != null)
			{
				Jalnora.Genexus.Common.Objects.Attribute att = kbObjectReference.GetKBObject(model) as Jalnora.Genexus.Common.Objects.Attribute;
				if (att != null)
					return att.Type == eDBType.BIT;
			}
			return false;
		}

		#region IWebFormGenerator Members

		// Builds a separate description text block named TextBlock_att_ plus InternalName, styled
		// with DescriptionTheme when one is set.
		public string GenerateWebDescription
		{
			get
			{
				return Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(String.Format("TextBlock_att_{0}", InternalName), DescriptionTheme != null ? DescriptionTheme.ToString() : string.Empty, Description);
			}
		}
		// Builds the control properties for an attribute outside grids. ControlInfo entries are
		// added after GxFormat and before AutoResize. Dictionary.Add throws on a repeated key, so
		// keys added here and keys added by ControlInfo must not overlap. Size keys are GxWidth
		// and GxHeight and appear only when AutoResize is false and the value is non-empty.
		private Dictionary<string, object> GetPropertiesForAttributesSectionAttribute()
		{
			Dictionary<string, object> controlProps = new Dictionary<string, object>();
			// Example: if Format is the second value in Enum.GetValues order, GxFormat is 1,
			// whatever that value's numeric code is.
			controlProps.Add("GxFormat", Array.IndexOf(Enum.GetValues(typeof(Format_Enum)), Format));

			ControlInfoNode controlInfoNode = this.SelectSingleElement("ControlInfo") as ControlInfoNode;
			if (controlInfoNode != null)
			{
				controlInfoNode.GetControlInfoProperties(controlProps);
			}
			controlProps.Add("AutoResize", AutoResize);

			if (!string.IsNullOrEmpty(Tooltip))
			{
				// The tooltip text passes through ParseQuotesInText before it is stored as title.
				controlProps.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));
			}

			if (!string.IsNullOrEmpty(AlternateText))
			{
				controlProps.Add("alt", AlternateText);
			}
			if (!AutoResize)
			{
				if (!string.IsNullOrEmpty(Width))
					controlProps.Add("GxWidth", Width);
				if (!string.IsNullOrEmpty(Height))
					controlProps.Add("GxHeight", Height);
			}

			// PROP_BLOB_DISPLAY is set only for resolvable BLOB attributes, the same case in which
			// Display is shown.
			Jalnora.Genexus.Common.Objects.Attribute att = (Attribute != null ? Attribute.GetKBObject(this.Model) as Jalnora.Genexus.Common.Objects.Attribute : null);
			bool isBlob = att != null && att.Type == eDBType.BLOB;
			if (isBlob)
				controlProps.Add("PROP_BLOB_DISPLAY", Display);

			return controlProps;
		}

		// Grid-column counterpart of the attributes-section builder, using column keys:
		// ColAutoResize, ColWidth and Height instead of AutoResize, GxWidth and GxHeight.
		// ReturnOnClick also marks the column read-only. GetPropertiesForGridControl and both grid
		// form paths share this builder.
		private Dictionary<string, object> GetPropertiesForGridAttribute()
		{
			Dictionary<string, object> controlProps = new Dictionary<string, object>();
			controlProps.Add("ReturnOnClick", ReturnOnClick);
			if (ReturnOnClick)
				controlProps.Add("ColReadOnly", true);
			ControlInfoNode controlInfoNode = this.SelectSingleElement("ControlInfo") as ControlInfoNode;
			if (controlInfoNode != null)
				controlInfoNode.GetControlInfoProperties(controlProps);

			controlProps.Add("ColAutoResize", AutoResize);

			if (!string.IsNullOrEmpty(Tooltip))
				controlProps.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));

			if (!string.IsNullOrEmpty(AlternateText))
				controlProps.Add("alt", AlternateText);

			if (!AutoResize)
			{
				if (!string.IsNullOrEmpty(Width))
					controlProps.Add("ColWidth", Width);
				if (!string.IsNullOrEmpty(Height))
					controlProps.Add("Height", Height);
			}

			controlProps.Add("GxFormat", Array.IndexOf(Enum.GetValues(typeof(Format_Enum)), Format));

			Jalnora.Genexus.Common.Objects.Attribute att = (Attribute != null ? Attribute.GetKBObject(this.Model) as Jalnora.Genexus.Common.Objects.Attribute : null);
			bool isBlob = att != null && att.Type == eDBType.BLOB;
			if (isBlob)
				controlProps.Add("PROP_BLOB_DISPLAY", Display);

			return controlProps;
		}

		// A grid column produces a single grid-attribute element. Any other placement produces
		// optional left text, the attribute control and optional right text, joined in that order.
		// The side-text controls are named InternalName plus _att_LeftText or _att_RightText.
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

			if (Parent is GridColumnsNode)
			{
				Dictionary<string, object> gridProps = GetPropertiesForGridAttribute();
				// The indexer assignment replaces any ColumnClass that ControlInfo already placed.
				// The sorting class is requested only when the column title orders and the
				// settings enable server-side header sorting.
				gridProps["ColumnClass"] = string.Join(" ", WebLayoutHelper.GetHTMLColumnClasses(ShouldGenerateOrderOnColumnTitle() && FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().GenerateColumnHeaderSortingInServer));
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.GridAttribute(Attribute.GetName(FormDesignerPart.Model), Theme != null ? Theme.ToString() : string.Empty, Description, Visible, null, gridProps));
				return sb.ToString();
			}

			string internalName = Attribute.GetName(FormDesignerPart.Model);
			Dictionary<string, object> controlProps = GetPropertiesForAttributesSectionAttribute();

			if (!string.IsNullOrEmpty(LeftText))
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(String.Format("{0}_att_LeftText", InternalName), LeftTextTheme != null ? LeftTextTheme.ToString() : string.Empty, LeftText));

			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Attribute(internalName, Theme != null ? Theme.ToString() : string.Empty, null, controlProps));

			if (!string.IsNullOrEmpty(RightText))
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(String.Format("{0}_att_RightText", InternalName), RightTextTheme != null ? RightTextTheme.ToString() : string.Empty, RightText));

			return sb.ToString();
		}

		// Routes by placement like GetWebForm. The attributes-section path here emits no side-text
		// blocks.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			if (Parent is GridColumnsNode)
				return GetResponsiveWebFormGrid();

			return GetResponsiveWebFormAttributesSection();
		}

		private string GetResponsiveWebFormAttributesSection()
		{
			Dictionary<string, object> controlProps = GetPropertiesForAttributesSectionAttribute();

			AppendAbstractSpecificProperties(controlProps);

			return WebLayoutHelper.Attribute((string)Attribute.GetName(FormDesignerPart.Model), Theme != null ? Theme.ToString() : string.Empty, Description, null, controlProps);
		}

		// Suppresses the control's own label when there is no description or when WebFormHelper
		// reports that the description is generated separately.
		private void AppendAbstractSpecificProperties(Dictionary<string, object> properties)
		{
			if (String.IsNullOrEmpty(Description) || WebFormHelper.ShouldGenerateSeparateDescription(this))
				properties["labelPosition"] = "None";
		}

		private string GetResponsiveWebFormGrid()
		{
			string internalName = Attribute.GetName(FormDesignerPart.Model);

			Dictionary<string, object> controlProps = GetPropertiesForGridAttribute();

			// The column classes combine whether column filters exist, the ordering flag and the
			// four size visibility flags, so ShowIn* affect the output in this mode.
			controlProps["ColumnClass"] = string.Join(" ", WebLayoutHelper.GetResponsiveColumnClasses(GetParent<GridNode>().ColumnFiltersExistForColumn(this), ShouldGenerateOrderOnColumnTitle() && FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().GenerateColumnHeaderSortingInServer, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge).ToArray());

			// Set after the builder runs, so it overrides any ColVisible supplied by ControlInfo.
			controlProps["ColVisible"] = Visible;

			return WebLayoutHelper.SimpleGridAttribute(internalName, Theme != null ? Theme.ToString() : string.Empty, Description, null, controlProps);
		}

		// Searches Variable elements anywhere under the FiltersNode of the nearest BaseGridNode
		// for one based on this attribute and displayed in the filter section. A missing grid or
		// filters node makes the null-conditional chain null, and the comparison then yields
		// false.
		internal bool DetailedSectionFilterExistsForAttribute()
		{
            FiltersNode detailSection = GetParent<BaseGridNode>()?.GetChildByType<FiltersNode>();

            return detailSection?.SelectElements(".//Variable").FirstOrDefault(v =>
                ((VariableNode)v).BasedOn.ObjKey == Attribute.EntityKey
                && ((VariableNode)v).GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.FilterSection) != null;
		}

		// Same search as DetailedSectionFilterExistsForAttribute, but for filters displayed in the
		// column title. Both kinds live in the same FiltersNode and differ only by their effective
		// DisplayIn value.
		internal bool ColumnFilterExistsForAttribute()
		{
            FiltersNode columnFilters = GetParent<BaseGridNode>()?.GetChildByType<FiltersNode>();

			return columnFilters?.SelectElements(".//Variable").FirstOrDefault(v =>
				((VariableNode)v).BasedOn.ObjKey == Attribute.EntityKey
				&& ((VariableNode)v).GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.ColumnTitle) != null;
		}

		// Matches the SimpleOrderNode children of the grid's OrdersNode by attribute entity key;
		// the result is false when the grid or the orders node is missing.
		internal bool OrderExistsForAttribute()
		{
            OrdersNode orders = GetParent<BaseGridNode>()?.GetChildByType<OrdersNode>();

			return orders?.GetChildrenByType<SimpleOrderNode>().FirstOrDefault(s => s.Attribute.EntityKey == Attribute.EntityKey) != null;
		}

		// True only when the enclosing GridNode orders through its user control and an order on
		// this attribute exists.
		private bool ShouldGenerateOrderOnColumnTitle()
		{
			GridNode columnsGridNode = this.GetParent<GridNode>();

			if ((columnsGridNode != null) && (columnsGridNode.ShouldGenerateOrderByUserControl()))
				return this.OrderExistsForAttribute();

			return false;
		}

		#endregion

		#region IVariablesGenerator Members

		// Yields variables in a fixed order, each tagged with an id from the VariableDef list.
		// Example: a visible key column in a grid that needs a grid key and grid settings yields
		// GridKey and then IsVisibleVariable. Without a parent BaseGridNode the sequence ends
		// after the first three checks, so no summary or aggregation variable is produced.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varParts)
		{

			if (this.SelectedKey && this.NeedShowGridKey)
			{
				Jalnora.Genexus.Common.Variable gridKeyVariable = new Jalnora.Genexus.Common.Variable(varParts);
				gridKeyVariable.AttributeBasedOn = this.Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
				yield return new FormVariable(gridKeyVariable, "GridKey");
			}

			// Hidden columns get no IsVisible variable even when the grid generates settings.
			if (this.Visible && this.NeedsIsVisibleVariable())
			{
				Jalnora.Genexus.Common.Variable isVisible = new Jalnora.Genexus.Common.Variable(varParts);
				isVisible.Type = eDBType.Boolean;
				yield return new FormVariable(isVisible, "IsVisibleVariable");
			}

			if (this.GenerateRowSelectionVariable)
			{
				Jalnora.Genexus.Common.Variable varS = new Jalnora.Genexus.Common.Variable(varParts);
				varS.AttributeBasedOn = this.Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
				yield return new FormVariable(varS, "RowSelectionVariable");
			}

			BaseGridNode parentGrid = this.GetParent<BaseGridNode>();
			if (parentGrid == null)
				yield break;

			if (parentGrid.ContainsGridItemInSummary(this))
			{
				Jalnora.Genexus.Common.Variable selectionSummaryVariable = new Jalnora.Genexus.Common.Variable(varParts);
				selectionSummaryVariable.AttributeBasedOn = GetAttribute();
				yield return new FormVariable(selectionSummaryVariable, "SelectionSummaryVariable");
			}

			// The aggregation variable copies decimals, sign and thousand separator from the
			// attribute, taking the separator from its domain when it has one.
			if (this.GetEffectiveIncludeAggregation() != IncludeAggregation_Enum.None)
			{
				Jalnora.Genexus.Common.Objects.Attribute att = GetAttribute();
				Jalnora.Genexus.Common.Variable aggregationVariable = new Jalnora.Genexus.Common.Variable(varParts);
				aggregationVariable.Type = eDBType.NUMERIC;
				aggregationVariable.Decimals = att.Decimals;
				aggregationVariable.Signed = att.Signed;
				if (att.DomainBasedOn != null)
					ATT.SetThousandSeparator(aggregationVariable, ATT.GetThousandSeparator(att.DomainBasedOn));
				else
					ATT.SetThousandSeparator(aggregationVariable, ATT.GetThousandSeparator(att));
				// The length comes from the MAX_NUMERIC_LEN knowledge-base property rather than
				// from the attribute's own length.
				aggregationVariable.Length = this.Model.KB.Properties.GetPropertyValue<int>("MAX_NUMERIC_LEN");

				yield return new FormVariable(aggregationVariable, "AggregationVariable");
			}
		}

		// Takes the layout from the nearest AttributesNode, then from the nearest FiltersNode, and
		// defaults to Left. GetDescriptionThemeDefaultValue compares this value with "Top".
		public string DescriptionLayout
		{
			get
			{
				IDescriptionsLayout descriptionsLayoutNode = this.GetParentType<AttributesNode>();
				if (descriptionsLayoutNode == null)
					descriptionsLayoutNode = this.GetParentType<FiltersNode>();

				if (descriptionsLayoutNode != null)
					return descriptionsLayoutNode.DescriptionsLayout;
				else
					return "Left";
			}
		}
		#endregion
		// False when there is no MultipleSelectionNode ancestor or it has no BaseGridNode child;
		// true when that grid lists this node among its GridAttributes.
		private bool IsMultirowGridData
		{
			get
			{
                return this.GetParentType<MultipleSelectionNode>()?.GetChildByType<BaseGridNode>()?.GridAttributes.Contains(this) ?? false;
            }
        }

        // Together with SelectedKey, this decides whether GetVariables yields the GridKey
        // variable.
        internal bool NeedShowGridKey
        {
            get
            {
                BaseGridNode baseGrid = this.GetParent<BaseGridNode>();
                return baseGrid != null && baseGrid.GridAttributes.Contains(this) && baseGrid.NeedGenerateGridKey;
            }
        }

        public string GridKeyVariableName
        {
            get
            {
                return GetVariableNameFromId("GridKey");
            }
        }

		public string AggregationVariableName
		{
			get
			{
				return GetVariableNameFromId("AggregationVariable");
			}
		}

		// Aggregation counts only for grid columns with a NUMERIC attribute; a stored
		// IncludeAggregation anywhere else reads as None.
		public IncludeAggregation_Enum GetEffectiveIncludeAggregation()
		{
			if (this.Parent is GridColumnsNode)
			{
				Jalnora.Genexus.Common.Objects.Attribute att = (Attribute != null ? Attribute.GetKBObject(this.Model) : null) as Jalnora.Genexus.Common.Objects.Attribute;
				if (att != null && att.Type == eDBType.NUMERIC)
					return this.IncludeAggregation;
			}
			return IncludeAggregation_Enum.None;
		}

		public string GridRowSelectionVariableName
		{
			get
			{
				return GetVariableNameFromId("RowSelectionVariable");
			}
		}

		public string SelectionSummaryVariableName
		{
			get
			{
				return GetVariableNameFromId("SelectionSummaryVariable");
			}
		}		
		
		public Dictionary<string, object> GetPropertiesForGridControl()
		{
			return GetPropertiesForGridAttribute();
		}

		// The row selection variable is produced only for grid attributes when the grid uses new
		// row selection and the attribute's type supports selection.
		public bool GenerateRowSelectionVariable
		{
			get
			{
				BaseGridNode parentGrid = this.GetParent<BaseGridNode>();
				if (parentGrid != null && parentGrid.GridAttributes.Contains(this) && parentGrid.ShouldGenerateNewRowSelection())
				{
					return !EDBTypeHelper.IsSelectionUnsupportedDataType(this.Attribute, FormDesignerPart.Model);
				}
				return false;
			}
		}

		// The IsVisible variable requires a GridNode that allows runtime column selection and
		// generates grid settings.
		private bool NeedsIsVisibleVariable()
		{
			GridNode parent = GetParent<GridNode>();
			if (parent != null && parent.AllowRuntimeColumnSelection)
				return parent.ShouldGenerateGridSettings();
			return false;
		}

      public bool IsSelectedKey()
      {
         return this.SelectedKey;
      }

      public string GetColumnFiltersSectionControlName()
		{
			return GetControlNameFromId("ColumnsFilterSection");
		}

		// Writes one assignment of the column header class. Example: for attribute CustomerId with
		// classes OrderCol and Hide, the line is CustomerId.ColumnHeaderClass =
		// ThemeClass:OrderCol + !" " + ThemeClass:Hide.
		internal void AppendColumnHeaderInitialization(StringBuilder sb)
		{
			string att = Attribute.GetName(FormDesignerPart.Model);
			List<string> classes;
			// In the Abstract branch the ordering flag is ShouldGenerateOrderOnColumnTitle alone;
			// the server-sorting setting is consulted only in the other branch.
			if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Abstract)
				classes = WebLayoutHelper.GetResponsiveColumnClasses(GetParent<GridNode>().ColumnFiltersExistForColumn(this), ShouldGenerateOrderOnColumnTitle(), ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
			else
				classes = WebLayoutHelper.GetHTMLColumnClasses(ShouldGenerateOrderOnColumnTitle() && FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().GenerateColumnHeaderSortingInServer);

			string classExpr = String.Join(" + !\" \" + ", classes.Select(s => "ThemeClass:" + s).ToArray());
			sb.AppendLine(att + ".ColumnHeaderClass = " + classExpr);
		}

		// Without conditional classes, a single ColumnClass assignment is written with rowClass
		// appended. Otherwise a Do Case block is written in which each condition adds its class to
		// the base classes.
		public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
		{
			string att = Attribute.GetName(FormDesignerPart.Model);

			List<string> classes;
			if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Abstract)
				classes = WebLayoutHelper.GetResponsiveColumnClasses(GetParent<GridNode>().ColumnFiltersExistForColumn(this), ShouldGenerateOrderOnColumnTitle(), ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
			else
			{
				classes = WebLayoutHelper.GetHTMLColumnClasses(ShouldGenerateOrderOnColumnTitle() && FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().GenerateColumnHeaderSortingInServer);
			}
			
			string classExpr;
			if (ConditionalCellClasses == null || ConditionalCellClasses.ConditionalClasses.IsEmpty())
			{
				if (!String.IsNullOrEmpty(rowClass))
					classes.Add(rowClass);
				classExpr = String.Join(" + !\" \" + ", classes.Select(s => "ThemeClass:" + s).ToArray());
				sb.AppendLine(att + ".ColumnClass = " + classExpr);
				return;
			}
			
			// Example: base class X, one condition A > 0 with class Pos, and rowClass R give Do
			// Case, Case A > 0, Att.ColumnClass = ThemeClass:X + !" " + ThemeClass:Pos, Otherwise,
			// Att.ColumnClass = ThemeClass:X + !" " + ThemeClass:R, EndCase.
			classExpr = String.Join(" + !\" \" + ", classes.Select(s => "ThemeClass:" + s).ToArray());
			sb.AppendLine("Do Case");
			foreach (Jalnora.SELDAZO.Common.Types.ConditionalThemeClass conditionalClass in ConditionalCellClasses.ConditionalClasses)
			{
				sb.AppendLine("Case " + conditionalClass.Condition);
				sb.AppendLine(att + ".ColumnClass = " + classExpr + " + !\" \" + ThemeClass:" + conditionalClass.ClassName);
			}
			sb.AppendLine("Otherwise");
			// rowClass joins the list only after the Case lines are written, so it appears in the
			// Otherwise branch and not in the conditional branches.
			if (!String.IsNullOrEmpty(rowClass))
				classes.Add(rowClass);
			classExpr = String.Join(" + !\" \" + ", classes.Select(s => "ThemeClass:" + s).ToArray());
			sb.AppendLine(att + ".ColumnClass = " + classExpr);
			sb.AppendLine("EndCase");
		}

		// Under the Responsive generator, or when WebFormHelper.ShouldHideItem asks for it, only
		// the attribute control is hidden; otherwise its table container control is hidden.
		private void HideAttribute(StringBuilder sb)
		{
			if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive || WebFormHelper.ShouldHideItem(this))
			{
				sb.AppendLine(Attribute.GetName(FormDesignerPart.Model) + ".Visible = False");
				return;
			}

			sb.AppendLine(GetTableContainerControlName() + ".Visible = False");
		}

		// Writes the hide step at initialisation only when Visible is false and the node is
		// neither a grid column nor inside a free-style grid. AppendFreeStyleRefreshCode applies
		// the same Visible test without these placement checks.
		public void AppendInitializationCode(System.Text.StringBuilder sb)
		{
			if (this.Parent is GridColumnsNode)
				return;
			if (this.IsInsideParentType<FreeStyleGridNode>())
				return;
			if (this.Visible)
				return;
			HideAttribute(sb);
		}

		public void AppendFreeStyleRefreshCode(StringBuilder sb)
		{
			if (Visible == true)
				return;
			HideAttribute(sb);
		}

		// Resolves the attribute on every read and needs a set reference that resolves to an
		// Attribute.
		public Jalnora.Genexus.Common.eDBType DataType
		{
			get
			{
				return (Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Type;
			}
		}

		public ITypedObject TypeInfo
		{
			get { return GetAttribute(); }
		}

		// The attribute's own name serves as ValueExpression, EffectiveVarAttName, CompleteName
		// and FieldName alike.
		public string ValueExpression
		{
			get { return (GetAttribute() as Entity).Name; }
		}

		public string EffectiveVarAttName
		{
			get { return ValueExpression; }
		}

		public bool Required
		{
			get { return false; }
		}

		// True when the text of DescriptionTheme differs from the placement default computed by
		// GetDescriptionThemeDefaultValue.
		public bool ForceGenerateSeparateDescription
		{
			get { return this.DescriptionTheme.ToString() != GetDescriptionThemeDefaultValue().ToString(); }
		}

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

		public bool ShouldBeIncludedInForm()
		{
			return true;
		}
		public string GetDescriptionTheme()
		{
			return DescriptionTheme != null ? DescriptionTheme.ToString() : String.Empty;
		}

		#region ControlNames

		public string GetTableContainerControlName()
		{
			return GetControlNameFromId("TableContainer");
		}

		public string GetLabelControlName()
		{
			return GetControlNameFromId("Label");
		}

		public string GetLeftTextControlName()
		{
			return GetControlNameFromId("LeftText");
		}

		public string GetRightTextControlName()
		{
			return GetControlNameFromId("RightText");
		}

		public string GetLeftTextTheme()
		{
			return CommonHelpers.GetLeftTextClasses(LeftTextTheme);
		}

		public string GetRightTextTheme()
		{
			return CommonHelpers.GetRightTextClasses(RightTextTheme);
		}

		// Splits the comma-separated setting and trims each entry; example: "Red, Green" gives Red
		// and Green.
		public string[] GetAvailableClasses()
		{
			return FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AvailableConditionalClasses.Split(',').Select(s => s.Trim()).ToArray();
		}

		#endregion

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
			get { return (this.GetAttribute() as Entity).Name; }
		}

		public string FieldName
		{
			get { return (this.GetAttribute() as Entity).Name; }
		}

		public bool IsVariable
		{
			get { return false; }
		}

		public ITypedObject GetTypeInfo()
		{
			return this.GetAttribute();
		}

		// Grid columns and every other placement get two distinct help page ids.
		public override int GetHelpPageId()
		{
			return this.Parent is GridColumnsNode ? 20007 : 19988;
		}

		// An explicit implementation that exposes the base InternalName to IGridItem callers.
		string IGridItem.InternalName
		{
			get { return InternalName; }
		}
	}
}
