/*
 * Represents a tab in a panel designer and turns it into layout XML. Title, Image, UnselectedImage
 * and ResponsiveSizes are kept in the node's property store, and GetDefaultValue supplies their
 * starting values. GetLayout copies the first TabPage item found in the layout document and stamps
 * this tab's values and new ids onto the copy. It then fills the copy's inner table with content
 * built for the requested layout size.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Text.RegularExpressions;

using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[ControlDefAttribute("Tab", ControlType_Enum.Container, ControlVisibilityType_Enum.Design, "Tab_{InternalName}", false)]
	[ControlDefAttribute("TabInnerTable", ControlType_Enum.Container, ControlVisibilityType_Enum.Design, "TabInnerTable_{InternalName}", false)]
	[NodeDefinition("Tab", false, "LanviRa.Resources.Icons, Tab", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName:Title")]
	public class TabNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IGetCommands
	{
		#region Overriden Methods

		/// <summary>
		/// The caption falls back in order: Title, then InternalName, then the base caption. Null
		/// and empty strings both count as missing.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				if (string.IsNullOrEmpty(this.Title))
				{
					if (string.IsNullOrEmpty(this.InternalName))
					{
						return ((string)base.InternalCaption);
					}
					return ((string)this.InternalName);
				}        
				return this.Title;
			}
		}

		#endregion

		#region Public Properties

		[BaseDesignerNodeDefaultValueResolverAttribute("InternalName")]
		[NodePropertyDefinition()]
		public string Title
		{
			get { return base.GetPropertyValue<string>("Title"); }

			set { ((BaseDesignerNode)(this)).SetPropertyValue("Title", value); }
		}

		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
		[NodePropertyDefinition()]
		public KBObjectReference Image
		{
			get { return base.GetPropertyValue<KBObjectReference>("Image"); }

			set { ((BaseDesignerNode)(this)).SetPropertyValue("Image", value); }
		}

		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
		[NodePropertyDefinition()]
		public KBObjectReference UnselectedImage
		{
			get { return base.GetPropertyValue<KBObjectReference>("UnselectedImage"); }

			set { ((BaseDesignerNode)(this)).SetPropertyValue("UnselectedImage", value); }
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolverAttribute("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return base.GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }

			set { ((BaseDesignerNode)(this)).SetPropertyValue("ResponsiveSizes", value); }
		}
		
		#endregion

		#region Public methods

		/// <summary>
		/// Only Title and ResponsiveSizes have defaults; any other name sets value to null and
		/// returns false, so callers see false whenever nothing was produced.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "Title":
					// A space goes between each lowercase letter and the capital after it, so
					// "CustomerTab" becomes "Customer Tab", while "ABCDef" stays unchanged because
					// no lowercase letter precedes a capital.
					value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					break;
				case "ResponsiveSizes":
					value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					break;
				default:
					value = null;
					break;
			}
			return (value != null);
		}

		/// <summary>
		/// Every property of this node is shown regardless of name or bag contents.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			return true;
		}

		/// <summary>
		/// The commands are built lazily and anew on each enumeration, always in this order.
		/// </summary>
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands() {
			yield return (new CommandAddGridFromTransaction());
			yield return (new CommandAddGridFromDataProvider());
			yield return (new CommandAddGridFromSDT());
			yield return (new CommandAddAttributesFromTransaction());
			yield return (new CommandAddAttributesFromSDT());
			yield return (new CommandAddAttributesFromDataProvider());
		}

		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// The "//" XPath searches the whole document containing layoutRoot, and the first
			// TabPage item found serves as the template.
			XmlNode item = ((XmlNode)(layoutRoot.SelectSingleNode("//item[@itemControlName=\"TabPage\"]")));

			if ((item == null))
			{
				throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDLayoutDoesNotContainTabPageControls);
			}

			// Working on a clone leaves the template in the layout document untouched, so repeated
			// calls each start from the same source and get fresh ids.
			item = ((XmlNode)(item.Clone()));

			item.SetProperty("id", Guid.NewGuid());

			item.SetProperty("itemControlName", this.GetControlNameFromId("Tab"));

			item.SetProperty("caption", this.Title);

			item.SetProperty("enabled", true);
			item.SetProperty("visible", true);

			item.SetProperty("image", this.Image);
			item.SetProperty("unselectedImage", this.UnselectedImage);

			// The template's first child is treated as the tab's inner table; a template with no
			// children fails here.
			XmlNode tabTable = ((XmlNode)(item.FirstChild));

			if ((tabTable == null))
			{
				throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDLayoutDoesNotContainTabPageControlTables);
			}

			tabTable.SetProperty("controlName", this.GetControlNameFromId("TabInnerTable"));
			
			tabTable.SetProperty("id", Guid.NewGuid());

			// The table's existing markup is replaced wholesale by content generated for size s
			// using this tab's ResponsiveSizes and the form's grid scroll heights.
			tabTable.InnerXml = (SDLayoutHelper.GetTableContentForLayoutSizeForNoSkipSection(this.ResponsiveSizes, s, layoutRoot, this, null, (this.FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap()));

			// The result is serialized markup, not a node attached to layoutRoot.
			return item.OuterXml;
		}

		#endregion

		#region Other Methods
				
		public override int GetHelpPageId() {
			return 19978;
		}

		#endregion
	}
}
