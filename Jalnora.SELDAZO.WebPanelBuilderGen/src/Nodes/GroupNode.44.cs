/*
 * Represents a titled group in the web panel designer that holds other nodes and renders them
 * inside one group frame. Caption, Theme and ResponsiveSizes live in the base node's property bag,
 * and the resolver methods here supply their defaults and visibility. GetWebForm wraps the
 * section's attributes in a begin/end group pair. GetAbstractWebForm does the same through
 * WebLayoutHelper, using control names looked up by the ids "GroupControl" and
 * "GroupMainTabResponsiveTable". The child types and commands offered depend on whether the group
 * sits inside a FiltersNode or an AttributesNode.
 */
using Artech.Architecture.Common.Collections;
using Artech.Common.Collections;
using Artech.Common.Diagnostics.Contracts;
using Artech.Common.Framework.Commands;
using Artech.Core.UI.Commands;
using Artech.Core.UI.Converter;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.UI;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using System;
using System.Collections;
using System.Collections.Generic;
using LanviRa.Resources;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
   /// <summary>
   /// These two ControlDef ids are the same strings GetAbstractWebForm passes to
   /// GetControlNameFromId, and their name templates embed the node's InternalName placeholder.
   /// </summary>
   [ControlDef("GroupMainTabResponsiveTable", ControlType_Enum.Web, ControlVisibilityType_Enum.Dependent, "MainGroupResponsiveTable_{InternalName}", generateFocus:true)]
   [ControlDef("GroupControl", ControlType_Enum.Web, ControlVisibilityType_Enum.Dependent, "{InternalName}", generateFocus:true)]
   [NodeDefinition("Group", false, "LanviRa.Resources.Icons, Group", typeof(Icons),
      InternalNameDescription = "ControlName",
      InternalNameVisible = true,
      CaptionProperties = "Caption")]
   public class GroupNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IGetCommands, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
   {
      #region NodeProperties

      /// <summary>
      /// The default for Caption is produced in GetDefaultValue from the InternalName value in the
      /// property bag, not stored separately.
      /// </summary>
      [NodePropertyDefinition]
      [Description("Title")]
      [BaseDesignerNodeDefaultValueResolver(nameof(InternalName))]
      public string Caption
      {
         get { return GetPropertyValue<string>(); }
         set { SetPropertyValue(value); }
      }

      [NodePropertyDefinition]
      [DefaultValue("Group_Tabular")]
      [Description("Class")]
      [Category("Appearance")]
      [BaseClassType(BaseClassTypesEnum.Group)]
      public ClassType Theme
      {
         // Read through GetClassType rather than GetPropertyValue, and the value may be null,
         // which both form generators check before calling ToString.
         get { return GetClassType(this, "Theme"); }
         set { SetPropertyValue(value); }
      }

      /// <summary>
      /// Its default comes from GetDefaultValue and its visibility from IsVisibleProperty, both
      /// keyed by this property's name.
      /// </summary>
      [NodePropertyDefinition]
      [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
      [BaseDesignerNodeVisibleResolver("OnParentChange")]
      public ResponsiveSizes ResponsiveSizes
      {
         get { return GetPropertyValue<ResponsiveSizes>(); }
         set { SetPropertyValue(value); }
      }
      #endregion
      #region Resolvers

      /// <summary>
      /// Answers only for ResponsiveSizes, which is shown only when the root WebFormNode uses the
      /// Responsive generator; any other property name throws a WebPanelDesignerException that
      /// names the property and this node's path.
      /// </summary>
      public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
      {
         if (propertyName == nameof(ResponsiveSizes))
         {
            return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive;
         }
         else
         {
            throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
         }
      }

      /// <summary>
      /// Returns true only when a default was computed; value starts as null so the out parameter
      /// is set on every path that returns.
      /// </summary>
      public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
      {
         value = null;

         if (propertyName == nameof(ResponsiveSizes))
         {
            value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
         }
         else if (propertyName == nameof(Caption))
         {
            // Inserts a space wherever a lowercase letter is directly followed by an uppercase
            // one, so "CustomerName" becomes "Customer Name", while "ABCTotal" stays unchanged
            // because no lowercase letter precedes an uppercase one.
            value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), @"([a-z])([A-Z])", "$1 $2");
         }
         else
         {
            throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
         }

         // If the responsive sizes helper returns null, the caller is told there is no default.
         return value != null;
      }

      public string[][] GetRowsCells()
      {
         return WebFormHelper.GetRowsCells(this);
      }

   #endregion

   #region Overrides

      /// <summary>
      /// Falls back to the base caption when Caption is null or empty, so the designer never shows
      /// a blank label for a group.
      /// </summary>
      public override string InternalCaption {
         get
         {
            if (string.IsNullOrEmpty(this.Caption))
            {
               return base.InternalCaption;
            }
            return this.Caption;
         }
      }

      public string GetWebForm(WebFormPart webFormPart)
      {
         StringBuilder builder = new StringBuilder();

         // A null Theme becomes an empty class string instead of failing on ToString.
         builder.Append(WebForm.BeginGroup(this.InternalName, (this.Theme != null) ? this.Theme.ToString() : string.Empty, this.Caption));
         // The attributes are appended between BeginGroup and EndGroup so the generated controls
         // nest inside the group.
         WebFormHelper.GenerateAttributesInFormSection(this, ref builder, webFormPart);
         builder.Append(WebForm.EndGroup());

         return builder.ToString();
      }

      public string GetAbstractWebForm(WebFormPart webFormPart)
      {
         StringBuilder builder = new StringBuilder();

         builder.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginGroup(this.GetControlNameFromId("GroupControl"), (this.Theme != null) ? this.Theme.ToString() : string.Empty, this.Caption));
         // The responsive table gets its own control name and this node's ResponsiveSizes, and it
         // is written inside the group control opened above.
         WebFormHelper.GenerateResponsiveAttributesInFormSection(this.GetControlNameFromId("GroupMainTabResponsiveTable"), this.ResponsiveSizes, this, ref builder, webFormPart);
         builder.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndGroup());

         return builder.ToString();
      }

      /// <summary>
      /// Inside a FiltersNode only four leaf types are offered; inside an AttributesNode five leaf
      /// types come first and are followed by the general container list; every case ends with the
      /// four layout types, so groups can always nest.
      /// </summary>
      protected override IEnumerable<System.Type> GetSupportChildsTypes()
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
               yield return typeof(TextBlockNode);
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

            // SDTVariableNode is offered only when this group is inside an SDT.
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
      /// Groups inside an AttributesNode or a FiltersNode offer no commands; otherwise the eight
      /// commands below are yielded in this fixed order.
      /// </summary>
      public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
      {
         if (this.IsInsideParentType<AttributesNode>() || this.IsInsideParentType<FiltersNode>())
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
      /// Gets the id identifying the page to show when help is invoked
      /// for this node.
      /// </summary>
      public override int GetHelpPageId()
      {
         return 19922;
      }
   #endregion
   }
}
