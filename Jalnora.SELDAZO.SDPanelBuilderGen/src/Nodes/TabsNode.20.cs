/*
 * Represents a tabs container in the panel designer and produces its layout XML. The caption comes
 * from InternalName, and a default caption is built by splitting that name into words.
 * InvisibleMode is read from and written to the node's property store. GetLayout clones a tab
 * template from the layout document, sets its properties, and fills it with the layouts of its
 * TabNode children.
 */
using System;
using System.Text;
using System.Xml;
using System.ComponentModel;

using Jalnora.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;

using LanviRa.Resources;


using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinition(name: "Tabs",
                    canDelete: false,
                    iconResourceName: "LanviRa.Resources.Icons, Tabs",
                    iconResourceAssembly: typeof(Icons),
                    InternalNameVisible = true,
                    InternalNameDescription = "ControlName",
                    CaptionProperties = "InternalName")]
    [ControlDef("TabsControl", ControlType_Enum.Control, ControlVisibilityType_Enum.AftersplitLayout, "Tabs_{InternalName}", false)]
    public class TabsNode : Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue
    {
        #region Properties

        /// <summary>
        /// Falls back to the base caption while InternalName is null or empty, so an unnamed node
        /// still shows a caption.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                if (string.IsNullOrEmpty(InternalName))
                {
                    return base.InternalCaption;
                }

                return InternalName;
            }
        }

        /// <summary>
        /// The value lives in the property store under the key "InvisibleMode" rather than in a
        /// field, and KeepSpace is declared as its default.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Appearance")]
        [DefaultValue(InvisibleModeEnum.KeepSpace)]
        public InvisibleModeEnum InvisibleMode
        {
            get
            {
                return GetPropertyValue<InvisibleModeEnum>("InvisibleMode");
            }
            set
            {
                // Para que se guarde el tipo correctamente tengo que asignarle el valor al nodo xpz de esta matera
                this.SetPropertyValue("InvisibleMode", value);
            }
        }


        #endregion Properties

        /// <summary>
        /// Reports every property as visible, whatever its name or bag.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            return true;
        }


        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            if(propertyName == "Caption")
            {
                // Puts a space between a lowercase letter and the uppercase letter after it, so
                // "MainTabs" becomes "Main Tabs". Only ASCII a-z and A-Z match.
                value = System.Text.RegularExpressions.Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
                return true;
            }        
            
            // No default is supplied for any property other than Caption.
            value = null;
            return false;
        }

        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            // The leading "//" searches the whole document and takes the first tab element whose
            // controlName is "Tabs".
            XmlNode container = layoutRoot.SelectSingleNode("//tab[@controlName=\"Tabs\"]");
            if (container != null)
            {
                // Works on a deep copy so the template stays unchanged for later calls.
                XmlNode tabsNode = container.Clone();
                SDLayoutHelper.SetProperty(tabsNode, "visible", true);
                SDLayoutHelper.SetProperty(tabsNode, "enabled", true);
                SDLayoutHelper.SetProperty(tabsNode, "invisibleMode", InvisibleMode);
                // A new id is created on each call, so two generations of the same node never
                // share one.
                SDLayoutHelper.SetProperty(tabsNode, "id", Guid.NewGuid());
                StringBuilder tabsChildrenLayout = new StringBuilder();
                foreach (TabNode child in base.GetChildrenByType<TabNode>())
                {
                    tabsChildrenLayout.Append(child.GetLayout(s, layoutRoot));
                }
                // Replaces whatever children the template copy had. The combined child layouts
                // must parse as an XML fragment.
                tabsNode.InnerXml = tabsChildrenLayout.ToString();
                // Overwrites the "Tabs" value that was used to find the template.
                SDLayoutHelper.SetProperty(tabsNode, "controlName", GetControlNameFromId("TabsControl"));
                return tabsNode.OuterXml;
            }
            else
            {
                throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainTabControls);
            }
        }

        public override int GetHelpPageId()
        {
            return 19924;
        }
    }
}
