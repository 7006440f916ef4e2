/*
 * Defines a column node in a web panel designer tree, which stores alignment, size and
 * responsive-size settings in the node's property bag. The root WebFormNode's generator decides
 * which of those settings are shown. GetWebForm renders the column as a table cell that wraps its
 * attribute section. GetAbstractWebForm renders it as a responsive container and registers that
 * container on the root as non-deletable. The allowed child types and the offered commands depend
 * on whether the column sits under a FiltersNode, an AttributesNode, or an SDT.
 */
using System;
using System.ComponentModel;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using System.Collections.Generic;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Artech.Common.Properties;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// GetAbstractWebForm resolves the control id "ColumnContainerTable" declared here, and the
	/// generated control name embeds the node's InternalName.
	/// </summary>
	[ControlDef("ColumnContainerTable", ControlType_Enum.Grid, ControlVisibilityType_Enum.VisibleOnPanel, "ColumnContainerTable_{InternalName}", true)]
	[NodeDefinition("Column", false, "LanviRa.Resources.Icons, Column", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
	public class ColumnNode : BaseDesignerNode, IWebFormGenerator, IGetCommands, IAbstractWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
	{

		/// <summary>
		/// Shows the InternalName when one is set; a null or empty name falls back to the base
		/// caption.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				if (string.IsNullOrEmpty(InternalName))
				{
					return base.InternalCaption;
				}
				return this.InternalName;
			}
		}

		/// <summary>
		/// Shown only under the ProgressiveWeb generator (see IsVisibleProperty); its default comes
		/// from GetDefaultValue.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ResponsiveSizes ResponsiveSizes
		{
			get
			{
				return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes");
			}
			set
			{
				this.SetPropertyValue("ResponsiveSizes", value);
			}
		}

		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		public Align_Enum Align
		{
			get
			{
				return GetPropertyValue<Align_Enum>("Align");
			}
			set
			{
				this.SetPropertyValue("Align", value);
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
				this.SetPropertyValue("VerticalAlign", value);
			}
		}

		/// <summary>
		/// Free-text measure checked by MeasureValidResolver; Height and Width go unchanged to
		/// BeginCell in GetWebForm.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[Category("Size")]
		[DefaultValue("")]
		public string Height
		{
			get
			{
				return GetPropertyValue<string>("Height");
			}
			set
			{
				this.SetPropertyValue("Height", value);
			}
		}

		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[Category("Size")]
		[DefaultValue("")]
		public string Width
		{
			get
			{
				return GetPropertyValue<string>("Width");
			}
			set
			{
				this.SetPropertyValue("Width", value);
			}
		}



		/// <summary>
		/// Splits the properties into two exclusive groups keyed on the root form's generator. For
		/// example, under ProgressiveWeb, "Width" yields false and "ResponsiveSizes" yields true;
		/// under any other generator the results swap.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Width":
				case "Height":
				case "VerticalAlign":
				case "Align":
					return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.ProgressiveWeb;
				case "ResponsiveSizes":
					return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.ProgressiveWeb;
			}
			// Any property name not listed above throws, so a visibility resolver may only be
			// attached to these five properties.
			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
		}

		/// <summary>
		/// Only ResponsiveSizes has a computed default; the method returns true only when the
		/// helper produced a non-null value.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			if (propertyName == "ResponsiveSizes")
			{
				value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
			}
			else
			{
				// Any other property name is an error rather than a "no default" answer.
				throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
			}
			return value != null;
		}


		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}

		/// <summary>
		/// Cell markup is opened before and closed after the attribute content is appended to the
		/// same builder, so reordering these steps would break the nesting.
		/// </summary>
		public string GetWebForm(WebFormPart webFormPart)
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();

			// The enum member names, not their numeric values, are passed as the alignment
			// strings.
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginCell(Align.ToString(), VerticalAlign.ToString(), this.Width, this.Height));

			WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndCell());

			return sb.ToString();
		}

		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			// Looks up the name generated from the "ColumnContainerTable" ControlDef on this
			// class.
			string divId = (string)this.GetControlNameFromId("ColumnContainerTable");

			(this.FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(divId);

			// Registers the container on the shared root node, so every abstract render of a
			// column adds its id to the root's NonDeletableTables.
			WebFormHelper.GenerateResponsiveAttributesInFormSection(divId, this.ResponsiveSizes, this, ref sb, webFormPart);
			return sb.ToString();
		}

		/// <summary>
		/// Three cases apply: under FiltersNode, under AttributesNode (checked only when not under
		/// filters), or anywhere else. A column under both gets the filters list. The last four
		/// types are allowed in every case.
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
				// The attributes case adds field-level types on top of the general list below
				// rather than replacing it.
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
				// SDT variables are offered only when the column is inside an SDT.
				if (CommonHelpers.IsInsideSDT(this))
				{
					yield return typeof(SDTVariableNode);
				}
			}
			yield return typeof(GroupNode);
			yield return typeof(ColumnsNode);
			yield return typeof(TabsNode);
			yield return typeof(LineSeparatorNode);
		}

		/// <summary>
		/// Inside a filters section the sequence is empty, so no creation commands are offered
		/// there.
		/// </summary>
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			if (!this.IsInsideParentType<FiltersNode>())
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
		}
		
		public override int GetHelpPageId()
		{
			return 19990;
		}


		/// <summary>
		/// The member names reach the cell markup through ToString in GetWebForm; the numbers are
		/// not contiguous.
		/// </summary>
		public enum Align_Enum
		{
			[ResourceDescription("Custom")]
			Custom = 0,
			[ResourceDescription("EditPhoto_Left")]
			Left = 1,
			[ResourceDescription("EditPhoto_Center")]
			Center = 4,
			[ResourceDescription("EditPhoto_Right")]
			Right = 7,
			[ResourceDescription("EditPhoto_FillToRight")]
			Fill = 10,
			[ResourceDescription("EditPhoto_AlignToRight")]
			AlignToRight = 12,
			[ResourceDescription("EditPhoto_Leading")]
			Leading = 13,
			[ResourceDescription("EditPhoto_Trailing")]
			Trailing = 14,
		}

		/// <summary>
		/// As with Align_Enum, the member names are passed to BeginCell as the vertical alignment.
		/// </summary>
		public enum VerticalAlign_Enum
		{
			[ResourceDescription("PELRETECNode_VerticalAlign_Enum_Default")]
			Default = 0,
			[ResourceDescription("PELRETECNode_VerticalAlign_Enum_Top")]
			Top = 3,
			[ResourceDescription("PELRETECNode_VerticalAlign_Enum_Middle")]
			Middle = 6,
			[ResourceDescription("PELRETECNode_VerticalAlign_Enum_Bottom")]
			Bottom = 9
		}


	}
}
