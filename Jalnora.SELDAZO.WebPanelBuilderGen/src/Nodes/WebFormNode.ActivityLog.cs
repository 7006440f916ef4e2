/*
 * Adds the activity-log settings to the web form node as designer properties grouped under one
 * category. Three of them keep their values in the node's generic property store under string
 * keys. The class name instead goes through a shared property-definition instance that acts on the
 * node's Attributes.
 */
using System;
using System.ComponentModel;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	public partial class WebFormNode
    {
		/// <summary>
		/// Two other activity-log properties name this one in their visibility resolvers, so
		/// renaming it means updating those strings too.
		/// </summary>
		[NodePropertyDefinition,
         BaseDesignerNodeDefaultValueResolver(""),
         BaseDesignerNodeVisibleResolver(""),
         Category("SELDAZO Activity Log"),
         Description("Activity log")]
		public ActivityLogValue ActivityLogValue
		{
			// The store key is a literal copy of the property name and must change with it.
			get { return GetPropertyValue<ActivityLogValue>("ActivityLogValue"); }
			set { SetPropertyValue("ActivityLogValue", value); }
		}

		[NodePropertyDefinition,
         BaseDesignerNodeDefaultValueResolver(""),
         BaseDesignerNodeVisibleResolver("ActivityLogValue"),
         Category("SELDAZO Activity Log"),
         Description("Activity log default items")]
		public ActivityLogDefaultItems ActivityLogDefaultItems
		{
			get { return GetPropertyValue<ActivityLogDefaultItems>("ActivityLogDefaultItems"); }
			set { SetPropertyValue("ActivityLogDefaultItems", value); }
		}

		/// <summary>
		/// Unlike its two siblings, this property declares no default value resolver.
		/// </summary>
		[NodePropertyDefinition,
         BaseDesignerNodeVisibleResolver("ActivityLogValue"),
         Category("SELDAZO Activity Log"),
         Description("Activity log items")]
		public ActivityLogItemsCollection ActivityLogItems
		{
			get { return GetPropertyValue<ActivityLogItemsCollection>("ActivityLogItems"); }
			set { SetPropertyValue("ActivityLogItems", value); }
		}

		[NodePropertyDefinition(Definition = typeof(WebFormNodeActivityLogClassProperty))]
		public string ActivityLogClass
		{
			// Reads and writes go through the single shared definition instance, so the value
			// lives in Attributes rather than under a key of its own.
			get { return WebFormNodeActivityLogClassProperty.Instance.GetValue(Attributes); }
			set { WebFormNodeActivityLogClassProperty.Instance.SetValue(Attributes, value); }
		}
  }
}
