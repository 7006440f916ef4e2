/*
 * Supplies the design-time behaviour of an attribute node in the form designer: four responsive
 * visibility flags, validation, and default values for its properties. The visibility defaults
 * form a chain. ShowInLarge defaults to true, ShowInMedium copies ShowInLarge, and ShowInSmall
 * copies ShowInMedium. ShowInExtraSmall is computed from the parent grid's transaction key or from
 * the node's position among its siblings. GetDefaultValue dispatches on the property name,
 * choosing theme classes by where the node sits in the tree, and throws for names it does not
 * handle.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Defs;
using Jalnora.SELDAZO.Common.Exceptions;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

using Artech.Common.Diagnostics;
using Artech.Common.Formatters;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.Iterators;
using Artech.Genexus.Common.Parts;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Engine;
using Artech.Common.Location;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Formatters;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Defines the nodes of type Attribute.
	/// </summary>
	[NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(Icons), InternalNameVisible = true, InternalNameReadonly = true, CaptionProperties="Attribute", ImageProperties = "ElementRelativePosition: Visible:Required")]
	[IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(Icons))]
	[ControlDef("GridSettingsContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.NewAndOpenedObjects, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Control, ControlVisibilityType_Enum.NewAndOpenedObjects, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.Control, ControlVisibilityType_Enum.NewAndOpenedObjects, "{InternalName}_var_LeftText", true)]
	[ControlDef("RightText", ControlType_Enum.Control, ControlVisibilityType_Enum.NewAndOpenedObjects, "{InternalName}_var_RightText", true)]
	[ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.Control, ControlVisibilityType_Enum.NewAndOpenedObjects, "RunTimeSelection_TextBlock_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Control, ControlVisibilityType_Enum.NewAndOpenedObjects, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.Control, ControlVisibilityType_Enum.NewAndOpenedObjects, "{InternalName}_att_ContextHelpImage", true)]
	[ControlDef("TableContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.NewAndOpenedObjects, "Table_Container_{InternalName}", true)]
	[ControlDef("Label", ControlType_Enum.Control, ControlVisibilityType_Enum.NewAndOpenedObjects, "TextBlock_var_{InternalName}", true)]
	[VariableDef("GridKey", VariableVisibilityType_Enum.NewAndOpenedObjects, "GridKey_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.NewAndOpenedObjects, "SelectionSummary_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.NewAndOpenedObjects, "S_{InternalName}", true)]
	[VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.NewAndOpenedObjects, "IsVisible_{InternalName}", true)]
	[VariableDef("AggregationVariable", VariableVisibilityType_Enum.NewAndOpenedObjects, "Aggregation_{InternalName}", true)]
	public partial class AttributeNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, IGetCommands, IDataItem, ICustomizableColumn, IStandardGridDataColumn
	{
		#region Properties

		// The default comes from the ShowInExtraSmall case of GetDefaultValue rather than from a
		// sibling flag, so it does not join the Large→Medium→Small chain.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Responsive Design")]
		public bool ShowInExtraSmall
		{
			get { return GetPropertyValue<bool>("ShowInExtraSmall"); }
			set { SetPropertyValue("ShowInExtraSmall", value); }
		}

		// The default follows ShowInMedium. If ShowInMedium is set to false and ShowInSmall is
		// left unset, ShowInSmall also reads false.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("ShowInMedium")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Responsive Design")]
		public bool ShowInSmall
		{
			get { return GetPropertyValue<bool>("ShowInSmall"); }
			set { SetPropertyValue("ShowInSmall", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("ShowInLarge")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Responsive Design")]
		public bool ShowInMedium
		{
			get { return GetPropertyValue<bool>("ShowInMedium"); }
			set { SetPropertyValue("ShowInMedium", value); }
		}

		// Head of the default chain; with nothing set, Large, Medium and Small all resolve to
		// true.
		[NodePropertyDefinition]
		[DefaultValue(true)]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Responsive Design")]
		public bool ShowInLarge
		{
			get { return GetPropertyValue<bool>("ShowInLarge"); }
			set { SetPropertyValue("ShowInLarge", value); }
		}

		#endregion

		#region BaseDesignerNode implementation

		// Base checks run first and add their messages to output, but the returned result reflects
		// only the two checks below. The method stops at the first failure, so at most one of them
		// is reported.
		protected override bool InternalValidateData(OutputMessages output)
		{
			base.InternalValidateData(output);

			// Multirow grid data is rejected outright, and the control-type check is skipped.
			if (IsMultirowGridData)
			{
				output.Add(new OutputError(Messages.AttributeControlIsMissing(), MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}

			// A missing ControlInfoNode child passes; only an explicit SubForm control type fails.
			ControlInfoNode control = GetChildByType<ControlInfoNode>();

			if (control != null && control.ControlType == ControlInfoNode.ControlTypeEnumeration.SubForm)
			{
				output.Add(new OutputError(Messages.AttributeNode_CantbeoftypeSubform(), MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}

			return true;
		}

		// Returns true when value holds a default. The properties bag carries the node's current
		// values, so cases such as ShowInSmall read sibling settings from it.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				// Inside a grid bound to a transaction, the column shows on extra-small screens
				// only if its attribute is a key there. For example, with key CustomerId, the
				// CustomerId column is true and CustomerName is false. Outside such a grid, only
				// the parent's first child defaults to true.
				case "ShowInExtraSmall":
					BaseGridNode parentGrid = GetParentBaseGridNode();
					if (parentGrid != null && parentGrid.Transaction != null)
					{
						Transaction gridTransaction = KBObject.Get(KBModel, parentGrid.Transaction) as Transaction;
						// Attributes are matched by name, and the first match decides. With no
						// Attribute set, the name compared is null, so nothing matches and the
						// value is false.
						IEnumerable<TransactionAttribute> gridAttributes = gridTransaction.Structure.GetAttributes()
							.Where(tAtt => tAtt.Name == Attribute?.GetName(KBModel));
						value = gridAttributes != null && gridAttributes.Count() > 0 && gridAttributes.First().IsKey;
						return true;
					}
					value = GetParent().Children.First() == this;
					return true;

				case "ShowInSmall":
					value = properties.GetPropertyValue<bool>("ShowInMedium");
					return true;

				case "ShowInMedium":
					value = properties.GetPropertyValue<bool>("ShowInLarge");
					return true;

				// value starts null, so a grid column with no attribute reference gets no theme
				// and the case returns false.
				case "Theme":
					value = null;
					if (GetParent().GetType() == typeof(GridColumnsNode))
					{
						if (properties.GetPropertyValue<KBObjectReference>("Attribute") != null)
						{
							// Bitmap attributes in a grid column get the image grid class; every
							// other type gets the plain grid class.
							if (GetAttribute().Type != eDBType.BITMAP)
								value = new ClassType(KBModel, "Attribute_Grid");
							else
								value = new ClassType(KBModel, "Attribute_Image_Grid");
						}
					}
					else if (IsInsideParentType<FiltersNode>())
					{
						value = new ClassType(KBModel, "Attribute_Filter");
					}
					else
					{
						// A box class is used when the enclosing AttributesNode hangs directly
						// under a grid or a multiple selection node. Any other placement,
						// including having no AttributesNode, falls back to the transaction class.
						AttributesNode attributesNode = GetParent<AttributesNode>();
						if (attributesNode != null && (attributesNode.GetParent() is BaseGridNode || attributesNode.GetParent() is MultipleSelectionNode))
							value = new ClassType(KBModel, "Attribute_Box");
						else
							value = new ClassType(KBModel, "Attribute_Trn");
					}
					return value != null;

				case "DescriptionTheme":
					value = GetDescriptionThemeDefaultValue();
					return true;

				case "LeftTextTheme":
					// The side-text class depends on the root form's generator, and GX uses the
					// shared SideLabel class. A class is assigned on both branches, so this
					// returns true.
					if ((RootNode as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.GX)
						value = new ClassType(KBModel, "TextBlock_LeftText");
					else
						value = new ClassType(KBModel, "SideLabel");
					return value != null;

				case "RightTextTheme":
					if ((RootNode as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.GX)
						value = new ClassType(KBModel, "TextBlock_RightText");
					else
						value = new ClassType(KBModel, "SideLabel");
					return value != null;

				// Grid columns pass false to GetAttributeDescription and all other placements pass
				// true. Without an attribute, the description is built from the internal name.
				case "Description":
					if (properties.GetPropertyValue<KBObjectReference>("Attribute") != null)
					{
						Jalnora.Genexus.Common.Objects.Attribute descriptionAttribute = GetAttribute();
						if (GetParent().GetType() == typeof(GridColumnsNode))
							value = GetAttributeDescription(GetRelatedTransaction(), descriptionAttribute, false);
						else
							value = GetAttributeDescription(GetRelatedTransaction(), descriptionAttribute, true);
						return true;
					}
					value = GetDescriptionFromInternalName(properties.GetPropertyValue<string>("InternalName"));
					return true;

				case "AlternateText":
					value = null;
					// Only image attributes get alternate text: the current description with
					// grid-column special characters removed. Any other attribute yields null and
					// false.
					if (IsImageAttribute(properties.GetPropertyValue<KBObjectReference>("attribute"), KBModel))
						value = RemoveGridColumnSpecialCharacters(properties.GetPropertyValue<string>("description"), KBModel);
					return value != null;

				// A shared case: Width reads the attribute's GxWidth and Height reads GxHeight.
				// Nodes directly under GridColumnsNode, or with no attribute, get an empty string
				// instead.
				case "Height":
				case "Width":
					if (properties.GetPropertyValue<KBObjectReference>("Attribute") != null)
					{
						Jalnora.Genexus.Common.Objects.Attribute sizeAttribute = GetAttribute();
						if (sizeAttribute != null && !(this.GetParent() is GridColumnsNode))
						{
							value = sizeAttribute.GetPropertyValue<string>(Jalnora.Common.Helpers.Str.StrComp(propertyName, "Width") ? "GxWidth" : "GxHeight");
							return true;
						}
					}
					value = "";
					return true;

				// With no attribute reference, auto-resize defaults to true.
				case "AutoResize":
					if (properties.GetPropertyValue<KBObjectReference>("Attribute") != null)
						value = GetAttribute().GetPropertyValue<bool>("AutoResize");
					else
						value = true;
					return true;

				// True only when the attribute's name matches a primary-key attribute at the root
				// level of the related transaction. If there is no transaction or no match, it
				// stays false.
				case "SelectedKey":
					value = false;
					Transaction relatedTransaction = GetRelatedTransaction();
					if (relatedTransaction != null && relatedTransaction.Structure.Root.PrimaryKey.Find(trnAtt => trnAtt.Name == (Attribute?.GetObject(KBModel) as Jalnora.Genexus.Common.Objects.Attribute)?.Name) != null)
						value = true;
					return true;

				default:
					// Any property registered to resolve its default here needs a case above, or
					// reading its default throws.
					throw new WebPanelDesignerException(string.Format(Messages.DefaultValueNotDefined(), propertyName, Name));
			}
		}

		#endregion
	}
}
