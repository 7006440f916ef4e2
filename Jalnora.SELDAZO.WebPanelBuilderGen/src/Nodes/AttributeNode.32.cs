/*
 * Describes a form-designer node for a knowledge-base attribute placed on a web panel. The
 * class-level attributes declare the controls, variables and icons generated for it, each named
 * from a pattern built on the node's internal name. The node validates where it is placed and
 * supplies default values for its properties through GetDefaultValue, which answers by property
 * name. Several defaults chain: ShowInSmall follows ShowInMedium, and ShowInMedium follows
 * ShowInLarge. Others depend on where the node sits in the tree (grid columns, filters, an
 * attributes group) and on the transaction that GetRelatedTransaction finds from the enclosing
 * grid.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Linq;
	using Artech.Architecture.Common.Objects;
	using Artech.Common.Diagnostics;
	using Artech.Common.Properties;
	using Artech.Genexus.Common;
	using Artech.Genexus.Common.Objects;
	using Artech.Genexus.Common.Parts;
	using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
	using Jalnora.SELDAZO.Common.Report;
	using Jalnora.SELDAZO.ObjectDesigner;
	using Jalnora.SELDAZO.ObjectDesigner.Commands;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.Types;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
	using LanviRa.Resources;

	// Each ControlDef and VariableDef pattern puts the node's internal name in place of
	// {InternalName}, so an internal name of Customer gives a variable named GridKey_Customer and
	// a label control named TextBlock_var_Customer.
	[ControlDefAttribute("RunTimeSelectionTextBlock", ControlType_Enum.Both, ControlVisibilityType_Enum.Generable, "RunTimeSelection_TextBlock_{InternalName}", true)]
	[ControlDefAttribute("ColumnsFilterSection", ControlType_Enum.Both, ControlVisibilityType_Enum.Generable, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDefAttribute("RequiredTextBlock", ControlType_Enum.Both, ControlVisibilityType_Enum.Generable, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDefAttribute("TableContainer", ControlType_Enum.Both, ControlVisibilityType_Enum.Generable, "Table_Container_{InternalName}", true)]
	[ControlDefAttribute("GridSettingsContainer", ControlType_Enum.Both, ControlVisibilityType_Enum.Generable, "{InternalName}_GridSettingsContainer", true)]
	[NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(Icons), InternalNameVisible = true, InternalNameReadonly = true, CaptionProperties = "Attribute", ImageProperties = "NoSkip: Visible:Required")]
	[ControlDefAttribute("ContextHelpImage", ControlType_Enum.Both, ControlVisibilityType_Enum.Generable, "{InternalName}_att_ContextHelpImage", true)]
	[ControlDefAttribute("RightText", ControlType_Enum.Both, ControlVisibilityType_Enum.Generable, "{InternalName}_var_RightText", true)]
	[VariableDefAttribute("AggregationVariable", VariableVisibilityType_Enum.Generable, "Aggregation_{InternalName}", true)]
	[VariableDefAttribute("RowSelectionVariable", VariableVisibilityType_Enum.Generable, "S_{InternalName}", true)]
	[VariableDefAttribute("GridKey", VariableVisibilityType_Enum.Generable, "GridKey_{InternalName}", true)]
	[VariableDefAttribute("IsVisibleVariable", VariableVisibilityType_Enum.Generable, "IsVisible_{InternalName}", true)]
	[VariableDefAttribute("SelectionSummaryVariable", VariableVisibilityType_Enum.Generable, "SelectionSummary_{InternalName}", true)]
	[ControlDefAttribute("Label", ControlType_Enum.Both, ControlVisibilityType_Enum.Generable, "TextBlock_var_{InternalName}", true)]
	[ControlDefAttribute("LeftText", ControlType_Enum.Both, ControlVisibilityType_Enum.Generable, "{InternalName}_var_LeftText", true)]
	[IconDefAttribute("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(Icons))]
	[IconDefAttribute("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
	public partial class AttributeNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, IGetCommands, IDataItem, ICustomizableColumn
	{
		#region Responsive Design

		// Its default is read from ShowInLarge in GetDefaultValue, so without its own value,
		// medium visibility mirrors large.
		[BaseDesignerNodeDefaultValueResolver("ShowInLarge")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		[Category("Responsive Design")]
		public bool ShowInMedium
		{
			get
			{
				return GetPropertyValue<bool>("ShowInMedium");
			}
			set
			{
				SetPropertyValue("ShowInMedium", value);
			}
		}

		// Heads the visibility chain: its declared default of true flows to ShowInMedium and from
		// there to ShowInSmall through GetDefaultValue.
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		[DefaultValue(true)]
		[Category("Responsive Design")]
		public bool ShowInLarge
		{
			get
			{
				return GetPropertyValue<bool>("ShowInLarge");
			}
			set
			{
				SetPropertyValue("ShowInLarge", value);
			}
		}

		#endregion

		// Each failed check adds one error positioned at this node and returns false at once, so a
		// call reports at most one error; the multirow grid check runs first.
		protected override bool InternalValidateData(OutputMessages output)
		{
			ControlInfoNode controlInfoNode;
			if (IsMultirowGridData)
			{
				output.Add(new OutputError(Resources.AttributeNotAllowedInMultirowGridData, MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}
			// A node with no ControlInfoNode child passes; only an explicit TextBlock control type
			// is rejected.
			controlInfoNode = GetChildByType<ControlInfoNode>();
			if (controlInfoNode != null && controlInfoNode.ControlType == ControlTypes.ControlType_Enum.TextBlock)
			{
				output.Add(new OutputError(Resources.ControlCannotBeTextBox, MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}
			return true;
		}

		#region INodeGetDefaultValue Members
		// Returns true with the computed value for most properties; for Theme, LeftTextTheme,
		// RightTextTheme and AlternateText it returns whether a non-null value was produced, and
		// an unknown property name throws.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "ShowInMedium":
					value = properties.GetPropertyValue<bool>("ShowInLarge");
					return true;
				case "ShowInSmall":
					value = properties.GetPropertyValue<bool>("ShowInMedium");
					return true;
				case "ShowInExtraSmall":
					// Inside a grid bound to a transaction, the node stays visible on extra small
					// screens only when the first transaction attribute with the same name is a
					// key; outside such a grid, only the parent's first child is shown.
					BaseGridNode baseGridNode = GetParentBaseGridNode();
					if (baseGridNode != null && baseGridNode.Transaction != null)
					{
						IEnumerable<TransactionAttribute> trnAttributes = (this.GetKBModel().GetObject(baseGridNode.Transaction) as Transaction).Structure.GetAttributes()
							.Where(tAtt => tAtt.Name == (Attribute == null ? null : (this.GetKBModel().GetObject(Attribute) as Jalnora.Genexus.Common.Objects.Attribute)?.Name));
						value = trnAttributes != null && trnAttributes.Count() > 0 && trnAttributes.First().IsKey;
					}
					else
						value = Parent.Children.First() == this;
					return true;
				// With no attribute chosen the default is true; otherwise the attribute's own
				// AutoResize setting is copied.
				case "AutoResize":
					if (properties.GetPropertyValue<KBObjectReference>("Attribute") == null)
						value = true;
					else
						value = GetAttribute().GetPropertyValue<bool>("AutoResize");
					return true;
				case "Height":
				case "Width":
					// The size is an empty string when no attribute is set, when the attribute
					// can't be loaded, or when the node sits directly under grid columns;
					// otherwise Width reads GxWidth and Height reads GxHeight from the attribute.
					if (properties.GetPropertyValue<KBObjectReference>("Attribute") == null)
					{
						value = "";
						return true;
					}
					Jalnora.Genexus.Common.Objects.Attribute sizeAttribute = GetAttribute();
					if (sizeAttribute == null || Parent is GridColumnsNode)
						value = "";
					else
						value = sizeAttribute.GetPropertyValue<string>(propertyName == "Width" ? "GxWidth" : "GxHeight");
					return true;
				case "Description":
					// With no attribute, the description is derived from the internal name
					// instead.
					if (properties.GetPropertyValue<KBObjectReference>("Attribute") == null)
					{
						value = GetDescriptionFromInternalName(properties.GetPropertyValue<string>("InternalName"));
						return true;
					}
					Jalnora.Genexus.Common.Objects.Attribute descriptionAttribute = GetAttribute();
					// Directly under GridColumnsNode the description is built with the last
					// argument false, elsewhere with true; the transaction passed in is null
					// unless the node is one of its grid's attributes.
					if (Parent.GetType() == typeof(GridColumnsNode))
						value = GetAttributeDescription(GetRelatedTransaction(), descriptionAttribute, false);
					else
						value = GetAttributeDescription(GetRelatedTransaction(), descriptionAttribute, true);
					return true;
				case "DescriptionTheme":
					value = GetDescriptionThemeDefaultValue();
					return true;
				case "Theme":
					value = null;
					// The grid-columns check comes first: bitmap attributes get
					// Attribute_Image_Grid and others Attribute_Grid. With no attribute set, the
					// value stays null and the method returns false. After that, filters get
					// Attribute_Filter, attribute groups under a grid or multiple selection get
					// Attribute_Box, and the rest get Attribute_Trn.
					if (Parent.GetType() == typeof(GridColumnsNode))
					{
						if (properties.GetPropertyValue<KBObjectReference>("Attribute") != null)
						{
							if (GetAttribute().Type == eDBType.BITMAP)
								value = new ClassType(this.GetKBModel(), "Attribute_Image_Grid");
							else
								value = new ClassType(this.GetKBModel(), "Attribute_Grid");
						}
					}
					else if (IsInsideParentType<FiltersNode>())
						value = new ClassType(this.GetKBModel(), "Attribute_Filter");
					else
					{
						AttributesNode attributesNode = GetParent<AttributesNode>();
						if (attributesNode != null && (attributesNode.Parent is BaseGridNode || attributesNode.Parent is MultipleSelectionNode))
							value = new ClassType(this.GetKBModel(), "Attribute_Box");
						else
							value = new ClassType(this.GetKBModel(), "Attribute_Trn");
					}
					return value != null;
				case "LeftTextTheme":
					// Any root generator type other than the enum's default value gets
					// TextBlock_LeftText; the default type falls back to SideLabel.
					if ((this.GetRootNode() as WebFormNode).Type != default(WebFormGenerators_Enum))
						value = new ClassType(this.GetKBModel(), "TextBlock_LeftText");
					else
						value = new ClassType(this.GetKBModel(), "SideLabel");
					return value != null;
				case "RightTextTheme":
					// Same rule as the left text, with TextBlock_RightText for non-default
					// generator types.
					if ((this.GetRootNode() as WebFormNode).Type != default(WebFormGenerators_Enum))
						value = new ClassType(this.GetKBModel(), "TextBlock_RightText");
					else
						value = new ClassType(this.GetKBModel(), "SideLabel");
					return value != null;
				case "AlternateText":
					value = null;
					// Only image attributes get alternate text, built from the description;
					// otherwise the value stays null and the method returns false.
					if (IsImageAttribute(properties.GetPropertyValue<KBObjectReference>("attribute"), this.GetKBModel()))
						value = GetAlternateText(properties.GetPropertyValue<string>("description"), this.GetKBModel());
					return value != null;
				case "SelectedKey":
					value = false;
					Transaction relatedTransaction = GetRelatedTransaction();
					// True only when there is a related transaction and its root-level primary key
					// holds an attribute with the same name as this node's attribute.
					if (relatedTransaction != null && relatedTransaction.Structure.Root.PrimaryKey.Find(delegate(TransactionAttribute trnAtt) { return trnAtt.Name == (Attribute == null ? null : (this.GetKBModel().GetObject(Attribute) as Jalnora.Genexus.Common.Objects.Attribute)?.Name); }) != null)
						value = true;
					return true;
				default:
					// Any property without a case here is reported with both the property name and
					// the node's name.
					throw new WebPanelDesignerException(string.Format(Resources.DefaultValueNotDefined, propertyName, Name));
			}
		}
		#endregion

		// Returns null unless an ancestor grid lists this node in its GridAttributes and has a
		// transaction set, so a node under a grid but outside that list gets no transaction.
		private Transaction GetRelatedTransaction()
		{
			BaseGridNode baseGridNode = GetParent<BaseGridNode>();
			if (baseGridNode == null || !baseGridNode.GridAttributes.Contains(this))
				return null;
			if (baseGridNode.Transaction != null)
				return this.GetKBModel().GetObject(baseGridNode.Transaction) as Transaction;
			return null;
		}

		// Delegates to the shared GetDefaultDescriptionTheme helper called on this node.
		private ClassType GetDescriptionThemeDefaultValue()
		{
			return this.GetDefaultDescriptionTheme();
		}
	}
}
