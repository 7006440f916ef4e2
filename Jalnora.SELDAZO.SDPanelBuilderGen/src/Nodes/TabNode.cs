/*
 * Defines a tab-page node for a panel designer. Its properties are stored through the base node's
 * property bag, it limits which child node types it accepts, and it supplies defaults for Title
 * and ResponsiveSizes. When a layout is generated, GetLayout copies the layout's TabPage template
 * item and gives it fresh ids, control names and this node's property values. It then fills the
 * copy's first child with table content that SDLayoutHelper builds for the requested size.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using LanviRa.Resources;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Artech.Genexus.Common.CustomTypes;


namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ControlDef ids "Tab" and "TabInnerTable" are the ids that GetLayout passes to
	/// GetControlNameFromId, for the tab item and for its inner table.
	/// </summary>
	[NodeDefinition("Tab", false, "Tab", InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName:Title")]
	[ControlDef("Tab", ControlType_Enum.PlaceContainer, ControlVisibilityType_Enum.Invisible, "Tab_{InternalName}", false)]
	[ControlDef("TabInnerTable", ControlType_Enum.PlaceContainer, ControlVisibilityType_Enum.Invisible, "TabInnerTable_{InternalName}", false)]
	public class TabNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue
	{
		#region Properties
		public override string InternalCaption
		{
			get
			{
				// The caption falls back in order: a non-empty Title first, then a non-empty
				// InternalName, then the base caption.
				if (!String.IsNullOrEmpty(Title))
				{
					return Title;
				}
				else if (!String.IsNullOrEmpty(InternalName))
				{
					return this.InternalName;
				}
				return base.InternalCaption;
			}
		}

		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			yield return typeof(EmbeddedPageNode);
			yield return typeof(AttributesNode);
			yield return typeof(ActionsNode);
			yield return typeof(UserRegionNode);
			yield return typeof(TextBlockNode);
			yield return typeof(ActionNode);
			yield return typeof(GroupNode);
			yield return typeof(ColumnsNode);
			yield return typeof(TabsNode);
			yield return typeof(FreeStyleGridNode);
			yield return typeof(LayoutGridNode);
			yield return typeof(LayoutContentNode);
			yield return typeof(VariableNode);
			yield return typeof(AttributeNode);
			// ComponentNode is offered as a child only when no ancestor is a BaseGridNode.
			if (!IsInsideParentType<BaseGridNode>())
			{
				yield return typeof(ComponentNode);
			}
		}

		[NodePropertyDefinitionAttribute]
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		public string Title
		{
			get
			{
				return GetPropertyValue<string>("Title");
			}
			set
			{
				SetPropertyValue("Title", value);
			}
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


		/// <summary>
		/// Visibility and the default value come from the named resolvers, and the default itself
		/// is computed in GetDefaultValue.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ResponsiveSizes ResponsiveSizes
		{
			get
			{
				return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes");
			}
			set
			{
				SetPropertyValue("ResponsiveSizes", value);
			}
		}


		public bool GetDefaultValue(string propertyName, Artech.Common.Properties.IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "Title":
					// Inserts a space wherever a lowercase letter is directly followed by an
					// uppercase one, so "CustomerName" becomes "Customer Name". Consecutive
					// capitals are not split.
					value = System.Text.RegularExpressions.Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					return (value != null);
				case "ResponsiveSizes":
					value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					return (value != null);
				// Returning false for unhandled names tells the caller that no default is
				// supplied.
				default:
					value = null;
					break;
			}
			return value != null;
		}
		#endregion Properties
		#region BaseNodeWin Methods
		/// <summary>
		/// Every property of this node is reported as visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			return true;
		}
		#endregion
		#region ISDLayoutGenerator Members

		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// Because the XPath starts with "//", it searches the whole owning document rather
			// than only below layoutRoot, and it takes the first TabPage item in document order.
			XmlNode xmlItemNode = (XmlNode)layoutRoot.SelectSingleNode("//item[@itemControlName=\"TabPage\"]");
			if (xmlItemNode == null)
			{
				throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainTabPageControls);
			}
			// The template is cloned so it stays untouched, and each call yields an independent
			// item with its own new Guid.
			xmlItemNode = (XmlNode)xmlItemNode.Clone();
			SDLayoutHelper.SetProperty(xmlItemNode, "id", Guid.NewGuid());
			SDLayoutHelper.SetProperty(xmlItemNode, "itemControlName", GetControlNameFromId("Tab"));
			SDLayoutHelper.SetProperty(xmlItemNode, "caption", Title);
			SDLayoutHelper.SetProperty(xmlItemNode, "enabled", true);
			SDLayoutHelper.SetProperty(xmlItemNode, "visible", true);
			SDLayoutHelper.SetProperty(xmlItemNode, "image", Image);
			SDLayoutHelper.SetProperty(xmlItemNode, "unselectedImage", UnselectedImage);
			// The first child of the template item is treated as the tab's table. Without one,
			// generation stops with an exception.
			XmlNode sectionNodeItem = xmlItemNode.FirstChild;
			if (sectionNodeItem == null)
			{
				throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainTabPageControlTables);
			}
			SDLayoutHelper.SetProperty(sectionNodeItem, "controlName", GetControlNameFromId("TabInnerTable"));
			SDLayoutHelper.SetProperty(sectionNodeItem, "id", Guid.NewGuid());
			//adding section content: cell contents
			sectionNodeItem.InnerXml = SDLayoutHelper.GetTableContentForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this, null, (FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap());
			return xmlItemNode.OuterXml;
		}
		#endregion
		public override int GetHelpPageId()
		{
			return 19978;
		}
	}
}
