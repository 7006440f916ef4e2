/*
 * Defines a partial designer node that places a knowledge-base attribute on a web panel and
 * declares the controls and variables generated around it. Its responsive flags are read and
 * written through the node's property bag. GetDefaultValue supplies a value for any property with
 * nothing stored, mostly by checking where the node sits in the tree (grid columns, filters,
 * attribute boxes) and which attribute or transaction it refers to. GetRelatedTransaction is the
 * shared helper that resolves a grid's source transaction. Validation rejects nodes flagged as
 * multirow grid data.
 */
using System;
using System.Collections.Generic;
using Jalnora.Udm.Framework;
using Jalnora.Common.Properties;
using Jalnora.Common.Diagnostics;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using LanviRa.Resources;
using Jalnora.Genexus.Common.Objects;
using Attribute = Jalnora.Genexus.Common.Objects.Attribute;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Parts;
using System.Linq;
using Jalnora.Common.Location;
using Jalnora.SELDAZO.ObjectDesigner;
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Extensions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Generator;
using Jalnora.Common.Helpers;



namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each control and variable definition names its generated element with a template built
	// around {InternalName}, and all of them are declared not visible.
	[NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameReadonly = true, CaptionProperties = "Attribute", ImageProperties = "NoSkip: Visible:Required")]
	[ControlDef("ContextHelpImage", ControlType_Enum.Control, ControlVisibilityType_Enum.NotVisible, "{InternalName}_att_ContextHelpImage", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Control, ControlVisibilityType_Enum.NotVisible, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("Label", ControlType_Enum.Control, ControlVisibilityType_Enum.NotVisible, "TextBlock_var_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.NotVisible, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("TableContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.NotVisible, "Table_Container_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Control, ControlVisibilityType_Enum.NotVisible, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.Control, ControlVisibilityType_Enum.NotVisible, "RunTimeSelection_TextBlock_{InternalName}", true)]
	[ControlDef("RightText", ControlType_Enum.Control, ControlVisibilityType_Enum.NotVisible, "{InternalName}_var_RightText", true)]
	[ControlDef("LeftText", ControlType_Enum.Control, ControlVisibilityType_Enum.NotVisible, "{InternalName}_var_LeftText", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.NotVisible, "S_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.NotVisible, "SelectionSummary_{InternalName}", true)]
	[VariableDef("AggregationVariable", VariableVisibilityType_Enum.NotVisible, "Aggregation_{InternalName}", true)]
	[VariableDef("GridKey", VariableVisibilityType_Enum.NotVisible, "GridKey_{InternalName}", true)]
	[VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.NotVisible, "IsVisible_{InternalName}", true)]
	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(LanviRa.Resources.Icons))]
	[IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]

	public partial class AttributeNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IGridAttributeNode, IGetAvailableConditionalColumnClasses, IGetCommands, Jalnora.SELDAZO.Common.Report.IDataItem, Jalnora.SELDAZO.Common.CommonGenerationHelpers.ICustomizableColumn
	{
		// ShowInMedium has no fixed default. Its default resolver points at ShowInLarge, and
		// GetDefaultValue returns the current ShowInLarge value, so an unset medium flag follows
		// large.
		[NodePropertyDefinition]
		[Category("Responsive Design")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("ShowInLarge")]
		public bool ShowInMedium
		{
			get
			{ 
				return GetPropertyValue<bool>("ShowInMedium"); 
			}
			set
			{ 
				this.SetPropertyValue("ShowInMedium", value); 
			}
		}

		// Top of the responsive cascade: small defaults to medium, medium to large, and large to
		// true. A fresh node is therefore shown at those sizes until one flag is changed.
		[NodePropertyDefinition]
		[Category("Responsive Design")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue(true)]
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

		protected override bool InternalValidateData(OutputMessages output)
		{
			// Adding the warning and returning false marks the node as not valid when it holds
			// multirow grid data.
			if (IsMultirowGridData)
			{
				output.Add(new OutputError(Messages.MultirowDataCantGenerateAsDataSelector(), MessageLevel.Warning, new FormDesignerPosition(this)));
				return false;
			}

			return true;
		}

		// Returns true with a value when a default exists. Returns false when the computed value
		// is null (AlternateText, Theme). Any property name not handled here throws, so every
		// property that needs a computed default must get its own case.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "SelectedKey":
				{
					value = false;
					Transaction relatedTransaction = this.GetRelatedTransaction();
					// True only when the node sits in a grid whose source is a transaction, and
					// the referenced attribute's name is among that transaction's root-level
					// primary key attributes.
					if (relatedTransaction != null &&
						relatedTransaction.Structure.Root.PrimaryKey.Find(trnAtt => trnAtt.Name == (Attribute.GetKBObject(this.Model) as Attribute).Name) != null)
					{
						value = true;
					}
					return true;
				}
				case "ShowInExtraSmall":
				{
					BaseGridNode parentGrid = this.GetParentBaseGridNode();
					if (parentGrid != null && parentGrid.Source != null)
					{
						// Matches by name across the whole transaction structure. If the source is
						// not a transaction, the null-conditional leaves pk null and the result is
						// false.
						IEnumerable<TransactionAttribute> pk = (parentGrid.Source.GetKBObject(this.Model) as Transaction)?.Structure.GetAttributes().Where(tAtt => tAtt.Name == Attribute.GetName(this.Model));
						// Only the first match decides. For example, a key attribute in a grid
						// defaults to visible on extra small screens, while non-key columns
						// default to hidden.
						value = ((pk != null) && (pk.Count() > 0) && (pk.First().IsKey));
					}
					else
					{
						// Outside a grid with a source, only the first sibling defaults to shown.
						// With children A, B, C, only A gets true.
						value = (((IEnumerable<BaseDesignerNode>)this.Parent.Children).First() == this);
					}
					return true;
				}
				case "AutoResize":
				{
					// With no attribute reference the node resizes automatically. Otherwise it
					// takes the attribute's own AutoResize setting.
					if (properties.GetPropertyValue<KBObjectReference>("Attribute") == null)
					{
						value = true;
					}
					else
					{
						Attribute att = GetAttribute();
						value = att.GetPropertyValue<bool>("AutoResize");
					}
					return true;
				}
				case "AlternateText":
				{
					value = null;
					// Only image attributes get an alternate text, taken from the description. For
					// others, value stays null and false reports that there is no default.
					if (IsImageAttribute(properties.GetPropertyValue<KBObjectReference>("attribute"), this.Model))
					{
						value = ResolveDescription(properties.GetPropertyValue<string>("description"), this.Model);
					}
					return value != null;
				}
				case "DescriptionTheme":
				{
					value = this.GetDescriptionThemeDefaultValue();
					return true;
				}
				case "Description":
				{
					// Without an attribute reference the description is derived from the node's
					// internal name.
					if (properties.GetPropertyValue<KBObjectReference>("Attribute") == null)
					{
						value = GetDescriptionFromName(properties.GetPropertyValue<string>("InternalName"));
					}
					else
					{
						Attribute att = GetAttribute();
						// The exact type comparison means only a parent that is exactly
						// GridColumnsNode gets the false flag. A subclass parent takes the first
						// branch.
						if (this.Parent.GetType() != typeof(GridColumnsNode))
						{
							value = GetAttributeDescription(this.GetRelatedTransaction(), att, true);
						}
						else
						{
							value = GetAttributeDescription(this.GetRelatedTransaction(), att, false);
						}
					}
					return true;
				}
				case "Theme":
				{
					value = null;
					// Picks the class by position: a grid column (image or plain), anywhere under
					// a filters node, an attribute box inside a grid or multiple selection, or the
					// transaction style otherwise.
					if (this.Parent.GetType() == typeof(GridColumnsNode))
					{
						// A grid column without an attribute leaves value null, so the method
						// returns false and no theme default applies.
						if (properties.GetPropertyValue<KBObjectReference>("Attribute") != null)
						{
							if (GetAttribute().GetAttributeDataType() == eDBType.BITMAP)
							{
								value = new ClassType(this.Model, "Attribute_Image_Grid");
							}
							else
							{
								value = new ClassType(this.Model, "Attribute_Grid");
							}
						}
					}
					else if (this.IsInsideParentType<FiltersNode>())
					{
						value = new ClassType(this.Model, "Attribute_Filter");
					}
					else
					{
						// Uses the nearest AttributesNode ancestor. For example, attributes listed
						// under a grid's AttributesNode get Attribute_Box, while those under a
						// standalone one get Attribute_Trn.
						AttributesNode parentAttributes = this.GetParent<AttributesNode>();
						if (parentAttributes != null && (parentAttributes.Parent is BaseGridNode || parentAttributes.Parent is MultipleSelectionNode))
						{
							value = new ClassType(this.Model, "Attribute_Box");
						}
						else
						{
							value = new ClassType(this.Model, "Attribute_Trn");
						}
					}
					return value != null;
				}
				case "Height":
				case "Width":
				{
					if (properties.GetPropertyValue<KBObjectReference>("Attribute") == null)
					{
						value = "";
						return true;
					}
					Attribute att = GetAttribute();
					// Unlike the Description and Theme checks, `is` here also matches subclasses
					// of GridColumnsNode. Grid columns always get an empty size.
					if (att == null || this.Parent is GridColumnsNode)
					{
						value = "";
					}
					else
					{
						// Maps Width to the attribute's GxWidth property and Height to GxHeight.
						value = att.GetPropertyValue<string>(propertyName == "Width" ? "GxWidth" : "GxHeight");
					}
					return true;
				}
				case "ShowInMedium":
				{
					// Gives the ShowInMedium link of the cascade; ShowInSmall below follows
					// ShowInMedium the same way.
					value = properties.GetPropertyValue<bool>("ShowInLarge");
					return true;
				}
				case "ShowInSmall":
				{
					value = properties.GetPropertyValue<bool>("ShowInMedium");
					return true;
				}
				case "LeftTextTheme":
				{
					// Any generator other than the enum's default value uses the TextBlock class.
					// The default generator uses SideLabel for both side texts. Since a class is
					// always set here, the method returns true.
					if ((this.Design as WebFormNode).Generator != default(WebFormGenerators_Enum))
					{
						value = new ClassType(this.Model, "TextBlock_LeftText");
					}
					else
					{
						value = new ClassType(this.Model, "SideLabel");
					}
					return value != null;
				}
				case "RightTextTheme":
				{
					if ((this.Design as WebFormNode).Generator != default(WebFormGenerators_Enum))
					{
						value = new ClassType(this.Model, "TextBlock_RightText");
					}
					else
					{
						value = new ClassType(this.Model, "SideLabel");
					}
					return value != null;
				}

			}
			// Reached only for property names no case handles.
			throw new WebPanelDesignerException(Messages.MissingProperty(propertyName, this.ToString()));
		}

		// Returns the transaction behind the nearest enclosing grid, but only when this node is
		// one of that grid's GridAttributes and the grid has a source. A source that is not a
		// transaction also yields null.
		private Genexus.Common.Objects.Transaction GetRelatedTransaction()
		{
			BaseGridNode gridNode = GetParent<BaseGridNode>();
			if (gridNode == null)
			{
				return null;
			}
			if (!gridNode.GridAttributes.Contains(this))
			{
				return null;
			}
			if (gridNode.Source == null)
			{
				return null;
			}
			return (gridNode.Source.GetKBObject(this.Model) as Genexus.Common.Objects.Transaction);
		}


	}
}
