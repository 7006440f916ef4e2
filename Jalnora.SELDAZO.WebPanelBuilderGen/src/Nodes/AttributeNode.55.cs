/*
 * Binds one form element to an attribute from the model and manages its design-time properties,
 * their defaults and visibility, and the markup and event code it produces. Where the node sits
 * decides much of its behaviour: directly under a GridColumnsNode it acts as a grid column,
 * otherwise as a standalone attribute with optional left and right text. GetDefaultValue and
 * IsVisibleProperty are looked up by property name and throw for names they do not handle.
 * GetWebForm and GetAbstractWebForm both build their output from one of two property-dictionary
 * builders. GetVariables and the Append methods supply variables and code lines for the enclosing
 * grid or form.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Language;
using Artech.Common.Helpers.Structure;
using Artech.Common.Location;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Properties;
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

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The VariableDef and ControlDef entries declare ids with name templates built on the node's
	// internal name, such as S_{InternalName} for "RowSelectionVariable". Members such as
	// GridKeyVariableName and GetTableContainerControlName look up the resulting names by these id
	// strings, so renaming an id here breaks those lookups.
	[NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameReadonly = true, CaptionProperties = "Attribute", ImageProperties = "NoSkip: Visible:Required")]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Private, "S_{InternalName}", true)]
	[VariableDef("AggregationVariable", VariableVisibilityType_Enum.Private, "Aggregation_{InternalName}", true)]
	[VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.Private, "IsVisible_{InternalName}", true)]
	[IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(LanviRa.Resources.Icons))]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Private, "SelectionSummary_{InternalName}", true)]
	[VariableDef("GridKey", VariableVisibilityType_Enum.Private, "GridKey_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.Native, ControlVisibilityType_Enum.Private, "Table_Container_{InternalName}", true)]
	[ControlDef("Label", ControlType_Enum.Native, ControlVisibilityType_Enum.Private, "TextBlock_var_{InternalName}", true)]
	[ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.Native, ControlVisibilityType_Enum.Private, "RunTimeSelection_TextBlock_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.Native, ControlVisibilityType_Enum.Private, "{InternalName}_var_LeftText", true)]
	[ControlDef("RightText", ControlType_Enum.Native, ControlVisibilityType_Enum.Private, "{InternalName}_var_RightText", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Native, ControlVisibilityType_Enum.Private, "TextBlock_var_Required_{InternalName}", true)]
	public partial class AttributeNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem,
		IGetAvailableConditionalColumnClasses, IGetCommands, IDataItem
	{
		// Only a change to "Attribute" matters here. The chosen attribute's name becomes the
		// candidate internal name, and the designer part then assigns the real one. Because the
		// declared variable and control names derive from the internal name, they follow the
		// chosen attribute.
		public void PropertyValueChangedHandler(object sender, PropertyValueChangedArgs e)
		{
			if (e.Name == "Attribute")
			{
				string attributeName = (string)Attribute.GetName(FormDesignerPart.Model);
				CandidateInternalName = attributeName;
				FormDesignerPart.SetNewInternalName(this);
			}
		}

		public override string ImageName
		{
			get 
			{
				// NoSkip is passed as false for grid columns because IsVisibleProperty hides
				// NoSkip there, so a stale value must not change the icon.
				if (this.Parent is GridColumnsNode)
				{
					return IconHelper.GetIconNameFromProperties(true, this.Visible, false, false);
				}
				else
				{
					return IconHelper.GetIconNameFromProperties(true, this.Visible, this.NoSkip, false);
				}
			}
		}

		public override string InternalCaption
		{
			get
			{
				// Until an attribute is chosen, the caption falls back to the base node's caption.
				if (Attribute == null)
					return base.InternalCaption;
				else
					return (string)Attribute.GetName(FormDesignerPart.Model);
			}
		}

		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			// Commands are offered only when the node is somewhere inside a BaseGridNode. Each
			// command is withheld when what it would add already exists for this attribute.
			if(this.IsInsideParentType<BaseGridNode>())
			{
				// ShouldGenerateOrderOnColumnTitle is true only when a SimpleOrderNode for this
				// attribute already exists and the grid orders through its user control, so the
				// add-order command would be redundant.
				if (!ShouldGenerateOrderOnColumnTitle())
				{
					yield return new AddOrderFromAttributeCommand();
				}

				if (!this.FilterExistsForAttribute())
					yield return new AddFilterFromAttributeCommand();
			}
		}

		public Jalnora.Genexus.Common.Objects.Attribute GetAttribute()
		{
			// Resolves the reference against the model. The result is null when the referenced
			// object is not an attribute.
			return this.Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
		}

		// The reference is declared required and cannot be None. Many members below dereference it
		// without a null check.
		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
		public KBObjectReference Attribute
		{
			get
			{
				return this.GetPropertyValue<KBObjectReference>("Attribute");
			}
			set
			{
				this.SetPropertyValue("Attribute", value);
			}
		}

		// Properties marked with BaseDesignerNodeDefaultValueResolver get their defaults from
		// GetDefaultValue. Those marked with BaseDesignerNodeVisibleResolver get their visibility
		// from IsVisibleProperty. The resolver argument names what the result depends on; for
		// example, Tooltip depends on Visible.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("Attribute")]
		public string Description
		{
			get
			{
				return this.GetPropertyValue<string>("Description");
			}
			set
			{
				this.SetPropertyValue("Description", value);
			}
		}

		[NodePropertyDefinition]
		[Category("Form")]
		[DefaultValue(true)]
		public bool Visible
		{
			get
			{
				return this.GetPropertyValue<bool>("Visible");
			}
			set
			{
				this.SetPropertyValue("Visible", value);
			}
		}

		[NodePropertyDefinition]
		[Category("Form")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool NoSkip
		{
			get
			{
				return this.GetPropertyValue<bool>("NoSkip");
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
				return this.GetPropertyValue<string>("Tooltip");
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
				return this.GetPropertyValue<string>("LeftText");
			}
			set
			{
				this.SetPropertyValue("LeftText", value);
			}
		}

		[NodePropertyDefinition]
		[Category("Form")]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Visible")]
		public string RightText
		{
			get
			{
				return this.GetPropertyValue<string>("RightText");
			}
			set
			{
				this.SetPropertyValue("RightText", value);
			}
		}

		// Written to the generated form as GxFormat, using the value's position among the
		// Enum.GetValues results rather than its numeric value.
		[NodePropertyDefinition]
		[Category("Form")]
		public Format_Enum Format
		{
			get
			{
				return this.GetPropertyValue<Format_Enum>("Format");
			}
			set
			{
				this.SetPropertyValue("Format", value);
			}
		}

		// Visible and defaulted only when the attribute is an image (BITMAP); the default then
		// copies the description.
		[NodePropertyDefinition]
		[Category("Form")]
		[BaseDesignerNodeVisibleResolver("Attribute")]
		[BaseDesignerNodeDefaultValueResolver("Attribute")]
		public string AlternateText
		{
			get
			{
				return this.GetPropertyValue<string>("AlternateText");
			}
			set
			{
				this.SetPropertyValue("AlternateText", value);
			}
		}

		// Shown only for grid columns. Its conditions feed the Do Case block written by
		// AppendConditionalCellClassCode.
		[NodePropertyDefinition]
		[Category("Form")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ConditionalThemeClasses ConditionalCellClasses
		{
			get
			{
				return this.GetPropertyValue<ConditionalThemeClasses>("ConditionalCellClasses");
			}

			set
			{
				this.SetPropertyValue("ConditionalCellClasses", value);
			}
		}

		// The stored value has effect only through GetEffectiveIncludeAggregation, which ignores
		// it unless this is a numeric grid column.
		[NodePropertyDefinition]
		[Category("Form")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public IncludeAggregation_Enum IncludeAggregation
		{
			get
			{
				return this.GetPropertyValue<IncludeAggregation_Enum>("IncludeAggregation");
			}
			set
			{
				this.SetPropertyValue("IncludeAggregation", value);
			}
		}

		[NodePropertyDefinition]
		[Category("Behaviour")]
		[DefaultValue(false)]
		public bool ReturnOnClick
		{
			get
			{
				return this.GetPropertyValue<bool>("ReturnOnClick");
			}
			set
			{
				this.SetPropertyValue("ReturnOnClick", value);
			}
		}

		[NodePropertyDefinition]
		[Category("Behaviour")]
		[BaseDesignerNodeDefaultValueResolver("")]
		[Description("Include In Selection Key")]
		public bool SelectedKey
		{
			get
			{
				return this.GetPropertyValue<bool>("SelectedKey");
			}
			set
			{
				this.SetPropertyValue("SelectedKey", value);
			}
		}

		[NodePropertyDefinition]
		[Category("Behaviour")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue(true)]
		public bool AllowRuntimeColumnSelection
		{
			get
			{
				return this.GetPropertyValue<bool>("AllowRuntimeColumnSelection");
			}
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
			get
			{
				return this.GetPropertyValue<bool>("SelectedByDefault");
			}
			set
			{
				this.SetPropertyValue("SelectedByDefault", value);
			}
		}

		[NodePropertyDefinition]
		[Category("Behaviour")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue(true)]
		public bool UseInExport
		{
			get
			{
				return this.GetPropertyValue<bool>("UseInExport");
			}
			set
			{
				this.SetPropertyValue("UseInExport", value);
			}
		}

		[NodePropertyDefinition]
		[Category("Appearance")]
		[BaseClassType(BaseClassTypesEnum.Grid)]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Description("Class")]
		public ClassType Theme
		{
			get
			{
				// Read through GetClassType rather than GetPropertyValue. The default depends on
				// placement: grid column, filter, box or transaction section.
				return (ClassType)GetClassType(this, "Theme");
			}
			set
			{
				this.SetPropertyValue("Theme", value);
			}
		}

		[NodePropertyDefinition]
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Description")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseClassType(BaseClassTypesEnum.Label)]
		[Description("Description Class")]
		public ClassType DescriptionTheme
		{
			get
			{
				return (ClassType)GetClassType(this, "DescriptionTheme");
			}
			set
			{
				this.SetPropertyValue("DescriptionTheme", value);
			}
		}

		// Shown only when the attribute is a BLOB, and emitted only in that case as
		// PROP_BLOB_DISPLAY.
		[NodePropertyDefinition]
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Attribute")]
		[DefaultValue((ATT.Display_Enum)1)]
		public ATT.Display_Enum Display
		{
			get
			{
				return this.GetPropertyValue<ATT.Display_Enum>("Display");
			}
			set
			{
				this.SetPropertyValue("Display", value);
			}
		}


		[NodePropertyDefinition]
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("LeftText")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Description("Left Text Class")]
		[BaseClassType(BaseClassTypesEnum.Label)]
		public ClassType LeftTextTheme
		{
			get
			{
				ClassType leftTextTheme = (ClassType)GetClassType(this, "LeftTextTheme");
				// An unset class becomes an empty-named ClassType, so this getter does not return
				// null.
				if (leftTextTheme == null)
				{
					return new ClassType(this.FormDesignerPart.Model, "");
				}
				return leftTextTheme;
			}
			set
			{
				this.SetPropertyValue("LeftTextTheme", value);
			}
		}

		[NodePropertyDefinition]
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("RightText")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Description("Right Text Class")]
		[BaseClassType(BaseClassTypesEnum.Label)]
		public ClassType RightTextTheme
		{
			get
			{
				ClassType rightTextTheme = (ClassType)GetClassType(this, "RightTextTheme");
				// Same empty-ClassType fallback as LeftTextTheme.
				if (rightTextTheme == null)
				{
					return new ClassType(this.FormDesignerPart.Model, "");
				}
				return rightTextTheme;
			}
			set
			{
				this.SetPropertyValue("RightTextTheme", value);
			}

		}
		// When true, Width and Height are hidden and are not written into the generated
		// properties.
		[NodePropertyDefinition]
		[Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("Attribute")]
		public bool AutoResize
		{
			get
			{
				return this.GetPropertyValue<bool>("AutoResize");
			}
			set
			{
				this.SetPropertyValue("AutoResize", value);
			}
		}

		// The default comes from the attribute's own GxWidth or GxHeight, except in grid columns
		// where it is empty.
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("AutoResize")]
		[BaseDesignerNodeDefaultValueResolver("BasedOn")]
		public string Width
		{
			get
			{
				return this.GetPropertyValue<string>("Width");
			}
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
			get
			{
				return this.GetPropertyValue<string>("Height");
			}
			set
			{
				this.SetPropertyValue("Height", value);
			}
		}

		// The defaults cascade downward: ShowInLarge defaults to true, Medium defaults to Large,
		// and Small defaults to Medium. For example, setting Large to false makes Medium and Small
		// default to false unless they are set explicitly. ExtraSmall is computed independently.
		[NodePropertyDefinition]
		[Category("Responsive Design")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public bool ShowInExtraSmall
		{
			get
			{
				return this.GetPropertyValue<bool>("ShowInExtraSmall");
			}
			set
			{
				this.SetPropertyValue("ShowInExtraSmall", value);
			}
		}

		[NodePropertyDefinition]
		[Category("Responsive Design")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("ShowInMedium")]
		public bool ShowInSmall
		{
			get
			{
				return this.GetPropertyValue<bool>("ShowInSmall");
			}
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
			get
			{
				return this.GetPropertyValue<bool>("ShowInMedium");
			}
			set
			{
				this.SetPropertyValue("ShowInMedium", value);
			}
		}
		[NodePropertyDefinition]
		[Category("Responsive Design")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue(true)]
		public bool ShowInLarge
		{
			get
			{
				return this.GetPropertyValue<bool>("ShowInLarge");
			}
			set
			{
				this.SetPropertyValue("ShowInLarge", value);
			}
		}

		// Fails with an error when IsMultirowGridData holds, that is, when this attribute is a
		// data column of the grid directly under an enclosing MultipleSelectionNode.
		protected override bool InternalValidateData(OutputMessages output)
		{
				if (IsMultirowGridData)
				{
					output.Add(new OutputError(LanviRa.Resources.Messages.MultirowGridsCannotHaveAttributes, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
					return false;
				}
				return true;
		}

		// Returns true with a value when a default exists. "Theme" and "AlternateText" can return
		// false with a null value. Any other unlisted name throws WebPanelDesignerException, so
		// adding a property with a default resolver needs a case here.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "Height":
				case "Width":
				{
					// Outside grid columns the size copies the attribute's GxWidth or GxHeight.
					// Without an attribute, or inside a grid column, it is the empty string.
					if (properties.GetPropertyValue<KBObjectReference>("Attribute") != null)
					{
						Jalnora.Genexus.Common.Objects.Attribute att = this.GetAttribute();
						if (att != null && !(this.Parent is GridColumnsNode))
							value = att.GetPropertyValue<string>(propertyName.Equals("Width") ? "GxWidth" : "GxHeight");
						else
							value = "";
					}
					else
						value = "";
					return true;
				}
				case "DescriptionTheme":
				{
					value = GetDescriptionThemeDefaultValue();
					return true;
				}
				case "Theme":
				{
					value = null;
					// Compares the exact parent type, so only a GridColumnsNode itself takes this
					// branch. A grid column with no attribute leaves the value null, so the method
					// returns false.
					if (this.Parent.GetType() == typeof(GridColumnsNode))
					{
						if (properties.GetPropertyValue<KBObjectReference>("Attribute") != null)
						{
							if (this.GetAttribute().Type != eDBType.BITMAP)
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
						// A section owned by a grid or a multiple selection gets Attribute_Box;
						// any other placement gets Attribute_Trn.
						AttributesNode attsNode = this.GetParent<AttributesNode>();
						if (attsNode != null && (attsNode.Parent is BaseGridNode || attsNode.Parent is MultipleSelectionNode))
							value = new ClassType(this.FormDesignerPart.Model, "Attribute_Box");
						else
							value = new ClassType(this.FormDesignerPart.Model, "Attribute_Trn");
					}
					return value != null;
				}
				case "Description":
				{
					if (properties.GetPropertyValue<KBObjectReference>("Attribute") != null)
					{
						Jalnora.Genexus.Common.Objects.Attribute att = this.GetAttribute();
						// The last argument is true outside grid columns. Without an attribute,
						// the default is the singular form of the internal name.
						value = DescriptionHelper.GetSingleAttributeDescription(this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>(), att, this.Parent.GetType() != typeof(GridColumnsNode));
					}
					else
						value = Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
					return true;
				}
				case "LeftTextTheme":
				{
					WebFormNode webFormNode = (WebFormNode)this.FormDesignerPart.RootElement;
					// The abstract generator uses SideLabel for both side texts; the other
					// generator uses TextBlock_LeftText or TextBlock_RightText.
					if (webFormNode.WebFormGenerator == WebFormGenerators_Enum.Abstract)
						value = new ClassType(this.FormDesignerPart.Model, "SideLabel");
					else
						value = new ClassType(this.FormDesignerPart.Model, "TextBlock_LeftText");
					return true;
				}
				case "RightTextTheme":
				{
					WebFormNode webFormNode = (WebFormNode)this.FormDesignerPart.RootElement;
					if (webFormNode.WebFormGenerator == WebFormGenerators_Enum.Abstract)
						value = new ClassType(this.FormDesignerPart.Model, "SideLabel");
					else
						value = new ClassType(this.FormDesignerPart.Model, "TextBlock_RightText");
					return true;
				}
				case "ShowInMedium":
				{
					value = properties.GetPropertyValue<bool>("ShowInLarge");
					return true;
				}
				case "ShowInSmall":
				{
					value = properties.GetPropertyValue<bool>("ShowInMedium");
					return true;
				}
				case "AutoResize":
				{
					if (properties.GetPropertyValue<KBObjectReference>("Attribute") != null)
						value = this.GetAttribute().GetPropertyValue<bool>("AutoResize");
					else
						value = true;
					return true;
				}
				case "ShowInExtraSmall":
				{
					// With a grid and base transaction, the column shows on extra-small screens
					// only if the same-named transaction attribute is a description attribute.
					// Otherwise only the parent's first child shows; for example, of three columns
					// only the first defaults to true.
					BaseGridNode baseGridNode = this.GetParentBaseGridNode();
					if (baseGridNode != null && baseGridNode.BaseTrn != null)
					{
						IEnumerable<Jalnora.Genexus.Common.Parts.TransactionAttribute> trnAttributes = (baseGridNode.BaseTrn.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Transaction).Structure.GetAttributes().Where(tAtt => tAtt.Name == (string)this.Attribute.GetName(this.FormDesignerPart.Model));
						value = trnAttributes != null && trnAttributes.Count() > 0 && trnAttributes.First().IsDescriptionAttribute;
					}
					else
					{
						value = ((BaseDesignerNode)this.Parent).Children.Cast<BaseDesignerNode>().First() == this;
					}
					return true;
				}
				case "AlternateText":
				{
					value = null;
					// Only image attributes receive a default alternate text (their description).
					// For other types the method returns false.
					if (this.IsImageAttribute(properties.GetPropertyValue<KBObjectReference>("attribute"), this.FormDesignerPart.Model))
						value = properties.GetPropertyValue<string>("description");
					return value != null;
				}
				case "SelectedKey":
				{
					// The result starts as false. It becomes true when this node is a grid data
					// attribute whose name appears in the PrimaryKey of the base transaction's
					// root level.
					value = false;
					BaseGridNode gridNode = this.GetParent<BaseGridNode>();
					if (gridNode != null && gridNode.GridAttributes.Contains(this) && gridNode.BaseTrn != null)
					{
						Jalnora.Genexus.Common.Objects.Transaction trn = gridNode.BaseTrn.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Transaction;
						if (((Jalnora.Genexus.Common.Parts.TransactionLevel)trn.Structure.Root).PrimaryKey.Find(trnAtt => trnAtt.Name == this.GetAttribute().Name) != null)
							value = true;
					}
					return true;
				}
			}
		    throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
		}

		// The abstract generator always gets "Label". Otherwise the class depends on placement,
		// with "_Block" appended when DescriptionLayout is "Top". For example, a filter with
		// layout "Top" gets TextBlock_FilterDesc_Block and one with layout "Left" gets
		// TextBlock_FilterDesc. ForceGenerateSeparateDescription compares against this value.
		private ClassType GetDescriptionThemeDefaultValue()
		{
			WebFormNode webFormNode = (WebFormNode)this.FormDesignerPart.RootElement;
			if (webFormNode.WebFormGenerator == WebFormGenerators_Enum.Abstract)
				return new ClassType(this.FormDesignerPart.Model, "Label");

			if (this.IsInsideParentType<FiltersNode>())
				return new ClassType(this.FormDesignerPart.Model, string.Format("TextBlock_FilterDesc{0}", this.DescriptionLayout == "Top" ? "_Block" : ""));

			AttributesNode attsNode = this.GetParent<AttributesNode>();
			if (attsNode != null)
			{
				if (attsNode.Parent is BaseGridNode || attsNode.Parent is MultipleSelectionNode)
					return new ClassType(this.FormDesignerPart.Model, string.Format("TextBlock_BoxTitle{0}", this.DescriptionLayout == "Top" ? "_Block" : ""));
			}

			return new ClassType(this.FormDesignerPart.Model, string.Format("TextBlock_TrnAttDesc{0}", this.DescriptionLayout == "Top" ? "_Block" : ""));
		}

		// Walks up the Parent chain and returns the nearest BaseGridNode, or null once the chain
		// runs out.
		private BaseGridNode GetParentBaseGridNode()
		{
			BaseDesignerNode parentNode = (BaseDesignerNode)this.Parent;
			while (parentNode != null)
			{
				if (parentNode is BaseGridNode)
					break;

				parentNode = (BaseDesignerNode)parentNode.Parent;
			}

			return (BaseGridNode)parentNode;
		}

		// Visibility is decided per property name, and unlisted names throw. Most grid-related
		// properties require the parent to be a GridColumnsNode, while side texts and NoSkip
		// require that it is not.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "RightText":
				case "LeftText":
					// Side texts are hidden when the node itself is hidden and also in grid
					// columns.
					if (!Visible)
						return false;
					return this.Parent.GetType() != typeof(GridColumnsNode);
				case "NoSkip":
					return this.Parent.GetType() != typeof(GridColumnsNode);
				case "Tooltip":
					return propertyBag.GetPropertyValue<bool>("Visible");
				case "Height":
				case "Width":
					return !propertyBag.GetPropertyValue<bool>("AutoResize");
				case "UseInExport":
					if (!(this.Parent is GridColumnsNode))
						return false;
					// Depends on the GridNode two levels up, i.e. the grid that owns the column
					// list.
					return (((BaseDesignerNode)this.Parent).Parent as GridNode).ShouldGenerateExport();
				case "DescriptionTheme":
					if (String.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("Description")))
						return false;
					return this.Parent.GetType() != typeof(GridColumnsNode);
				case "Display":
				{
					// Display is offered only for BLOB attributes, which are the only case where
					// PROP_BLOB_DISPLAY is emitted.
					Jalnora.Genexus.Common.Objects.Attribute attributeReference = this.Attribute?.GetKBObject(Model) as Jalnora.Genexus.Common.Objects.Attribute;
					if (attributeReference != null)
						return attributeReference.Type == eDBType.BLOB;
					else
						return false;
				}
				case "AllowRuntimeColumnSelection":
					if (!(this.Parent is GridColumnsNode))
						return false;
					return (((BaseDesignerNode)this.Parent).Parent as GridNode).AllowRuntimeColumnSelection;
				case "LeftTextTheme":
					if (!Visible)
						return false;
					if (String.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("LeftText")))
						return false;
					return this.Parent.GetType() != typeof(GridColumnsNode);
				case "RightTextTheme":
					if (!Visible)
						return false;
					if (String.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("RightText")))
						return false;
					return this.Parent.GetType() != typeof(GridColumnsNode);
				case "ShowInExtraSmall":
				case "ShowInSmall":
				case "ShowInMedium":
				case "ShowInLarge":
					// Breakpoint flags matter only for grid columns under the abstract generator,
					// because only GetResponsiveWebFormGrid and the abstract branches of the
					// Append methods read them.
					if (!(this.Parent is GridColumnsNode))
						return false;
					return ((WebFormNode)this.FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.Abstract;
				case "SelectedByDefault":
					if (!(this.Parent is GridColumnsNode))
						return false;
					// All three must hold: the node is a grid column, the grid allows runtime
					// selection, and this column allows it too.
					if (!(((BaseDesignerNode)this.Parent).Parent as GridNode).AllowRuntimeColumnSelection)
						return false;
					return this.AllowRuntimeColumnSelection;
				case "AlternateText":
					return IsImageAttribute(propertyBag.GetPropertyValue<KBObjectReference>("attribute"), this.FormDesignerPart.Model);
				case "ConditionalCellClasses":
					return this.Parent is GridColumnsNode;
				case "IncludeAggregation":
				{
					if (!(this.Parent is GridColumnsNode))
						return false;
					// Matches GetEffectiveIncludeAggregation: aggregation is offered only for
					// numeric grid columns.
					Jalnora.Genexus.Common.Objects.Attribute aggregationAttribute = this.Attribute?.GetKBObject(Model) as Jalnora.Genexus.Common.Objects.Attribute;
					if (aggregationAttribute != null)
						return aggregationAttribute.Type == eDBType.NUMERIC;
					else
						return false;
				}
			}
			throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
		}

		/*
		 * Checks if the attribute is an Image Type
		 * */
		private bool IsImageAttribute(KBObjectReference kbObjectReference, KBModel model)
		{
			// A missing reference, or one that does not resolve to an attribute, counts as not an
			// image.
			if (kbObjectReference == null)
				return false;

			Jalnora.Genexus.Common.Objects.Attribute attribute = kbObjectReference.GetKBObject(model) as Jalnora.Genexus.Common.Objects.Attribute;

			return attribute != null && attribute.Type == eDBType.BITMAP;
		}

		public string GenerateWebDescription
		{
			get
			{
				// Produces a text block named TextBlock_att_ followed by the internal name, using
				// the description class or an empty class.
				return Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(string.Format("TextBlock_att_{0}", (string)this.InternalName), (DescriptionTheme != null) ? DescriptionTheme.ToString() : string.Empty, this.Description);
			}
		}

		private Dictionary<string, object> GetPropertiesForAttributesSectionAttribute()
		{
			// Builds the property set for a standalone attribute. Keys are added with
			// Dictionary.Add, which throws ArgumentException if the ControlInfo child already
			// supplied the same key.
			Dictionary<string, object> properties = new Dictionary<string, object>();

			// For example, when Format holds the second value returned by Enum.GetValues, GxFormat
			// is 1.
			properties.Add("GxFormat", Array.IndexOf(Enum.GetValues(typeof(AttributeNode.Format_Enum)), this.Format));
			
			ControlInfoNode cin;
			// An optional ControlInfo child adds its own properties into the same dictionary.
			if ((cin = this.SelectSingleElement("ControlInfo") as ControlInfoNode)  != null)
				cin.GetControlInfoProperties(properties);
			
			properties.Add("AutoResize", this.AutoResize);
			if (!String.IsNullOrEmpty(this.Tooltip))
				properties.Add("title", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.ParseQuotesInText(this.Tooltip));
			
			if (!String.IsNullOrEmpty(this.AlternateText))
				properties.Add("alt", this.AlternateText);

			// Explicit sizes are written only when auto-resize is off and the value is non-empty.
			if (!this.AutoResize)
			{
				if (!String.IsNullOrEmpty(this.Width))
					properties.Add("GxWidth", this.Width);

				if (!String.IsNullOrEmpty(this.Height))
					properties.Add("GxHeight", this.Height);
			}

			Jalnora.Genexus.Common.Objects.Attribute attributeReference = this.Attribute?.GetKBObject(Model) as Jalnora.Genexus.Common.Objects.Attribute;
			if (attributeReference != null && attributeReference.Type == eDBType.BLOB)
				properties.Add("PROP_BLOB_DISPLAY", this.Display);

			return properties;
		}

		private Dictionary<string, object> GetPropertiesForGridAttribute()
		{
			// Same data as the standalone builder, but under column keys such as ColAutoResize and
			// ColWidth, plus ReturnOnClick. The ControlInfo properties are merged after the first
			// keys, so the same duplicate-key rule applies.
			Dictionary<string, object> properties = new Dictionary<string, object>();
			properties.Add("ReturnOnClick", this.ReturnOnClick);
			
			if (this.ReturnOnClick)
				properties.Add("ColReadOnly", true);

			ControlInfoNode cin;
			if ((cin = this.SelectSingleElement("ControlInfo") as ControlInfoNode) != null)
				cin.GetControlInfoProperties(properties);

            properties.Add("ColAutoResize", this.AutoResize);
			if (!String.IsNullOrEmpty(this.Tooltip))
				properties.Add("title", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.ParseQuotesInText(this.Tooltip));

            if (!String.IsNullOrEmpty(this.AlternateText))
                properties.Add("alt", this.AlternateText);

			if (!this.AutoResize)
			{
				if (!String.IsNullOrEmpty(this.Width))
					properties.Add("ColWidth", this.Width);

				if (!String.IsNullOrEmpty(this.Height))
					properties.Add("Height", this.Height);
			}

			properties.Add("GxFormat", Array.IndexOf(Enum.GetValues(typeof(AttributeNode.Format_Enum)), this.Format));

			Jalnora.Genexus.Common.Objects.Attribute attributeReference = this.Attribute?.GetKBObject(Model) as Jalnora.Genexus.Common.Objects.Attribute;
			if (attributeReference != null && attributeReference.Type == eDBType.BLOB)
				properties.Add("PROP_BLOB_DISPLAY", this.Display);

			return properties;
		}

		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder result = new StringBuilder();
			// Grid columns become a single grid attribute. Standalone nodes become the left text
			// block, the attribute and the right text block, in that order.
			if (this.Parent is GridColumnsNode)
			{
				Dictionary<string, object> props = GetPropertiesForGridAttribute();
				// Indexer assignment overwrites any ColumnClass already present. Server-side
				// header sorting classes apply only when ordering on the title and the setting are
				// both on.
				props["ColumnClass"] = string.Join(" ", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetHTMLColumnClasses(ShouldGenerateOrderOnColumnTitle() && this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().GenerateColumnHeaderSortingInServer));
				result.Append(Jalnora.Genexus.Common.Helpers.WebForm.GridAttribute((string)this.Attribute.GetName(FormDesignerPart.Model), (Theme != null) ? Theme.ToString() : string.Empty, this.Description, this.Visible, null, props));
			}
			else
			{
				string attVarName = this.Attribute.GetName(FormDesignerPart.Model) as string;
				Dictionary<string, object> props = this.GetPropertiesForAttributesSectionAttribute();
                // Each side text block is emitted only when its text is non-empty and is named
                // after the internal name, e.g. "{0}_att_LeftText".
                if (!String.IsNullOrEmpty(LeftText))
				    result.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(string.Format("{0}_att_LeftText", (string)this.InternalName), (LeftTextTheme != null) ? LeftTextTheme.ToString() : string.Empty, this.LeftText));
				result.Append(Jalnora.Genexus.Common.Helpers.WebForm.Attribute(attVarName, (Theme != null) ? Theme.ToString() : string.Empty, null, props));
                if (!String.IsNullOrEmpty(RightText))
				    result.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(string.Format("{0}_att_RightText", (string)this.InternalName), (RightTextTheme != null) ? RightTextTheme.ToString() : string.Empty, this.RightText));
			}
			return result.ToString();
		}

		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			// Uses the same grid-column test as GetWebForm to choose between the grid and section
			// renderings.
			if (this.Parent is GridColumnsNode)
				return GetResponsiveWebFormGrid();
			else
				return GetResponsiveWebFormAttributesSection();
		}

		private string GetResponsiveWebFormAttributesSection()
		{
			Dictionary<string, object> properties = this.GetPropertiesForAttributesSectionAttribute();
			this.AppendAbstractSpecificProperties(properties);
			return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Attribute((string) this.Attribute.GetName(this.FormDesignerPart.Model),
				(this.Theme != null) ? this.Theme.ToString() : string.Empty, this.Description, null, properties);
		}

		private void AppendAbstractSpecificProperties(Dictionary<string, object> properties)
		{
			// The label position is set to "None" when there is no description or it is rendered
			// separately, so the attribute does not carry a second label.
			if (String.IsNullOrEmpty(this.Description) || Jalnora.SELDAZO.ObjectDesigner.Helpers.WebFormHelper.ShouldGenerateSeparateDescription(this))
				properties["labelPosition"] = "None";
		}

		private string GetResponsiveWebFormGrid()
		{
			Dictionary<string, object> properties = GetPropertiesForGridAttribute();
			// ColumnClass is built from the four breakpoint flags as well as the sorting flag.
			// ColVisible is written explicitly here, while the HTML grid passes Visible as an
			// argument instead.
			properties["ColumnClass"] = String.Join(" ",
				Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClasses(this.ShouldGenerateOrderOnColumnTitle() &&
				this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().GenerateColumnHeaderSortingInServer, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge).ToArray());
			properties["ColVisible"] = this.Visible;

			return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SimpleGridAttribute((string)this.Attribute.GetName(FormDesignerPart.Model), 
								(this.Theme != null) ? this.Theme.ToString() : string.Empty, this.Description, null, properties);
		}

		// Looks for any descendant Variable of the grid's FiltersNode whose BasedOn key equals
		// this attribute's entity key. A missing grid or FiltersNode gives false.
		internal bool FilterExistsForAttribute()
		{
			BaseGridNode baseGridNode = this.GetParent<BaseGridNode>();
			return baseGridNode?.GetChildByType<FiltersNode>()?.SelectElements(".//Variable").FirstOrDefault(v => (v as VariableNode).BasedOn.ObjKey == this.Attribute.EntityKey) != null;
		}

		// Matches SimpleOrderNode children of the grid's OrdersNode by attribute entity key. A
		// missing grid or OrdersNode gives false.
		internal bool OrderExistsForAttribute()
		{
			BaseGridNode baseGridNode = this.GetParent<BaseGridNode>();
			return baseGridNode?.GetChildByType<OrdersNode>()?.GetChildrenByType<SimpleOrderNode>().FirstOrDefault(s => s.Attribute.EntityKey == this.Attribute.EntityKey) != null;
		}

		private bool ShouldGenerateOrderOnColumnTitle()
		{
			// True only when the enclosing GridNode orders through its user control and an order
			// for this attribute exists.
			GridNode gridNode = this.GetParent<GridNode>();
			if (gridNode != null && gridNode.ShouldGenerateOrderByUserControl())
			{
				return this.OrderExistsForAttribute();
			}
			return false;
		}

		// An iterator that yields variables in a fixed order: grid key, visibility flag and row
		// selection, then the grid-dependent summary and aggregation variables. Each second
		// argument is a VariableDef id from the class attributes.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varParts)
		{
			if (this.SelectedKey && this.NeedShowGridKey)
				yield return new FormVariable(new Jalnora.Genexus.Common.Variable(varParts) { AttributeBasedOn = this.GetAttribute() }, "GridKey");

			if (this.Visible && this.NeedsIsVisibleVariable())
				yield return new FormVariable(new Jalnora.Genexus.Common.Variable(varParts) { Type = eDBType.Boolean }, "IsVisibleVariable");

			if (this.GenerateRowSelectionVariable)
				yield return new FormVariable(new Jalnora.Genexus.Common.Variable(varParts) { AttributeBasedOn = this.GetAttribute() }, "RowSelectionVariable");

			// Without an enclosing BaseGridNode, the summary and aggregation variables are
			// skipped.
			BaseGridNode baseGridNode = this.GetParent<BaseGridNode>();
			if (baseGridNode == null)
				yield break;

			if (baseGridNode.ContainsGridItemInSummary(this))
				yield return new FormVariable(new Jalnora.Genexus.Common.Variable(varParts) { AttributeBasedOn = this.GetAttribute() }, "SelectionSummaryVariable");

			//If there is an agregation
			if (this.GetEffectiveIncludeAggregation() != IncludeAggregation_Enum.None)
			{
				// The aggregation variable copies the attribute's decimals and sign. Its thousand
				// separator comes from the attribute's domain when it has one, otherwise from the
				// attribute. Its length is the model's MAX_NUMERIC_LEN rather than the attribute's
				// own length.
				Jalnora.Genexus.Common.Objects.Attribute attribute = this.GetAttribute();
				Jalnora.Genexus.Common.Variable aggregationVariable = new Jalnora.Genexus.Common.Variable(varParts);
				aggregationVariable.Type = eDBType.NUMERIC;
				aggregationVariable.Decimals = attribute.Decimals;
				aggregationVariable.Signed = attribute.Signed;
				if (attribute.DomainBasedOn != null)
					ATT.SetThousandSeparator(aggregationVariable, ATT.GetThousandSeparator(attribute.DomainBasedOn));
				else
					ATT.SetThousandSeparator(aggregationVariable, ATT.GetThousandSeparator(attribute));
				aggregationVariable.Length = this.Model.KB.Properties.GetPropertyValue<int>("MAX_NUMERIC_LEN");
				yield return new FormVariable(aggregationVariable, "AggregationVariable");
			}
		}

		public string DescriptionLayout
		{
			get
			{
				// Uses the nearest AttributesNode that implements IDescriptionsLayout, else the
				// nearest FiltersNode, else "Left". Only "Top" changes the description class
				// suffix.
				IDescriptionsLayout layout = CommonHelpers.GetParentType<AttributesNode>(this) as IDescriptionsLayout;

				if (layout == null)
					layout = CommonHelpers.GetParentType<FiltersNode>(this);

				if (layout != null)
					return layout.DescriptionsLayout;

				return "Left";
			}
		}

		private bool IsMultirowGridData
		{
			get
			{
				// True only when the nearest MultipleSelectionNode has a direct BaseGridNode child
				// listing this node among its GridAttributes.
				MultipleSelectionNode msNode = CommonHelpers.GetParentType<MultipleSelectionNode>(this);
				BaseGridNode baseGridNode = msNode?.GetChildByType<BaseGridNode>();

				return baseGridNode?.GridAttributes.Contains(this) == true;
			}
		}

		/// <summary>
		/// Indicates if the attribute needs a grid key variable.
		/// </summary>
		internal bool NeedShowGridKey
		{
			get
			{
				//Is Grid Data
				BaseGridNode baseGridNode = this.GetParent<BaseGridNode>();
				// Only grid data attributes can need a key, and then only when the grid itself
				// generates one.
				return (baseGridNode != null && baseGridNode.GridAttributes.Contains(this)) ? baseGridNode.NeedGenerateGridKey : false;
			}
		}

		public string GridKeyVariableName
		{
			get
			{
				return (string)this.GetVariableNameFromId("GridKey");
			}
		}

		public string AggregationVariableName
		{
			get
			{
				return (string)this.GetVariableNameFromId("AggregationVariable");
			}
		}

		public IncludeAggregation_Enum GetEffectiveIncludeAggregation()
		{
			// A stored aggregation choice on a non-numeric attribute, or outside a grid column
			// list, yields None.
			if (this.Parent is GridColumnsNode && (this.Attribute?.GetKBObject(this.Model) as Jalnora.Genexus.Common.Objects.Attribute)?.Type == eDBType.NUMERIC)
			{
				return this.IncludeAggregation;
			}
			return IncludeAggregation_Enum.None;
		}

		public string GridRowSelectionVariableName
		{
			get
			{
				return (string)this.GetVariableNameFromId("RowSelectionVariable");
			}
		}

		public string SelectionSummaryVariableName
		{
			get
			{
				return (string)this.GetVariableNameFromId("SelectionSummaryVariable");
			}
		}

		public Dictionary<string, object> GetPropertiesForGridControl()
		{
			// Exposes the grid-column property dictionary to the grid generator.
			return this.GetPropertiesForGridAttribute();
		}

		public bool GenerateRowSelectionVariable
		{
			get
			{
				BaseGridNode baseGridNode = this.GetParent<BaseGridNode>();
				// Requires a grid data attribute in a grid that generates the new row selection
				// and a data type that EDBTypeHelper does not mark as unsupported for selection.
				return (baseGridNode != null && baseGridNode.GridAttributes.Contains(this) && baseGridNode.ShouldGenerateNewRowSelection()) ? !EDBTypeHelper.IsSelectionUnsupportedDataType(Attribute, FormDesignerPart.Model) : false;
			}
		}

		private bool NeedsIsVisibleVariable()
		{
			GridNode gridNode = this.GetParent<GridNode>();

			// A visibility variable is needed only when the enclosing GridNode allows runtime
			// column selection and generates grid settings.
			if (gridNode != null && gridNode.AllowRuntimeColumnSelection)
				return gridNode.ShouldGenerateGridSettings();

			return false;
		}

		public bool IsSelectedKey()
		{
			return this.SelectedKey;
		}

		internal void AppendColumnHeaderInitialization(StringBuilder sb)
		{
			// Writes one line assigning the header class. For example, classes a and b produce
			// Name.ColumnHeaderClass = ThemeClass:a + !" " + ThemeClass:b.
			string azureColumnName = (string)this.Attribute.GetName(FormDesignerPart.Model);
			List<string> columnClasses;
			WebFormNode webFormNode = (WebFormNode)this.FormDesignerPart.RootElement;
			// The abstract branch passes the ordering flag alone. The regular branch combines it
			// with the server-sorting setting.
			if (webFormNode.WebFormGenerator == WebFormGenerators_Enum.Abstract)
			{
				columnClasses = WebLayoutHelper.GetResponsiveColumnClasses(this.ShouldGenerateOrderOnColumnTitle(), this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
			}
			else
			{
				bool generateColumnHeaderSortingInServer = false;
				if (this.ShouldGenerateOrderOnColumnTitle())
				{
					generateColumnHeaderSortingInServer = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().GenerateColumnHeaderSortingInServer;
				}

				columnClasses = WebLayoutHelper.GetHTMLColumnClasses(generateColumnHeaderSortingInServer);
			}

			string columnClassCode = string.Join(" + !\" \" + ", columnClasses.Select(s => string.Concat("ThemeClass:", s)).ToArray());
			sb.AppendLine(string.Concat(azureColumnName, ".ColumnHeaderClass = ", columnClassCode));

		}

		// With conditional classes, writes a Do Case block where each case adds its class to the
		// column classes and Otherwise adds rowClass. For example, one condition C with class X on
		// base class a gives Case C, then ColumnClass = ThemeClass:a + !" " + ThemeClass:X, then
		// Otherwise with a and rowClass.
		public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
		{
			string lastStatement = (string)this.Attribute.GetName(FormDesignerPart.Model);
			List<string> columnClasses;
			WebFormNode webFormNode = (WebFormNode)this.FormDesignerPart.RootElement;
			if (webFormNode.WebFormGenerator == WebFormGenerators_Enum.Abstract)
			{
				columnClasses = WebLayoutHelper.GetResponsiveColumnClasses(this.ShouldGenerateOrderOnColumnTitle(), this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
			}
			else
			{
				columnClasses = WebLayoutHelper.GetHTMLColumnClasses(this.ShouldGenerateOrderOnColumnTitle() && this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().GenerateColumnHeaderSortingInServer);
			}

			if (this.ConditionalCellClasses != null && !Jalnora.Common.Collections.Enumerable.IsEmpty(this.ConditionalCellClasses.ConditionalClasses))
			{
				string columnClassCode = string.Join(" + !\" \" + ", columnClasses.Select(s => string.Concat("ThemeClass:", s)).ToArray());
				sb.AppendLine("Do Case");
				foreach (ConditionalThemeClass condition in this.ConditionalCellClasses.ConditionalClasses)
				{
					sb.AppendLine("Case " + condition.Condition);
					sb.AppendLine(lastStatement + ".ColumnClass = " + columnClassCode + " + !\" \" + ThemeClass:" + condition.ClassName);
				}

				sb.AppendLine("Otherwise");

				// rowClass is added only in the Otherwise branch, so conditional cases do not
				// carry the row class.
				if (!string.IsNullOrEmpty(rowClass))
				{
					columnClasses.Add(rowClass);
				}

				string otherwiseColumnClassCode = string.Join(" + !\" \" + ", columnClasses.Select(s => string.Concat("ThemeClass:", s)).ToArray());
				sb.AppendLine(string.Concat(lastStatement, ".ColumnClass = ", otherwiseColumnClassCode));
				sb.AppendLine("EndCase");
			}
			else
			{
				if (!String.IsNullOrEmpty(rowClass))
				{
					columnClasses.Add(rowClass);
				}

				string rowColumnClassCode = string.Join(" + !\" \" + ", columnClasses.Select(s => string.Concat("ThemeClass:", s)).ToArray());
				sb.AppendLine(string.Concat(lastStatement, ".ColumnClass = ", rowColumnClassCode));
			}
		}

		// The regular generator always hides the attribute control. The abstract generator hides
		// the attribute when WebFormHelper.ShouldHideItem says so, and otherwise hides the table
		// container control.
		private void HideAttribute(StringBuilder sb)
		{
			WebFormNode webFormNode = (WebFormNode)this.FormDesignerPart.RootElement;
			if (webFormNode.WebFormGenerator == WebFormGenerators_Enum.Regular)
			{
				sb.AppendLine((string)this.Attribute.GetName(FormDesignerPart.Model) + ".Visible = False");
			}
			else if (Jalnora.SELDAZO.ObjectDesigner.Helpers.WebFormHelper.ShouldHideItem(this))
			{
				sb.AppendLine((string)this.Attribute.GetName(FormDesignerPart.Model) + ".Visible = False");
			}
			else
			{
				sb.AppendLine(this.GetTableContainerControlName() + ".Visible = False");
			}
		}

		public void AppendInitializationCode(StringBuilder sb)
		{
			// Hidden grid columns and attributes in free-style grids are skipped here. Free-style
			// grid items are hidden through AppendFreeStyleRefreshCode instead.
			if (!this.Visible && !(this.Parent is GridColumnsNode) && !this.IsInsideParentType<FreeStyleGridNode>())
				this.HideAttribute(sb);
		}

		public void AppendFreeStyleRefreshCode(StringBuilder sb)
		{
            if (!this.Visible)
				this.HideAttribute(sb);
		}

		public eDBType DataType
		{
			get
			{
				// Resolves the referenced attribute each time it is read.
				return (this.Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Type;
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
				// The attribute's own name serves as the value expression, and EffectiveVarAttName
				// returns the same value.
				return (this.Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Name;
			}
		}

		public string EffectiveVarAttName
		{
			get
			{
				return this.ValueExpression;
			}
		}

		public bool Required
		{
			get
			{
				return false;
			}
		}

		public bool ForceGenerateSeparateDescription
		{
			get
			{
				// True when the description class differs from its computed default, for example
				// after a custom class is chosen.
				return this.DescriptionTheme.ToString() != this.GetDescriptionThemeDefaultValue().ToString();
			}
		}

		public bool IsVariableControl
		{
			get
			{
				return true;
			}
		}

		// Attributes have no contextual help value; the image control name is null.
		public string GetContextualHelpValue() { return string.Empty; }

		public string GetContextualHelpImageControlName() { return null; }

		public string GetDescriptionTheme()
		{
			// An unset description class becomes an empty string.
			if (this.DescriptionTheme == null)
				return string.Empty;
			return this.DescriptionTheme.ToString();
		}

		public string GetTableContainerControlName()
		{
			return (string)GetControlNameFromId("TableContainer");
		}

		public string GetLabelControlName()
		{
			return (string)GetControlNameFromId("Label");
		}

		public string GetLeftTextControlName()
		{
			return (string)GetControlNameFromId("LeftText");
		}

		public string GetRightTextControlName()
		{
			return (string)GetControlNameFromId("RightText");
		}

		public string GetLeftTextTheme()
		{
			return CommonHelpers.GetLeftTextClasses(this.LeftTextTheme);
		}

		public string GetRightTextTheme()
		{
			return CommonHelpers.GetRightTextClasses(this.RightTextTheme);
		}

		public string[] GetAvailableClasses()
		{
			// Splits the comma-separated setting and trims each entry, so "A, B" becomes A and B.
			// An empty setting yields one empty entry.
			return this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AvailableConditionalClasses.Split(',').Select(s => s.Trim()).ToArray();
		}

		// Emits nothing for this node.
		public void AppendAssignmentValueCode(StringBuilder sb)
		{ }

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
			// Grid columns and other placements open different help pages.
			return this.Parent is GridColumnsNode ? 20007 : 19988;
		}

		// Explicit interface member that forwards to the node's own InternalName.
		string IGridItem.InternalName
		{
			get
			{
				return InternalName;
			}
		}
	}
}
