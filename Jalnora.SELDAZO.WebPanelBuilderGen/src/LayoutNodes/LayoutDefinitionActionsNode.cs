/*
 * Defines the designer node for an actions section of a dynamic web layout. It exposes the default
 * action type and the default button, image and text classes as node properties kept in the node's
 * property bag, and it shows all of them. It declares one table control through ControlDef and
 * uses that control's name to build XPath searches over the abstract layout and the HTML forms.
 * When neither search finds the table, AppendUnusedControlsAbtractLayoutContent writes an empty
 * placeholder table so the section still has a container.
 */
using System.Xml;
using System.Text;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;

using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes
{
    [NodeDefinition("LayoutDefinitionActions", false, "Actions", InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", Description = "Actions")]
    [ControlDef("AttributesTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Visible, "ActionsTable_{InternalName}", true)]
    public class LayoutDefinitionActionsNode : BaseDesignerNode, IDynamicLayoutDefinitionNode, INodeIsVisibleProperty
    {
        // The designer creates nodes through this constructor (parent and designer part), as for the SD panel's layout nodes.
        public LayoutDefinitionActionsNode(BaseDesignerNode parent, Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart formDesignerPart)
            : base(parent, formDesignerPart)
        {
        }

        /// <summary>
        /// The caption shown for the node is its internal name, which matches the CaptionProperties
        /// setting in NodeDefinition.
        /// </summary>
        public override string InternalCaption
        {
            get { return this.InternalName; }
        }

        [NodePropertyDefinition]
        [DefaultValue(ActionTypeEnum.Button)]
		public ActionTypeEnum DefaultType
        {
            get { return GetPropertyValue<ActionTypeEnum>("DefaultType"); }
            set { SetPropertyValue("DefaultType", value); }
        }

        [NodePropertyDefinition]
        [Category("Appearance")]
        [DefaultValue("Button_Standard")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
        public Jalnora.SELDAZO.ObjectDesigner.Types.ClassType DefaultButtonClass
        {
            // The value is read through GetClassType rather than GetPropertyValue, and the setter
            // stores it under the same key.
            get { return GetClassType(this, "DefaultButtonClass"); }
            set { SetPropertyValue("DefaultButtonClass", value); }
        }

        [NodePropertyDefinition]
        [Category("Appearance")]
        [DefaultValue("Image_Action")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
        public Jalnora.SELDAZO.ObjectDesigner.Types.ClassType DefaultImageClass
        {
            get { return GetClassType(this, "DefaultImageClass"); }
            set { SetPropertyValue("DefaultImageClass", value); }
        }

        [NodePropertyDefinition]
        [Category("Appearance")]
        [DefaultValue("Attribute")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
        public Jalnora.SELDAZO.ObjectDesigner.Types.ClassType DefaultTextClass
        {
            get { return GetClassType(this, "DefaultTextClass"); }
            set { SetPropertyValue("DefaultTextClass", value); }
        }

        #region INodeIsVisibleProperty Members

        /// <summary>
        /// Every property of this node is reported as visible, whatever the name or bag.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, Artech.Common.Properties.IPropertyBag propertyBag)
        {
            return true;
        }

        #endregion

        #region IDynamicLayoutDefinitionNode Members

        /// <summary>
        /// Reports this section as not optional in the dynamic layout.
        /// </summary>
        public bool Optional
        {
            get { return false; }
        }

        public string AttributesTableXpathSearchExpression
        {
            // The id "AttributesTable" is the one declared in ControlDef on this class. In the
            // abstract layout the table is a lowercase table element keyed by controlName, so a
            // control name T gives .//table[@controlName="T"].
            get { return @".//table[@controlName=""" + GetControlNameFromId("AttributesTable") + @"""]"; }
        }

        public string AttributesTableHTMLXpathSearchExpression
        {
            // HTML forms use an uppercase TABLE element keyed by id. XPath matching is
            // case-sensitive, so this expression and the abstract one cannot stand in for each
            // other.
            get { return @".//TABLE[@id=""" + GetControlNameFromId("AttributesTable") + @"""]"; }
        }

        public void AppendUnusedControlsAbtractLayoutContent(StringBuilder sb, XmlNode contentContainer, List<XmlNode> htmlForms)
        {
            // Nothing is appended when the table already exists, so an existing table is not
            // written a second time.
            if (!LayoutElementExists(contentContainer, htmlForms))
            {
                // The cell, table and row are opened and closed in nested order, giving a cell
                // that holds an empty table with one empty row. Reordering these appends would
                // produce unbalanced markup.
                sb.Append(WebLayoutHelper.BeginTableCell());
                sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId("AttributesTable"), null));
                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.EndTableRow());
                sb.Append(WebLayoutHelper.EndTable());
                sb.Append(WebLayoutHelper.EndTableCell());
            }
        }

        private bool LayoutElementExists(XmlNode contentContainer, List<XmlNode> htmlForms)
        {
            // The checks short-circuit. A null contentContainer yields false without reading
            // htmlForms, htmlForms is searched only when the abstract layout lacks the table, and
            // an empty list yields false.
            return (contentContainer != null &&
                (contentContainer.SelectSingleNode(AttributesTableXpathSearchExpression) != null
                ||
                htmlForms.Any(hf => hf.SelectSingleNode(AttributesTableHTMLXpathSearchExpression) != null)));
        }

        #endregion

        #region Override Methods

        public override int GetHelpPageId()
        {
            return (20793);
        }

        #endregion
    }
}
