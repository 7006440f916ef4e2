/*
 * Designer node for a user region, which renders its content in two forms using the web form
 * part's editable XML. GetWebForm copies the inner markup of the div whose id equals InternalName
 * into a section. GetAbstractWebForm first registers the control name with the root WebFormNode.
 * It then reuses an existing section with that control name, or wraps a matching table or a
 * placeholder text block in a new section. Both layout paths re-register any referenced HTML forms
 * through AddReferencedHTMLForms. The Theme class falls back to a default chosen by the root
 * form's generator.
 */
using System;
using System.ComponentModel;
using System.Text;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Genexus.Common.Parts;
using System.Xml;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Generator;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("UserRegion", false, "LanviRa.Resources.Icons, UserRegion", typeof (Icons), InternalNameDescription = "Id", InternalNameVisible = false)]
    [ControlDef("UserRegion", ControlType_Enum.Web, ControlVisibilityType_Enum.Visible, "I_UserRegion_{InternalName}", true),
    ControlDef("AuxTextBlock", ControlType_Enum.Web, ControlVisibilityType_Enum.Visible, "I_UserRegion_TextBlock_{InternalName}", true)]
    public class UserRegionNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue
    {
        [NodePropertyDefinition, BaseClassType(BaseClassTypesEnum.Section), Category("Appearance"), Description("Class")]
        [BaseDesignerNodeDefaultValueResolver("")]
        public ClassType Theme
        {
            get { return (ClassType)GetClassType(this, "Theme"); }
            set { SetPropertyValue("Theme", value); }
        }

        /// <summary>
        /// Answers only for "Theme": it gives "Section" when the root WebFormNode uses the GeneXus
        /// generator and "Section_UserRegionEdit" otherwise. Any other name leaves value null and
        /// returns false.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;
            if (propertyName == "Theme")
            {
                value = (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.GeneXus ? "Section" : "Section_UserRegionEdit";
            }
            return value != null;
        }

        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            // A null Theme produces an empty class string.
            sb.Append(WebFormHelper.BeginSection(this.InternalName, this.Theme != null ? this.Theme.ToString() : string.Empty));
            if (webFormPart.EditableContent != null)
            {
                XmlDocument xmlDocument = new XmlDocument();
                xmlDocument.LoadXml(webFormPart.EditableContent);
                // XPath is case sensitive, so both div and DIV are tried. For example,
                // InternalName "R1" matches <div id="R1"> or <DIV id="R1">. Only the inner markup
                // is copied, so the div itself is replaced by the section wrapper.
                XmlNode divNode = xmlDocument.SelectSingleNode(String.Format("//div[@id=\"{0}\"] | //DIV[@id=\"{0}\"]", this.InternalName));
                if (divNode != null)
                {
                    sb.Append(divNode.InnerXml);
                }
            }
            sb.Append(WebFormHelper.EndSection());
            return sb.ToString();
        }

        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();

            string controlName = (string)GetControlNameFromId("UserRegion");
            (this.FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(controlName);

            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.LoadXml(webFormPart.EditableContent);

            // A section already carrying this control name is returned as-is, with no new wrapper;
            // only its form ids are rewritten.
            XmlNode sectionNode = xmlDocument.SelectSingleNode("//section[@controlName=\"" + controlName + "\"]");
            if (sectionNode != null)
            {
                this.AddReferencedHTMLForms(xmlDocument, sectionNode);
                return sectionNode.OuterXml;
            }

            sb.Append(WebLayoutHelper.BeginSection(controlName, this.Theme != null ? this.Theme.ToString() : string.Empty));
            XmlNode tableNode = xmlDocument.SelectSingleNode("//table[@controlName=\"" + controlName + "\"]");

            if (tableNode != null)
            {
                // The wrapped table is renamed so it does not share the new section's control
                // name. For example, "UserRegion1" becomes
                // "UserRegion1migratedUserRegionControlName".
                tableNode.Attributes["controlName"].Value = controlName + "migratedUserRegionControlName";
                this.AddReferencedHTMLForms(xmlDocument, tableNode);

                sb.Append(WebLayoutHelper.BeginSectionItem());
                sb.Append(tableNode.OuterXml);
                sb.Append(WebLayoutHelper.EndSectionItem());
            }
            else
            {
                sb.Append(WebLayoutHelper.BeginSectionItem());
                sb.Append(WebLayoutHelper.TextBlock((string)GetControlNameFromId("AuxTextBlock"), null, "User Region placeholder - Replace this textblock with the section's content"));
                sb.Append(WebLayoutHelper.EndSectionItem());
            }
            sb.Append(WebLayoutHelper.EndSection());

            return sb.ToString();
        }

        /// <summary>
        /// Finds each descendant html element and copies the inner XML of the Form whose id equals
        /// its formId into the root node's HTML form sections. It then rewrites formId to the
        /// returned id. The node is changed in place, so both callers run this before reading
        /// OuterXml.
        /// </summary>
        private void AddReferencedHTMLForms(XmlDocument xmlDocument, XmlNode node)
        {
            foreach (XmlNode htmlNode in node.SelectNodes(".//html"))
            {
                XmlNode htmlFormNode = xmlDocument.SelectSingleNode("//Form[@id=\"" + htmlNode.Attributes["formId"].Value + "\"]");
                int newFormId = (this.FormDesignerPart.RootElement as WebFormNode).AddHTMLFormSection(htmlFormNode.InnerXml);

                htmlNode.Attributes["formId"].Value = newFormId.ToString();
            }
        }

        public override int GetHelpPageId()
        {
            return 19931;
        }
    }
}
