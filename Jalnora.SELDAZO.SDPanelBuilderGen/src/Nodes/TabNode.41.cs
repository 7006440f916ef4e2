/*
 * Describes a tab page in a panel designer. Its title, selected and unselected images and
 * responsive sizes are stored as node properties. The title defaults to the internal name split at
 * camel-case boundaries, and the sizes default to a layout-helper value. The node offers commands
 * that add grids or attribute sets from transactions, data providers or SDTs. GetLayout clones the
 * TabPage template item found in the layout XML, stamps fresh ids, control names and property
 * values on it and its first child table, then fills that table with content for the requested
 * layout size.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework;
using Artech.Common;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.UI;
using Jalnora.SELDAZO.SDPanelBuilderGen.UI;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Links;
using Artech.Udm.Framework.References;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Xml;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("Tab", false, typeof(Icons), "Tab", InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName:Title")]
	[ControlDef("TabInnerTable", ControlType_Enum.GxUserControl, ControlVisibilityType_Enum.SDTable, "TabInnerTable_{InternalName}", false)]
	[ControlDef("Tab", ControlType_Enum.GxUserControl, ControlVisibilityType_Enum.SDTable, "Tab_{InternalName}", false)]
    public class TabNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IGetCommands
    {
        #region BaseDesignerNode Members

        public override string InternalCaption
        {
            get
            {
                // Caption falls back in order Title, InternalName, base caption; e.g. an empty
                // Title with InternalName "Main" shows "Main".
                if (String.IsNullOrEmpty(this.Title))
                {
                    if (String.IsNullOrEmpty(this.InternalName))
                        return base.InternalCaption;
                    return this.InternalName;
                }
                return this.Title;
            }
        }

        #endregion

        #region Properties

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver(NodeDefaultValueResolver.OnInternalNameChangedFilling, "InternalName")]		
		public string Title
		{
			get { return GetPropertyValue<string>("Title"); }
			set { SetPropertyValue("Title", value); }
		}

		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Image))]
		public KBObjectReference Image
		{
			get { return GetPropertyValue<KBObjectReference>("Image"); }
			set { SetPropertyValue("Image", value); }
		}

		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Image))]
		public KBObjectReference UnselectedImage
		{
			get { return GetPropertyValue<KBObjectReference>("UnselectedImage"); }
			set { SetPropertyValue("UnselectedImage", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver(NodeDefaultValueResolver.OnAddOrRemoveNode, null)]
		[BaseDesignerNodeVisibleResolver(NodeVisibleResolver.OnParentChange)]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}
		#endregion

		#region INodeGetDefaultValue Members

		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "Title":
					// Inserts a space only between a lowercase letter and the uppercase letter
					// after it, so "CustomerInfo" becomes "Customer Info" while "ABCTab" stays
					// unchanged; a null InternalName makes Regex.Replace throw
					// ArgumentNullException.
					value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					break;
				case "ResponsiveSizes":
					value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					break;
				default:
					value = null;
					break;
			}
			// Reports true only when a value was produced, so unlisted properties return false
			// with a null value.
			return value != null;
		}
		#endregion

		#region INodeIsVisibleProperty Members

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Every property is reported visible, whatever its name.
			return true; 
		}

		#endregion

		#region IGetCommands Members

		/// <summary>
		/// Iterator method: each enumeration creates new command instances, lazily and in this
		/// order.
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


		#region ISDLayoutGenerator Members

		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// An XPath starting with "//" searches the whole document that owns layoutRoot, not
			// only its descendants, and takes the first TabPage item found.
			XmlNode layoutNode = layoutRoot.SelectSingleNode(@"//item[@itemControlName=""TabPage""]");
			if (layoutNode == null)
				throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainTabPageControls);

			// Cloning leaves the template in layoutRoot untouched, so repeated calls each start
			// from the same source and get their own new Guid ids.
			layoutNode = layoutNode.Clone();
			SDLayoutHelper.SetProperty(layoutNode, "id", Guid.NewGuid());
			SDLayoutHelper.SetProperty(layoutNode, "itemControlName", this.GetControlNameFromId("Tab"));
			SDLayoutHelper.SetProperty(layoutNode, "caption", this.Title);
			SDLayoutHelper.SetProperty(layoutNode, "enabled", true);
			SDLayoutHelper.SetProperty(layoutNode, "visible", true);
			SDLayoutHelper.SetProperty(layoutNode, "image", this.Image); 
			SDLayoutHelper.SetProperty(layoutNode, "unselectedImage", this.UnselectedImage);

			// The cloned item's first child is treated as the tab's inner table; without one, no
			// content can be placed and an exception is thrown.
			XmlNode tableNode = layoutNode.FirstChild;
			if (tableNode == null)
				throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainTabPageControlTables);

			SDLayoutHelper.SetProperty(tableNode, "controlName", this.GetControlNameFromId("TabInnerTable"));
			SDLayoutHelper.SetProperty(tableNode, "id", Guid.NewGuid());
			// Replaces whatever the template table held with the rows computed from this node's
			// ResponsiveSizes for size s.
			tableNode.InnerXml = SDLayoutHelper.GetTableContentForLayoutSizeForNoSkipSection(this.ResponsiveSizes, s, layoutRoot, this, null); 
			// The clone is never attached to layoutRoot; only its serialized XML is returned for
			// the caller to insert.
			return layoutNode.OuterXml;
		}
		#endregion

		#region IBaseDesignerNode Members

		public override int GetHelpPageId()
        {
            return 19978;
        }
        #endregion
   }
}
