/*
 * Describes an attribute placed on a web panel form as a designer node: its class attributes
 * declare the controls, variables and icons tied to it, named from InternalName templates.
 * GetDefaultValue supplies each property's default by name, working it out from the referenced KB
 * attribute, the parent node's type, the web form's generator type and, inside a grid, the grid's
 * transaction. Responsive visibility defaults form a chain: ShowInLarge defaults to true,
 * ShowInMedium copies ShowInLarge, and ShowInSmall copies ShowInMedium. Validation rejects the
 * node when it is used as multirow grid data.
 */
#pragma warning disable 1591
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(Icons), InternalNameVisible = true, InternalNameReadonly = true, CaptionProperties = "Attribute", ImageProperties = "NoSkip: Visible:Required")]
	[ControlDef("Label", ControlType_Enum.WebControl, ControlVisibilityType_Enum.ReadWrite, "TextBlock_var_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.WebControl, ControlVisibilityType_Enum.ReadWrite, "Table_Container_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.WebControl, ControlVisibilityType_Enum.ReadWrite, "{InternalName}_var_LeftText", true)]
	[ControlDef("RightText", ControlType_Enum.WebControl, ControlVisibilityType_Enum.ReadWrite, "{InternalName}_var_RightText", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.WebControl, ControlVisibilityType_Enum.ReadWrite, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.WebControl, ControlVisibilityType_Enum.ReadWrite, "{InternalName}_att_ContextHelpImage", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.ReadWrite, "S_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.ReadWrite, "SelectionSummary_{InternalName}", true)]
	[VariableDef("AggregationVariable", VariableVisibilityType_Enum.ReadWrite, "Aggregation_{InternalName}", true)]
	[VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.ReadWrite, "IsVisible_{InternalName}", true)]
	[VariableDef("GridKey", VariableVisibilityType_Enum.ReadWrite, "GridKey_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.WebControl, ControlVisibilityType_Enum.ReadWrite, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.WebControl, ControlVisibilityType_Enum.ReadWrite, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.WebControl, ControlVisibilityType_Enum.ReadWrite, "RunTimeSelection_TextBlock_{InternalName}", true)]
	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(Icons))]
	[IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
	public partial class AttributeNode : BaseDesignerNode, INoSkip, IWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator,
		IGridAttributeNode, ICustomizableColumn, IGetAvailableConditionalColumnClasses, IGetCommands, IDataItem
	{
		// The default resolver points at ShowInLarge, and the "ShowInMedium" case of
		// GetDefaultValue reads ShowInLarge, so an unset medium flag follows the large one.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("ShowInLarge")]
		[Category("Responsive Design")]
		public bool ShowInMedium
		{
			get { return GetPropertyValue<bool>("ShowInMedium"); }
			set { SetPropertyValue("ShowInMedium", value); }
		}
		// Start of the responsive default chain: a static default of true that the ShowInMedium
		// default and, through it, the ShowInSmall default inherit.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Responsive Design")]
		[DefaultValue(true)]
		public bool ShowInLarge
		{
			get { return GetPropertyValue<bool>("ShowInLarge"); }
			set { SetPropertyValue("ShowInLarge", value); }
		}

		// Fails with one error, positioned at this node, when IsMultirowGridData is set; otherwise
		// passes and adds nothing to the output.
		protected override bool InternalValidateData(OutputMessages output)
		{
			if (IsMultirowGridData)
			{
				output.Add(new OutputError(MessagesProvider.GetMessageText(Messages.InvalidLocationForDBAware), MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}
			return true;
		}

		// Returns true when it has supplied a default. The AlternateText, Theme and side-text
		// theme cases return whether the value is non-null. Any property name not listed throws
		// WebPanelDesignerException naming the property and this node's InternalName.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				// Both sizes fall back to an empty string when no attribute is referenced, the
				// attribute cannot be resolved, or the parent is a GridColumnsNode; otherwise they
				// copy GxWidth or GxHeight from the attribute.
				case "Width":
				case "Height":
					if (properties.GetPropertyValue<KBObjectReference>("Attribute") == null)
					{
						value = "";
						return true;
					}
					Attribute sizeAttribute = GetAttribute();
					if (sizeAttribute == null || GetParent() is GridColumnsNode)
					{
						value = "";
						return true;
					}
					value = sizeAttribute.GetPropertyValue<string>(propertyName == "Width" ? "GxWidth" : "GxHeight");
					return true;
				// With no attribute reference the default is true; otherwise it is the attribute's
				// own AutoResize setting.
				case "AutoResize":
					KBObjectReference attPropertyValue = properties.GetPropertyValue<KBObjectReference>("Attribute");
					if (attPropertyValue != null)
					{
						Attribute attribute = GetAttribute();
						value = attribute.GetPropertyValue<bool>("AutoResize");
						return true;
					}
					value = true;
					return true;
				// Only image attributes get alternate text, taken from the node's description
				// after translation; for others the value stays null and false is returned.
				case "AlternateText":
					value = null;
					if (IsImageAttribute(properties.GetPropertyValue<KBObjectReference>("attribute"), CachedModel))
					{
						value = AttributeTranslationsHelper.GetTranslatedText(properties.GetPropertyValue<string>("description"), CachedModel);
					}
					return value != null;
				// True only when an attribute in the root level's primary key of the related
				// transaction has the same name as this attribute; false when there is no related
				// transaction.
				case "SelectedKey":
					value = false;
					Transaction relatedTransaction = GetRelatedTransaction();
					if (relatedTransaction != null)
					{
						Attribute keyAttribute = Attribute.GetKBObject(CachedModel) as Attribute;
						if (relatedTransaction.Structure.Root.PrimaryKey.Find(trnAtt => trnAtt.Name == keyAttribute.Name) != null)
						{
							value = true;
						}
					}
					return true;
				// The theme class depends on placement: grid columns get Attribute_Image_Grid for
				// BITMAP attributes or Attribute_Grid otherwise (nothing when no attribute is
				// referenced); filters get Attribute_Filter; attribute lists under a grid or
				// multiple selection get Attribute_Box; all else gets Attribute_Trn. This check
				// compares the exact type, unlike the is test used for Width and Height.
				case "Theme":
					value = null;
					if (GetParent().GetType() == typeof(GridColumnsNode))
					{
						if (properties.GetPropertyValue<KBObjectReference>("Attribute") != null)
						{
							value = GetAttribute().Type == eDBType.BITMAP ? new ClassType(CachedModel, "Attribute_Image_Grid") : new ClassType(CachedModel, "Attribute_Grid");
						}
					}
					else if (base.IsInsideParentType<FiltersNode>())
					{
						value = new ClassType(CachedModel, "Attribute_Filter");
					}
					else
					{
						AttributesNode attributesNode = base.GetParent<AttributesNode>();
						if (attributesNode != null && (attributesNode.GetParent() is BaseGridNode || attributesNode.GetParent() is MultipleSelectionNode))
						{
							value = new ClassType(CachedModel, "Attribute_Box");
						}
						else
						{
							value = new ClassType(CachedModel, "Attribute_Trn");
						}
					}
					return value != null;
				case "LeftTextTheme":
					// Grid-generated web forms use SideLabel for side text; other generators use
					// TextBlock_LeftText, and TextBlock_RightText for the right side.
					value = (this.getWebformObject() as WebFormNode).GeneratorType == WebFormGenerators_Enum.Grid ? new ClassType(CachedModel, "SideLabel") : new ClassType(CachedModel, "TextBlock_LeftText");
					return value != null;
				case "RightTextTheme":
					value = (this.getWebformObject() as WebFormNode).GeneratorType == WebFormGenerators_Enum.Grid ? new ClassType(CachedModel, "SideLabel") : new ClassType(CachedModel, "TextBlock_RightText");
					return value != null;
				case "DescriptionTheme":
					value = GetDescriptionThemeDefaultValue();
					return true;
				// With an attribute, the translated description comes from the related
				// transaction, and the last argument is true unless the parent is exactly
				// GridColumnsNode; without one, it is derived from InternalName.
				case "Description":
					KBObjectReference attributeDescription = properties.GetPropertyValue<KBObjectReference>("Attribute");
					if (attributeDescription != null)
					{
						Attribute descriptionAttribute = GetAttribute();
						value = AttributeTranslationsHelper.GetTranslatedAttributeDescription(GetRelatedTransaction(), descriptionAttribute, GetParent().GetType() != typeof(GridColumnsNode));
					}
					else
					{
						value = AttributeTranslationsHelper.GetDescriptionFromName(properties.GetPropertyValue<string>("InternalName"));
					}
					return true;
				case "ShowInMedium":
					value = properties.GetPropertyValue<bool>("ShowInLarge");
					return true;
				case "ShowInSmall":
					value = properties.GetPropertyValue<bool>("ShowInMedium");
					return true;
				// Inside a grid with a transaction, true only when the first structure attribute
				// with this attribute's name is a key. Otherwise true only for the parent's first
				// child: of three sibling attributes, only the first shows on extra-small screens
				// by default.
				case "ShowInExtraSmall":
					BaseGridNode parentGridNode = GetParentBaseGridNode();
					if (parentGridNode != null && parentGridNode.Transaction != null)
					{
						Transaction gridTransaction = parentGridNode.Transaction.GetKBObject(CachedModel) as Transaction;
						IEnumerable<TransactionAttribute> transactionAttributes = gridTransaction.Structure.GetAttributes().Where(tAtt => tAtt.Name == Attribute.GetObjectName(CachedModel));
						value = transactionAttributes != null && transactionAttributes.Count() > 0 && transactionAttributes.First().IsKey;
					}
					else
					{
						value = GetParent().Children.First() == this;
					}
					return true;
				default:
					throw new WebPanelDesignerException(string.Format(MessagesProvider.GetMessageText(Messages.GetDefaultValue_UnrecognizedProperty), propertyName, InternalName));
			}
		}

		// Returns null unless this node sits under a BaseGridNode that lists it in GridAttributes
		// and has a transaction reference. The resolved object is cast with as, so a reference to
		// anything other than a transaction also yields null.
		private Transaction GetRelatedTransaction()
		{
			BaseGridNode gridNode = GetParent<BaseGridNode>();
			if (gridNode == null || !gridNode.GridAttributes.Contains(this) || gridNode.Transaction == null)
			{
				return null;
			}

			return gridNode.Transaction.GetKBObject(CachedModel) as Jalnora.Genexus.Common.Objects.Transaction;
		}
	}
}
