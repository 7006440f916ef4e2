/*
 * Defines the designer node for a single column, which decides its visible properties, allowed
 * children and commands, and the markup it produces from its position in the tree and the root
 * form's generator. If the root WebFormNode uses Bootstrap, only ResponsiveSizes is shown;
 * otherwise only Align, VerticalAlign, Height and Width are shown. GetWebForm wraps the children's
 * output in a table cell built from those four values. GetAbstractWebForm first registers the
 * column's container table as non-deletable on the root, then emits responsive output keyed by
 * that table name. Inside a FiltersNode, the column allows fewer child types and offers no
 * commands.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Artech.Core.Helpers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Constants;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Constants;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Common.Properties;
using LanviRa.Resources;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Resolvers;
using Artech.Genexus.Common.Types;
using System.Windows.Forms;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("Column", false, "LanviRa.Resources.Icons, Column", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
	[ControlDef("ColumnContainerTable", ControlType_Enum.ContainerTable, ControlVisibilityType_Enum.VisibleAndPromoted, "ColumnContainerTable_{InternalName}", true)]
	public partial class ColumnNode : BaseDesignerNode, IWebFormGenerator, IGetCommands, IAbstractWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
	{
		#region Overriden methods

		/// <summary>
		/// Falls back to the base caption when InternalName is null or empty, so an unnamed column
		/// still shows a caption.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				return (!string.IsNullOrEmpty(InternalName)) ? InternalName : base.InternalCaption;
			}
		}
		#endregion

		#region Properties

		/// <summary>
		/// The resolver attributes tie this property to GetDefaultValue and IsVisibleProperty in
		/// this class, so each name used there needs a matching case.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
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

		/// <summary>
		/// Kept as a string so a measure with its unit can be entered. MeasureValidResolver checks
		/// the value, and the empty default means no height is set.
		/// </summary>
		[Category("Size")]
		[DefaultValue("")]
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string Height
		{
			get { return GetPropertyValue<string>("Height"); }
			set { SetPropertyValue("Height", value); }
		}

		[Category("Size")]
		[DefaultValue("")]
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string Width
		{
			get { return GetPropertyValue<string>("Width"); }
			set { SetPropertyValue("Width", value); }
		}

		#endregion

		#region Methods

		/// <summary>
		/// Each property that carries a visibility resolver attribute must have a case here. Any
		/// other name throws, which brings a missing case to light instead of silently hiding the
		/// property.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Align":
				case "VerticalAlign":
				case "Height":
				case "Width":
					// This is the exact opposite of the ResponsiveSizes case, so a given generator
					// shows either the classic layout properties or the responsive one, never
					// both.
					return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Bootstrap;
				case "ResponsiveSizes":
					return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Bootstrap;
				default:
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
			}
		}

		/// <summary>
		/// Only ResponsiveSizes has a computed default. The method reports success only when the
		/// helper returns a non-null value, and any other property name throws.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "ResponsiveSizes":
					value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					break;
				default:
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
			}
			return value != null;
		}

		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}

		/// <summary>
		/// The order matters: the cell opens with the alignment and size values, the child
		/// attributes are written inside it, and then the cell closes. Align and VerticalAlign are
		/// passed as their enum member names.
		/// </summary>
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder outputStringBuilder = null;
			outputStringBuilder = new StringBuilder();
			outputStringBuilder.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginCell(Align.ToString(), VerticalAlign.ToString(),
																								 Width, Height));
			WebFormHelper.GenerateAttributesInFormSection(this, ref outputStringBuilder, webFormPart);
			outputStringBuilder.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndCell());
			return outputStringBuilder.ToString();
		}

		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder outputStringBuilder = null;
			outputStringBuilder = new StringBuilder();
			// The id matches the ControlDef on this class, whose name pattern is
			// "ColumnContainerTable_{InternalName}". The next line adds the resolved name to the
			// root's NonDeletableTables before the responsive output refers to it.
			string innerTableName = GetControlNameFromId("ColumnContainerTable");
			((WebFormNode)FormDesignerPart.RootElement).NonDeletableTables.Add(innerTableName);
			WebFormHelper.GenerateResponsiveAttributesInFormSection(innerTableName, this.ResponsiveSizes, this, ref outputStringBuilder, webFormPart);
			return outputStringBuilder.ToString();
		}

		/// <summary>
		/// FiltersNode is tested first, so a column inside filters gets only the four
		/// filter-oriented types plus the shared layout types at the end. Elsewhere, VariableNode,
		/// AttributeNode, ActionNode and ActionGroupNode are added only under an AttributesNode,
		/// and SDTVariableNode only inside an SDT.
		/// </summary>
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			if (IsInsideParentType<FiltersNode>())
			{
				yield return typeof(VariableNode);
				yield return typeof(ActionNode);
				yield return typeof(ActionGroupNode);
				yield return typeof(TextBlockNode);
			}
			else
			{
				if (IsInsideParentType<AttributesNode>())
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
				if (CommonHelpers.IsInsideSDT(this))
				{
					yield return typeof(SDTVariableNode);
				}
			}

			// Every branch reaches these four types, so nested layout containers are always
			// allowed.
			yield return typeof(GroupNode);
			yield return typeof(ColumnsNode);
			yield return typeof(TabsNode);
			yield return typeof(LineSeparatorNode);
		}

		#endregion

		#region IGetCommands Members

		/// <summary>
		/// Outside a FiltersNode, this returns the eight grid, attribute, SDT and
		/// multiple-selection commands. Inside one, the sequence is empty.
		/// </summary>
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			if (!IsInsideParentType<FiltersNode>())
			{
				yield return new CommandAddGridFromTransaction();
				yield return new CommandAddGridFromDataProvider();
				yield return new CommandAddGridFromSDT();
				yield return new CommandAddAttributesFromTransaction();
				yield return new CommandAddAttributesFromDataProvider();
				yield return new CommandAddAttributesFromSDT();
				yield return new CommandAddSDT();
				yield return new CommandAddMultipleSelection();

			}
			yield break;
		}


		#endregion

		#region IGetHelpKeywords Members

		/// <summary>
		/// This is a fixed help page id for column nodes.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 19990;
		}
		#endregion
	}
}
