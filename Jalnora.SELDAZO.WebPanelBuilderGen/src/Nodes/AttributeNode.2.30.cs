/*
 * AttributeNode is a designer node that stands for one attribute in a web form. Its class
 * attributes declare the controls, variables and icons tied to the node, and their name templates
 * use the node's internal name. GetDescriptionThemeDefaultValue and IsVisibleProperty decide
 * defaults and property-grid visibility from where the node sits in the tree, the root form's
 * generator type and the referenced attribute's data type. GenerateWebDescription and
 * GetPropertiesForAttributesSectionAttribute turn the node's property values into a description
 * text block and a property dictionary for output.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Resources;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(Icons), InternalNameVisible = true, InternalNameReadonly = true, CaptionProperties = "Attribute", ImageProperties = "NoSkip: Visible:Required")]
	[ControlDef("Label", ControlType_Enum.SemTypeWebBlockTextBlockContainer, ControlVisibilityType_Enum.VisibleByDefault, "TextBlock_var_{InternalName}", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.SemTypeWebBlockTextBlockContainer, ControlVisibilityType_Enum.VisibleByDefault, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.SemTypeWebBlockTextBlockContainer, ControlVisibilityType_Enum.VisibleByDefault, "{InternalName}_var_LeftText", true)]
	[ControlDef("RightText", ControlType_Enum.SemTypeWebBlockTextBlockContainer, ControlVisibilityType_Enum.VisibleByDefault, "{InternalName}_var_RightText", true)]
	[ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.SemTypeWebBlockTextBlockContainer, ControlVisibilityType_Enum.VisibleByDefault, "RunTimeSelection_TextBlock_{InternalName}", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.SemTypeWebBlockTextBlockContainer, ControlVisibilityType_Enum.VisibleByDefault, "{InternalName}_att_ContextHelpImage", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.SemTypeWebBlockTextBlockContainer, ControlVisibilityType_Enum.VisibleByDefault, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.SemTypeWebBlockTextBlockContainer, ControlVisibilityType_Enum.VisibleByDefault, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("TableContainer", ControlType_Enum.SemTypeWebBlockTextBlockContainer, ControlVisibilityType_Enum.VisibleByDefault, "Table_Container_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.VisibleByDefault, "S_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.VisibleByDefault, "SelectionSummary_{InternalName}", true)]
	[VariableDef("AggregationVariable", VariableVisibilityType_Enum.VisibleByDefault, "Aggregation_{InternalName}", true)]
	[VariableDef("GridKey", VariableVisibilityType_Enum.VisibleByDefault, "GridKey_{InternalName}", true)]
	[VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.VisibleByDefault, "IsVisible_{InternalName}", true)]
	[IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(Icons))]

	public partial class AttributeNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, IGetCommands, IDataItem, ICustomizableColumn
	{
		#region Node Properties

		// Picks the default description class by checking the cases in a fixed order, so the Grid
		// generator wins over any placement. Under a FiltersNode with DescriptionLayout "Top" it
		// returns "TextBlock_FilterDesc_Block", and with any other layout "TextBlock_FilterDesc".
		// The direct cast requires Root to be a WebFormNode, or an InvalidCastException is thrown.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private ClassType GetDescriptionThemeDefaultValue()
		{
			if (((WebFormNode)this.Root).PropertyContractGeneratorType == WebFormGenerators_Enum.Grid)
			{
				return new ClassType(Model, "Label");
			}
			// This test comes before the AttributesNode test, so an attribute inside filters gets
			// a filter class even if a grid sits higher in the tree.
			if (this.IsInsideParentType<FiltersNode>())
			{
				return new ClassType(Model, string.Format("TextBlock_FilterDesc{0}", (DescriptionLayout == "Top") ? "_Block" : ""));
			}
			AttributesNode attributesNode = this.GetParent<AttributesNode>();
			// Only the immediate parent of the nearest AttributesNode counts. A grid or multiple
			// selection there gives a BoxTitle class, and anything else falls through to the
			// transaction-style class.
			if (attributesNode != null && (attributesNode.Parent is BaseGridNode || attributesNode.Parent is MultipleSelectionNode))
			{
				return new ClassType(Model, string.Format("TextBlock_BoxTitle{0}", (DescriptionLayout == "Top") ? "_Block" : ""));
			}
			else
			{
				return new ClassType(Model, string.Format("TextBlock_TrnAttDesc{0}", (DescriptionLayout == "Top") ? "_Block" : ""));
			}
		}

		// Walks up the parent chain until it finds a BaseGridNode, casting each parent to
		// BaseDesignerNode. It returns null when no grid encloses the node.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private BaseGridNode GetParentBaseGridNode()
		{
			BaseDesignerNode node = (BaseDesignerNode)this.Parent;
			while (node != null && !(node is BaseGridNode))
			{
				node = (BaseDesignerNode)node.Parent;
			}
			return node as BaseGridNode;
		}

		/// <summary>
		/// Dynamically set the visibility of the properties for the AttributeNode.
		/// </summary>
		/// <param name="propertyName">The name of the property.</param>
		/// <param name="propertyBag">The propertyBag of the instance of the object containing this property.</param>
		/// <returns>true if it should be visible.</returns>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Any property name without a case below throws, so every property routed here for a
			// visibility check needs a matching case.
			switch (propertyName)
			{
				case "RightText":
				case "LeftText":
					if (!this.Visible)
						return false;
					// GetType equality matches GridColumnsNode exactly and excludes subclasses,
					// unlike the `is` test used for ConditionalCellClasses.
					return this.Parent.GetType() == typeof(GridColumnsNode);
				case "RightTextTheme":
					if (!this.Visible)
						return false;
					// A theme is offered only once its text is non-empty, so clearing RightText
					// also hides RightTextTheme.
					if (string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("RightText")))
						return false;
					return this.Parent.GetType() == typeof(GridColumnsNode);
				case "LeftTextTheme":
					if (!this.Visible)
						return false;
					if (string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("LeftText")))
						return false;
					return this.Parent.GetType() == typeof(GridColumnsNode);

				case "ConditionalCellClasses":
					return this.Parent is GridColumnsNode;
				case "DescriptionTheme":
					// Unlike the text cases, this does not check Visible. It hides the theme only
					// when Description is empty or the parent is not exactly GridColumnsNode.
					if (string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("Description")))
						return false;
					return this.Parent.GetType() == typeof(GridColumnsNode);
				case "IncludeAggregation":
					if (!(this.Parent is GridColumnsNode))
						return false;
					// Aggregation is offered only for a grid column whose attribute resolves and
					// is NUMERIC. A missing reference or a reference that does not resolve hides
					// it.
					KBObjectReference attribute = this.Attribute;
					Attribute attributeObj = (attribute != null) ? attribute.GetKBObject(Model) as Attribute : null;
					if (attributeObj == null)
						return false;
					return attributeObj.Type == eDBType.NUMERIC;
				case "Display":
					KBObjectReference displayAttribute = this.Attribute;
					Attribute displayAttributeObj = (displayAttribute != null) ? displayAttribute.GetKBObject(Model) as Attribute : null;
					if (displayAttributeObj == null)
						return false;
					return displayAttributeObj.Type == eDBType.BLOB;
				case "Tooltip":
					return propertyBag.GetPropertyValue<bool>("Visible");
				case "NoSkip":
					return this.Parent.GetType() == typeof(GridColumnsNode);
				case "Width":
				case "Height":
					// Width and Height are shown only when AutoResize is off. This matches
					// GetPropertiesForAttributesSectionAttribute, which emits GxWidth and GxHeight
					// only in that case.
					return !propertyBag.GetPropertyValue<bool>("AutoResize");
				case "AlternateText":
					// Reads the attribute reference from the property bag under the key
					// "attribute", not from this.Attribute as the other cases do.
					return IsImageAttribute(propertyBag.GetPropertyValue<KBObjectReference>("attribute"), Model);
					
				case "ShowInLarge":
				case "ShowInMedium":
				case "ShowInSmall":
				case "ShowInExtraSmall":
					if (!(this.Parent is GridColumnsNode))
						return false;
					return ((WebFormNode)this.Root).PropertyContractGeneratorType == WebFormGenerators_Enum.Grid;
				case "AllowRuntimeColumnSelection":
					if (!(this.Parent is GridColumnsNode))
						return false;
					// Column-level runtime selection is shown only when the owning grid, two
					// levels up, allows runtime column selection.
					return (this.Parent.Parent as GridNode).AllowRuntimeColumnSelection;
				case "SelectedByDefault":
					if (!(this.Parent is GridColumnsNode))
						return false;
					// Both the grid-level flag and this column's own AllowRuntimeColumnSelection
					// must be true before SelectedByDefault appears.
					if (!(this.Parent.Parent as GridNode).AllowRuntimeColumnSelection)
						return false;
					return AllowRuntimeColumnSelection;
				case "UseInExport":
					if (!(this.Parent is GridColumnsNode))
						return false;
					return (this.Parent.Parent as GridNode).AllowExport;
				case "ContextualHelpValue":
					return this.Visible;
				default:
					throw new WebPanelDesignerException(string.Format(Localization.messages.invalid_property_error(), propertyName, this.InternalName));
			}
		}

		// Returns true only for an attribute that resolves to type BITMAP. A null reference or one
		// that does not resolve gives false.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool IsImageAttribute(KBObjectReference kbObjectReference, KBModel model)
		{
			if (kbObjectReference != null)
			{
				Attribute attribute = kbObjectReference.GetKBObject(model) as Attribute;
				if (attribute != null)
				{
					return attribute.Type == eDBType.BITMAP;
				}
			}
			return false;
		}

		#endregion

		#region WebFormGenerator

		#region Custom columns section (grid)
		// Builds the description text block. Its control name is "TextBlock_att_" followed by
		// GetFirstAttribute(), its class is the DescriptionTheme text or empty when no theme is
		// set, and its caption is Description.
		public string GenerateWebDescription
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
            {
				// GetFirstAttribute() is spliced into the text block's control name.
				string attTextBlock = string.Format("TextBlock_att_{0}", this.GetFirstAttribute());
				string withThemeString = string.Format("{0}", (this.DescriptionTheme != null) ? this.DescriptionTheme.ToString() : string.Empty);
				return Artech.Genexus.Common.Helpers.WebForm.TextBlock(attTextBlock, withThemeString, this.Description);
            }
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private Dictionary<string, object> GetPropertiesForAttributesSectionAttribute()
		{
			Dictionary<string, object> properties = new Dictionary<string, object>();

			// GxFormat is stored as the position of Format among the enum's values, not as the
			// enum itself. If Format is the third declared value this stores 2, and a value that
			// is not found gives -1.
			properties.Add("GxFormat", Array.IndexOf(Enum.GetValues(typeof(Format_Enum)), this.Format));

			ControlInfoNode controlInfoNode;
			// The ControlInfo child fills the dictionary first. Keys added afterwards must not
			// already be set by it, because Dictionary.Add throws on a duplicate key.
			if ((controlInfoNode = this.SelectSingleElement("ControlInfo") as ControlInfoNode) != null)
			{
				controlInfoNode.GetControlInfoProperties(properties);
			}

			properties.Add("AutoResize", this.AutoResize);

			if (!string.IsNullOrEmpty(this.Tooltip))
				properties.Add("title", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.ParseQuotesInText(this.Tooltip));

			if (!string.IsNullOrEmpty(this.AlternateText))
				properties.Add("alt", this.AlternateText);

			// While AutoResize is on, sizes are left out even when Width or Height hold values, so
			// stored sizes do not reach the output.
			if (!this.AutoResize)
			{
				if (!string.IsNullOrEmpty(this.Width))
					properties.Add("GxWidth", this.Width);

				if (!string.IsNullOrEmpty(this.Height))
					properties.Add("GxHeight", this.Height);
			}

			// The null-conditional skips resolution when there is no reference. PROP_BLOB_DISPLAY
			// is added only for BLOB attributes, the same condition under which IsVisibleProperty
			// shows Display.
			Attribute attribute = this.Attribute?.GetKBObject(Model) as Attribute;
			if (attribute != null && attribute.Type == eDBType.BLOB)
				properties.Add("PROP_BLOB_DISPLAY", Display);

			return properties;
		}
		#endregion
		#endregion
	}
}
