/*
 * Describes one action inside a panel layout definition, keeping its Optional flag and
 * ActionTypeEnum Type as stored node properties and turning the node into layout markup. The
 * control name comes from GetControlNameFromId with the "Action" id that the ControlDef attribute
 * on the class declares. GetWebForm and AppendUnusedControlsAbtractLayoutContent both build the
 * action from that name through SDLayoutHelper. The XPath expression lets an existing layout be
 * searched for this action, so that an action already placed there is not added a second time.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Xml;

using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.WebForm;

using Jalnora.Common.Properties;
using Jalnora.Packages.Patterns;

using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;


using LanviRa.Utils;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes;


namespace Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes
{
	[NodeDefinition("LayoutDefinitionAction",
					false,
					"Action", InternalNameVisible = true,
					InternalNameDescription = "Name",
					CaptionProperties = "InternalName",
					Description = "Action")]
    [ControlDef("Action", ControlType_Enum.NotSet, ControlVisibilityType_Enum.NotSet, "Action_{InternalName}", true)]
	public class LayoutDefinitionActionNode : BaseDesignerNode, IDynamicLayoutDefinitionNode, INodeIsVisibleProperty
	{
		#region ILayoutDefinitionNode implementation        
        /// <summary>
        /// Stored in the base node's property bag under the key "Optional"; the getter and setter
        /// use the same key, so renaming only one of them would split the value.
        /// </summary>
        [NodePropertyDefinition]
        public bool Optional
        {
            get { return GetPropertyValue<bool>("Optional"); }
            set { SetPropertyValue("Optional", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ActionTypeEnum Type
        {
            get { return GetPropertyValue<ActionTypeEnum>("Type"); }
            set { SetPropertyValue("Type", value); }
        }

		/// <summary>
		/// Returns true for every property name and bag, so this check hides no property of the
		/// node.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			return true;
		}

		/// <summary>
		/// Retrieves the caption for this node (by default, I am returning the internal name).
		/// </summary>
		public override string InternalCaption
		{
			// The caption shown for the node is the plain internal name, with nothing added.
			get { return this.InternalName; }
		}
		#endregion

        #region IDynamicLayoutDefinitionNode
        public string GetWebForm(WebFormPart webFormPart)
        {
            // Returns just the action markup, without the table cell that
            // AppendUnusedControlsAbtractLayoutContent wraps around the same call.
            return SDLayoutHelper.Action(this.GetControlNameFromId("Action"));
        }

        #region IDynamicLayoutDefinitionNode implementation
        public string ActionXpathSearchExpression
        {
            get
            {
                // Matches an action element at any depth below the context node whose controlName
                // attribute equals this node's control name, with the name placed inside double
                // quotes.
                return string.Format(".//action[@controlName=\"{0}\"]", this.GetControlNameFromId("Action"));
            }
        }

        public void AppendUnusedControlsAbtractLayoutContent(StringBuilder sb, XmlNode contentContainer)
        {
            // A null container leaves nothing to search, so the action is emitted. Otherwise
            // SelectSingleNode returns null only when no matching action exists; if the layout
            // already holds an action with this control name, nothing is appended.
            if (contentContainer == null ||
                contentContainer.SelectSingleNode(this.ActionXpathSearchExpression)==null )
            {
                // The cell is opened before the action and closed after it, so the appended
                // fragment stays balanced.
                sb.Append(SDLayoutHelper.BeginTableCell());
                sb.Append(SDLayoutHelper.Action(this.GetControlNameFromId("Action")));
                sb.Append(SDLayoutHelper.EndTableCell());
            }
        }
        #endregion
        #endregion

        #region IGenerator implementation
        /// <summary>
        /// The getHelpPageId function returns the topic id for the web help
        /// </summary>
        /// <returns>The topic id in the help</returns>
        public override int GetHelpPageId()
        {
            // Fixed help topic id for this node type, returned unchanged on every call.
            return 20792;
        }
        #endregion
    }
}
