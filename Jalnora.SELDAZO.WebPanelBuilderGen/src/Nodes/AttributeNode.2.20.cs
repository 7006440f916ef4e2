/*
 * Decides which properties of an attribute node the designer's property grid shows, and renders
 * the node as web form markup. Most choices hinge on whether the parent is a GridColumnsNode. Grid
 * columns build their property dictionary with GetPropertiesForGridAttribute and are written as a
 * grid attribute. Other nodes use GetPropertiesForAttributesSectionAttribute and are written as an
 * attribute, with optional left and right text blocks around it. Both dictionary builders read the
 * same node properties and the optional ControlInfo child, but store them under different keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.Common.Properties;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Specify the visibility of the control in the Properties Grid
	/// </summary>
	[ControlDef("RightText", ControlType_Enum.Label, ControlVisibilityType_Enum.Internal, "{InternalName}_var_RightText", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Label, ControlVisibilityType_Enum.Internal, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.Label, ControlVisibilityType_Enum.Internal, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.Label, ControlVisibilityType_Enum.Internal, "{InternalName}_att_ContextHelpImage", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Label, ControlVisibilityType_Enum.Internal, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("TableContainer", ControlType_Enum.Label, ControlVisibilityType_Enum.Internal, "Table_Container_{InternalName}", true)]
	[ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.Label, ControlVisibilityType_Enum.Internal, "RunTimeSelection_TextBlock_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.Label, ControlVisibilityType_Enum.Internal, "{InternalName}_var_LeftText", true)]
	[VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.Internal, "IsVisible_{InternalName}", true)]
	[VariableDef("AggregationVariable", VariableVisibilityType_Enum.Internal, "Aggregation_{InternalName}", true)]
	[NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameReadonly = true, CaptionProperties = "Attribute", ImageProperties = "ElementRelativePosition: Visible:Required")]
	[VariableDef("GridKey", VariableVisibilityType_Enum.Internal, "GridKey_{InternalName}", true)]
	[ControlDef("Label", ControlType_Enum.Label, ControlVisibilityType_Enum.Internal, "TextBlock_var_{InternalName}", true)]
	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(LanviRa.Resources.Icons))]
	[IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Internal, "SelectionSummary_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Internal, "S_{InternalName}", true)]
	public partial class AttributeNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, IGetCommands, IDataItem, ICustomizableColumn, IStandardGridDataColumn, IStandardGridColumn
	{

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Each case returns whether the named property is visible. Some cases read values
			// being edited from propertyBag, and others read the node's own current properties.
			switch (propertyName)
			{
				case "AllowRuntimeColumnSelection":
					// Shown only for grid columns, and it follows the grid's own setting. The
					// grandparent is cast to GridNode with no null check.
					if (this.Parent is GridColumnsNode)
					{
						return (this.Parent.Parent as GridNode).AllowRuntimeColumnSelection;
					}
					return false;

				case "Display":
					// A missing reference, or an object that does not resolve to an Attribute,
					// gives false. Only LONGVARCHAR attributes show Display, which matches when
					// GetPropertiesFor… methods emit PROP_BLOB_DISPLAY.
					Jalnora.Genexus.Common.Objects.Attribute attribute = this.Attribute?.GetKBObject(base.Model) as Jalnora.Genexus.Common.Objects.Attribute;
					return attribute != null && attribute.Type == eDBType.LONGVARCHAR;

				case "SelectedByDefault":
					// This needs both grid-level runtime selection and this node's
					// AllowRuntimeColumnSelection to be true. Outside a grid it is always hidden.
					if (this.Parent is GridColumnsNode && (this.Parent.Parent as GridNode).AllowRuntimeColumnSelection)
					{
						return AllowRuntimeColumnSelection;
					}
					return false;

				case "DescriptionTheme":
					// This compares exact types, unlike the "is" tests in the cases above. A theme
					// is offered only when non-empty description text is being edited.
					return !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("Description")) && this.Parent.GetType() != typeof(GridColumnsNode);
				case "RightTextTheme":
					// This uses the node's Visible value, not the Visible value in the bag. Both
					// conditions must hold: the node is visible, and the bag holds non-empty right
					// text.
					return Visible && !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("RightText")) && this.Parent.GetType() != typeof(GridColumnsNode);
				case "LeftTextTheme":
					return Visible && !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("LeftText")) && this.Parent.GetType() != typeof(GridColumnsNode);
				case "RightText":
					return Visible && this.Parent.GetType() != typeof(GridColumnsNode);
				case "LeftText":
					return Visible && this.Parent.GetType() != typeof(GridColumnsNode);
				case "ContextualHelpValue":
					return Visible;

				case "ShowInSmall":
				case "ShowInMedium":
				case "ShowInLarge":
				case "ShowInExtraSmall":
					// Breakpoint flags appear only for grid columns, and only when the form's root
					// WebFormNode uses the Responsive generator.
					if (this.Parent is GridColumnsNode)
					{
						return (this.PartOfType<FormDesignerPart>().RootNode as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive;
					}
					return false;

				case "UseInExport":
					if (this.Parent is GridColumnsNode)
					{
						var grid = this.Parent.Parent as GridNode;
						// Export inclusion is offered only when the grid's Excel report is
						// enabled.
						return grid.GetReports().GetReport(ReportTypes.Excel).IsEnabled;
					}
					return false;

				case "Width":
				case "Height":
					// Explicit size is editable only while AutoResize is false in the bag, which
					// mirrors how the dictionary builders skip sizes when AutoResize is on.
					return !propertyBag.GetPropertyValue<bool>("AutoResize");

				case "AlternateText":
					// The Attribute reference is read from the bag, so the check follows the value
					// being edited, not the stored one.
					return IsImageAttribute(propertyBag.GetPropertyValue<KBObjectReference>("Attribute"), this.PartOfType<FormDesignerPart>().GetKBObjectModel());
				case "ConditionalCellClasses":
					return this.Parent is GridColumnsNode;
				case "IncludeAggregation":
					if (this.Parent is GridColumnsNode)
					{
						// Aggregation is offered only for grid columns whose attribute resolves to
						// a NUMERIC type. An unresolved attribute gives false.
						Jalnora.Genexus.Common.Objects.Attribute aggregatedAttribute = this.Attribute?.GetKBObject(base.Model) as Jalnora.Genexus.Common.Objects.Attribute;
						return aggregatedAttribute != null && aggregatedAttribute.Type == eDBType.NUMERIC;
					}
					return false;
				case "Tooltip":
					// Unlike ContextualHelpValue, which reads the node's Visible property, this
					// reads Visible from the bag.
					return propertyBag.GetPropertyValue<bool>("Visible");

				default:
					// Any property name without a case throws WebPanelDesignerException. A new
					// property therefore needs its own case here.
					throw new WebPanelDesignerException(string.Format("ుPut here a break point to debug{0}{1}", propertyName, GetType().FullName));
			}
		}

		/// <summary>
		/// The property Attribute must be refered to a Dynamic Image Attributes.
		/// </summary>
		/// <param name="kbObjectReference">KBObject Reference</param>
		/// <param name="model">KBModel</param>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool IsImageAttribute(KBObjectReference kbObjectReference, KBModel model)
		{
			// A null reference, a reference that does not resolve, or a non-Attribute object all
			// give false.
			if (kbObjectReference != null)
			{
				Jalnora.Genexus.Common.Objects.Attribute attribute = kbObjectReference.GetKBObject(model) as Jalnora.Genexus.Common.Objects.Attribute;
				if (attribute != null)
				{
					return attribute.Type == eDBType.IMAGE;
				}
			}
			return false;
		}
		#region Attributes Section

		/// <summary>
		/// Generated the Web Attribute description
		/// </summary>
		public string GenerateWebDescription
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// The control id combines a TextBlock_att_ prefix with SELDAZOControlId. A null
				// DescriptionTheme becomes an empty class string.
				return WebForm.TextBlock(string.Format("TextBlock_att_{0}", this.SELDAZOControlId()), (DescriptionTheme != null ? DescriptionTheme.ToString() : string.Empty), Description);
			}
		}

		/// <summary>
		/// Retrieves a dictionary with the properties of the controlProperty of the web Attribute in the Attribute Section in WebForm
		/// </summary>
		/// <returns>Dictionary with the properties</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private Dictionary<string, object> GetPropertiesForAttributesSectionAttribute()
		{
			Dictionary<string, object> dictionaryProperties = new Dictionary<string, object>();

			// Stores the position of Format within the array that Enum.GetValues returns, not its
			// numeric value. For example, the third entry in that array is stored as 2.
			dictionaryProperties.Add("GxFormat", Array.IndexOf(Enum.GetValues(typeof(Format_Enum)), Format));

			ControlInfoNode controlInfoNode = this.SelectSingleElement("ControlInfo") as ControlInfoNode;
			if (controlInfoNode != null)
			{
				// The ControlInfo child writes its entries into this same dictionary.
				// Dictionary.Add throws on a duplicate key, so a key that ControlInfo has already
				// added and that is added again below would fail here.
				controlInfoNode.GetControlInfoProperties(dictionaryProperties);
			}

			dictionaryProperties.Add("AutoResize", AutoResize);

			if (!string.IsNullOrEmpty(Tooltip))
			{
				// The tooltip goes through ParseQuotesInText before it becomes the title.
				// AlternateText is passed through unchanged.
				dictionaryProperties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));
			}

			if (!string.IsNullOrEmpty(AlternateText))
			{
				dictionaryProperties.Add("alt", AlternateText);
			}

			// Sizes are emitted only when AutoResize is off, and empty values are left out
			// entirely.
			if (!AutoResize)
			{
				if (!string.IsNullOrEmpty(Width))
				{
					dictionaryProperties.Add("GxWidth", Width);
				}

				if (!string.IsNullOrEmpty(Height))
				{
					dictionaryProperties.Add("GxHeight", Height);
				}
			}

			var aux = Attribute?.GetKBObject(this.Model) as Jalnora.Genexus.Common.Objects.Attribute;
			// PROP_BLOB_DISPLAY is added only for LONGVARCHAR attributes. An unresolved Attribute
			// leaves the type null, so the key is skipped.
			if (aux?.Type == eDBType.LONGVARCHAR)
			{
				dictionaryProperties.Add("PROP_BLOB_DISPLAY", Display);
			}

			return dictionaryProperties;
		}
		#endregion

		#region Grid

		/// <summary>
		/// Retrieves a dictionary with the properties of the controlProperty of the web Attribute in the Grid
		/// </summary>
		/// <returns>Dictionary with the properties</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private Dictionary<string, object> GetPropertiesForGridAttribute()
		{
			Dictionary<string, object> dictionaryProperties = new Dictionary<string, object>();

			// ReturnOnClick is always present. When it is true, the column is also forced
			// read-only.
			dictionaryProperties.Add("ReturnOnClick", ReturnOnClick);
			if (ReturnOnClick)
			{
				dictionaryProperties.Add("ColReadOnly", true);
			}

			ControlInfoNode controlInfoNode = this.SelectSingleElement("ControlInfo") as ControlInfoNode;
			if (controlInfoNode != null)
			{
				controlInfoNode.GetControlInfoProperties(dictionaryProperties);
			}

			// Grid columns use Col-prefixed keys for auto-resize and width, but a plain Height
			// key. The attributes-section builder uses GxWidth and GxHeight instead.
			dictionaryProperties.Add("ColAutoResize", AutoResize);

			if (!string.IsNullOrEmpty(Tooltip))
			{
				dictionaryProperties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));
			}

			if (!string.IsNullOrEmpty(AlternateText))
			{
				dictionaryProperties.Add("alt", AlternateText);
			}

			if (!AutoResize)
			{
				if (!string.IsNullOrEmpty(Width))
				{
					dictionaryProperties.Add("ColWidth", Width);
				}
				if (!string.IsNullOrEmpty(Height))
				{
					dictionaryProperties.Add("Height", Height);
				}
			}

			// Here GxFormat is added after the ControlInfo entries, whereas the attributes-section
			// builder adds it before them.
			dictionaryProperties.Add("GxFormat", Array.IndexOf(Enum.GetValues(typeof(Format_Enum)), Format));

			var aux = Attribute?.GetKBObject(this.Model) as Jalnora.Genexus.Common.Objects.Attribute;
			if (aux?.Type == eDBType.LONGVARCHAR)
			{
				dictionaryProperties.Add("PROP_BLOB_DISPLAY", Display);
			}

			return dictionaryProperties;
		}
		#endregion
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder strBld = new StringBuilder();

			string gxAttribute;
			Dictionary<string, object> dictionaryProperties;
			if (this.Parent is GridColumnsNode)
			{
				dictionaryProperties = GetPropertiesForGridAttribute();

				// The indexer overwrites any ColumnClass value set earlier. Ordering header
				// classes are requested only when the column supports ordering and the designer
				// settings enable ordered headers.
				dictionaryProperties["ColumnClass"] = string.Join(" ", WebLayoutHelper.GetHTMLColumnClasses(ShouldGenerateOrderOnColumnTitle() && this.PartOfType<FormDesignerPart>().GetSettingsProperties<WebPanelDesignerSettings>().GenerateOrderedWebPanelHeaders));

				// The attribute name is resolved against the model of the enclosing
				// FormDesignerPart.
				gxAttribute = Attribute.GetName(this.PartOfType<FormDesignerPart>().GetKBObjectModel());

				// Description serves as the column title, and the node's Visible flag controls
				// whether the column shows.
				strBld.Append(WebForm.GridAttribute(gxAttribute, (Theme != null ? Theme.ToString() : string.Empty), Description, this.Visible, null, dictionaryProperties));
			}
			else
			{
				gxAttribute = Attribute.GetName(this.PartOfType<FormDesignerPart>().GetKBObjectModel());

				// The output order is optional left text, then the attribute, then optional right
				// text. Each text block appears only when its text is non-empty.
				dictionaryProperties = GetPropertiesForAttributesSectionAttribute();

				if (!string.IsNullOrEmpty(LeftText))
				{
					// The text block id combines the control id with an _att_LeftText suffix. A
					// null theme becomes an empty string.
					strBld.Append(WebForm.TextBlock(string.Format("{0}_att_LeftText", this.SELDAZOControlId()), (LeftTextTheme != null ? LeftTextTheme.ToString() : string.Empty), LeftText));
				}

				strBld.Append(WebForm.Attribute(gxAttribute, (Theme != null ? Theme.ToString() : string.Empty), null, dictionaryProperties));

				if (!string.IsNullOrEmpty(RightText))
				{
					// The right text block follows the same pattern as the left one, with an
					// _att_RightText suffix.
					strBld.Append(WebForm.TextBlock(string.Format("{0}_att_RightText", this.SELDAZOControlId()), (RightTextTheme != null ? RightTextTheme.ToString() : string.Empty), RightText));
				}
			}

			return strBld.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetAbstractWebForm(WebFormPart webFormPart, string labelPosition, string labelWidth)
		{
			// This uses the same parent test as GetWebForm. Label position and width affect only
			// the attributes-section output.
			if (this.Parent is GridColumnsNode)
			{
				return GetResponsiveWebFormGrid();
			}
			else
			{
				return GetResponsiveWebFormAttributesSection(labelPosition, labelWidth);
			}
		}

		/// <summary>
		/// Get the abstract web form part of the node to the abstract web form.
		/// </summary>
		/// <param name="webFormPart">Part of the web form where the representation is generated</param>
		/// <returns>Returns the string with the form abstract representation</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			// The overload passes null for both label position and label width.
			return GetAbstractWebForm(webFormPart, null, null);
		}
	}
}
