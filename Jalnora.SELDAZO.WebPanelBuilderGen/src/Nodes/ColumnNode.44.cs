/*
 * Models one column cell of a web panel layout in the designer, with alignment, size and
 * responsive-size settings held in the node's property bag. Which of those settings are shown
 * depends on the root WebFormNode's WebFormGenerator. The default generator exposes only
 * ResponsiveSizes, and any other generator exposes only the alignment and size properties.
 * GetWebForm wraps the column's generated attribute markup in a cell built from its alignment and
 * size. GetAbstractWebForm registers the column's container table as non-deletable and then emits
 * responsive markup. The allowed child node types and the offered commands both narrow when the
 * column sits inside a FiltersNode.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Framework.Evaluation;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Resolvers;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.Common.Exception;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Genexus.Common.Helpers.Factories.Managers;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("Column", false, "LanviRa.Resources.Icons, Column", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
	[ControlDef("ColumnContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.ContainerOutOfEditableArea, "ColumnContainerTable_{InternalName}", true)]
	public class ColumnNode : BaseDesignerNode, IWebFormGenerator, IGetCommands, IAbstractWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
	{
		/// <summary>
		/// Shows InternalName as the caption and falls back to the base caption only when
		/// InternalName is null or empty.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				if (String.IsNullOrEmpty(InternalName))
					return base.InternalCaption;

				return InternalName;
			}
		}
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ResponsiveSizes ResponsiveSizes
		{
			// Values are read from and written to the base property bag under the property's own
			// name, so nameof keeps the bag key in step with a rename.
			get { return GetPropertyValue<ResponsiveSizes>(nameof(ResponsiveSizes)); }
			set { SetPropertyValue(nameof(ResponsiveSizes), value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]

		public Align_Enum Align
		{
			get { return GetPropertyValue<Align_Enum>(nameof(Align)); }
			set { SetPropertyValue(nameof(Align), (Object)value); }
		}
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]

		public VerticalAlign_Enum VerticalAlign
		{
			get { return GetPropertyValue<VerticalAlign_Enum>(nameof(VerticalAlign)); }
			set { SetPropertyValue(nameof(VerticalAlign), (Object)value); }
		}


		/// <summary>
		/// Height and Width are free-form measure strings checked by MeasureValidResolver, and they
		/// default to the empty string.
		/// </summary>
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue("")]
		[Category("Size")]
		public string Height
		{
			get { return GetPropertyValue<string>(nameof(Height)); }
			set { SetPropertyValue(nameof(Height), value); }
		}

		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue("")]
		[Category("Size")]
		public string Width
		{
			get { return GetPropertyValue<string>(nameof(Width)); }
			set { SetPropertyValue(nameof(Width), value); }
		}

		/// <summary>
		/// The two groups are mutually exclusive because both test the same condition with opposite
		/// results. For example, with the default generator ResponsiveSizes is visible and Width,
		/// Height, Align and VerticalAlign are hidden. Any property name not listed throws instead
		/// of returning false.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case nameof(Width):
				case nameof(Height):
				case nameof(Align):
				case nameof(VerticalAlign):
					return (base.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != default(WebFormGenerators_Enum);
				case nameof(ResponsiveSizes):
					var webFormNode = (base.FormDesignerPart.RootElement as WebFormNode);
					var autoVisible = webFormNode.WebFormGenerator == default(WebFormGenerators_Enum);
					return autoVisible;
				default:
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
			}


		}
		/// <summary>
		/// Only ResponsiveSizes has a computed default. It reports true only when the helper
		/// returns a non-null value, and any other property name throws.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case nameof(ResponsiveSizes):
					value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					break;
				default:
					value = null;
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}
			return value != null;
		}

		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}

		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

			// Enum.GetName turns the current Align and VerticalAlign values into their member
			// names. Width and Height pass through unchanged and may be empty strings.
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginCell(Enum.GetName(typeof(Align_Enum), Align), Enum.GetName(typeof(VerticalAlign_Enum), VerticalAlign), Width, Height));
			// The attribute markup is appended between the opening and closing cell fragments,
			// which is why these three steps must stay in this order.
			WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndCell());
			return sb.ToString();
		}
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

			// Resolves the name of the control declared with id ColumnContainerTable in the
			// class's ControlDef attribute. The next line adds it to the root's NonDeletableTables
			// before the responsive markup that refers to it is generated.
			string tableName = GetControlNameFromId("ColumnContainerTable");

			(base.FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(tableName);

			WebFormHelper.GenerateResponsiveAttributesInFormSection(tableName, ResponsiveSizes, this, ref sb, webFormPart);

			return sb.ToString();
		}


		/// <summary>
		/// The FiltersNode check comes first, so a column inside filters gets only its four
		/// specific types plus the four shared ones, even if an AttributesNode is also an ancestor.
		/// </summary>
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			if (this.IsInsideParentType<FiltersNode>())
			{
				yield return typeof(VariableNode);
				yield return typeof(ActionNode);
				yield return typeof(ComboNode);
				yield return typeof(TextBlockNode);
			}
			else
			{
				// Inside an AttributesNode the column also accepts variables, attributes, actions
				// and combos, on top of the general list below.
				if (this.IsInsideParentType<AttributesNode>())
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
				// SDTVariableNode is offered only when the column is inside an SDT.
				if (CommonHelpers.IsInsideSDT(this))
				{
					yield return typeof(SDTVariableNode);
				}
			}
			// These four container and separator types are yielded in every case.
			yield return typeof(GroupNode);
			yield return typeof(ColumnsNode);
			yield return typeof(TabsNode);
			yield return typeof(LineSeparatorNode);
		}
		#region Actions
		/// <summary>
		/// Inside a FiltersNode no commands are offered. Otherwise each enumeration creates eight
		/// new command instances.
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
		#endregion

		public override int GetHelpPageId()
		{
			return 19990;
		}
	}
}
