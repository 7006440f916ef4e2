/*
 * Defines the designer node for one column of a web panel layout. Its size, alignment and
 * responsive-size properties live in the node's property bag and are read and written through
 * GetPropertyValue and SetPropertyValue. IsVisibleProperty shows either the
 * Height/Width/Align/VerticalAlign group or ResponsiveSizes, depending on whether the root
 * WebFormNode uses the ResponsiveBootstrap generator. GetWebForm emits cell markup around the
 * attributes section. GetAbstractWebForm registers the column's container table and emits
 * responsive attributes. The allowed child types and the offered commands depend on whether the
 * column sits inside a FiltersNode, an AttributesNode or an SDT.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Windows.Forms;
using System.ComponentModel;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Architecture.Common.Services;
using Jalnora.Common.Properties;
using Jalnora.Common.Properties.Categories;
using Jalnora.Core.EditorPackages;
using Jalnora.Udm.Framework;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Objects;

using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Services;

using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;

using SELDAZOMessages = LanviRa.Resources.Messages;
using SELDAZOIcons = LanviRa.Resources.Icons;

using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Commands;

using Jalnora.Common;
using Jalnora.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.ObjectDesigner.Dialogs;

using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.Genexus.Common.CustomTypes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// Represents a column node in the Web Panel Designer.
    /// </summary>
    #region Nested Node Definition

    [
      NodeDefinition(
        "Column",                               // Internal ID (required in every node)
        false,                                  // Cannot add by menu
        "LanviRa.Resources.Icons, Column", typeof(SELDAZOIcons),
        InternalNameVisible = true,
        InternalNameDescription="ControlName",
        CaptionProperties="InternalName"),
      ControlDef("ColumnContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.VisibleInEditionMode, "ColumnContainerTable_{InternalName}", true)
    ]
    #endregion
    public class ColumnNode : BaseDesignerNode, IWebFormGenerator, IGetCommands, IAbstractWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
    {
        public override string InternalCaption
        {
            // Falls back to the base caption when InternalName is null or empty, so an unnamed
            // column still gets a caption.
            get { return String.IsNullOrEmpty(this.InternalName) ? base.InternalCaption : this.InternalName;  }
        }

        /// <summary>
        /// Stored as free text and checked by MeasureValidResolver. It defaults to an empty string,
        /// and IsVisibleProperty hides it under the ResponsiveBootstrap generator.
        /// </summary>
        [
          NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver)),
          Category("Size"),
          DefaultValue(""),
          BaseDesignerNodeVisibleResolver("OnParentChange")
        ]
        public string Height
        {
            get { return this.GetPropertyValue<string>("Height"); }
            set { this.SetPropertyValue("Height", value); }
        }

        [
          NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver)),
          Category("Size"),
          DefaultValue(""),
          BaseDesignerNodeVisibleResolver("OnParentChange")
        ]
        public string Width
        {
            get { return this.GetPropertyValue<string>("Width"); }
            set { this.SetPropertyValue("Width", value); }
        }

        /// <summary>
        /// Has no static default. GetDefaultValue computes it when the default is asked for, and
        /// IsVisibleProperty shows it only under the ResponsiveBootstrap generator.
        /// </summary>
        [
          NodePropertyDefinition,
          BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode"),
          BaseDesignerNodeVisibleResolver("OnParentChange")
        ]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }
        
        [
           NodePropertyDefinition,
           BaseDesignerNodeVisibleResolver("OnParentChange")
        ]
        public Align_Enum Align
        {
            get { return GetPropertyValue<Align_Enum>("Align"); }
            set { SetPropertyValue("Align", value); }
        }

        [
          NodePropertyDefinition,
          BaseDesignerNodeVisibleResolver("OnParentChange")
        ]
        public VerticalAlign_Enum VerticalAlign
        {
            get { return GetPropertyValue<VerticalAlign_Enum>("VerticalAlign"); }
            set { SetPropertyValue("VerticalAlign", value); }
        }

        #region INodeIsVisibleProperty Members
        /// <summary>
        /// Every property carrying the visible-resolver attribute must have a case here, because
        /// unknown names throw instead of returning a value.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "Height":
                case "Width":                    
                case "Align":
                case "VerticalAlign":
                    // Assumes the root element is a WebFormNode. The four layout properties and
                    // ResponsiveSizes use opposite tests, so exactly one group is visible for any
                    // generator.
                    return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.ResponsiveBootstrap;
                case "ResponsiveSizes":
                    return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.ResponsiveBootstrap;
                default:
                    // The message is formatted with the requested property name and this node's
                    // Path, which identifies the missing case.
                    throw new WebPanelDesignerException(String.Format(SELDAZOMessages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
            }
		}
        #endregion

        #region INodeGetDefaultValue Members

        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            // Starts as null so that the final check reports false if no default was produced.
            value = null;
            switch (propertyName)
            {
                case "ResponsiveSizes":
                    // The helper computes the default from this node's position, and a null result
                    // is passed back to the caller as false.
                    value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    break;

                default:
                    // Only ResponsiveSizes has a computed default, so a request for any other name
                    // is treated as an error.
                    throw new WebPanelDesignerException(string.Format(SELDAZOMessages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
            }
            // True means the out value holds a usable default. False means the helper returned
            // null and the caller gets no default.
            return value != null;
        }
        #endregion

        #region IGetRowsCells Members
        public string[][] GetRowsCells()
        {
            // Delegates entirely to the shared helper, which works out the row and cell layout for
            // this node.
            return WebFormHelper.GetRowsCells(this);
        }
        #endregion
        #region IWebFormGenerator Members

        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder rv = new StringBuilder();

            // The enums are written by their names through ToString. Width and Height may be empty
            // strings, since that is their declared default.
            rv.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginCell(Align.ToString(), VerticalAlign.ToString(), Width, Height)); 

            // The builder is passed by ref so the helper appends the attribute markup between the
            // opening and closing cell. The order of these three steps keeps that content inside
            // the cell.
            WebFormHelper.GenerateAttributesInFormSection(this, ref rv, webFormPart);

            rv.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndCell()); 

            return rv.ToString();
        }

        #endregion

        #region IAbstractWebFormGenerator Members

        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder rv = new StringBuilder();

            // Resolves the control declared in the class attribute as "ColumnContainerTable". The
            // next line records that name in the root form's NonDeletableTables before the
            // responsive attributes are generated for that table.
            string tableName = (string)GetControlNameFromId("ColumnContainerTable");

            (this.FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(tableName);

            // Uses the table name resolved above together with the current ResponsiveSizes, and
            // appends the output to rv by reference.
            WebFormHelper.GenerateResponsiveAttributesInFormSection(tableName, ResponsiveSizes, this, ref rv, webFormPart);

            return rv.ToString();

        }

        #endregion

        /// <summary>
        /// The FiltersNode test comes first, so a column inside both a FiltersNode and an
        /// AttributesNode gets the filter list. Inside filters it yields 4 types plus the final 4,
        /// which makes 8. Elsewhere it yields 14 general types plus the final 4, which makes 18,
        /// and an SDT adds 1 more. Inside an AttributesNode, 4 more types come before the general
        /// list.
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

                // SDTVariableNode is offered only when the column lies within an SDT, and this
                // applies only on the non-filter path.
                if (CommonHelpers.IsInsideSDT(this))
                {
                    yield return typeof(SDTVariableNode);
                }
            }

            // These four container types are yielded on every path, so columns can always nest
            // groups, columns, tabs and separators.
            yield return typeof(GroupNode);
            yield return typeof(ColumnsNode);
            yield return typeof(TabsNode);
            yield return typeof(LineSeparatorNode);
        }

        /// <summary>
        /// Each enumeration creates new command instances. Outside filters there are eight
        /// commands, covering grids, attributes, an SDT and multiple selection.
        /// </summary>
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            if (this.IsInsideParentType<FiltersNode>())
            {
                // Ends the sequence at once, so a column inside a FiltersNode offers no commands.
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


        /// <SUMMARY>
        /// Return the help Id for this node
        /// </SUMMARY>
        public override int GetHelpPageId()
        {
            // Returns a constant, so every column node opens the same help page.
            return 19990;
        }


    }
}
