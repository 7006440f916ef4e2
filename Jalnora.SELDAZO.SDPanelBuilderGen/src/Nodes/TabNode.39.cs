/*
 * Defines the designer node for one tab page of an SD panel layout, keeping its title, images and
 * responsive sizes in the node's property bag. GetDefaultValue supplies the title (derived from
 * the internal name) and the default responsive sizes. GetLayout copies the first TabPage template
 * item found in the layout document and stamps it with new ids, control names and this node's
 * properties. It then fills the copy's first child table with content built for the requested
 * layout size and returns the result as XML text.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("Tab", false, "LanviRa.Resources.Icons, Tab", typeof(Icons),
		InternalNameVisible = true,
		InternalNameDescription = "ControlName",
		CaptionProperties = "InternalName:Title"
		)]
	[ControlDef("TabInnerTable", ControlType_Enum.Web, ControlVisibilityType_Enum.Configuration, "TabInnerTable_{InternalName}", false)]
	[ControlDef("Tab", ControlType_Enum.Web, ControlVisibilityType_Enum.Configuration, "Tab_{InternalName}", false)]
	public class TabNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IGetCommands
	{
		public override string InternalCaption
		{
			get
			{
				// Falls back from Title to InternalName to the base caption; empty strings count
				// as missing, so a blank title shows the internal name.
				if (!string.IsNullOrEmpty(Title))
				{
					return Title;
				}
				else if (!string.IsNullOrEmpty(InternalName))
				{
					return InternalName;
				}
				return base.InternalCaption;
			}
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		public string Title
		{
			get { return GetPropertyValue<string>("Title"); }
			set { SetPropertyValue("Title", value); }
		}

		[KBObjectReferenceSettings(typeof(Image))]
		[NodePropertyDefinition()]
		public KBObjectReference Image
		{
			get { return GetPropertyValue<KBObjectReference>("Image"); }
			set { SetPropertyValue("Image", value); }
		}

		[KBObjectReferenceSettings(typeof(Image))]
		[NodePropertyDefinition()]
		public KBObjectReference UnselectedImage
		{
			get { return GetPropertyValue<KBObjectReference>("UnselectedImage"); }
			set { SetPropertyValue("UnselectedImage", value); }
		}

		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition()]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}

		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// The regex puts a space between a lowercase letter and a following uppercase one, so
			// "CustomerName" becomes "Customer Name"; runs of capitals such as "IDCode" stay
			// unchanged.
			if (propertyName == "Title")
				value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
			else if (propertyName == "ResponsiveSizes")
				value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
			else
				value = null;
			// Any other property name leaves value null and returns false, so no default is
			// applied.
			return (value != null);
		}

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Every property is visible whatever its name.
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

		public string GetLayout(LayoutSize s, System.Xml.XmlNode layoutRoot)
		{
			// A path starting with "//" searches the whole document that owns layoutRoot, not only
			// the nodes below it, and only the first match is used.
			System.Xml.XmlNode tabNode = layoutRoot.SelectSingleNode("//item[@itemControlName=\"TabPage\"]");
			if (tabNode == null)
			{
				throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainTabPageControls);
			}
			// The deep copy leaves the template untouched, so each call starts from the same
			// unchanged template.
			tabNode = tabNode.Clone();
			// A new Guid on each call gives every generated tab a distinct id.
			SDLayoutHelper.SetProperty(tabNode, "id", Guid.NewGuid());
			SDLayoutHelper.SetProperty(tabNode, "itemControlName", GetControlNameFromId("Tab"));
			SDLayoutHelper.SetProperty(tabNode, "caption", Title);
			SDLayoutHelper.SetProperty(tabNode, "enabled", true);
			SDLayoutHelper.SetProperty(tabNode, "visible", true);
			SDLayoutHelper.SetProperty(tabNode, "image", Image);
			SDLayoutHelper.SetProperty(tabNode, "unselectedImage", UnselectedImage);

			// The template's first child is taken as the tab's inner table; a template with no
			// children raises the exception below.
			System.Xml.XmlNode tblNode = tabNode.FirstChild;
			if (tblNode == null)
				throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainTabPageControlTables);
			SDLayoutHelper.SetProperty(tblNode, "controlName", GetControlNameFromId("TabInnerTable"));
			SDLayoutHelper.SetProperty(tblNode, "id", Guid.NewGuid());
			// The inner table's existing markup is replaced by the content the helper builds for
			// layout size s.
			tblNode.InnerXml = SDLayoutHelper.GetTableContentForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this, null);

			return tabNode.OuterXml;
		}

		public override int GetHelpPageId()
		{
			return 19978;
		}
	}
}
