/*
 * Models one column of a column layout in a web panel designer tree and turns it into web form
 * markup. Which layout properties show depends on the root web form's generator: a non-default
 * generator shows Width, Height, Align and VerticalAlign, and the default one shows
 * ResponsiveSizes. GetWebForm wraps the child content in a cell built from the alignment and size
 * values. GetAbstractWebForm records a container table on the root node and emits responsive
 * attributes for it. The allowed child node types and the commands offered both narrow when the
 * column sits inside a filters section.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using Artech.Common.Framework.Commands;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.WebForm;
using Jalnora.SELDAZO.ObjectDesigner.Utils;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Resolvers;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[ControlDef("ColumnContainerTable", ControlType_Enum.HtmlTable, ControlVisibilityType_Enum.Readonly, "ColumnContainerTable_{InternalName}", true)]
	[NodeDefinitionAttribute("Column", false, "LanviRa.Resources.Icons, Column",
		typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
	public class ColumnNode : BaseDesignerNode, IWebFormGenerator, IGetCommands, IAbstractWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
	{
		#region Abstract methods
		public override string InternalCaption
		{
			get
			{
				// Falls back to the base caption when no internal name is set, so an unnamed
				// column still shows a caption.
				if (string.IsNullOrEmpty(InternalName))
				{
					return base.InternalCaption;
				}
				else
				{
					return InternalName;
				}
			}
		}
		#endregion

		#region Properties


		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public Align_Enum Align
		{
			get { return GetPropertyValue<Align_Enum>("Align"); }
			set { SetPropertyValue("Align", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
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
		/// <summary>
		/// Each property is decided by comparing the root node's generator with the enum's default
		/// value, so switching the generator swaps the fixed-size set for the responsive one.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Width":
				case "Height":
					return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != default(WebFormGenerators_Enum);
				case "Align":
				case "VerticalAlign":
					return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != default(WebFormGenerators_Enum);
				case "ResponsiveSizes":
					return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == default(WebFormGenerators_Enum);
				// Any property name not listed throws, so a new property that carries the
				// visible-resolver attribute needs its own case here.
				default:
					throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
			} ;
		}
		#endregion

		#region INodeGetDefaultValue
		/// <summary>
		/// Only ResponsiveSizes has a computed default. The method returns true only when the
		/// helper produced a non-null value, and any other name throws.
		/// </summary>
		public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "ResponsiveSizes":
					value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					break;
				default:
					throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			} ;
			return value != null;
		}
		#endregion

		#region Get rows and cells
		public string[][] GetRowsCells()
		{
			// Delegates entirely to the shared helper, which reads the grid layout from this node.
			return WebFormHelper.GetRowsCells(this);
		}
		#endregion

		#region GetWebForm
		/// <summary>
		/// Output is cell-start markup, then the child attributes, then cell-end markup. The helper
		/// appends into the same builder, so it must run between the two calls to keep the content
		/// inside the cell.
		/// </summary>
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = null;
			sb = new StringBuilder();

			// Enum.GetName passes the member names of Align and VerticalAlign as text, together
			// with the raw Width and Height strings.
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginCell(Enum.GetName(typeof(Align_Enum), Align), Enum.GetName(typeof(VerticalAlign_Enum), VerticalAlign), Width, Height));

			WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndCell());
			return sb.ToString();
		}
		#endregion

		#region GetAbstractWebForm
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = null;

			sb = new StringBuilder();

			// The id matches the ControlDef attribute on the class, so the name follows its
			// "ColumnContainerTable_{InternalName}" pattern.
			string sColumnContainerTable = this.GetControlNameFromId("ColumnContainerTable");
			(this.FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(sColumnContainerTable);
			WebFormHelper.GenerateResponsiveAttributesInFormSection(sColumnContainerTable, ResponsiveSizes, this, ref sb, webFormPart);

			return sb.ToString();
		}

		#endregion

		#region GetSupportChildsTypes
		/// <summary>
		/// The filters check runs first. A column inside both a filters and an attributes ancestor
		/// therefore gets only the four filter types plus the four layout types at the end.
		/// </summary>
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			if (IsInsideParentType<FiltersNode>())
			{
				yield return typeof(VariableNode);
				yield return typeof(ActionNode);
				yield return typeof(ComboNode);
				yield return typeof(TextBlockNode);
			}
			else
			{
				// Field-level types such as AttributeNode and ComboNode are offered only under an
				// attributes ancestor.
				if (IsInsideParentType<AttributesNode>())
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
				// SDTVariableNode is allowed only when the column lies inside an SDT context.
				if (CommonHelpers.IsInsideSDT(this))
				{
					yield return typeof(SDTVariableNode);
				}
			}

			// These layout containers are yielded in every branch, so groups, columns, tabs and
			// separators can always nest in a column.
			yield return typeof(GroupNode);
			yield return typeof(ColumnsNode);
			yield return typeof(TabsNode);
			yield return typeof(LineSeparatorNode);
		}
		#endregion

		#region GetCommands
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			// Inside a filters section no commands are offered at all. Everywhere else the same
			// eight add-commands are returned.
			if (IsInsideParentType<FiltersNode>())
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
		#endregion

		#region GetHelpPageId
		public override int GetHelpPageId()
		{
			return 19990;
		}
		#endregion
	}
}
