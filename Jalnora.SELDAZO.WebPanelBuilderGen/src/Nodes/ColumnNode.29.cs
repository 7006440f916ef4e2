/*
 * Represents a column in a web panel designer layout and switches its behaviour on the root web
 * form's generator. Under the Responsive generator only ResponsiveSizes is shown and
 * GetAbstractWebForm emits a responsive table. Otherwise Align, VerticalAlign, Height and Width
 * are shown and GetWebForm emits a cell. The allowed child types and commands depend on whether
 * the column sits inside a FiltersNode or an AttributesNode.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using Artech.Common.Properties;
using Artech.Common.Helpers;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ColumnContainerTable control defined here is what GetAbstractWebForm resolves by id,
	/// with a name built from the node's InternalName.
	/// </summary>
	[NodeDefinition("Column", false, "LanviRa.Resources.Icons, Column", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
	[ControlDef("ColumnContainerTable", ControlType_Enum.All, ControlVisibilityType_Enum.OnlyTheme, "ColumnContainerTable_{InternalName}", true)]
	public class ColumnNode : BaseDesignerNode,
		IWebFormGenerator, IGetCommands, IAbstractWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
	{
		public override string InternalCaption
		{
			get
			{
				// Falls back to the base caption when the node has no internal name.
				if (string.IsNullOrEmpty(InternalName))
					return base.InternalCaption;
				else
					return InternalName;
			}
		}
		/// <summary>
		/// Visibility is recomputed through IsVisibleProperty when the parent changes, and the
		/// default comes from GetDefaultValue when nodes are added or removed.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[NodePropertyDefinition]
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

		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[DefaultValue("")]
		[Category("Size")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string Height
		{
			get { return GetPropertyValue<string>("Height"); }
			set { SetPropertyValue("Height", value); }
		}

		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[DefaultValue("")]
		[Category("Size")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string Width
		{
			get { return GetPropertyValue<string>("Width"); }
			set { SetPropertyValue("Width", value); }
		}

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// The four classic layout properties are shown only when the root web form does not
			// use the Responsive generator.
			if (propertyName == "Align" ||
				propertyName == "VerticalAlign" ||
				propertyName == "Height" ||
				propertyName == "Width")
			{
				return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Responsive;
			}
			else if (propertyName == "ResponsiveSizes")
			{
				// ResponsiveSizes is the reverse case and is shown only under the Responsive
				// generator.
				return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive;
			}

			// Any other property name throws, so a new property given a visible resolver must also
			// be handled here.
			throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
		}
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			// Inside a filters section only these four leaf types are allowed, plus the container
			// types yielded at the end.
			if (this.IsInsideParentType<FiltersNode>())
			{
				yield return typeof(VariableNode);
				yield return typeof(ActionNode);
				yield return typeof(ComboNode);
				yield return typeof(TextBlockNode);
			}
			else
			{
				// Inside an attributes section, field-level types are offered before the general
				// content types.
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
				// SDT variables are allowed only when the column is nested in an SDT context.
				if (CommonHelpers.IsInsideSDT(this))
				{
					yield return typeof(SDTVariableNode);
				}
			}
			// These four container types are offered in every context, including filters.
			yield return typeof(GroupNode);
			yield return typeof(ColumnsNode);
			yield return typeof(TabsNode);
			yield return typeof(LineSeparatorNode);
		}
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			// A column inside a filters section offers no commands.
			if (this.IsInsideParentType<FiltersNode>())
				yield break;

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

		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// The out value is cleared first, so a false return leaves it null.
			value = null;
			if (propertyName == "ResponsiveSizes")
			{
				value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
				// Reports that no default exists when the helper finds no responsive sizes for
				// this attributes section.
				return value != null;
			}
			// Only ResponsiveSizes has a default resolver, and any other name throws.
			throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
		}

		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}

		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder builder = new StringBuilder();
			// Enum.GetName passes the alignment member names as strings, while Width and Height
			// are passed as raw measure text, which is empty by default.
			builder.Append(WebFormHelper.BeginCell(Enum.GetName(typeof(Align_Enum), Align), Enum.GetName(typeof(VerticalAlign_Enum), VerticalAlign), Width, Height));
			// The child content is written between BeginCell and EndCell, so this order keeps the
			// contents inside the cell markup.
			WebFormHelper.GenerateAttributesInFormSection(this, ref builder, webFormPart);
			builder.Append(WebFormHelper.EndCell());

			return builder.ToString();
		}

		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder builder = new StringBuilder();
			// Resolves the per-node container table name from the ColumnContainerTable control
			// definition.
			string tableName = (string)GetControlNameFromId("ColumnContainerTable");
			(FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(tableName);
			// The table is registered as non-deletable on the root node before the responsive
			// markup is generated for it.
			WebFormHelper.GenerateResponsiveAttributesInFormSection(tableName, ResponsiveSizes, this, ref builder, webFormPart);
			return builder.ToString();
		}
	}
}
