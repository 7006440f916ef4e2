/*
 * Defines a layout column node for the web form designer. Its settings are held in a property bag
 * and read and written through GetPropertyValue and SetPropertyValue. The root WebFormNode's
 * generator mode decides which settings are visible. In one mode the column is written as a table
 * cell sized by Align, VerticalAlign, Width and Height. In the other, its ResponsiveSizes are
 * applied to a named container table, which is then marked as non-deletable on the root. The child
 * types and commands it offers depend on whether it sits under a FiltersNode or an AttributesNode.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Tools.Editors;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.MultiFactory;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Resolver;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Resolvers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("Column",
				
				false, 
				"LanviRa.Resources.Icons, Column", typeof(LanviRa.Resources.Icons),
				InternalNameVisible = true,
				InternalNameDescription = "ControlName",
				CaptionProperties = "InternalName")]
	[ControlDef("ColumnContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.WhenNotEmpty, "ColumnContainerTable_{InternalName}", true)]	
	public partial class ColumnNode : BaseDesignerNode, IWebFormGenerator, IGetCommands, IAbstractWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
	{
		/// <summary>
		/// Falls back to the base caption when InternalName is null or empty, so an unnamed column
		/// still shows some caption.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				return !string.IsNullOrEmpty(InternalName) ? InternalName : base.InternalCaption;
			}
		}

		/// <summary>
		/// Visibility is answered by IsVisibleProperty and the default by GetDefaultValue below;
		/// both throw for names they don't handle, so any new property with these attributes needs
		/// a branch there.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[NodePropertyDefinition()]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public Align_Enum Align
		{
			get { return GetPropertyValue<Align_Enum>("Align"); }
			set { SetPropertyValue("Align", value); }
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public VerticalAlign_Enum VerticalAlign
		{
			get { return GetPropertyValue<VerticalAlign_Enum>("VerticalAlign"); }
			set { SetPropertyValue("VerticalAlign", value); }
		}

		/// <summary>
		/// Empty by default and checked by MeasureValidResolver; the string is passed to BeginCell
		/// without changes.
		/// </summary>
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue("")]
		[Category("Size")]		
		public string Height
		{
			get { return GetPropertyValue<string>("Height"); }
			set { SetPropertyValue("Height", value); }
		}

		[NodePropertyDefinition(ValidResolverType=typeof(MeasureValidResolver))]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue("")]		
		[Category("Size")]
		public string Width
		{
			get { return GetPropertyValue<string>("Width"); }
			set { SetPropertyValue("Width", value); }
		}


        /// <summary>
        /// Only one group is visible at a time. ResponsiveSizes shows only when the root generator
        /// is HTMLElements, and Align, VerticalAlign, Height and Width show only when it is not.
        /// The root element must be a WebFormNode for either check to work.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "ResponsiveSizes")
            {
                return (((FormDesignerPart.RootElement) as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.HTMLElements);
            }
            if (propertyName == "Align" ||
                propertyName == "VerticalAlign" ||
                propertyName == "Height" ||
                propertyName == "Width")
            {
                return ((FormDesignerPart.RootElement) as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.HTMLElements;
            }
            // Any other property name reaching here is treated as a designer error, not as hidden.
            throw new WebPanelDesignerException(
                string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));

        }

        /// <summary>
        /// Only ResponsiveSizes has a computed default. When the helper returns null, the method
        /// returns false and leaves value null.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;
            if (propertyName == "ResponsiveSizes")
            {
                value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                return (value != null);
            }
            throw new WebPanelDesignerException(
                string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
        }

        public string[][] GetRowsCells()
        {
			return WebFormHelper.GetRowsCells(this);
        }


        /// <summary>
        /// The order of the three appends matters: open the cell using the alignment and size
        /// values, write the attribute section into the same builder, then close the cell, so the
        /// generated content nests inside the cell.
        /// </summary>
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            // Enum.GetName turns the enum values into their member names; for a value that matches
            // no member it returns null.
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginCell(
                Enum.GetName(typeof(Align_Enum), Align),
                Enum.GetName(typeof(VerticalAlign_Enum), VerticalAlign),
                Width,
                Height));
            WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndCell());
            return sb.ToString();
        }

        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder stringBuilder = new StringBuilder();
            // Looks up the control name registered for the ColumnContainerTable id in the
            // ControlDef attribute on this class.
            string containerName = (string)GetControlNameFromId("ColumnContainerTable");
            (((FormDesignerPart.RootElement) as WebFormNode)).NonDeletableTables.Add(containerName);
            WebFormHelper.GenerateResponsiveAttributesInFormSection(containerName, ResponsiveSizes, this, ref stringBuilder, webFormPart);
            return stringBuilder.ToString();
        }

		/// <summary>
		/// Under a FiltersNode, only four input types plus the four layout types at the end are
		/// allowed. Otherwise, an AttributesNode ancestor adds four field types first, then the
		/// general content types follow, and SDTVariableNode is added only inside an SDT. The last
		/// four layout types are offered in every case.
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
		/// Offers no commands inside a FiltersNode; otherwise it offers these eight grid,
		/// attribute, SDT and multiple-selection commands, always in this order.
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

        /// <summary>
        /// Returns a fixed help page id.
        /// </summary>
        public override int GetHelpPageId()
		{
			return 19990;
		}
	}
}
