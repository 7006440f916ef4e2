/*
 * Defines the designer node for one tab page in a panel layout. Its title, selected and unselected
 * images and responsive sizes are stored in the node's property bag. It also supplies default
 * values for the title and sizes, and offers six commands that add grids or attributes under the
 * tab. GetLayout turns the node into layout XML by copying the first TabPage item found in the
 * layout root, stamping this tab's values onto it and filling its inner table with generated
 * content.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.CustomTypes;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using LanviRa.Resources;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("Tab", false, "LanviRa.Resources.Icons, Tab", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName:Title")]
	[ControlDef("TabInnerTable", ControlType_Enum.Container, ControlVisibilityType_Enum.NoDragVisible, "TabInnerTable_{InternalName}", false)]
	[ControlDef("Tab",ControlType_Enum.Container, ControlVisibilityType_Enum.NoDragVisible, "Tab_{InternalName}", false)]
	
	public class TabNode : BaseDesignerNode,  INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IGetCommands
	{
		/// <summary>
		/// Falls back from Title to InternalName to the base caption, so a tab with no title still
		/// shows a readable label.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				if (string.IsNullOrEmpty(this.Title))
				{
					if (string.IsNullOrEmpty(this.InternalName))
						return base.InternalCaption;
					return this.InternalName;
				}
				return this.Title;
			}
		}

        [BaseDesignerNodeDefaultValueResolver("InternalName")]
        [NodePropertyDefinition]
		public string Title
		{
			get { return GetPropertyValue<string>("Title"); }
			set { SetPropertyValue("Title", value); }
		}
		
		[KBObjectReferenceSettings(typeof(Image))]
		[NodePropertyDefinition]
		public KBObjectReference Image
		{
			get { return GetPropertyValue<KBObjectReference>("Image"); }
			set { SetPropertyValue("Image", value); }
		}
		
		[KBObjectReferenceSettings(typeof(Image))]
		[NodePropertyDefinition]
		public KBObjectReference UnselectedImage
		{
			get { return GetPropertyValue<KBObjectReference>("UnselectedImage"); }
			set { SetPropertyValue("UnselectedImage", value); }
		}
		
		/// <summary>
		/// Visibility is re-evaluated when the parent changes, and the default is recomputed when
		/// nodes are added or removed.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}

        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
			value = null;

            switch (propertyName)
            {
				case "Title":
					// Inserts a space wherever a lowercase letter is followed by an uppercase one.
					// For example, "GeneralInfo" becomes "General Info", while "HTTPCode" has no
					// such pair and stays unchanged.
					value = System.Text.RegularExpressions.Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					break;

				case "ResponsiveSizes":
					value = Helpers.SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					break;
            }

			// Returns false for any other property name, or when a case produced null, so the
			// caller keeps its own default.
			return value != null;
        }

        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
			// Every property of this node is shown, whatever the property bag holds.
			return true;
        }

		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{			
			yield return new CommandAddGridFromTransaction();
			yield return new CommandAddGridFromDataProvider();
           	yield return new CommandAddGridFromSDT();
            yield return new CommandAddAttributesFromTransaction();
            yield return new CommandAddAttributesFromSDT();
            yield return new CommandAddAttributesFromDataProvider();
		}

		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// The leading "//" searches the whole document, not just below layoutRoot, and takes
			// the first matching TabPage item as the template.
			XmlNode controlNode = layoutRoot.SelectSingleNode("//item[@itemControlName=\"TabPage\"]");

			if (controlNode == null)
				throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainTabPageControls);

			// Copying the item leaves the template in layoutRoot untouched, so repeated calls for
			// other tabs or sizes start from the same template.
			controlNode = controlNode.Clone(); //we don't want the parent nodes of this object :(

			// Each call gets a fresh GUID, so two tabs built from one template never share an id.
			SDLayoutHelper.SetProperty(controlNode, "id", Guid.NewGuid());
			SDLayoutHelper.SetProperty(controlNode, "itemControlName", this.GetControlNameFromId("Tab"));
			SDLayoutHelper.SetProperty(controlNode, "caption", this.Title);
			SDLayoutHelper.SetProperty(controlNode, "enabled", true);
			SDLayoutHelper.SetProperty(controlNode, "visible", true);
			SDLayoutHelper.SetProperty(controlNode, "image", this.Image);
			SDLayoutHelper.SetProperty(controlNode, "unselectedImage", this.UnselectedImage);

			// The template's first child is treated as the tab's table, and the generated rows go
			// inside it.
			XmlNode tableNode = controlNode.FirstChild;

			if (tableNode == null)
                throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainTabPageControlTables);

			SDLayoutHelper.SetProperty(tableNode, "controlName", this.GetControlNameFromId("TabInnerTable"));
			SDLayoutHelper.SetProperty(tableNode, "id", Guid.NewGuid());
			// This replaces any content copied from the template with rows built for this node's
			// ResponsiveSizes at layout size s.
			tableNode.InnerXml = SDLayoutHelper.GetTableContentForLayoutSizeForNoSkipSection(this.ResponsiveSizes, s, layoutRoot, this, null);

			return controlNode.OuterXml;
		}

		public override int GetHelpPageId()
		{
			return 19978;
		}
    }
}
