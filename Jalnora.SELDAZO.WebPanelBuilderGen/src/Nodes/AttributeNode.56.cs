/*
 * Backs a web panel designer node that places one knowledge-base attribute on a form, either as a
 * grid column (parent is GridColumnsNode) or as a standalone field in an attributes section or
 * filter. Its settings live in the node's property bag through GetPropertyValue/SetPropertyValue.
 * GetDefaultValue and IsVisibleProperty supply each property's default and visibility from where
 * the node sits and from the root WebFormNode's generator mode (Classic or not). The same settings
 * then feed markup generation (GetWebForm, GetAbstractWebForm), the form variables yielded by
 * GetVariables, and the code lines appended for column classes, conditional cell classes and
 * hiding. Nearly every path resolves the Attribute reference against FormDesignerPart.Model, so
 * most members expect Attribute to be set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;

using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Language;
using Artech.Common.Location;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using WebForm = Artech.Genexus.Common.Helpers.WebForm;



namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each ControlDef and VariableDef declares an id plus a name template in which {InternalName}
	// stands for the node's internal name. The ids ("TableContainer", "Label", "LeftText",
	// "GridKey", "RowSelectionVariable" and so on) are what GetControlNameFromId,
	// GetVariableNameFromId and the FormVariable ids below refer to, so renaming one here means
	// renaming it there too.
	[ControlDef("RequiredTextBlock", ControlType_Enum.Label, ControlVisibilityType_Enum.Normal, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.Label, ControlVisibilityType_Enum.Normal, "Table_Container_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.Label, ControlVisibilityType_Enum.Normal, "{InternalName}_var_LeftText", true)]
	[ControlDef("RightText", ControlType_Enum.Label, ControlVisibilityType_Enum.Normal, "{InternalName}_var_RightText", true)]
	[NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(LanviRa.Resources.Icons), CaptionProperties = "Attribute", ImageProperties = "NoSkip: Visible:Required", InternalNameReadonly = true, InternalNameVisible = true)]
	[ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.Label, ControlVisibilityType_Enum.Normal, "RunTimeSelection_TextBlock_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Normal, "S_{InternalName}", true)]
	[VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.Normal, "IsVisible_{InternalName}", true)]
	[VariableDef("GridKey", VariableVisibilityType_Enum.Normal, "GridKey_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Normal, "SelectionSummary_{InternalName}", true)]
	[ControlDef("Label", ControlType_Enum.Label, ControlVisibilityType_Enum.Normal, "TextBlock_var_{InternalName}", true)]
	[IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(LanviRa.Resources.Icons))]
	public partial class AttributeNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty,
		INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses
	{
		#region Properties

		// The first icon flag is always true. Inside grid columns NoSkip is passed as false, so
		// the no-skip icon is shown only for attributes outside a grid.
		public override string ImageName
		{
			get
			{
				if (this.Parent is GridColumnsNode)
					return IconHelper.GetIconNameFromProperties(true, this.Visible, false, false);
				else
					return IconHelper.GetIconNameFromProperties(true, this.Visible, this.NoSkip, false);
			}
		}

		// Shows the referenced attribute's name as the caption and falls back to the base caption
		// only while no attribute reference is set.
		public override string InternalCaption
		{
			get
			{
				if (this.Attribute == null)
				{
					return base.InternalCaption;
				}
				else
				{
					return this.Attribute.GetName(this.FormDesignerPart.Model);
				}
			}
		}

		#endregion

		// Reacts only to changes of the Attribute property. It offers the new attribute's name as
		// the candidate internal name, then lets the part settle the final name through
		// SetNewInternalName. This keeps control and variable names, which are built from
		// {InternalName}, following the chosen attribute.
		public void PropertyValueChangedHandler(object sender, PropertyValueChangedArgs e)
		{
			if (e.Name == nameof(Attribute))
			{
				string candidateName = this.Attribute.GetName(this.FormDesignerPart.Model); 
				this.CandidateInternalName = candidateName;
				this.FormDesignerPart.SetNewInternalName(this);
			}
		}

		// Resolves the reference against the part's model. The "as" cast yields null when the
		// resolved object is not an attribute.
		public Jalnora.Genexus.Common.Objects.Attribute GetAttribute()
		{
			return this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
		}
		#region Node properties

		/// <summary>
		/// Gets or sets the attribute.
		/// </summary>
		/// <value>The attribute.</value>
		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
		public KBObjectReference Attribute
		{
			get
			{
				// The property is marked NotNull and AllowNone = false, which is why most
				// generation code calls Attribute.GetName without a null check.
				return this.GetPropertyValue<KBObjectReference>(nameof(Attribute));
			}
			set
			{
				this.SetPropertyValue(nameof(Attribute), value);
			}
		}

		/// <summary>
		/// Gets or sets the description.
		/// </summary>
		/// <value>The description.</value>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver(nameof(Attribute))]

		public string Description
		{
			get
			{
				// When it is left at its default, the value comes from the Description case of
				// GetDefaultValue, which is keyed on the Attribute property.
				return this.GetPropertyValue<string>(nameof(Description));
			}
			set
			{
				this.SetPropertyValue(nameof(Description), value);
			}
		}
		
		/// <summary>
		/// Gets or sets the visible.
		/// </summary>
		/// <value>The visible.</value>
		[NodePropertyDefinition]
		[Category("Form")]
		[DefaultValue(true)]
		public bool Visible
		{
			get
			{
				// Read by ImageName, GetWebForm, GetVariables and the hiding code. In
				// IsVisibleProperty, LeftText, RightText and their themes read this node value,
				// while Tooltip reads the bag value.
				return this.GetPropertyValue<bool>(nameof(Visible));
			}
			set
			{
				this.SetPropertyValue(nameof(Visible), value);
			}
		}
				
		/// <summary>
		/// Gets or sets the enable input.
		/// </summary>
		/// <value>The enable input</value>
		[NodePropertyDefinition]
		[Category("Form")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool NoSkip
		{
			get
			{
				// IsVisibleProperty hides this property whenever the parent is a GridColumnsNode,
				// matching ImageName, which ignores it there.
				return this.GetPropertyValue<bool>(nameof(NoSkip));
			}
			set
			{
				this.SetPropertyValue(nameof(NoSkip), value);
			}
		}
		/// <summary>
		/// Gets or sets the tooltip.
		/// </summary>
		/// <value>The tooltip.</value>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange" + ":" + nameof(Visible))]
		[Category("Form")]
		public string Tooltip
		{
			get
			{
				// When non-empty it is emitted as the "title" property after passing through
				// WebLayoutHelper.ParseQuotesInText.
				return this.GetPropertyValue<string>(nameof(Tooltip));
			}
			set
			{
				this.SetPropertyValue(nameof(Tooltip), value);
			}
		}

		/// <summary>
		/// Gets or sets the LeftText.
		/// </summary>
		/// <value>The LeftText.</value>
		[NodePropertyDefinition]
		[Category("Form")]
		[BaseDesignerNodeVisibleResolver("OnParentChange" + ":" + nameof(Visible))]
		public string LeftText
		{
			get
			{
				// When non-empty, GetWebForm emits a text block before the attribute. It is only
				// editable outside grids while Visible is true.
				return this.GetPropertyValue<string>(nameof(LeftText));
			}
			set
			{
				this.SetPropertyValue(nameof(LeftText), value);
			}
		}

		/// <summary>
		/// Gets or sets the RightText.
		/// </summary>
		/// <value>The RightText.</value>
		[NodePropertyDefinition]
		[Category("Form")]
		[BaseDesignerNodeVisibleResolver("OnParentChange" + ":" + nameof(Visible))]
		public string RightText
		{
			get
			{
				// When non-empty, GetWebForm emits a text block after the attribute, mirroring
				// LeftText.
				return this.GetPropertyValue<string>(nameof(RightText));
			}
			set
			{
				this.SetPropertyValue(nameof(RightText), value);
			}
		}

		/// <summary>
		/// Gets or sets the kind of format.
		/// </summary>
		/// <value>The kind of format.</value>
		[NodePropertyDefinition]
		[Category("Form")]
		public Format_Enum Format
		{
			get
			{
				// Emitted as "GxFormat", using the value's position in Enum.GetValues order rather
				// than its numeric value.
				return this.GetPropertyValue<Format_Enum>(nameof(Format));
			}
			set
			{
				this.SetPropertyValue(nameof(Format), value);
			}
		}

		/// <summary>
		/// Gets or sets the AlternateText.
		/// </summary>
		/// <value>The AlternateText.</value>
		[NodePropertyDefinition]
		[Category("Form")]
		[BaseDesignerNodeVisibleResolver(nameof(Attribute))]
		[BaseDesignerNodeDefaultValueResolver(nameof(Attribute))]
		public string AlternateText
		{
			get
			{
				// Its default and visibility both apply only to bitmap attributes, via
				// IsImageAttribute. It is emitted as "alt" when non-empty.
				return this.GetPropertyValue<string>(nameof(AlternateText));
			}
			set
			{
				this.SetPropertyValue(nameof(AlternateText), value);
			}
		}

		// Shown only for grid columns. Its conditional classes drive the Do Case block written by
		// AppendConditionalCellClassCode.
		[NodePropertyDefinition]
		[Category("Form")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ConditionalThemeClasses ConditionalCellClasses
		{
			get
			{
				return this.GetPropertyValue<ConditionalThemeClasses>(nameof(ConditionalCellClasses));
			}
			set
			{
				this.SetPropertyValue(nameof(ConditionalCellClasses), value);
			}
		}

		/// <summary>
		/// Return On Click
		/// </summary>
		/// <value>The ReturnOnClick.</value>
		[NodePropertyDefinition]
		[DefaultValue(false)]
		[Category("Behaviour")]
		public bool ReturnOnClick
		{
			get
			{
				// In GetPropertiesForGridAttribute a true value also adds ColReadOnly = true.
				return this.GetPropertyValue<bool>(nameof(ReturnOnClick));
			}
			set
			{
				this.SetPropertyValue(nameof(ReturnOnClick), value);
			}
		}

		/// <summary>
		/// Include In Selection Key.
		/// </summary>
		/// <value>The SelectionKey .</value>
		[NodePropertyDefinition]
		[Category("Behaviour")]
		[DescriptionAttribute("Include In Selection Key")]
		[BaseDesignerNodeDefaultValueResolver("")]
		public bool SelectedKey
		{
			get
			{
				// The default from GetDefaultValue is true only for a grid attribute whose name is
				// in the base transaction's root primary key. Together with NeedShowGridKey it
				// decides whether a GridKey variable is generated.
				return this.GetPropertyValue<bool>(nameof(SelectedKey));
			}
			set
			{
				this.SetPropertyValue(nameof(SelectedKey), value);
			}
		}

		// Visible only for grid columns whose grandparent GridNode allows runtime column
		// selection. SelectedByDefault is shown only while this is also true, and
		// NeedsIsVisibleVariable reads the grid's own flag, not this one.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue(true)]
		[Category("Behaviour")]
		public bool AllowRuntimeColumnSelection
		{
			get
			{
				return this.GetPropertyValue<bool>(nameof(AllowRuntimeColumnSelection));
			}
			set
			{
				this.SetPropertyValue(nameof(AllowRuntimeColumnSelection), value);
			}
		}
		
		/// <summary>
		/// Is Selected By Default in Grid Controls
		/// </summary>
		/// <value>The SelectedByDefault.</value>

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange" + ":" + nameof(AllowRuntimeColumnSelection))]
		[DefaultValue(true)]
		[Category("Behaviour")]
		public bool SelectedByDefault
		{
			get
			{
				return this.GetPropertyValue<bool>(nameof(SelectedByDefault));
			}
			set
			{
				this.SetPropertyValue(nameof(SelectedByDefault), value);
			}
		}
		#region Appearance properties
		/// <summary>
		/// Gets or sets the theme class for the attribute row
		/// </summary>
		/// <value>The theme class.</value>
		[NodePropertyDefinition]
		[BaseClassType(BaseClassTypesEnum.Row)]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Description("Class")]
		[Category("Appearance")]
		public ClassType Theme
		{
			get
			{
				// The class comes from the base GetClassType helper. When unset, its default is
				// chosen by the Theme case of GetDefaultValue from the node's placement.
				return (ClassType)GetClassType(this, nameof(Theme));
			}
			set
			{
				this.SetPropertyValue(nameof(Theme), value);
			}
		}

		/// <summary>
		/// Gets or sets the theme class for the attribute description
		/// </summary>
		/// <value>The theme class.</value>
		[NodePropertyDefinition]
		[BaseClassType(BaseClassTypesEnum.DataItem)]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("OnParentChange" + ":" + nameof(Description))]
		[Description("Description Class")]
		[Category("Appearance")]
		public ClassType DescriptionTheme
		{
			get
			{
				// Visible only when Description is non-empty and the node is not a grid column.
				// Its default is GetDescriptionThemeDefaultValue.
				return (ClassType)GetClassType(this, nameof(DescriptionTheme));
			}
			set
			{
				this.SetPropertyValue(nameof(DescriptionTheme), value);
			}
		}
		/// <summary>
		/// Gets or sets the theme class for the attribute left text
		/// </summary>
		/// <value>The theme class.</value>
		[NodePropertyDefinition]
		[BaseClassType(BaseClassTypesEnum.DataItem)]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver(nameof(LeftText))]
		[Description("Left Text Class")]
		[Category("Appearance")]
		public ClassType LeftTextTheme
		{
			get
			{
				// A null class is replaced by a ClassType with an empty name, so this getter never
				// returns null and callers can call ToString directly.
				ClassType crt = (ClassType)GetClassType(this, nameof(LeftTextTheme));
				if (crt == null)
				{
					return new ClassType(this.FormDesignerPart.Model, string.Empty);
				}
				return crt;
			}
			set
			{
				this.SetPropertyValue(nameof(LeftTextTheme), value);
			}
		}

		/// <summary>
		/// Gets or sets the theme class for the attribute right text
		/// </summary>
		/// <value>The theme class.</value>
		[NodePropertyDefinition]
		[BaseClassType(BaseClassTypesEnum.DataItem)]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver(nameof(RightText))]
		[Description("Right Text Class")]
		[Category("Appearance")]
		public ClassType RightTextTheme
		{
			get
			{
				// Same empty-class fallback as LeftTextTheme, so this getter never returns null
				// either.
				ClassType crt = (ClassType)GetClassType(this, nameof(RightTextTheme));
				if (crt == null)
				{
					return new ClassType(this.FormDesignerPart.Model, string.Empty);
				}
				return crt;
			}
			set
			{
				this.SetPropertyValue(nameof(RightTextTheme), value);
			}
		}

		/// <summary>
		/// Auto Resize of Image Atttribute
		/// </summary>
		/// <value>The AutoResize.</value>
		[NodePropertyDefinition]
		[Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver(nameof(Attribute))]
		public bool AutoResize
		{
			get
			{
				// Defaults to true without an attribute, otherwise to the attribute's own
				// "AutoResize" property. When it is true, Width and Height are hidden and not
				// emitted.
				return this.GetPropertyValue<bool>(nameof(AutoResize));
			}
			set
			{
				this.SetPropertyValue(nameof(AutoResize), value);
			}
		}

			/// <summary>
			/// Width of Image Atttribute
			/// </summary>
			/// <value>The Width.</value>
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[BaseDesignerNodeVisibleResolver(nameof(AutoResize))]
		[Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("BasedOn")]
		public string Width
		{
			get
			{
				// Checked by MeasureValidResolver. The default is the attribute's "GxWidth", or
				// empty inside a grid or when no attribute is set.
				return this.GetPropertyValue<string>(nameof(Width));
			}
			set
			{
				this.SetPropertyValue(nameof(Width), value);
			}
		}

		/// <summary>
			/// Height of Image Atttribute
			/// </summary>
			/// <value>The Height.</value>
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[BaseDesignerNodeVisibleResolver(nameof(AutoResize))]
		[Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("BasedOn")]
		public string Height
		{
			get
			{
				// Checked by MeasureValidResolver. The default is the attribute's "GxHeight", or
				// empty inside a grid or when no attribute is set. In grid output it is emitted
				// under the key "Height".
				return this.GetPropertyValue<string>(nameof(Height));
			}
			set
			{
				this.SetPropertyValue(nameof(Height), value);
			}
		}
		#endregion
		#region Responsive design properties
		/// <summary>
		/// Gets or sets the value that determines if the field is shown in Extra Small layout.
		/// </summary>
		/// <value>The value that determines if the field is shown in Extra Small layout.</value>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Responsive Design")]
		public bool ShowInExtraSmall
		{
			get
			{
				// The default is computed in GetDefaultValue from the base transaction or from the
				// node's position among its siblings.
				return this.GetPropertyValue<bool>(nameof(ShowInExtraSmall));
			}
			set
			{
				this.SetPropertyValue(nameof(ShowInExtraSmall), value);
			}
		}

		/// <summary>
		/// Gets or sets the value that determines if the field is shown in Small layout.
		/// </summary>
		/// <value>The value that determines if the field is shown in Small layout.</value>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver(nameof(ShowInMedium))]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Responsive Design")]
		public bool ShowInSmall
		{
			get
			{
				// The default is copied from ShowInMedium, whose default is copied from
				// ShowInLarge (default true). With nothing set, all three are true. If only Large
				// is set to false, Medium and then Small also default to false.
				return this.GetPropertyValue<bool>(nameof(ShowInSmall));
			}
			set
			{
				this.SetPropertyValue(nameof(ShowInSmall), value);
			}
		}

		/// <summary>
		/// Gets or sets the value that determines if the field is shown in Medium layout.
		/// </summary>
		/// <value>The value that determines if the field is shown in Medium layout.</value>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver(nameof(ShowInLarge))]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Responsive Design")]
		public bool ShowInMedium
		{
			get
			{
				// The default follows ShowInLarge. It is the middle link of the Large → Medium →
				// Small default chain.
				return this.GetPropertyValue<bool>(nameof(ShowInMedium));
			}
			set
			{
				this.SetPropertyValue(nameof(ShowInMedium), value);
			}
		}

		/// <summary>
		/// Gets or sets the value that determines if the field is shown in Large layout.
		/// </summary>
		/// <value>The value that determines if the field is shown in Large layout.</value>
		[NodePropertyDefinition]
		[DefaultValue(true)]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Responsive Design")]
		public bool ShowInLarge
		{
			get
			{
				// The one responsive flag with a fixed default. The other three inherit from it
				// through the chain.
				return this.GetPropertyValue<bool>(nameof(ShowInLarge));
			}
			set
			{
				this.SetPropertyValue(nameof(ShowInLarge), value);
			}
		}
		#endregion

		#endregion
		#region Override methods

		// Reports an error and fails validation when this node is a grid attribute of the base
		// grid directly under an enclosing MultipleSelectionNode. Every other placement passes.
		protected override bool InternalValidateData(OutputMessages output)
		{
			if (this.IsMultirowGridData)
			{
				output.Add(new OutputError(Messages.MultirowGridsCannotHaveAttributes, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
				return false;
			}
			return true;
		}

		// Supplies defaults for each property that carries a default-value resolver. It returns
		// true when a value was produced, and false only where value ended up null (Theme,
		// AlternateText). Names it does not handle fall through to the exception at the end.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case nameof(DescriptionTheme):
					// Delegated so that ForceGenerateSeparateDescription can compare against the
					// same computed value.
					value = GetDescriptionThemeDefaultValue();
					return true;
				case nameof(RightTextTheme):
					// Non-Classic generators get the dedicated TextBlock_RightText class, and
					// Classic gets SideLabel. Since a new ClassType is always assigned, this case
					// returns true.
					if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Classic)
						value = new ClassType(this.FormDesignerPart.Model, "TextBlock_RightText");
					else
						value = new ClassType(this.FormDesignerPart.Model, "SideLabel");
					return value != null;
				case nameof(LeftTextTheme):
					if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Classic)
						value = new ClassType(this.FormDesignerPart.Model, "TextBlock_LeftText");
					else
						value = new ClassType(this.FormDesignerPart.Model, "SideLabel");
					return value != null;
				case nameof(Description):
					// With an attribute, the description comes from the settings-driven
					// DescriptionHelper. The last flag is true outside grid columns. Without an
					// attribute, the internal name is singularised instead.
					if ((properties.GetPropertyValue<KBObjectReference>(nameof(Attribute)) != null))
					{
						Jalnora.Genexus.Common.Objects.Attribute att = this.GetAttribute();
						WebPanelDesignerSettings settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
						value = DescriptionHelper.GetSingleAttributeDescription(settings, att, this.Parent.GetType() != typeof(GridColumnsNode));
					}
					else
					{
						value = Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
					}
					return true;
				case nameof(Width):
				case nameof(Height):
					// Width and Height share this branch. Without an attribute, inside a grid, or
					// when the reference does not resolve, the default is empty. Otherwise it is
					// the attribute's GxWidth or GxHeight, picked by propertyName.
					if (properties.GetPropertyValue<KBObjectReference>(nameof(Attribute)) == null)
					{
						value = string.Empty;
						return true;
					}
					else
					{
						Jalnora.Genexus.Common.Objects.Attribute att = this.GetAttribute();
						if (att == null || this.Parent is GridColumnsNode)
							value = string.Empty;
						else
							value = att.GetPropertyValue<string>(propertyName.Equals(nameof(Width)) ? "GxWidth" : "GxHeight");
						return true;
					}
				case nameof(Theme):
					// Starts at null so that a grid column with no attribute returns false (no
					// default).
					value = null;
					if (this.Parent.GetType() == typeof(GridColumnsNode))
					{
						if (properties.GetPropertyValue<KBObjectReference>(nameof(Attribute)) != null)
						{
							// Bitmap attributes get Attribute_Image_Grid and others
							// Attribute_Grid. Filters, which are checked before attributes
							// sections, always get Attribute_Filter.
							if (this.GetAttribute().Type == eDBType.BITMAP)
							{
								value = new ClassType(this.FormDesignerPart.Model, "Attribute_Image_Grid");
							}
							else
							{
								value = new ClassType(this.FormDesignerPart.Model, "Attribute_Grid");
							}
						}
					}
					else if (this.IsInsideParentType<FiltersNode>())
					{
						value = new ClassType(this.FormDesignerPart.Model, "Attribute_Filter");
					}
					else
					{
						AttributesNode attributesNode = this.GetParent<AttributesNode>();
						// An attributes section under a grid or multiple selection uses the box
						// style. Any other placement falls back to Attribute_Trn.
						if (attributesNode != null && (attributesNode.Parent is BaseGridNode || attributesNode.Parent is MultipleSelectionNode))
							value = new ClassType(this.FormDesignerPart.Model, "Attribute_Box");
						else
							value = new ClassType(this.FormDesignerPart.Model, "Attribute_Trn");
					}
					return value != null;
				case nameof(AlternateText):
					value = null;
					// These keys are read in lowercase ("attribute", "description"). For a bitmap
					// attribute the default alternate text is the description. Otherwise the value
					// stays null and no default is reported.
					if (this.IsImageAttribute(properties.GetPropertyValue<KBObjectReference>("attribute"), this.FormDesignerPart.Model))
					{
						value = properties.GetPropertyValue<string>("description");
					}
					return value != null;
				case nameof(ShowInSmall):
					value = properties.GetPropertyValue<bool>(nameof(ShowInMedium));
					return true;
				case nameof(ShowInMedium):
					value = properties.GetPropertyValue<bool>(nameof(ShowInLarge));
					return true;
				case nameof(AutoResize):
					// Without an attribute, AutoResize defaults to true. Otherwise it copies the
					// attribute's own AutoResize setting.
					if (properties.GetPropertyValue<KBObjectReference>(nameof(Attribute)) == null)
					{
						value = true;
					}
					else
					{
						Jalnora.Genexus.Common.Objects.Attribute att = this.GetAttribute();
						value = att.GetPropertyValue<bool>("AutoResize");
					}
					return true;
				case nameof(ShowInExtraSmall):
					// Inside a grid with a base transaction, the column shows in extra-small
					// layouts only if the matching transaction attribute is a description
					// attribute. Otherwise only the parent's first child gets true. For example,
					// the first of three columns gets true and the other two false.
					BaseGridNode baseGrid = this.GetParentBaseGridNode();
					if (baseGrid != null && baseGrid.BaseTrn != null)
					{
						IEnumerable<TransactionAttribute> baseAttributes = (baseGrid.BaseTrn.GetKBObject(this.FormDesignerPart.Model) as Transaction).Structure.GetAttributes()
																								.Where(t => t.Name == this.Attribute.GetName(this.FormDesignerPart.Model));
						value = baseAttributes != null && baseAttributes.Count() > 0 && baseAttributes.First().IsDescriptionAttribute;
					}
					else
					{
						value = object.ReferenceEquals(((BaseDesignerNode)this.Parent).Children.Cast<BaseDesignerNode>().First(), this);
					}
					return true;
				case nameof(SelectedKey):
					// Starts false and becomes true only for an attribute listed in the grid's
					// GridAttributes whose name matches a root-level primary key attribute of the
					// grid's base transaction.
					value = false;
					BaseGridNode gridNode = this.GetParent<BaseGridNode>();
					if (gridNode != null && gridNode.GridAttributes.Contains(this) && gridNode.BaseTrn != null)
					{
						Transaction baseTrn = gridNode.BaseTrn.GetKBObject(this.FormDesignerPart.Model) as Transaction;
						if (baseTrn.Structure.Root.PrimaryKey.Find(trnAtt => trnAtt.Name == (this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Name) != null)
						{
							value = true;
						}
					}
					return true;
			}
			// Any property given a default-value resolver without a case above ends up here, with
			// the property name and node path in the message.
			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
		}

		// Classic always uses "Label". Otherwise the class depends on placement (filter,
		// grid/multiple-selection attributes section, or other), and "_Block" is appended when
		// DescriptionLayout is "Top". For example, a filter with Top layout gives
		// "TextBlock_FilterDesc_Block".
		private ClassType GetDescriptionThemeDefaultValue()
		{
			WebFormNode parentDesignerWebForm = this.FormDesignerPart.RootElement as WebFormNode;
			if (parentDesignerWebForm.WebFormGenerator == WebFormGenerators_Enum.Classic)
			{
				return new ClassType(this.FormDesignerPart.Model, "Label");
			}
			if (this.IsInsideParentType<FiltersNode>())
			{
				return new ClassType(this.FormDesignerPart.Model, $"TextBlock_FilterDesc{(DescriptionLayout == "Top" ? "_Block" : string.Empty)}");
			}
			AttributesNode attributesNode = this.GetParent<AttributesNode>();
			if (attributesNode != null && (attributesNode.Parent is BaseGridNode || attributesNode.Parent is MultipleSelectionNode))
				return new ClassType(this.FormDesignerPart.Model, $"TextBlock_BoxTitle{(DescriptionLayout == "Top" ? "_Block" : string.Empty)}");
			else 
				return new ClassType(this.FormDesignerPart.Model, $"TextBlock_TrnAttDesc{(DescriptionLayout == "Top" ? "_Block" : string.Empty)}");
    }

		// Walks up the parent chain and stops at the first BaseGridNode. It returns null when none
		// is found before the chain ends.
		private BaseGridNode GetParentBaseGridNode()
		{
			BaseDesignerNode parent = (BaseDesignerNode)this.Parent;
			while (parent != null)
			{
				if (parent is BaseGridNode)
					break;
				parent = (BaseDesignerNode)parent.Parent;
			}
			return (BaseGridNode)parent;
		}
		#endregion

		#region IIsInvisibleProperty
		// Decides which properties are shown in the editor for this node. Most form-only
		// properties are hidden for grid columns, while grid-only ones are hidden elsewhere.
		// Unhandled names throw.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case nameof(DescriptionTheme):
					// Without a description there is nothing to style, so its class is hidden
					// regardless of placement.
					if (String.IsNullOrEmpty(propertyBag.GetPropertyValue<string>(nameof(Description))))
					{
						return false;
					}
					return this.Parent.GetType() != typeof(GridColumnsNode);
				case nameof(LeftTextTheme):
					if (!this.Visible || String.IsNullOrEmpty(propertyBag.GetPropertyValue<string>(nameof(LeftText))))
					{
						return false;
					}
					return this.Parent.GetType() != typeof(GridColumnsNode);
				case nameof(RightTextTheme):
					if (!this.Visible || String.IsNullOrEmpty(propertyBag.GetPropertyValue<string>(nameof(RightText))))
					{
						return false;
					}
					return this.Parent.GetType() != typeof(GridColumnsNode);
				case nameof(NoSkip):
					return this.Parent.GetType() != typeof(GridColumnsNode);
				case nameof(LeftText):
				case nameof(RightText):
					if (!this.Visible)
					{
						return false;
					}
					return this.Parent.GetType() != typeof(GridColumnsNode);
				case nameof(Tooltip):
					// Tooltip reads Visible from the bag being edited rather than from the node.
					return propertyBag.GetPropertyValue<bool>(nameof(Visible));
				case nameof(Width):
				case nameof(Height):
					// Explicit sizes make sense only when auto-resize is off.
					return !propertyBag.GetPropertyValue<bool>(nameof(AutoResize));
				case nameof(ShowInExtraSmall):
				case nameof(ShowInSmall):
				case nameof(ShowInMedium):
				case nameof(ShowInLarge):
					// Responsive flags apply only to grid columns under the Classic generator. In
					// every other case they are hidden.
					if (!(this.Parent is GridColumnsNode))
					{
						return false;
					}
					return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Classic;
				case nameof(AllowRuntimeColumnSelection):
					if (!(this.Parent is GridColumnsNode))
					{
						return false;
					}
					// Assumes the grid columns node sits directly under a GridNode and mirrors
					// that grid's runtime-column-selection flag.
					return (((BaseDesignerNode)this.Parent).Parent as GridNode).AllowRuntimeColumnSelection;
				case nameof(SelectedByDefault):
					if (!(this.Parent is GridColumnsNode))
					{
						return false;
					}
					// SelectedByDefault needs both the grid and this column to allow runtime
					// column selection.
					if (!(((BaseDesignerNode)this.Parent).Parent as GridNode).AllowRuntimeColumnSelection)
					{
						return false;
					}
					return this.AllowRuntimeColumnSelection;
				case nameof(AlternateText):
					return this.IsImageAttribute(propertyBag.GetPropertyValue<KBObjectReference>("attribute"), this.FormDesignerPart.Model);
				case nameof(ConditionalCellClasses):
					return this.Parent is GridColumnsNode;
			}
			// Reached for any property given a visibility resolver that has no case above.
			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
		}

		#endregion

		// Returns true only when the reference resolves to an attribute of bitmap type. A null
		// reference or an unresolved object gives false.
		private bool IsImageAttribute(KBObjectReference kbObjectReference, KBModel model)
		{
			Jalnora.Genexus.Common.Objects.Attribute att = null;
			if (kbObjectReference != null)
			{
				att = kbObjectReference.GetKBObject(model) as Jalnora.Genexus.Common.Objects.Attribute;
			}
			if (att != null)
			{
				return (att.Type == eDBType.BITMAP);
			}
			return false;
		}

		public string GenerateWebDescription
		{
			get
			{
				// The text block is named "TextBlock_att_" plus the internal name, and a null
				// description theme becomes an empty class.
				return WebForm.TextBlock(string.Format("TextBlock_att_{0}", this.InternalName),
							(DescriptionTheme == null) ? string.Empty : DescriptionTheme.ToString(), Description);
			}
		}

		// Builds control properties for the standalone (non-grid) rendering. The ControlInfo child
		// adds its properties right after GxFormat, so it must not add keys that are added later,
		// because Dictionary.Add throws on duplicates.
		private Dictionary<string, object> GetPropertiesForAttributesSectionAttribute()
		{
			Dictionary<String, Object> properties = new Dictionary<string, Object>();

			properties.Add("GxFormat", Array.IndexOf(Enum.GetValues(typeof(Format_Enum)), Format));
			ControlInfoNode controlInfoNode = this.SelectSingleElement("ControlInfo") as ControlInfoNode;
			if (controlInfoNode != null)
			{
				controlInfoNode.GetControlInfoProperties(properties);
			}
			properties.Add("AutoResize", AutoResize);
			if (!string.IsNullOrEmpty(Tooltip))
			{
				properties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));
			}
			if (!string.IsNullOrEmpty(this.AlternateText))
			{
				properties.Add("alt", this.AlternateText);            
			}
			// Explicit sizes are emitted only when auto-resize is off and the value is non-empty.
			if(!this.AutoResize)
			{
				if (!string.IsNullOrEmpty(Width))
				{
					properties.Add("GxWidth", this.Width);            
				}
				if (!string.IsNullOrEmpty(Height))
				{
					properties.Add("GxHeight", this.Height);            
				}
			}

			return properties;
    }

    // Grid-column counterpart of the method above, using grid keys (ColAutoResize, ColWidth) but
    // plain "Height". It is also exposed through GetPropertiesForGridControl.
    private Dictionary<string, object> GetPropertiesForGridAttribute()
    {
      Dictionary<String, Object> properties = new Dictionary<string, Object>();

      properties.Add("ReturnOnClick", this.ReturnOnClick);
      // Clicking a column to return its value makes that column read-only.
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
      if (!string.IsNullOrEmpty(Tooltip))
      {
        properties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));
      }	
      if (!string.IsNullOrEmpty(this.AlternateText))
      {
      	properties.Add("alt", this.AlternateText);
      }
      if(!this.AutoResize)
      {
				if (!string.IsNullOrEmpty(Width))
				{
					properties.Add("ColWidth", this.Width);            
				}
				if (!string.IsNullOrEmpty(Height))
				{
					properties.Add("Height", this.Height);            
				}
      }
      // GxFormat is added last here, after ControlInfo properties, unlike in the standalone
      // builder.
      properties.Add("GxFormat", Array.IndexOf(Enum.GetValues(typeof(Format_Enum)), Format));
      return properties;
    }

		// Grid columns produce a single GridAttribute element whose ColumnClass comes from the
		// HTML column classes. The sort flag is set only when an order exists and server-side
		// header sorting is enabled. Outside grids the output is: optional left text, the
		// attribute, optional right text, in that order.
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			if (this.Parent is GridColumnsNode)
			{
				Dictionary<string, object> gridProperties = this.GetPropertiesForGridAttribute();
				gridProperties["ColumnClass"] = string.Join(" ", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetHTMLColumnClasses(this.OrderExistsForAttribute() && ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().GenerateColumnHeaderSortingInServer));
				sb.Append(WebForm.GridAttribute(this.Attribute.GetName(this.FormDesignerPart.Model), (this.Theme == null) ? string.Empty : this.Theme.ToString(), this.Description, this.Visible, null, gridProperties));
				return sb.ToString();
			}

			string trn = this.Attribute.GetName(this.FormDesignerPart.Model);
			Dictionary<string, object> properties = this.GetPropertiesForAttributesSectionAttribute();

			if (!string.IsNullOrEmpty(LeftText))
			{
				sb.Append(WebForm.TextBlock(string.Format("{0}_att_LeftText", this.InternalName),
							(LeftTextTheme == null) ? string.Empty : LeftTextTheme.ToString(), LeftText));
			}

			sb.Append(WebForm.Attribute(trn, (this.Theme == null) ? string.Empty : this.Theme.ToString(), null, properties));

			if (!string.IsNullOrEmpty(this.RightText))
			{
				sb.Append(WebForm.TextBlock(string.Format("{0}_att_RightText", this.InternalName),
							(RightTextTheme == null) ? string.Empty : RightTextTheme.ToString(), RightText));
			}

			return sb.ToString();
		}

		// Abstract (responsive) layout uses the same grid-versus-section split as GetWebForm.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			if (this.Parent is GridColumnsNode)
				return this.GetResponsiveWebFormGrid();
			return this.GetResponsiveWebFormAttributesSection();
		}
		private string GetResponsiveWebFormAttributesSection()
		{
			Dictionary<String, Object> properties = GetPropertiesForAttributesSectionAttribute();
			this.AppendAbstractSpecificProperties(properties);
			return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Attribute(this.Attribute.GetName(this.FormDesignerPart.Model),
				(this.Theme == null) ? string.Empty : this.Theme.ToString(), this.Description, null, properties);
		}

		// Sets labelPosition to "None" when there is no description, or when WebFormHelper decides
		// the description is generated as a separate control. Otherwise the key is left unset.
		private void AppendAbstractSpecificProperties(Dictionary<string, object> properties)
		{
      bool hasDescription = !String.IsNullOrEmpty(this.Description);
      bool shouldGenerateSeparateDescription = WebFormHelper.ShouldGenerateSeparateDescription(this);
      if (!hasDescription || shouldGenerateSeparateDescription)
      {
        properties["labelPosition"] = "None";
      }
		}

		private string GetResponsiveWebFormGrid()
		{
			Dictionary<String, Object> properties = this.GetPropertiesForGridAttribute();
			// Responsive column classes combine the sort flag with the four ShowIn flags.
			// ColVisible is set from Visible so that the column itself carries visibility.
			properties["ColumnClass"] = String.Join(" ", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClasses(this.OrderExistsForAttribute() && ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().GenerateColumnHeaderSortingInServer, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge).ToArray());
			properties["ColVisible"] = Visible;
			return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SimpleGridAttribute(this.Attribute.GetName(this.FormDesignerPart.Model),
						(this.Theme == null) ? string.Empty : this.Theme.ToString(), this.Description, null, properties);
		}

		// Requires a GridNode ancestor. It returns false when the grid does not generate the
		// order-by control, and otherwise true if any SimpleOrderNode under the grid's OrdersNode
		// refers to the same attribute by EntityKey.
		private bool OrderExistsForAttribute()
    {
      GridNode gridNode = this.GetParent<GridNode>();
      if (!gridNode.ShouldGenerateOrderByUserControl()) 
        return false;
      return gridNode.GetChildByType<OrdersNode>().GetChildrenByType<SimpleOrderNode>()
        .Any(so => so.Attribute.EntityKey == this.Attribute.EntityKey);
    }

		#region IVariablesGenerator
		// Yields up to four variables. Each FormVariable id matches a VariableDef on the class.
		// Key, row-selection and summary variables are based on this attribute, while the
		// visibility variable is Boolean.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varParts)
		{
			if (this.SelectedKey && this.NeedShowGridKey)
			{
				Variable variable = new Variable(varParts);
				variable.AttributeBasedOn = this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
				yield return new FormVariable(variable, "GridKey");
			}

			// The visibility variable is needed only for visible columns of a grid that allows
			// runtime column selection and generates grid settings.
			if (this.Visible && this.NeedsIsVisibleVariable())
			{
				Variable variable = new Variable(varParts);
				variable.Type = eDBType.BOOLEAN;
				yield return new FormVariable(variable, "IsVisibleVariable");
			}

			if (this.GenerateRowSelectionVariable)
      {
        Variable variable = new Variable(varParts);
        variable.AttributeBasedOn = this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
        yield return new FormVariable(variable, "RowSelectionVariable");
      }

			// The summary variable is produced only when the enclosing base grid lists this item
			// in its selection summary.
			BaseGridNode baseGrid = this.GetParent<BaseGridNode>();

			if (baseGrid != null && baseGrid.ContainsGridItemInSummary(this))
			{
				Variable variable = new Variable(varParts);
				variable.AttributeBasedOn = this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
				yield return new FormVariable(variable, "SelectionSummaryVariable");
			}
		}
		#endregion
		#region IGridForAttribute methods

		// True only when this node is one of the enclosing base grid's attributes and that grid
		// needs a grid key.
		internal bool NeedShowGridKey
		{
			get
			{
				BaseGridNode baseGridNode = this.GetParent<BaseGridNode>();
				bool isGridAttribute = baseGridNode != null && baseGridNode.GridAttributes.Contains(this);
				return baseGridNode != null && isGridAttribute && baseGridNode.NeedGenerateGridKey;
			}
		}

		string IGridItem.InternalName
		{
			get { return this.InternalName; }
		}

		// Uses the nearest AttributesNode ancestor's layout, then a FiltersNode's, and defaults to
		// "Left". GetDescriptionThemeDefaultValue compares it with "Top".
		public string DescriptionLayout
		{
			get
			{
        IDescriptionsLayout attributeParent = Jalnora.SELDAZO.ObjectDesigner.Helpers.CommonHelpers.GetParentType<AttributesNode>(this);
				if (attributeParent == null)
				{
          attributeParent = Jalnora.SELDAZO.ObjectDesigner.Helpers.CommonHelpers.GetParentType<FiltersNode>(this);
				}
				return (attributeParent != null) ? attributeParent.DescriptionsLayout : "Left";
			}
		}

		// The name is resolved from the "GridKey" VariableDef id, whose template is
		// GridKey_{InternalName}.
		public string GridKeyVariableName
		{
			get { return this.GetVariableNameFromId("GridKey"); }
		}


		public string GridRowSelectionVariableName
		{
			get { return this.GetVariableNameFromId( "RowSelectionVariable"); }
		}


    public string SelectionSummaryVariableName
		{
			get { return this.GetVariableNameFromId("SelectionSummaryVariable"); }
		}

		public Dictionary<string, object> GetPropertiesForGridControl()
		{
			return this.GetPropertiesForGridAttribute();
		}

		// True only when an enclosing MultipleSelectionNode has a child BaseGridNode that lists
		// this node among its grid attributes. InternalValidateData turns this into an error.
		private bool IsMultirowGridData
		{
			get
			{
				MultipleSelectionNode multipleSelection = Jalnora.SELDAZO.ObjectDesigner.Helpers.CommonHelpers.GetParentType<MultipleSelectionNode>(this);
				if (multipleSelection == null)
					return false;
				BaseGridNode baseGridNode = multipleSelection.GetChildByType<BaseGridNode>();
				return baseGridNode != null && baseGridNode.GridAttributes.Contains(this);
			}
		}

		// Checks run in order: the data type supports selection, a base grid encloses the node,
		// the node is one of its attributes, and the grid uses the new row selection. The final
		// answer is whether the grid has multirow selection. The out values are not used.
		public bool GenerateRowSelectionVariable
		{
			get
			{
				bool isServerVersion;
				bool generateModalMultirow;
				bool generateInGrid;
				if(EDBTypeHelper.IsSelectionUnsupportedDataType(this.Attribute, this.FormDesignerPart.Model))
					return false;

        BaseGridNode gridNode = this.GetParent<BaseGridNode>();
        if (gridNode == null)
				  return false;
        if(!gridNode.GridAttributes.Contains(this))
          return false;
        if (!gridNode.ShouldGenerateNewRowSelection())
          return false;

				return gridNode.HasMultirrow(out isServerVersion, out generateModalMultirow, out generateInGrid);
			}
		}

    private bool NeedsIsVisibleVariable()
    {
      GridNode gridNode = this.GetParent<GridNode>();
      return gridNode != null && gridNode.AllowRuntimeColumnSelection && gridNode.ShouldGenerateGridSettings();
    }

		public bool IsSelectedKey()
		{
			return this.SelectedKey;
		}

		// Writes an assignment such as "Name.ColumnHeaderClass = ThemeClass:A + !" " +
		// ThemeClass:B" for classes A and B. Classic uses responsive classes with the order flag
		// alone. Other generators also require server-side header sorting for the sort class.
		internal void AppendColumnHeaderInitialization(StringBuilder sb)
		{
			string gridAtttName = this.Attribute.GetName(this.FormDesignerPart.Model);

			List<string> columnClasses;
			if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Classic)
			{
				columnClasses = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClasses(
					this.OrderExistsForAttribute(),
					this.ShowInExtraSmall,
					this.ShowInSmall,
					this.ShowInMedium,
					this.ShowInLarge
				);
			}
			else
			{
				bool generateSortingInServer = this.OrderExistsForAttribute() && ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().GenerateColumnHeaderSortingInServer;
				columnClasses = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetHTMLColumnClasses(generateSortingInServer);
			}
			string columnClass = String.Join(" + !\" \" + ", columnClasses.Select(s => "ThemeClass:" + s).ToArray());
			sb.AppendLine(gridAtttName + ".ColumnHeaderClass = " + columnClass);
		}

		// With no conditional classes, writes one ColumnClass assignment that includes rowClass
		// when given. Otherwise writes a Do Case block. Each Case assigns the column classes plus
		// that condition's class (without rowClass), and Otherwise assigns the column classes plus
		// rowClass.
		public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
		{
			string className = this.Attribute.GetName(this.FormDesignerPart.Model);

			List<string> columnClasses;
			if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Classic)
			{
				columnClasses = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClasses(
					this.OrderExistsForAttribute(),
					this.ShowInExtraSmall,
					this.ShowInSmall,
					this.ShowInMedium,
					this.ShowInLarge
				);
			}
			else
			{
				bool generateSortingInServer = this.OrderExistsForAttribute() && ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().GenerateColumnHeaderSortingInServer;
				columnClasses = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetHTMLColumnClasses(generateSortingInServer);
			}

			if (this.ConditionalCellClasses == null || Jalnora.Common.Collections.Enumerable.IsEmpty(this.ConditionalCellClasses.ConditionalClasses))
			{
				if (!string.IsNullOrEmpty(rowClass))
				{
					columnClasses.Add(rowClass);
				}
				string classExpression = String.Join(" + !\" \" + ", columnClasses.Select(s => "ThemeClass:" + s).ToArray());
				sb.AppendLine(className + ".ColumnClass = " + classExpression);
				return;
			}

			// Built before rowClass is added, so Case branches never include the row class. Adding
			// rowClass earlier would change every conditional branch.
			string classExpressionCase = String.Join(" + !\" \" + ", columnClasses.Select(s => "ThemeClass:" + s).ToArray());
			sb.AppendLine("Do Case");
			foreach (ConditionalThemeClass conditionalClass in this.ConditionalCellClasses.ConditionalClasses)
			{
				string caseCondition = string.Concat("Case ", conditionalClass.Condition);
				sb.AppendLine(caseCondition);
				string conditionText = string.Concat(new string[] { className, ".ColumnClass = ", classExpressionCase, " + !\" \" + ThemeClass:", conditionalClass.ClassName });
				sb.AppendLine(conditionText);
			}
			sb.AppendLine("Otherwise");
			if (!string.IsNullOrEmpty(rowClass))
			{
				columnClasses.Add(rowClass);
			}
			string classExpressionOtherwise = String.Join(" + !\" \" + ", columnClasses.Select(s => "ThemeClass:" + s).ToArray());
			sb.AppendLine(className + ".ColumnClass = " + classExpressionOtherwise);
			sb.AppendLine("EndCase");
		}

		// Under the Abstract generator the attribute control itself is hidden. Otherwise
		// WebFormHelper decides between hiding the attribute and hiding its table container.
		private void HideAttribute(StringBuilder sb)
		{
			if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Abstract)
			{
				sb.AppendLine(this.Attribute.GetName(this.FormDesignerPart.Model) + ".Visible = False");
				return;
			}
			if (WebFormHelper.ShouldHideItem(this))
			{
				sb.AppendLine(this.Attribute.GetName(this.FormDesignerPart.Model) + ".Visible = False");
			}
			else
			{
				sb.AppendLine(GetTableContainerControlName() + ".Visible = False");
			}
		}
		#endregion

		#region Generation
		// Hides invisible attributes at initialisation, except grid columns and attributes inside
		// a free-style grid. AppendFreeStyleRefreshCode hides an invisible attribute whenever it
		// is called.
		public void AppendInitializationCode(StringBuilder sb)
		{
			if (((this.Parent is GridColumnsNode) == false) && (this.IsInsideParentType<FreeStyleGridNode>() == false) && (!this.Visible))
			{
				this.HideAttribute(sb);
			}
		}

		public void AppendFreeStyleRefreshCode(StringBuilder sb)
		{
			if (!this.Visible)
			{
				this.HideAttribute(sb);
			}
		}
		#endregion

		#region IGridItem Members

		public eDBType DataType
		{
			// Resolves the attribute each time it is read. No null handling for an unresolved
			// reference.
			get { return (this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Type; }
		}

		#endregion

		#region IGridColumn Members

		public ITypedObject TypeInfo
		{
			get { return this.GetAttribute(); }
		}

		// The attribute's name is used as the column's value expression and, through
		// EffectiveVarAttName, as its variable/attribute name.
		public string ValueExpression
		{
			get { return (this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Name; }
		}

		#endregion

		#region ISimpleControl Members

		public string EffectiveVarAttName
		{
			get { return this.ValueExpression; }
		}

		// Always false for attribute nodes.
		public bool Required
		{
			get { return false; }
		}

		#endregion

		// True when the current description class name differs from the computed default. For
		// example, a custom class "MyDesc" against a default "TextBlock_TrnAttDesc" gives true.
		public bool ForceGenerateSeparateDescription
		{
			get
			{
				return this.DescriptionTheme.ToString() != this.GetDescriptionThemeDefaultValue().ToString();
			}
		}

		// Always reports true.
		public bool IsVariableControl
		{
			get
			{
				return true;
			}
		}
		// Attribute nodes provide no contextual help text: an empty string is returned.
		public string GetContextualHelpValue()
		{
			return String.Empty;
		}


    #region ContextualHelp
		// No contextual help image control exists for attribute nodes, so null is returned.
		public string GetContextualHelpImageControlName()
		{
			return null;
		}
    #endregion
    public string GetDescriptionTheme()
		{
			return (this.DescriptionTheme == null) ? string.Empty : this.DescriptionTheme.ToString();
		}
		// Resolves the "TableContainer" ControlDef id. HideAttribute hides this container instead
		// of the attribute when the item is not hidden directly.
		public string GetTableContainerControlName()
		{
			return base.GetControlNameFromId("TableContainer");
		}
    public string GetLabelControlName()
    {
      return base.GetControlNameFromId("Label");
    }
    public string GetLeftTextControlName()
		{
			return base.GetControlNameFromId("LeftText");
		}
		public string GetRightTextControlName()
		{
			return base.GetControlNameFromId("RightText");
		}
		public string GetLeftTextTheme()
		{
			return (this.LeftTextTheme == null) ? string.Empty : this.LeftTextTheme.ToString();
		}
		public string GetRightTextTheme()
		{
			return (this.RightTextTheme == null) ? string.Empty : this.RightTextTheme.ToString();
		}

		// Splits the comma-separated setting and trims each entry. For example, "A, B" gives ["A",
		// "B"], and an empty setting gives one empty entry.
		public string[] GetAvailableClasses()
		{
			return ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().AvailableConditionalClasses.Split(new char[] { ',' }).Select(s => s.Trim()).ToArray();
		}
    #region ContextHelp

    // Grid columns and standalone attributes return different help page ids.
    public override int GetHelpPageId()
    {
      if (this.Parent is GridColumnsNode)
      {
        return 20007;
      }
      else
      {
        return 19988;
      }
    }
    #endregion
  }
}
