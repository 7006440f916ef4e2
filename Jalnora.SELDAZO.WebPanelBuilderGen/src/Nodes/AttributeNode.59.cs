/*
 * Places one knowledge-base attribute on a generated web panel, either as a standalone control in
 * an attributes or filters section or as a grid column. Its settings live in a property bag.
 * GetDefaultValue and IsVisibleProperty answer default-value and editor-visibility queries by
 * property name, and they mostly branch on whether the parent is a GridColumnsNode and whether the
 * root WebFormNode uses the responsive generator. GetWebForm and GetAbstractWebForm turn those
 * settings into classic or abstract form markup. GetVariables yields the helper variables the
 * surrounding grid needs, and the Append methods write event-code lines for column classes and for
 * hiding the control.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;

using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Language;
using Artech.Common.Location;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Resolvers;
using LanviRa.Resources;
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
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The first argument of each ControlDef and VariableDef, such as "TableContainer", "Label" or
	// "GridKey", is the id later passed to GetControlNameFromId and GetVariableNameFromId in this
	// class; the templates beside them contain the node's InternalName.
	[NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(Icons), InternalNameVisible = true, InternalNameReadonly = true, CaptionProperties = "Attribute", ImageProperties = "NoSkip: Visible:Required")]
	[IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(Icons))]
	[ControlDef("LeftText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Visible, "{InternalName}_var_LeftText", true)]
	[ControlDef("RightText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Visible, "{InternalName}_var_RightText", true)]
	[ControlDef("Label", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Visible, "TextBlock_var_{InternalName}", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Visible, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Visible, "Table_Container_{InternalName}", true)]
	[ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Visible, "RunTimeSelection_TextBlock_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Visible, "S_{InternalName}", true)]
	[VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.Visible, "IsVisible_{InternalName}", true)]
	[VariableDef("GridKey", VariableVisibilityType_Enum.Visible, "GridKey_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Visible, "SelectionSummary_{InternalName}", true)]
	public partial class AttributeNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses
	{
		// Only a change of Attribute is handled. The node takes the new attribute's name as its
		// candidate internal name and lets FormDesignerPart assign it, so the internal name
		// follows the chosen attribute. Changes to any other property are ignored.
		public void PropertyValueChangedHandler(object sender, PropertyValueChangedArgs e)
		{
			switch (e.Name)
			{
				case "Attribute":
					string previousInternalName = Convert.ToString(this.Attribute.GetName(this.FormDesignerPart.Model));
					this.CandidateInternalName = previousInternalName;
					this.FormDesignerPart.SetNewInternalName(this);
				break;
			}
		}

		// Inside a grid column NoSkip is always passed as false, matching IsVisibleProperty, which
		// hides NoSkip there.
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

		public override string InternalCaption
		{
			// Before an attribute is chosen the base caption is shown; afterwards the caption is
			// the attribute's name in the model.
			get { return Attribute == null ? base.InternalCaption : Convert.ToString(Attribute.GetName(FormDesignerPart.Model)); }
		}

		// Resolves the reference against the current model; the "as" cast yields null when the
		// referenced object is not an Attribute.
		public Attribute GetAttribute()
		{
			return Attribute.GetKBObject(FormDesignerPart.Model) as Attribute;
		}

		// Must be set and may only reference Attribute objects; AllowNone is false, so the editor
		// offers no empty choice.
		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(Attribute), AllowNone = false, AllowMissingObject = false)]
		public KBObjectReference Attribute
		{
			get { return this.GetPropertyValue<KBObjectReference>("Attribute"); }
			set { this.SetPropertyValue("Attribute", value); }
		}

		// The default comes from the "Description" case of GetDefaultValue.
		[BaseDesignerNodeDefaultValueResolver("Attribute")]
		[NodePropertyDefinition]
		public string Description
		{
			get { return GetPropertyValue<string>("Description"); }
			set { this.SetPropertyValue("Description", value); }
		}

		[NodePropertyDefinition]
		[Category("Form")]
		[DefaultValue(true)]
		public bool Visible
		{
			get { return this.GetPropertyValue<bool>("Visible"); }
			set { this.SetPropertyValue("Visible", value); }
		}

		// IsVisibleProperty hides this inside grid columns, and ImageName ignores it there.
		[NodePropertyDefinition]
		[Category("Form")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool NoSkip
		{
			get { return GetPropertyValue<bool>("NoSkip"); }
			set { this.SetPropertyValue("NoSkip", value); }
		}

		// Shown only while the Visible value in the property bag is true.
		[NodePropertyDefinition]
		[Category("Form")]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Visible")]
		public string Tooltip
		{
			get { return GetPropertyValue<string>("Tooltip"); }
			set { this.SetPropertyValue("Tooltip", value); }
		}

		[NodePropertyDefinition]
		[Category("Form")]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Visible")]
		public string LeftText
		{
			get { return GetPropertyValue<string>("LeftText"); }
			set { this.SetPropertyValue("LeftText", value); }
		}

		[NodePropertyDefinition]
		[Category("Form")]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Visible")]
		public string RightText
		{
			get { return GetPropertyValue<string>("RightText"); }
			set { this.SetPropertyValue("RightText", value); }
		}

		[NodePropertyDefinition]
		[Category("Form")]
		public Format_Enum Format
		{
			get { return GetPropertyValue<Format_Enum>("Format"); }
			set { this.SetPropertyValue("Format", value); }
		}

		[NodePropertyDefinition]
		[Category("Form")]
		[BaseDesignerNodeVisibleResolver("Attribute")]
		[BaseDesignerNodeDefaultValueResolver("Attribute")]
		public string AlternateText
		{
			get { return GetPropertyValue<string>("AlternateText"); }
			set { this.SetPropertyValue("AlternateText", value); }
		}

		[NodePropertyDefinition]
		[Category("Form")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ConditionalThemeClasses ConditionalCellClasses
		{
			get { return GetPropertyValue<ConditionalThemeClasses>("ConditionalCellClasses"); }
			set { this.SetPropertyValue("ConditionalCellClasses", value); }
		}

		[NodePropertyDefinition]
		[Category("Behaviour")]
		[DefaultValue(false)]
		public bool ReturnOnClick
		{
			get { return GetPropertyValue<bool>("ReturnOnClick"); }
			set { this.SetPropertyValue("ReturnOnClick", value); }
		}

		// The default comes from the "SelectedKey" case of GetDefaultValue, which is true only for
		// grid data attributes in the base transaction's primary key.
		[Category("Behaviour")]
		[BaseDesignerNodeDefaultValueResolver("")]
		[Description("Include In Selection Key")]
		[NodePropertyDefinition]
		public bool SelectedKey
		{
			get { return GetPropertyValue<bool>("SelectedKey"); }
			set { this.SetPropertyValue("SelectedKey", value); }
		}

		// Offered only in a grid column whose GridNode allows runtime column selection; see
		// IsVisibleProperty.
		[Category("Behaviour")]
		[NodePropertyDefinition]
		[DefaultValue(true)]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool AllowRuntimeColumnSelection
		{
			get { return GetPropertyValue<bool>("AllowRuntimeColumnSelection"); }
			set { this.SetPropertyValue("AllowRuntimeColumnSelection", value); }
		}

		// Requires both the grid-level and this node's AllowRuntimeColumnSelection before it is
		// shown.
		[Category("Behaviour")]
		[NodePropertyDefinition]
		[DefaultValue(true)]
		[BaseDesignerNodeVisibleResolver("OnParentChange:AllowRuntimeColumnSelection")]
		public bool SelectedByDefault
		{
			get { return GetPropertyValue<bool>("SelectedByDefault"); }
			set { this.SetPropertyValue("SelectedByDefault", value); }
		}

		// The default depends on the placement: grid column, filter, box inside a grid or multiple
		// selection, or transaction-style section.
		[NodePropertyDefinition]
		[Category("Appearance")]
		[Description("Class")]
		[BaseClassType(BaseClassTypesEnum.ClassType)]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public ClassType Theme
		{
			get { return GetClassType(this, "Theme"); }
			set { this.SetPropertyValue("Theme", value); }
		}

		[NodePropertyDefinition]
		[Category("Appearance")]
		[Description("Description Class")]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Description")]
		[BaseClassType(BaseClassTypesEnum.TextBlock)]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public ClassType DescriptionTheme
		{
			get { return GetClassType(this, "DescriptionTheme"); }
			set { this.SetPropertyValue("DescriptionTheme", value); }
		}

		[NodePropertyDefinition]
		[Category("Appearance")]
		[Description("Left Text Class")]
		[BaseDesignerNodeVisibleResolver("LeftText")]
		[BaseClassType(BaseClassTypesEnum.TextBlock)]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public ClassType LeftTextTheme
		{
			// This getter does not return null: when no class is stored it builds a new ClassType
			// over the model.
			get { return GetClassType(this, "LeftTextTheme") ?? new ClassType(this.FormDesignerPart.Model, ""); }
			set { this.SetPropertyValue("LeftTextTheme", value); }
		}

		[NodePropertyDefinition]
		[Category("Appearance")]
		[Description("Right Text Class")]
		[BaseDesignerNodeVisibleResolver("RightText")]
		[BaseClassType(BaseClassTypesEnum.TextBlock)]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public ClassType RightTextTheme
		{
			get { return GetClassType(this, "RightTextTheme") ?? new ClassType(this.FormDesignerPart.Model, ""); }
			set { this.SetPropertyValue("RightTextTheme", value); }
		}

		[NodePropertyDefinition]
		[Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("Attribute")]
		public bool AutoResize
		{
			get { return GetPropertyValue<bool>("AutoResize"); }
			set { this.SetPropertyValue("AutoResize", value); }
		}

		// Width and Height are shown only while AutoResize is false. Their defaults are the
		// attribute's GxWidth and GxHeight, except inside grid columns.
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("AutoResize")]
		[BaseDesignerNodeDefaultValueResolver("BasedOn")]
		public string Width
		{
			get { return GetPropertyValue<string>("Width"); }
			set { this.SetPropertyValue("Width", value); }
		}

		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("AutoResize")]
		[BaseDesignerNodeDefaultValueResolver("BasedOn")]
		public string Height
		{
			get { return GetPropertyValue<string>("Height"); }
			set { this.SetPropertyValue("Height", value); }
		}

		[NodePropertyDefinition]
		[Category("Responsive Design")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public bool ShowInExtraSmall
		{
			get { return GetPropertyValue<bool>("ShowInExtraSmall"); }
			set { this.SetPropertyValue("ShowInExtraSmall", value); }
		}

		// Defaults form a chain: ShowInLarge defaults to true, ShowInMedium copies ShowInLarge and
		// ShowInSmall copies ShowInMedium. Setting only ShowInLarge to false therefore makes
		// Medium and Small default to false as well.
		[Category("Responsive Design")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("ShowInMedium")]
		public bool ShowInSmall
		{
			get { return GetPropertyValue<bool>("ShowInSmall"); }
			set { this.SetPropertyValue("ShowInSmall", value); }
		}

		[Category("Responsive Design")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("ShowInLarge")]
		public bool ShowInMedium
		{
			get { return GetPropertyValue<bool>("ShowInMedium"); }
			set { this.SetPropertyValue("ShowInMedium", value); }
		}

		[Category("Responsive Design")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue(true)]
		public bool ShowInLarge
		{
			get { return GetPropertyValue<bool>("ShowInLarge"); }
			set { this.SetPropertyValue("ShowInLarge", value); }
		}

		// Fails validation when the node is grid data of a grid nested in a MultipleSelectionNode;
		// the error is positioned on this node.
		protected override bool InternalValidateData(OutputMessages output)
		{
			if (this.IsMultirowGridData)
			{
				output.Add(new OutputError(Messages.MultirowGridsCannotHaveAttributes, MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}

			return true;
		}

		// Computes the default for one property name and returns true when a value is supplied.
		// The Theme and AlternateText cases may return false, meaning no default. Names not listed
		// fall through to the exception at the end.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "Description":
					// Without an attribute, the description is derived from the node's internal
					// name through Pluralizer.ToSingular.
					if (properties.GetPropertyValue<KBObjectReference>("Attribute") == null)
					{
						value = Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
					}
					else
					{
						Attribute attribute = GetAttribute();
						// The exact GetType comparison treats only a parent of type
						// GridColumnsNode itself as a grid column. Everywhere else the description
						// is built as a title.
						bool isTitle = this.Parent.GetType() != typeof(GridColumnsNode);
						value = DescriptionHelper.GetSingleAttributeDescription(this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>(), attribute, isTitle);
					}

					return true;

				case "DescriptionTheme":
					value = GetDescriptionThemeDefaultValue();
					return true;

				case "AutoResize":

					// Copies the attribute's own AutoResize setting; true when no attribute is
					// chosen.
					if (properties.GetPropertyValue<KBObjectReference>("Attribute") != null)
					{
						Attribute attribute = GetAttribute();
						value = attribute.GetPropertyValue<bool>("AutoResize");
					}
					else
					{
						value = true;
					}

					return true;

				case "Theme":
					value = null;
					// A grid column with no attribute leaves value null, so the case returns
					// false. Image attributes get a separate grid class from other data types.
					if (this.Parent.GetType() == typeof(GridColumnsNode))
					{
						if (properties.GetPropertyValue<KBObjectReference>("Attribute") != null)
						{
							if (this.GetAttribute().Type == eDBType.IMAGE)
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
						AttributesNode parentAttributesNode = this.GetParent<AttributesNode>();
						// Only an AttributesNode directly under a BaseGridNode or
						// MultipleSelectionNode gets the box class; any other section gets the
						// transaction class.
						if (parentAttributesNode != null && (parentAttributesNode.Parent is BaseGridNode || parentAttributesNode.Parent is MultipleSelectionNode))
						{
							value = new ClassType(this.FormDesignerPart.Model, "Attribute_Box");
						}
						else
						{
							value = new ClassType(this.FormDesignerPart.Model, "Attribute_Trn");
						}
					}

					return value != null;

				// With a base transaction on the enclosing grid, the column is shown on
				// extra-small screens only if it is that transaction's description attribute.
				// Otherwise only the first child of the parent is shown, so with three columns and
				// no base transaction only the first defaults to true.
				case "ShowInExtraSmall":
					BaseGridNode gridNode = GetParentBaseGridNode();
					if (gridNode != null && gridNode.BaseTrn != null)
					{
						// Transaction attributes are matched to this node by name.
						IEnumerable<TransactionAttribute> trnAttributes = (gridNode.BaseTrn.GetKBObject(this.FormDesignerPart.Model) as Transaction).Structure.GetAttributes().Where(tAtt => tAtt.Name == (string)this.Attribute.GetName(this.FormDesignerPart.Model));

						value = trnAttributes != null && trnAttributes.Count() > 0 && trnAttributes.First().IsDescriptionAttribute;
					}
					else
					{
						value = ((IEnumerable<BaseDesignerNode>)((BaseDesignerNode)this.Parent).Children).First() == this;
					}

					return true;

				// Both sizes come from the attribute's GxWidth or GxHeight property. They are
				// empty when no attribute resolves or the node is a grid column.
				case "Width":
				case "Height":
					if (properties.GetPropertyValue<KBObjectReference>("Attribute") == null)
					{
						value = "";
					}
					else
					{
						Attribute attribute = GetAttribute();
						if (attribute == null || this.Parent is GridColumnsNode)
						{
							value = "";
						}
						else
						{
							value = attribute.GetPropertyValue<string>(propertyName.Equals("Width") ? "GxWidth" : "GxHeight");
						}
					}

					return true;

				case "ShowInMedium":
					value = properties.GetPropertyValue<bool>("ShowInLarge");
					return true;

				case "ShowInSmall":
					value = properties.GetPropertyValue<bool>("ShowInMedium");
					return true;

				// True only when this node is one of the grid's data attributes and its attribute
				// appears, by name, in the primary key of the base transaction's root level.
				case "SelectedKey":
					value = false;
					BaseGridNode parentGrid = this.GetParent<BaseGridNode>();
					if (parentGrid != null && parentGrid.GridAttributes.Contains(this) && parentGrid.BaseTrn != null)
					{
						Transaction transaction = parentGrid.BaseTrn.GetKBObject(this.FormDesignerPart.Model) as Transaction;
						TransactionAttribute keyAttribute = ((TransactionLevel)transaction.Structure.Root).PrimaryKey.Find(trnAtt => trnAtt.Name == (this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Attribute).Name);
						if (keyAttribute != null)
						{
							value = true;
						}
					}

					return true;

				// Only image attributes default their alternate text to the description. For any
				// other type value stays null and the case reports no default.
				case "AlternateText":
					value = null;
					if (IsImageAttribute(properties.GetPropertyValue<KBObjectReference>("attribute"), this.FormDesignerPart.Model))
					{
						value = properties.GetPropertyValue<string>("description");
					}

					return value != null;

				// Responsive forms use the same side-label class for both left and right text;
				// classic forms use separate text-block classes.
				case "LeftTextTheme":

					if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive)
					{
						value = new ClassType(this.FormDesignerPart.Model, "SideLabel");
					}
					else
					{
						value = new ClassType(this.FormDesignerPart.Model, "TextBlock_LeftText");
					}

					return value != null;

				case "RightTextTheme":
					if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Responsive)
					{
						value = new ClassType(this.FormDesignerPart.Model, "TextBlock_RightText");
					}
					else
					{
						value = new ClassType(this.FormDesignerPart.Model, "SideLabel");
					}
					return value != null;
			}

			// Reached for any property name without a case above, including ones that declare a
			// default resolver but are not handled here.
			throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
		}

		// Checks in order: responsive form, inside a filter, box inside a grid or multiple
		// selection, and otherwise a transaction-style section. The last three append "_Block"
		// when DescriptionLayout is "Top". For example, a filter attribute on a classic form with
		// a top layout gets "TextBlock_FilterDesc_Block". ForceGenerateSeparateDescription
		// compares against this value too.
		private ClassType GetDescriptionThemeDefaultValue()
		{
			if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive)
			{
				return new ClassType(this.FormDesignerPart.Model, "Label");
			}

			if (this.IsInsideParentType<FiltersNode>())
			{
				return new ClassType(this.FormDesignerPart.Model, String.Format("TextBlock_FilterDesc{0}", this.DescriptionLayout == "Top" ? "_Block" : ""));
			}

			AttributesNode attributesNode = this.GetParent<AttributesNode>();

			if (attributesNode != null && (attributesNode.Parent is BaseGridNode || attributesNode.Parent is MultipleSelectionNode))
			{
				return new ClassType(this.FormDesignerPart.Model, String.Format("TextBlock_BoxTitle{0}", this.DescriptionLayout == "Top" ? "_Block" : ""));
			}

			return new ClassType(this.FormDesignerPart.Model, String.Format("TextBlock_TrnAttDesc{0}", this.DescriptionLayout == "Top" ? "_Block" : ""));
		}

		// Walks up the parents until a BaseGridNode is found; returns null once the chain ends
		// without one.
		private BaseGridNode GetParentBaseGridNode()
		{
			BaseDesignerNode node = (BaseDesignerNode)this.Parent;

			while (node != null && !(node is BaseGridNode))
			{
				node = (BaseDesignerNode)node.Parent;
			}

			return (BaseGridNode)node;
		}

		// Decides per property name whether the editor shows it; like GetDefaultValue, it throws
		// for names it does not handle.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Width":
				case "Height":
					return !propertyBag.GetPropertyValue<bool>("AutoResize");

				case "NoSkip":
					return this.Parent.GetType() != typeof(GridColumnsNode);

				case "AllowRuntimeColumnSelection":
					// The grandparent is read as a GridNode, so this is shown only for columns of
					// a grid that itself allows runtime column selection.
					return this.Parent is GridColumnsNode && (((BaseDesignerNode)this.Parent).Parent as GridNode).AllowRuntimeColumnSelection;

				case "SelectedByDefault":
					return this.Parent is GridColumnsNode && (((BaseDesignerNode)this.Parent).Parent as GridNode).AllowRuntimeColumnSelection && this.AllowRuntimeColumnSelection;

				case "ConditionalCellClasses":
					return this.Parent is GridColumnsNode;

				case "DescriptionTheme":
					// A description class is offered only when there is a non-empty description
					// and the node is not a grid column.
					return !string.IsNullOrEmpty(Convert.ToString(propertyBag.GetPropertyValue<string>("Description"))) && this.Parent.GetType() != typeof(GridColumnsNode);

				case "LeftText":
				case "RightText":
					return Visible && this.Parent.GetType() != typeof(GridColumnsNode);

				case "LeftTextTheme":
					return Visible && !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("LeftText")) && this.Parent.GetType() != typeof(GridColumnsNode);

				case "RightTextTheme":
					return Visible && !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("RightText")) && this.Parent.GetType() != typeof(GridColumnsNode);

				case "Tooltip":
					return propertyBag.GetPropertyValue<bool>("Visible");

				case "AlternateText":
					return IsImageAttribute(propertyBag.GetPropertyValue<KBObjectReference>("attribute"), this.FormDesignerPart.Model);
				case "ShowInExtraSmall":
				case "ShowInSmall":
				case "ShowInMedium":
				case "ShowInLarge":
					// The four responsive visibility flags apply only to grid columns on
					// responsive forms.
					return this.Parent is GridColumnsNode && (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive;
			}

			throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
		}

		// False for a null reference, for a reference that does not resolve to an Attribute, and
		// for non-image types.
		private bool IsImageAttribute(KBObjectReference kbObjectReference, KBModel model)
		{
			switch (kbObjectReference != null)
			{
				case false:
				break;

				case true:
					Attribute attribute = kbObjectReference.GetKBObject(model) as Attribute;

					if (attribute != null)
					{
						return attribute.Type == eDBType.IMAGE;
					}
				break;
			}

			return false;
		}

		#region IWebFormGenerator Members

		public string GenerateWebDescription
		{
			// Builds a separate description text block named from InternalName, with an empty
			// class when no description theme is set.
			get { return WebForm.TextBlock(String.Format("TextBlock_att_{0}", this.InternalName), DescriptionTheme != null ? DescriptionTheme.ToString() : string.Empty, Description); }
		}

		// Collects control properties for a standalone attribute. GxFormat stores the position of
		// Format in Enum.GetValues, which lists values in order of their underlying numbers; the
		// third value gives 2. The entries added after ControlInfo use Add, which throws if
		// ControlInfo already wrote the same key.
		private Dictionary<string, object> GetPropertiesForAttributesSectionAttribute()
		{
			Dictionary<string, object> properties = new Dictionary<string, object>();
			properties.Add("GxFormat", Array.IndexOf(Enum.GetValues(typeof(Format_Enum)), Format));

			ControlInfoNode ctrlInfo;
			if ((ctrlInfo = this.SelectSingleElement("ControlInfo") as ControlInfoNode) != null)
			{
				ctrlInfo.GetControlInfoProperties(properties);
			}

			properties.Add("AutoResize", AutoResize);

			if (!string.IsNullOrEmpty(Tooltip))
			{
				// Quotes in the tooltip are processed by WebLayoutHelper before they are stored as
				// the title.
				properties.Add("title", WebLayoutHelper.ParseQuotesInText(this.Tooltip));
			}

			if (!string.IsNullOrEmpty(AlternateText))
			{
				properties.Add("alt", AlternateText);
			}

			// Explicit sizes are written only when AutoResize is off, and only those that are
			// non-empty.
			if (!AutoResize)
			{
				if (!string.IsNullOrEmpty(Width))
				{
					properties.Add("GxWidth", Width);
				}
				if (!string.IsNullOrEmpty(Height))
				{
					properties.Add("GxHeight", Height);
				}
			}

			return properties;
		}

		// The same data as the section version, but under grid-column keys such as ColAutoResize
		// and ColWidth. ReturnOnClick also makes the column read-only. GxFormat is added last
		// here.
		private Dictionary<string, object> GetPropertiesForGridAttribute()
		{
			Dictionary<string, object> properties = new Dictionary<string, object>();
			properties.Add("ReturnOnClick", ReturnOnClick);

			if (ReturnOnClick)
			{
				properties.Add("ColReadOnly", true);
			}

			ControlInfoNode ctrlInfo;
			if ((ctrlInfo = this.SelectSingleElement("ControlInfo") as ControlInfoNode) != null)
			{
				ctrlInfo.GetControlInfoProperties(properties);
			}

			properties.Add("ColAutoResize", AutoResize);

			if (!string.IsNullOrEmpty(Tooltip))
			{
				properties.Add("title", WebLayoutHelper.ParseQuotesInText(this.Tooltip));
			}

			if (!string.IsNullOrEmpty(AlternateText))
			{
				properties.Add("alt", AlternateText);
			}

			if (!AutoResize)
			{
				if (!string.IsNullOrEmpty(Width))
				{
					properties.Add("ColWidth", Width);
				}
				if (!string.IsNullOrEmpty(Height))
				{
					properties.Add("Height", Height);
				}
			}

			properties.Add("GxFormat", Array.IndexOf(Enum.GetValues(typeof(Format_Enum)), this.Format));

			return properties;
		}

		// Produces classic form markup. A grid column becomes one GridAttribute entry; any other
		// placement emits an optional left text block, the attribute control and an optional right
		// text block, in that order.
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

			if (this.Parent is GridColumnsNode)
			{
				Dictionary<string, object> gridProperties = GetPropertiesForGridAttribute();
				// The column class marks the column as sortable only when an order exists for this
				// attribute and the settings ask for server-side header sorting.
				gridProperties["ColumnClass"] = string.Join(" ", WebLayoutHelper.GetHTMLColumnClasses(this.OrderExistsForAttribute() && this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().GenerateColumnHeaderSortingInServer));

				sb.Append(WebForm.GridAttribute((string)this.Attribute.GetName(this.FormDesignerPart.Model), this.Theme != null ? this.Theme.ToString() : string.Empty, Description, this.Visible, null, gridProperties));
			}
			else
			{
				string attributeName = (string)this.Attribute.GetName(this.FormDesignerPart.Model);
				Dictionary<string, object> properties = GetPropertiesForAttributesSectionAttribute();

				if (!string.IsNullOrEmpty(LeftText))
				{
					sb.Append(WebForm.TextBlock(String.Format("{0}_att_LeftText", this.InternalName), this.LeftTextTheme != null ? this.LeftTextTheme.ToString() : string.Empty, LeftText));
				}

				sb.Append(WebForm.Attribute(attributeName, this.Theme != null ? this.Theme.ToString() : string.Empty, null, properties));

				if (!string.IsNullOrEmpty(RightText))
				{
					sb.Append(WebForm.TextBlock(String.Format("{0}_att_RightText", this.InternalName), this.RightTextTheme != null ? this.RightTextTheme.ToString() : string.Empty, RightText));
				}
			}

			return sb.ToString();
		}
		#endregion

		#region IAbstractWebFormGenerator Members

		// The abstract form uses the responsive layout helpers: a grid-column or section variant,
		// chosen by the parent as in GetWebForm.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			if (this.Parent is GridColumnsNode)
			{
				return this.GetResponsiveWebFormGrid();
			}
			return this.GetResponsiveWebFormAttributesSection();
		}

		#endregion

		private string GetResponsiveWebFormAttributesSection()
		{
			Dictionary<string, object> properties = GetPropertiesForAttributesSectionAttribute();
			this.AppendAbstractSpecificProperties(properties);

			return WebLayoutHelper.Attribute((string)this.Attribute.GetName(this.FormDesignerPart.Model),
				(Theme != null) ? Theme.ToString() : string.Empty,
				Description,
				null,
				properties);
		}

		// Sets labelPosition to "None" when there is no description or when WebFormHelper says a
		// separate description control is generated, so the attribute's own label is turned off.
		private void AppendAbstractSpecificProperties(Dictionary<string, object> properties)
		{

			if (string.IsNullOrEmpty(this.Description) ||
				WebFormHelper.ShouldGenerateSeparateDescription(this))
			{
				properties["labelPosition"] = "None";
			}
		}

		// Column classes also carry the four per-screen-size visibility flags, and ColVisible
		// carries Visible, which the classic grid path passes as an argument instead.
		private string GetResponsiveWebFormGrid()
		{
			Dictionary<string, object> properties = this.GetPropertiesForGridAttribute();
			properties["ColumnClass"] = string.Join(" ", WebLayoutHelper.GetResponsiveColumnClasses(this.OrderExistsForAttribute() && this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().GenerateColumnHeaderSortingInServer,
				this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge).ToArray());
			properties["ColVisible"] = this.Visible;

			return WebLayoutHelper.SimpleGridAttribute((string)this.Attribute.GetName(this.FormDesignerPart.Model),
					this.Theme != null ? this.Theme.ToString() : string.Empty,
					Description,
					null,
					properties);
		}

		// Requires an enclosing GridNode, since its result is used without a null check. True when
		// the grid generates the order-by control and one of its SimpleOrderNode children
		// references the same attribute, compared by EntityKey.
		private bool OrderExistsForAttribute()
		{
			GridNode gridNode = this.GetParent<GridNode>();
			return gridNode.ShouldGenerateOrderByUserControl() && gridNode.GetChildByType<OrdersNode>().GetChildrenByType<SimpleOrderNode>().Any(so => so.Attribute.EntityKey == this.Attribute.EntityKey);
		}

		// An iterator, so nothing is created until the result is enumerated. It yields up to four
		// variables, each tagged with the variable id declared on the class.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varParts)
		{
			if (this.SelectedKey && this.NeedShowGridKey)
			{
				// Create the GridKey variable (used for Metadata purposes)
				Variable gridKey = new Variable(varParts);
				gridKey.AttributeBasedOn = this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Attribute;
				yield return new FormVariable(gridKey, "GridKey");
			}

			// The visibility variable is needed only for visible attributes in a grid that has
			// runtime column selection and generates grid settings.
			if (this.Visible && this.NeedsIsVisibleVariable())
			{
				Variable isVisible = new Variable(varParts);
				isVisible.Type = eDBType.BOOLEAN;
				yield return new FormVariable(isVisible, "IsVisibleVariable");
			}

			if (GenerateRowSelectionVariable)
			{
				Variable s = new Variable(varParts);
				s.AttributeBasedOn = this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Attribute;
				yield return new FormVariable(s, "RowSelectionVariable");
			}

			BaseGridNode gridNode = this.GetParent<BaseGridNode>();

			// A summary variable is added when the grid lists this node in its selection summary.
			if (gridNode != null && gridNode.ContainsGridItemInSummary(this))
			{
				Variable summarySelection = new Variable(varParts);
				summarySelection.AttributeBasedOn = this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Attribute;
				yield return new FormVariable(summarySelection, "SelectionSummaryVariable");
			}
		}

		// Uses the nearest AttributesNode, then the nearest FiltersNode, and falls back to "Left"
		// when neither encloses the node.
		public string DescriptionLayout
		{
			get
			{
				IDescriptionsLayout layoutNode = CommonHelpers.GetParentType<AttributesNode>(this);

				if (layoutNode == null)
				{
					layoutNode = CommonHelpers.GetParentType<FiltersNode>(this);
				}
				return (layoutNode != null) ? layoutNode.DescriptionsLayout : "Left";
			}
		}

		// Looks only at the nearest MultipleSelectionNode and its direct BaseGridNode child; true
		// only when this node is among that grid's data attributes.
		private bool IsMultirowGridData
		{
			get
			{
				MultipleSelectionNode multipleSelection = CommonHelpers.GetParentType<MultipleSelectionNode>(this);
				if (multipleSelection != null)
				{
					BaseGridNode baseGrid = multipleSelection.GetChildByType<BaseGridNode>();
					if (baseGrid != null)
					{
						return baseGrid.GridAttributes.Contains(this);
					}
				}

				return false;
			}
		}

		// True only for a grid data attribute, and then only if the grid needs a grid key.
		internal bool NeedShowGridKey
		{
			get
			{
				BaseGridNode gridNode;
				if ((gridNode = this.GetParent<BaseGridNode>()) != null && gridNode.GridAttributes.Contains(this))
				{
					return gridNode.NeedGenerateGridKey;
				}
				return false;
			}
		}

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

		public Dictionary<string, object> GetPropertiesForGridControl()
		{
			return GetPropertiesForGridAttribute();
		}

		// Attributes whose data type cannot be selected never get a row-selection variable.
		// Otherwise the grid must list this node as grid data, use the new row selection and
		// report multirow selection; the three out values of HasMultirrow are not used.
		public bool GenerateRowSelectionVariable
		{
			get
			{
				if (EDBTypeHelper.IsSelectionUnsupportedDataType(this.Attribute, this.FormDesignerPart.Model))
				{
					return false;
				}

				BaseGridNode gridNode;
				if ((gridNode = this.GetParent<BaseGridNode>()) != null)
				{
					if (gridNode.GridAttributes.Contains(this))
					{
						if (gridNode.ShouldGenerateNewRowSelection())
						{
							bool hasSecurity;
							bool hasFilterCondition;
							bool hasRequiredFilterCondition;
							return gridNode.HasMultirrow(out hasSecurity, out hasFilterCondition, out hasRequiredFilterCondition);
						}
					}
				}

				return false;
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

		// Writes one line assigning the header class. With classes A and B the line reads:
		// Name.ColumnHeaderClass = ThemeClass:A + !" " + ThemeClass:B. The responsive path tests
		// only whether an order exists, while the classic path also requires server-side header
		// sorting.
		internal void AppendColumnHeaderInitialization(StringBuilder sb)
		{
			string attributeName = (string)this.Attribute.GetName(this.FormDesignerPart.Model);
			List<string> columnClasses;

			if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive)
			{
				columnClasses = WebLayoutHelper.GetResponsiveColumnClasses(OrderExistsForAttribute(),
					ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
			}
			else
			{
				columnClasses = WebLayoutHelper.GetHTMLColumnClasses(OrderExistsForAttribute() && this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().GenerateColumnHeaderSortingInServer);
			}

			string columnHeaderClassesString = string.Join(" + !\" \" + ",
				columnClasses.Select(s => "ThemeClass:" + s).ToArray());

			sb.AppendLine(attributeName + ".ColumnHeaderClass = " + columnHeaderClassesString);
		}

		// Writes the column-class assignment for a grid row. Without conditional classes it is one
		// line; with them it is a Do Case block.
		public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
		{
			string attributeName = (string)this.Attribute.GetName(this.FormDesignerPart.Model);
			List<string> columnClasses;
			string columnClassesString;

			if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive)
			{
				columnClasses = WebLayoutHelper.GetResponsiveColumnClasses(OrderExistsForAttribute(),
					ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
			}
			else
			{
				columnClasses = WebLayoutHelper.GetHTMLColumnClasses(OrderExistsForAttribute() && this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().GenerateColumnHeaderSortingInServer);
			}

			if (this.ConditionalCellClasses != null && !Jalnora.Common.Collections.Enumerable.IsEmpty(this.ConditionalCellClasses.ConditionalClasses))
			{
				// Each Case branch joins the column classes with that condition's class; rowClass
				// is not included in these branches.
				columnClassesString = string.Join(" + !\" \" + ",
					columnClasses.Select(c => "ThemeClass:" + c).ToArray());

				sb.AppendLine("Do Case");
				foreach (var condClass in this.ConditionalCellClasses.ConditionalClasses)
				{
					sb.AppendLine("Case " + condClass.Condition);
					sb.AppendLine(attributeName + ".ColumnClass = " + columnClassesString + " + !\" \" + ThemeClass:" + condClass.ClassName);
				}
				sb.AppendLine("Otherwise");

				if (!string.IsNullOrEmpty(rowClass))
				{
					// rowClass is appended only after the Case branches are written, so only the
					// Otherwise branch carries it. With classes A and row class R, the Otherwise
					// line ends with ThemeClass:A + !" " + ThemeClass:R.
					columnClasses.Add(rowClass);
				}

				columnClassesString = string.Join(" + !\" \" + ",
					columnClasses.Select(c => "ThemeClass:" + c).ToArray());

				sb.AppendLine(attributeName + ".ColumnClass = " + columnClassesString);
				sb.AppendLine("EndCase");
			}
			else
			{
				if (!string.IsNullOrEmpty(rowClass))
				{
					columnClasses.Add(rowClass);
				}

				columnClassesString = string.Join(" + !\" \" + ",
					columnClasses.Select(c => "ThemeClass:" + c).ToArray());

				sb.AppendLine(attributeName + ".ColumnClass = " + columnClassesString);
			}
		}


		// Classic forms hide the attribute control itself. Responsive forms hide the attribute
		// when WebFormHelper.ShouldHideItem says so, and otherwise hide its table container, named
		// through the "TableContainer" control id.
		private void HideAttribute(StringBuilder sb)
		{
			if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Classic)
			{
				sb.AppendLine((string)this.Attribute.GetName(this.FormDesignerPart.Model) + ".Visible = False");
			}
			else if (WebFormHelper.ShouldHideItem(this))
			{
				sb.AppendLine((string)this.Attribute.GetName(this.FormDesignerPart.Model) + ".Visible = False");
			}
			else
			{
				sb.AppendLine(this.GetTableContainerControlName() + ".Visible = False");
			}
		}

		// Invisible attributes are hidden at initialization unless they are grid columns or sit
		// inside a FreeStyleGridNode; AppendFreeStyleRefreshCode hides them without those
		// exclusions.
		public void AppendInitializationCode(StringBuilder sb)
		{
			if (!this.Visible)
			{
				if (!(this.Parent is GridColumnsNode) && !this.IsInsideParentType<FreeStyleGridNode>())
				{
					HideAttribute(sb);
				}
			}
		}

		public void AppendFreeStyleRefreshCode(StringBuilder sb)
		{
			if (!this.Visible)
			{
				HideAttribute(sb);
			}
		}

		#region IGridAttributeNode

		// Reads the type directly from the resolved attribute, so the reference must resolve to an
		// Attribute.
		public eDBType DataType
		{
			get
			{
				Attribute attribute = this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Attribute;

				return attribute.Type;
			}
		}

		public ITypedObject TypeInfo
		{
			get { return this.GetAttribute(); }
		}

		// The value expression is the plain attribute name, and EffectiveVarAttName returns the
		// same string.
		public string ValueExpression
		{
			get
			{
				Attribute attribute = this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Attribute;
				return attribute.Name;
			}
		}

		public string EffectiveVarAttName
		{
			get { return ValueExpression; }
		}

		// This node always reports itself as not required.
		public bool Required
		{
			get { return false; }
		}

		#endregion

		// True when the description class differs from the context default computed by
		// GetDescriptionThemeDefaultValue; the two are compared by their string forms.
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
			return String.Empty;
		}

		public string GetContextualHelpImageControlName()
		{
			return null;
		}

		public string GetDescriptionTheme()
		{
			return this.DescriptionTheme != null ? this.DescriptionTheme.ToString() : string.Empty;
		}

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
			return this.LeftTextTheme != null ? this.LeftTextTheme.ToString() : string.Empty;
		}

		public string GetRightTextTheme()
		{
			return this.RightTextTheme != null ? this.RightTextTheme.ToString() : string.Empty;
		}

		// Splits the comma-separated list from the settings and trims each entry, so "A, B" gives
		// "A" and "B".
		public string[] GetAvailableClasses()
		{
			return this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AvailableConditionalClasses
				.Split(',').Select(s => s.Trim()).ToArray();
		}

		// Grid columns and other placements point to different help pages.
		public override int GetHelpPageId()
		{
			if (this.Parent is GridColumnsNode)
			{
				return 20007;

			}
			return 19988;
		}

		// Explicit IGridItem implementation that returns the node's own InternalName.
		string IGridItem.InternalName
		{
			get { return this.InternalName; }
		}
	}
}
