/*
 * Represents a tab page in a panel designer and turns it into layout XML. The node holds a title,
 * a selected and an unselected image, and responsive sizes. It supplies defaults for the title and
 * the sizes, and offers commands that add grids or attributes. GetLayout finds a TabPage item in
 * the layout template and clones it. It then stamps the clone with fresh ids, control names and
 * this node's properties, and fills the clone's first child table with content built for the
 * requested layout size.
 */
namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
   using System;
   using System.Collections.Generic;
   using System.Text.RegularExpressions;
   using System.Xml;
   using Jalnora.Architecture.Common.Objects;
   using Jalnora.Common.Helpers.Reflection;
   using Jalnora.Common.Helpers.Structure;
   using Jalnora.Common.Properties;
   using Jalnora.Genexus.Common.Forms.MasterPages;
   using Jalnora.Genexus.Common.Objects;
   using Jalnora.Genexus.Common.Parts.UIControls;
   using Jalnora.SELDAZO.Common.Parts.Relations;
   using Jalnora.SELDAZO.ObjectDesigner.Commands;
   using Jalnora.SELDAZO.ObjectDesigner.Compatibilities;
   using Jalnora.SELDAZO.ObjectDesigner.Generator;
   using Jalnora.SELDAZO.ObjectDesigner.Generator.BindingHelpers;
   using Jalnora.SELDAZO.ObjectDesigner.Generator.BindingHelpers.BindingBehaviors;
   using Jalnora.SELDAZO.ObjectDesigner.Generator.BindingHelpers.BindingProperties;
   using Jalnora.SELDAZO.ObjectDesigner.Interop;
   using Jalnora.SELDAZO.ObjectDesigner.Nodes;
   using Jalnora.SELDAZO.ObjectDesigner.UDM;
   using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
   using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
   using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
   using Jalnora.Udm.Framework;
   using LanviRa.Resources;

   /// <summary>
   /// The ids "Tab" and "TabInnerTable" are the ones GetLayout passes to GetControlNameFromId for
   /// the outer tab item and its inner table.
   /// </summary>
   [ControlDef("Tab", ControlType_Enum.Table, ControlVisibilityType_Enum.Both, "Tab_{InternalName}", false)]
   [ControlDef("TabInnerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Both, "TabInnerTable_{InternalName}", false)]
   [NodeDefinition("Tab", false, "LanviRa.Resources.Icons, Tab", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName:Title")]
   public class TabNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IGetCommands
   {
      public override string InternalCaption
      {
         // The caption falls back in order: a non-empty Title, then a non-empty InternalName, then
         // the base caption.
         get { return (string.IsNullOrEmpty(this.Title) ? (string.IsNullOrEmpty(this.InternalName) ? base.InternalCaption : this.InternalName) : this.Title); }
      }

      [NodePropertyDefinition()]
      [BaseDesignerNodeDefaultValueResolver("InternalName")]
      public string Title
      {
         get { return GetPropertyValue<string>("Title"); }
         set { this.SetPropertyValue("Title", value); }
      }

      [KBObjectReferenceSettings(typeof(Image))]
      [NodePropertyDefinition()]
      public KBObjectReference Image
      {
         get { return GetPropertyValue<KBObjectReference>("Image"); }
         set { this.SetPropertyValue("Image", value); }
      }

      [NodePropertyDefinition()]
      [KBObjectReferenceSettings(typeof(Image))]
      public KBObjectReference UnselectedImage
      {
         get { return GetPropertyValue<KBObjectReference>("UnselectedImage"); }
         set { this.SetPropertyValue("UnselectedImage", value); }
      }

      [NodePropertyDefinition]
      [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
      [BaseDesignerNodeVisibleResolver("OnParentChange")]
      public Genexus.Common.CustomTypes.ResponsiveSizes ResponsiveSizes
      {
         get { return GetPropertyValue<Genexus.Common.CustomTypes.ResponsiveSizes>("ResponsiveSizes"); }
         set { this.SetPropertyValue("ResponsiveSizes", value); }
      }

      #region INodeGetDefaultValue Members

      public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
      {
         value = null;
         if (propertyName == "Title")
         {
            // Inserts a space wherever a lowercase letter is followed by an uppercase one, so
            // "OrderDetails" becomes "Order Details". Runs of capitals are not split, so
            // "myHTMLTab" becomes "my HTMLTab".
            value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
         }
         else if (propertyName == "ResponsiveSizes")
         {
            value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
         }
         // Returns true only when a default was produced. Any other property name leaves value
         // null and returns false.
         return value != null;
      }

      #endregion

      #region INodeIsVisibleProperty Members

      public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
      {
         // Every property is visible, whatever the name or the bag.
         return true;
      }

      #endregion

      #region IGetCommands Members

      /// <summary>
      /// Lazy iterator: each enumeration creates six new command instances, three for grids and
      /// then three for attributes.
      /// </summary>
      public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
      {
         yield return new CommandAddGridFromTransaction();
         yield return new CommandAddGridFromDataProvider();
         yield return new CommandAddGridFromSDT();

         yield return new CommandAddAttributesFromTransaction();
         yield return new CommandAddAttributesFromSDT();
         yield return new CommandAddAttributesFromDataProvider();
      }

      #endregion


      #region ProcessLayout
      public string GetLayout(LayoutSize s, XmlNode layoutRoot)
      {
         // The "//" path searches the whole document that holds layoutRoot, not only its subtree,
         // and takes the first TabPage item in document order.
         XmlNode tabPageNode = layoutRoot.SelectSingleNode("//item[@itemControlName=\"TabPage\"]");
         if (tabPageNode != null)
         {
            // The template is cloned so it stays unchanged and can be reused for other tabs. The
            // new Guid ids keep each generated tab distinct from the template and from its
            // siblings.
            XmlNode tabPageContentItemNode = tabPageNode.Clone();
            SDLayoutHelper.SetProperty(tabPageContentItemNode, "id", Guid.NewGuid());
            SDLayoutHelper.SetProperty(tabPageContentItemNode, "itemControlName", this.GetControlNameFromId("Tab"));

            SDLayoutHelper.SetProperty(tabPageContentItemNode, "caption", this.Title);
            SDLayoutHelper.SetProperty(tabPageContentItemNode, "enabled", true);
            SDLayoutHelper.SetProperty(tabPageContentItemNode, "visible", true);
            SDLayoutHelper.SetProperty(tabPageContentItemNode, "image", this.Image);
            SDLayoutHelper.SetProperty(tabPageContentItemNode, "unselectedImage", this.UnselectedImage);

            // The inner table is taken to be the clone's first child node. If the clone has no
            // children, the layout is rejected.
            XmlNode tableNode = tabPageContentItemNode.FirstChild;
            if (tableNode == null)
            {
               throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainTabPageControlTables);
            }

            SDLayoutHelper.SetProperty(tableNode,
               "controlName", this.GetControlNameFromId("TabInnerTable"));
            // The inner table also gets a fresh id, so two tabs built from the same template do
            // not share table ids.
            SDLayoutHelper.SetProperty(tableNode, "id", Guid.NewGuid());

            // Replaces whatever the template table contained with content generated from
            // ResponsiveSizes for size s. The returned string is the whole modified clone.
            tableNode.InnerXml = SDLayoutHelper.GetTableContentForLayoutSizeForNoSkipSection(this.ResponsiveSizes, s, layoutRoot, this, null);
            return tabPageContentItemNode.OuterXml;
         }
         else
         {
            // A layout template without any TabPage item cannot produce a tab, so this throws
            // instead of returning empty XML.
            throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainTabPageControls);

         }
      }

      #endregion

      #region Help

      /// <summary>
      /// A fixed help page id for this node type.
      /// </summary>
      public override int GetHelpPageId()
      {
         return 19978;
      }

      #endregion

   }
}
