/*
 * Represents a layout column in the web panel designer and renders it to web form text in one of
 * two ways. GetWebForm opens a cell from the alignment and size properties, writes the contained
 * attributes and closes the cell. GetAbstractWebForm resolves the embedded container table's
 * control name, marks that table as non-deletable on the root WebFormNode and writes responsive
 * attributes for it. Which properties are visible depends on the root form's generator, while the
 * allowed child types and offered commands depend on whether the column sits inside a filters
 * section, an attributes section or an SDT.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System;
using System.Drawing;
using System.Text;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Properties;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The "ColumnContainerTable" id declared here is what GetAbstractWebForm passes to
	/// GetControlNameFromId to find the embedded table's name.
	/// </summary>
	[ControlDef("ColumnContainerTable", ControlType_Enum.HTML_HeaderFooter, ControlVisibilityType_Enum.DesignTime_RunTime, "ColumnContainerTable_{InternalName}", true)]
	[NodeDefinition("Column", false, "LanviRa.Resources.Icons, Column", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties="InternalName")]
	public class ColumnNode : BaseDesignerNode, IWebFormGenerator, IGetCommands, IAbstractWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
	{
		public override string InternalCaption
		{
			get
			{
				// Falls back to the base caption when InternalName is null or empty, so an unnamed
				// column still gets a caption.
				return string.IsNullOrEmpty(this.InternalName) ? base.InternalCaption : this.InternalName;
			}
		}

		/// <summary>
		/// Its default comes from GetDefaultValue, and IsVisibleProperty shows it only when the
		/// root form uses the Bootstrap generator.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ResponsiveSizes ResponsiveSizes
		{
			get
			{
				return this.GetPropertyValue<ResponsiveSizes>("ResponsiveSizes");
			}
			set
			{
				this.SetPropertyValue("ResponsiveSizes", value);
			}
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public Align_Enum Align
		{
			get
			{
				return this.GetPropertyValue<Align_Enum>("Align");
			}
			set
			{
				this.SetPropertyValue("Align", value);
			}
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public VerticalAlign_Enum VerticalAlign
		{
			get
			{
				return this.GetPropertyValue<VerticalAlign_Enum>("VerticalAlign");
			}
			set
			{
				this.SetPropertyValue("VerticalAlign", value);
			}
		}


		/// <summary>
		/// Passed unchanged to BeginCell in GetWebForm; shown only for non-Bootstrap generators.
		/// </summary>
		[NodePropertyDefinition(ValidResolverType = typeof(Jalnora.Genexus.Common.Resolvers.MeasureValidResolver))]
		[DefaultValue("")]
		[Category("Size")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string Height
		{
			get
			{
				return this.GetPropertyValue<string>("Height");
			}
			set
			{
				this.SetPropertyValue("Height", value);
			}
		}

		[NodePropertyDefinition(ValidResolverType = typeof(Jalnora.Genexus.Common.Resolvers.MeasureValidResolver))]
		[DefaultValue("")]
		[Category("Size")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string Width
		{
			get
			{
				return this.GetPropertyValue<string>("Width");
			}
			set
			{
				this.SetPropertyValue("Width", value);
			}
		}

		/// <summary>
		/// Width, Height, Align and VerticalAlign are visible only when ResponsiveSizes is not, and
		/// the reverse, so each generator shows one sizing model. Any other property name throws,
		/// so a new property that uses the visible resolver must get a case here.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Width":
				case "Height":
				case "Align":
				case "VerticalAlign":
					return  (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Bootstrap;
				case "ResponsiveSizes":
					return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Bootstrap;

				default:
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
			}			
		}

		/// <summary>
		/// Returns true only when the helper produced a non-null default; any property other than
		/// ResponsiveSizes throws instead of reporting that no default exists.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "ResponsiveSizes":
					value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					return value != null;

				default:
					value = null;
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}			
		}

		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}
		
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb;

			sb = new StringBuilder();
			// Enum.GetName passes the enum member names as strings. The cell is opened before the
			// attributes are generated and closed after them, so the attribute markup ends up
			// inside the cell.
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginCell(Enum.GetName(typeof(Align_Enum), this.Align), Enum.GetName(typeof(VerticalAlign_Enum), this.VerticalAlign), this.Width, this.Height));
			WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndCell());
			return sb.ToString();
		}

		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			string embeddedContainer;
			StringBuilder sb;

			sb = new StringBuilder();
			// The resolved name is recorded in the root's NonDeletableTables before the responsive
			// attributes are generated against that same container.
			embeddedContainer = (string)this.GetControlNameFromId("ColumnContainerTable");

			(this.FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(embeddedContainer);

			WebFormHelper.GenerateResponsiveAttributesInFormSection(embeddedContainer, this.ResponsiveSizes, this, ref sb, webFormPart);
			
			return sb.ToString();
		}

		/// <summary>
		/// Inside a FiltersNode only variables, actions, action groups and text blocks are allowed,
		/// plus the four containers yielded at the end. Otherwise, inside an AttributesNode,
		/// variables, attributes, actions and action groups are added ahead of the general list.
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

				// SDT variables are offered only when the column lies inside an SDT.
				if (CommonHelpers.IsInsideSDT(this))
				{
					yield return typeof(SDTVariableNode);
				}
			}

			// These four container types are yielded in every branch, so a column can always nest
			// groups, columns, tabs and separators.
			yield return typeof(GroupNode);
			yield return typeof(ColumnsNode);
			yield return typeof(TabsNode);
			yield return typeof(LineSeparatorNode);
		}

		/// <summary>
		/// A column inside a filters section offers no commands at all. Anywhere else it offers the
		/// same eight add commands, in this order.
		/// </summary>
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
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
		}

		public override int GetHelpPageId()
		{
			return 19990;
		}
	}
}
