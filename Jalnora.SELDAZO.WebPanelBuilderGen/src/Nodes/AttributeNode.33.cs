/*
 * Defines the designer node for an attribute placed on a web form. The class attributes declare
 * the variables, controls and icons the node owns, as name templates built on InternalName. Two
 * responsive-layout flags are kept in the node's property bag. Validation rejects the node inside
 * multirow grid data, or when its ControlInfo child is a grid. GetDefaultValue works out each
 * property's default from the Attribute reference, the parent node type and the related
 * transaction, which GetRelatedTransaction finds only through an enclosing grid that lists this
 * node.
 */
using System.Collections.Generic;
using System.Linq;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(Icons),
		InternalNameVisible = true,
		InternalNameReadonly = true,
		CaptionProperties = "Attribute",
		ImageProperties = "NoSkip: Visible:Required"
	)]

	[VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.AllowedForTheme, "IsVisible_{InternalName}")]
	[ControlDef("ContextHelpImage", ControlType_Enum.Html, ControlVisibilityType_Enum.AllowedForTheme, "{InternalName}_att_ContextHelpImage")]
	[VariableDef("AggregationVariable", VariableVisibilityType_Enum.AllowedForTheme, "Aggregation_{InternalName}")]
	[VariableDef("GridKey", VariableVisibilityType_Enum.AllowedForTheme, "GridKey_{InternalName}")]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.AllowedForTheme, "SelectionSummary_{InternalName}")]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.AllowedForTheme, "S_{InternalName}")]
	[ControlDef("TableContainer", ControlType_Enum.Html, ControlVisibilityType_Enum.AllowedForTheme, "Table_Container_{InternalName}")]
	[ControlDef("GridSettingsContainer", ControlType_Enum.Html, ControlVisibilityType_Enum.AllowedForTheme, "{InternalName}_GridSettingsContainer")]
	[ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.Html, ControlVisibilityType_Enum.AllowedForTheme, "RunTimeSelection_TextBlock_{InternalName}")]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Html, ControlVisibilityType_Enum.AllowedForTheme, "{InternalName}_ColumnsFilterSection")]
	[ControlDef("LeftText", ControlType_Enum.Html, ControlVisibilityType_Enum.AllowedForTheme, "{InternalName}_var_LeftText")]
	[ControlDef("RightText", ControlType_Enum.Html, ControlVisibilityType_Enum.AllowedForTheme, "{InternalName}_var_RightText")]
	[ControlDef("Label", ControlType_Enum.Html, ControlVisibilityType_Enum.AllowedForTheme, "TextBlock_var_{InternalName}")]
	[IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Html, ControlVisibilityType_Enum.AllowedForTheme, "TextBlock_var_Required_{InternalName}")]
	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(Icons))]
	public partial class AttributeNode : BaseDesignerNode, INoSkip, IWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGetAvailableConditionalColumnClasses, IGetCommands, IDataItem, ICustomizableColumn
	{
		// Its default comes from ShowInLarge, and ShowInSmall's default comes from ShowInMedium in
		// GetDefaultValue. For example, if ShowInLarge is false, ShowInMedium defaults to false,
		// and so ShowInSmall defaults to false too.
		[NodePropertyDefinition]
		[System.ComponentModel.Category("Responsive Design")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("ShowInLarge")]
		public bool ShowInMedium
		{
			get { return GetPropertyValue<bool>("ShowInMedium"); }
			set { SetPropertyValue("ShowInMedium", value); }
		}

		// This is the top of the responsive default chain, and its fixed default is true.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[System.ComponentModel.DefaultValue(true)]
		[System.ComponentModel.Category("Responsive Design")]
		public bool ShowInLarge
		{
			get { return GetPropertyValue<bool>("ShowInLarge"); }
			set { SetPropertyValue("ShowInLarge", value); }
		}

		// The checks run in order and stop at the first failure, so at most one error is added per
		// call.
		protected override bool InternalValidateData(OutputMessages output)
		{
			if (this.IsMultirowGridData)
			{
				output.Add(new OutputError(Messages.MessageError_HorizontalAlignrmentNotAllowed(), MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}
			// This flag is set only when a ControlInfoNode child exists and its control type is
			// Grid. A missing child counts as valid.
			bool controlInfoExists = false;
			ControlInfoNode controlInfo = GetChildByType<ControlInfoNode>();
			if (controlInfo != null)
			{
				controlInfoExists = controlInfo.ControlType == ControlType_Enum.Grid;
			}
			if (controlInfoExists)
			{
				output.Add(new OutputError(Messages.MessageError_HorizontalAlignrmentNotAllowed_WithGrids(), MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}
			return true;
		}

		// A true return means value holds the default. The Theme, AlternateText and side-text
		// cases return false when they produce no value. Any property name not handled here
		// throws.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "Description":
					// Without an Attribute reference, the caption comes from the internal name.
					// Otherwise the related transaction is passed, and it is null outside a grid
					// that lists this node. The last argument is false only when the parent is a
					// GridColumnsNode.
					if ((properties.GetPropertyValue<KBObjectReference>("Attribute") == null))
					{
						value = ObjectNamer.GetCaptionFromInternalName(properties.GetPropertyValue<string>("InternalName"));
						return true;
					}
					else
					{
						var descriptionAttribute = GetAttribute();
						value = ObjectNamer.GetCaptionForAttribute(GetRelatedTransaction(), descriptionAttribute, GetParent().GetType() != typeof(GridColumnsNode));
						return true;
					}

				case "DescriptionTheme":
					value = GetDescriptionThemeDefaultValue();
					return true;

				case "ShowInMedium":
					value = properties.GetPropertyValue<bool>("ShowInLarge");
					return true;

				case "ShowInSmall":
					value = properties.GetPropertyValue<bool>("ShowInMedium");
					return true;

				// The attribute's own AutoResize setting is used when one is referenced. Otherwise
				// the default is true.
				case "AutoResize":
					if ((properties.GetPropertyValue<KBObjectReference>("Attribute") != null))
					{
						value = GetAttribute().GetPropertyValue<bool>("AutoResize");
						return true;
					}
					else
					{
						value = true;
						return true;
					}

				// The attribute's GxWidth or GxHeight is used unless the node sits under a
				// GridColumnsNode. In every other case the result is an empty string, still
				// reported as true.
				case "Height":
				case "Width":
					if ((properties.GetPropertyValue<KBObjectReference>("Attribute") != null))
					{
						var sizeAttribute = GetAttribute();
						if (sizeAttribute != null && !(GetParent() is GridColumnsNode))
						{
							value = sizeAttribute.GetPropertyValue<string>(propertyName == "Width" ? "GxWidth" : "GxHeight");
							return true;
						}
					}
					value = "";
					return true;

				// The theme class depends on where the node sits. Grid columns get an image or
				// plain grid class, but only when an attribute is referenced; otherwise value
				// stays null and false is returned.
				case "Theme":
					value = null;
					if (GetParent().GetType() == typeof(GridColumnsNode))
					{
						if ((properties.GetPropertyValue<KBObjectReference>("Attribute") != null))
						{
							if (GetAttribute().Type == eDBType.BITMAP)
								value = new ClassType(KBModel, "Attribute_Image_Grid");
							else
								value = new ClassType(KBModel, "Attribute_Grid");
						}
						return value != null;
					}

					// Filter columns
					if (IsInsideParentType<FiltersNode>())
					{
						value = new ClassType(KBModel, "Attribute_Filter");
						return value != null;
					}

					AttributesNode attributesNode = GetParent<AttributesNode>();
					// An attribute list whose parent is a grid or a multiple-selection node gets
					// the box class. Any other placement falls back to the transaction class.
					if (attributesNode != null && (attributesNode.GetParent() is BaseGridNode || attributesNode.GetParent() is MultipleSelectionNode))
					{
						value = new ClassType(KBModel, "Attribute_Box");
					}
					else
					{
						value = new ClassType(KBModel, "Attribute_Trn");
					}
					return value != null;

				// This is true only when the related transaction's root-level primary key has an
				// attribute whose name matches the referenced attribute. It is false when there is
				// no transaction.
				case "SelectedKey":
					value = false;
					Transaction trn = GetRelatedTransaction();
					if (trn != null && trn.Structure.Root.PrimaryKey.Find(trnAtt => trnAtt.Name == (Attribute?.GetObject(KBModel) as Jalnora.Genexus.Common.Objects.Attribute)?.Name) != null)
					{
						value = true;
					}
					return true;

				// Inside a grid bound to a transaction, this is true when the first transaction
				// attribute with the same name is a key. Outside one, only the parent's first
				// child gets true; for example, with three sibling attributes only the first is
				// shown on extra-small screens.
				case "ShowInExtraSmall":
					BaseGridNode grdNode = GetParentBaseGridNode();
					if (grdNode != null && grdNode.Transaction != null)
					{
						IEnumerable<TransactionAttribute> trnAtts = (grdNode.Transaction.GetObject(KBModel) as Transaction).Structure.GetAttributes().Where(tAtt => tAtt.Name == Attribute?.GetName(KBModel));
						value = trnAtts != null && trnAtts.Count() > 0 && trnAtts.First().IsKey;
					}
					else
					{
						value = GetParent().Children.Cast<BaseDesignerNode>().First() == this;
					}
					return true;

				// A default is produced only for image attributes. For any other attribute this
				// returns false with a null value.
				case "AlternateText":
					value = null;
					if (IsImageAttribute(properties.GetPropertyValue<KBObjectReference>("attribute"), KBModel))
					{
						value = ObjectNamer.GetAlternateText(properties.GetPropertyValue<string>("description"), KBModel);
					}
					return value != null;

				// A WebPanel generator uses the shared SideLabel class. Other generators use the
				// left-text class. The cast assumes the structure node is a WebFormNode.
				case "LeftTextTheme":
					if (((WebFormNode)GetStructure()).WebFormGenerator != WebFormGenerators_Enum.WebPanel)
						value = new ClassType(KBModel, "TextBlock_LeftText");
					else
						value = new ClassType(KBModel, "SideLabel");
					return value != null;

				// This mirrors LeftTextTheme, with the right-text class for generators other than
				// WebPanel.
				case "RightTextTheme":
					if (((WebFormNode)GetStructure()).WebFormGenerator != WebFormGenerators_Enum.WebPanel)
						value = new ClassType(KBModel, "TextBlock_RightText");
					else
						value = new ClassType(KBModel, "SideLabel");
					return value != null;

				default:
					break;
			}

			// The message's placeholders put the node type first and the property name second.
			throw new Exception.WebPanelDesignerException(string.Format("GetDefaultValue is not supported for {1}. Property: {0}.", propertyName, this.GetType().Name));
		}

		// This returns null in three cases: there is no enclosing BaseGridNode, this node is not
		// among that grid's GridAttributes, or the grid has no Transaction. The as-cast also gives
		// null when the referenced object is not a Transaction.
		private Transaction GetRelatedTransaction()
		{
			BaseGridNode grid = GetParent<BaseGridNode>();
			if (grid == null || !grid.GridAttributes.Contains(this))
				return null;
			if ((grid.Transaction == null))
				return null;
			return (grid.Transaction.GetObject(KBModel) as Transaction);
		}
	}
}
