/*
 * Defines part of the designer node for a single attribute placed in a web panel, either in an
 * attributes section or as a grid column. The class attributes declare the controls, variables and
 * icons that belong to the node, with names built from patterns that contain {InternalName}.
 * IsVisibleProperty decides which properties the property editor shows, based on the parent node's
 * type, the attribute's database type, the root form's generator and the enclosing grid's
 * settings. Two dictionary builders turn the node's layout properties into key/value sets, one for
 * a section control and one for a grid column. Both builders and several visibility rules resolve
 * the referenced attribute through the node's Model.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Security;
	using System.Xml.XPath;
	using System.Windows.Forms; //para que los eventos se muestren como EventHandler

	using Artech.Architecture.Common.Helpers;
	using Artech.Architecture.Common.Objects;
	using Artech.Architecture.Common.Services;
	using Artech.Common.Properties;
	using Artech.Common.Diagnostics;
	using Artech.Udm.Framework;
	using Artech.Udm.Framework.References;
	using Artech.Architecture.Common.Events;
	using Artech.Architecture.UI.Framework.Services;
	using Artech.Architecture.UI.Framework.Packages;
	using Artech.Genexus.Common;
	using Artech.Genexus.Common.Objects; 
	using Artech.Genexus.Common.Parts;
	using Artech.Genexus.Common.Parts.SDT;

	using Jalnora.SELDAZO.ObjectDesigner.Commands;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.Types;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Jalnora.SELDAZO.Common.Report;
	using Artech.Common.Framework.Commands; //ICommandControlSource
	#region Third Party Assemblies
	using Artech.Genexus.Common.Helpers; 
	#endregion Third Party Assemblies
	#region Nodos requeridos
	#endregion Nodos requeridos
    
	// Each ControlDef and VariableDef pattern embeds the node's InternalName, so every attribute
	// node in a panel gets distinct control and variable names.
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("RunTimeSelectionTextBlock", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.TEXTBLOCK, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.INTERNAL_NAME, "RunTimeSelection_TextBlock_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("ColumnsFilterSection", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.TEXTBLOCK, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.INTERNAL_NAME, "{InternalName}_ColumnsFilterSection", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("RequiredTextBlock", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.TEXTBLOCK, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.INTERNAL_NAME, "TextBlock_var_Required_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("TableContainer", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.TEXTBLOCK, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.INTERNAL_NAME, "Table_Container_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("GridSettingsContainer", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.TEXTBLOCK, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.INTERNAL_NAME, "{InternalName}_GridSettingsContainer", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinitionAttribute("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameReadonly = true, CaptionProperties = "Attribute", ImageProperties = "NoSkip: Visible:Required")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("ContextHelpImage", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.TEXTBLOCK, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.INTERNAL_NAME, "{InternalName}_att_ContextHelpImage", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("RightText", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.TEXTBLOCK, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.INTERNAL_NAME, "{InternalName}_var_RightText", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("AggregationVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.DEFAULT, "Aggregation_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("RowSelectionVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.DEFAULT, "S_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("GridKey", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.DEFAULT, "GridKey_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("IsVisibleVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.DEFAULT, "IsVisible_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("SelectionSummaryVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.DEFAULT, "SelectionSummary_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("Label", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.TEXTBLOCK, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.INTERNAL_NAME, "TextBlock_var_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("LeftText", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.TEXTBLOCK, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.INTERNAL_NAME, "{InternalName}_var_LeftText", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.IconDefAttribute("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(LanviRa.Resources.Icons))]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.IconDefAttribute("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
	public partial class  AttributeNode : Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode, INoSkip, Jalnora.SELDAZO.ObjectDesigner.Interop.IWebFormGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.IAbstractWebFormGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeIsVisibleProperty, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeGetDefaultValue, Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesGenerator, IGridAttributeNode, IGridItem, Jalnora.SELDAZO.ObjectDesigner.Interop.IGetAvailableConditionalColumnClasses, Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands, Jalnora.SELDAZO.Common.Report.IDataItem, Jalnora.SELDAZO.Common.CommonGenerationHelpers.ICustomizableColumn
	{
#pragma warning restore 0169
#pragma warning restore 0108
		// Finds the nearest BaseGridNode ancestor and uses its grid's MainForm to load the related
		// object. It returns null when there is no grid ancestor, when this node is not in that
		// grid's GridAttributes, when MainForm is null, or when the loaded object is not a
		// Transaction.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]private Artech.Genexus.Common.Objects.Transaction GetRelatedTransaction()
		{
			BaseGridNode parent = this.GetParent<BaseGridNode>();
			if (parent != null && parent.GridAttributes.Contains(this) && (parent as GridNode).MainForm != null)
				return (parent as GridNode).MainForm.GetKBObject(this.Model) as Artech.Genexus.Common.Objects.Transaction ;
			return null;
		}
		// Delegates to the shared class-type lookup under the "description" key, which supplies
		// the default for DescriptionTheme.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]private Jalnora.SELDAZO.ObjectDesigner.Types.ClassType GetDescriptionThemeDefaultValue()
		{
			return this.GetClassTypeOrGetDefault("description");
		}
		// Walks up the Parent chain one level at a time and stops at the first BaseGridNode. It
		// returns null when the root is passed without finding one. Each ancestor is cast to
		// BaseDesignerNode before the test.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]private BaseGridNode GetParentBaseGridNode()
		{
			Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode bs;
			for (bs = (Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode)(this.Parent); bs != null;)
			{
				if (bs is BaseGridNode)
				{
					break;
				}

				bs = (Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode)(bs.Parent);
			}

			return (BaseGridNode)bs;
		}
		// Answers, for each property name, whether the editor should show it, reading live values
		// from propertyBag or from the node itself. Any name without a case throws, so every
		// property this node exposes needs a case here.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]public bool IsVisibleProperty (string propertyName , Artech.Common.Properties.IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "ShowInExtraSmall":
				case "ShowInSmall":
				case "ShowInMedium":
				case "ShowInLarge":
					// Breakpoint visibility only applies to grid columns, and only when the root
					// WebFormNode uses the Abstract generator.
					return this.Parent is GridColumnsNode && (this.Instance.Root as WebFormNode).WebFormGenerator == Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.Abstract;
				case "IncludeAggregation":
					// When the attribute reference is null or does not resolve, Type is null and
					// the comparison is false. Aggregation is therefore offered only for resolved
					// NUMERIC attributes in a grid column.
					return this.Parent is GridColumnsNode && (Attribute?.GetKBObject(this.Model) as Artech.Genexus.Common.Objects.Attribute)?.Type == eDBType.NUMERIC;
				case "Height":
					// Height and Width follow the same rule: both are hidden while AutoResize is
					// true.
					return propertyBag.GetPropertyValue<bool>("AutoResize") == false;
				case "DescriptionTheme":
					// Uses an exact type match rather than "is", so a parent that only derives
					// from GridColumnsNode does not qualify here. The same applies to
					// RightTextTheme, LeftTextTheme, NoSkip, LeftText and RightText.
					return !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("Description")) && this.Parent.GetType() == typeof(GridColumnsNode);
				case "ConditionalCellClasses":
					return this.Parent is GridColumnsNode;
				case "AlternateText":
					// Reads the "attribute" reference from the bag being edited rather than from
					// the node, so the answer tracks the value currently in the editor.
					return IsImageAttribute(propertyBag.GetPropertyValue<Artech.Architecture.Common.Objects.KBObjectReference>("attribute"), this.Instance.Model);
				case "RightTextTheme":
					// The theme is offered only once RightText has text. For example, a visible
					// column with RightText "kg" shows it, and an empty RightText hides it.
					return this.Visible && !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("RightText")) && this.Parent.GetType() == typeof(GridColumnsNode);
				case "Display":
					// Display is the blob display mode, so it is shown only for BINARY attributes.
					// An unresolved attribute hides it.
					return (Attribute?.GetKBObject(this.Model) as Artech.Genexus.Common.Objects.Attribute)?.Type == eDBType.BINARY;
				case "AllowRuntimeColumnSelection":
					// Assumes a GridColumnsNode's parent is a GridNode, and offers the option only
					// when that grid allows runtime column selection.
					return this.Parent is GridColumnsNode && (this.Parent.Parent as GridNode).AllowRuntimeColumnSelection;
				case "LeftTextTheme":
					return this.Visible && !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("LeftText")) && this.Parent.GetType() == typeof(GridColumnsNode);
				case "Width":
					return !propertyBag.GetPropertyValue<bool>("AutoResize");
				case "SelectedByDefault":
					// Needs both grid-level and column-level runtime selection, since a default
					// selection means nothing unless the column can be deselected.
					return this.Parent is GridColumnsNode && (this.Parent.Parent as GridNode).AllowRuntimeColumnSelection && AllowRuntimeColumnSelection;
				case "UseInExport":
					// Export use is offered only when the grid's report type includes the
					// AnalyzerPivotTableColumn flag.
					return this.Parent is GridColumnsNode && (this.Parent.Parent as GridNode).GetReportType().HasFlag(Jalnora.SELDAZO.Common.Report.ReportTypes.AnalyzerPivotTableColumn);
				case "NoSkip":
					return this.Parent.GetType() == typeof(GridColumnsNode);
				case "ContextualHelpValue":
					// ContextualHelpValue uses the node's current Visible value, whereas Tooltip
					// below reads "Visible" from the bag.
					return this.Visible;
				case "Tooltip":
					return propertyBag.GetPropertyValue<bool>("Visible");
				case "LeftText":
				case "RightText":
					return this.Visible && this.Parent.GetType() == typeof(GridColumnsNode);
				default:
					// The localized message names the attribute kind, the unknown property and
					// this node's Name.
					throw new Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException(Jalnora.SELDAZO.WebPanelBuilderGen.Helpers.WebPanelBuilderLocalizationManager.PanelBuilderGen_UnknownProperty(Jalnora.SELDAZO.WebPanelBuilderGen.Helpers.WebPanelBuilderLocalizationManager.PanelBuilderGen_AttributeText(), propertyName, this.Name));
			}
		}
		// Returns true only for a resolvable Attribute of type BITMAP. A null reference, or an
		// object that is not an Attribute, gives false.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]private bool IsImageAttribute(Artech.Architecture.Common.Objects.KBObjectReference kbObjectReference, Artech.Architecture.Common.Objects.KBModel model)
		{
			if (kbObjectReference != null)
			{
				Artech.Genexus.Common.Objects.Attribute attribute = kbObjectReference.GetKBObject(model) as Artech.Genexus.Common.Objects.Attribute;
				if (attribute != null)
				{
					return attribute.Type == eDBType.BITMAP;
				}
			}

			return false;
		}
		// Concatenates "TextBlock_att_" and InternalName, then the theme text (empty when
		// DescriptionTheme is null), then Description. For example, InternalName "Price" with no
		// theme and Description "Unit price" gives "TextBlock_att_PriceUnit price".
		public string GenerateWebDescription
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return string.Format("TextBlock_att_{0}", this.InternalName) + (this.DescriptionTheme != null? this.DescriptionTheme.ToString(): string.Empty) + this.Description;
			}
		}
		// Builds the layout properties for the attribute when it is placed in an attributes
		// section. Dictionary.Add throws on a duplicate key, so ControlInfo must not supply
		// GxFormat or any key added after it.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]private System.Collections.Generic.Dictionary<string, object> GetPropertiesForAttributesSectionAttribute()
		{
			System.Collections.Generic.Dictionary<string, object> dic = new System.Collections.Generic.Dictionary<string, object>();

			// Stores Format as its position in Enum.GetValues, which orders members by underlying
			// value, rather than as the enum value itself. A value that is not a defined member
			// gives -1.
			dic.Add("GxFormat", Array.IndexOf(Enum.GetValues(typeof(Format_Enum)), Format));


			ControlInfoNode controlInfoNode;
			if ((controlInfoNode = this.SelectSingleElement("ControlInfo") as ControlInfoNode) != null)
			{
				controlInfoNode.GetControlInfoProperties(dic);
			}

			dic.Add("AutoResize", AutoResize);
			// The tooltip is added only when it is non-empty, with its quotes processed by
			// ParseQuotesInText before it is stored as "title".
			if (!string.IsNullOrEmpty(Tooltip))
				dic.Add("title", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.ParseQuotesInText(Tooltip));



			if (!string.IsNullOrEmpty(AlternateText))
				dic.Add("alt", AlternateText);
			// Explicit sizes matter only without auto-resize, and an empty Width or Height is left
			// out rather than written as blank.
			if (!AutoResize)
			{
				if (!string.IsNullOrEmpty(Width))
					dic.Add("GxWidth", Width);
				if (!string.IsNullOrEmpty(Height))
					dic.Add("GxHeight", Height);
			}

			Artech.Genexus.Common.Objects.Attribute attribute = Attribute?.GetKBObject(this.Model) as Artech.Genexus.Common.Objects.Attribute;

			// PROP_BLOB_DISPLAY is written only for BINARY attributes, matching the rule that
			// hides Display for other types.
			if (attribute?.Type == eDBType.BINARY)
				dic.Add("PROP_BLOB_DISPLAY", Display);

			return dic;
		}
		// Grid-column counterpart of the section builder. It uses the column key names
		// ColAutoResize, ColWidth and Height, and it adds GxFormat after ControlInfo, so there
		// ControlInfo must not supply GxFormat either.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]private System.Collections.Generic.Dictionary<string, object> GetPropertiesForGridAttribute()
		{
			System.Collections.Generic.Dictionary<string, object> dic = new System.Collections.Generic.Dictionary<string, object>();

			// ReturnOnClick is always written. When it is true, the column is also marked
			// ColReadOnly.
			dic.Add("ReturnOnClick", ReturnOnClick);
			if (ReturnOnClick)
				dic.Add("ColReadOnly", true);

			ControlInfoNode controlInfoNode;
			if ((controlInfoNode = this.SelectSingleElement("ControlInfo") as ControlInfoNode) != null)
			{
				controlInfoNode.GetControlInfoProperties(dic);
			}

			dic.Add("ColAutoResize", AutoResize);
			if (!string.IsNullOrEmpty(Tooltip))
				dic.Add("title", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.ParseQuotesInText(Tooltip));

			if (!string.IsNullOrEmpty(AlternateText))
				dic.Add("alt", AlternateText);

			if (!AutoResize)
			{
				if (!string.IsNullOrEmpty(Width))
					dic.Add("ColWidth", Width);
				if (!string.IsNullOrEmpty(Height))
					dic.Add("Height", Height);
			}

			dic.Add("GxFormat", Array.IndexOf(Enum.GetValues(typeof(Format_Enum)), Format));

			Artech.Genexus.Common.Objects.Attribute attribute = Attribute?.GetKBObject(this.Model) as Artech.Genexus.Common.Objects.Attribute;

			if (attribute?.Type == eDBType.BINARY)
				dic.Add("PROP_BLOB_DISPLAY", Display);

			return dic;
		}
	}

	#pragma warning restore 0162
	#pragma warning restore 0219
}
