/*
 * Describes a group of actions in a panel layout definition, keeping its DefaultType,
 * DefaultButtonType and DefaultVariant settings as node properties. When a layout lacks the group,
 * it adds an empty table for it. The table's control name comes from GetControlNameFromId with the
 * "AttributesTable" id declared by the ControlDef attribute. That same name drives both the XPath
 * lookup and the emitted table, so a table already present in the container is detected and not
 * added again.
 */
using System.ComponentModel;
using System.Text;
using System.Xml;

using Jalnora.Common.Properties;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Helpers;
using Jalnora.Common.Diagnostics;

using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.WebForm;

using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Packages.Patterns;
using Jalnora.Udm.Framework;

using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Interop;
using Jalnora.SELDAZO.Common.Interfaces;

using LanviRa.Utils;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes
{
	[NodeDefinition("LayoutDefinitionActionsNode",
					false,
					"Actions", InternalNameVisible = true,
					InternalNameDescription = "Name",
					CaptionProperties = "InternalName",
					Description = "Actions")]
    [ControlDef("AttributesTable", ControlType_Enum.NotSet, ControlVisibilityType_Enum.NotSet, "ActionsTable_{InternalName}", true)]
	public class LayoutDefinitionActionsNode : BaseDesignerNode, IDynamicLayoutDefinitionNode, INodeIsVisibleProperty
	{
		#region ILayoutDefinitionNode implementation
        /// <summary>
        /// DefaultValue marks Button as this property's default for the component model, but the
        /// getter still returns whatever the property bag holds.
        /// </summary>
        [DefaultValue(ActionTypeEnum.Button)]
        [NodePropertyDefinition]
        public ActionTypeEnum DefaultType
        {
            get { return GetPropertyValue<ActionTypeEnum>("DefaultType"); }
            set { SetPropertyValue("DefaultType", value); }
        }

        /// <summary>
        /// The enum type is declared inside ActionNode, so this appearance default uses the same
        /// value set as that type.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Appearance")]
        public Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.ActionNode.ButtonTypeEnum DefaultButtonType
        {
            get { return GetPropertyValue<Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.ActionNode.ButtonTypeEnum>("DefaultButtonType"); }
            set { SetPropertyValue("DefaultButtonType", value); }
        }

        /// <summary>
        /// Like DefaultButtonType, this is grouped under Appearance and kept in the property bag
        /// under its own key.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Appearance")]
        public Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.ActionNode.ButtonVariantEnum DefaultVariant
        {
            get { return GetPropertyValue<Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.ActionNode.ButtonVariantEnum>("DefaultVariant"); }
            set { SetPropertyValue("DefaultVariant", value); }
        }

		/// <summary>
		/// Returns true for every property name and bag, so this check hides no property of the
		/// group.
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
			// The caption is the plain internal name, with nothing added.
			get { return this.InternalName; }
		}
		#endregion

		#region IDynamicLayoutDefinitionNode implementation
        public string AttributesTableXpathSearchExpression
        {
            get
            {
                // Looks for a table element rather than an action, at any depth, whose controlName
                // equals the name resolved from the "AttributesTable" id, because the group is
                // emitted as a table.
                return string.Format(".//table[@controlName=\"{0}\"]", this.GetControlNameFromId("AttributesTable"));
            }
        }

        public void AppendUnusedControlsAbtractLayoutContent(StringBuilder sb, XmlNode contentContainer)
        {
            // A null container is treated as having no table, so the table is emitted. If a table
            // with this control name is already inside the container, SelectSingleNode finds it
            // and nothing is appended.
            if (contentContainer == null ||
                contentContainer.SelectSingleNode(this.AttributesTableXpathSearchExpression)==null )
            {
                // The helpers are called in nesting order: the cell opens, then the table, then
                // the row opens and closes, and finally the table and cell close. Changing this
                // order would leave the fragment unbalanced.
                sb.Append(SDLayoutHelper.BeginTableCell());
                sb.Append(SDLayoutHelper.BeginTable(this.GetControlNameFromId("AttributesTable")));

                // The row is begun and ended with nothing in between, so the table comes out with
                // one row and no cells.
                sb.Append(SDLayoutHelper.BeginTableRow());
                sb.Append(SDLayoutHelper.EndTableRow());

                sb.Append(SDLayoutHelper.EndTable());
                sb.Append(SDLayoutHelper.EndTableCell());
            }

        }
		#endregion

        #region IGenerator implementation
        /// <summary>
        /// The getHelpPageId function returns the topic id for the web help
        /// </summary>
        /// <returns>The topic id in the help</returns>
        public override int GetHelpPageId()
        {
            // Fixed help topic id for this node type, returned unchanged on every call.
            return 20793;
        }
        #endregion
    }
}
