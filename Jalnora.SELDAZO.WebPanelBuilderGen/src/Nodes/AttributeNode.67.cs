/*
 * Models one knowledge-base attribute placed on a web panel form, either as a grid column (parent
 * is GridColumnsNode) or as a field in an attributes or filters section. Its settings live in the
 * node's property bag through GetPropertyValue and SetPropertyValue, while GetDefaultValue and
 * IsVisibleProperty answer, by property name, the default and visibility questions the resolver
 * attributes route to them. Form output follows one of two paths: GetWebForm for the classic
 * generator and GetAbstractWebForm for the abstract one. Each fills a property dictionary through
 * GetPropertiesForGridAttribute or GetPropertiesForAttributesSectionAttribute and hands it to
 * WebForm or WebLayoutHelper. GetVariables and the Append methods add the variables and
 * initialization code lines the form needs, and most choices depend on the parent chain and on the
 * root WebFormNode's WebFormGenerator.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Attributes;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Language;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Attributes;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The VariableDef and ControlDef ids declared here (GridKey, RowSelectionVariable,
	// SelectionSummaryVariable, TableContainer, Label, LeftText, RightText) are the ids that
	// GetVariables, GetVariableNameFromId and GetControlNameFromId use further down, so renaming
	// one means changing both places.
	[NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(Icons), InternalNameVisible = true, InternalNameReadonly = true, CaptionProperties = "Attribute", ImageProperties = "NoSkip: Visible:Required")]
	[VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.OnlyWhenChanger, "IsVisible_{InternalName}", true)]
	[VariableDef("GridKey", VariableVisibilityType_Enum.OnlyWhenChanger, "GridKey_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.OnlyWhenChanger, "S_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.OnlyWhenChanger, "SelectionSummary_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.Colexionable, ControlVisibilityType_Enum.OnlyForFreeStyle, "Table_Container_{InternalName}", true)]
	[ControlDef("Label", ControlType_Enum.Colexionable, ControlVisibilityType_Enum.OnlyForFreeStyle, "TextBlock_var_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.Colexionable, ControlVisibilityType_Enum.OnlyForFreeStyle, "{InternalName}_var_LeftText", true)]
	[ControlDef("RightText", ControlType_Enum.Colexionable, ControlVisibilityType_Enum.OnlyForFreeStyle, "{InternalName}_var_RightText", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Colexionable, ControlVisibilityType_Enum.OnlyForFreeStyle, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.Colexionable, ControlVisibilityType_Enum.OnlyForFreeStyle, "RunTimeSelection_TextBlock_{InternalName}", true)]
	[IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(Icons))]
	public partial class AttributeNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses
	{
		// Reacts only to a change of the "Attribute" property and ignores every other name.
		// CandidateInternalName is set before SetNewInternalName(this) is called, because that
		// call receives the node and acts on the candidate it now carries.
		public void PropertyValueChangedHandler(object sender, PropertyValueChangedArgs e)
		{
			if (e.Name == "Attribute")
			{
				string newInternalName = (string)Attribute.GetName(FormDesignerPart.Model);

				CandidateInternalName = newInternalName;
				FormDesignerPart.SetNewInternalName(this);
			}
		}

		#region INodeImage
		// Inside grid columns, NoSkip is passed as false. IsVisibleProperty hides NoSkip there, so
		// a stored value would otherwise change an icon for a setting the user cannot see.
		public override string ImageName
		{
			get
			{
				if (Parent is GridColumnsNode)
				{
					return IconHelper.GetIconNameFromProperties(true, Visible, false, false);
				}
				else
				{
					return IconHelper.GetIconNameFromProperties(true, Visible, NoSkip, false);
				}
			}
		}
		#endregion

		// Falls back to the base caption while no attribute is chosen. Once one is set, the
		// caption is the attribute's name resolved against the model.
		public override string InternalCaption
		{
			get
			{
				if (Attribute == null)
				{
					return base.InternalCaption;
				}

				return (string)Attribute.GetName(FormDesignerPart.Model);
			}
		}

		// This reference is required (NotNull, AllowNone = false). Most generation members resolve
		// it against FormDesignerPart.Model to read the attribute's name, type or size.
		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
		public KBObjectReference Attribute
		{
			get { return GetPropertyValue<KBObjectReference>("Attribute"); }
			set { SetPropertyValue("Attribute", value); }
		}

		// Its default comes from GetDefaultValue's "Description" case, which derives the text from
		// the attribute or from InternalName.
		[BaseDesignerNodeDefaultValueResolver("Attribute")]
		[NodePropertyDefinition]
		public string Description
		{
			get { return GetPropertyValue<string>("Description"); }
			set { SetPropertyValue("Description", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue(true)]
		[Category("Form")]
		public bool Visible
		{
			get { return GetPropertyValue<bool>("Visible"); }
			set { SetPropertyValue("Visible", value); }
		}

		// IsVisibleProperty hides this setting when the node is a grid column.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Form")]
		public bool NoSkip
		{
			get { return GetPropertyValue<bool>("NoSkip"); }
			set { SetPropertyValue("NoSkip", value); }
		}

		// Shown only while the property bag's Visible is true. When set, it is written to the
		// generated control as the quote-parsed "title" entry.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Visible")]
		[Category("Form")]
		public string Tooltip
		{
			get { return GetPropertyValue<string>("Tooltip"); }
			set { SetPropertyValue("Tooltip", value); }
		}

		// Shown only while this node is Visible and not a grid column. When non-empty, GetWebForm
		// emits a text block before the attribute.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Visible")]
		[Category("Form")]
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

		// Generation writes this value as GxFormat, using its position in Format_Enum's value list
		// rather than its name.
		[NodePropertyDefinition]
		[Category("Form")]
		public Format_Enum Format
		{
			get { return GetPropertyValue<Format_Enum>("Format"); }
			set { SetPropertyValue("Format", value); }
		}

		// Visible and defaulted only when the attribute's type is eDBType.IMAGE. When non-empty,
		// it is written as the "alt" entry.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Attribute")]
		[BaseDesignerNodeDefaultValueResolver("Attribute")]
		[Category("Form")]
		public string AlternateText
		{
			get { return GetPropertyValue<string>("AlternateText"); }
			set { SetPropertyValue("AlternateText", value); }
		}

		// Shown only for grid columns. AppendConditionalCellClassCode turns each condition into a
		// Case branch of the generated ColumnClass code.
		[NodePropertyDefinition]
		[Category("Form")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ConditionalThemeClasses ConditionalCellClasses
		{
			get { return GetPropertyValue<ConditionalThemeClasses>("ConditionalCellClasses"); }
			set { SetPropertyValue("ConditionalCellClasses", value); }
		}

		// In grid output, a true value also adds ColReadOnly = true beside ReturnOnClick.
		[NodePropertyDefinition]
		[DefaultValue(false)]
		[Category("Behaviour")]
		public bool ReturnOnClick
		{
			get { return GetPropertyValue<bool>("ReturnOnClick"); }
			set { SetPropertyValue("ReturnOnClick", value); }
		}

		// Defaults to true only when the attribute is a grid attribute of a grid whose base
		// transaction has it in the root level's primary key.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		[Category("Behaviour")]
		[Description("Include In Selection Key")]
		public bool SelectedKey
		{
			get { return GetPropertyValue<bool>("SelectedKey"); }
			set { SetPropertyValue("SelectedKey", value); }
		}

		// Shown only for a grid column whose owning GridNode itself allows runtime column
		// selection.
		[NodePropertyDefinition]
		[DefaultValue(true)]
		[Category("Behaviour")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool AllowRuntimeColumnSelection
		{
			get { return GetPropertyValue<bool>("AllowRuntimeColumnSelection"); }
			set { SetPropertyValue("AllowRuntimeColumnSelection", value); }
		}

		// Shown only when both the owning grid and this column allow runtime column selection.
		[NodePropertyDefinition]
		[DefaultValue(true)]
		[Category("Behaviour")]
		[BaseDesignerNodeVisibleResolver("OnParentChange:AllowRuntimeColumnSelection")]
		public bool SelectedByDefault
		{
			get { return GetPropertyValue<bool>("SelectedByDefault"); }
			set { SetPropertyValue("SelectedByDefault", value); }
		}

		// The getter goes through GetClassType. The default class depends on placement, as set out
		// in GetDefaultValue's "Theme" case.
		[NodePropertyDefinition]
		[BaseClassType(BaseClassTypesEnum.Label)]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Category("Appearance")]
		[Description("Class")]
		public ClassType Theme
		{
			get { return (ClassType)GetClassType(this, "Theme"); }
			set { SetPropertyValue("Theme", value); }
		}

		// Hidden when Description is empty or the node is a grid column. The default comes from
		// GetDescriptionThemeDefaultValue.
		[NodePropertyDefinition]
		[BaseClassType(BaseClassTypesEnum.TextBlock)]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Description")]
		[Category("Appearance")]
		[Description("Description Class")]
		public ClassType DescriptionTheme
		{
			get { return (ClassType)GetClassType(this, "DescriptionTheme"); }
			set { SetPropertyValue("DescriptionTheme", value); }
		}

		// The getter never returns null: a missing class becomes an empty ClassType, so callers
		// can call ToString on it directly.
		[NodePropertyDefinition]
		[BaseClassType(BaseClassTypesEnum.TextBlock)]
		[Description("Left Text Class")]
		[BaseDesignerNodeVisibleResolver("LeftText")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Category("Appearance")]
		public ClassType LeftTextTheme
		{
			get
			{
				ClassType ct = (ClassType)GetClassType(this, "LeftTextTheme");
				return ct ?? new ClassType(FormDesignerPart.Model, string.Empty);
			}
			set { SetPropertyValue("LeftTextTheme", value); }
		}

		[NodePropertyDefinition]
		[BaseClassType(BaseClassTypesEnum.TextBlock)]
		[Description("Right Text Class")]
		[BaseDesignerNodeVisibleResolver("RightText")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Category("Appearance")]
		public ClassType RightTextTheme
		{
			get
			{
				ClassType ct = (ClassType)GetClassType(this, "RightTextTheme");
				return ct ?? new ClassType(FormDesignerPart.Model, string.Empty);
			}
			set { SetPropertyValue("RightTextTheme", value); }
		}

		// The default copies the attribute's own AutoResize property, or true when no attribute is
		// set. Width and Height are used only when this is false.
		[NodePropertyDefinition]
		[Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("Attribute")]
		public bool AutoResize
		{
			get { return GetPropertyValue<bool>("AutoResize"); }
			set { SetPropertyValue("AutoResize", value); }
		}

		// Validated by MeasureValidResolver and shown only when AutoResize is off. The default is
		// the attribute's GxWidth (GxHeight for Height), except for grid columns, whose default
		// stays empty.
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("AutoResize")]
		[BaseDesignerNodeDefaultValueResolver("BasedOn")]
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

		// Defaulted through GetDefaultValue's "ShowInExtraSmall" case. All four ShowIn settings
		// are shown only for grid columns under the Abstract generator.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Category("Responsive Design")]
		public bool ShowInExtraSmall
		{
			get { return GetPropertyValue<bool>("ShowInExtraSmall"); }
			set { SetPropertyValue("ShowInExtraSmall", value); }
		}

		// The defaults cascade downward. ShowInSmall takes ShowInMedium, which takes ShowInLarge,
		// which defaults to true. For example, with Large set to false and the other two unset,
		// both Medium and Small resolve to false.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("ShowInMedium")]
		[Category("Responsive Design")]
		public bool ShowInSmall
		{
			get { return GetPropertyValue<bool>("ShowInSmall"); }
			set { SetPropertyValue("ShowInSmall", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("ShowInLarge")]
		[Category("Responsive Design")]
		public bool ShowInMedium
		{
			get { return GetPropertyValue<bool>("ShowInMedium"); }
			set { SetPropertyValue("ShowInMedium", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue(true)]
		[Category("Responsive Design")]
		public bool ShowInLarge
		{
			get { return GetPropertyValue<bool>("ShowInLarge"); }
			set { SetPropertyValue("ShowInLarge", value); }
		}

		// Fails validation, with one error positioned on this node, when the attribute belongs to
		// the grid of an enclosing MultipleSelectionNode.
		protected override bool InternalValidateData(OutputMessages output)
		{
			if (IsMultirowGridData)
			{
				output.Add(new OutputError(LanviRa.Resources.Messages.MultirowGridsCannotHaveAttributes,
					MessageLevel.Error, new FormDesignerPosition(this)));

				return false;
			}

			return true;
		}

		// Returns true when a default value was produced and false when the property should keep
		// no default. Any name not listed throws WebPanelDesignerException, so every property
		// using a default resolver needs a case here. The Attribute reference is read from the
		// supplied property bag rather than from this node.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				// Without an attribute reference the default is true. Otherwise the attribute's
				// own AutoResize property is read through PropertiesObject.
				case "AutoResize":
					var attributeReference = properties.GetPropertyValue<KBObjectReference>("Attribute");
					if (attributeReference == null)
					{
						value = true;
						return true;
					}

					var attribute = attributeReference.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
					value = ((PropertiesObject)attribute).GetPropertyValue<bool>("AutoResize");
					return true;

				// Without an attribute, the singular form of InternalName is used. Otherwise
				// DescriptionHelper builds the description, with its flag true everywhere except
				// in grid columns.
				case "Description":
					attributeReference = properties.GetPropertyValue<KBObjectReference>("Attribute");
					if (attributeReference == null)
					{
						value = Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
						return true;
					}

					attribute = attributeReference.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
					value = DescriptionHelper.GetSingleAttributeDescription(FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>(),
						attribute, this.Parent.GetType() != typeof(GridColumnsNode));
					return true;

				// No default (false is returned) unless the attribute is an image. In that case
				// the description in the bag becomes the alternate text, and a null description
				// still yields false.
				case "AlternateText":
					value = null;
					if (IsImageAttribute(properties.GetPropertyValue<KBObjectReference>("attribute"), FormDesignerPart.Model))
					{
						value = properties.GetPropertyValue<string>("description");
					}
					return value != null;

				case "ShowInSmall":
					value = properties.GetPropertyValue<bool>("ShowInMedium");
					return true;
				case "ShowInMedium":
					value = properties.GetPropertyValue<bool>("ShowInLarge");
					return true;
				// Grid columns get "Attribute_Image_Grid" for image attributes and
				// "Attribute_Grid" for the rest. Filters get "Attribute_Filter". An attributes
				// section under a grid or multiple selection gets "Attribute_Box", and anything
				// else gets "Attribute_Trn". A grid column with no attribute reference keeps null,
				// so the method returns false.
				case "Theme":
					value = null;
					if (this.Parent.GetType() == typeof(GridColumnsNode))
					{
						attributeReference = properties.GetPropertyValue<KBObjectReference>("Attribute");
						if (attributeReference != null)
						{
							attribute = attributeReference.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
							if (attribute.Type == eDBType.IMAGE)
							{
								value = new ClassType(FormDesignerPart.Model, "Attribute_Image_Grid");
							}
							else
							{
								value = new ClassType(FormDesignerPart.Model, "Attribute_Grid");
							}
						}
					}
					else if (IsInsideParentType<FiltersNode>())
					{
						value = new ClassType(FormDesignerPart.Model, "Attribute_Filter");
					}
					else
					{
						var parentAttributeSection = GetParent<AttributesNode>();
						if (parentAttributeSection != null && (parentAttributeSection.Parent is BaseGridNode || parentAttributeSection.Parent is MultipleSelectionNode))
						{
							value = new ClassType(FormDesignerPart.Model, "Attribute_Box");
						}
						else
						{
							value = new ClassType(FormDesignerPart.Model, "Attribute_Trn");
						}
					}
					return value != null;

				case "DescriptionTheme":
					value = GetDescriptionThemeDefaultValue();
					return true;

				// The classic generator gets "TextBlock_LeftText" and the Abstract generator gets
				// "SideLabel". A value is always created here, so this case always returns true.
				case "LeftTextTheme":
					if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Abstract)
					{
						value = new ClassType(FormDesignerPart.Model, "TextBlock_LeftText");
					}
					else
					{
						value = new ClassType(FormDesignerPart.Model, "SideLabel");
					}

					return value != null;
				case "RightTextTheme":
					if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Abstract)
					{
						value = new ClassType(FormDesignerPart.Model, "TextBlock_RightText");
					}
					else
					{
						value = new ClassType(FormDesignerPart.Model, "SideLabel");
					}

					return value != null;

				// Starts from an empty string, which is also the result without an attribute or
				// for grid columns. Otherwise it reads GxWidth or GxHeight, matching the requested
				// property.
				case "Width":
				case "Height":
					value = string.Empty;
					attributeReference = properties.GetPropertyValue<KBObjectReference>("Attribute");
					if (attributeReference == null)
					{
						return true;
					}

					attribute = attributeReference.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
					if (attribute != null && !(this.Parent is GridColumnsNode))
					{
						value = ((PropertiesObject)attribute).GetPropertyValue<string>(propertyName == "Width" ? "GxWidth" : "GxHeight");
					}
					return true;

				// Inside a grid with a base transaction, the result is true only when the
				// transaction attribute with the same name is a description attribute. Elsewhere,
				// only the first child of the parent defaults to shown.
				case "ShowInExtraSmall":
					var parentBaseGridNode = GetParentBaseGridNode();
					if (parentBaseGridNode != null && parentBaseGridNode.BaseTrn != null)
					{
						var baseTransaction = parentBaseGridNode.BaseTrn.GetKBObject(FormDesignerPart.Model) as Transaction;
						IEnumerable<TransactionAttribute> transactionAttributes = ((StructurePart)baseTransaction.Structure).GetAttributes()
							.Where(tAtt => tAtt.Name == (string)Attribute.GetName(FormDesignerPart.Model));
						value = transactionAttributes != null && transactionAttributes.Count() > 0 && transactionAttributes.First().IsDescriptionAttribute;
					}
					else
					{
						value = this.Parent.Children.First() == this;
					}
					return true;

				// Defaults to false. It becomes true when this node is one of the grid's
				// attributes and the attribute's name is found in the primary key of the base
				// transaction's root level.
				case "SelectedKey":
					value = false;
					var gridParent = GetParent<BaseGridNode>();
					if (gridParent != null && gridParent.GridAttributes.Contains(this) && gridParent.BaseTrn != null)
					{
						var gridTransaction = gridParent.BaseTrn.GetKBObject(FormDesignerPart.Model) as Transaction;
						if (((TransactionLevel)gridTransaction.Structure.Root).PrimaryKey.Find(trnAtt => trnAtt.Name == (Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Name) != null)
						{
							value = true;
						}
					}
					return true;

				default:
					throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));

			}
		}

		// The Abstract generator always uses "Label". Otherwise the base class depends on
		// placement (filter, grid or multiple-selection box, or plain section), and "_Block" is
		// appended when DescriptionLayout is "Top". For example, a filter with Top layout gets
		// "TextBlock_FilterDesc_Block". ForceGenerateSeparateDescription compares the current
		// theme against this value.
		private ClassType GetDescriptionThemeDefaultValue()
		{
			if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Abstract)
			{
				return new ClassType(FormDesignerPart.Model, "Label");
			}

			AttributesNode attributesNodeParent = GetParent<AttributesNode>();
			if (IsInsideParentType<FiltersNode>())
			{
				return new ClassType(FormDesignerPart.Model, String.Format("TextBlock_FilterDesc{0}", this.DescriptionLayout == "Top" ? "_Block" : ""));
			}
			else
			{
				if (attributesNodeParent != null && (attributesNodeParent.Parent is BaseGridNode || attributesNodeParent.Parent is MultipleSelectionNode))
				{
					return new ClassType(FormDesignerPart.Model, String.Format("TextBlock_BoxTitle{0}", this.DescriptionLayout == "Top" ? "_Block" : ""));
				}
				else
				{
					return new ClassType(FormDesignerPart.Model, String.Format("TextBlock_TrnAttDesc{0}", this.DescriptionLayout == "Top" ? "_Block" : ""));
				}
			}
		}

		// Walks up the parent chain to the nearest BaseGridNode and returns null when there is
		// none.
		private BaseGridNode GetParentBaseGridNode()
		{
			BaseDesignerNode parent;
			parent = this.Parent;
			while (parent != null && !(parent is BaseGridNode))
			{
				parent = parent.Parent;
			}

			return parent as BaseGridNode;
		}

		// Answers visibility by property name and throws for any name without a case, so each
		// property with a visible resolver needs an entry here. Some cases read the property bag
		// and others read this node's own current values.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Width":
				case "Height":
					// The local holds the negation of AutoResize, so Width and Height are shown
					// exactly when AutoResize is off.
					bool autoResize = !propertyBag.GetPropertyValue<bool>("AutoResize");
					return autoResize;

				case "DescriptionTheme":
					if (string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("Description")))
					{
						return false;
					}
					return this.Parent.GetType() != typeof(GridColumnsNode);

				// Uses this node's Visible property instead of the bag, and grid columns never
				// show side texts.
				case "LeftText":
				case "RightText":
					if (!this.Visible)
					{
						return false;
					}
					return this.Parent.GetType() != typeof(GridColumnsNode);

				// A side-text class is shown only when its text is non-empty, the node is Visible,
				// and the node is not a grid column.
				case "LeftTextTheme":
					bool visible = (string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("LeftText")))
						? false
						: this.Visible;

					return visible && this.Parent.GetType() != typeof(GridColumnsNode);

				case "RightTextTheme":
					visible = (string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("RightText")))
						? false
						: this.Visible;

					return visible && this.Parent.GetType() != typeof(GridColumnsNode);

				case "Tooltip":
					return propertyBag.GetPropertyValue<bool>("Visible");

				case "NoSkip":
					return this.Parent.GetType() != typeof(GridColumnsNode);

				case "ConditionalCellClasses":
					return this.Parent is GridColumnsNode;

				case "AlternateText":
					return this.IsImageAttribute(propertyBag.GetPropertyValue<KBObjectReference>("attribute"), this.FormDesignerPart.Model);

				// The responsive ShowIn settings matter only for grid columns under the Abstract
				// generator, and they are hidden in every other case.
				case "ShowInExtraSmall":
				case "ShowInSmall":
				case "ShowInMedium":
				case "ShowInLarge":
					if (this.Parent is GridColumnsNode)
					{
						return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Abstract;
					}
					return false;

				// Parent.Parent is cast to GridNode, so a grid column here is expected to sit
				// under a GridNode.
				case "SelectedByDefault":
					if (this.Parent is GridColumnsNode && (this.Parent.Parent as GridNode).AllowRuntimeColumnSelection)
					{
						return AllowRuntimeColumnSelection;
					}
					return false;

				case "AllowRuntimeColumnSelection":
					if (this.Parent is GridColumnsNode)
					{
						return (this.Parent.Parent as GridNode).AllowRuntimeColumnSelection;
					}
					else
					{
						return false;
					}

				default:
					throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
			}
		}

		// Returns false for a null reference or one that does not resolve to an attribute.
		// Otherwise it checks for eDBType.IMAGE.
		private bool IsImageAttribute(KBObjectReference kbObjectReference, KBModel model)
		{
			if (kbObjectReference == null)
			{
				return false;
			}

			var attribute = kbObjectReference.GetKBObject(model) as Jalnora.Genexus.Common.Objects.Attribute;
			if (attribute == null)
			{
				return false;
			}

			return attribute.Type == eDBType.IMAGE;
		}

		#region IWebFormGenerator Members

		// Builds the description text block named "TextBlock_att_" plus InternalName, using an
		// empty class name when DescriptionTheme is null.
		public string GenerateWebDescription
		{
			get
			{
				return WebForm.TextBlock(string.Format("TextBlock_att_{0}", InternalName),
					DescriptionTheme != null ? DescriptionTheme.ToString() : string.Empty, Description);
			}
		}

		// Builds the property dictionary for a section (non-grid) attribute. Keys are added with
		// Add, which throws ArgumentException if GetControlInfoProperties has already put in the
		// same key. Width and Height are written as GxWidth and GxHeight, and only when AutoResize
		// is off and the value is non-empty.
		private Dictionary<string, Object> GetPropertiesForAttributesSectionAttribute()
		{
			Dictionary<string, Object> dic = new Dictionary<string, Object>();

			dic.Add("GxFormat", Array.IndexOf(Enum.GetValues(typeof(Format_Enum)), this.Format));

			ControlInfoNode ci = this.SelectSingleElement("ControlInfo") as ControlInfoNode;
			if (ci != null)
			{
				ci.GetControlInfoProperties(dic);
			}

			dic.Add("AutoResize", this.AutoResize);

			if (!string.IsNullOrEmpty(this.Tooltip))
			{
				dic.Add("title", WebLayoutHelper.ParseQuotesInText(this.Tooltip));
			}

			if (!string.IsNullOrEmpty(this.AlternateText))
			{
				dic.Add("alt", this.AlternateText);
			}

			if (!this.AutoResize)
			{
				if (!string.IsNullOrEmpty(this.Width))
				{
					dic.Add("GxWidth", this.Width);
				}

				if (!string.IsNullOrEmpty(this.Height))
				{
					dic.Add("GxHeight", this.Height);
				}
			}

			return dic;
		}

		// Builds the grid-column counterpart, using column-specific keys (ColAutoResize, ColWidth,
		// Height). ColReadOnly is added only when ReturnOnClick is true, and GxFormat is added
		// last.
		private Dictionary<string, Object> GetPropertiesForGridAttribute()
		{
			Dictionary<string, Object> dic = new Dictionary<string, Object>();

			dic.Add("ReturnOnClick", this.ReturnOnClick);

			if (this.ReturnOnClick)
			{
				dic.Add("ColReadOnly", true);
			}

			ControlInfoNode ci = this.SelectSingleElement("ControlInfo") as ControlInfoNode;
			if (ci != null)
			{
				ci.GetControlInfoProperties(dic);
			}

			dic.Add("ColAutoResize", this.AutoResize);

			if (!string.IsNullOrEmpty(this.Tooltip))
			{
				dic.Add("title", WebLayoutHelper.ParseQuotesInText(this.Tooltip));
			}

			if (!string.IsNullOrEmpty(this.AlternateText))
			{
				dic.Add("alt", this.AlternateText);
			}

			if (!this.AutoResize)
			{
				if (!string.IsNullOrEmpty(this.Width))
				{
					dic.Add("ColWidth", this.Width);
				}

				if (!string.IsNullOrEmpty(this.Height))
				{
					dic.Add("Height", this.Height);
				}
			}
			dic.Add("GxFormat", Array.IndexOf(Enum.GetValues(typeof(Format_Enum)), this.Format));

			return dic;
		}

		// Classic generator output. A grid column becomes one GridAttribute, and its ColumnClass
		// is set through the indexer so it replaces any earlier entry. A section attribute becomes
		// an optional left text block, then the attribute, then an optional right text block,
		// concatenated in that order.
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			Dictionary<string, Object> dic;

			if (this.Parent is GridColumnsNode)
			{
				dic = this.GetPropertiesForGridAttribute();
				// Sorting classes are requested only when the grid has an order on this attribute
				// and the designer settings ask for column header sorting on the server.
				dic["ColumnClass"] = String.Join(" ",
					WebLayoutHelper.GetHTMLColumnClasses(this.OrderExistsForAttribute()
					&& ((WebPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).GenerateColumnHeaderSortingInServer));

				sb.Append(WebForm.GridAttribute(this.Attribute.GetName(this.FormDesignerPart.Model) as string,
					Theme != null ? Theme.ToString() : string.Empty, Description, Visible, null, dic));
			}
			else
			{
				dic = this.GetPropertiesForAttributesSectionAttribute();

				if (!string.IsNullOrEmpty(this.LeftText))
				{
					sb.Append(WebForm.TextBlock(string.Format("{0}_att_LeftText", this.InternalName),
						LeftTextTheme != null ? LeftTextTheme.ToString() : string.Empty, LeftText));
				}

				sb.Append(WebForm.Attribute(this.Attribute.GetName(this.FormDesignerPart.Model) as string,
					Theme != null ? Theme.ToString() : string.Empty, null, dic));

				if (!string.IsNullOrEmpty(this.RightText))
				{
					sb.Append(WebForm.TextBlock(string.Format("{0}_att_RightText", this.InternalName),
						RightTextTheme != null ? RightTextTheme.ToString() : string.Empty, RightText));
				}
			}

			return sb.ToString();
		}

		// Abstract generator output, split the same way as GetWebForm between grid columns and
		// section attributes.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			if (this.Parent is GridColumnsNode)
			{
				return GetResponsiveWebFormGrid();
			}
			else
			{
				return GetResponsiveWebFormAttributesSection();
			}
		}

		private string GetResponsiveWebFormAttributesSection()
		{
			Dictionary<string, Object> propertiesDictionary = GetPropertiesForAttributesSectionAttribute();
			AppendAbstractSpecificProperties(propertiesDictionary);

			return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Attribute(this.Attribute.GetName(this.FormDesignerPart.Model) as string,
				Theme != null ? Theme.ToString() : string.Empty, Description, null, propertiesDictionary);
		}

		// Sets labelPosition to "None" when there is no description or when the description is
		// generated as a separate control, so the attribute does not also render its own label.
		private void AppendAbstractSpecificProperties(Dictionary<string, object> properties)
		{
			if ( string.IsNullOrEmpty(Description) || WebFormHelper.ShouldGenerateSeparateDescription(this))
			{
				properties["labelPosition"] = "None";
			}
		}

		// ColumnClass combines the sorting flag with the four ShowIn breakpoints. ColVisible is
		// written explicitly from Visible.
		private string GetResponsiveWebFormGrid()
		{
			Dictionary<string, Object> properties = this.GetPropertiesForGridAttribute();
			properties["ColumnClass"] = String.Join(" ", WebLayoutHelper.GetResponsiveColumnClasses(this.OrderExistsForAttribute()
				&& ((WebPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).GenerateColumnHeaderSortingInServer,
				this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge).ToArray());
			properties["ColVisible"] = Visible;

			return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SimpleGridAttribute(this.Attribute.GetName(this.FormDesignerPart.Model) as string,
				Theme != null ? Theme.ToString() : string.Empty, Description, null, properties);
		}

		// Requires an enclosing GridNode and its OrdersNode child. The check passes when the grid
		// generates the order-by control and a SimpleOrderNode refers to the same attribute by
		// EntityKey.
		private bool OrderExistsForAttribute()
		{
			GridNode gridNodeParent = this.GetParent<GridNode>();

			return gridNodeParent.ShouldGenerateOrderByUserControl()
				&& (gridNodeParent.GetChildByType<OrdersNode>()).GetChildrenByType<SimpleOrderNode>().Any(so => so.Attribute.EntityKey == Attribute.EntityKey);
		}
		#endregion

		#region IVariablesGenerator Members

		// A lazy iterator, so the conditions are evaluated only as the caller enumerates. It
		// yields up to four variables, each tagged with the id of its VariableDef. Three of them
		// are based on the attribute; the IsVisible one is Boolean.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varParts)
		{
			AttributeNode attribute = this;

			//GridKey
			if (attribute.SelectedKey && attribute.NeedShowGridKey)
			{
				Jalnora.Genexus.Common.Variable gridKeyVar = new Variable(varParts);

				gridKeyVar.AttributeBasedOn = attribute.Attribute.GetKBObject(((BaseDesignerNode)attribute).FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;

				yield return new FormVariable(gridKeyVar, "GridKey");
			}

			//IsVisibleVariable
			if (attribute.Visible && attribute.NeedsIsVisibleVariable())
			{
				Jalnora.Genexus.Common.Variable isVisibleVar = new Variable(varParts);

				isVisibleVar.Type = Jalnora.Genexus.Common.eDBType.BOOLEAN;

				yield return new FormVariable(isVisibleVar, "IsVisibleVariable");
			}

			//RowSelectionVariable
			if (attribute.GenerateRowSelectionVariable)
			{
				Jalnora.Genexus.Common.Variable selectionVar = new Variable(varParts);

				selectionVar.AttributeBasedOn = attribute.Attribute.GetKBObject(((BaseDesignerNode)attribute).FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;

				yield return new FormVariable(selectionVar, "RowSelectionVariable");

			}

			//SummaryVar
			BaseGridNode parentGrid = attribute.GetParent<BaseGridNode>();
			if (parentGrid != null && parentGrid.ContainsGridItemInSummary(attribute))
			{

				Jalnora.Genexus.Common.Variable selectionSummary = new Variable(varParts);
				selectionSummary.AttributeBasedOn = attribute.Attribute.GetKBObject(((BaseDesignerNode)attribute).FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
				yield return new FormVariable(selectionSummary, "SelectionSummaryVariable");
			}
		}

		// Takes the layout of the nearest AttributesNode ancestor, otherwise the nearest
		// FiltersNode, otherwise "Left".
		public string DescriptionLayout
		{
			get
			{
				IDescriptionsLayout descriptionParent = CommonHelpers.GetParentType<AttributesNode>(this);
				if (descriptionParent == null)
				{
					descriptionParent = CommonHelpers.GetParentType<FiltersNode>(this);
				}

				return (descriptionParent != null) ? descriptionParent.DescriptionsLayout : "Left";
			}
		}
		#endregion

		// Looks only at the grid child of the nearest MultipleSelectionNode ancestor and reports
		// whether this node is among that grid's attributes.
		bool IsMultirowGridData
		{
			get
			{
				MultipleSelectionNode multiSelect = null;
				BaseGridNode grid = null;
				if ((multiSelect = Jalnora.SELDAZO.ObjectDesigner.Helpers.CommonHelpers.GetParentType<MultipleSelectionNode>(this)) != null)
					grid = multiSelect.GetChildByType<BaseGridNode>();

				if (grid != null)
					return grid.GridAttributes.Contains(this);

				return false;
			}
		}

		// True only when an enclosing grid lists this node among its attributes and that grid
		// generates a grid key. GetVariables also requires SelectedKey before yielding the GridKey
		// variable.
		internal bool NeedShowGridKey
		{
			get
			{
				BaseGridNode grid = GetParent<BaseGridNode>();

				bool gridContainsAttribute = grid != null ? grid.GridAttributes.Contains(this) : false;

				return grid != null && gridContainsAttribute && grid.NeedGenerateGridKey;
			}
		}

		public string GridKeyVariableName
		{
			get
			{
				return (string)GetVariableNameFromId("GridKey");
			}
		}

		public string GridRowSelectionVariableName
		{
			get
			{
				return (string)GetVariableNameFromId("RowSelectionVariable");
			}
		}

		public string SelectionSummaryVariableName
		{
			get
			{
				return (string)GetVariableNameFromId("SelectionSummaryVariable");
			}
		}
		public Dictionary<string, Object> GetPropertiesForGridControl()
		{
			return this.GetPropertiesForGridAttribute();
		}

		// False for data types that selection does not support, outside a grid, or when the grid
		// does not list this attribute or does not generate the new row selection. Otherwise the
		// result is HasMultirrow's return value, and its out values are ignored.
		public bool GenerateRowSelectionVariable
		{
			get
			{
				BaseGridNode gridParent = null;
				if (EDBTypeHelper.IsSelectionUnsupportedDataType(this.Attribute, this.FormDesignerPart.Model))
				{
					return false;
				}

				gridParent = this.GetParent<BaseGridNode>();

				if (gridParent == null)
				{
					return false;
				}

				bool hasMultirow, hasFreeNavigation, hasScrolling;
				if (gridParent.GridAttributes.Contains(this) && gridParent.ShouldGenerateNewRowSelection())
				{
					return gridParent.HasMultirrow(out hasMultirow, out hasFreeNavigation, out hasScrolling);
				}

				return false;
			}
		}

		// An IsVisible variable is needed only under a GridNode that allows runtime column
		// selection and generates grid settings.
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

		// Emits one generated code line assigning the column header class. Class names are joined
		// with the " + !\" \" + " separator, for example classes A and B give
		// "Att.ColumnHeaderClass = ThemeClass:A + !\" \" + ThemeClass:B".
		internal void AppendColumnHeaderInitialization(StringBuilder sb)
		{
			var attName = this.Attribute.GetName(FormDesignerPart.Model);

			List<string> columnClasses;

			if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Abstract)
			{
				if (OrderExistsForAttribute() && this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().GenerateColumnHeaderSortingInServer)
				{
					columnClasses = WebLayoutHelper.GetHTMLColumnClasses(true);
				}
				else
				{
					columnClasses = WebLayoutHelper.GetHTMLColumnClasses(false);
				}
			}
			else
			{
				// Under the Abstract generator, the sorting flag passed is the order check alone,
				// together with the four ShowIn breakpoints.
				columnClasses = WebLayoutHelper.GetResponsiveColumnClasses(OrderExistsForAttribute(),
					this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
			}

			string condClass = String.Join(" + !\" \" + ", columnClasses.Select(s => "ThemeClass:" + s).ToArray());
			sb.AppendLine(attName + ".ColumnHeaderClass = " + condClass);
		}

		// Emits the generated ColumnClass code. With conditional classes it writes a Do Case block
		// in which each Case adds its class to the column classes. rowClass is appended to the
		// list only after the Case lines are built, so it appears only in the Otherwise branch.
		// For example, columns [C], condition X>0 with class Red and rowClass Odd produce Case X>0
		// with C plus Red, and Otherwise with C plus Odd.
		public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
		{
			var attName = this.Attribute.GetName(FormDesignerPart.Model);
			List<string> columnClasses;

			if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Abstract)
			{
				if (OrderExistsForAttribute() && this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().GenerateColumnHeaderSortingInServer)
				{
					columnClasses = WebLayoutHelper.GetHTMLColumnClasses(true);
				}
				else
				{
					columnClasses = WebLayoutHelper.GetHTMLColumnClasses(false);
				}
			}
			else
			{
				columnClasses = WebLayoutHelper.GetResponsiveColumnClasses(OrderExistsForAttribute(),
					this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
			}

			var equalFalse = " + !\" \" + ";
			if (this.ConditionalCellClasses != null && !Jalnora.Common.Collections.Enumerable.IsEmpty(this.ConditionalCellClasses.ConditionalClasses))
			{
				var defaultClass = String.Join(equalFalse, columnClasses.Select(s => "ThemeClass:" + s).ToArray());
				sb.AppendLine("Do Case");
				foreach (var item in this.ConditionalCellClasses.ConditionalClasses)
				{
					sb.AppendLine("Case " + item.Condition);
					sb.AppendLine(attName + ".ColumnClass = " + defaultClass + " + !\" \" + ThemeClass:" + item.ClassName);
				}
				sb.AppendLine("Otherwise");
				if (!string.IsNullOrEmpty(rowClass))
					columnClasses.Add(rowClass);

				defaultClass = String.Join(equalFalse, columnClasses.Select(s => "ThemeClass:" + s).ToArray());
				sb.AppendLine(attName + ".ColumnClass = " + defaultClass);
				sb.AppendLine("EndCase");
			}
			else
			{
				if (!string.IsNullOrEmpty(rowClass))
					columnClasses.Add(rowClass);

				var defaultClass = String.Join(equalFalse, columnClasses.Select(s => "ThemeClass:" + s).ToArray());
				sb.AppendLine(attName + ".ColumnClass = " + defaultClass);
			}
		}

		// The HTML generator hides the attribute control itself, as does any item
		// WebFormHelper.ShouldHideItem selects. Otherwise the table container control named by the
		// TableContainer ControlDef is hidden instead.
		private void HideAttribute(StringBuilder sb)
		{
			var attName = this.Attribute.GetName(FormDesignerPart.Model);

			if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Html)
			{
				sb.AppendLine(attName + ".Visible = False");
				return;
			}

			if (WebFormHelper.ShouldHideItem(this))
			{
				sb.AppendLine(attName + ".Visible = False");
				return;
			}

			sb.AppendLine(this.GetTableContainerControlName() + ".Visible = False");
		}

		// Grid columns and attributes inside a FreeStyleGridNode are skipped here. Only an
		// invisible attribute produces a hide line.
		public void AppendInitializationCode(StringBuilder sb)
		{
			if (!(this.Parent is GridColumnsNode) && !(this.IsInsideParentType<FreeStyleGridNode>()) && !this.Visible)
			{
				this.HideAttribute(sb);
			}
		}

		// Hides on Visible alone, with no check of the parent type.
		public void AppendFreeStyleRefreshCode(StringBuilder sb)
		{
			if (!this.Visible)
			{
				this.HideAttribute(sb);
			}
		}

		// Resolves the attribute from the model on every read, so each access performs the lookup
		// again.
		public Jalnora.Genexus.Common.eDBType DataType
		{
			get
			{
				return (this.Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Type;
			}
		}

		public string ValueExpression
		{
			get
			{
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

		// Always reports false for grid items of this kind.
		public bool Required
		{
			get
			{
				return false;
			}
		}

		string IGridItem.InternalName => (string)InternalName;

		// True when the chosen description class, compared as strings, differs from the placement
		// default. For example, a section attribute set to any class other than
		// "TextBlock_TrnAttDesc" forces a separate description.
		public bool ForceGenerateSeparateDescription
		{
			get
			{
				return this.DescriptionTheme.ToString() != this.GetDescriptionThemeDefaultValue().ToString();
			}
		}
		public bool IsVariableControl { get { return true; } }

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
			return (this.DescriptionTheme == null) ? string.Empty : this.DescriptionTheme.ToString();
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
			return (this.LeftTextTheme == null) ? string.Empty : this.LeftTextTheme.ToString();
		}

		public string GetRightTextTheme()
		{
			return (this.RightTextTheme == null) ? string.Empty : this.RightTextTheme.ToString();
		}

		// Splits the comma-separated setting and trims each entry, so "A, B" yields "A" and "B".
		public string[] GetAvailableClasses()
		{
			return ((WebPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).AvailableConditionalClasses.Split(',').Select(s => s.Trim()).ToArray();
		}

		// Returns one help page id for grid columns and another for every other placement.
		public override int GetHelpPageId()
		{
			return (this.Parent is GridColumnsNode) ? 20007 : 19988;
		}
	}

}
