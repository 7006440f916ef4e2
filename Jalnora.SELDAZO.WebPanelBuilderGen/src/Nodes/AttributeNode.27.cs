/*
 * Supplies default values for an attribute node's design properties in the web panel designer.
 * Defaults are chosen from where the node sits in the designer tree (grid columns, filters, or an
 * attributes list under a grid or multiple selection) and from the attribute and transaction it
 * refers to. GetDefaultValue dispatches on the property name, and the private helpers walk up to
 * the enclosing grid and resolve that grid's transaction. Cases that end in return true report a
 * default even when the value is null or empty, while cases that break report one only for a
 * non-null value.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Design;
using System.Linq;
using System.ComponentModel;
using System.Windows.Forms;

using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Diagnostics;
using Artech.Architecture.Common.Events;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Packaging;
using Artech.Common.Properties;
using Artech.Common.Serialization;
using Artech.Common.Helpers.Reflection;
using Artech.Common.Helpers.Structure;

using ObjProps = Artech.Genexus.Common.Properties;

using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Types;

using K2BPar = LanviRa.Packaging;

using Artech.Common.Framework;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Facets;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Service;
using Jalnora.SELDAZO.Common.Util;

using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.Common.Util.Service;
using Jalnora.SELDAZO.ObjectDesigner.PropertyDescriptors;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using System.Diagnostics.CodeAnalysis;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;


/***[Imports-Aliases-Extend code]***/
using System.Linq.Expressions;
using Jalnora.SELDAZO.ObjectDesigner.Interop.Attributes;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The control and variable names below all embed the {InternalName} placeholder, so each
	// attribute node declares its own set of design-time controls and variables.
	[NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(Icons), CaptionProperties = "Attribute", ImageProperties = "ElementRelativePosition: Visible:Required", InternalNameVisible = true, InternalNameReadonly = true)]
	[ControlDef("Label", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Design, "TextBlock_var_{InternalName}", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Design, "{InternalName}_att_ContextHelpImage", true)]
	[ControlDef("LeftText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Design, "{InternalName}_var_LeftText", true)]
	[ControlDef("RightText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Design, "{InternalName}_var_RightText", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Design, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Design, "Table_Container_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Design, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Design, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Design, "RunTimeSelection_TextBlock_{InternalName}", true)]
	[VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.Design, "IsVisible_{InternalName}", true)]
	[VariableDef("GridKey", VariableVisibilityType_Enum.Design, "GridKey_{InternalName}", true)]
	[VariableDef("AggregationVariable", VariableVisibilityType_Enum.Design, "Aggregation_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Design, "S_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Design, "SelectionSummary_{InternalName}", true)]
	[IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(Icons))]
	public partial class AttributeNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridAttributeNode, IGetAvailableConditionalColumnClasses, IGetCommands, ICustomizableColumn, IDataItem, IStandardGridDataColumn
	{
		#region AutoGen

		/***[Page Methods - AutoGen]***/
		public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			// Any property name not listed here throws, so a new property with a computed default
			// needs its own case.
			switch (propertyName)
			{
				// Visibility cascades down the screen sizes: unless set explicitly, Medium follows
				// Large and Small follows Medium, so ShowInLarge false turns off all three.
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
					// This lookup starts at the node itself and does not check grid membership,
					// unlike GetRelatedTransaction.
					BaseGridNode parentGrid = GetParentBaseGridNode();
					if (parentGrid != null && parentGrid.Transaction != null)
					{
						var trn = parentGrid.Transaction.GetRelatedKBObject(Model) as Transaction;
						// An attribute matches by name against the whole transaction structure, so
						// it shows on extra-small screens only when it is a key there.
						var trnAttributes = trn.Structure.GetAttributes().Where(tAtt => tAtt.Name == GetAttribute()?.Name);
						value = trnAttributes != null && trnAttributes.Count() > 0 && trnAttributes.First().IsKey;
					}
					else
						value = ((IEnumerable<BaseDesignerNode>)Parent.Children).First() == this;
					return true;
				}
				case "AutoResize":
				{
					// With no attribute reference the node cannot be asked for its own setting, so
					// auto-resize defaults to on.
					if (properties.GetPropertyValue<KBObjectReference>("Attribute") == null)
						value = true;
					else
						value = GetAttribute().GetPropertyValue<bool>("AutoResize");
					return true;
				}
				case "Width":
				{
					var attribute = properties.GetPropertyValue<KBObjectReference>("Attribute") == null ? null : GetAttribute();
					// Grid columns get no default size, and neither does a node without an
					// attribute; both yield an empty string, which still returns true.
					if (attribute == null || Parent is GridColumnsNode)
						value = string.Empty;
					else
						value = attribute.GetPropertyValue<string>(propertyName.EqualsIgnoreCase("Width") ? "GxWidth" : "GxHeight");
					return true;
				}
				case "Height":
				{
					var attribute = properties.GetPropertyValue<KBObjectReference>("Attribute") == null ? null : GetAttribute();
					if (attribute == null || Parent is GridColumnsNode)
						value = string.Empty;
					else
						value = attribute.GetPropertyValue<string>(propertyName.EqualsIgnoreCase("Width") ? "GxWidth" : "GxHeight");
					return true;
				}
				case "SelectedKey":
				{
					value = false;
					var trn = GetRelatedTransaction();
					// Only the root level's primary key is searched; with no related transaction
					// the default stays false.
					if (trn != null && trn.Structure.Root.PrimaryKey.Find(trnAtt => trnAtt.Name == GetAttribute()?.Name) != null)
						value = true;
					return true;
				}
				case "Theme":
				{
					value = null;
					// The check is on the exact type, so a subclass of GridColumnsNode falls
					// through to the later branches.
					if (Parent.GetType() == typeof(GridColumnsNode))
					{
						// A grid column without an attribute keeps null, and the break makes the
						// method return false.
						if (properties.GetPropertyValue<KBObjectReference>("Attribute") != null)
						{
							if (GetAttribute().Type == eDBType.BITMAP)
								value = new ClassType(Model, "Attribute_Image_Grid");
							else
								value = new ClassType(Model, "Attribute_Grid");
						}
					}
					else if (IsInsideParentType<FiltersNode>())
						value = new ClassType(Model, "Attribute_Filter");
					else
					{
						var attributesNode = GetParent<AttributesNode>();
						// An attributes list directly under a grid or a multiple selection is
						// styled as a box; any other placement uses the transaction style.
						if (attributesNode != null && (attributesNode.Parent is BaseGridNode || attributesNode.Parent is MultipleSelectionNode))
							value = new ClassType(Model, "Attribute_Box");
						else
							value = new ClassType(Model, "Attribute_Trn");
					}
					break;
				}
				case "LeftTextTheme":
				{
					// Only the Screen web form generator uses the dedicated left-text class; any
					// other generator, or a root that is not a WebFormNode, gets SideLabel.
					if ((Instance.Root as WebFormNode)?.WebFormGenerator == WebFormGenerators_Enum.Screen)
						value = new ClassType(Model, "TextBlock_LeftText");
					else
						value = new ClassType(Model, "SideLabel");
					break;
				}
				case "RightTextTheme":
				{
					if ((Instance.Root as WebFormNode)?.WebFormGenerator == WebFormGenerators_Enum.Screen)
						value = new ClassType(Model, "TextBlock_RightText");
					else
						value = new ClassType(Model, "SideLabel");
					break;
				}
				case "DescriptionTheme":
				{
					value = GetDescriptionThemeDefaultValue();
					return true;
				}
				case "Description":
				{
					if (properties.GetPropertyValue<KBObjectReference>("Attribute") == null)
						value = properties.GetPropertyValue<string>("InternalName").ToDescription();
					else
					{
						var attribute = GetAttribute();
						// The second argument is true for every parent except a grid column.
						value = GetRelatedTransaction().GetAttributeDescription(attribute, Parent.GetType() != typeof(GridColumnsNode));
					}
					return true;
				}
				case "AlternateText":
				{
					value = null;
					// Alternate text is only produced for image attributes; otherwise value stays
					// null and the method returns false.
					if (IsImageAttribute(properties.GetPropertyValue<KBObjectReference>("attribute"), Model))
						value = properties.GetPropertyValue<string>("description").TranslateReferenceUsingContext(Model);
					break;
				}
				default:
				{
					// The message carries both the property name and the node's full path to
					// locate the unhandled request.
					throw new WebPanelDesignerException(string.Format(StringResources.WebPanel_UndefinedDefaultValue, propertyName, this.FullPath));
				}
			}

			// Reached only by cases that break, so a null default is reported as "no default"
			// rather than as a null value.
			return (value != null);
		}

		/***[Property Methods - AutoGen]***/
		private Transaction GetRelatedTransaction()
		{
			// The transaction counts only when this node is listed in the grid's GridAttributes,
			// so an attribute nested under a grid but not among its data attributes gets null.
			BaseGridNode parentGrid = GetParent<BaseGridNode>();
			if (parentGrid == null || !parentGrid.GridAttributes.Contains(this) || parentGrid.Transaction == null)
				return null;
			return parentGrid.Transaction.GetRelatedKBObject(Model) as Transaction;
		}

		private ClassType GetDescriptionThemeDefaultValue()
		{
			// Delegates to the shared IAttributeNode logic so every attribute-like node picks the
			// description theme class the same way.
			return (this as IAttributeNode).GetDescriptionThemeClass();
		}

		/***[Extend Methods - AutoGen]***/
		private BaseGridNode GetParentBaseGridNode()
		{
			// Starts at this node, so a node that is itself a BaseGridNode returns itself; the
			// result is null when no ancestor is a grid.
			BaseDesignerNode parentNode = this;
			while (parentNode != null && !(parentNode is BaseGridNode))
				parentNode = (BaseDesignerNode)parentNode.Parent;
			return (BaseGridNode)parentNode;
		}
	}
	#endregion
}
