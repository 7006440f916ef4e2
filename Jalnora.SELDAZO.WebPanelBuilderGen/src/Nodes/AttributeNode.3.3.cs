/*
 * Supplies default values for an attribute node's visual properties in the web panel designer,
 * based on where the node sits in the designer tree and on the attribute and transaction it refers
 * to. GetDefaultValue switches on the property name, and the private helpers walk up the parent
 * chain to find the enclosing grid and its transaction. Some cases return true even when the value
 * is empty or null, while the rest report success only for a non-null value. An unknown property
 * name raises a designer exception.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using System.Linq;
	using System.Collections.Generic;
	using Artech.Architecture.Common.Objects;
	using Artech.Architecture.Common.Exceptions;
	using Artech.Common.Collections;
	using Artech.Common.Properties;
	using Artech.Common.Helpers.Structure;
	using Jalnora.SELDAZO.Common;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Artech.Genexus.Common.Objects;
	using Artech.Genexus.Common.Collections;
	using Jalnora.SELDAZO.ObjectDesigner.Types;
	using Artech.Genexus.Common.Parts;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
	using LanviRa.Utils.ElementRelativePositions;

	// Each control and variable template builds its name from the node's InternalName, so
	// InternalName "Price" yields the label "TextBlock_var_Price" and the row selection variable
	// "S_Price".
	[NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(LanviRa.Resources.Icons),
					InternalNameVisible = true, InternalNameReadonly = true, CaptionProperties = "Attribute", ImageProperties = "ElementRelativePosition: Visible:Required"), 
					ControlDef(controlId: ControlId.Label, controlType: ControlType_Enum.Web, controlVisibility: ControlVisibilityType_Enum.SpecializedByErp, internalNameTemplate: "TextBlock_var_{InternalName}", internalNameVisible: true), 
					ControlDef(controlId: ControlId.GridSettingsContainer, controlType: ControlType_Enum.Web, controlVisibility: ControlVisibilityType_Enum.SpecializedByErp, internalNameTemplate: "{InternalName}_GridSettingsContainer", internalNameVisible: true), 
					ControlDef(controlId: ControlId.ColumnsFilterSection, controlType: ControlType_Enum.Web, controlVisibility: ControlVisibilityType_Enum.SpecializedByErp, internalNameTemplate: "{InternalName}_ColumnsFilterSection", internalNameVisible: true), 
					ControlDef(controlId: ControlId.ContextHelpImage, controlType: ControlType_Enum.Web, controlVisibility: ControlVisibilityType_Enum.SpecializedByErp, internalNameTemplate: "{InternalName}_att_ContextHelpImage", internalNameVisible: true), 
					ControlDef(controlId: ControlId.RunTimeSelectionTextBlock, controlType: ControlType_Enum.Web, controlVisibility: ControlVisibilityType_Enum.SpecializedByErp, internalNameTemplate: "RunTimeSelection_TextBlock_{InternalName}", internalNameVisible: true), 
					ControlDef(controlId: ControlId.RightText, controlType: ControlType_Enum.Web, controlVisibility: ControlVisibilityType_Enum.SpecializedByErp, internalNameTemplate: "{InternalName}_var_RightText", internalNameVisible: true), 
					ControlDef(controlId: ControlId.LeftText, controlType: ControlType_Enum.Web, controlVisibility: ControlVisibilityType_Enum.SpecializedByErp, internalNameTemplate: "{InternalName}_var_LeftText", internalNameVisible: true), 
					ControlDef(controlId: ControlId.TableContainer, controlType: ControlType_Enum.Web, controlVisibility: ControlVisibilityType_Enum.SpecializedByErp, internalNameTemplate: "Table_Container_{InternalName}", internalNameVisible: true), 
					ControlDef(controlId: ControlId.RequiredTextBlock, controlType: ControlType_Enum.Web, controlVisibility: ControlVisibilityType_Enum.SpecializedByErp, internalNameTemplate: "TextBlock_var_Required_{InternalName}", internalNameVisible: true), 
					VariableDef(variableId: VariableId.AggregationVariable, variableVisibility: VariableVisibilityType_Enum.SpecializedByErp, internalNameTemplate: "Aggregation_{InternalName}", internalNameVisible: true), 
					VariableDef(variableId: VariableId.RowSelectionVariable, variableVisibility: VariableVisibilityType_Enum.SpecializedByErp, internalNameTemplate: "S_{InternalName}", internalNameVisible: true),
					VariableDef(variableId: VariableId.GridKey, variableVisibility: VariableVisibilityType_Enum.SpecializedByErp, internalNameTemplate: "GridKey_{InternalName}", internalNameVisible: true), 
					VariableDef(variableId: VariableId.IsVisibleVariable, variableVisibility: VariableVisibilityType_Enum.SpecializedByErp, internalNameTemplate: "IsVisible_{InternalName}", internalNameVisible: true), 
					VariableDef(variableId: VariableId.SelectionSummaryVariable, variableVisibility: VariableVisibilityType_Enum.SpecializedByErp, internalNameTemplate: "SelectionSummary_{InternalName}", internalNameVisible: true) ]
	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(LanviRa.Resources.Icons))]
	[IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
	public partial class AttributeNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands, Jalnora.SELDAZO.Common.Report.IDataItem, Jalnora.SELDAZO.Common.CommonGenerationHelpers.ICustomizableColumn, IStandardGridDataColumn, IStandardGridColumn
	{
		// Gives the default for propertyName in value. DescriptionTheme, Description, Height and
		// Width return true directly. Every other case falls through to the final check and
		// returns true only when value is not null.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "ShowInExtraSmall":
					// Inside a grid bound to a transaction, the default follows that transaction
					// attribute's RunTimeSelection flag. Otherwise only the first child of the
					// parent defaults to true.
					BaseGridNode parentBaseGridNode = GetParentBaseGridNode();
					if (parentBaseGridNode != null && parentBaseGridNode.GetTransaction(KnowledgeBase.RelatedKB) != null)
					{
						// Transaction attributes are matched by name. If this node has no
						// attribute, the name is null, nothing matches and the value becomes
						// false.
						IEnumerable<TransactionAttribute> transactionAttributes = (from tAtt in (parentBaseGridNode.GetTransaction(KnowledgeBase.RelatedKB) as Transaction).Structure.GetAttributes() where tAtt.Name == Attribute?.GetObject(KnowledgeBase.RelatedKB)?.Name select tAtt);
						value = (transactionAttributes != null && transactionAttributes.Any() && transactionAttributes.First().RunTimeSelection);
					}
					else
					{
						value = Parent.Childs.First() == this;
					}
					break;
				case "SelectedKey":
					value = false;
					Transaction relatedTransaction = GetRelatedTransaction();
					// True only when the referenced attribute's name is in the root level primary
					// key of the related transaction. With no related transaction the value stays
					// false.
					if (relatedTransaction != null && relatedTransaction.Structure.Root.PrimaryKey.Find(trnAtt => trnAtt.Name == (Attribute?.GetObject(KnowledgeBase.RelatedKB) as Attribute)?.Name) != null)
						value = true;
					break;
				// The sizes cascade downward: Small copies Medium and Medium copies Large, so a
				// node set to show in Large and left at defaults also shows in Medium and Small.
				case "ShowInSmall":
					value = properties.GetPropertyValue<bool>("ShowInMedium");
					break;
				case "ShowInMedium":
					value = properties.GetPropertyValue<bool>("ShowInLarge");
					break;
				case "AutoResize":
					// With an attribute reference the attribute's own AutoResize is used; without
					// one the default is true.
					if (properties.GetPropertyValue<KBObjectReference>("Attribute") != null)
						value = GetAttribute().GetPropertyValue<bool>("AutoResize");
					else
						value = true;
					break;
				case "Theme":
					value = null;
					// GetType() matches GridColumnsNode exactly and excludes subclasses. In that
					// branch, a node with no attribute reference leaves value null, so the method
					// returns false.
					if (Parent.GetType() == typeof(GridColumnsNode))
					{
						if (properties.GetPropertyValue<KBObjectReference>("Attribute") != null)
						{
							Attribute attribute = GetAttribute();
							// Boolean attributes in grid columns get the image class, e.g. a
							// BOOLEAN attribute yields "Attribute_Image_Grid" and any other type
							// yields "Attribute_Grid".
							if (attribute != null && attribute.Type == Jalnora.Genexus.Common.eDBType.BOOLEAN)
							{
								value = new ClassType(KBModel, "Attribute_Image_Grid");
							}
							else
							{
								value = new ClassType(KBModel, "Attribute_Grid");
							}
						}
					}
					else if (IsInsideParentType<FiltersNode>())
						value = new ClassType(KBModel, "Attribute_Filter");
					else
					{
						// Outside grid columns and filters, attributes whose AttributesNode is
						// shown under a grid or multiple selection node get the box class. All
						// other placements get the transaction class.
						AttributesNode attributesNode = GetParent<AttributesNode>();
						if (attributesNode != null && (attributesNode.ViewParent is BaseGridNode || attributesNode.ViewParent is MultipleSelectionNode))
						{
							value = new ClassType(KBModel, "Attribute_Box");
						}
						else
						{
							value = new ClassType(KBModel, "Attribute_Trn");
						}
					}
					break;
				case "DescriptionTheme":
					// Returns true even if the grid title theme is null.
					value = GetDescriptionThemeDefaultValue();
					return true;
				case "Description":
					if (properties.GetPropertyValue<KBObjectReference>("Attribute") != null)
					{
						Attribute descriptionAttribute = GetAttribute();
						// The only difference between the two calls is the last argument: grid
						// columns pass false and every other placement passes true. Without an
						// attribute reference, the description comes from the InternalName
						// instead.
						if (Parent.GetType() == typeof(GridColumnsNode))
							value = GetAboveValue(GetRelatedTransaction(), descriptionAttribute, false);
						else
							value = GetAboveValue(GetRelatedTransaction(), descriptionAttribute, true);
					}
					else
					{
						value = GetDescriptionFromInternalName(properties.GetPropertyValue<string>("InternalName"));
					}
					return true;
				case "LeftTextTheme":
					WebFormNode webFormNodecontrolAutoResize = GetWebFormNode() as WebFormNode;
					// Only a web form whose AttributeType is Multiple gets the dedicated left text
					// class. A missing web form or any other layout falls back to "SideLabel".
					if (webFormNodecontrolAutoResize != null && webFormNodecontrolAutoResize.AttributeType == WebFormGenerators_Enum.Multiple)
					{
						value = new ClassType(KBModel, "TextBlock_LeftText");
					}
					else
					{
						value = new ClassType(KBModel, "SideLabel");
					}
					break;
				case "RightTextTheme":
					WebFormNode webFormNodecontrolSizeMode = GetWebFormNode() as WebFormNode;
					// Mirrors the left text case: "TextBlock_RightText" for the Multiple layout,
					// otherwise "SideLabel".
					if (webFormNodecontrolSizeMode != null && webFormNodecontrolSizeMode.AttributeType == WebFormGenerators_Enum.Multiple)
					{
						value = new ClassType(KBModel, "TextBlock_RightText");
					}
					else
					{
						value = new ClassType(KBModel, "SideLabel");
					}
					break;
				case "Height":
				case "Width":
					if (properties.GetPropertyValue<KBObjectReference>("Attribute") != null)
					{
						Attribute sizeAttribute = GetAttribute();
						// This test uses "is", so grid column subclasses are excluded too, unlike
						// the exact type test in the Theme case. Width reads the attribute's
						// GxWidth and Height reads GxHeight.
						if (sizeAttribute != null && !(Parent is GridColumnsNode))
							value = sizeAttribute.GetPropertyValue<string>(propertyName == "Width" ? "GxWidth" : "GxHeight");
						else
							value = "";
					}
					else
					{
						value = "";
					}
					// The empty-string fallbacks are non-null, so Height and Width always report a
					// default.
					return true;
				case "AlternateText":
					value = null;
					// Only image attributes get an alternate text, resolved from the node's
					// description. For other attributes value stays null and the method returns
					// false.
					if (IsImageAttribute(properties.GetPropertyValue<KBObjectReference>("attribute"), KnowledgeBase.RelatedKB))
					{
						value = ResolveDescription(properties.GetPropertyValue<string>("description"), KnowledgeBase.RelatedKB);
					}
					break;
				default:
					// Any property name not handled above is rejected with a message that includes
					// the property and node names.
					throw new WebPanelDesignerException(ObjectDesigner.WebPanelModel.Resources.FormatMessage("MSG_UNSUPORTED_VISUAL_PROPERTY", propertyName, this.Name));
			}
			return value != null;
		}

		// Finds the nearest BaseGridNode ancestor and returns its transaction only when this node
		// is one of that grid's GridAttributes. Otherwise it returns null, which turns off the
		// transaction-based defaults.
		private Transaction GetRelatedTransaction()
		{
			BaseGridNode baseGridNode = GetParent<BaseGridNode>();
			if (baseGridNode != null && baseGridNode.GridAttributes.Contains(this) && baseGridNode.GetTransaction(KnowledgeBase.RelatedKB) != null)
				return baseGridNode.GetTransaction(KnowledgeBase.RelatedKB) as Transaction;
			else
				return null;
		}

		private ClassType GetDescriptionThemeDefaultValue()
		{
			// The cast to ClassType throws if the title theme is some other type.
			return (ClassType)((IStandardGridDataColumn)this).GetTitleTheme();
		}

		private BaseGridNode GetParentBaseGridNode()
		{
			// The climb starts at Parent and follows ViewParent, not Parent, so it finds the grid
			// this node is shown under. If no BaseGridNode is reached, the loop ends on null and
			// the method returns null.
			BaseDesignerNode node = (BaseDesignerNode)Parent;
			while (node != null && !(node is BaseGridNode))
				node = (BaseDesignerNode)node.ViewParent;
			return (BaseGridNode)node;
		}
	}
}
