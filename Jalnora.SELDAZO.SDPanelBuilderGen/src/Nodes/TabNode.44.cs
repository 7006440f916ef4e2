/*
 * Represents a tab in the panel designer and turns it into layout XML. Title, images and
 * responsive sizes are stored through the base node's property bag. GetDefaultValue supplies a
 * Title from InternalName and responsive sizes from SDLayoutHelper. GetLayout copies the first
 * "TabPage" item template found in the layout document and stamps it with fresh ids, this node's
 * control names, caption and images. It then fills the template's first child table with content
 * generated for the requested layout size.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Text.RegularExpressions;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common;
using Artech.Common.Helpers;
using Artech.Common.Framework.Commands;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Common.Properties;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("Tab", false, "LanviRa.Resources.Icons, Tab", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName:Title")]
	[ControlDef("TabInnerTable", ControlType_Enum.HTML, ControlVisibilityType_Enum.ControlInLayout, "TabInnerTable_{InternalName}", false)]
	[ControlDef("Tab", ControlType_Enum.HTML, ControlVisibilityType_Enum.ControlInLayout, "Tab_{InternalName}", false)]
	public class TabNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IGetCommands
	{
		/// <summary>
		/// Falls back in order: Title, then InternalName, then the base caption, skipping null or
		/// empty values at each step.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				if (String.IsNullOrEmpty(this.Title))
				{
					if (String.IsNullOrEmpty(this.InternalName))
						return (string)base.InternalCaption;
					else
						return this.InternalName;
				}
				else
					return this.Title;
			}
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		public string Title
		{
			get { return GetPropertyValue<string>("Title"); }
			set { SetPropertyValue("Title", value); }
		}
		
	    [NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
		public KBObjectReference Image
		{
			get { return GetPropertyValue<KBObjectReference>("Image"); }
			set { SetPropertyValue("Image", value); }
		}
		
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
		public KBObjectReference UnselectedImage
		{
			get { return GetPropertyValue<KBObjectReference>("UnselectedImage"); }
			set { SetPropertyValue("UnselectedImage", value); }
		}

	    [NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}
		
		/// <summary>
		/// Returns true only when a value was produced; any other property name leaves value null
		/// and returns false.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out Object value)
		{
 			value = null;
			if (propertyName == "ResponsiveSizes")
				value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
			else if (propertyName == "Title")
				value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2"); 
			return value != null;
		}
		
		/// <summary>
		/// Every property of this node is shown, whatever the property bag holds.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			return true;
		}

		/// <summary>
		/// Being an iterator, each enumeration creates fresh command instances in this fixed order.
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
		
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// The leading "//" searches the whole owner document, not just layoutRoot's subtree,
			// and only the first match is used as the template.
			XmlNode layoutInfo = layoutRoot.SelectSingleNode("//item[@itemControlName=\"TabPage\"]");
			XmlNode newElement;
			if (layoutInfo != null)
			{
				// Clone copies the template with its children, so the edits below never touch the
				// shared template in the layout document.
				newElement = (XmlNode)layoutInfo.Clone();
				SDLayoutHelper.SetProperty(newElement, "id", Guid.NewGuid());
				SDLayoutHelper.SetProperty(newElement, "itemControlName", this.GetControlNameFromId("Tab"));
				SDLayoutHelper.SetProperty(newElement, "caption", this.Title);
				SDLayoutHelper.SetProperty(newElement, "enabled", true);
				SDLayoutHelper.SetProperty(newElement, "visible", true);
				SDLayoutHelper.SetProperty(newElement, "image", this.Image);
				SDLayoutHelper.SetProperty(newElement, "unselectedImage", this.UnselectedImage);
				// The template's first child is taken as the tab's inner table; a template with no
				// children is rejected.
				XmlNode tableElement = newElement.FirstChild;
				if (tableElement == null)
				{
					throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainTabPageControlTables);
				}
				SDLayoutHelper.SetProperty(tableElement, "controlName", this.GetControlNameFromId("TabInnerTable"));
				SDLayoutHelper.SetProperty(tableElement, "id", Guid.NewGuid());

				// No collection argument is passed (null), so content is built from this node's
				// own children and responsive sizes for size s.
				string tableContent = SDLayoutHelper.GetTableContentForLayoutSizeForNoSkipSection(this.ResponsiveSizes, s, layoutRoot, this, null);

				// Replaces any markup the template table carried with the generated content.
				tableElement.InnerXml = tableContent;
				// Returns the completed tab item as a markup string rather than a node.
				return newElement.OuterXml;
			}
			else
				throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainTabPageControls);
		}
		
		public override int GetHelpPageId()
		{
			return 19978;
		}
	}		
}
