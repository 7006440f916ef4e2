/*
 * Works out default values for the designer properties of an attribute node. It draws on the
 * referenced knowledge-base attribute, on where the node sits in the tree (grid columns, filters
 * or attribute boxes) and on the transaction linked to an enclosing grid. GetDefaultValue picks
 * its case by property name, and the grid-related cases climb the ancestors through
 * GetParentBaseGridNode or GetRelatedTransaction. Some cases return true unconditionally, while
 * the others fall through and report whether they produced a non-null value.
 */
using System.Collections.Generic;
using System.Linq;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Types;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Nodes;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using System.Windows.Forms;
using Jalnora.Genexus.Common;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Helpers;
using Jalnora.SELDAZO.Common.Expressions;
using Jalnora.SELDAZO.Common.ExtensionMethods;
using Jalnora.SELDAZO.Common.ObjectDesigner.Interop;
using System.Collections;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each ControlDef and VariableDef pairs a logical name with a naming pattern built around the
	// {InternalName} placeholder, so the generated control and variable names follow the node's
	// internal name.
	[ControlDef("RightText", ControlType_Enum.VariableControlType, ControlVisibilityType_Enum.External, "{InternalName}_var_RightText", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.VariableControlType, ControlVisibilityType_Enum.External, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.VariableControlType, ControlVisibilityType_Enum.External, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.VariableControlType, ControlVisibilityType_Enum.External, "{InternalName}_att_ContextHelpImage", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.VariableControlType, ControlVisibilityType_Enum.External, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("TableContainer", ControlType_Enum.VariableControlType, ControlVisibilityType_Enum.External, "Table_Container_{InternalName}", true)]
	[ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.VariableControlType, ControlVisibilityType_Enum.External, "RunTimeSelection_TextBlock_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.VariableControlType, ControlVisibilityType_Enum.External, "{InternalName}_var_LeftText", true)]
	[VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.External, "IsVisible_{InternalName}", true)]
	[VariableDef("AggregationVariable", VariableVisibilityType_Enum.External, "Aggregation_{InternalName}", true)]
	[NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(LanviRa.Resources.Icons), CaptionProperties = "Attribute", InternalNameReadonly = true, InternalNameVisible = true, ImageProperties = "ElementRelativePosition: Visible:Required")]
	[VariableDef("GridKey", VariableVisibilityType_Enum.External, "GridKey_{InternalName}", true)]
	[ControlDef("Label", ControlType_Enum.VariableControlType, ControlVisibilityType_Enum.External, "TextBlock_var_{InternalName}", true)]
	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(LanviRa.Resources.Icons))]
	[IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.External, "SelectionSummary_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.External, "S_{InternalName}", true)]
	public partial class AttributeNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, IGetCommands, IDataItem, ICustomizableColumn, IStandardGridDataColumn, IStandardGridColumn
	{
		// Returns true when a default is supplied. Size, AutoResize, Description, SelectedKey and
		// the ShowIn cases always return true, even for an empty string or false. Cases that break
		// out return true only if they set a non-null value.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "Width":
				case "Height":
					// A node inside grid columns, or one with no attribute reference, gets an
					// empty size instead of the attribute's own size.
					if (properties.GetPropertyValue<KBObjectReference>("Attribute") != null)
					{
						Attribute attribute = GetAttribute();
						if (attribute != null && !(Parent is GridColumnsNode))
						{
							// "Width" reads GxWidth, and any other name reaching this line (only
							// "Height") reads GxHeight.
							value = attribute.GetPropertyValue<string>(propertyName == "Width" ? "GxWidth" : "GxHeight");
							return true;
						}
					}
					// An empty string still counts as a defined default, because this path returns
					// true.
					value = "";
					return true;
				case "AlternateText":
					value = null;
					// Only image attributes get alternate text. For any other attribute the value
					// stays null, and the final check returns false.
					if (IsImageAttribute(properties.GetPropertyValue<KBObjectReference>("attribute"), this.Model))
					{
						value = ImageHelper.GetDefaultAlternateText(properties.GetPropertyValue<string>("description"), this.Model);
					}
					break;
				case "AutoResize":
					{
						if (properties.GetPropertyValue<KBObjectReference>("Attribute") != null)
						{
							Attribute attribute = GetAttribute();
							// Without an attribute reference, AutoResize defaults to true.
							value = attribute.GetPropertyValue<bool>("AutoResize");
						}
						else
						{
							value = true;
						}
						return true;
					}
				case "DescriptionTheme":
					value = GetDescriptionThemeDefaultValue();
					return true;
				case "LeftTextTheme":
					// Transaction-definition forms use the left-text class, and every other
					// generator uses SideLabel. The right-text case below follows the same rule.
					value = ((Instance.RootNode as WebFormNode).Generator == WebFormGenerators_Enum.TransactionDefinition) ? new ClassType(this.Model, "TextBlock_LeftText") : new ClassType(this.Model, "SideLabel");
					break;
				case "RightTextTheme":
					value = ((Instance.RootNode as WebFormNode).Generator == WebFormGenerators_Enum.TransactionDefinition) ? new ClassType(this.Model, "TextBlock_RightText") : new ClassType(this.Model, "SideLabel");
					break;
				case "Description":
					{
						if (properties.GetPropertyValue<KBObjectReference>("Attribute") != null)
						{
							Attribute attribute = GetAttribute();
							// The last argument is true unless the parent is a GridColumnsNode.
							// The related transaction is null unless an enclosing grid lists this
							// node.
							value = DescriptionHelper.GetAttributeDescription(GetRelatedTransaction(), attribute, Parent.GetType() != typeof(GridColumnsNode));
						}
						else
						{
							// With no attribute reference, the description is built from the
							// node's InternalName.
							value = DescriptionHelper.GetDescriptionFromName(properties.GetPropertyValue<string>("InternalName"));
						}
						return true;
					}
				case "Theme":
					value = null;
					// The checks are ordered: grid column first, then any filter ancestor, then
					// attribute boxes. A grid column without an attribute reference keeps a null
					// theme, so the method returns false.
					if (Parent.GetType() == typeof(GridColumnsNode))
					{
						if (properties.GetPropertyValue<KBObjectReference>("Attribute") != null)
						{
							// Bitmap attributes in a grid column get the image grid class, and all
							// other types get the plain grid class.
							value = (GetAttribute().Type == eDBType.BITMAP) ? new ClassType(this.Model, "Attribute_Image_Grid") : new ClassType(this.Model, "Attribute_Grid");
						}
					}
					else if (IsInsideParentType<FiltersNode>())
					{
						value = new ClassType(this.Model, "Attribute_Filter");
					}
					else
					{
						AttributesNode attributesNode = base.GetParent<AttributesNode>();
						// Attribute boxes directly under a grid or a multiple-selection node use
						// Attribute_Box. Anything else, including a node with no AttributesNode
						// ancestor, uses Attribute_Trn.
						if (attributesNode != null && (attributesNode.GetParent() is BaseGridNode || attributesNode.GetParent() is MultipleSelectionNode))
						{
							value = new ClassType(this.Model, "Attribute_Box");
						}
						else
						{
							value = new ClassType(this.Model, "Attribute_Trn");
						}
					}
					break;
				case "SelectedKey":
					{
						value = false;
						Transaction transaction = GetRelatedTransaction();
						// The value is true only when this attribute's name matches a primary-key
						// attribute at the root level of the grid's transaction. Without a related
						// transaction it stays false.
						if (transaction != null && transaction.Structure.Root.PrimaryKey.Find(trnAtt => trnAtt.Name == (Attribute?.Resolve(this.Model) as Attribute)?.Name) != null)
						{
							value = true;
						}
						return true;
					}
				case "ShowInExtraSmall":
					{
						BaseGridNode parentBaseGridNode = GetParentBaseGridNode();
						if (parentBaseGridNode != null && parentBaseGridNode.TransactionReference != null)
						{
							// Transaction attributes are matched by name across the whole
							// structure, and the first match decides. The node is shown in
							// extra-small layouts when that attribute is Required.
							IEnumerable<TransactionAttribute> attributes = (parentBaseGridNode.TransactionReference.GetObject(this.Model) as Transaction).Structure.GetAttributes().Where(tAtt => tAtt.Name == Attribute?.GetName(this.Model));
							value = (attributes != null && attributes.Count<TransactionAttribute>() > 0 && attributes.First<TransactionAttribute>().Required);
							return true;
						}
						// When no grid transaction is available, only the parent's first child
						// defaults to visible in extra-small layouts.
						value = Parent.Children.First() == this;
						return true;
					}
				case "ShowInMedium":
					// Each smaller breakpoint defaults to the value of the next larger one.
					// ShowInMedium follows ShowInLarge, and ShowInSmall follows ShowInMedium.
					value = properties.GetPropertyValue<bool>("ShowInLarge");
					return true;
				case "ShowInSmall":
					value = properties.GetPropertyValue<bool>("ShowInMedium");
					return true;
				default:
					// Any property name without a case is reported as an error rather than given a
					// default.
					throw new WebPanelDesignerException(string.Format(Messages.DefaultValueNotDefined, propertyName, Name));
			}
			// Reached only by the cases that break, so it returns false when those cases leave the
			// value null.
			return value != null;
		}

		/// <summary>
		/// Gets the base grid ancestor for the related grid.  
		/// </summary>
		private BaseGridNode GetParentBaseGridNode()
		{
			// Walks up from this node until it reaches a BaseGridNode. It returns null when the
			// root is passed without finding one.
			BaseDesignerNode parent = this;
			while (parent != null)
			{
				if (parent is BaseGridNode)
				{
					break;
				}
				parent = parent.GetParent();
			}
			return (BaseGridNode)parent;
		}

		/// <summary>
		/// Get´s the related Transaction object. 
		/// </summary>
		private Transaction GetRelatedTransaction()
		{
			BaseGridNode grid = base.GetParent<BaseGridNode>();
			// A transaction is returned only when the nearest grid ancestor lists this node among
			// its GridAttributes and has a transaction reference. Otherwise the result is null.
			if (grid != null && grid.GridAttributes.Contains(this) && grid.TransactionReference != null)
			{
				return (grid.TransactionReference.GetObject(this.Model) as Transaction);
			}
			return null;
		}

		// Hands the choice of class to ThemeHelper, passing this node so the helper can look at
		// its context.
		private ClassType GetDescriptionThemeDefaultValue()
		{
			return ThemeHelper.GetDescriptionTheme(this);
		}
	}
}
