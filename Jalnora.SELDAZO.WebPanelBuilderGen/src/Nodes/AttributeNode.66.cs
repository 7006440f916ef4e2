/*
 * Represents one knowledge-base attribute placed on a web panel form, either in an attributes or
 * filters section or as a grid column. Property values live in the node's property bag through
 * GetPropertyValue and SetPropertyValue. GetDefaultValue and IsVisibleProperty answer the resolver
 * attributes on those properties, and most of their cases branch on whether the parent is a
 * GridColumnsNode. The generator members turn the stored values into property dictionaries and
 * then into form markup (GetWebForm for the classic form, GetAbstractWebForm for the responsive
 * one). They also yield form variables (GetVariables) and append event-code lines to a caller's
 * StringBuilder.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Design;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Diagnostics;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Exceptions;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Outputs;
using Artech.Genexus.Common.Outputs.Specific;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.DesignerSpecificElements;
using Jalnora.SELDAZO.ObjectDesigner.Editors;
using Jalnora.SELDAZO.ObjectDesigner.Enumerations;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Resolvers;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Editors;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Resolvers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Types.UITypeEditor;
using Jalnora.SELDAZO.WebPanelBuilderGen.Utils;
using Artech.Udm.Framework.Handlers;
using Artech.Common.Helpers.Language;
using System.ComponentModel;
using Jalnora.SELDAZO.Common.Types.Condition;
using Artech.Udm.Framework;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Registers the node type, its icons and the name templates for its generated variables and
	// controls. "{InternalName}" is filled per instance, so an internal name CustomerId gives the
	// variable GridKey_CustomerId and the control Table_Container_CustomerId. The ids declared
	// here are the strings passed to FormVariable, GetVariableNameFromId and GetControlNameFromId
	// further down, so an id renamed here must be renamed at those call sites too.
	[
		NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(Icons),
		InternalNameVisible = true,
		InternalNameReadonly = true,
		CaptionProperties = "Attribute",
		ImageProperties = "NoSkip: Visible:Required")
	]
	[IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(Icons))]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.VariableInstanceNameBased, "S_{InternalName}")]
	[VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.VariableInstanceNameBased, "IsVisible_{InternalName}")]
	[VariableDef("GridKey", VariableVisibilityType_Enum.VariableInstanceNameBased, "GridKey_{InternalName}")]
	[ControlDef("TableContainer", ControlType_Enum.DataTab, ControlVisibilityType_Enum.InstanceNameBased, "Table_Container_{InternalName}")]
	[ControlDef("Label", ControlType_Enum.DataTab, ControlVisibilityType_Enum.InstanceNameBased, "TextBlock_var_{InternalName}")]
	[ControlDef("LeftText", ControlType_Enum.DataTab, ControlVisibilityType_Enum.InstanceNameBased, "{InternalName}_var_LeftText")]
	[ControlDef("RightText", ControlType_Enum.DataTab, ControlVisibilityType_Enum.InstanceNameBased, "{InternalName}_var_RightText")]
	[ControlDef("RequiredTextBlock", ControlType_Enum.DataTab, ControlVisibilityType_Enum.InstanceNameBased, "TextBlock_var_Required_{InternalName}")]
	[ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.DataTab, ControlVisibilityType_Enum.InstanceNameBased, "RunTimeSelection_TextBlock_{InternalName}")]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.VariableInstanceNameBased, "SelectionSummary_{InternalName}")]
	public partial class AttributeNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses

	{
		#region ForcePropertyChanged
		// Only a change of the Attribute property is handled. The new attribute's name becomes the
		// candidate internal name, and the designer part is then asked to assign it, so the
		// generated variable and control names keep following the attribute. CandidateInternalName
		// must be set before SetNewInternalName is called, because that call receives this node
		// and not the name. Changes to any other property are ignored.
		public void PropertyValueChangedHandler(object sender, PropertyValueChangedArgs e)
		{
			if (e.Name == "Attribute")
			{
				string att = (string)this.Attribute.GetName((this.FormDesignerPart).Model);
				this.CandidateInternalName = att;
				(this.FormDesignerPart).SetNewInternalName(this);
			}
		}
		#endregion

		#region Overrides

		// Under grid columns noSkip is passed as false, so the NoSkip icon never shows there; this
		// matches IsVisibleProperty hiding NoSkip for grid columns. Required is passed as false in
		// both branches.
		public override string ImageName
		{
			get
			{
				if (this.Parent is GridColumnsNode)
					return IconHelper.GetIconNameFromProperties(isAttribute: true, visibleProperty: this.Visible, noSkipProperty: false, requiredProperty: false);
				else
					return IconHelper.GetIconNameFromProperties(isAttribute: true, visibleProperty: this.Visible, noSkipProperty: this.NoSkip, requiredProperty: false);
			}
		}

		// Falls back to the base caption until an attribute is chosen; after that the tree shows
		// the attribute's name.
		public override string InternalCaption
		{
			get
			{
				if (this.Attribute == null)
					return base.InternalCaption;
				return (string)this.Attribute.GetName(this.Model);
			}
		}

		#endregion Overrides
		#region Properties

		#region Form

		// Required reference to a knowledge-base attribute; NotNull and AllowNone = false keep it
		// from being cleared in the designer. Many members below call GetName or GetKBObject on it
		// without a null check.
		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
		public KBObjectReference Attribute
		{
			get { return GetPropertyValue<KBObjectReference>("Attribute"); }
			set { SetPropertyValue("Attribute", value); }
		}

		// The default comes from the "Description" case of GetDefaultValue and depends on the
		// chosen attribute.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("Attribute")]
		public string Description
		{
			get { return GetPropertyValue<string>("Description"); }
			set { SetPropertyValue("Description", value); }
		}

		[NodePropertyDefinition]
		[Category("Form")]
		[DefaultValue(true)]
		public bool Visible
		{
			get { return GetPropertyValue<bool>("Visible"); }
			set { SetPropertyValue("Visible", value); }
		}

		// Visibility is resolved by IsVisibleProperty, which hides NoSkip for nodes whose parent
		// is a GridColumnsNode.
		[NodePropertyDefinition]
		[Category("Form")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool NoSkip
		{
			get { return GetPropertyValue<bool>("NoSkip"); }
			set { SetPropertyValue("NoSkip", value); }
		}

		// Shown only while the bag's Visible value is true.
		[NodePropertyDefinition]
		[Category("Form")]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Visible")]
		public string Tooltip
		{
			get { return GetPropertyValue<string>("Tooltip"); }
			set { SetPropertyValue("Tooltip", value); }
		}

		// Shown only when the node is visible and not a grid column; a non-empty value makes
		// GetWebForm emit a text block before the attribute.
		[NodePropertyDefinition]
		[Category("Form")]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Visible")]
		public string LeftText
		{
			get { return GetPropertyValue<string>("LeftText"); }
			set { SetPropertyValue("LeftText", value); }
		}

		// Same rule as LeftText; a non-empty value makes GetWebForm emit a text block after the
		// attribute.
		[NodePropertyDefinition]
		[Category("Form")]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Visible")]
		public string RightText
		{
			get { return GetPropertyValue<string>("RightText"); }
			set { SetPropertyValue("RightText", value); }
		}

		// Emitted as GxFormat using the value's position in Enum.GetValues, not its underlying
		// number.
		[NodePropertyDefinition]
		[Category("Form")]
		public Format_Enum Format
		{
			get { return GetPropertyValue<Format_Enum>("Format"); }
			set { SetPropertyValue("Format", value); }
		}

		// Shown and defaulted only for bitmap attributes (see IsImageAttribute); the default
		// copies the description.
		[NodePropertyDefinition]
		[Category("Form")]
		[BaseDesignerNodeVisibleResolver("Attribute")]
		[BaseDesignerNodeDefaultValueResolver("Attribute")]
		public string AlternateText
		{
			get { return GetPropertyValue<string>("AlternateText"); }
			set { SetPropertyValue("AlternateText", value); }
		}

		// Shown only for grid columns; AppendConditionalCellClassCode reads it.
		[NodePropertyDefinition]
		[Category("Form")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ConditionalThemeClasses ConditionalCellClasses
		{
			get { return GetPropertyValue<ConditionalThemeClasses>("ConditionalCellClasses"); }
			set { SetPropertyValue("ConditionalCellClasses", value); }
		}

		#endregion	

		#region Behaviour
		[NodePropertyDefinition]
		[Category("Behaviour")]
		[DefaultValue(false)]
		public bool ReturnOnClick
		{
			get { return GetPropertyValue<bool>("ReturnOnClick"); }
			set { SetPropertyValue("ReturnOnClick", value); }
		}

		// Defaults to true when this node is one of its grid's attributes and the attribute
		// belongs to the base transaction's root-level primary key. When true, GetVariables may
		// yield the GridKey variable.
		[NodePropertyDefinition]
		[Category("Behaviour")]
		[Description("Include In Selection Key")]
		[BaseDesignerNodeDefaultValueResolver("")]
		public bool SelectedKey
		{
			get { return GetPropertyValue<bool>("SelectedKey"); }
			set { SetPropertyValue("SelectedKey", value); }
		}

		// Shown only under grid columns whose owning GridNode also allows runtime column
		// selection.
		[NodePropertyDefinition]
		[Category("Behaviour")]
		[DefaultValue(true)]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool AllowRuntimeColumnSelection
		{
			get { return GetPropertyValue<bool>("AllowRuntimeColumnSelection"); }
			set { SetPropertyValue("AllowRuntimeColumnSelection", value); }
		}

		// Needs the grid-level flag and this node's AllowRuntimeColumnSelection to be visible.
		[NodePropertyDefinition]
		[Category("Behaviour")]
		[DefaultValue(true)]
		[BaseDesignerNodeVisibleResolver("OnParentChange:AllowRuntimeColumnSelection")]
		public bool SelectedByDefault
		{
			get { return GetPropertyValue<bool>("SelectedByDefault"); }
			set { SetPropertyValue("SelectedByDefault", value); }
		}
		#endregion	

		#region Appearance
		// Read through GetClassType; the default depends on placement (grid, filter, box or
		// transaction style) and comes from the "Theme" case of GetDefaultValue.
		[NodePropertyDefinition]
		[Category("Appearance")]
		[Description("Class")]
		[BaseClassType(BaseClassTypesEnum.ThemeAttribute)]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public ClassType Theme
		{
			get { return (ClassType)GetClassType(this, "Theme"); }
			set { SetPropertyValue("Theme", value); }
		}

		// The default comes from GetDescriptionThemeDefaultValue; ForceGenerateSeparateDescription
		// compares the current value against it.
		[NodePropertyDefinition]
		[Category("Appearance")]
		[Description("Description Class")]
		[BaseClassType(BaseClassTypesEnum.ThemeTextBlock)]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Description")]
		public ClassType DescriptionTheme
		{
			get { return (ClassType)GetClassType(this, "DescriptionTheme"); }
			set { SetPropertyValue("DescriptionTheme", value); }
		}

		[NodePropertyDefinition]
		[Category("Appearance")]
		[Description("Left Text Class")]
		[BaseClassType(BaseClassTypesEnum.ThemeTextBlock)]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("LeftText")]
		public ClassType LeftTextTheme
		{
			// Returns a new ClassType with an empty name instead of null, so callers get an object
			// even when no class is stored.
			get
			{
				ClassType themeClass = (ClassType)GetClassType(this, "LeftTextTheme");
				if (themeClass == null)
				{
					return new ClassType(this.Model, "");
				}
				return themeClass;
			}
			set { SetPropertyValue("LeftTextTheme", value); }
		}

		[NodePropertyDefinition]
		[Category("Appearance")]
		[Description("Right Text Class")]
		[BaseClassType(BaseClassTypesEnum.ThemeTextBlock)]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("RightText")]
		public ClassType RightTextTheme
		{
			// Same null substitution as LeftTextTheme.
			get
			{
				ClassType themeClass = (ClassType)GetClassType(this, "RightTextTheme");
				if (themeClass == null)
				{
					return new ClassType(this.Model, "");
				}
				return themeClass;
			}
			set { SetPropertyValue("RightTextTheme", value); }
		}

		// The default copies the attribute's own AutoResize. When true, Width and Height are
		// hidden and are left out of the generated property maps.
		[NodePropertyDefinition]
		[Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("Attribute")]
		public bool AutoResize
		{
			get { return GetPropertyValue<bool>("AutoResize"); }
			set { SetPropertyValue("AutoResize", value); }
		}

		// Checked by MeasureValidResolver; outside grid columns the default is the attribute's
		// GxWidth.
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("AutoResize")]
		[BaseDesignerNodeDefaultValueResolver("BasedOn")]
		public string Width
		{
			get { return GetPropertyValue<string>("Width"); }
			set { SetPropertyValue("Width", value); }
		}

		// Outside grid columns the default is the attribute's GxHeight.
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("AutoResize")]
		[BaseDesignerNodeDefaultValueResolver("BasedOn")]
		public string Height
		{
			get { return GetPropertyValue<string>("Height"); }
			set { SetPropertyValue("Height", value); }
		}

		#endregion

		#region Responsive Design

		// Visible only for grid columns when the form uses the Screen generator; the default comes
		// from the "ShowInExtraSmall" case of GetDefaultValue.
		[NodePropertyDefinition]
		[Category("Responsive Design")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool ShowInExtraSmall
		{
			get { return GetPropertyValue<bool>("ShowInExtraSmall"); }
			set { SetPropertyValue("ShowInExtraSmall", value); }
		}

		// Defaults cascade downward: ShowInLarge defaults to true, ShowInMedium defaults to
		// ShowInLarge, and ShowInSmall defaults to ShowInMedium. If ShowInLarge is set to false
		// and the other two keep their defaults, both resolve to false.
		[NodePropertyDefinition]
		[Category("Responsive Design")]
		[BaseDesignerNodeDefaultValueResolver("ShowInMedium")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool ShowInSmall
		{
			get { return GetPropertyValue<bool>("ShowInSmall"); }
			set { SetPropertyValue("ShowInSmall", value); }
		}

		[NodePropertyDefinition]
		[Category("Responsive Design")]
		[BaseDesignerNodeDefaultValueResolver("ShowInLarge")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool ShowInMedium
		{
			get { return GetPropertyValue<bool>("ShowInMedium"); }
			set { SetPropertyValue("ShowInMedium", value); }
		}

		[NodePropertyDefinition]
		[Category("Responsive Design")]
		[DefaultValue(true)]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool ShowInLarge
		{
			get { return GetPropertyValue<bool>("ShowInLarge"); }
			set { SetPropertyValue("ShowInLarge", value); }
		}

		#endregion

		#endregion Properties

		#region Validation

		// A node counted among the grid attributes of the grid directly under a
		// MultipleSelectionNode is rejected with an error positioned on this node.
		protected override bool InternalValidateData(OutputMessages output)
		{
			if (this.IsMultirowGridData)
			{
				output.Add(new OutputError(Messages.MultirowGridsCannotHaveAttributes, MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}

			return true;
		}

		#endregion Validation

		#region IWebFormGenerator Members

		// Resolver behind the BaseDesignerNodeDefaultValueResolver attributes. Sibling values such
		// as Attribute and ShowInLarge are read from the passed bag, while placement comes from
		// this node's parents. Returning true means value holds the default, and returning false
		// means no default applies. Any property name without a case throws
		// WebPanelDesignerException, so a new resolver attribute needs a case here.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			KBObjectReference attRef;
			switch (propertyName)
			{
				// Outside grid columns the attribute's GxWidth or GxHeight is used. Otherwise, or
				// when the reference does not resolve to an attribute, the default is the empty
				// string, which the property-map builders skip, so no explicit size is emitted.
				case "Width":
				case "Height":
					attRef = properties.GetPropertyValue<KBObjectReference>("Attribute");
					if (attRef != null)
					{
						Jalnora.Genexus.Common.Objects.Attribute basedOnAtt = attRef.GetKBObject(this.Model) as Jalnora.Genexus.Common.Objects.Attribute;
						if (basedOnAtt != null && !(this.Parent is GridColumnsNode))
						{
							value = basedOnAtt.GetPropertyValue<string>(propertyName.Equals("Width") ? "GxWidth" : "GxHeight");
							return true;
						}
					}
					value = "";
					return true;
				case "DescriptionTheme":
					value = GetDescriptionThemeDefaultValue();
					return true;
				// Placement decides the class. A grid column gets Attribute_Image_Grid for a
				// bitmap attribute and Attribute_Grid otherwise. A node inside filters gets
				// Attribute_Filter. An attributes section under a grid or multiple selection gets
				// Attribute_Box, and anything else gets Attribute_Trn. A grid column with no
				// attribute leaves value null, so false is returned.
				case "Theme":
					value = null;
					if (this.Parent.GetType() == typeof(GridColumnsNode))
					{
						attRef = properties.GetPropertyValue<KBObjectReference>("Attribute");
						if (attRef != null)
						{
							if ((attRef.GetKBObject(this.Model) as Jalnora.Genexus.Common.Objects.Attribute).Type == Jalnora.Genexus.Common.eDBType.BITMAP)
								value = new ClassType(this.Model, "Attribute_Image_Grid");
							else
								value = new ClassType(this.Model, "Attribute_Grid");
						}
					}
					else if (base.IsInsideParentType<FiltersNode>())
					{
						value = new ClassType(this.Model, "Attribute_Filter");
					}
					else
					{
						AttributesNode attsNode = GetParent<AttributesNode>();
						if (attsNode != null && (attsNode.Parent is BaseGridNode || attsNode.Parent is MultipleSelectionNode))
							value = new ClassType(this.Model, "Attribute_Box");
						else
							value = new ClassType(this.Model, "Attribute_Trn");
					}
					return value != null;
				// Without an attribute the internal name is singularized. Otherwise
				// DescriptionHelper builds the description from the designer settings; the last
				// argument is true unless the parent is a GridColumnsNode.
				case "Description":
					attRef = properties.GetPropertyValue<KBObjectReference>("Attribute");
					if (attRef == null)
					{
						value = Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
						return true;
					}
					Jalnora.Genexus.Common.Objects.Attribute descriptionAtt = attRef.GetKBObject(this.Model) as Jalnora.Genexus.Common.Objects.Attribute;
					value = DescriptionHelper.GetSingleAttributeDescription(this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>(), descriptionAtt, this.Parent.GetType() != typeof(GridColumnsNode));
					return true;
				// The Screen generator uses SideLabel for both side texts; other generators use
				// TextBlock_LeftText or TextBlock_RightText.
				case "LeftTextTheme":
					if ((base.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.Screen)
						value = new ClassType(this.Model, "SideLabel");
					else
						value = new ClassType(this.Model, "TextBlock_LeftText");
					return true;
				case "RightTextTheme":
					if ((base.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.Screen)
						value = new ClassType(this.Model, "SideLabel");
					else
						value = new ClassType(this.Model, "TextBlock_RightText");
					return true;
				case "ShowInMedium":
					value = properties.GetPropertyValue<bool>("ShowInLarge");
					return true;
				case "ShowInSmall":
					value = properties.GetPropertyValue<bool>("ShowInMedium");
					return true;
				// Without an attribute the default is true, which hides Width and Height.
				case "AutoResize":
					attRef = properties.GetPropertyValue<KBObjectReference>("Attribute");
					if (attRef == null)
						value = true;
					else
						value = (attRef.GetKBObject(this.Model) as Jalnora.Genexus.Common.Objects.Attribute).GetPropertyValue<bool>("AutoResize");
					return true;
				// Inside a grid that has a base transaction, the default is true only when an
				// attribute of that transaction's structure with the same name is marked as a
				// description attribute. Elsewhere only the first child of the parent defaults to
				// true, so in a section of three attributes only the first shows on extra-small
				// screens.
				case "ShowInExtraSmall":
					BaseGridNode parentGrid = this.GetParentBaseGridNode();
					if (parentGrid != null && parentGrid.BaseTrn != null)
					{
						IEnumerable<TransactionAttribute> att2 = (parentGrid.BaseTrn.GetKBObject(this.Model) as Jalnora.Genexus.Common.Objects.Transaction).Structure.GetAttributes().Where(tAtt => tAtt.Name == (string)this.Attribute.GetName(this.Model));
						value = (att2 != null && att2.Count() > 0 && att2.First().IsDescriptionAttribute);
					}
					else
						value = ((BaseDesignerNode)this.Parent).Children.First() == this;
					return true;
				// Only bitmap attributes get a default, and it copies the description; otherwise
				// false is returned and no default is applied.
				case "AlternateText":
					value = null;
					if (this.IsImageAttribute(properties.GetPropertyValue<KBObjectReference>("attribute"), this.Model))
						value = properties.GetPropertyValue<string>("description");
					return value != null;
				// Walks to the nearest BaseGridNode and compares the attribute's name with the
				// names in the base transaction root's PrimaryKey.
				case "SelectedKey":
					value = false;
					BaseGridNode gridParent = this.GetParent<BaseGridNode>();
					if (gridParent != null && gridParent.GridAttributes.Contains(this) && gridParent.BaseTrn != null)
					{
						Jalnora.Genexus.Common.Objects.Transaction baseTrn = gridParent.BaseTrn.GetKBObject(this.Model) as Jalnora.Genexus.Common.Objects.Transaction;
						if (baseTrn.Structure.Root.PrimaryKey.Find(trnAtt => trnAtt.Name == (this.Attribute.GetKBObject(this.Model) as Jalnora.Genexus.Common.Objects.Attribute).Name) != null)
							value = true;
					}
					return true;
				default:
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}
		}

		#endregion

		// The Screen generator is checked first and overrides placement with Label. For the other
		// generators the prefix depends on placement, and "_Block" is appended when
		// DescriptionLayout is "Top". An attributes section under a grid with layout "Top" gives
		// TextBlock_BoxTitle_Block; with "Left" it gives TextBlock_BoxTitle.
		private Jalnora.SELDAZO.ObjectDesigner.Types.ClassType GetDescriptionThemeDefaultValue()
		{
			WebFormNode webFormNode = base.FormDesignerPart.RootElement as WebFormNode;
			if (webFormNode.WebFormGenerator == Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.Screen)
			{
				return new ClassType(this.Model, "Label");
			}
			else if (base.IsInsideParentType<FiltersNode>())
			{
				return new ClassType(this.Model, String.Format("TextBlock_FilterDesc{0}", this.DescriptionLayout == "Top" ? "_Block" : ""));
			}
			AttributesNode attsNode = GetParent<AttributesNode>();
			if (attsNode != null && (attsNode.Parent is BaseGridNode || attsNode.Parent is MultipleSelectionNode))
			{
				return new ClassType(this.Model, String.Format("TextBlock_BoxTitle{0}", this.DescriptionLayout == "Top" ? "_Block" : ""));
			}
			return new ClassType(this.Model, String.Format("TextBlock_TrnAttDesc{0}", this.DescriptionLayout == "Top" ? "_Block" : ""));
		}

		// Climbs parent links until a BaseGridNode is found. It returns null when a parent is
		// missing or is not a BaseDesignerNode.
		private BaseGridNode GetParentBaseGridNode()
		{
			BaseDesignerNode parentNode = this.Parent as BaseDesignerNode;
			while (parentNode != null && !(parentNode is BaseGridNode))
			{
				parentNode = parentNode.Parent as BaseDesignerNode;
			}
			return parentNode as BaseGridNode;
		}

		// Resolver behind the BaseDesignerNodeVisibleResolver attributes. Some cases read the bag
		// and others read this node's own Visible or AllowRuntimeColumnSelection. Any unlisted
		// property name throws WebPanelDesignerException.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "NoSkip":
					return this.Parent.GetType() != typeof(GridColumnsNode);
				case "Tooltip":
					return propertyBag.GetPropertyValue<bool>("Visible");
				case "AlternateText":
					return this.IsImageAttribute(propertyBag.GetPropertyValue<KBObjectReference>("attribute"), this.Model);
				case "DescriptionTheme":
					string attDescr = propertyBag.GetPropertyValue<string>("Description");
					return (!String.IsNullOrEmpty(attDescr)) && this.Parent.GetType() != typeof(GridColumnsNode);
				case "ShowInExtraSmall":
				case "ShowInSmall":
				case "ShowInMedium":
				case "ShowInLarge":
					// The per-breakpoint flags only matter for responsive grid columns, so they
					// appear only for grid columns under the Screen generator.
					return (this.Parent is GridColumnsNode) && (base.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.Screen;
				case "LeftText":
				case "RightText":
					return this.Visible && this.Parent.GetType() != typeof(GridColumnsNode);
				case "LeftTextTheme":
					return this.Visible && !String.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("LeftText")) && this.Parent.GetType() != typeof(GridColumnsNode);
				case "RightTextTheme":
					return this.Visible && !String.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("RightText")) && this.Parent.GetType() != typeof(GridColumnsNode);
				case "Width":
				case "Height":
					// Explicit sizes are editable only while AutoResize is off, matching the
					// property-map builders, which drop them when it is on.
					return !propertyBag.GetPropertyValue<bool>("AutoResize");
				case "ConditionalCellClasses":
					return (this.Parent is GridColumnsNode);
				case "AllowRuntimeColumnSelection":
					// The grid-level flag is read from the grandparent, the GridNode that owns the
					// GridColumnsNode.
					return (this.Parent is GridColumnsNode) && (((BaseDesignerNode)this.Parent).Parent as GridNode).AllowRuntimeColumnSelection;
				case "SelectedByDefault":
					return (this.Parent is GridColumnsNode) && (((BaseDesignerNode)this.Parent).Parent as GridNode).AllowRuntimeColumnSelection && AllowRuntimeColumnSelection;
			}

			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
		}

		// Returns false for a null reference or for an object that is not an attribute; otherwise
		// true only for the BITMAP type.
		private bool IsImageAttribute(KBObjectReference kbObjectReference, KBModel model)
		{
			if (kbObjectReference != null)
			{
				Jalnora.Genexus.Common.Objects.Attribute attribute = kbObjectReference.GetKBObject(model) as Jalnora.Genexus.Common.Objects.Attribute;
				if (attribute != null)
				{
					return attribute.Type == Jalnora.Genexus.Common.eDBType.BITMAP;
				}
			}

			return false;
		}

        #region IWebFormGenerator Members

        // Text block named TextBlock_att_{InternalName} with the description class (empty when
        // null) and the description text.
        public string GenerateWebDescription
        {
            get
            {
                return Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(string.Format("TextBlock_att_{0}", this.InternalName), DescriptionTheme != null ? DescriptionTheme.ToString() : string.Empty, Description);
            }
        }

        // Builds the property map for an attribute outside a grid. The entries added by a
        // ControlInfo child come before AutoResize, title and the sizes. Dictionary.Add throws
        // ArgumentException on a duplicate key, so ControlInfo must not add any key that is added
        // later in this method.
        private Dictionary<string, object> GetPropertiesForAttributesSectionAttribute()
        {
            Dictionary<string, object> properties = new Dictionary<string, object>();
            // With Format as the third value in Enum.GetValues order, GxFormat is 2.
            properties.Add("GxFormat", Array.IndexOf(Enum.GetValues(typeof(Format_Enum)), Format));

            ControlInfoNode controlInfoNode;

            if ((controlInfoNode = this.SelectSingleElement("ControlInfo") as ControlInfoNode) != null)
            {
                controlInfoNode.GetControlInfoProperties(properties);
            }

            properties.Add("AutoResize", AutoResize);

            if (!String.IsNullOrEmpty(Tooltip))
                properties.Add("title", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.ParseQuotesInText(Tooltip));

            if (!String.IsNullOrEmpty(AlternateText))
                properties.Add("alt", AlternateText);

            // Sizes are emitted only when AutoResize is off and the value is non-empty; an empty
            // Width default therefore adds nothing.
            if (!AutoResize)
            {
                if (!String.IsNullOrEmpty(Width))
                    properties.Add("GxWidth", Width);
                if (!String.IsNullOrEmpty(Height))
                    properties.Add("GxHeight", Height);
            }

            return properties;
        }

        // Grid-column counterpart with Col-prefixed keys. ReturnOnClick also forces ColReadOnly,
        // and the height key stays plain "Height". GxFormat is added last, after the ControlInfo
        // entries, so ControlInfo must not add it either.
        private Dictionary<string, object> GetPropertiesForGridAttribute()
        {
            Dictionary<string, object> properties = new Dictionary<string, object>();
            properties.Add("ReturnOnClick", ReturnOnClick);

            if (ReturnOnClick)
            {
                properties.Add("ColReadOnly", true);
            }

            ControlInfoNode controlInfoNode;

            if ((controlInfoNode = this.SelectSingleElement("ControlInfo") as ControlInfoNode) != null)
            {
                controlInfoNode.GetControlInfoProperties(properties);
            }

            properties.Add("ColAutoResize", AutoResize);

            if (!String.IsNullOrEmpty(Tooltip))
                properties.Add("title", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.ParseQuotesInText(Tooltip));

            if (!String.IsNullOrEmpty(AlternateText))
                properties.Add("alt", AlternateText);

            if (!AutoResize)
            {
                if (!String.IsNullOrEmpty(Width))
                    properties.Add("ColWidth", Width);
                if (!String.IsNullOrEmpty(Height))
                    properties.Add("Height", Height);
            }

            properties.Add("GxFormat", Array.IndexOf(Enum.GetValues(typeof(Format_Enum)), Format));

            return properties;
        }
            
        // Builds classic form markup. A grid column becomes one GridAttribute element. Otherwise
        // the output is an optional left text block, the attribute, and an optional right text
        // block, in that order, and the text blocks are named {InternalName}_att_LeftText and
        // {InternalName}_att_RightText.
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();

            if (this.Parent is GridColumnsNode)
            {
                Dictionary<string, object> gridProperties = GetPropertiesForGridAttribute();

                // The indexer is used so any ColumnClass entry from ControlInfo is overwritten.
                // Sorting classes are requested only when an order exists for this attribute and
                // the settings enable server-side header sorting; the class list is joined with
                // spaces.
                gridProperties["ColumnClass"] = string.Join(" ", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetHTMLColumnClasses(OrderExistsForAttribute() && this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().GenerateColumnHeaderSortingInServer));

                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.GridAttribute((string)(this.Attribute).GetName(Model), Theme != null ? Theme.ToString() : string.Empty, Description, this.Visible, null, gridProperties));
            }
            else
            {
                string attName = (string)Attribute.GetName(Model);

                Dictionary<string, object> properties = GetPropertiesForAttributesSectionAttribute();

                if (!String.IsNullOrEmpty(LeftText))
                {
                    sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(string.Format("{0}_att_LeftText", this.InternalName), LeftTextTheme != null ? LeftTextTheme.ToString() : string.Empty, LeftText));
                }

                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Attribute(attName, Theme != null? Theme.ToString() : string.Empty, null, properties));

                if (!string.IsNullOrEmpty(RightText))
                {
                    sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(string.Format("{0}_att_RightText", this.InternalName), RightTextTheme != null ? RightTextTheme.ToString() : string.Empty, RightText));
                }
            }
            return sb.ToString();
        }

        // Responsive counterpart of GetWebForm; it returns a single element chosen by the same
        // grid-column test.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            if (this.Parent is GridColumnsNode)
                return GetResponsiveWebFormGrid();
            else
                return GetResponsiveWebFormAttributesSection();
        }

        private string GetResponsiveWebFormAttributesSection()
        {
            Dictionary<string, object> propertiesAttributesSection = GetPropertiesForAttributesSectionAttribute();

            AppendAbstractSpecificProperties(propertiesAttributesSection);

            return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Attribute(Attribute.GetName(Model), Theme != null ? Theme.ToString() : string.Empty, Description, null, propertiesAttributesSection);
        }

        // With no description, or when the description is generated as a separate control,
        // labelPosition is set to None so the attribute element carries no label of its own.
        private void AppendAbstractSpecificProperties(Dictionary<string, object> properties)
        {
            if (string.IsNullOrEmpty(Description) || WebFormHelper.ShouldGenerateSeparateDescription(this))
                properties["labelPosition"] = "None";
        }

        private string GetResponsiveWebFormGrid()
        {
            Dictionary<string, object> propertiesGrid = GetPropertiesForGridAttribute();

            // The responsive column classes also encode the four ShowIn flags; ColVisible carries
            // the node's Visible value into the column definition.
            propertiesGrid["ColumnClass"] = string.Join(" ", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClasses(OrderExistsForAttribute() && this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().GenerateColumnHeaderSortingInServer, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge).ToArray());

            propertiesGrid["ColVisible"] = this.Visible;

            return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SimpleGridAttribute(Attribute.GetName(Model), Theme != null ? Theme.ToString() : string.Empty, Description, null, propertiesGrid);
        }

        #endregion

        // True only when the grid generates the order-by user control and one of the
        // SimpleOrderNode children under its OrdersNode references the same attribute, compared by
        // EntityKey.
        private bool OrderExistsForAttribute()
        {
            GridNode gridNode = this.GetParent<GridNode>();

            return (gridNode.ShouldGenerateOrderByUserControl() &&
                gridNode
                .GetChildByType<OrdersNode>()
                .GetChildrenByType<SimpleOrderNode>()
                .Any(so => so.Attribute.EntityKey == this.Attribute.EntityKey));
        }

        #region IVariablesGenerator Members

        // Iterator, so nothing runs until it is enumerated; it yields up to four variables whose
        // ids match the VariableDef attributes on the class. GridKey needs both SelectedKey and
        // NeedShowGridKey. The boolean visibility variable needs Visible and grid settings
        // generation. The row selection and selection summary variables depend on their grid's
        // state, and those three are all based on this node's attribute.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varParts)
        {
            if (this.SelectedKey)
            {
                if (this.NeedShowGridKey)
                    yield return new FormVariable(new Variable(varParts) { AttributeBasedOn = this.Attribute.GetKBObject((this.FormDesignerPart as FormDesignerPart).Model) as Jalnora.Genexus.Common.Objects.Attribute }, "GridKey");
            }

            if (this.Visible && this.NeedsIsVisibleVariable())
                yield return new FormVariable(new Variable(varParts) { Type = Jalnora.Genexus.Common.eDBType.Boolean }, "IsVisibleVariable");

            if (this.GenerateRowSelectionVariable)
                yield return new FormVariable(new Variable(varParts) { AttributeBasedOn = this.Attribute.GetKBObject((this.FormDesignerPart as FormDesignerPart).Model) as Jalnora.Genexus.Common.Objects.Attribute }, "RowSelectionVariable");

            BaseGridNode theParent = this.GetParent<BaseGridNode>();
            if (theParent != null && theParent.ContainsGridItemInSummary(this))
            {
                var variable = new Variable(varParts) { AttributeBasedOn = this.Attribute.GetKBObject((this.FormDesignerPart as FormDesignerPart).Model) as Jalnora.Genexus.Common.Objects.Attribute };
                yield return new FormVariable(variable, "SelectionSummaryVariable");
            }
        }

        #endregion
        #region WPB Generators methods
        // Uses the nearest AttributesNode first, then the nearest FiltersNode, taking the first
        // one that implements IDescriptionsLayout; "Left" is returned when neither is found.
        public string DescriptionLayout
        {
            get
            {
                IDescriptionsLayout descriptionLayout = Jalnora.SELDAZO.ObjectDesigner.Helpers.CommonHelpers.GetParentType<AttributesNode>(this) as IDescriptionsLayout;
                if (descriptionLayout == null)
                    descriptionLayout = Jalnora.SELDAZO.ObjectDesigner.Helpers.CommonHelpers.GetParentType<FiltersNode>(this) as IDescriptionsLayout;

                if (descriptionLayout == null)
                    return "Left";

                return descriptionLayout.DescriptionsLayout;
            }
        }

        #region IRowSelectorItem Members

        // True when the node is among the grid attributes of the BaseGridNode child of an
        // enclosing MultipleSelectionNode; InternalValidateData rejects this case.
        private bool IsMultirowGridData
        {
            get
            {
                MultipleSelectionNode multipleSelectionNode = Jalnora.SELDAZO.ObjectDesigner.Helpers.CommonHelpers.GetParentType<MultipleSelectionNode>(this);
                if (multipleSelectionNode != null)
                {
                    BaseGridNode baseGridNode = multipleSelectionNode.GetChildByType<BaseGridNode>();
                    if (baseGridNode != null)
                    {
                        return baseGridNode.GridAttributes.Contains(this);
                    }
                }
                return false;
            }
        }

        // Requires the node to be one of its nearest grid's attributes and that grid to need a
        // grid key.
        internal bool NeedShowGridKey
        {
            get
            {
                BaseGridNode parent = this.GetParent<BaseGridNode>();
                return parent != null && parent.GridAttributes.Contains(this) && parent.NeedGenerateGridKey;
            }
        }

        // These names resolve through the VariableDef ids, for example GridKey_{InternalName}.
        public string GridKeyVariableName
        {
            get
            {
                return GetVariableNameFromId("GridKey");
            }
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

        #endregion

        // Exposes the same grid-column map used by GetWebForm, before ColumnClass is added.
        public Dictionary<string, object> GetPropertiesForGridControl()
        {
            return GetPropertiesForGridAttribute();
        }

        // Unsupported data types are rejected first. Otherwise the grid must list this node, must
        // generate new row selection, and HasMultirrow must return true; its out values are
        // discarded.
        public bool GenerateRowSelectionVariable
        {
            get
            {
                if (Jalnora.SELDAZO.ObjectDesigner.EDBTypeHelper.IsSelectionUnsupportedDataType(this.Attribute, this.Model))
                    return false;

                BaseGridNode theParent = this.GetParent<BaseGridNode>();
                if (theParent != null && theParent.GridAttributes.Contains(this) && theParent.ShouldGenerateNewRowSelection())
                {
                    bool hasMultirow, hasClasic, isFreeStyle;
                    return theParent.HasMultirrow(out hasMultirow, out hasClasic, out isFreeStyle);
                }
                return false;
            }
        }

        #region IWebFormGenerator Members


        // Needs a GridNode ancestor that allows runtime column selection; the result then depends
        // on whether that grid generates its settings.
        private bool NeedsIsVisibleVariable()
        {
            GridNode gridNode = this.GetParent<GridNode>();

            if (gridNode != null && gridNode.AllowRuntimeColumnSelection)
                return gridNode.ShouldGenerateGridSettings();

            return false;
        }

        public bool IsSelectedKey()
        {
            return this.SelectedKey;
        }

        // Writes one event-code line. For attribute CustomerName with classes A and B it writes
        // CustomerName.ColumnHeaderClass = ThemeClass:A + !" " + ThemeClass:B. The Screen branch
        // passes OrderExistsForAttribute alone, while the HTML branch also requires the
        // server-side header sorting setting.
        internal void AppendColumnHeaderInitialization(StringBuilder sb)
        {
            string columnHeaderContent = (string)Attribute.GetName(Model);

            List<string> responsiveAttributes;

            if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.Screen)
            {
                responsiveAttributes =
                    Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClasses(
                        OrderExistsForAttribute(), ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
            }
            else
            {
                responsiveAttributes =
                    Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetHTMLColumnClasses(
                        OrderExistsForAttribute() && this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().GenerateColumnHeaderSortingInServer);
            }

            string gridItemClassSentence = string.Join(" + !\" \" + ", responsiveAttributes.Select(s => $"ThemeClass:{s}").ToArray());

            sb.AppendLine($"{columnHeaderContent}.ColumnHeaderClass = {gridItemClassSentence}");
        }

        // Without conditional classes it writes a single ColumnClass assignment from the default
        // classes plus rowClass. With conditional classes it writes a Do Case block: each Case
        // adds its own class to the defaults, and the Otherwise branch adds rowClass. For defaults
        // A, condition C1 with class X and row class R, it writes Case C1 setting A and X, then
        // Otherwise setting A and R.
        public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
        {
            string gridItemContent;
            List<string> defaultClasses;
            string gridItemClassSentence;

            gridItemContent = Attribute.GetName(Model);

            if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.Screen)
            {
                defaultClasses = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClasses(
                        OrderExistsForAttribute(), ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
            }
            else
            {
                defaultClasses = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetHTMLColumnClasses(
                        OrderExistsForAttribute() && this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().GenerateColumnHeaderSortingInServer);
            }

            if (ConditionalCellClasses != null && !Jalnora.Common.Collections.Enumerable.IsEmpty(ConditionalCellClasses.ConditionalClasses))
            {
                // The Case sentence is built before rowClass is added, so no Case line includes
                // the row class.
                gridItemClassSentence = string.Join(" + !\" \" + ", defaultClasses.Select(s => $"ThemeClass:{s}").ToArray());

                sb.AppendLine("Do Case");

                foreach (ConditionalThemeClass themeClass in this.ConditionalCellClasses.ConditionalClasses)
                {
                    sb.AppendLine($"Case {themeClass.Condition}");

                    sb.AppendLine($"{gridItemContent}.ColumnClass = {gridItemClassSentence} + !\" \" + ThemeClass:{themeClass.ClassName}");
                }

                sb.AppendLine("Otherwise");

                // Adding to defaultClasses mutates the list; it is safe here only because the Case
                // lines were already written.
                if (!String.IsNullOrEmpty(rowClass))
                {
                    defaultClasses.Add(rowClass);
                }

                gridItemClassSentence = string.Join(" + !\" \" + ", defaultClasses.Select(s => $"ThemeClass:{s}").ToArray());

                sb.AppendLine($"{gridItemContent}.ColumnClass = {gridItemClassSentence}");
                sb.AppendLine("EndCase");
            }
            else
            {
                if (!String.IsNullOrEmpty(rowClass))
                {
                    defaultClasses.Add(rowClass);
                }

                gridItemClassSentence = string.Join(" + !\" \" + ", defaultClasses.Select(s => $"ThemeClass:{s}").ToArray());

                sb.AppendLine($"{gridItemContent}.ColumnClass = {gridItemClassSentence}");
            }
        }

        // Under the Dynamic generator, or when WebFormHelper says the item itself should be
        // hidden, the attribute control is hidden. Otherwise its TableContainer control is hidden,
        // which also hides the label and side texts around it.
        private void HideAttribute(StringBuilder sb)
        {
            if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.Dynamic || WebFormHelper.ShouldHideItem(this))
                sb.AppendLine(this.Attribute.GetName(Model) + ".Visible = False");
            else
                sb.AppendLine(this.GetTableContainerControlName() + ".Visible = False");
        }

        // Grid columns and free-style grid items are left alone here. Columns get visibility
        // through ColVisible or the visibility variable, and free-style items are handled by
        // AppendFreeStyleRefreshCode.
        public void AppendInitializationCode(StringBuilder sb)
        {
            if (!(this.Visible || this.Parent is GridColumnsNode || this.IsInsideParentType<FreeStyleGridNode>()))
            {
                HideAttribute(sb);
            }
        }

        // Hides the item on each free-style refresh when Visible is false.
        public void AppendFreeStyleRefreshCode(StringBuilder sb)
        {
            if (!this.Visible)
            {
                HideAttribute(sb);
            }
        }

        // Type of the referenced attribute.
        public eDBType DataType
        {
            get { return (this.Attribute.GetKBObject(this.Model) as Jalnora.Genexus.Common.Objects.Attribute).Type; }
        }
        #endregion
            
        // Name of the referenced attribute, which is also what EffectiveVarAttName reports.
        public string ValueExpression
        {
            get { return (this.Attribute.GetKBObject(this.Model) as Jalnora.Genexus.Common.Objects.Attribute).Name; }
        }
        #endregion WPB Generators methods

        #region IAbstractWebFormGenerator Members

        public string EffectiveVarAttName
        {
            get { return this.ValueExpression; }
        }

        // Attribute nodes never report themselves as required; ImageName also passes
        // requiredProperty false.
        public bool Required
        {
            get
            {
                return false;
            }
        }

        // True when the description class, compared as a string, differs from the placement
        // default, for example a user-chosen class where TextBlock_TrnAttDesc would apply.
        public bool ForceGenerateSeparateDescription
        {
            get { return (DescriptionTheme.ToString() != GetDescriptionThemeDefaultValue().ToString()); }
        }

        public bool IsVariableControl
        {
            get { return true; }
        }

        #endregion
        #region IHelpObject
        // No contextual help: an empty value here, and a null image control name below.
        public string GetContextualHelpValue()
        {
            return string.Empty;
        }
        public string GetContextualHelpImageControlName()
        {
            return null;
        }
        #endregion

        // String form of the description class, or an empty string when no class object is set.
        public string GetDescriptionTheme()
        {
            if (this.DescriptionTheme is null)
            {
                return string.Empty;
            }

            return DescriptionTheme.ToString();
        }

        // Control names resolve through the ControlDef ids, for example
        // Table_Container_{InternalName}.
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

        // String forms of the side-text classes for event code, or empty strings when the class
        // object is null.
        public string GetLeftTextTheme()
        {
            if (this.LeftTextTheme is null)
            {
                return string.Empty;
            }

            return LeftTextTheme.ToString();
        }

        public string GetRightTextTheme()
        {
            if (this.RightTextTheme is null)
            {
                return string.Empty;
            }

            return RightTextTheme.ToString();
        }

        // Splits the comma-separated AvailableConditionalClasses setting and trims each entry: "A,
        // B" gives A and B. Empty entries are kept, so "A,,B" gives three entries.
        public string[] GetAvailableClasses()
        {
            return ((this.FormDesignerPart as FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>()
                .AvailableConditionalClasses
                .Split(',')
                .Select(s => s.Trim()))
                .ToArray();
        }

        // One help page id for grid columns and a different id for every other placement.
        public override int GetHelpPageId()
        {
            if (this.Parent is GridColumnsNode)
            {
                return 20007;
            }

            return 19988;
        }

        // Explicit implementation that exposes the inherited InternalName to IGridItem callers.
        string IGridItem.InternalName
        {
            get { return this.InternalName; }
        }
    }
}
