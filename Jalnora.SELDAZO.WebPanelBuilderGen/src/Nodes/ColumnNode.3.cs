/*
 * Defines a column node in a web panel designer tree: its layout properties, the child node types
 * and commands it offers, and how it emits form markup. Which layout properties are shown depends
 * on the root web form's generator. Under the _40_Preview generator only ResponsiveSizes is shown;
 * under any other generator Align, VerticalAlign, Width and Height are shown instead. GetWebForm
 * wraps the markup generated for the children in a cell built from those four values.
 * GetAbstractWebForm instead registers the column's container table on the root form and emits
 * responsive markup driven by ResponsiveSizes.
 */
using System;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System.Collections.Generic;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using System.ComponentModel;
using Artech.Common.Diagnostics;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using System.Collections;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Resolvers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("Column", false, "LanviRa.Resources.Icons, Column", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
	[ControlDef("ColumnContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Anonymous, "ColumnContainerTable_{InternalName}", true)]
	public partial class ColumnNode : BaseDesignerNode, IWebFormGenerator, IGetCommands, IAbstractWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
	{
		public override string InternalCaption
		{
			get
			{
				// Falls back to the base caption only when InternalName is null or empty.
				return (string.IsNullOrEmpty(InternalName)) ? base.InternalCaption : InternalName;
			}
		}

		#region Properties

		/// <summary>
		/// The resolver names link this property's default and visibility to the GetDefaultValue
		/// and IsVisibleProperty implementations below.
		/// </summary>
		[NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode"), BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}

		[NodePropertyDefinition, BaseDesignerNodeVisibleResolver("OnParentChange")]
		public Align_Enum Align
		{
			get { return GetPropertyValue<Align_Enum>("Align"); }
			set { SetPropertyValue("Align", value); }
		}

		[NodePropertyDefinition, BaseDesignerNodeVisibleResolver("OnParentChange")]
		public VerticalAlign_Enum VerticalAlign
		{
			get { return GetPropertyValue<VerticalAlign_Enum>("VerticalAlign"); }
			set { SetPropertyValue("VerticalAlign", value); }
		}


		[Category("Size")]
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue("")]
		public string Height
		{
			get { return GetPropertyValue<string>("Height"); }
			set { SetPropertyValue("Height", value); }
		}
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue("")]
		[Category("Size")]
		public string Width
		{
			get { return GetPropertyValue<string>("Width"); }
			set { SetPropertyValue("Width", value); }
		}
		#endregion

		#region INodeIsVisibleProperty
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// The two branches are exclusive. With the _40_Preview generator these four properties
			// are hidden and ResponsiveSizes is shown; with any other generator the reverse holds.
			if (propertyName == "Height" || propertyName == "VerticalAlign" || propertyName == "Align" || propertyName == "Width")
			{
				return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum._40_Preview;
			}
			else
			{
				if (propertyName == "ResponsiveSizes")
				{
					return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum._40_Preview;
				}
			}
			// Any other property name ends up here and throws. A new property given a visible
			// resolver therefore also needs its own branch above.
			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
		}
		#endregion

		#region Commands
		/// <summary>
		/// Allowed children depend on ancestry. Inside a FiltersNode only variables, actions,
		/// action groups and text blocks are added. Inside an AttributesNode, variable, attribute
		/// and action nodes precede the general list. GroupNode, ColumnsNode, TabsNode and
		/// LineSeparatorNode are yielded in every case.
		/// </summary>
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			if (this.IsInsideParentType<FiltersNode>())
			{
				yield return typeof(VariableNode);
				yield return typeof(ActionNode);
				yield return typeof(ActionGroupNode);
				yield return typeof(TextBlockNode);
			}
			else
			{
				if (this.IsInsideParentType<AttributesNode>())
				{
					yield return typeof(VariableNode);
					yield return typeof(AttributeNode);
					yield return typeof(ActionNode);
					yield return typeof(ActionGroupNode);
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
				// SDT variable nodes are offered only when the column sits inside an SDT.
				if (this.IsInsideSDT())
				{
					yield return typeof(SDTVariableNode);
				}
			}
			yield return typeof(GroupNode);
			yield return typeof(ColumnsNode);
			yield return typeof(TabsNode);
			yield return typeof(LineSeparatorNode);
			yield break;
		}

		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			// A column under a filters section offers no commands at all.
			if (this.IsInsideParentType<FiltersNode>())
			{
				yield break;
			}
			yield return new CommandAddGridFromTransaction();
			yield return new CommandAddGridFromDataProvider();
			yield return new CommandAddGridFromSDT();
			yield return new CommandAddAttributesFromTransaction();
			yield return new CommandAddAttributesFromDataProvider();
			yield return new CommandAddAttributesFromSDT();
			yield return new CommandAddSDT();
			yield return new CommandAddMultipleSelection();
			yield break;
		}
		#endregion

		#region Wizard
		public override int GetHelpPageId()
		{
			return 19990;
		}
		#endregion

		#region WebForm
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			// ResponsiveSizes is the only property with a default resolver. The method returns
			// true only when the helper yields a non-null value; any other name throws.
			if (propertyName == "ResponsiveSizes")
			{
				value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
				return value != null;
			}
			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
		}

		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}
		public string GetWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			// The cell is opened before the children's markup and closed after it, so the children
			// nest inside the cell. Alignment enums are passed by their names, and Width and
			// Height are passed as raw strings, which default to empty.
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginCell(Enum.GetName(typeof(Align_Enum), Align), Enum.GetName(typeof(VerticalAlign_Enum), VerticalAlign), Width, Height));
			WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndCell());
			return sb.ToString();
		}

		public string GetAbstractWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
		{
			StringBuilder containersb = new StringBuilder();
			// The id matches the ControlDef attribute on this class, whose name pattern is
			// ColumnContainerTable_{InternalName}.
			string controlName = (string)this.GetControlNameFromId("ColumnContainerTable");
			(FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(controlName);
			// The table name is added to the root's NonDeletableTables before the responsive
			// markup is generated for it.
			WebFormHelper.GenerateResponsiveAttributesInFormSection(controlName, ResponsiveSizes, this, ref containersb, webFormPart);
			return containersb.ToString();
		}

		#endregion
	}
}
