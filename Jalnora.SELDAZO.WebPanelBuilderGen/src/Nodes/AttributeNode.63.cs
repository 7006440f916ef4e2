/*
 * Defines the designer node for one attribute placed on a web panel form, whether in an attributes
 * section, a filters section or as a grid column. Stored properties are read and written by name
 * through GetPropertyValue and SetPropertyValue. GetDefaultValue and IsVisibleProperty then supply
 * defaults and property-grid visibility that depend on where the node sits in the tree. Generation
 * runs as separate passes: GetWebForm or GetAbstractWebForm emits form markup, GetVariables yields
 * the extra variables the node needs, and the Append* methods write event-code lines into a
 * caller's StringBuilder. Nearly every choice branches on whether the parent is a GridColumnsNode
 * and on which WebFormGenerator the root WebFormNode uses.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Jalnora.Architecture.Common;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Helpers;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.Udm.Framework;
using LanviRa.Resources;
using Attribute = Jalnora.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The class attributes register the node, its icons, and the variable and control name
	// templates it can own. The {InternalName} placeholder ties each name to this node. The ids
	// declared here, such as GridKey, RowSelectionVariable, SelectionSummaryVariable,
	// TableContainer and Label, are the ones that GetVariables and the Get*ControlName and
	// *VariableName members look up.
	[NodeDefinition(NodeName.Attribute, false, "LanviRa.Resources.Icons, Attribute", typeof(Icons), CaptionProperties = "Attribute", ImageProperties = "NoSkip: Visible:Required", InternalNameVisible = true, InternalNameReadonly = true)]
	[VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.Visible, "IsVisible_{InternalName}", true)]
	[VariableDef(VariableType.GridKey, VariableVisibilityType_Enum.Visible, "GridKey_{InternalName}", true)]
	[IconDef(IconType.InvisibleAttribute, "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
	[IconDef(IconType.NoSkipAttribute, "LanviRa.Resources.Icons, NoSkipAtt", typeof(Icons))] 
	[VariableDef(VariableType.SelectionSummaryVariable, VariableVisibilityType_Enum.Visible, "SelectionSummary_{InternalName}", true)]
	[VariableDef(VariableType.RowSelectionVariable, VariableVisibilityType_Enum.Visible, "S_{InternalName}", true)]
	[ControlDef(ControlType.RequiredTextBlock, ControlType_Enum.Std, ControlVisibilityType_Enum.Dependent, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef(ControlType.Label, ControlType_Enum.Std, ControlVisibilityType_Enum.Dependent, "TextBlock_var_{InternalName}", true)]
	[ControlDef(ControlType.LeftText, ControlType_Enum.Std, ControlVisibilityType_Enum.Dependent, "{InternalName}_var_LeftText", true)]
	[ControlDef(ControlType.RightText, ControlType_Enum.Std, ControlVisibilityType_Enum.Dependent, "{InternalName}_var_RightText", true)]
	[ControlDef(ControlType.RunTimeSelectionTextBlock, ControlType_Enum.Std, ControlVisibilityType_Enum.Dependent, "RunTimeSelection_TextBlock_{InternalName}", true)]
    [ControlDef(ControlType.TableContainer, ControlType_Enum.Std, ControlVisibilityType_Enum.Dependent, "Table_Container_{InternalName}", true)]
	public partial class AttributeNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PropertyValueChangedHandler(Object sender, PropertyValueChangedArgs e)
		{
			// Only a change to the referenced attribute renames the node. The attribute's name
			// becomes the candidate internal name, and the form designer part applies it, so the
			// control and variable names built from {InternalName} follow the newly chosen
			// attribute.
			if (e.Name == "Attribute")
			{
				string candidateName = this.Attribute.GetName(this.FormDesignerPart.Model);
				this.CandidateInternalName = candidateName;
				this.FormDesignerPart.SetNewInternalName(this);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int GetHelpPageId()
		{
			// A grid column opens a different help page than an attribute placed anywhere else.
			if (this.Parent is GridColumnsNode)
				return 20007;
			else
				return 19988;
		}

		public override string ImageName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				bool isAttribute = true;
				// In a grid column, NoSkip is passed as false. This matches IsVisibleProperty,
				// which hides NoSkip there, so a value left over from another placement cannot
				// change the column's icon.
				if (this.Parent is GridColumnsNode)
				{
					return IconHelper.GetIconNameFromProperties(isAttribute, this.Visible, false, false);
				}
				else
				{
					return IconHelper.GetIconNameFromProperties(isAttribute, this.Visible, this.NoSkip, false);
				}
			}
		}

		public override string InternalCaption
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Until an attribute is chosen the caption falls back to the base caption. After
				// that, it is the attribute's name in the current model.
				if (this.Attribute == null)
					return base.InternalCaption;
				return this.Attribute.GetName(this.FormDesignerPart.Model);
			}
		}

		// This is the required reference to the attribute the node displays.
		// PropertyValueChangedHandler watches this property by its name "Attribute", and most
		// defaults and generated names are derived from it.
		[NodePropertyDefinition(NotNull		= true)]
		[KBObjectReferenceSettings(typeof(Attribute), AllowNone = false, AllowMissingObject = false)]
		public KBObjectReference Attribute
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.GetPropertyValue<KBObjectReference>("Attribute");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("Attribute", value);
			}
		}

		// Every property name handled in GetDefaultValue carries a
		// BaseDesignerNodeDefaultValueResolver attribute, and every name handled in
		// IsVisibleProperty carries a BaseDesignerNodeVisibleResolver attribute. A name without a
		// matching case in those switches reaches their default branch, which throws a
		// WebPanelDesignerException.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("Attribute")]
		public string Description
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.GetPropertyValue<string>("Description");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("Description", value);
			}
		}

        // Hidden attributes still generate markup. AppendInitializationCode and
        // AppendFreeStyleRefreshCode emit the code that hides them, and this flag also selects the
        // icon and gates the IsVisibleVariable.
        [NodePropertyDefinition]
		[Category("Form")]
		[DefaultValue(true)]
		public bool Visible
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.GetPropertyValue<bool>("Visible");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("Visible", value);
			}
		}

		// NoSkip is only shown outside grid columns, and it only affects the icon there.
		[NodePropertyDefinition]
		[Category("Form")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool NoSkip
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.GetPropertyValue<bool>("NoSkip");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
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
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.GetPropertyValue<string>("Tooltip");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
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
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.GetPropertyValue<string>("LeftText");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("LeftText", value);
			}
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Visible")]
		[Category("Form")]
		public string RightText
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.GetPropertyValue<string>("RightText");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("RightText", value);
			}
		}

		// The selected value is written to the generated properties as its position among
		// Enum.GetValues results, under the key GxFormat.
		[NodePropertyDefinition]
		[Category("Form")]
		public AttributeNode.Format_Enum Format
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.GetPropertyValue<AttributeNode.Format_Enum>("Format");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("Format", value);
			}
		}

		[NodePropertyDefinition]
		[Category("Form")]
		[BaseDesignerNodeVisibleResolver("Attribute")]
		[BaseDesignerNodeDefaultValueResolver("Attribute")]
		public string AlternateText
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.GetPropertyValue<string>("AlternateText");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("AlternateText", value);
			}
		}

		[NodePropertyDefinition]
		[Category("Form")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ConditionalThemeClasses ConditionalCellClasses
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.GetPropertyValue<ConditionalThemeClasses>("ConditionalCellClasses");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("ConditionalCellClasses", value);
			}
		}

		// When true, the grid column is also written as read-only (ColReadOnly) in
		// GetPropertiesForGridAttribute.
		[NodePropertyDefinition]
		[DefaultValue(false)]
		[Category("Behaviour")]
		public bool ReturnOnClick
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.GetPropertyValue<bool>("ReturnOnClick");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("ReturnOnClick", value);
			}
		}

        // The default is true only when the attribute is a grid attribute and belongs to the
        // primary key of the grid's base transaction. When set together with NeedShowGridKey,
        // GetVariables yields a GridKey variable based on this attribute.
        [NodePropertyDefinition]
		[Description("Include In Selection Key")]
		[Category("Behaviour")]
		[BaseDesignerNodeDefaultValueResolver("")]
		public bool SelectedKey
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.GetPropertyValue<bool>("SelectedKey");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("SelectedKey", value);
			}
		}

		// This property is only visible in a grid column whose GridNode allows runtime column
		// selection. It also feeds NeedsIsVisibleVariable through the grid's own flag, not this
		// one.
		[NodePropertyDefinition]
		[Category("Behaviour")]
		[DefaultValue(true)]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool AllowRuntimeColumnSelection
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.GetPropertyValue<bool>("AllowRuntimeColumnSelection");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("AllowRuntimeColumnSelection", value);
			}
		}

		[NodePropertyDefinition]
		[Category("Behaviour")]
		[DefaultValue(true)]
		[BaseDesignerNodeVisibleResolver("OnParentChange:AllowRuntimeColumnSelection")]
		public bool SelectedByDefault
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.GetPropertyValue<bool>("SelectedByDefault");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("SelectedByDefault", value);
			}
		}

		// The getter goes through GetClassType. The default class depends on placement, as shown
		// in the "Theme" case of GetDefaultValue.
		[NodePropertyDefinition]
		[Category("Appearance")]
		[Description("Class")]
		[BaseClassType(BaseClassTypesEnum.Attribute)]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public ClassType Theme
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetClassType(this, "Theme");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("Theme", value);
			}
		}

		[NodePropertyDefinition]
		[Category("Appearance")]
		[Description("Description Class")]
		[BaseClassType(BaseClassTypesEnum.Description)]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Description")]
		public ClassType DescriptionTheme
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetClassType(this, "DescriptionTheme");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("DescriptionTheme", value);
			}
		}

		[NodePropertyDefinition]
		[Category("Appearance")]
		[Description("Left Text Class")]
		[BaseClassType(BaseClassTypesEnum.Description)]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("LeftText")]
		public ClassType LeftTextTheme
		{
			// This getter never returns null. An unresolved class becomes a ClassType with an
			// empty name, so callers can always call ToString on it.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				ClassType classType = GetClassType(this, "LeftTextTheme");
				if (classType == null)
					return new ClassType(this.FormDesignerPart.Model, "");
				return classType;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("LeftTextTheme", value);
			}
		}

		[NodePropertyDefinition]
		[Category("Appearance")]
		[Description("Right Text Class")]
		[BaseClassType(BaseClassTypesEnum.Description)]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("RightText")]
		public ClassType RightTextTheme
		{
			// This getter likewise never returns null, using the same empty-name fallback as
			// LeftTextTheme.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				ClassType classType = GetClassType(this, "RightTextTheme");
				if (classType == null)
					return new ClassType(this.FormDesignerPart.Model, "");
				return classType;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("RightTextTheme", value);
			}
		}

        // The default comes from the attribute's own AutoResize property, or true when no
        // attribute is set. When true, it hides Width and Height and keeps them out of the
        // generated properties.
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("Attribute")]
		[Category("Appearance")]
		public bool AutoResize
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
				return this.GetPropertyValue<bool>("AutoResize");
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
				this.SetPropertyValue("AutoResize", value);
            }

        }

		// Width and Height default to the attribute's GxWidth and GxHeight, but only outside grid
		// columns. Inside grid columns they default to an empty string.
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("AutoResize")]
		[BaseDesignerNodeDefaultValueResolver("BasedOn")]
		public string Width
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.GetPropertyValue<string>("Width");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("Width", value);
			}
		}

		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("AutoResize")]
		[BaseDesignerNodeDefaultValueResolver("BasedOn")]
		public string Height
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.GetPropertyValue<string>("Height");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("Height", value);
			}
		}

		// The responsive flags are only visible in grid columns under the Default generator, where
		// GetResponsiveWebFormGrid and the column-class code consume them. ShowInExtraSmall
		// computes its default separately in GetDefaultValue.
		[NodePropertyDefinition]
		[Category("Responsive Design")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public bool ShowInExtraSmall
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.GetPropertyValue<bool>("ShowInExtraSmall");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("ShowInExtraSmall", value);
			}
		}

		// Defaults chain downward: ShowInSmall takes the ShowInMedium value, which takes the
		// ShowInLarge value (default true). For example, with only ShowInLarge set to false, both
		// Medium and Small resolve to false.
		[NodePropertyDefinition]
		[Category("Responsive Design")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("ShowInMedium")]
		public bool ShowInSmall
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.GetPropertyValue<bool>("ShowInSmall");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("ShowInSmall", value);
			}
		}

		[NodePropertyDefinition]
		[Category("Responsive Design")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("ShowInLarge")]
		public bool ShowInMedium
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.GetPropertyValue<bool>("ShowInMedium");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("ShowInMedium", value);
			}
		}

		[NodePropertyDefinition]
		[Category("Responsive Design")]
		[DefaultValue(true)]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool ShowInLarge
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.GetPropertyValue<bool>("ShowInLarge");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("ShowInLarge", value);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override bool InternalValidateData(OutputMessages output)
		{
			// An attribute that is a grid attribute of the grid inside a MultipleSelectionNode
			// fails validation with a positioned error. Any other placement passes.
			if (this.IsMultirowGridData)
			{
				output.Add(new OutputError(Messages.MultirowGridsCannotHaveAttributes, MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// The method returns true when it supplies a default in value. Theme and AlternateText
			// can return false when no default applies, and unknown names throw.
			switch (propertyName)
			{
				case "Width":
				case "Height":
					{
						// All three fallbacks yield an empty string: no attribute reference, a
						// reference that no longer resolves to an Attribute, or a grid-column
						// placement. Only a resolved attribute outside a grid supplies its size.
						KBObjectReference attributeReference = properties.GetPropertyValue<KBObjectReference>("Attribute");
						if (attributeReference == null)
						{
							value = "";
							return true;
						}
						Attribute att = attributeReference.GetKBObject(this.FormDesignerPart.Model) as Attribute;
						if (att == null || this.Parent is GridColumnsNode)
							value = "";
						else
							value = att.GetPropertyValue<string>(propertyName.Equals("Width") ? "GxWidth" : "GxHeight");
						return true;
					}
				case "Description":
					{
						KBObjectReference attributeReference = properties.GetPropertyValue<KBObjectReference>("Attribute");
						if (attributeReference == null)
						{
							// With no attribute chosen, the description is the singular form of
							// the node's internal name.
							value = Jalnora.Common.Helpers.Language.Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
							return true;
						}
						Attribute att = attributeReference.GetKBObject(this.FormDesignerPart.Model) as Attribute;
						WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
						// The last argument is true for every parent except a GridColumnsNode, so
						// the helper can build the description differently for grid columns.
						value = DescriptionHelper.GetSingleAttributeDescription(settings, att, this.Parent.GetType() != typeof(GridColumnsNode));
						return true;
					}
				case "DescriptionTheme":
					value = GetDescriptionThemeDefaultValue();
					return true;
				case "Theme":
					{
						value = null;
						// In a grid column with no attribute, value stays null and the method
						// returns false. Bitmap attributes get the image grid class; all others
						// get the plain grid class.
						if (this.Parent.GetType() == typeof(GridColumnsNode))
						{
							KBObjectReference attributeReference = properties.GetPropertyValue<KBObjectReference>("Attribute");
							if (attributeReference != null)
							{
								// The cast result is dereferenced directly, so this path expects
								// the reference to resolve to an Attribute.
								if ((attributeReference.GetKBObject(this.FormDesignerPart.Model) as Attribute).Type == eDBType.BITMAP)
									value = new ClassType(this.FormDesignerPart.Model, "Attribute_Image_Grid");
								else
									value = new ClassType(this.FormDesignerPart.Model, "Attribute_Grid");
							}
						}
						else if (this.IsInsideParentType<FiltersNode>())
							value = new ClassType(this.FormDesignerPart.Model, "Attribute_Filter");
						else
						{
							AttributesNode parent = this.GetParent<AttributesNode>();
							if (parent != null && ((parent.Parent is BaseGridNode) || (parent.Parent is MultipleSelectionNode)))
								value = new ClassType(this.FormDesignerPart.Model, "Attribute_Box");
							else
								value = new ClassType(this.FormDesignerPart.Model, "Attribute_Trn");
						}
						return (value != null);
					}
				case "LeftTextTheme":
					// Any generator other than Default gets the text-block class. The Default
					// generator gets the side-label class.
					if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Default)
						value = new ClassType(this.FormDesignerPart.Model, "TextBlock_LeftText");
					else
						value = new ClassType(this.FormDesignerPart.Model, "SideLabel");
					return true;
				case "RightTextTheme":
					if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Default)
						value = new ClassType(this.FormDesignerPart.Model, "TextBlock_RightText");
					else
						value = new ClassType(this.FormDesignerPart.Model, "SideLabel");
					return true;
				case "AlternateText":
					value = null;
					// Only image (BITMAP) attributes get a default, which is their description.
					// Otherwise value is null and the method reports no default.
					if (IsImageAttribute(properties.GetPropertyValue<KBObjectReference>("attribute"), this.FormDesignerPart.Model))
						value = properties.GetPropertyValue<string>("description");
					return (value != null);
				case "SelectedKey":
					{
						value = false;
						BaseGridNode grid = this.GetParent<BaseGridNode>();
						// The default is true only when every condition holds: the node sits in a
						// grid, it is one of that grid's attributes, the grid has a base
						// transaction, and a root-level primary-key attribute of that transaction
						// has the same name.
						if (grid != null && grid.GridAttributes.Contains(this) && grid.BaseTrn != null)
						{
							Transaction trn = grid.BaseTrn.GetKBObject(this.FormDesignerPart.Model) as Transaction;
							if (trn.Structure.Root.PrimaryKey.Find(trnAtt => trnAtt.Name == (this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Attribute).Name) != null)
								value = true;
						}
						return true;
					}
				case "AutoResize":
					{
						KBObjectReference attributeReference = properties.GetPropertyValue<KBObjectReference>("Attribute");
						if (attributeReference == null)
						{
							// With no attribute, the default is true, which hides Width and
							// Height.
							value = true;
						}
						else
						{
							Attribute att = attributeReference.GetKBObject(this.FormDesignerPart.Model) as Attribute;
							value = att.GetPropertyValue<bool>("AutoResize");
						}
						return true;
					}
				case "ShowInExtraSmall":
					{
						BaseGridNode grid = GetParentBaseGridNode();
						if (grid == null || grid.BaseTrn == null)
						{
							// Outside a grid with a base transaction, only the first child of the
							// parent node shows on extra-small screens by default. For example,
							// the second attribute in a section defaults to false.
							value = ((BaseDesignerNode)this.Parent).Children.First() == this;
						}
						else
						{
							IEnumerable<TransactionAttribute> transactionAttributes = (grid.BaseTrn.GetKBObject(this.FormDesignerPart.Model) as Transaction).Structure.GetAttributes().Where(tAtt => tAtt.Name == this.Attribute.GetName(this.FormDesignerPart.Model));
							// Inside a grid with a base transaction, the default is true only when
							// the transaction structure holds an attribute with the same name that
							// is marked as a description attribute. Only the first match is
							// checked.
							value = transactionAttributes != null && transactionAttributes.Count() > 0 && transactionAttributes.First().IsDescriptionAttribute;
						}
						return true;
					}
				case "ShowInSmall":
					value = properties.GetPropertyValue<bool>("ShowInMedium");
					return true;
				case "ShowInMedium":
					value = properties.GetPropertyValue<bool>("ShowInLarge");
					return true;
				default:
					// Reaching this branch means a property has a default-value resolver attribute
					// but no case here. The message carries the property name and this node's
					// path.
					throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private ClassType GetDescriptionThemeDefaultValue()
		{
			// The Default generator always uses the label class. Other generators pick a class by
			// placement, adding "_Block" when DescriptionLayout is "Top". For example, under an
			// attributes section inside a grid with layout "Top", the result is
			// TextBlock_BoxTitle_Block.
			if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Default)
				return new ClassType(this.FormDesignerPart.Model, "Label");

			if (this.IsInsideParentType<FiltersNode>())
				return new ClassType(this.FormDesignerPart.Model, String.Format("TextBlock_FilterDesc{0}", this.DescriptionLayout == "Top" ? "_Block" : ""));

			AttributesNode parent = this.GetParent<AttributesNode>();
			if ((parent != null) && ((parent.Parent is BaseGridNode) ||
                (parent.Parent is MultipleSelectionNode)))
				return new ClassType(this.FormDesignerPart.Model, String.Format("TextBlock_BoxTitle{0}", this.DescriptionLayout == "Top" ? "_Block" : ""));

			return new ClassType(this.FormDesignerPart.Model, String.Format("TextBlock_TrnAttDesc{0}", this.DescriptionLayout == "Top" ? "_Block" : ""));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private BaseGridNode GetParentBaseGridNode()
		{
			// The walk starts at this node itself and climbs through parents. It returns the
			// nearest BaseGridNode, or null if the root is passed without finding one.
			BaseDesignerNode parent = this;
			while (parent != null && !(parent is BaseGridNode))
			{
				parent = (BaseDesignerNode)parent.Parent;
			}
			return (BaseGridNode)parent;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Visibility depends on placement, on this node's own Visible and
			// AllowRuntimeColumnSelection values, and on values read from the supplied property
			// bag. Unknown names throw.
			switch (propertyName)
			{
				case "RightText":
				case "LeftText":
					return Visible && this.Parent.GetType() != typeof(GridColumnsNode);
				case "NoSkip":
					return this.Parent.GetType() != typeof(GridColumnsNode);
				case "AllowRuntimeColumnSelection":
					// This cast assumes the grandparent of a GridColumnsNode is a GridNode. The
					// column option only shows when that grid allows runtime column selection.
					return (this.Parent is GridColumnsNode) && ((GridNode)this.Parent.Parent).AllowRuntimeColumnSelection;
				case "SelectedByDefault":
					// SelectedByDefault shows only when both the grid and this column allow
					// runtime column selection.
					return (this.Parent is GridColumnsNode) && ((GridNode)this.Parent.Parent).AllowRuntimeColumnSelection && this.AllowRuntimeColumnSelection;
				case "Width":
				case "Height":
					return !propertyBag.GetPropertyValue<bool>("AutoResize");
				case "AlternateText":
					return IsImageAttribute(propertyBag.GetPropertyValue<KBObjectReference>("attribute"), this.FormDesignerPart.Model);
				case "Tooltip":
					return propertyBag.GetPropertyValue<bool>("Visible");
				case "LeftTextTheme":
					// The left and right text classes show only for a visible attribute outside
					// grid columns whose matching text is non-empty.
					return Visible && !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("LeftText")) && this.Parent.GetType() != typeof(GridColumnsNode);
				case "RightTextTheme":
					return Visible && !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("RightText")) && this.Parent.GetType() != typeof(GridColumnsNode);
				case "ShowInExtraSmall":
				case "ShowInSmall":
				case "ShowInMedium":
				case "ShowInLarge":
					// The responsive flags show only for grid columns under the Default generator,
					// because only that generator's grid output uses them.
					return (this.Parent is GridColumnsNode) && (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Default;
				case "DescriptionTheme":
					return !String.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("Description")) && this.Parent.GetType() != typeof(GridColumnsNode);
                case "ConditionalCellClasses":
                    return (this.Parent is GridColumnsNode);
				default:
					throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool IsImageAttribute(KBObjectReference kbObjectReference, KBModel model)
		{
			// This returns false for a null reference or one that does not resolve to an
			// Attribute, and true only for the BITMAP type.
			if (kbObjectReference == null)
				return false;

			Attribute att = kbObjectReference.GetKBObject(model) as Attribute;
			if (att == null)
				return false;

			return att.Type == eDBType.BITMAP;
		}
		public string GenerateWebDescription
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// The text block is named TextBlock_att_ followed by the internal name. A null
				// DescriptionTheme becomes an empty class string.
				return WebForm.TextBlock(String.Format("TextBlock_att_{0}", this.InternalName), this.DescriptionTheme != null ? this.DescriptionTheme.ToString() : string.Empty, this.Description);
			}
		}
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Dictionary<string, object> GetPropertiesForAttributesSectionAttribute()
        {
            Dictionary<string, object> properties = new Dictionary<string, object>();
            // Array.IndexOf gives the position of Format in the value array, not its underlying
            // number. An undefined value yields -1.
            properties.Add("GxFormat", System.Array.IndexOf(Enum.GetValues(typeof(AttributeNode.Format_Enum)), Format));
            ControlInfoNode controlInfoNode = this.SelectSingleElement("ControlInfo") as ControlInfoNode;
            if (controlInfoNode != null)
                controlInfoNode.GetControlInfoProperties(properties);
            properties.Add("AutoResize", AutoResize);
            if (!String.IsNullOrEmpty(Tooltip))
                properties.Add("title", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.ParseQuotesInText(Tooltip));
            if (!String.IsNullOrEmpty(AlternateText))
                properties.Add("alt", AlternateText);
            // Explicit sizes are written only when AutoResize is off and the size is non-empty,
            // which mirrors their visibility rule.
            if (!this.AutoResize)
            {
                if (!String.IsNullOrEmpty(Width))
                    properties.Add("GxWidth", Width);
                if (!String.IsNullOrEmpty(Height))
                    properties.Add("GxHeight", Height);
            }
            return properties;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Dictionary<string, object> GetPropertiesForGridAttribute()
        {
            Dictionary<string, object> properties = new Dictionary<string, object>();
            // ReturnOnClick is always written. ColReadOnly is only added when it is true.
            properties.Add("ReturnOnClick", this.ReturnOnClick);
            if (this.ReturnOnClick)
            {
                properties.Add("ColReadOnly", true);
            }
            ControlInfoNode controlInfoNode = this.SelectSingleElement("ControlInfo") as ControlInfoNode;
            if (controlInfoNode != null)
                controlInfoNode.GetControlInfoProperties(properties);
            // Grid columns use Col-prefixed keys where the attributes-section version uses
            // Gx-prefixed keys for the same settings.
            properties.Add("ColAutoResize", AutoResize);
            if (!String.IsNullOrEmpty(Tooltip))
                properties.Add("title", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.ParseQuotesInText(Tooltip));
            if (!String.IsNullOrEmpty(AlternateText))
                properties.Add("alt", AlternateText);
            if (!this.AutoResize)
            {
                if (!String.IsNullOrEmpty(Width))
                    properties.Add("ColWidth", Width);
                if (!String.IsNullOrEmpty(Height))
                    properties.Add("Height", Height);
            }
            properties.Add("GxFormat", System.Array.IndexOf(Enum.GetValues(typeof(AttributeNode.Format_Enum)), Format));
            return properties;
        }
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

            if (this.Parent is GridColumnsNode)
            {
                Dictionary<string, object> columnProperties = GetPropertiesForGridAttribute();
                // The header-sorting class applies only when the grid has a user-sortable order on
                // this attribute and the settings ask for server-side column-header sorting. The
                // resulting classes are joined with single spaces.
                columnProperties["ColumnClass"] = string.Join(" ", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetHTMLColumnClasses(this.OrderExistsForAttribute() && this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().GenerateColumnHeaderSortingInServer));
				sb.Append(WebForm.GridAttribute(this.Attribute.GetName(this.FormDesignerPart.Model), Theme != null ? Theme.ToString() : string.Empty, this.Description, this.Visible, null, columnProperties));
				return sb.ToString();
			}

			string attributeName = this.Attribute.GetName(this.FormDesignerPart.Model);
			Dictionary<string, object> properties = GetPropertiesForAttributesSectionAttribute();

			// Output order is left text block, then the attribute, then right text block. Each
			// text block is emitted only when its text is non-empty.
			if (!String.IsNullOrEmpty(LeftText))
				sb.Append(WebForm.TextBlock(String.Format("{0}_att_LeftText", this.InternalName), LeftTextTheme != null ? LeftTextTheme.ToString() : string.Empty, LeftText));

			sb.Append(WebForm.Attribute(attributeName, Theme != null ? Theme.ToString() : string.Empty, null, properties));

			if (!String.IsNullOrEmpty(RightText))
				sb.Append(WebForm.TextBlock(String.Format("{0}_att_RightText", this.InternalName), RightTextTheme != null ? RightTextTheme.ToString() : string.Empty, RightText));

			return sb.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			GridColumnsNode columns = this.Parent as GridColumnsNode;
			if (columns != null)
			{
				return GetResponsiveWebFormGrid();
			}
			else
			{
				return GetResponsiveWebFormAttributesSection();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetResponsiveWebFormAttributesSection()
		{
			Dictionary<string, object> properties = GetPropertiesForAttributesSectionAttribute();
			AppendAbstractSpecificProperties(properties);

			return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Attribute(Attribute.GetName(this.FormDesignerPart.Model), Theme != null ? Theme.ToString() : string.Empty, this.Description, null, properties);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendAbstractSpecificProperties(Dictionary<string, object> properties)
		{
			// The built-in label is suppressed when there is no description, or when WebFormHelper
			// reports that the description is generated separately, so it is not shown twice.
			if (String.IsNullOrEmpty(this.Description) || WebFormHelper.ShouldGenerateSeparateDescription(this))
				properties["labelPosition"] = "None";
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
		private string GetResponsiveWebFormGrid()
		{
			Dictionary<string, object> properties = GetPropertiesForGridAttribute();

			// The responsive column classes combine the sort flag with the four ShowIn* flags,
			// which are the same flags IsVisibleProperty exposes for this case.
			properties["ColumnClass"] = string.Join(" ", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClasses(this.OrderExistsForAttribute() && this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().GenerateColumnHeaderSortingInServer, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge).ToArray());

			// ColVisible is set after the shared grid properties, so it always carries this node's
			// Visible value.
			properties["ColVisible"] = this.Visible;

			return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SimpleGridAttribute(Attribute.GetName(this.FormDesignerPart.Model), Theme != null ? Theme.ToString() : string.Empty, this.Description, null, properties);
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
		private bool OrderExistsForAttribute()
		{
			var parent = this.GetParent<GridNode>();
			// The && operator short-circuits, so the OrdersNode child is only looked up when the
			// grid generates the order-by control. Orders match this attribute by EntityKey.
			return parent.ShouldGenerateOrderByUserControl() &&
                parent.GetChildByType<OrdersNode>().GetChildrenByType<SimpleOrderNode>().Any(so => so.Attribute.EntityKey == this.Attribute.EntityKey);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerable<FormVariable> GetVariables(VariablesPart varParts)
		{
            // This is an iterator, so each condition is evaluated only when the caller enumerates.
            // Up to four variables are yielded, each tagged with an id declared in a VariableDef
            // attribute on the class.
            if (this.SelectedKey && this.NeedShowGridKey)
            {
                Variable variable = new Variable(varParts);
                variable.AttributeBasedOn = this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Attribute;
                yield return new FormVariable(variable, "GridKey");
            }

			// A Boolean visibility variable is needed only for visible attributes in a grid that
			// allows runtime column selection and generates grid settings.
			if (this.Visible && this.NeedsIsVisibleVariable())
			{
				Variable variable;
                variable = new Variable(varParts);
                variable.Type = eDBType.Boolean;
				yield return new FormVariable(variable, "IsVisibleVariable");
			}

			// The row-selection and selection-summary variables take their type from this
			// attribute.
			if (this.GenerateRowSelectionVariable)
			{
                Variable variable = new Variable(varParts);
                variable.AttributeBasedOn = this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Attribute;
				yield return new FormVariable(variable, "RowSelectionVariable");
			}

			BaseGridNode parentGrid = this.GetParent<BaseGridNode>();
			if (parentGrid != null && parentGrid.ContainsGridItemInSummary(this))
			{
                Variable variable = new Variable(varParts);
                variable.AttributeBasedOn = this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Attribute;
				yield return new FormVariable(variable, "SelectionSummaryVariable");
			}
			yield break;
		}

		public string DescriptionLayout
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				IDescriptionsLayout parent;
				// An AttributesNode ancestor is checked before a FiltersNode ancestor. If neither
				// exists, the layout is "Left", which never matches the "Top" suffix rule.
				parent = CommonHelpers.GetParentType<AttributesNode>(this);
				if (parent != null)
				{
					return parent.DescriptionsLayout;
				}
				parent = CommonHelpers.GetParentType<FiltersNode>(this);
				if (parent != null)
				{
					return parent.DescriptionsLayout;
				}
				return "Left";
			}
		}

		private bool IsMultirowGridData
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				MultipleSelectionNode multipleSelection;
				// The node counts as multirow grid data only when a MultipleSelectionNode ancestor
				// has a BaseGridNode child that lists this node among its grid attributes.
				multipleSelection = CommonHelpers.GetParentType<MultipleSelectionNode>(this);
				if (multipleSelection != null)
				{
					var gridNode = multipleSelection.GetChildByType<BaseGridNode>();
					if (gridNode != null)
						return gridNode.GridAttributes.Contains(this);
				}
				return false;
			}
		}
		internal bool NeedShowGridKey
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				BaseGridNode grid;
				grid = base.GetParent<BaseGridNode>();
				// The grid key is needed only when the nearest grid lists this node as a grid
				// attribute and that grid generates a grid key.
				if (grid != null && grid.GridAttributes.Contains(this) && grid.NeedGenerateGridKey)
				{
					return true;
				}
				return false;
			}
		}

		public string GridKeyVariableName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetVariableNameFromId(VariableType.GridKey);
			}
		}

		public string GridRowSelectionVariableName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetVariableNameFromId(VariableType.RowSelectionVariable);
			}
		}

		public string SelectionSummaryVariableName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetVariableNameFromId(VariableType.SelectionSummaryVariable);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public Dictionary<string, object> GetPropertiesForGridControl()
		{
			return GetPropertiesForGridAttribute();
		}

		public bool GenerateRowSelectionVariable
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Data types unsupported for selection never get a row-selection variable,
				// whatever the grid settings are.
				if (EDBTypeHelper.IsSelectionUnsupportedDataType(this.Attribute, FormDesignerPart.Model))
					return false;

				BaseGridNode grid;
				grid = base.GetParent<BaseGridNode>();
				if (grid != null)
				{
					if (grid.GridAttributes.Contains(this) && grid.ShouldGenerateNewRowSelection())
					{
						bool generateMultirow, hasBCVars, gridMultirow;
                        
						// Only the return value of HasMultirrow is used. Its three out values are
						// discarded.
						return grid.HasMultirrow(out generateMultirow, out hasBCVars, out gridMultirow);
					}
				}
				return false;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool NeedsIsVisibleVariable()
		{
			GridNode grid = base.GetParent<GridNode>();
			// Outside a GridNode, or when runtime column selection is off, no visibility variable
			// is needed.
			if (grid != null && grid.AllowRuntimeColumnSelection)
				return grid.ShouldGenerateGridSettings();
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsSelectedKey()
		{
			return this.SelectedKey;
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void AppendColumnHeaderInitialization(StringBuilder sb)
		{
			string columnContainerName;
			List<string> classes;
			columnContainerName = this.Attribute.GetName(this.FormDesignerPart.Model);
			if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Default)
			{
				// Under the Default generator, sorting only needs an order on this attribute.
				// Other generators also require server-side header sorting in the settings.
				classes = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClasses(this.OrderExistsForAttribute(), ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
			}
			else
			{
				WebPanelDesignerSettings properties = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
				classes = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetHTMLColumnClasses(this.OrderExistsForAttribute() && properties.GenerateColumnHeaderSortingInServer);
			}

			// Each class is prefixed with ThemeClass: and joined with + !" " +, so classes A and B
			// give the line Name.ColumnHeaderClass = ThemeClass:A + !" " + ThemeClass:B.
			string clase = String.Join(" + !\" \" + ", classes.Select(s => "ThemeClass:" + s).ToArray());
			sb.AppendLine(string.Concat(columnContainerName, ".ColumnHeaderClass = ", clase));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
		{
			string columnContainerName;
			List<string> classes;
			columnContainerName = this.Attribute.GetName(this.FormDesignerPart.Model);
			if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Default)
			{
				classes = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClasses(this.OrderExistsForAttribute(), ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
			}
			else
			{
				WebPanelDesignerSettings properties = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
				classes = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetHTMLColumnClasses(this.OrderExistsForAttribute() && properties.GenerateColumnHeaderSortingInServer);
			}

			// With no conditional classes, a single assignment is written. The row class is
			// appended last when it is non-empty.
			if (this.ConditionalCellClasses == null || Jalnora.Common.Collections.Enumerable.IsEmpty(this.ConditionalCellClasses.ConditionalClasses))
			{
				if (!String.IsNullOrEmpty(rowClass))
				{
					classes.Add(rowClass);
				}
				string clase = String.Join(" + !\" \" + ", classes.Select(s => "ThemeClass:" + s).ToArray());
				sb.AppendLine(string.Concat(columnContainerName, ".ColumnClass = ", clase));
			}
			else
			{
				// The base classes are joined before the row class is added to the list. As a
				// result, each conditional case gets the base classes plus its own class but not
				// the row class.
				string classSinConditional = String.Join(" + !\" \" + ", classes.Select(s => "ThemeClass:" + s).ToArray());
				// This writes a Do Case block with one Case per conditional class, in collection
				// order. The Otherwise branch carries the base classes plus the row class.
				sb.AppendLine("Do Case");
				foreach (ConditionalThemeClass conditionalThemeClass in this.ConditionalCellClasses.ConditionalClasses)
				{
					sb.AppendLine("Case " + conditionalThemeClass.Condition);
					sb.AppendLine(columnContainerName + ".ColumnClass = " + classSinConditional + " + !\" \" + ThemeClass:" + conditionalThemeClass.ClassName);
				}

				sb.AppendLine("Otherwise");
				if (!String.IsNullOrEmpty(rowClass))
				{
					classes.Add(rowClass);
				}
				string clase = String.Join(" + !\" \" + ", classes.Select(s => "ThemeClass:" + s).ToArray());
				sb.AppendLine(string.Concat(columnContainerName, ".ColumnClass = ", clase));
				sb.AppendLine("EndCase");
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void HideAttribute(StringBuilder sb)
		{
			// The Html generator, or an item that WebFormHelper marks for hiding, hides the
			// attribute control itself. Otherwise the node's table container control is hidden.
			if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Html || WebFormHelper.ShouldHideItem(this))
				sb.AppendLine(this.Attribute.GetName(this.FormDesignerPart.Model) + ".Visible = False");
			else
				sb.AppendLine(GetTableContainerControlName() + ".Visible = False");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AppendInitializationCode(StringBuilder sb)
		{
			// This initialization only hides attributes outside grid columns and outside
			// free-style grids. Free-style grids use AppendFreeStyleRefreshCode instead.
			if (!(this.Parent is GridColumnsNode) && !this.IsInsideParentType<FreeStyleGridNode>() && !this.Visible)
			{
				this.HideAttribute(sb);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AppendFreeStyleRefreshCode(StringBuilder sb)
		{
			// Unlike AppendInitializationCode, this has no placement check and hides any
			// non-visible attribute.
			if (!this.Visible)
			{
				this.HideAttribute(sb);
			}
		}

		public eDBType DataType
		{
			// The attribute is resolved from the model on every access, and the cast result is
			// dereferenced directly.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return (this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Attribute).Type; }
		}

		public string ValueExpression
		{
			// The value expression is the attribute's name. EffectiveVarAttName returns the same
			// value.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return (this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Attribute).Name; }
		}

		public string EffectiveVarAttName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return this.ValueExpression; }
		}

        public bool Required
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return false;
            }
        }

		public bool ForceGenerateSeparateDescription
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				//We assume this.DescriptionTheme is different than null
				return this.DescriptionTheme.ToString() != this.GetDescriptionThemeDefaultValue().ToString();
			}
		}

		public bool IsVariableControl
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return true;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetContextualHelpValue()
		{
			return String.Empty;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetContextualHelpImageControlName()
		{
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetDescriptionTheme()
		{
			// A null theme becomes an empty string, so callers can concatenate the result
			// directly.
			if (this.DescriptionTheme != null)
				return this.DescriptionTheme.ToString();
			return string.Empty;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetTableContainerControlName()
		{
			// The control names are looked up by the ControlDef ids declared on the class.
			// HideAttribute uses this name when it hides the container.
			return GetControlNameFromId(ControlType.TableContainer);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetLabelControlName()
		{
			return GetControlNameFromId(ControlType.Label);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetLeftTextControlName()
		{
			return GetControlNameFromId(ControlType.LeftText);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetRightTextControlName()
		{
			return GetControlNameFromId(ControlType.RightText);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetLeftTextTheme()
		{
			if (this.LeftTextTheme != null)
				return this.LeftTextTheme.ToString();
			return string.Empty;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetRightTextTheme()
		{
			if (this.RightTextTheme != null)
				return this.RightTextTheme.ToString();
			return string.Empty;
		}


		string IGridItem.InternalName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// The explicit interface implementation returns the base node's internal name.
				return base.InternalName;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string[] GetAvailableClasses()
		{
			WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			// The comma-separated settings value is split and each entry is trimmed, so "A, B"
			// yields ["A", "B"]. An empty setting yields a single empty entry.
			var t = settings.AvailableConditionalClasses.Split(',').Select(s => s.Trim()).ToArray();
			return t;
		}
	}
}
