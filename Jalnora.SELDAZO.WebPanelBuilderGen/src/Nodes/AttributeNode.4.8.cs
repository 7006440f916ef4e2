/*
 * Decides which designer properties an attribute node shows and builds the property dictionaries
 * its generated web controls receive. Visibility depends on where the node sits in the tree
 * (directly under a GridColumnsNode or elsewhere), on its Visible flag and on the type of the
 * attribute its reference resolves to in the model. Two builders, one for attributes outside grids
 * and one for grid columns, run the same steps but write different keys. An attribute that fails
 * to resolve is treated as SDT, so it never counts as BLOB.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.ControlInfoHelpers;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Interfaces;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Design.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Design.Common.GridAttribute;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Utils;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Common.Framework.References;
using Jalnora.Common.Helpers.Errors;
using Jalnora.Common.Properties;
using LanviRa.InfoMessages.MessageContainer;
using LanviRa.Resources;
using LanviRa.Utils;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.Controls;
using Jalnora.SELDAZO.Common.Controls.ControlInfoProperties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Design.Common.MasterPage;
using Jalnora.SELDAZO.WebPanelBuilderGen.Design.Common.CSSThemes;
using KBModel = Jalnora.Architecture.Common.Objects.KBModel;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.UI;
using Nodes;
using System.Drawing;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The ControlDef and VariableDef name patterns each embed {InternalName}.
	[NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(LanviRa.Resources.Icons),
		InternalNameVisible = true, InternalNameReadonly = true,
		CaptionProperties = "Attribute", ImageProperties = "ElementRelativePosition: Visible:Required")]
	[IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(LanviRa.Resources.Icons))]
	[ControlDef("RequiredTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Visible, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Visible, "Table_Container_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Visible, "{InternalName}_var_LeftText", true)]
	[ControlDef("RightText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Visible, "{InternalName}_var_RightText", true)]
	[ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Visible,
		"RunTimeSelection_TextBlock_{InternalName}", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Visible, "{InternalName}_att_ContextHelpImage", true)]
	[ControlDef("Label", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Visible, "TextBlock_var_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Visible, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Visible, "{InternalName}_ColumnsFilterSection", true)]
	[VariableDef("AggregationVariable", VariableVisibilityType_Enum.Visible, "Aggregation_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Visible, "S_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Visible, "SelectionSummary_{InternalName}", true)]
	[VariableDef("GridKey", VariableVisibilityType_Enum.Visible, "GridKey_{InternalName}", true)]
	[VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.Visible, "IsVisible_{InternalName}", true)]
	public partial class AttributeNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator,
		INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses,
		IGetCommands, IDataItem, ICustomizableColumn, IStandardGridDataColumn, IStandardGridColumn
	{
		// Climbs the parent chain until it meets a BaseGridNode, returning null at the root. Each
		// parent is cast to BaseDesignerNode, so a parent of another type throws
		// InvalidCastException.
		private BaseGridNode GetParentBaseGridNode()
		{
			BaseDesignerNode parent = (BaseDesignerNode)this.Parent;

			while (parent != null && !(parent is BaseGridNode))
			{
				parent = (BaseDesignerNode)parent.Parent;
			}

			return parent as BaseGridNode;
		}

		// Some cases read pending values from propertyBag and others read the node's own
		// properties, for example Tooltip uses the bag's Visible while LeftText uses this.Visible.
		// Any name without a case throws WebPanelDesignerException, so a newly conditional
		// property needs its own case here.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "AllowRuntimeColumnSelection":
					// Relies on a GridColumnsNode's parent being a GridNode; the "as" cast would
					// otherwise give null and the member access would throw.
					return this.Parent is GridColumnsNode
							&& (this.Parent.Parent as GridNode).AllowRuntimeColumnSelection;
				case "IncludeAggregation":
					if (this.Parent is GridColumnsNode)
					{
						// Aggregation is offered only for grid columns whose attribute resolves
						// and is NUMERIC; an unresolved reference yields false.
						var aggregationAttribute = (this.Attribute?.GetKBObject(this.Model) as Jalnora.Genexus.Common.Objects.Attribute);
						return aggregationAttribute != null && aggregationAttribute.Type == eDBType.NUMERIC;
					}

					return false;

				// Requires all three: being a grid column, the grid allowing runtime selection,
				// and this column allowing it.
				case "SelectedByDefault":
					return this.Parent is GridColumnsNode
							&& (this.Parent.Parent as GridNode).AllowRuntimeColumnSelection
							&& AllowRuntimeColumnSelection;

				// Export use is offered only when the owning grid reports as HtmlGrid.
				case "UseInExport":
					return this.Parent is GridColumnsNode
							&& (this.Parent.Parent as GridNode).GetReportType() == ReportTypes.HtmlGrid;

				case "LeftText":
					// The exact-type comparison treats a subclass of GridColumnsNode as a non-grid
					// parent, unlike the "is" checks in other cases.
					return Visible && this.Parent.GetType() != typeof(GridColumnsNode);

				case "RightText":
					return Visible && this.Parent.GetType() != typeof(GridColumnsNode);

				case "LeftTextTheme":
					// The theme is shown only once LeftText in the bag is non-empty and the node
					// is visible.
					if (Visible && !String.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("LeftText")))
					{
						return this.Parent.GetType() != typeof(GridColumnsNode);
					}

					return false;

				case "RightTextTheme":
					if (Visible && !String.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("RightText")))
					{
						return this.Parent.GetType() != typeof(GridColumnsNode);
					}

					return false;

				case "Tooltip":
					// Follows the Visible value being edited in the bag rather than the node's
					// stored value.
					return propertyBag.GetPropertyValue<bool>("Visible");

				case "AlternateText":
					//Since the alternate text is for images, we show it whenever we deal with an Image attribute.
					var propertyBag1 = propertyBag.GetPropertyValue<KBObjectReference>("attribute");
					// Resolves the bag's "attribute" reference against the model taken from the
					// design, not against this.Model.
					return IsImageAttribute(propertyBag1, (Utility.GetModel(this.Design)));

				case "DescriptionTheme":
					if (!string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("Description")))
					{
						return this.Parent.GetType() != typeof(GridColumnsNode);
					}

					return false;

				// Width and Height stay hidden under AutoResize, matching both builders, which
				// skip size keys when AutoResize is set.
				case "Width":
					return !propertyBag.GetPropertyValue<bool>("AutoResize");

				case "Height":
					return !propertyBag.GetPropertyValue<bool>("AutoResize");

				case "ContextualHelpValue":
					return Visible;

				case "Display":
					// A missing attribute falls back to SDT, which never equals BLOB, so Display
					// stays hidden.
					return ((this.Attribute?.GetKBObject(this.Model) as Jalnora.Genexus.Common.Objects.Attribute)?.Type ??
						eDBType.SDT) == eDBType.BLOB;

				case "ShowInExtraSmall":  // ShowInXS             fall through
				case "ShowInLarge":       // ShowInLG             fall through
				case "ShowInSmall":       // ShowInSM             fall through
				case "ShowInMedium":      // ShowInMD
					// The root node is cast with "as"; these breakpoint flags show only for grid
					// columns when the root's generator is WebForm.
					if (Parent is GridColumnsNode)
						return (this.Design.RootNode as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.WebForm;

					return false;

				case "ConditionalCellClasses":
					return Parent is GridColumnsNode;

				default:
					throw new WebPanelDesignerException(MessageService.GetMessage("WPB_UNKNOWN_PROPERTY", propertyName, this.FullPath));
			}
		}

		// Returns false for a null reference or an unresolved object, and true only for BITMAP
		// attributes.
		bool IsImageAttribute(KBObjectReference kbObjectReference, KBModel model)
		{
			if (kbObjectReference == null)
			{
				return false;
			}

			var attribute = (kbObjectReference.GetKBObject(model) as Jalnora.Genexus.Common.Objects.Attribute);

			if (attribute == null)
			{
				return false;
			}

			return attribute.Type == eDBType.BITMAP;
		}

		public string GenerateWebDescription
		{
			get
			{
				// Concatenates the prefix, the HTML-friendly internal name, DescriptionTheme and
				// Description with no separators; with friendly name "Name", theme "T" and
				// description "D" the result is "TextBlock_att_NameTD".
				return string.Format("TextBlock_att_{0}", WebLayoutHelper.GetHtmlFriendlyString(this.InternalName)) + DescriptionTheme + Description;
			}
		}

		// Builds the control properties for an attribute outside a grid, using Gx-prefixed size
		// keys and AutoResize.
		private Dictionary<string, object> GetPropertiesForAttributesSectionAttribute()
		{
			Dictionary<string, object> properties = new Dictionary<string, object>();

			// Stores Format's position in Enum.GetValues, which is ordered by underlying value,
			// not the raw value itself; the third value gives 2, and a value not found gives -1.
			properties.Add("GxFormat", Array.IndexOf(Enum.GetValues(typeof(Format_Enum)), Format));

			var controlInfo = this.SelectSingleElement("ControlInfo") as ControlInfoNode;
			if (controlInfo != null)
			{
				// The helper adds its keys first, so any later Add whose key it already inserted
				// throws ArgumentException.
				ControlInfoPropertiesHelper.ControlInfoProperties(controlInfo, properties, Theme.ToString());
			}

			properties.Add("AutoResize", AutoResize);

			if (!string.IsNullOrEmpty(this.Tooltip))
			{
				properties.Add("title", WebLayoutHelper.ParseQuotesInText(this.Tooltip));
			}

			if (!string.IsNullOrEmpty(this.AlternateText))
			{
				properties.Add("alt", this.AlternateText);
			}

			// Explicit sizes are written only when AutoResize is off and the value is non-empty.
			if (!AutoResize)
			{
				if (!string.IsNullOrEmpty(Width))
				{
					properties.Add("GxWidth", Width);
				}

				if (!string.IsNullOrEmpty(Height))
				{
					properties.Add("GxHeight", Height);
				}
			}

			var attribute = (this.Attribute?.GetKBObject(base.Model) as Jalnora.Genexus.Common.Objects.Attribute);
			// PROP_BLOB_DISPLAY is written only for BLOB attributes, mirroring the Display
			// visibility rule.
			if ((attribute?.Type ?? eDBType.SDT) == eDBType.BLOB)
			{
				properties.Add("PROP_BLOB_DISPLAY", Display);
			}
			return properties;
		}

		// Builds the properties for the attribute as a grid column, using Col-prefixed keys for
		// auto-resize and width but a plain Height key.
		private Dictionary<string, object> GetPropertiesForGridAttribute()
		{
			Dictionary<string, object> properties = new Dictionary<string, object>();

			properties.Add("ReturnOnClick", ReturnOnClick);
			// A column that returns on click is also forced read-only.
			if (ReturnOnClick)
			{
				properties.Add("ColReadOnly", true);
			}

			var controlInfo = this.SelectSingleElement("ControlInfo") as ControlInfoNode;
			if (controlInfo != null)
			{
				ControlInfoPropertiesHelper.ControlInfoProperties(controlInfo, properties, Theme.ToString());
			}

			properties.Add("ColAutoResize", AutoResize);

			if (!string.IsNullOrEmpty(this.Tooltip))
			{
				properties.Add("title", WebLayoutHelper.ParseQuotesInText(this.Tooltip));
			}

			if (!string.IsNullOrEmpty(this.AlternateText))
			{
				properties.Add("alt", this.AlternateText);
			}

			if (!AutoResize)
			{
				if (!string.IsNullOrEmpty(Width))
				{
					properties.Add("ColWidth", Width);
				}

				if (!string.IsNullOrEmpty(Height))
				{
					properties.Add("Height", Height);
				}
			}

			// Here GxFormat is added after the ControlInfo properties, so a GxFormat key from the
			// helper would make this Add throw.
			properties.Add("GxFormat", Array.IndexOf(Enum.GetValues(typeof(Format_Enum)), Format));

			var attribute = (this.Attribute?.GetKBObject(base.Model) as Jalnora.Genexus.Common.Objects.Attribute);
			// Same BLOB rule as the section builder, with an unresolved attribute treated as SDT.
			if ((attribute?.Type ?? eDBType.SDT) == eDBType.BLOB)
			{
				properties.Add("PROP_BLOB_DISPLAY", Display);
			}

			return properties;
		}
	}
}
