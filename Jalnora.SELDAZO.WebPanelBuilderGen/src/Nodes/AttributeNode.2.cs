/*
 * Declares the size and responsive-visibility properties of a designer node bound to a
 * knowledge-base attribute. It also validates where that node may be placed and supplies computed
 * defaults for its properties. Values live in the node's property bag. GetDefaultValue derives
 * each unset value from other bag entries, the node's position in the tree, the root web form's
 * generator, or the related transaction's structure. The responsive flags cascade from large to
 * small screens. Any property name GetDefaultValue does not handle raises a
 * WebPanelDesignerException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Diagnostics;
using Artech.Common.Collections;
using Artech.Common.Location;
using Artech.Common.Properties;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Reference;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.WebComponents;
using Artech.Genexus.Common.Parts.WebPanel;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Types;


using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;

using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Defines an attribute node
	/// Generates one web control.
	/// </summary>
	[ControlDef("Label", ControlType_Enum.Standard, ControlVisibilityType_Enum.Hidden, "TextBlock_var_{InternalName}", true)]
	[ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.Standard, ControlVisibilityType_Enum.Hidden, "RunTimeSelection_TextBlock_{InternalName}", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Standard, ControlVisibilityType_Enum.Hidden, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.Standard, ControlVisibilityType_Enum.Hidden, "{InternalName}_var_LeftText", true)]
	[ControlDef("RightText", ControlType_Enum.Standard, ControlVisibilityType_Enum.Hidden, "{InternalName}_var_RightText", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.Standard, ControlVisibilityType_Enum.Hidden, "{InternalName}_att_ContextHelpImage", true)]
	[NodeDefinition("Attribute", false, "Attribute", CaptionProperties = "Attribute", ImageProperties = "ElementRelativePosition: Visible:Required", InternalNameVisible = true, InternalNameReadonly = true)]
	[VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.Hidden, "IsVisible_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Hidden, "SelectionSummary_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Hidden, "S_{InternalName}", true)]
	[VariableDef("GridKey", VariableVisibilityType_Enum.Hidden, "GridKey_{InternalName}", true)]
	[VariableDef("AggregationsCollectionVariable", VariableVisibilityType_Enum.Hidden, "Aggregations_{InternalName}", true)]
	[VariableDef("AggregationVariable", VariableVisibilityType_Enum.Hidden, "Aggregation_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.Standard, ControlVisibilityType_Enum.Hidden, "Table_Container_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.Standard, ControlVisibilityType_Enum.Hidden, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Standard, ControlVisibilityType_Enum.Hidden, "{InternalName}_ColumnsFilterSection", true)]
	[IconDef("InvisibleAtt")]
	[IconDef("NoSkipAtt")]
	public partial class AttributeNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IElementRelativePosition, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, IDataItem, ICustomizableColumn, IStandardGridDataColumn, IStandardGridColumn
	{
		#region Properties

		// Stored in the node's property bag through the NodeProperties accessor; Height below
		// works the same way.
		public string Width
		{
			get { return NodeProperties.Width.GetValue(Properties); }
			set { NodeProperties.Width.SetValue(Properties, value); }
		}

		public string Height
		{
			get { return NodeProperties.Height.GetValue(Properties); }
			set { NodeProperties.Height.SetValue(Properties, value); }
		}

		#region UIBuilder attributes

		// Top of the responsive cascade: it defaults to true, ShowInMedium takes its default from
		// it, and ShowInSmall takes its default from ShowInMedium.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue(true)]
		[Category("Responsive Design")]
		public bool ShowInLarge
		{
			get { return GetPropertyValue<bool>("ShowInLarge"); }
			set { SetPropertyValue("ShowInLarge", value); }
		}

		// When unset, this mirrors ShowInLarge; GetDefaultValue reads ShowInLarge from the bag to
		// produce it.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("ShowInLarge")]
		[Category("Responsive Design")]
		public bool ShowInMedium
		{
			get { return GetPropertyValue<bool>("ShowInMedium"); }
			set { SetPropertyValue("ShowInMedium", value); }
		}

		// When unset, this mirrors ShowInMedium. For example, with ShowInLarge set to false and
		// Medium and Small both unset, Medium resolves to false and so does this one.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("ShowInMedium")]
		[Category("Responsive Design")]
		public bool ShowInSmall
		{
			get { return GetPropertyValue<bool>("ShowInSmall"); }
			set { SetPropertyValue("ShowInSmall", value); }
		}

		// Unlike the other sizes, this default does not follow ShowInSmall. GetDefaultValue
		// derives it from the parent grid's transaction keys or from the node's position among its
		// siblings.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Category("Responsive Design")]
		public bool ShowInExtraSmall
		{
			get { return GetPropertyValue<bool>("ShowInExtraSmall"); }
			set { SetPropertyValue("ShowInExtraSmall", value); }
		}
		#endregion

		#endregion

		#region Validation

		// Reports the first placement problem found and returns false. The base check runs first
		// with the same output, but its return value is not used.
		protected override bool InternalValidateData(OutputMessages output)
		{
			base.InternalValidateData(output);

			// An attribute may not sit inside multirow grid data; this is reported before any
			// control-type check.
			if (IsMultirowGridData)
			{
				output.Add(new OutputError(ValidationMessages.AttributeInMultirowGridData, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
				return false;
			}

			// Chart and Map are the control types rejected on the child ControlInfoNode; a node
			// without that child passes this check.
			ControlInfoNode controlInfo = GetChildByType<ControlInfoNode>();
			bool invalidControl = controlInfo != null && controlInfo.ControlType == ControlInfoType_Enum.Chart;
			if (!invalidControl)
			{
				ControlInfoNode otherControlInfo = GetChildByType<ControlInfoNode>();
				invalidControl = otherControlInfo != null && otherControlInfo.ControlType == ControlInfoType_Enum.Map;
			}

			if (invalidControl)
			{
				output.Add(new OutputError(ValidationMessages.AttributeControlTypeNotAllowed, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
				return false;
			}

			return true;
		}

		#endregion


		#region INodeGetDefaultValue Members

		// Returns true with a computed value for each handled property name. It returns false with
		// a null value only for Theme and AlternateText, when no default applies.
		public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			if (propertyName == "ShowInExtraSmall")
			{
				// With a parent grid bound to a transaction, the column shows on extra-small
				// screens only when the transaction attribute matching this node's attribute by
				// name is a key. If several match, the first one decides.
				BaseGridNode parentGrid = GetParentBaseGridNode();
				if (parentGrid != null && parentGrid.Transaction != null)
				{
					Jalnora.Genexus.Common.Objects.Transaction gridTrn = parentGrid.Transaction.Resolve(KBModel) as Jalnora.Genexus.Common.Objects.Transaction;
					IEnumerable<TransactionAttribute> trnAttributes = gridTrn.Structure.GetAttributes().Where(delegate(TransactionAttribute tAtt) { return tAtt.Name == (Attribute == null ? null : (Attribute.Resolve(KBModel) as Jalnora.Genexus.Common.Objects.Attribute)?.Name); });
					value = trnAttributes != null && trnAttributes.Any() && trnAttributes.First().IsKey;
				}
				else
				{
					// Without a grid transaction, only the first sibling shows on extra-small
					// screens. For example, among three siblings the first gets true and the other
					// two get false.
					value = (this.GetAllSiblings().First() == this);
				}
				return true;
			}
			else if (propertyName == "ShowInSmall")
			{
				// Small follows Medium as stored in the given bag, completing the Large to Medium
				// to Small chain.
				value = properties.GetPropertyValue<bool>("ShowInMedium");
				return true;
			}
			else if (propertyName == "ShowInMedium")
			{
				value = properties.GetPropertyValue<bool>("ShowInLarge");
				return true;
			}
			else if (propertyName == "LeftTextTheme")
			{
				// Non-default generators get a side-specific text block class, while the default
				// generator uses SideLabel for both sides. The value is always set, so this branch
				// returns true.
				if ((Instance.RootNode as WebFormNode).Generator != WebFormGenerators_Enum.Default)
				{
					value = new ClassType(KBModel, "TextBlock_LeftText");
				}
				else
				{
					value = new ClassType(KBModel, "SideLabel");
				}
				return value != null;
			}
			else if (propertyName == "RightTextTheme")
			{
				if ((Instance.RootNode as WebFormNode).Generator != WebFormGenerators_Enum.Default)
				{
					value = new ClassType(KBModel, "TextBlock_RightText");
				}
				else
				{
					value = new ClassType(KBModel, "SideLabel");
				}
				return value != null;
			}
			else if (propertyName == "DescriptionTheme")
			{
				value = GetDescriptionThemeDefaultValue();
				return true;
			}
			else if (propertyName == "Theme")
			{
				value = null;
				// This is an exact type test, so subclasses of GridColumnsNode fall through to the
				// later branches. A grid column with no Attribute reference gets no theme, and the
				// method returns false.
				if (Parent.GetType() == typeof(GridColumnsNode))
				{
					if (properties.GetPropertyValue<KBObjectReference>("Attribute") != null)
					{
						// Bitmap attributes get the image grid class; every other type gets the
						// plain grid class.
						if (GetAttribute().Type != eDBType.BITMAP)
						{
							value = new ClassType(KBModel, "Attribute_Grid");
						}
						else
						{
							value = new ClassType(KBModel, "Attribute_Image_Grid");
						}
					}
				}
				else if (IsInsideParentType<FiltersNode>())
				{
					// Nodes placed inside a FiltersNode use the filter class.
					value = new ClassType(KBModel, "Attribute_Filter");
				}
				else
				{
					// Attributes whose AttributesNode sits in a grid or a multiple-selection node
					// get the box class. Every other placement gets the transaction class,
					// including nodes where no AttributesNode is found.
					AttributesNode parent = GetParent<AttributesNode>() as AttributesNode;
					if (parent != null && (parent.Parent is BaseGridNode || parent.Parent is MultipleSelectionNode))
					{
						value = new ClassType(KBModel, "Attribute_Box");
					}
					else
					{
						value = new ClassType(KBModel, "Attribute_Trn");
					}
				}
				return value != null;
			}
			else if (propertyName == "Description")
			{
				// With no attribute bound, the description is parsed from the internal name
				// instead of being looked up.
				if (properties.GetPropertyValue<KBObjectReference>("Attribute") == null)
				{
					value = ParsedRelativeAttributeName.Parse(properties.GetPropertyValue<string>("InternalName"));
					return true;
				}

				Jalnora.Genexus.Common.Objects.Attribute attribute = GetAttribute();
				// The first boolean passed to GetDefaultAttributeControlType is true outside grid
				// columns and false inside them; the other arguments are the same in both cases.
				if (Parent.GetType() != typeof(GridColumnsNode))
				{
					value = GeneratorsUtils.GetDefaultAttributeControlType(GetRelatedTransaction(), attribute, true, false);
				}
				else
				{
					value = GeneratorsUtils.GetDefaultAttributeControlType(GetRelatedTransaction(), attribute, false, false);
				}
				return true;
			}
			else if (propertyName == "SelectedKey")
			{
				// Stays false unless the attribute's name appears in the primary key of the
				// related transaction's root level. With no related transaction it stays false,
				// and keys of nested levels are not searched.
				value = false;
				Jalnora.Genexus.Common.Objects.Transaction trn = GetRelatedTransaction();
				if (trn != null)
				{
					TransactionLevel rootLevel = trn.Structure.Root;
					if (rootLevel.PrimaryKey.Find(delegate(Jalnora.Genexus.Common.Parts.TransactionAttribute trnAtt) { return trnAtt.Name == (Attribute == null ? null : (Attribute.Resolve(KBModel) as Jalnora.Genexus.Common.Objects.Attribute)?.Name); }) != null)//key
					{
						value = true;
					}
				}
				return true;
			}
			else if (propertyName == "AlternateText")
			{
				value = null;
				// Only image attributes get alternate text, and it is built from the node's
				// description value; otherwise the method returns false.
				if (IsImageAttribute(properties.GetPropertyValue<KBObjectReference>("attribute"), KBModel))
				{
					value = Utils.GetDescriptionAttributeDefaultValue(properties.GetPropertyValue<string>("description"), this.KBModel);
				}
				return value != null;
			}

			// A property name not handled above is treated as a designer error instead of
			// returning false.
			throw new WebPanelDesignerException(string.Format(ExceptionMessages.NodeDefaultValueException, propertyName, this.ToString()));
		}


		#endregion
	}
}
