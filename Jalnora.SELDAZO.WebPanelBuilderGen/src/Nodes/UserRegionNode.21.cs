/*
 * Renders a user region of a web panel in two forms. GetWebForm wraps the markup of the matching
 * div from the editable HTML content in a themed section. GetAbstractWebForm builds a layout
 * section named after the node's UserRegion control. It reuses an existing section if one is
 * found, and otherwise wraps either a matching table or a placeholder text block. GetDefaultValue
 * and the abstract path both cast the FormDesignerPart root element to WebFormNode. The abstract
 * path also registers state on that root.
 */
using System.ComponentModel;
using System.Text;
using Jalnora.Architecture.Common;
using Jalnora.Architecture.Common.Services;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.Helpers;
using System.Xml;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinitionAttribute("UserRegion", false, "LanviRa.Resources.Icons, UserRegion", typeof(LanviRa.Resources.Icons), InternalNameDescription = "Id", InternalNameVisible = false)]
    [ControlDefAttribute("UserRegion", ControlType_Enum.WebPanel, ControlVisibilityType_Enum.AddToLayout, "I_UserRegion_{InternalName}", true)]
    [ControlDefAttribute("AuxTextBlock", ControlType_Enum.WebPanel, ControlVisibilityType_Enum.AddToLayout, "I_UserRegion_TextBlock_{InternalName}", true)]
    public class UserRegionNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue
    {
        [NodePropertyDefinition]
        [BaseClassType(BaseClassTypesEnum.Section)]
        [Description("Class")]
        [Category("Appearance")]
        [BaseDesignerNodeDefaultValueResolver("")]
        public ClassType Theme
        {
            get { return (ClassType)GetClassType(this, "Theme"); }
            set { SetPropertyValue("Theme", value); }
        }

        #region IWebFormGenerator Members

        /// <summary>
        /// Only "Theme" gets a default, so any other name returns false with value null. With the
        /// WebForm generator the default is "Section". With any other generator it is
        /// "Section_UserRegionEdit".
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;
            if (propertyName == "Theme")
            {
                value = ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.WebForm ? "Section" : "Section_UserRegionEdit");
            }
            return (value != null);
        }

        public string GetWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(WebFormHelper.BeginSection(this.InternalName, Theme != null ? Theme.ToString() : string.Empty));

            if (webFormPart.EditableContent != null)
            {
                XmlDocument xmlDocument = new XmlDocument();
                xmlDocument.LoadXml(webFormPart.EditableContent);
                // Matches a lowercase or an uppercase div whose id equals InternalName. Only the
                // first match is used.
                XmlNode subDivNode = xmlDocument.SelectSingleNode(string.Format("//div[@id=\"{0}\"] | //DIV[@id=\"{0}\"]", this.InternalName)) as XmlNode;
                if (subDivNode != null)
                {
                    // InnerXml drops the div wrapper itself, because BeginSection and EndSection
                    // supply the new wrapper. If nothing matches, an empty section is produced.
                    sb.Append(subDivNode.InnerXml);
                }
            }
            sb.Append(WebFormHelper.EndSection());
            return sb.ToString();
        }

        public string GetAbstractWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            string userRegionControlName = (string)this.GetControlNameFromId("UserRegion");
            (this.FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(userRegionControlName);

            // When EditableContent is null the document stays empty, both lookups return null, and
            // the placeholder branch runs.
            XmlDocument xmlDocument = new XmlDocument();
            // As in GetWebForm, EditableContent is loaded only when present.
            if (webFormPart.EditableContent != null)
                xmlDocument.LoadXml(webFormPart.EditableContent);
            XmlNode sectionNode = xmlDocument.SelectSingleNode("//section[@controlName=\"" + userRegionControlName + "\"]") as XmlNode;

            if (sectionNode != null)
            {
                this.AddReferencedHTMLForms(xmlDocument, sectionNode);
                // An existing section is returned unchanged apart from remapped form ids, without
                // the Begin/End section wrappers.
                return sectionNode.OuterXml;
            }

            sb.Append(WebLayoutHelper.BeginSection(userRegionControlName, Theme != null ? Theme.ToString() : string.Empty));

            XmlNode innerrControlNode = xmlDocument.SelectSingleNode("//table[@controlName=\"" + userRegionControlName + "\"]") as XmlNode;
            if (innerrControlNode != null)
            {
                // The suffix stops the nested table from sharing its control name with the section
                // opened above. The rename happens before OuterXml is read, so the output carries
                // the new name.
                innerrControlNode.Attributes["controlName"].Value = userRegionControlName + "migratedUserRegionControlName";
                this.AddReferencedHTMLForms(xmlDocument, innerrControlNode);

                sb.Append(WebLayoutHelper.BeginSectionItem());
                sb.Append(innerrControlNode.OuterXml);
                sb.Append(WebLayoutHelper.EndSectionItem());
            }
            else
            {
                sb.Append(WebLayoutHelper.BeginSectionItem());
                // Placeholder content, named by the AuxTextBlock control, used when no matching
                // table exists.
                sb.Append(WebLayoutHelper.TextBlock((string)this.GetControlNameFromId("AuxTextBlock"), null, "User Region placeholder - Replace this textblock with the section's content"));
                sb.Append(WebLayoutHelper.EndSectionItem());
            }

            sb.Append(WebLayoutHelper.EndSection());
            return sb.ToString();
        }

        /// <summary>
        /// For each html descendant of node, this looks up the Form element in the whole document
        /// whose id equals the html node's formId. It adds that form's inner XML to the root as a
        /// new HTML form section and rewrites formId to the returned number. For example, formId
        /// "3" becomes "7" if AddHTMLFormSection returns 7. Each html node is expected to carry a
        /// formId that has a matching Form.
        /// </summary>
        private void AddReferencedHTMLForms(XmlDocument xmlDocument, XmlNode node)
        {
            XmlNode formNode;
            int formSectionId;
            foreach (XmlNode htmlNode in node.SelectNodes(".//html"))
            {
                formNode = xmlDocument.SelectSingleNode("//Form[@id=\"" + htmlNode.Attributes["formId"].Value + "\"]") as XmlNode;

                formSectionId = ((WebFormNode)this.FormDesignerPart.RootElement).AddHTMLFormSection(formNode.InnerXml);

                htmlNode.Attributes["formId"].Value = formSectionId.ToString();
            }
        }

        #endregion

        #region INodeHelpPage Members

        /// <summary>
        /// Returns a fixed help page id for this node type.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 19931;
        }

        #endregion
    }
}
