/*
 * Describes an attribute node in the web panel designer and the controls, variables and icons it
 * declares through attributes. IsVisibleProperty decides, one property name at a time, whether a
 * property applies to the node. Most of those decisions depend on whether the direct parent is a
 * GridColumnsNode, on flags of the enclosing GridNode, and on the data type of the referenced KB
 * attribute. Two private builders fill property dictionaries for an attribute in an attribute
 * section or in a grid column. Both merge in the properties of an optional ControlInfo child and
 * add sizing only when AutoResize is off.
 */
using System;
using System.Collections.Generic;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using LanviRa.Resources;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Common.Helpers;
using Artech.Genexus.Common.Objects;
using System.ComponentModel;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Control and variable names are templates containing {InternalName}, so every name declared
	// here is keyed on the node's internal name.
	[NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(Icons),
		InternalNameVisible = true,
		InternalNameReadonly = true,
		CaptionProperties = "Attribute",
		ImageProperties = "NoSkip: Visible:Required")]

	[ControlDef("GridSettingsContainer", ControlType_Enum.LiteralText, ControlVisibilityType_Enum.Anchor, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("Label", ControlType_Enum.LiteralText, ControlVisibilityType_Enum.Anchor, "TextBlock_var_{InternalName}", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.LiteralText, ControlVisibilityType_Enum.Anchor, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.LiteralText, ControlVisibilityType_Enum.Anchor, "Table_Container_{InternalName}", true)]
	[ControlDef("RightText", ControlType_Enum.LiteralText, ControlVisibilityType_Enum.Anchor, "{InternalName}_var_RightText", true)]
	[ControlDef("LeftText", ControlType_Enum.LiteralText, ControlVisibilityType_Enum.Anchor, "{InternalName}_var_LeftText", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.LiteralText, ControlVisibilityType_Enum.Anchor, "{InternalName}_att_ContextHelpImage", true)]
	[ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.LiteralText, ControlVisibilityType_Enum.Anchor, "RunTimeSelection_TextBlock_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.LiteralText, ControlVisibilityType_Enum.Anchor, "{InternalName}_ColumnsFilterSection", true)]

	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Anchor, "S_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Anchor, "SelectionSummary_{InternalName}", true)]
	[VariableDef("AggregationVariable", VariableVisibilityType_Enum.Anchor, "Aggregation_{InternalName}", true)]
	[VariableDef("GridKey", VariableVisibilityType_Enum.Anchor, "GridKey_{InternalName}", true)]
	[VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.Anchor, "IsVisible_{InternalName}", true)]

	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(Icons))]
	[IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
	public partial class AttributeNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, IGetCommands, IDataItem, ICustomizableColumn
	{
		// Finds the nearest BaseGridNode ancestor, starting at the parent, so the node itself is
		// never returned; yields null when no ancestor is a grid.
		private BaseGridNode GetParentBaseGridNode()
		{
			BaseDesignerNode parent = Parent;
			while (!(parent is BaseGridNode) && parent != null)
			{
				parent = parent.Parent;
			}
			return parent as BaseGridNode;
		}

		// Any property name without a case here reaches the default and throws, so each new
		// property on this node needs its own case.
		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "AllowRuntimeColumnSelection":
					// Assumes that when the parent is a GridColumnsNode, its parent is a GridNode;
					// if it isn't, the as-cast gives null and the property access throws.
					if (Parent is GridColumnsNode)
						return (Parent.Parent as GridNode).AllowRuntimeColumnSelection;
					else return false;

				case "UseInExport":
					if (!(Parent is GridColumnsNode))
						return false;
					else
						return (Parent.Parent as GridNode).AllowExport;
				// Needs two flags to be true: the grid must allow runtime column selection, and so
				// must this column's own AllowRuntimeColumnSelection.
				case "SelectedByDefault":
					if (!(Parent is GridColumnsNode) || !(Parent.Parent as GridNode).AllowRuntimeColumnSelection)
						return false;
					else
						return AllowRuntimeColumnSelection;
				case "IncludeAggregation":
					if (!(Parent is GridColumnsNode))
						return false;
					else
					{
						// Aggregation applies only to numeric attributes; a missing reference or
						// an object that is not an Attribute hides the property.
						Jalnora.Genexus.Common.Objects.Attribute numericAttribute = Attribute?.GetKBObject(Model) as Jalnora.Genexus.Common.Objects.Attribute;
						return (numericAttribute != null && numericAttribute.Type == eDBType.NUMERIC);
					}
				case "Display":
					{
						// Display applies only to BLOB attributes, the same case in which the
						// builders add PROP_BLOB_DISPLAY.
						Jalnora.Genexus.Common.Objects.Attribute blobAttribute = Attribute?.GetKBObject(Model) as Jalnora.Genexus.Common.Objects.Attribute;
						return (blobAttribute != null && blobAttribute.Type == eDBType.BLOB);
					}
				case "AlternateText":
					// Reads the attribute reference from the property bag rather than from this
					// node's Attribute, and uses Instance.Model.
					return IsImageAttribute(propertyBag.GetPropertyValue<KBObjectReference>("attribute"), Instance.Model);
				case "NoSkip":
					// Uses exact type equality, not "is", so a subclass of GridColumnsNode as
					// parent still counts as a non-grid parent here.
					return (Parent.GetType() == typeof(GridColumnsNode)) ? false : true;
				case "Width":
				case "Height":
					// Width and Height are shown only when AutoResize is false, matching the
					// builders, which emit sizes only in that case.
					return !propertyBag.GetPropertyValue<bool>("AutoResize");
				case "Tooltip":
					return propertyBag.GetPropertyValue<bool>("Visible");
				case "ContextualHelpValue":
					// Uses the node's own Visible value, whereas Tooltip reads Visible from the
					// property bag.
					return Visible;
				case "DescriptionTheme":
					if (!string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("Description")))
						return Parent.GetType() != typeof(GridColumnsNode);
					return false;
				case "LeftText":
				case "RightText":
					if (Visible)
						return Parent.GetType() != typeof(GridColumnsNode);
					return false;
				// A theme is shown only when the node is visible, its text is non-empty and it is
				// not a grid column.
				case "RightTextTheme":
					if (Visible && !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("RightText")))
						return Parent.GetType() != typeof(GridColumnsNode);
					return false;
				case "LeftTextTheme":
					if (Visible && !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("LeftText")))
						return Parent.GetType() != typeof(GridColumnsNode);
					return false;
				case "ShowInLarge":
				case "ShowInMedium":
				case "ShowInSmall":
				case "ShowInExtraSmall":
					// Responsive visibility applies only to grid columns, and only when the form's
					// generator is Abstract.
					if (Parent is GridColumnsNode)
						return (Instance.WebForm as WebFormNode).Generator == WebFormGenerators_Enum.Abstract;
					return false;
				case "ConditionalCellClasses":
					return Parent is GridColumnsNode;
				default:
					throw new WebPanelDesignerException(string.Format(MessageSet.PropertyNotImplementedInNode, propertyName, this));
			}
		}

		private bool IsImageAttribute(KBObjectReference kbObjectReference, KBModel model)
		{
			// Returns true only for BITMAP attributes; a null reference or an object that is not
			// an Attribute gives false.
			Jalnora.Genexus.Common.Objects.Attribute attValue = null;
			if (kbObjectReference != null)
				attValue = kbObjectReference.GetKBObject(model) as Jalnora.Genexus.Common.Objects.Attribute;

			if (attValue != null && attValue.Type == eDBType.BITMAP)
			{
				return true;
			}
			return false;
		}

		public string GenerateWebDescription
		{
			get
			{
				// Concatenates the name, theme and description; for example, InternalName "Name",
				// a null theme and Description "Hi" give "TextBlock_att_NameHi". A null
				// Description adds nothing.
				return String.Format("TextBlock_att_{0}", this.InternalName) + (DescriptionTheme!=null ? DescriptionTheme.ToString() : string.Empty) + Description;
			}
		}

		private Dictionary<string,object> GetPropertiesForAttributesSectionAttribute()
		{
			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			// Stores the position of Format within Enum.GetValues order, not its underlying value;
			// the third value listed yields 2, and a value not in the list yields -1.
			dictionary.Add("GxFormat", Array.IndexOf(Enum.GetValues(typeof(Format_Enum)), this.Format));

			ControlInfoNode controlInfo;
			if ((controlInfo = SelectSingleElement("ControlInfo") as ControlInfoNode) != null)
			{
				// ControlInfo writes into the same dictionary before the later Add calls, and
				// Dictionary.Add throws on a duplicate key, so ControlInfo must not supply keys
				// such as AutoResize or title.
				controlInfo.GetControlInfoProperties(dictionary);
			}
			dictionary.Add("AutoResize", this.AutoResize);
			if (!string.IsNullOrEmpty(this.Tooltip))
				dictionary.Add("title", WebLayoutHelper.ParseQuotesInText(this.Tooltip));
			if (!string.IsNullOrEmpty(this.AlternateText))
				dictionary.Add("alt", this.AlternateText);
			// Empty Width or Height strings are skipped, so only sizes that are set reach the
			// dictionary.
			if (!this.AutoResize)
			{
				if (!string.IsNullOrEmpty(this.Width))
					dictionary.Add("GxWidth", this.Width);
				if (!string.IsNullOrEmpty(this.Height))
					dictionary.Add("GxHeight", this.Height);
			}
			Jalnora.Genexus.Common.Objects.Attribute attribute = (this.Attribute?.GetKBObject(Model)) is Jalnora.Genexus.Common.Objects.Attribute ? (Jalnora.Genexus.Common.Objects.Attribute)(this.Attribute?.GetKBObject(Model)) : null;
			if (attribute != null && (attribute.Type == eDBType.BLOB))
				dictionary.Add("PROP_BLOB_DISPLAY", this.Display);
			return dictionary;
		}

		// The grid-column variant uses Col-prefixed keys for read-only state, auto-resize and
		// width, but a plain Height key. It also adds GxFormat after the ControlInfo merge, not
		// before.
		private Dictionary<string, object> GetPropertiesForGridAttribute()
		{
			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			dictionary.Add("ReturnOnClick", ReturnOnClick);
			if (ReturnOnClick)
			{
				// ColReadOnly is added only when ReturnOnClick is true; otherwise the key is
				// absent rather than false.
				dictionary.Add("ColReadOnly", true);
			}
			ControlInfoNode controlInfo;
			if ((controlInfo = SelectSingleElement("ControlInfo") as ControlInfoNode) != null)
			{
				controlInfo.GetControlInfoProperties(dictionary);
			}
			dictionary.Add("ColAutoResize", this.AutoResize);
			if (!string.IsNullOrEmpty(this.Tooltip))
				dictionary.Add("title", WebLayoutHelper.ParseQuotesInText(this.Tooltip));
			if (!string.IsNullOrEmpty(this.AlternateText))
				dictionary.Add("alt", this.AlternateText);
			if (!this.AutoResize)
			{
				if (!string.IsNullOrEmpty(this.Width))
					dictionary.Add("ColWidth", this.Width);
				if (!string.IsNullOrEmpty(this.Height))
					dictionary.Add("Height", this.Height);
			}
			dictionary.Add("GxFormat", Array.IndexOf(Enum.GetValues(typeof(Format_Enum)), this.Format));
			Jalnora.Genexus.Common.Objects.Attribute attribute = (this.Attribute?.GetKBObject(Model)) is Jalnora.Genexus.Common.Objects.Attribute ? (Jalnora.Genexus.Common.Objects.Attribute)(this.Attribute?.GetKBObject(Model)) : null;
			if (attribute != null && (attribute.Type == eDBType.BLOB))
				dictionary.Add("PROP_BLOB_DISPLAY", this.Display);
			return dictionary;
		}

	}
}
