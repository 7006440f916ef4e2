/*
 * Defines a tabs container node for the panel designer and turns it into layout XML. GetLayout
 * copies a tab template element from the given layout document and stamps it with a fresh id, the
 * control name, visibility flags and the InvisibleMode setting. It then fills that copy with the
 * layout of each child TabNode, joined in order. GetDefaultValue derives a caption from
 * InternalName, and InternalCaption shows the internal name once one is set.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using LanviRa.Resources;
using Artech.Common.Properties;
using System.Text.RegularExpressions;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinition("Tabs", false, "Tabs", InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
    [ControlDef("TabsControl", ControlType_Enum.LayoutGroup, ControlVisibilityType_Enum.SDPanelOnly, "Tabs_{InternalName}", false)]
    public class TabsNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty,ISDLayoutGenerator
    {
        public override string InternalCaption
        {
            get
            {
                // Falls back to the base caption when InternalName is null or empty.
                return (string.IsNullOrEmpty(InternalName)) ? base.InternalCaption : InternalName;
            }
        }

        [DefaultValue(InvisibleModeEnum.KeepSpace)]
        [Category("Appearance")]
        [NodePropertyDefinition]
        public InvisibleModeEnum InvisibleMode
        {
            get
            {
                // The value lives in the node's property bag under the key "InvisibleMode"; the
                // DefaultValue attribute marks KeepSpace as its default.
                return GetPropertyValue<InvisibleModeEnum>("InvisibleMode");
            }
            set { SetPropertyValue("InvisibleMode", value); }
        }
        
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Every property is reported as visible, whatever its name.
            return true;
        }

        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            if (propertyName == "Caption")
            {
                // Inserts a space wherever a lowercase letter is followed by an uppercase one, so
                // an InternalName of "MainTabs" yields the caption "Main Tabs".
                value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
                return true;
            }
            // No other property has a computed default here.
            value = null;
            return false;
        }

        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            // The leading // searches the whole document, not just below layoutRoot, and takes the
            // first matching tab element.
            XmlNode outerGrp = layoutRoot.SelectSingleNode("//tab[@controlName=\"Tabs\"]");
            if (outerGrp == null)
            {
                throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainTabControls);
            }
            // Cloning keeps the edits below out of the template itself, so repeated calls each
            // start from the same element with a new Guid id.
            outerGrp = outerGrp.Clone();
            SDLayoutHelper.SetProperty(outerGrp, "id", Guid.NewGuid());
            SDLayoutHelper.SetProperty(outerGrp, "controlName", GetControlNameFromId("TabsControl"));
            SDLayoutHelper.SetProperty(outerGrp, "visible", true);
            SDLayoutHelper.SetProperty(outerGrp, "enabled", true);
            SDLayoutHelper.SetProperty(outerGrp, "invisibleMode", InvisibleMode);
            StringBuilder b = new StringBuilder();
            foreach (TabNode n in GetChildrenByType<TabNode>())
            {
                b.Append(n.GetLayout(s, layoutRoot));
            }
            // Replacing InnerXml drops whatever children the template had, leaving only the child
            // tabs' layouts.
            outerGrp.InnerXml = b.ToString();
            return outerGrp.OuterXml;
        }

        public override int GetHelpPageId()
        {
            return 19924;
        }
    }
}
