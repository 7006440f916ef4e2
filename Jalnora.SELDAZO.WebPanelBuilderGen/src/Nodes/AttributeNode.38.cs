/*
 * Describes one attribute placed on a web panel form in the designer, and supplies the generated
 * controls, variables and icons attached to it, its responsive visibility flags, a validation rule
 * and computed defaults for many of its properties. The designer asks GetDefaultValue for a
 * property by name and passes the node's property bag. The answer comes from the referenced
 * knowledge-base attribute, the transaction of an enclosing grid, the node's parent type or the
 * root form's generator. GetRelatedTransaction supplies that transaction only when this node is
 * one of the grid's own attributes.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Runtime.CompilerServices;
using Jalnora.Architecture.Common.Categories;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Architecture.UI.Framework.Helpers;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Categories;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Types;
using Jalnora.Common.Diagnostics;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using LanviRa.Resources;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each ControlDef and VariableDef gives a name pattern containing the {InternalName}
	// placeholder, so every attribute node gets its own distinctly named controls and variables.
	[ControlDef("GridSettingsContainer", ControlType_Enum.Property, ControlVisibilityType_Enum.Internal, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.Property, ControlVisibilityType_Enum.Internal, "{InternalName}_att_ContextHelpImage", true)]
	[ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.Property, ControlVisibilityType_Enum.Internal, @"RunTimeSelection_TextBlock_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Property, ControlVisibilityType_Enum.Internal, @"{InternalName}_ColumnsFilterSection", true)]
	[NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameReadonly = true, CaptionProperties = "Attribute", ImageProperties = "NoSkip: Visible:Required")]
	[ControlDef("Label", ControlType_Enum.Property, ControlVisibilityType_Enum.Internal, "TextBlock_var_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Internal, @"S_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Internal, @"SelectionSummary_{InternalName}", true)]
	[VariableDef("AggregationVariable", VariableVisibilityType_Enum.Internal, @"Aggregation_{InternalName}", true)]
	[VariableDef("GridKey", VariableVisibilityType_Enum.Internal, @"GridKey_{InternalName}", true)]
	[VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.Internal, @"IsVisible_{InternalName}", true)]
	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(LanviRa.Resources.Icons))]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Property, ControlVisibilityType_Enum.Internal, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.Property, ControlVisibilityType_Enum.Internal, @"Table_Container_{InternalName}", true)]
	[ControlDef("RightText", ControlType_Enum.Property, ControlVisibilityType_Enum.Internal, @"{InternalName}_var_RightText", true)]
	[IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
	[ControlDef("LeftText", ControlType_Enum.Property, ControlVisibilityType_Enum.Internal, "{InternalName}_var_LeftText", true)]
	public partial class AttributeNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, IGetCommands, IDataItem, ICustomizableColumn
	{
		#region Properties that are editable from the designer


		// ShowInMedium's default resolves to the current ShowInLarge value, and ShowInSmall's
		// resolves to ShowInMedium (see GetDefaultValue). An untouched chain therefore follows
		// ShowInLarge, whose declared default is true.
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("ShowInLarge")]
		[Category("Responsive Design")]
		public bool ShowInMedium
		{
			get
			{
				// The value lives in the node's property bag under this exact key, the same string
				// GetDefaultValue matches on.
				return GetPropertyValue<bool>("ShowInMedium");
			}
			set
			{
				this.SetPropertyValue("ShowInMedium", value);
			}
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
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
				this.SetPropertyValue("ShowInLarge", value);
			}
		}

		#endregion



		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override bool InternalValidateData(OutputMessages output)
		{
			// Attribute nodes are rejected in multirow grid data. The error carries a
			// FormDesignerPosition for this node, and validation reports failure.
			if (this.IsMultirowGridData)
			{
				output.AddError(new OutputError(Jalnora.SELDAZO.WebPanelBuilderGen.Resources.Exceptions.GetInvalidInMultiRowGrid(), MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}

			return true;
		}



		// Matches propertyName against a fixed set of names, one branch each. Each branch sets
		// value and returns whether a default exists. AlternateText can return false, and Theme
		// returns false for a grid column with no attribute. An unlisted name throws.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			if (propertyName == "ShowInExtraSmall")
			{
				var baseGridNode = this.GetParentBaseGridNode();

				// Inside a grid bound to a transaction, the attribute shows on extra-small screens
				// only if it is a key attribute of that transaction's structure.
				if (baseGridNode != null && baseGridNode.Transaction != null)
				{
					var transaction = baseGridNode.Transaction.GetKBObject(this.Model) as Transaction;
					// The null check on Attribute sits inside the filter, so a node with no
					// attribute matches nothing and the default becomes false.
					var baseAttributes = transaction.Structure.GetAttributes().Where(tAtt => Attribute != null && tAtt.Name == Attribute.GetName(this.Model));

					value = baseAttributes != null && baseAttributes.Count() > 0 && baseAttributes.First().IsKey;
					return true;
				}

				// Outside a transaction-bound grid, only the first child of the parent is visible
				// on extra-small screens by default.
				value = this.GetParent().Children.First() == this;
				return true;
			}
			if (propertyName == "ShowInSmall")
			{
				value = properties.GetPropertyValue<bool>("ShowInMedium");
				return true;
			}
			if (propertyName == "ShowInMedium")
			{
				value = properties.GetPropertyValue<bool>("ShowInLarge");
				return true;
			}
			if (propertyName == "AutoResize")
			{
				var attribute = properties.GetPropertyValue<KBObjectReference>("Attribute");
				// With no attribute referenced, AutoResize defaults to true; otherwise it copies
				// the attribute's own AutoResize.
				if (attribute == null)
				{
					value = true;
					return true;
				}

				value = this.GetAttribute().GetPropertyValue<bool>("AutoResize");
				return true;
			}
			if (propertyName == "Height" || propertyName == "Width")
			{
				var attribute = properties.GetPropertyValue<KBObjectReference>("Attribute");
				var gxAttribute = attribute != null ? this.GetAttribute() : null;

				// Grid columns and nodes without an attribute get an empty size. Otherwise Width
				// maps to the attribute's GxWidth and Height to GxHeight.
				if (gxAttribute == null || this.GetParent() is GridColumnsNode)
				{
					value = "";
					return true;
				}

				value = gxAttribute.GetPropertyValue<string>(propertyName == "Width" ? "GxWidth" : "GxHeight");
				return true;
			}
			if (propertyName == "SelectedKey")
			{
				// False unless the node belongs to a transaction-bound grid and its attribute is
				// in the primary key of the transaction's root level.
				value = false;

				var transaction = GetRelatedTransaction();
				if (transaction == null)
					return true;

				var gxAttr = Attribute != null ? Attribute.GetKBObject(this.Model) as Jalnora.Genexus.Common.Objects.Attribute : null;
				if (gxAttr == null)
					return true;

				var attr = transaction.Structure.Root.PrimaryKey.Find(trnAtt => trnAtt.Name == gxAttr.Name);
				if (attr != null)
					value = true;

				return true;
			}
			if (propertyName == "Description")
			{
				var attribute = properties.GetPropertyValue<KBObjectReference>("Attribute");
				if (attribute == null)
				{
					// Without an attribute, the description is derived from InternalName.
					value = WebPanelBuilderGenUtils.GetDescriptionFromName(properties.GetPropertyValue<string>("InternalName"));
					return true;
				}

				var gxAttribute = this.GetAttribute();
				// The exact type is compared, so a subclass of GridColumnsNode does not count as a
				// grid column here. The negated flag is passed to GetAttributeDescription.
				bool isGridColumn = this.GetParent().GetType() == typeof(GridColumnsNode);
				value = WebPanelBuilderGenUtils.GetAttributeDescription(GetRelatedTransaction(), gxAttribute, !isGridColumn);
				return true;
			}
			if (propertyName == "AlternateText")
			{
				value = null;

				// Alternate text exists only for image attributes and is taken from the processed
				// description. For any other attribute the method returns false with a null value.
				if (IsImageAttribute(properties.GetPropertyValue<KBObjectReference>("attribute"), this.Model))
					value = Services.Strings.ProcessCSharpString(properties.GetPropertyValue<string>("description"), this.Model);

				return value != null;
			}
			if (propertyName == "DescriptionTheme")
			{
				value = this.GetDescriptionThemeDefaultValue();
				return true;
			}
			if (propertyName == "LeftTextTheme")
			{
				// The Jalnora_WBG_60 generator styles side texts as SideLabel; every other
				// generator uses TextBlock_LeftText.
				if ((this.RootNode as WebFormNode).Generator != WebFormGenerators_Enum.Jalnora_WBG_60)
					value = new ClassType(this.Model, "TextBlock_LeftText");
				else
					value = new ClassType(this.Model, "SideLabel");

				// A new ClassType is never null, so this branch always reports a default.
				return value != null;
			}

			if (propertyName == "RightTextTheme")
			{
				// Same rule as LeftTextTheme, with TextBlock_RightText for generators other than
				// Jalnora_WBG_60.
				if ((this.RootNode as WebFormNode).Generator != WebFormGenerators_Enum.Jalnora_WBG_60)
					value = new ClassType(this.Model, "TextBlock_RightText");
				else
					value = new ClassType(this.Model, "SideLabel");

				return value != null;
			}
			if (propertyName == "Theme")
			{
				value = null;

				// Checks run in order of precedence: a direct GridColumnsNode parent, then any
				// FiltersNode ancestor, then an AttributesNode inside a grid or multiple
				// selection, then the transaction style. A grid column gets Attribute_Image_Grid
				// for BITMAP attributes and Attribute_Grid otherwise. With no attribute it gets no
				// default.
				if (this.GetParent().GetType() == typeof(GridColumnsNode))
				{
					var attribute = properties.GetPropertyValue<KBObjectReference>("Attribute");
					if (attribute != null)
					{
						if (this.GetAttribute().Type == eDBType.BITMAP)
							value = new ClassType(this.Model, "Attribute_Image_Grid");
						else
							value = new ClassType(this.Model, "Attribute_Grid");
					}
					return value != null;
				}

				// Filters are checked before the AttributesNode test, so an attribute inside a
				// filter inside a grid still gets Attribute_Filter.
				if (this.IsInsideParentType<FiltersNode>())
				{
					value = new ClassType(this.Model, "Attribute_Filter");
					return value != null;
				}

				var attributesNode = this.GetParent<AttributesNode>();
				// Attributes grouped under a grid or a multiple selection node use the box style.
				// All remaining attributes fall through to Attribute_Trn.
				bool isGridColumn = attributesNode != null && (attributesNode.GetParent() is BaseGridNode || attributesNode.GetParent() is MultipleSelectionNode);
				if (isGridColumn)
				{
					value = new ClassType(this.Model, "Attribute_Box");
				}
				else
				{
					value = new ClassType(this.Model, "Attribute_Trn");
				}
				return value != null;
			}

			// Any property that uses this method as its default resolver needs a branch above,
			// otherwise asking for its default throws.
			throw new WebPanelDesignerException(string.Format(Jalnora.SELDAZO.WebPanelBuilderGen.Resources.Exceptions.UnknownPropertyDefaultValue, propertyName, this.InternalName));
		}

		// Returns null when there is no enclosing BaseGridNode, when this node is not in that
		// grid's GridAttributes, or when the grid has no transaction. Otherwise it returns the
		// resolved KB object cast with as, which gives null if that object is not a Transaction.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private Transaction GetRelatedTransaction()
		{
			var baseGridNode = this.GetParent<BaseGridNode>();
			if (baseGridNode == null)
				return null;

			if (!baseGridNode.GridAttributes.Contains(this))
				return null;

			if (baseGridNode.Transaction == null)
				return null;

			return baseGridNode.Transaction.GetKBObject(Model) as Transaction;
		}
	}
}
