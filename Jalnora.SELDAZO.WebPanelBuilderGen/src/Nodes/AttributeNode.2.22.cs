/*
 * Supplies default property values for an attribute node in the web panel designer. Each default
 * is chosen by the property name and by where the node sits in the designer tree: under grid
 * columns, inside filters, or in an attribute group under a grid or multiple selection.
 * GetDefaultValue is the entry point. It calls GetAttribute, GetRelatedTransaction and
 * GetParentBaseGridNode to reach the bound attribute and the transaction behind an enclosing grid.
 * Side-text themes depend on the root web form's generator, and the responsive visibility defaults
 * chain from large down to small. Property names with no case throw instead of returning false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Genexus.Common.Objects.Expressions;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Architecture.Common.Attributes;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Architecture.Common.Descriptors;
using Artech.Genexus.Common.Objects.parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Expressions;
using Artech.Genexus.Common.Objects.SDT;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Resources;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Architecture.UI.Framework.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.Common;
using Artech.Genexus.Common.Expressions.SDT;
using Artech.Genexus.Common.Objects.SDT.presentation;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameReadonly = true, CaptionProperties = "Attribute", ImageProperties = "NoSkip: Visible:Required")]
	[ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "RunTimeSelection_TextBlock_{InternalName}", true), ControlDef("ColumnsFilterSection", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "{InternalName}_ColumnsFilterSection", true), ControlDef("RequiredTextBlock", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "TextBlock_var_Required_{InternalName}", true), ControlDef("TableContainer", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "Table_Container_{InternalName}", true), ControlDef("GridSettingsContainer", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "{InternalName}_GridSettingsContainer", true), ControlDef("ContextHelpImage", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "{InternalName}_att_ContextHelpImage", true), ControlDef("RightText", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "{InternalName}_var_RightText", true), ControlDef("Label", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "TextBlock_var_{InternalName}", true), ControlDef("LeftText", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "{InternalName}_var_LeftText", true)]
	[VariableDef("AggregationVariable", VariableVisibilityType_Enum.Public, "Aggregation_{InternalName}", true), VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Public, "S_{InternalName}", true), VariableDef("GridKey", VariableVisibilityType_Enum.Public, "GridKey_{InternalName}", true), VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.Public, "IsVisible_{InternalName}", true), VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Public, "SelectionSummary_{InternalName}", true)]
	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(LanviRa.Resources.Icons))]
	[IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
	public partial class AttributeNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands, IDataItem, ICustomizableColumn
	{
		// Returns whether a default was produced, with the value in the out parameter. Only the
		// theme and AlternateText cases can return false, because they return value != null. Every
		// other handled case returns true even when its value is false or an empty string.
		public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "LeftTextTheme":
				{
					// Non-HTML generators get a dedicated left-text class, while the HTML
					// generator uses the shared SideLabel class for both side texts.
					if ((Instance.RootNode as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.HTML)
					{
						value = new Jalnora.SELDAZO.ObjectDesigner.Types.ClassType(Model, "TextBlock_LeftText");
					}
					else
					{
						value = new Jalnora.SELDAZO.ObjectDesigner.Types.ClassType(Model, "SideLabel");
					}
					// Both branches build a ClassType, so this case reports a default whenever the
					// root generator can be read.
					return value != null;
				}
				case "RightTextTheme":
				{
					if ((Instance.RootNode as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.HTML)
					{
						value = new Jalnora.SELDAZO.ObjectDesigner.Types.ClassType(Model, "TextBlock_RightText");
					}
					else
					{
						value = new Jalnora.SELDAZO.ObjectDesigner.Types.ClassType(Model, "SideLabel");
					}
					return value != null;
				}
				case "Theme":
				{
					// Starts as null so that a grid column with no attribute reference produces no
					// theme, and the method returns false.
					value = null;
					// This is an exact type comparison, so a subclass of GridColumnsNode takes the
					// other branches, unlike the `is` test used for Height and Width.
					if (Parent.GetType() == typeof(GridColumnsNode))
					{
						if (properties.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("Attribute") != null)
						{
							// Bitmap attributes in a grid column get the image grid class, and
							// every other type gets the plain grid class.
							if (GetAttribute().Type == eDBType.BITMAP)
							{
								value = new Jalnora.SELDAZO.ObjectDesigner.Types.ClassType(Model, "Attribute_Image_Grid");
							}
							else
							{
								value = new Jalnora.SELDAZO.ObjectDesigner.Types.ClassType(Model, "Attribute_Grid");
							}
						}
					}
					else if (IsInsideParentType<FiltersNode>())
					{
						value = new Jalnora.SELDAZO.ObjectDesigner.Types.ClassType(Model, "Attribute_Filter");
					}
					else
					{
						AttributesNode attributesNode = GetParent<AttributesNode>();
						// Only an attributes group whose direct parent is a grid or
						// multiple-selection node gets the box style, and any other placement
						// falls back to the transaction style.
						if (attributesNode != null && (attributesNode.Parent is BaseGridNode || attributesNode.Parent is MultipleSelectionNode))
						{
							value = new Jalnora.SELDAZO.ObjectDesigner.Types.ClassType(Model, "Attribute_Box");
						}
						else
						{
							value = new Jalnora.SELDAZO.ObjectDesigner.Types.ClassType(Model, "Attribute_Trn");
						}
					}
					return value != null;
				}
				case "AlternateText":
				{
					value = null;
					// Only image attributes get alternate text, taken from the node's description
					// with illegal characters replaced. For other attributes the value stays null
					// and the method returns false.
					if (IsImageAttribute(properties.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("attribute"), Model))
					{
						value = FormsUtils.replaceIllegalChars(properties.GetPropertyValue<string>("description"), Model);
					}
					return value != null;
				}
				case "SelectedKey":
				{
					// Defaults to false and returns true regardless, so false is a real default
					// rather than a missing one.
					value = false;
					Transaction transaction = GetRelatedTransaction();
					// Matches the bound attribute's name against the root-level primary key of the
					// related transaction. If the reference is null or does not resolve to an
					// Attribute, the name being compared is null. For example, CustomerId in a
					// grid over a transaction keyed by CustomerId yields true.
					if (transaction != null && transaction.Structure.Root.PrimaryKey.Find(trnAtt => trnAtt.Name == (Attribute?.GetKBObject(Model) as Jalnora.Genexus.Common.Objects.Attribute)?.Name) != null)
					{
						value = true;
					}
					return true;
				}
				case "Height":
				case "Width":
				{
					if (properties.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("Attribute") != null)
					{
						Jalnora.Genexus.Common.Objects.Attribute attribute = GetAttribute();
						// Grid columns and nodes whose attribute does not resolve get an empty
						// size instead of the attribute's own size.
						if (attribute != null && !(Parent is GridColumnsNode))
						{
							// Maps Width to the attribute's GxWidth property and Height to its
							// GxHeight property.
							value = ((PropertiesObject)attribute).GetPropertyValue<string>(propertyName == "Width" ? "GxWidth" : "GxHeight");
						}
						else
						{
							value = "";
						}
					}
					else
					{
						value = "";
					}
					return true;
				}
				case "ShowInExtraSmall":
				{
					// Uses the nearest enclosing grid without checking that it lists this node,
					// unlike GetRelatedTransaction.
					BaseGridNode gridNode = GetParentBaseGridNode();
					Transaction gridTransaction = (gridNode != null && gridNode.GridReference != null) ? gridNode.GridReference.GetInstance(Model) as Transaction : null;
					if (gridTransaction != null)
					{
						var trnAtt = gridTransaction.Structure.GetAttributes().Where(tAtt => tAtt.Name == Attribute?.GetName(Model));
						// True only when the first transaction attribute with the same name is a
						// key, so extra-small screens show key columns by default.
						value = trnAtt != null && trnAtt.Count() > 0 && trnAtt.First().IsKey;
					}
					else
					{
						// With no grid transaction, only the parent's first child defaults to
						// visible on extra-small screens.
						value = ((IEnumerable<BaseDesignerNode>)Parent.Children).First() == this;
					}
					return true;
				}
				case "ShowInSmall":
				{
					// Defaults cascade downward: ShowInLarge feeds ShowInMedium, which feeds
					// ShowInSmall. For example, ShowInLarge false with nothing overridden makes
					// Medium and Small default to false too.
					value = properties.GetPropertyValue<bool>("ShowInMedium");
					return true;
				}
				case "ShowInMedium":
				{
					value = properties.GetPropertyValue<bool>("ShowInLarge");
					return true;
				}
				case "AutoResize":
				{
					if (properties.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("Attribute") != null)
					{
						value = ((PropertiesObject)GetAttribute()).GetPropertyValue<bool>("AutoResize");
					}
					else
					{
						// With no attribute bound, auto-resize defaults to on.
						value = true;
					}
					return true;
				}
				case "Description":
				{
					if (properties.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("Attribute") != null)
					{
						var t_Att = GetAttribute();
						// Non-grid-column parents pass true to GetAttributeDescription, and grid
						// columns pass false; the transaction may be null when no enclosing grid
						// lists this node.
						if (Parent.GetType() != typeof(GridColumnsNode))
						{
							value = FormsUtils.GetAttributeDescription(GetRelatedTransaction(), t_Att, true);
						}
						else
						{
							value = FormsUtils.GetAttributeDescription(GetRelatedTransaction(), t_Att, false);
						}
					}
					else
					{
						// Without an attribute, the description is derived from the internal name
						// through ToInternalName.
						value = properties.GetPropertyValue<string>("InternalName").ToInternalName();
					}
					return true;
				}
				case "DescriptionTheme":
				{
					value = GetDescriptionThemeDefaultValue();
					return true;
				}
				default:
				{
					// Any property name without a case here throws, naming the property and this
					// node's key.
					throw new WebPanelDesignerException(string.Format("No default value function defined for property {0} of node {1}.", propertyName, this.Key));
				}
			}
		}

		// Climbs through enclosing grids until it finds one whose GridAttributes contains this
		// node, skipping nested grids that do not list it. Returns null when no such grid exists,
		// when its reference is empty, or when the reference is not a Transaction.
		private Jalnora.Genexus.Common.Objects.Transaction GetRelatedTransaction()
		{
			BaseGridNode parent = GetParent<BaseGridNode>();
			while (parent != null) {
				if (parent.GridAttributes.Contains(this)) {
					break;
				}
				parent = parent.GetParent<BaseGridNode>();
			}
			if (parent == null)
			{
				return null;
			}
			if (!KBModel.IsNullOrEmptyKBObject(parent.GridReference))
			{
				return parent.GridReference.GetInstance(Model) as Jalnora.Genexus.Common.Objects.Transaction;
			}
			return null;
		}

		private ClassType GetDescriptionThemeDefaultValue()
		{
			// Delegates to GetRelatedThemeValue with the DescriptionTheme property name.
			return GetRelatedThemeValue("DescriptionTheme");
		}

		private BaseGridNode GetParentBaseGridNode()
		{
			// Walks the Parent chain to the nearest BaseGridNode, returning null once the chain
			// runs out.
			BaseDesignerNode parentData = (BaseDesignerNode)Parent;

			// A null node is not a BaseGridNode, so the null check is what stops the loop at the
			// top of the tree.
			while (!(parentData is BaseGridNode) && parentData != null)
			{
				parentData = (BaseDesignerNode)parentData.Parent;
			}

			return (BaseGridNode)parentData;
		}
	}
}
