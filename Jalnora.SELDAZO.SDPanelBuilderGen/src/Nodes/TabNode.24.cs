/*
 * A designer node for one tab of a panel layout. Its Title, Image, UnselectedImage and
 * ResponsiveSizes values are read and written through the base node's property bag by name. It
 * also supplies defaults for Title and ResponsiveSizes and lists the commands the node offers.
 * GetLayout copies the layout root's TabPage template, stamps that copy with fresh ids, control
 * names and the tab's property values, and fills its first child table with content built for the
 * requested layout size.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Xml;
using System.Windows.Forms;
using Artech.Common.Framework.Services;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ids "Tab" and "TabInnerTable" that GetLayout passes to GetControlNameFromId match the
	/// first argument of the two ControlDef attributes here.
	/// </summary>
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef(
		"TabInnerTable",
		Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.TABLE,
		Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Visible,
		"TabInnerTable_{InternalName}",
		false
		)]
	[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition(
		"Tab",
		false,
		"LanviRa.Resources.Icons, Tab",
		typeof(LanviRa.Resources.Icons),
		InternalNameVisible=true,
		InternalNameDescription="ControlName",
		CaptionProperties="InternalName:Title"
		)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef(
      "Tab",
      Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.TABLE,
      Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Visible,
      "Tab_{InternalName}",
	  false
    )]
	public class TabNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands
	{
		public override string InternalCaption
		{
			get
			{
				// An empty Title or InternalName counts as missing, so a tab with neither falls
				// back to the base caption.
				if (string.IsNullOrEmpty(this.Title))
				{
					if (string.IsNullOrEmpty(this.InternalName))
					{
						return base.InternalCaption;
					}
					else
						return this.InternalName;
				}
				return this.Title;
			}
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		public string Title
		{
			get { return GetPropertyValue<string>("Title"); }
			set{ SetPropertyValue("Title", value); }
		}

		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Image))]
		public KBObjectReference Image
		{
			get { return GetPropertyValue<KBObjectReference>("Image"); }
			set{ SetPropertyValue("Image", value); }
		}

		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Image))]
		public KBObjectReference UnselectedImage
		{
			get { return GetPropertyValue<KBObjectReference>("UnselectedImage"); }
			set { SetPropertyValue("UnselectedImage", value); }
		}

		[NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode"), BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}

		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// ResponsiveSizes comes from SDLayoutHelper. Title is built from InternalName by
			// putting a space between each lowercase letter and the uppercase letter after it:
			// "OrderDetails" becomes "Order Details", while "ABCTab" stays unchanged because no
			// lowercase letter there is followed by an uppercase one.
			if (propertyName == "ResponsiveSizes")
				value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
			else if (propertyName == "Title")
				value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
			else
				value = null;

			// Any other property name leaves value null, so the method returns false and reports
			// that it has no default.
			return value != null;
		}

		/// <summary>
		/// Every property name is reported as visible, whatever is in the bag.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			return true;
		}

		#region IGetCommands Members

		/// <summary>
		/// The iterator runs again on each enumeration and creates new command instances in this
		/// fixed order.
		/// </summary>
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			yield return new Jalnora.SELDAZO.SDPanelBuilderGen.Commands.CommandAddGridFromTransaction();
			yield return new Jalnora.SELDAZO.SDPanelBuilderGen.Commands.CommandAddGridFromDataProvider();
			yield return new Jalnora.SELDAZO.SDPanelBuilderGen.Commands.CommandAddGridFromSDT();
			yield return new Jalnora.SELDAZO.SDPanelBuilderGen.Commands.CommandAddAttributesFromTransaction();
			yield return new Jalnora.SELDAZO.SDPanelBuilderGen.Commands.CommandAddAttributesFromSDT();
			yield return new Jalnora.SELDAZO.SDPanelBuilderGen.Commands.CommandAddAttributesFromDataProvider();
		}
		#endregion

		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// The "//" path searches the whole document, and the first TabPage item in document
			// order is used as the template.
			XmlNode tableTemplate = layoutRoot.SelectSingleNode("//item[@itemControlName=\"TabPage\"]");
			if (tableTemplate == null)
				throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDLayoutDoesNotContainTabPageControls);

			// Every edit below goes to the copy, so the template in layoutRoot stays the same
			// between calls.
			XmlNode newTableTemplate = tableTemplate.Clone(); //clone to isolate the structure

			// A new Guid on each call means two layouts of the same tab never share an id.
			SDLayoutHelper.SetProperty(newTableTemplate, "id", Guid.NewGuid());
			SDLayoutHelper.SetProperty(newTableTemplate, "itemControlName", GetControlNameFromId("Tab"));
			SDLayoutHelper.SetProperty(newTableTemplate, "caption", Title);
			SDLayoutHelper.SetProperty(newTableTemplate, "enabled", true);
			SDLayoutHelper.SetProperty(newTableTemplate, "visible", true);
			SDLayoutHelper.SetProperty(newTableTemplate, "image", Image);
			SDLayoutHelper.SetProperty(newTableTemplate, "unselectedImage", UnselectedImage);

			// The first child node of the copied template is taken as the tab's inner table.
			XmlNode tableInnerTableTemplate = newTableTemplate.FirstChild;
			if (tableInnerTableTemplate == null)
				throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDLayoutDoesNotContainTabPageControlTables);

			SDLayoutHelper.SetProperty(tableInnerTableTemplate, "controlName", GetControlNameFromId("TabInnerTable"));
			SDLayoutHelper.SetProperty(tableInnerTableTemplate, "id", Guid.NewGuid());
			// Assigning InnerXml replaces whatever children the template's inner table had with
			// the content generated for size s.
			tableInnerTableTemplate.InnerXml = SDLayoutHelper.GetTableContentForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this, null, (this.FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap());
			// The result is the copy's markup as a string, and layoutRoot is left unmodified.
			return newTableTemplate.OuterXml;
		}

		public override int GetHelpPageId()
		{
			// The same fixed id is returned for every tab node, whatever its properties are.
			return 19978;
		}
	}
}
