/*
 * Supplies the default values of an attribute node's designer properties when no explicit value
 * has been set. GetDefaultValue switches on the property name and builds each default from two
 * sources: where the node sits in the designer tree (grid columns, filters, or an attributes list
 * under a grid or multiple selection) and the knowledge-base attribute it is bound to. Some
 * defaults also consult the transaction bound to the enclosing grid, which the private helpers
 * find by walking up the parent chain. Property names this node does not handle raise a
 * WebPanelDesignerException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Artech.Architecture.Common.Objects;
using Artech.Common.Collections.Generic;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Objects;
using Artech.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Libraries;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Grids;
using Jalnora.SELDAZO.WebPanelBuilderGen.PanelBuilder;
using Jalnora.SELDAZO.WebPanelBuilderGen.Theme;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.Report;
using Attribute = Artech.Genexus.Common.Objects.Attribute;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using LanviRa.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.MappingTable;
using Jalnora.SELDAZO.Common.MappingTables;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.InitialMap;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The control and variable definitions declare hidden companion elements whose names are built
	// by substituting the node's InternalName into each pattern.
	[NodeDefinition("Attribute"
	               , false
	               , "LanviRa.Resources.Icons, Attribute"
	               , typeof(Icons)
	               , CaptionProperties = "Attribute"
	               , ImageProperties = "ElementRelativePosition: Visible:Required"
	               , InternalNameVisible=true
	               , InternalNameReadonly=true
	               )]
	[ControlDef("RightText"
	           , ControlType_Enum.Object
	           , ControlVisibilityType_Enum.Hidden
	           , "{InternalName}_var_RightText"
	           , true
	           )]
	[ControlDef("RequiredTextBlock"
	           , ControlType_Enum.Object
	           , ControlVisibilityType_Enum.Hidden
	           , "TextBlock_var_Required_{InternalName}"
	           , true
	           )]
	[ControlDef("GridSettingsContainer"
	           , ControlType_Enum.Object
	           , ControlVisibilityType_Enum.Hidden
	           , "{InternalName}_GridSettingsContainer"
	           , true
	           )]
	[ControlDef("ContextHelpImage"
	           , ControlType_Enum.Object
	           , ControlVisibilityType_Enum.Hidden
	           , "{InternalName}_att_ContextHelpImage"
	           , true
	           )]
	[ControlDef("ColumnsFilterSection"
	           , ControlType_Enum.Object
	           , ControlVisibilityType_Enum.Hidden
	           , "{InternalName}_ColumnsFilterSection"
	           , true
	           )]
	[ControlDef("TableContainer"
	           , ControlType_Enum.Object
	           , ControlVisibilityType_Enum.Hidden
	           , "Table_Container_{InternalName}"
	           , true
           )]
	[ControlDef("RunTimeSelectionTextBlock"
		   , ControlType_Enum.Object
		   , ControlVisibilityType_Enum.Hidden
		   , "RunTimeSelection_TextBlock_{InternalName}"
		   , true
		   )]
	[ControlDef("LeftText"
	           , ControlType_Enum.Object
	           , ControlVisibilityType_Enum.Hidden
	           , "{InternalName}_var_LeftText"
	           , true)]
	[ControlDef("Label"
	           , ControlType_Enum.Object
	           , ControlVisibilityType_Enum.Hidden
	           , "TextBlock_var_{InternalName}"
	           , true)]
	[VariableDef("IsVisibleVariable"
	            , VariableVisibilityType_Enum.Hidden
	            , "IsVisible_{InternalName}"
	            , true)]
	[IconDef("NoSkipAttribute"
	        , "LanviRa.Resources.Icons, NoSkipAtt"
	        , typeof(Icons)
	        )]
	[VariableDef("AggregationVariable"
	            , VariableVisibilityType_Enum.Hidden
	            , "Aggregation_{InternalName}"
	            , true)]
	[VariableDef("GridKey"
	            , VariableVisibilityType_Enum.Hidden
	            , "GridKey_{InternalName}"
	            , true)]
	[IconDef("InvisibleAttribute"
	        , "LanviRa.Resources.Icons, InvisibleAtt"
	        , typeof(Icons)
	        )]
	[VariableDef("SelectionSummaryVariable"
	            , VariableVisibilityType_Enum.Hidden
	            , "SelectionSummary_{InternalName}"
	            , true)]
	[VariableDef("RowSelectionVariable"
		   , VariableVisibilityType_Enum.Hidden
		   , "S_{InternalName}"
		   , true)]

	public partial class AttributeNode : BaseDesignerNode,
		IElementRelativePosition,
		IWebFormGenerator, IAbstractWebFormGenerator,
		INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator,
		IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, IGetCommands, IDataItem, ICustomizableColumn, IStandardGridDataColumn, IStandardGridColumn
	{
		#region INodeGetDefaultValue Members

		// Returns true when value holds a usable default. AlternateText and Theme return false
		// when no value was chosen, and any property name not listed in the switch throws instead
		// of returning.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "Description":
					{
						// With a bound attribute, the description comes from the helper, which
						// also receives the grid's related transaction; the last flag is false
						// only when the node's Node is exactly a GridColumnsNode. Without an
						// attribute, the description is derived from the InternalName text.
						if (properties.GetPropertyValue<KBObjectReference>("Attribute") != null)
						{
							Attribute att = this.GetAttribute();
							// This is an exact type comparison, so subclasses of GridColumnsNode
							// take the else branch here, unlike the "is" test used for Width and
							// Height.
							if (this.Node.GetType() == typeof(GridColumnsNode))
							{
								value = Helper.GetAttributeDescription(GetRelatedTransaction(), att, false);
							}
							else
							{
								value = Helper.GetAttributeDescription(GetRelatedTransaction(), att, true);
							}
						}
						else
						{
							value = Helper.GetDescriptionFromName(properties.GetPropertyValue<string>("InternalName"));
						}
						return true;
					}
				case "Width":
				case "Height":
					{
						// Width and Height default to an empty string when there is no attribute,
						// when the attribute cannot be resolved, or when the node is a grid
						// column.
						if (properties.GetPropertyValue<KBObjectReference>("Attribute") == null)
						{
							value = "";
							return true;
						}
						Attribute att = this.GetAttribute();
						if (att == null || this.Node is GridColumnsNode)
						{
							value = "";
						}
						else
						{
							// Width maps to the attribute's GxWidth property and Height to its
							// GxHeight property.
							value = att.GetPropertyValue<string>(propertyName == "Width" ? "GxWidth" : "GxHeight");
						}
						return true;
					}
				case "AlternateText":
					{
						value = null;
						// The default alternate text is the node's description, passed through the
						// single-byte NLS helper, and it is set only for image attributes;
						// otherwise value stays null and the method returns false.
						if (IsImageAttribute(properties.GetPropertyValue<KBObjectReference>("attribute"), this.KBModel))
						{
							value = UnicodeHelpers.SingleByteEncodingNLSInfo(properties.GetPropertyValue<string>("description"), this.KBModel);
						}
						return value != null;
					}
				case "SelectedKey":
					{
						value = false;
						Genexus.Common.Objects.Transaction trn = GetRelatedTransaction();
						// The default is true only when the bound attribute's name matches a
						// primary-key attribute at the root level of the related transaction. With
						// no related transaction, or no key match, it stays false.
						if (trn != null && trn.Structure.Root.PrimaryKey.Find(trnAtt => trnAtt.Name == (Attribute == null ? null : Helper.GetObjectReferenceKBObject(Attribute, this.KBModel) as Attribute)?.Name) != null)
						{
							value = true;
						}
						return true;
					}
				#region Theme
				case "Theme":
					{
						value = null;
						// Grid columns choose a class by attribute type: BITMAP gets the image
						// grid class and other types get the plain grid class. A grid column with
						// no attribute leaves value null, so the method returns false.
						if (this.Node.GetType() == typeof(GridColumnsNode))
						{
							if (properties.GetPropertyValue<KBObjectReference>("Attribute") != null)
							{
								if (this.GetAttribute().Type == eDBType.BITMAP)
								{
									value = new ClassType(this.KBModel, "Attribute_Image_Grid");
								}
								else
								{
									value = new ClassType(this.KBModel, "Attribute_Grid");
								}
							}
						}
						else if (this.IsInsideParentType<FiltersNode>())
						{
							value = new ClassType(this.KBModel, "Attribute_Filter");
						}
						else
						{
							// Only the attributes list's direct parent is checked. A grid or
							// multiple-selection parent gives the box class, and any other
							// placement gives the transaction class.
							AttributesNode attributesNode = this.GetParent<AttributesNode>();
							if (attributesNode != null && (attributesNode.GetParent(false) is BaseGridNode || attributesNode.GetParent(false) is MultipleSelectionNode))
							{
								value = new ClassType(this.KBModel, "Attribute_Box");
							}
							else
							{
								value = new ClassType(this.KBModel, "Attribute_Trn");
							}
						}
						return value != null;
					}
				case "LeftTextTheme":
					{
						// The abstract generator uses the SideLabel class for side texts, while
						// every other generator uses the dedicated left or right text block class.
						if ((this.Instance.RootNode as WebFormNode).Generator != WebFormGenerators_Enum.Abstract)
						{
							value = new ClassType(this.KBModel, "TextBlock_LeftText");
						}
						else
						{
							value = new ClassType(this.KBModel, "SideLabel");
						}
						return value != null;
					}
				case "RightTextTheme":
					{
						if ((this.Instance.RootNode as WebFormNode).Generator != WebFormGenerators_Enum.Abstract)
						{
							value = new ClassType(this.KBModel, "TextBlock_RightText");
						}
						else
						{
							value = new ClassType(this.KBModel, "SideLabel");
						}
						return value != null;
					}
				#endregion
				case "DescriptionTheme":
					{
						value = GetDescriptionThemeDefaultValue();
						return true;
					}
				#region Visibility
				// The responsive flags cascade downward: with ShowInLarge false and no overrides,
				// ShowInMedium defaults to false, and so does ShowInSmall through ShowInMedium.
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
				case "ShowInExtraSmall":
					{
						// Inside a grid bound to a transaction, only key attributes of that
						// transaction default to visible on extra-small screens. If the bound
						// object is not a transaction, the cast gives null and the default is
						// false.
						BaseGridNode gridNode = this.GetParentBaseGridNode();
						if (gridNode != null && gridNode.AttributeObject != null)
						{
							IEnumerable<Jalnora.Genexus.Common.Parts.TransactionAttribute> trnAtts = (Helper.GetObjectReferenceKBObject(gridNode.AttributeObject, this.KBModel) as Genexus.Common.Objects.Transaction)?.Structure.GetAttributes()
								.Where(tAtt => tAtt.Name == (Attribute == null ? null : Helper.GetObjectReferenceKBObject(Attribute, this.KBModel) as Attribute)?.Name);
							// If several transaction attributes share the name, only the first
							// match's IsKey decides the default.
							value = trnAtts != null && trnAtts.Count() > 0 && trnAtts.First().IsKey;
						}
						else
						{
							// Outside a transaction-bound grid, only the first child of the node's
							// Node defaults to visible on extra-small screens.
							value = this.Node.Children.Cast<BaseDesignerNode>().First() == this;
						}
						return true;
					}
				#endregion
				case "AutoResize":
					{
						// With no attribute bound, AutoResize defaults to true; otherwise the
						// attribute's own AutoResize property is used.
						if (properties.GetPropertyValue<KBObjectReference>("Attribute") == null)
						{
							value = true;
							return true;
						}
						Attribute att = GetAttribute();
						value = att.GetPropertyValue<bool>("AutoResize");
						return true;
					}
			}

			// not a property added by this type of node
			throw new WebPanelDesignerException(string.Format(MessagesProvider.GetString(MsgCode.WP_PROPERTY_VALUE_NOT_PROCESSED), propertyName, FullName));
		}

		// The walk starts at this.Node rather than at this node and follows GetParent(false)
		// upward. It returns the first BaseGridNode it finds, or null when it reaches the top
		// without finding one.
		private BaseGridNode GetParentBaseGridNode()
		{
			BaseDesignerNode node = (BaseDesignerNode)this.Node;

			while (node != null)
			{
				if (node is BaseGridNode)
				{
					break;
				} 
				
				node = node.GetParent(false);

			}
			return node as BaseGridNode;
		}

		// A transaction is returned only when three things hold: a BaseGridNode ancestor exists,
		// this node is listed in that grid's GridAttributes, and the grid has a bound object. A
		// bound object that is not a transaction gives null.
		private Genexus.Common.Objects.Transaction GetRelatedTransaction()
		{
			BaseGridNode node = this.GetParent<BaseGridNode>();
			if (node != null && node.GridAttributes.Contains(this) && node.AttributeObject != null)
				return Helper.GetObjectReferenceKBObject(node.AttributeObject, this.KBModel) as Genexus.Common.Objects.Transaction;
			return null;
		}
		// Grid columns and plain attributes share the AttributeDescription class, and only
		// attributes inside a FiltersNode get the filter variant.
		private Jalnora.SELDAZO.ObjectDesigner.Types.ClassType GetDescriptionThemeDefaultValue()
		{
			if (this.Node.GetType() == typeof(GridColumnsNode))
			{
				return new Jalnora.SELDAZO.ObjectDesigner.Types.ClassType(this.KBModel, WPClassesAlias.AttributeDescription);
			}
			else if (this.IsInsideParentType<FiltersNode>())
			{
				return new Jalnora.SELDAZO.ObjectDesigner.Types.ClassType(this.KBModel, WPClassesAlias.AttributeDescriptionFilter);
			}
			return new Jalnora.SELDAZO.ObjectDesigner.Types.ClassType(this.KBModel, WPClassesAlias.AttributeDescription);
		}
		#endregion
	}
}
