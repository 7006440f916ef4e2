/*
 * Describes a column container in the web panel layout designer. Its layout settings live in the
 * node's property bag under string keys. Which settings the property grid shows depends on the
 * generator chosen on the root web form, and the same choice decides how markup is produced:
 * GetWebForm wraps the attributes section in a classic cell, while GetAbstractWebForm emits
 * responsive attributes under a generated control name. The allowed child node types and the
 * available commands both narrow when the column sits inside a filters section.
 */
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Resources;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Projections;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Validation;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using SELDAZO.Packages.Editors.UI.Dialogs;
using Jalnora.SELDAZO.ObjectDesigner.AppPipelinePhases;
using System;
using System.Collections.Generic;
using System.Text;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Assemblies;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[ControlDef(CONTROL_NAME, ControlType_Enum.CCI_GENWEB, ControlVisibilityType_Enum.INVISIBLE, "ColumnContainerTable_{InternalName}", true)]
	[NodeDefinition(ICON_NAME, false, "LanviRa.Resources.Icons, Column", typeof (Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = new string[] { "InternalName" })]
	public class ColumnNode : BaseDesignerNode, IWebFormGenerator, IGetCommands, IAbstractWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
	{
		// Stored under the key "ResponsiveSizes". IsVisibleProperty and GetDefaultValue match on
		// that same literal, so the key must stay identical in all three places.
		[NodePropertyDefinition]

		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ResponsiveSizes ResponsiveSizes
		{
			get
			{
				return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes");
			}
			set
			{
				SetPropertyValue("ResponsiveSizes", value);
			}
		}


		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public Align_Enum Align
		{
			get
			{
				return GetPropertyValue<Align_Enum>("Align");
			}
			set
			{
				SetPropertyValue("Align", value);
			}
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public VerticalAlign_Enum VerticalAlign
		{
			get
			{
				return GetPropertyValue<VerticalAlign_Enum>("VerticalAlign");
			}
			set
			{
				SetPropertyValue("VerticalAlign", value);
			}
		}

		// Empty by default. The string reaches WebFormHelper.BeginCell unchanged in GetWebForm,
		// after MeasureValidResolver has validated it.
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Category("Size")]
		public string Height
		{
			get
			{
				return GetPropertyValue<string>("Height");
			}
			set
			{
				SetPropertyValue("Height", value);
			}
		}

		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Category("Size")]
		public string Width
		{
			get
			{
				return GetPropertyValue<string>("Width");
			}
			set
			{
				SetPropertyValue("Width", value);
			}
		}

		// Falls back to the base caption when InternalName is null or empty, so an unnamed column
		// still shows a caption.
		public override string InternalCaption
		{
			get
			{
				if (string.IsNullOrEmpty(InternalName))
					return base.InternalCaption;
				else
					return InternalName;
			}
		}

		// The two groups are mutually exclusive. Align, VerticalAlign, Height and Width are shown
		// only when the root generator is not GWOC_ABSTRACT, and ResponsiveSizes only when it is.
		// Any other property name reaching this resolver throws WebPanelDesignerException, naming
		// the property and this node's path.
		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			if (propertyName == "Align" ||
				propertyName == "VerticalAlign" ||
				propertyName == "Height" ||
				propertyName == "Width")
			{
				return ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.GWOC_ABSTRACT);
			}
			if (propertyName == "ResponsiveSizes")
			{
				return ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.GWOC_ABSTRACT);
			}
			throw new global::Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException(string.Format(global::LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
		}

		// ResponsiveSizes is the only property with a default here. The method reports success
		// only when the helper returns a non-null value; every other name throws.
		public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			if (propertyName == "ResponsiveSizes")
			{
				value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
				return value != null;
			}
			else
			{
				value = null;
			}
			throw new global::Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException(string.Format(global::LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));

		}

		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}

		// Alignment values are sent as their enum member names; for example, Align = Right and
		// VerticalAlign = Top become "Right" and "Top". The attributes section is written between
		// BeginCell and EndCell, so the cell wraps all generated content.
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginCell(Enum.GetName(typeof(Align_Enum), Align), Enum.GetName(typeof(VerticalAlign_Enum), VerticalAlign), Width, Height));
			WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndCell());
			return sb.ToString();
		}

		// The control name comes from CONTROL_NAME plus this node's id. It is added to the root
		// form's NonDeletableTables before the responsive attributes are written under that name.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			string controlName = this.GetControlNameFromId(CONTROL_NAME);
			(this.FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(controlName);
			WebFormHelper.GenerateResponsiveAttributesInFormSection(controlName, this.ResponsiveSizes, this, ref sb, webFormPart);
			return sb.ToString();
		}
		// The check for a FiltersNode ancestor takes precedence. Inside filters, only four input
		// and text types plus the four shared container types at the end are allowed, which makes
		// eight in total. Otherwise the full layout set is offered. AttributeNode and the other
		// field types are added only inside an AttributesNode, and SDTVariableNode only when the
		// node is inside an SDT.
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			BaseDesignerNode parent = this;

			if (parent.IsInsideParentType<FiltersNode>())
			{
				yield return typeof(VariableNode);
				yield return typeof(ActionNode);
				yield return typeof(ComboNode);
				yield return typeof(TextBlockNode);
			}
			else
			{
				if (parent.IsInsideParentType<AttributesNode>())
				{
					yield return typeof(VariableNode);
					yield return typeof(AttributeNode);
					yield return typeof(ActionNode);
					yield return typeof(ComboNode);
				}
				yield return typeof(ActionsNode);
				yield return typeof(AttributesNode);
				yield return typeof(WebComponentNode);
				yield return typeof(EmbeddedPageNode);
				yield return typeof(ImageNode);
				yield return typeof(TextBlockNode);
				yield return typeof(GridNode);
				yield return typeof(LayoutGridNode);
				yield return typeof(LayoutContentNode);
				yield return typeof(FreeStyleGridNode);
				yield return typeof(MultipleSelectionNode);
				yield return typeof(UserRegionNode);
				yield return typeof(QueryViewerNode);
				yield return typeof(WizardMainNode);
				if (CommonHelpers.IsInsideSDT(parent))
				{
					yield return typeof(SDTVariableNode);
				}
			}
			// These four types are yielded on every path, including inside filters.
			yield return typeof(GroupNode);
			yield return typeof(ColumnsNode);
			yield return typeof(TabsNode);
			yield return typeof(LineSeparatorNode);
		}

		// Inside a filters section no commands are offered. Elsewhere, the eight add commands are
		// yielded in this fixed order, which is the order callers receive them.
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			BaseDesignerNode parent = this;
			if (parent.IsInsideParentType<FiltersNode>())
				yield break;
			yield return new Jalnora.SELDAZO.WebPanelBuilderGen.Commands.CommandAddGridFromTransaction();
			yield return new Jalnora.SELDAZO.WebPanelBuilderGen.Commands.CommandAddGridFromDataProvider();
			yield return new Jalnora.SELDAZO.WebPanelBuilderGen.Commands.CommandAddGridFromSDT();
			yield return new Jalnora.SELDAZO.WebPanelBuilderGen.Commands.CommandAddAttributesFromTransaction();
			yield return new Jalnora.SELDAZO.WebPanelBuilderGen.Commands.CommandAddAttributesFromDataProvider();
			yield return new Jalnora.SELDAZO.WebPanelBuilderGen.Commands.CommandAddAttributesFromSDT();
			yield return new Jalnora.SELDAZO.WebPanelBuilderGen.Commands.CommandAddSDT();
			yield return new Jalnora.SELDAZO.WebPanelBuilderGen.Commands.CommandAddMultipleSelection();
		}

		public override int GetHelpPageId()
		{
			return 19990;
		}

		// GetWebForm emits these member names through Enum.GetName, so renaming a member changes
		// the generated markup. A numeric value with no member would yield null.
		public enum Align_Enum
		{
			[StringValue("Default")]
			Default = 0,
			[StringValue("Left")]
			Left = 1,
			[StringValue("Right")]
			Right = 2,
			[StringValue("Justified")]
			Justified = 3
		}

		public enum VerticalAlign_Enum
		{
			[StringValue("Default")]
			Default = 0,
			[StringValue("Top")]
			Top = 1,
			[StringValue("Middle")]
			Middle = 2,
			[StringValue("Bottom")]
			Bottom = 3
		}

		public const string ICON_NAME = "Column";
		// Used both in the ControlDef attribute and to derive the control name in
		// GetAbstractWebForm.
		public const string CONTROL_NAME = "ColumnContainerTable";
	}
}
