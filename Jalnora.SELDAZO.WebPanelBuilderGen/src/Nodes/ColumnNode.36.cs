/*
 * Represents one column cell of a web panel layout in the designer, with alignment, size and
 * responsive-size properties. Which of those properties are visible depends on the root web form's
 * generator setting. GetWebForm wraps the column's attribute markup in a cell built from its
 * alignment and size. GetAbstractWebForm emits responsive attributes under the name of the
 * ColumnContainerTable control and registers that name as a non-deletable table on the root form
 * node. The allowed child types and the offered commands narrow when the column sits under a
 * FiltersNode or an AttributesNode.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.Patterns;
using Artech.Genexus.Common.Resolvers;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Interop.Definition;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Generator;
using Artech.Common.Properties;
using Artech.Common.Helpers;
using Artech.Architecture.Common.Helpers;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.Common.Types;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
#pragma warning disable 0612 
    [ControlDef("ColumnContainerTable", ControlType_Enum.Container, ControlVisibilityType_Enum.VisibleInDesignTime, "ColumnContainerTable_{InternalName}", true)]
    [NodeDefinition("Column", false,
 						"LanviRa.Resources.Icons, Column",
 						typeof (LanviRa.Resources.Icons),
 						InternalNameVisible=true,
 						InternalNameDescription="ControlName",
 						CaptionProperties="InternalName")]
    public class ColumnNode : BaseDesignerNode, IWebFormGenerator, IGetCommands, IAbstractWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
    {
#pragma warning restore 0612 
        /// <summary>
        /// Falls back to the base caption when InternalName is null or empty, so an unnamed column
        /// still shows a caption.
        /// </summary>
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

        /// <summary>
        /// IsVisibleProperty shows this property only when the root form's generator is Responsive,
        /// and GetDefaultValue supplies its default.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public Jalnora.Genexus.Common.CustomTypes.ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<Jalnora.Genexus.Common.CustomTypes.ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }

        /// <summary>
        /// Hidden by IsVisibleProperty when the root form's generator is Responsive, like
        /// VerticalAlign, Height and Width.
        /// </summary>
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
        /// Kept as a string checked by MeasureValidResolver rather than a number, and it defaults
        /// to the empty string.
        /// </summary>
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

        /// <summary>
        /// Splits the properties into two groups that exclude each other. Align, VerticalAlign,
        /// Height and Width show only for non-Responsive generators, and ResponsiveSizes shows only
        /// for Responsive. For example, with the Responsive generator, Width returns false and
        /// ResponsiveSizes returns true.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "Align":
                case "VerticalAlign":
                case "Height":
                case "Width":
                    return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Responsive;
                case "ResponsiveSizes":
                    return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive;
                default:
                    // Any property name not listed throws, so a new property marked with the
                    // OnParentChange resolver needs a case added here.
                    throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
            }
        }

        /// <summary>
        /// Returns true only when the helper produced a non-null default. Otherwise the out value
        /// stays null and the result is false.
        /// </summary>
        public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
        {
            value = null;
            switch (propertyName)
            {
                case "ResponsiveSizes":
                    value = this.GetDefaultResponsiveSizesValueForAttributesSection();
                    return value != null;
                default:
                    // Every property other than ResponsiveSizes throws, so a new property using a
                    // default resolver must be handled here.
                    throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
            }
        }

        /// <summary>
        /// Delegates entirely to WebFormHelper, passing this node.
        /// </summary>
        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }


		/// <summary>
		/// The order matters: BeginCell opens the cell, the attributes are written inside it, and
		/// EndCell closes it. Align and VerticalAlign are passed as their enum member names,
		/// obtained through Enum.GetName.
		/// </summary>
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginCell(((Enum.GetName(typeof(Align_Enum), Align))), ((Enum.GetName(typeof(VerticalAlign_Enum), VerticalAlign))), Width, Height));
			WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndCell());

			return sb.ToString();
		}


        /// <summary>
        /// Has a side effect on the root form node: each call adds the resolved control name to its
        /// NonDeletableTables collection.
        /// </summary>
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();

            // The id passed here matches the first argument of the ControlDef attribute on this
            // class.
            string controlName = (string)GetControlNameFromId("ColumnContainerTable");
            (FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(controlName);

			WebFormHelper.GenerateResponsiveAttributesInFormSection(controlName, ResponsiveSizes, this, ref sb, webFormPart);
			return sb.ToString();
        }

        /// <summary>
        /// Under a FiltersNode, only variables, actions, combos and text blocks are allowed, plus
        /// the four container types yielded at the end. Elsewhere, a column inside an
        /// AttributesNode first adds variable, attribute, action and combo children. It then allows
        /// the general content types, and SDTVariableNode only when CommonHelpers reports the node
        /// is inside an SDT.
        /// </summary>
        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            if (IsInsideParentType<FiltersNode>())
            {
                yield return typeof (VariableNode);
                yield return typeof (ActionNode);
                yield return typeof (ComboNode);
                yield return typeof (TextBlockNode);
            }
            else
            {
                if (IsInsideParentType<AttributesNode>())
                {
                    yield return typeof(VariableNode);
                    yield return typeof(AttributeNode);
                    yield return typeof(ActionNode);
                    yield return typeof (ComboNode);
                }
                yield return typeof(ActionsNode);
                yield return typeof(AttributesNode);
                yield return typeof(WebComponentNode);
                yield return typeof(EmbeddedPageNode);
                yield return typeof (ImageNode);
                yield return typeof (TextBlockNode);
                yield return typeof(GridNode);
                yield return typeof(LayoutGridNode);
                yield return typeof(LayoutContentNode);
                yield return typeof (FreeStyleGridNode);
                yield return typeof (MultipleSelectionNode);
                yield return typeof(UserRegionNode);
                yield return typeof(QueryViewerNode);
                yield return typeof (WizardMainNode);
                if (CommonHelpers.IsInsideSDT(this))
                {
                    yield return typeof(SDTVariableNode);
                }
            }
            // These four container types are yielded on every path, including under a FiltersNode.
            yield return typeof(GroupNode);
            yield return typeof(ColumnsNode);
            yield return typeof(TabsNode);
            yield return typeof(LineSeparatorNode);
        }

        /// <summary>
        /// Yields nothing when the column is inside a FiltersNode. Otherwise it offers eight
        /// commands for adding grids, attributes, an SDT and a multiple selection.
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
    }

    /// <summary>
    /// Returns a fixed help page id for this node type.
    /// </summary>
    public override int GetHelpPageId()
    {
      return 19990;
    }
	}
}
