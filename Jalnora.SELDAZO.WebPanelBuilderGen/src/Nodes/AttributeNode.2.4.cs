/*
 * Decides which designer properties an attribute node shows, and builds the property dictionaries
 * used when that attribute is written into a generated web form, either as a standalone control or
 * as a grid column. IsVisibleProperty answers for each property name. It uses the node's Visible
 * flag, whether the parent is a GridColumnsNode, the data type of the attribute resolved from the
 * model, and values read from the supplied property bag. The two dictionary builders read the same
 * node properties but store several of them under different keys. Both merge ControlInfo settings
 * partway through.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using System;
	using System.CodeDom;
	using System.Collections.Generic;
	using System.Globalization;

	using Artech.Common.Controls;
	using Artech.Architecture.Common.Objects;
	using Artech.Architecture.Common.Helpers;
	using Artech.Architecture.Common.Services;
	using Artech.Architecture.Common.Types;
	using Artech.Genexus.Common;
	using Artech.Genexus.Common.Objects;
	using Artech.Genexus.Common.Parts.UserControl;
	using Jalnora.SELDAZO.ObjectDesigner;
	using Jalnora.SELDAZO.ObjectDesigner.Commands;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Artech.Common.Helpers;
	using Jalnora.SELDAZO.Common;
	using Jalnora.SELDAZO.Common.Helpers;
	using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
	using Jalnora.SELDAZO.Common.Colors;
	using Jalnora.SELDAZO.WebPanelBuilderGen;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
	using Jalnora.SELDAZO.WebPanelBuilderGen.WebLayout;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.GridColumnTemplates;
	using Artech.Common.Properties;
	using Artech.Common;
	using Artech.Genexus.Common.Properties.PropertyTypes;
	using System.ComponentModel;

	using Jalnora.SELDAZO.Common.Report;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.ReportFiltersTemplates;
	using Artech.Common.Helpers.Types;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
	using Attribute = Artech.Genexus.Common.Objects.Attribute;

	// The ControlDef and VariableDef attributes declare the node's named controls and private
	// variables through name templates containing an {InternalName} placeholder, so each attribute
	// node gets its own distinct set of names.
	[ControlDef("Label", ControlType_Enum.SimpleAttributeDataView, ControlVisibilityType_Enum.Visual, "TextBlock_var_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.SimpleAttributeDataView, ControlVisibilityType_Enum.Visual, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.SimpleAttributeDataView, ControlVisibilityType_Enum.Visual, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.SimpleAttributeDataView, ControlVisibilityType_Enum.Visual, "{InternalName}_att_ContextHelpImage", true)]
	[ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.SimpleAttributeDataView, ControlVisibilityType_Enum.Visual, "RunTimeSelection_TextBlock_{InternalName}", true)]
	[ControlDef("RightText", ControlType_Enum.SimpleAttributeDataView, ControlVisibilityType_Enum.Visual, "{InternalName}_var_RightText", true)]
	[ControlDef("LeftText", ControlType_Enum.SimpleAttributeDataView, ControlVisibilityType_Enum.Visual, "{InternalName}_var_LeftText", true)]
	[ControlDef("TableContainer", ControlType_Enum.SimpleAttributeDataView, ControlVisibilityType_Enum.Visual, "Table_Container_{InternalName}", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.SimpleAttributeDataView, ControlVisibilityType_Enum.Visual, "TextBlock_var_Required_{InternalName}", true)]
	[VariableDef("AggregationVariable", VariableVisibilityType_Enum.Private, "Aggregation_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Private, "S_{InternalName}", true)]
	[VariableDef("GridKey", VariableVisibilityType_Enum.Private, "GridKey_{InternalName}", true)]
	[VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.Private, "IsVisible_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Private, "SelectionSummary_{InternalName}", true)]
	[NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(LanviRa.Resources.Icons),
	InternalNameVisible = true, InternalNameReadonly = true,
					CaptionProperties = "Attribute",
					ImageProperties = "ElementRelativePosition: Visible:Required"
					)]
	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(LanviRa.Resources.Icons))]
	[IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
	public partial class AttributeNode : Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, IGetCommands, IDataItem, ICustomizableColumn, IStandardGridDataColumn, IStandardGridColumn
	{
		// Answers whether the designer should show the named property. Values such as Visible,
		// LeftText and AutoResize are read from propertyBag rather than the node, so the answer
		// follows the bag's current values.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		#region INodeDesigner Members
		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "LeftText":
					{
						// GetType() != typeof(...) is an exact type test, so a subclass of
						// GridColumnsNode counts as "not in a grid" here, unlike the `is` tests
						// used by the grid-only cases below.
						return Visible && this.GetParentNode().GetType() != typeof(GridColumnsNode);
					}

				case "RightText":
					{
						return Visible && this.GetParentNode().GetType() != typeof(GridColumnsNode);
					}

				case "ContextualHelpValue":
					{
						return Visible;
					}

				case "Display":
					{
						// Display applies only to blob attributes. A null reference, or one that
						// does not resolve to an Attribute in the model, gives false.
						KBObjectReference kb = this.Attribute;
						if (kb != null)
						{
							Jalnora.Genexus.Common.Objects.Attribute attribute = kb.GetKBObject(((IElementRelativePosition)this).Model) as Attribute;

							if (attribute != null)
							{
								return attribute.Type == eDBType.BLOB_GX;
							}

						}

						return false;
					}

				case "IncludeAggregation":
					{
						// Aggregation is offered only for grid columns whose resolved attribute is
						// numeric. A standalone attribute, or an unresolved reference, gives
						// false.
						if (this.GetParentNode() is GridColumnsNode)
						{
							KBObjectReference kb = this.Attribute;
							if (kb != null)
							{
								Attribute attribute = kb.GetKBObject(((IElementRelativePosition)this).Model) as Attribute;

								if (attribute != null)
								{
									return attribute.Type == eDBType.NUMERIC;
								}
							}
						}

						return false;
					}

				case "LeftTextTheme":
					{
						// The theme for a side text is only relevant when the node is visible, is
						// not a grid column, and the matching text in the bag is non-empty.
						return this.Visible && !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("LeftText")) && this.GetParentNode().GetType() != typeof(GridColumnsNode);
					}

				case "RightTextTheme":
					{
						return this.Visible && !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("RightText")) && this.GetParentNode().GetType() != typeof(GridColumnsNode);
					}

				case "Tooltip":
					{
						// Unlike LeftText and RightText, the tooltip's visibility comes from the
						// bag's Visible value, not from this.Visible.
						return propertyBag.GetPropertyValue<bool>("Visible");
					}

				case "DescriptionTheme":
					{
						return !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("Description")) && this.GetParentNode().GetType() != typeof(GridColumnsNode);
					}

				case "Height":
					{
						// Explicit sizes are hidden while AutoResize is on, matching the builders
						// below, which emit width and height only when AutoResize is false.
						return !propertyBag.GetPropertyValue<bool>("AutoResize");
					}

				case "Width":
					{
						return !propertyBag.GetPropertyValue<bool>("AutoResize");
					}

				case "ShowInSmall":
				case "ShowInMedium":
				case "ShowInLarge":
				case "ShowInExtraSmall":
					{
						// Responsive visibility flags apply only to grid columns, and only when
						// the root WebFormNode uses the Abstract generator.
						return this.GetParentNode() is GridColumnsNode && (this.GetRootNode() as WebFormNode).Generator == WebFormGenerators_Enum.Abstract;
					}

				case "ConditionalCellClasses":
					{
						return this.GetParentNode() is GridColumnsNode;
					}

				case "AlternateText":
					{
						// Reads the reference under the lowercase bag key "attribute", and shows
						// alternate text only for image-typed attributes.
						return IsImageAttribute(propertyBag.GetPropertyValue<KBObjectReference>("attribute"), this.GetModel());
					}

				case "SelectedByDefault":
					{
						// Requires runtime column selection both on the owning GridNode (the
						// grandparent) and on this column itself.
						return this.GetParentNode() is GridColumnsNode && (this.GetParentNode().GetParentNode() as GridNode).AllowRuntimeColumnSelection && this.AllowRuntimeColumnSelection;
					}

				case "UseInExport":
					{
						// Export inclusion is offered only when the owning grid has its Excel
						// report enabled.
						return this.GetParentNode() is GridColumnsNode && (this.GetParentNode().GetParentNode() as GridNode).Reports.Get(ReportTypes.Excel).Enabled;
					}

				case "AllowRuntimeColumnSelection":
					{
						return this.GetParentNode() is GridColumnsNode && (this.GetParentNode().GetParentNode() as GridNode).AllowRuntimeColumnSelection;
					}
			}

			// Any property name not handled above is an error. The message carries the property
			// name and this node's name.
			throw new WebPanelDesignerException(string.Format(Jalnora.SELDAZO.WebPanelBuilderGen.Properties.Resources.WebPanelDesigner_NonValidPropertyName, propertyName, this.Name));
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool IsImageAttribute(KBObjectReference kbObjectReference, KBModel model)
		{
			Attribute attribute = null;

			if (kbObjectReference != null)
			{
				attribute = kbObjectReference.GetKBObject(model) as Attribute;
			}

			if (attribute != null)
			{
				return (attribute.Type == Jalnora.Genexus.Common.eDBType.IMAGE);
			}

			return false;
		}
		#endregion

		#region IGeneratorNode Members
		// Concatenates a TextBlock_att_ prefix with the attribute name, the theme text and the
		// description. For example, name "Price", theme text "Title" and description "Unit price"
		// give "TextBlock_att_PriceTitleUnit price". A null theme adds nothing.
		public string GenerateWebDescription
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return string.Format(CultureInfo.InvariantCulture, "TextBlock_att_{0}", this.GenerateAttributeName) + (this.DescriptionTheme != null ? this.DescriptionTheme.ToString() : string.Empty) + this.Description;
			}
		}
		#endregion

		#region GeneratorProperties For Attributes

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private Dictionary<string, object> GetPropertiesForAttributesSectionAttribute()
		{
			// GxFormat is stored as the position of Format in Enum.GetValues order, not as the
			// enum value itself. For example, if Format is the third value, GxFormat is 2; an
			// undefined value gives -1.
			Dictionary<string, object> dictionary = new Dictionary<string, object>();

			//format
			dictionary.Add("GxFormat", Array.IndexOf(Enum.GetValues(typeof(AttributeNode.Format_Enum)), this.Format));

			//properties for control info
			ControlInfoNode controlInfo;
			// ControlInfo settings are merged with the node's theme name. Dictionary.Add throws on
			// an existing key, so keys written by the helper must not repeat keys added later
			// here.
			if ((controlInfo = this.SelectSingleElement("ControlInfo") as ControlInfoNode) != null)
			{
				Jalnora.SELDAZO.Common.ControlInfoHelpers.ControlInfoPropertiesHelper.ControlInfoProperties(controlInfo, dictionary, this.Theme.ToString());
			}

			dictionary.Add("AutoResize", this.AutoResize);

			if (!string.IsNullOrEmpty(this.Tooltip))
			{
				// The tooltip is passed through ParseQuotesInText before being stored as "title".
				// Alternate text is stored under "alt" unchanged.
				dictionary.Add("title", WebLayoutHelper.ParseQuotesInText(this.Tooltip));
			}

			if (!string.IsNullOrEmpty(this.AlternateText))
			{
				dictionary.Add("alt", this.AlternateText);
			}

			// Width and height are emitted only when AutoResize is off and the value is non-empty,
			// so an empty Width simply omits GxWidth.
			if (!this.AutoResize)
			{
				if (!string.IsNullOrEmpty(this.Width))
				{
					dictionary.Add("GxWidth", this.Width);
				}
				if (!string.IsNullOrEmpty(this.Height))
				{
					dictionary.Add("GxHeight", this.Height);
				}
			}

			// Resolves the attribute twice. The blob display mode is added only when the reference
			// is non-null and resolves to a BLOB_GX attribute.
			if ((this.Attribute != null ? this.Attribute.GetKBObject(this.Model) as Attribute : null) != null && (this.Attribute != null ? this.Attribute.GetKBObject(this.Model) as Attribute : null).Type == eDBType.BLOB_GX)
			{
				dictionary.Add("PROP_BLOB_DISPLAY", this.Display);
			}

			return dictionary;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private Dictionary<string, object> GetPropertiesForGridAttribute()
		{
			Dictionary<string, object> dictionary = new Dictionary<string, object>();

			dictionary.Add("ReturnOnClick", this.ReturnOnClick);
			// A column that returns on click is also marked ColReadOnly. When ReturnOnClick is
			// false, ColReadOnly is not added at all.
			if (this.ReturnOnClick)
			{
				dictionary.Add("ColReadOnly", true);
			}

			//properties for control info
			ControlInfoNode controlInfo;
			if ((controlInfo = this.SelectSingleElement("ControlInfo") as ControlInfoNode) != null)
			{
				Jalnora.SELDAZO.Common.ControlInfoHelpers.ControlInfoPropertiesHelper.ControlInfoProperties(controlInfo, dictionary, this.Theme.ToString());
			}

			dictionary.Add("ColAutoResize", this.AutoResize);

			if (!string.IsNullOrEmpty(this.Tooltip))
			{
				dictionary.Add("title", WebLayoutHelper.ParseQuotesInText(this.Tooltip));
			}

			if (!string.IsNullOrEmpty(this.AlternateText))
			{
				dictionary.Add("alt", this.AlternateText);
			}

			if (!this.AutoResize)
			{
				if (!string.IsNullOrEmpty(this.Width))
				{
					dictionary.Add("ColWidth", this.Width);
				}
				if (!string.IsNullOrEmpty(this.Height))
				{
					dictionary.Add("Height", this.Height);
				}
			}

			// Same GxFormat index as in the standalone builder, but added after the ControlInfo
			// merge instead of before it.
			dictionary.Add("GxFormat", Array.IndexOf(Enum.GetValues(typeof(AttributeNode.Format_Enum)), this.Format));

			// As in the standalone builder, the display mode is emitted only for columns whose
			// attribute resolves to BLOB_GX.
			if ((this.Attribute != null ? this.Attribute.GetKBObject(this.Model) as Attribute : null) != null && (this.Attribute != null ? this.Attribute.GetKBObject(this.Model) as Attribute : null).Type == eDBType.BLOB_GX)
			{
				dictionary.Add("PROP_BLOB_DISPLAY", this.Display);
			}

			return dictionary;
		}
		#endregion
	}
}
