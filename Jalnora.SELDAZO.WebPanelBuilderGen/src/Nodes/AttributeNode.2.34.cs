/*
 * Supplies design-time behaviour for an attribute node in a web panel designer. It picks a default
 * theme class for the node's description, decides which properties the designer shows, and builds
 * the property dictionaries used to render the attribute either as a form field or as a grid
 * column. Most decisions depend on two things: whether the parent is a GridColumnsNode, and the
 * type (BLOB, NUMERIC, IMAGE) of the attribute that the Attribute reference resolves to through
 * Model. The class-level attributes declare generated controls and variables whose name patterns
 * contain an {InternalName} placeholder.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using System;
	using System.Collections.Generic;

	using Jalnora.Architecture.Common.Objects;
	using Jalnora.Common;
	using Jalnora.Common.Helpers.XML;
	using Jalnora.Common.Properties;
	using Jalnora.Genexus.Common;
	using Jalnora.SELDAZO.Common;
	using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
	using Jalnora.SELDAZO.Common.Extensions;
	using Jalnora.SELDAZO.Common.Helpers;
	using Jalnora.SELDAZO.Common.Nodes.LinkBehavior;
	using Jalnora.SELDAZO.Common.Report;
	using Jalnora.SELDAZO.Common.Types;
	using Jalnora.SELDAZO.ObjectDesigner.Code.Parser;
	using Jalnora.SELDAZO.ObjectDesigner.Code.Variables;
	using Jalnora.SELDAZO.ObjectDesigner.Commands;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.Types;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Jalnora.SELDAZO.ObjectDesigner.Utils;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Code;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
	using Jalnora.SELDAZO.WebPanelBuilderGen.UI;
	using Jalnora.Udm.Framework;


	[ControlDef("GridSettingsContainer", ControlType_Enum.HtmlGeneratedControl, ControlVisibilityType_Enum.NotProgrammable, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.HtmlGeneratedControl, ControlVisibilityType_Enum.NotProgrammable, "{InternalName}_att_ContextHelpImage", true)]
	[ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.HtmlGeneratedControl, ControlVisibilityType_Enum.NotProgrammable, "RunTimeSelection_TextBlock_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.HtmlGeneratedControl, ControlVisibilityType_Enum.NotProgrammable, "{InternalName}_ColumnsFilterSection", true)]
	[NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(LanviRa.Resources.Icons), CaptionProperties = "Attribute", ImageProperties = "NoSkip: Visible:Required", InternalNameReadonly = true, InternalNameVisible = true)]
	[ControlDef("Label", ControlType_Enum.HtmlGeneratedControl, ControlVisibilityType_Enum.NotProgrammable, "TextBlock_var_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.NotProgrammable, "S_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.NotProgrammable, "SelectionSummary_{InternalName}", true)]
	[VariableDef("AggregationVariable", VariableVisibilityType_Enum.NotProgrammable, "Aggregation_{InternalName}", true)]
	[VariableDef("GridKey", VariableVisibilityType_Enum.NotProgrammable, "GridKey_{InternalName}", true)]
	[VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.NotProgrammable, "IsVisible_{InternalName}", true)]
	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(LanviRa.Resources.Icons))]
	[ControlDef("RequiredTextBlock", ControlType_Enum.HtmlGeneratedControl, ControlVisibilityType_Enum.NotProgrammable, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.HtmlGeneratedControl, ControlVisibilityType_Enum.NotProgrammable, "Table_Container_{InternalName}", true)]
	[ControlDef("RightText", ControlType_Enum.HtmlGeneratedControl, ControlVisibilityType_Enum.NotProgrammable, "{InternalName}_var_RightText", true)]
	[IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
	[ControlDef("LeftText", ControlType_Enum.HtmlGeneratedControl, ControlVisibilityType_Enum.NotProgrammable, "{InternalName}_var_LeftText", true)]
	public partial class AttributeNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, IGetCommands, IDataItem, ICustomizableColumn
	{

		// The checks run in a fixed order, and the first match wins: the DesignSystem generator,
		// then a FiltersNode ancestor, then a grid or multiple-selection container, then the plain
		// transaction-style default. For example, inside filters with DescriptionLayout "Top" the
		// result is "TextBlock_FilterDesc_Block". Any other layout value gives
		// "TextBlock_FilterDesc" with no suffix.
		private ClassType GetDescriptionThemeDefaultValue()
		{
			if (WebFormUtils.GetWebFormGenerator(this.Node as WebFormNode) == WebFormGenerators_Enum.DesignSystem)
			{
				return new ClassType(Model, "Label");
			}

			if (base.IsInsideParentType<FiltersNode>())
			{
				return new ClassType(Model, string.Format("TextBlock_FilterDesc{0}", DescriptionLayout == "Top" ? "_Block" : ""));
			}

			AttributesNode attributesNode = GetParent<AttributesNode>();

			// Only the AttributesNode's immediate parent counts here, so a grid further up the
			// tree does not select the box-title class.
			if (attributesNode != null && (attributesNode.Parent is BaseGridNode || attributesNode.Parent is MultipleSelectionNode))
			{
				return new ClassType(Model, string.Format("TextBlock_BoxTitle{0}", DescriptionLayout == "Top" ? "_Block" : ""));
			}

			return new ClassType(Model, string.Format("TextBlock_TrnAttDesc{0}", DescriptionLayout == "Top" ? "_Block" : ""));
		}

		// Walks the ancestors starting from Parent, not from this node, and stops at the first
		// BaseGridNode. It returns null if it reaches the root, or an ancestor that is not a
		// BaseDesignerNode, because the as-cast then yields null and ends the loop.
		private BaseGridNode GetParentBaseGridNode()
		{
			BaseDesignerNode node = this.Parent as BaseDesignerNode;

			while (node != null)
			{
				if (node is BaseGridNode)
				{
					break;
				}

				node = node.Parent as BaseDesignerNode;
			}

			return node as BaseGridNode;
		}

		#region INodeIsVisibleProperty Members

		// Answers per property name. Any name without a case falls through to the exception, so
		// every property the designer asks about needs a case here. Most cases hide properties for
		// grid columns, while the ShowIn*, export, aggregation and runtime-selection cases show
		// them only for grid columns.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "NoSkip":
					// This compares the exact runtime type, whereas the later cases use `is`,
					// which also matches types derived from GridColumnsNode.
					return this.Parent.GetType() != typeof(GridColumnsNode);
				case "RightText":
				case "LeftText":
					if (!Visible)
						return false;
					return this.Parent.GetType() != typeof(GridColumnsNode);
				case "RightTextTheme":
					// A theme property is offered only once its text has a value. The text is read
					// from propertyBag, while visibility comes from the node's own Visible
					// property.
					if (!Visible || string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("RightText")))
						return false;
					return this.Parent.GetType() != typeof(GridColumnsNode);
				case "LeftTextTheme":
					if (!Visible || string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("LeftText")))
						return false;
					return this.Parent.GetType() != typeof(GridColumnsNode);
				case "DescriptionTheme":
					if (string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("Description")))
						return false;
					return this.Parent.GetType() != typeof(GridColumnsNode);
				case "ShowInLarge":
				case "ShowInMedium":
				case "ShowInSmall":
				case "ShowInExtraSmall":
					if (!(this.Parent is GridColumnsNode))
						return false;
					return WebFormUtils.GetWebFormGenerator(this.Node as WebFormNode) == WebFormGenerators_Enum.DesignSystem;
				case "Tooltip":
					// Unlike the LeftText and RightText cases, Tooltip takes Visible from
					// propertyBag rather than from the node.
					return propertyBag.GetPropertyValue<bool>("Visible");
				case "ContextualHelpValue":
					return Visible;
				case "Width":
				case "Height":
					return !propertyBag.GetPropertyValue<bool>("AutoResize");
				case "Display":
					// If Attribute is null or does not resolve to an Attribute object, the pattern
					// match fails and Display stays hidden.
					if (!(Attribute?.GetKBObject(this.Model) is Jalnora.Genexus.Common.Objects.Attribute attribute))
						return false;

					return attribute.Type == eDBType.BLOB;

				case "UseInExport":
					if (!(this.Parent is GridColumnsNode))
						return false;

					// The grid that owns the column is the grandparent, and its HasExport setting
					// decides this.
					return (this.Parent.Parent as GridNode).HasExport;

				case "AllowRuntimeColumnSelection":
					if (!(this.Parent is GridColumnsNode))
						return false;

					return (this.Parent.Parent as GridNode).HasRuntimeColumnSelection;

				case "SelectedByDefault":
					// SelectedByDefault needs both the grid's runtime column selection and this
					// column's own AllowRuntimeColumnSelection to be on.
					if (!(this.Parent is GridColumnsNode) || !(this.Parent.Parent as GridNode).HasRuntimeColumnSelection)
						return false;

					return AllowRuntimeColumnSelection;

				case "IncludeAggregation":
					if (!(this.Parent is GridColumnsNode))
						return false;

					if (!(Attribute?.GetKBObject(this.Model) is Jalnora.Genexus.Common.Objects.Attribute aggregatedAttribute))
						return false;

					return aggregatedAttribute.Type == eDBType.NUMERIC;

				case "AlternateText":
					// The attribute reference is read from propertyBag under the key "attribute",
					// not from the node's Attribute property.
					return IsImageAttribute(propertyBag.GetPropertyValue<KBObjectReference>("attribute"),
						this.Model);
				case "ConditionalCellClasses":
					return (this.Parent is GridColumnsNode);
			}

			throw new WebPanelDesignerException(string.Format(GetString("Property_does_not_exist_on_Node"), propertyName, this.Name));
		}
		// Returns true only when the reference is non-null and resolves to an Attribute of type
		// IMAGE. Any other object type, or an unresolved reference, gives false.
		private bool IsImageAttribute(Jalnora.Architecture.Common.Objects.KBObjectReference kbObjectReference, KBModel model)
		{
			Jalnora.Genexus.Common.Objects.Attribute attr = null;
			if (kbObjectReference != null)
			{
				attr = kbObjectReference.GetKBObject(model) as Jalnora.Genexus.Common.Objects.Attribute;
			}
			if (attr != null && attr.Type == eDBType.IMAGE)
			{
				return true;
			}
			return false;
		}
		#endregion

		#region IWebFormGenerator Members

		public string GenerateWebDescription
		{
			get
			{
				// The control name is "TextBlock_att_" followed by the internal name. A null
				// DescriptionTheme is passed as an empty string.
				return GxContextHelpers.LoadImageAndAddAltBeforeField(string.Format("TextBlock_att_{0}", GetInternalName()), (DescriptionTheme != null) ? DescriptionTheme.ToString() : string.Empty, this.Description);
			}
		}

		#endregion

		#region Properties for generating the controls attribute

		// Builds the properties for rendering the attribute as a form field, using Gx-prefixed
		// keys where the grid version uses Col-prefixed ones. Every entry is added with
		// Dictionary.Add, so a key written both by ControlInfo and by this method would throw
		// ArgumentException.
		private Dictionary<string, object> GetPropertiesForAttributesSectionAttribute()
		{
			Dictionary<string, object> properties = new Dictionary<string, object>();

			#region control info properties

			// Stores the position of Format within Enum.GetValues, which is sorted by underlying
			// value, rather than the enum value itself. Array.IndexOf gives -1 if Format is not a
			// defined member.
			properties.Add("GxFormat", Array.IndexOf(Enum.GetValues(typeof(Format_Enum)), Format));

			ControlInfoNode controlInfoNode = SelectSingleElement("ControlInfo") as ControlInfoNode;
			// The ControlInfo child is optional. When it exists, it adds its own entries into the
			// same dictionary before the remaining keys are added.
			if (controlInfoNode != null)
			{
				controlInfoNode.GetControlInfoProperties(properties);
			}

			#endregion

			//auto resize property
			properties.Add("AutoResize", this.AutoResize);

			//tooltip
			if (!String.IsNullOrEmpty(this.Tooltip))
				properties.Add("title", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.ParseQuotesInText(this.Tooltip));

			//alt attribute for images
			if (!String.IsNullOrEmpty(this.AlternateText))
				properties.Add("alt", this.AlternateText);

			// Width and Height are emitted only when AutoResize is off. This matches the
			// Width/Height case in IsVisibleProperty, and empty values are skipped.
			if (!AutoResize)
			{
				if (!string.IsNullOrEmpty(Width))
					properties.Add("GxWidth", Width);
				if (!string.IsNullOrEmpty(Height))
					properties.Add("GxHeight", Height);
			}

			// The BLOB display setting is emitted only when the attribute resolves to a BLOB, the
			// same condition that makes Display visible.
			if (this.Attribute?.GetKBObject(this.Model) is Jalnora.Genexus.Common.Objects.Attribute attr && attr.Type == eDBType.BLOB)
			{
				properties.Add("PROP_BLOB_DISPLAY",
					this.Display);
			}

			return properties;
		}

		// Builds the properties for rendering the attribute as a grid column. It mostly mirrors
		// the form version, but with column keys and the ReturnOnClick entries.
		private Dictionary<string, object> GetPropertiesForGridAttribute()
		{
			Dictionary<string, object> properties = new Dictionary<string, object>();

			//ReturnOnClick property
			properties.Add("ReturnOnClick", this.ReturnOnClick);
			// A column that returns on click is also marked read-only. ColReadOnly is added before
			// ControlInfo runs, so ControlInfo adding that key would throw.
			if (this.ReturnOnClick)
				properties.Add("ColReadOnly", true);


			#region control info properties

			ControlInfoNode controlInfoNode = SelectSingleElement("ControlInfo") as ControlInfoNode;
			if (controlInfoNode != null)
			{
				controlInfoNode.GetControlInfoProperties(properties);
			}

			#endregion

			//auto resize property
			properties.Add("ColAutoResize", this.AutoResize);

			//tooltip
			if (!String.IsNullOrEmpty(this.Tooltip))
				properties.Add("title", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.ParseQuotesInText(this.Tooltip));

			if (!string.IsNullOrEmpty(AlternateText))
				properties.Add("alt", this.AlternateText);

			if (!AutoResize)
			{
				if (!string.IsNullOrEmpty(Width))
					properties.Add("ColWidth", Width);
				// Height keeps its plain key here, while width uses the column-specific ColWidth
				// key.
				if (!string.IsNullOrEmpty(Height))
					properties.Add("Height", Height);
			}

			// GxFormat is computed as in the form version, but here it is added after the
			// ControlInfo entries rather than before them.
			properties.Add("GxFormat", Array.IndexOf(Enum.GetValues(typeof(Format_Enum)), Format));

			if (this.Attribute?.GetKBObject(this.Model) is Jalnora.Genexus.Common.Objects.Attribute attr && attr.Type == eDBType.BLOB)
			{
				properties.Add("PROP_BLOB_DISPLAY",
					this.Display);
			}

			return properties;
		}

		#endregion
	}
}
