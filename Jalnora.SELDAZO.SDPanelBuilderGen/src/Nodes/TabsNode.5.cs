/*
 * Models a tab container node in a panel designer and turns it into layout markup. Its caption is
 * its internal name when one is set, and a default Caption is built from that name by spacing out
 * camel-case words. GetLayout copies a template tab element from the given layout document and
 * stamps the copy with a fresh id, a control name and visibility settings. It then fills the copy
 * with the layout markup that each child TabNode produces.
 */
using LanviRa.Resources;
using LanviRa.Utils.IoC;
using Jalnora.Common.Extensions;
using Jalnora.Common.Helpers;
using Jalnora.Common.Ide.ToolWindows.Avt;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Controls.DataSource;
using Jalnora.SELDAZO.Common.Controls.EditorControls;
using Jalnora.SELDAZO.Common.Controls.Grid;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Controls;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Common;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.Packages.Patterns;
using GarmeLin.WorkWithDevices.WebMap.SDPanels;
using System;
using System.ComponentModel;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [ControlDef("TabsControl", ControlType_Enum.Container, ControlVisibilityType_Enum.Fixed, "Tabs_{InternalName}")]
    [NodeDefinitionAttribute("Tabs", false, "LanviRa.Resources.Icons, Tabs",typeof(LanviRa.Resources.Icons),
        InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
    public class TabsNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue
    {
        public override string  InternalCaption
        {
            get 
            {
                // An empty name counts as unset, so both null and "" fall back to the base
                // caption.
                if (!string.IsNullOrEmpty(InternalName))
                {
                    return InternalName;
                }
                else 
                {
                    return base.InternalCaption;
                }
            }
        }

        #region Properties

        /// <summary>
        /// Gets or sets the InvisibleMode of Tabs Control.
        /// </summary>
        [NodePropertyDefinition()]
        [DefaultValue(InvisibleModeEnum.KeepSpace)]
        [Category("Appearance")]
        public InvisibleModeEnum InvisibleMode 
        {
            get
            {
                return GetPropertyValue<InvisibleModeEnum>("InvisibleMode");
            }
            set
            {
                SetPropertyValue("InvisibleMode", value);
            }
        }

        #endregion

        #region INodeIsVisibleProperty Members

        /// <summary>
        /// Every property is reported visible, whatever its name or the bag's contents.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            return true;
        }

        #endregion

        #region INodeGetDefaultValue Members

        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            // Only Caption gets a default here. Other names return false with a null value, so
            // callers keep their own defaults.
            if (propertyName == "Caption")
            {
                // Inserts a space wherever a lowercase letter is followed by an uppercase one, so
                // "MainTabs" becomes "Main Tabs". A run of capitals such as "XMLTabs" has no such
                // pair and is left as it is.
                value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
                return true;
            }
            value = null;
            return false;
        }

        #endregion

        #region ISDLayoutGenerator members

        public string GetLayout(Jalnora.SELDAZO.ObjectDesigner.Interop.LayoutSize s, System.Xml.XmlNode layoutRoot)
        {
            // The leading // searches the whole document, and the first tab element whose
            // controlName is Tabs becomes the template.
            XmlNode node = layoutRoot.SelectSingleNode("//tab[@controlName=\"Tabs\"]");
            
            if (node == null)
                throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainTabControls);

            // Cloning leaves the template in layoutRoot unchanged, so later calls and other nodes
            // still find it intact.
            node = node.Clone();
            // A new Guid is drawn on each call, so generating the layout again gives a different
            // id.
            SDLayoutHelper.SetProperty(node, "id", Guid.NewGuid());
            SDLayoutHelper.SetProperty(node, "controlName", GetControlNameFromId("TabsControl"));
            SDLayoutHelper.SetProperty(node, "visible", true);
            SDLayoutHelper.SetProperty(node, "enabled", true);
            SDLayoutHelper.SetProperty(node, "invisibleMode", InvisibleMode);

            StringBuilder sb = new StringBuilder();
            foreach (TabNode tn in GetChildrenByType<TabNode>())
            {
                sb.Append(tn.GetLayout(s, layoutRoot));
            }

            // This replaces any children the template carried. With no TabNode children, the
            // element ends up empty.
            node.InnerXml = sb.ToString();

            return node.OuterXml;
        }
        
        #endregion

        #region HelpDescription
        public override int GetHelpPageId()
        {                        
            return 19924;
        }
        #endregion

    }
}
