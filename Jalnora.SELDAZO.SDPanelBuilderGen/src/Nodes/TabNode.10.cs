/*
 * Defines a designer node for one tab page of a panel, keeping its title, two image references and
 * responsive sizes in the base property bag. When no title is set, it defaults to the internal
 * name with spaces added, and the caption falls back along the same chain. During layout
 * generation, GetLayout copies the first TabPage item template found in the layout document. It
 * stamps that copy with fresh ids, this node's control names and its property values, then fills
 * its first child table with content that SDLayoutHelper builds for the requested size. If the
 * template or its inner table is missing, an SDPanelDesignerException is thrown.
 */
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Translations;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.ViewModel.Extenders;
using Jalnora.SELDAZO.ObjectDesigner.ViewModel;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands.NodeWizards;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Localization;
using Jalnora.SELDAZO.SDPanelBuilderGen.Wizards;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Xml;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("Tab", false, "LanviRa.Resources.Icons, Tab", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName:Title")]
	[ControlDef("TabInnerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.AlwaysVisible, "TabInnerTable_{InternalName}", false)]
	[ControlDef("Tab", ControlType_Enum.Table, ControlVisibilityType_Enum.AlwaysVisible, "Tab_{InternalName}", false)]
	public class TabNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IGetCommands
	{
		/// <summary>
		/// Precedence is Title, then InternalName, then the base caption, and empty strings count
		/// as missing.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				if (String.IsNullOrEmpty(Title))
				{
					if (!String.IsNullOrEmpty(InternalName))
						return InternalName;
					else
						return base.InternalCaption;
				}
				return Title;
			}
		}

		#region NodeProperties

		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		[NodePropertyDefinition]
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
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}
		#endregion

		/// <summary>
		/// Defaults are produced only for Title and ResponsiveSizes; any other name, or a null
		/// result, returns false with value left null.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			if (propertyName == "Title") 
			{
				// A space is inserted wherever a lowercase letter is followed by an uppercase one,
				// so "CustomerInfo" becomes "Customer Info", while "ABCTab" stays as it is because
				// no lowercase letter precedes an uppercase one.
				value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
			}
			else if (propertyName == "ResponsiveSizes")
			{
				value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
			}
			return value != null;
		}

		/// <summary>
		/// Every property is reported visible, whatever its name or bag.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			return true;
		}

		/// <summary>
		/// Six commands are yielded lazily in this fixed order, and each enumeration creates new
		/// command instances.
		/// </summary>
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			yield return new CommandAddGridFromTransaction();
			yield return new CommandAddGridFromDataProvider();
			yield return new CommandAddGridFromSDT();
			yield return new CommandAddAttributesFromTransaction();
			yield return new CommandAddAttributesFromSDT();
			yield return new CommandAddAttributesFromDataProvider();
			yield break;
		}

		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// Because the XPath starts with "//", it searches the whole owning document rather
			// than only below layoutRoot, and the first match is used.
			XmlNode tabPageNode = layoutRoot.SelectSingleNode("//item[@itemControlName=\"TabPage\"]");
			XmlNode itemNode = tabPageNode;
			if (itemNode != null)
			{
				// Clone makes a deep copy, so the template stays unchanged and can be copied again
				// for other tabs.
				XmlNode newNode = itemNode.Clone();
				SDLayoutHelper.SetProperty(newNode, "id", Guid.NewGuid());
				SDLayoutHelper.SetProperty(newNode, "itemControlName", GetControlNameFromId("Tab"));
				SDLayoutHelper.SetProperty(newNode, "caption",Title);
				SDLayoutHelper.SetProperty(newNode, "enabled", true);
				SDLayoutHelper.SetProperty(newNode, "visible", true);
				SDLayoutHelper.SetProperty(newNode, "image", Image);
				SDLayoutHelper.SetProperty(newNode, "unselectedImage", UnselectedImage);
				//TabInnerTable with the control name injected inside
				XmlNode innerNode = newNode.FirstChild;			
				if (innerNode == null)
					throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainTabPageControlTables);
				SDLayoutHelper.SetProperty(innerNode, "controlName", GetControlNameFromId("TabInnerTable"));
				SDLayoutHelper.SetProperty(innerNode, "id", Guid.NewGuid());
				// Inject innerXml
				innerNode.InnerXml = SDLayoutHelper.GetTableContentForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this, null, (FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap());
				return newNode.OuterXml;
			}
			// This is reached only when the layout has no item whose itemControlName is TabPage.
			throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainTabPageControls);
		}

		/// <summary>
		/// This is the fixed help page identifier for tab nodes.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 19978;
		}
	}
	
}
