/*
 * Turns a user region on a web panel into generated markup, reusing existing content wherever a
 * previous form holds it. GetDefaultValue chooses the default section class from the root form's
 * generator. GetWebForm wraps the inner HTML of the div whose id matches the node in a section.
 * GetAbstractWebForm builds a layout section and tries sources in order: an existing section with
 * the same control name, then a table to migrate, then the div of a GxMultiForm document, and
 * finally a placeholder text block. AddReferencedHTMLForms copies each HTML form those parts refer
 * to into the root WebFormNode and rewrites their references.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;

using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Expressions;
using Artech.Genexus.Common.Expressions.Nodes;
using Artech.Common.Properties;
using System.Xml;

using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Genexus.Common.Exceptions;
using Artech.Common.Diagnostics;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("UserRegion", false, "LanviRa.Resources.Icons, UserRegion", typeof(LanviRa.Resources.Icons), InternalNameDescription = "Id", InternalNameVisible = false)]
    [ControlDef("AuxTextBlock", ControlType_Enum.Container, ControlVisibilityType_Enum.Hidden, "I_UserRegion_TextBlock_{InternalName}", true)]
    [ControlDef("UserRegion", ControlType_Enum.Container, ControlVisibilityType_Enum.Hidden, "I_UserRegion_{InternalName}", true)]
    public class UserRegionNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue
    {
        [Description("Class")]
        [BaseDesignerNodeDefaultValueResolver("")]
        [Category("Appearance")]
        [NodePropertyDefinition]
        [BaseClassType(BaseClassTypesEnum.DivSection)]
        public ClassType Theme
        {
            get { return GetClassType(this, "Theme"); }
            set { SetPropertyValue("Theme", value); }
        }
        /// <summary>
        /// Answers only for "Theme" and returns true when it has set a value. Every other property
        /// name returns false with value null.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;

            if (propertyName == "Theme")
                value = (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.GeneXusTransaction ? "Section" : "Section_UserRegionEdit";

            return (value != null);
        }


        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder responseText = new StringBuilder();

            // A null Theme produces a section with an empty class.
            responseText.Append(WebFormHelper.BeginSection(InternalName, Theme != null ? Theme.ToString() : String.Empty));

            if (webFormPart.EditableContent != null)
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(webFormPart.EditableContent);
                // The union matches both lowercase and uppercase div tags, and SelectSingleNode
                // keeps the first match in document order.
                XmlNode node = doc.SelectSingleNode(string.Format("//div[@id=\"{0}\"] | //DIV[@id=\"{0}\"]", InternalName));

                // InnerXml copies the children without the div itself. If no div matches, the
                // section is emitted empty.
                if (node != null)
                    responseText.Append(node.InnerXml);
            }

            responseText.Append(WebFormHelper.EndSection());
            return responseText.ToString();
        }


        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            string name = this.GetControlNameFromId("UserRegion");

            WebFormNode webFormNode = this.FormDesignerPart.RootElement as WebFormNode;
            // The section name is recorded on the root form before any output is built, so it is
            // listed whichever path runs below.
            webFormNode.NonDeletableTables.Add(name);

            // When EditableContent is null the document stays empty. Every query below then
            // returns null, DocumentElement is null, and the placeholder path is taken.
            XmlDocument doc = new XmlDocument();
            // As in GetWebForm, EditableContent is only loaded when it is not null.
            if (webFormPart.EditableContent != null)
                doc.LoadXml(webFormPart.EditableContent);

            // An existing section with this control name is returned as it is, with no new
            // wrapper. Its referenced HTML forms are registered first, because OuterXml must carry
            // the rewritten formId values.
            XmlNode htmlFormParent = doc.SelectSingleNode(string.Concat("//section[@controlName=\"", name, "\"]"));
            if (htmlFormParent != null)
            {
                AddReferencedHTMLForms(doc, htmlFormParent);
                return htmlFormParent.OuterXml;
            }

            bool containsNode = false;
            StringBuilder responseText = new StringBuilder();
            responseText.Append(WebLayoutHelper.BeginSection(name, Theme != null ? Theme.ToString() : String.Empty));

            XmlNode userRegionNode = doc.SelectSingleNode(string.Concat("//table[@controlName=\"", name, "\"]"));
            if (userRegionNode != null)
            {
                containsNode = true;
                // Appending the suffix keeps the migrated table's control name different from the
                // section it is placed in, which uses the plain name.
                userRegionNode.Attributes["controlName"].Value = name + "migratedUserRegionControlName";
                AddReferencedHTMLForms(doc, userRegionNode);
                responseText.Append(WebLayoutHelper.BeginSectionItem());
                responseText.Append(userRegionNode.OuterXml);
                responseText.Append(WebLayoutHelper.EndSectionItem());
            }
            else if (doc.DocumentElement != null && doc.DocumentElement.Name == "GxMultiForm")
            {
                XmlNode node = doc.SelectSingleNode(string.Format("//div[@id=\"{0}\"] | //DIV[@id=\"{0}\"]", InternalName));
                if (node != null && !string.IsNullOrEmpty(node.InnerXml))
                {
                    containsNode = true;
                    int formId = webFormNode.AddHTMLFormSection(node.InnerXml);
                    responseText.Append(WebLayoutHelper.BeginSectionItem());
                    responseText.Append(WebLayoutHelper.Html(name + "_html", formId));
                    responseText.Append(WebLayoutHelper.EndSectionItem());
                }
            }

            // If no source supplied content, a text block fills the section so it is never empty.
            if (!containsNode)
            {
                responseText.Append(WebLayoutHelper.BeginSectionItem());
                responseText.Append(WebLayoutHelper.TextBlock(this.GetControlNameFromId("AuxTextBlock"), null, "User Region placeholder - Replace this textblock with the section's content"));
                responseText.Append(WebLayoutHelper.EndSectionItem());
            }

            responseText.Append(WebLayoutHelper.EndSection());
            return responseText.ToString();
        }

        /// <summary>
        /// For each descendant html element, this finds the Form in the whole document whose id
        /// equals its formId and registers that Form's inner XML on the root form. It then
        /// overwrites formId with the new index. Because the change is made in place, callers must
        /// read OuterXml only after this runs. For example, a formId of "3" becomes whatever index
        /// AddHTMLFormSection returns.
        /// </summary>
        private void AddReferencedHTMLForms(XmlDocument xmlDocument, XmlNode node)
        {
            foreach (XmlNode htmlFormNodeUsed in node.SelectNodes(".//html"))
            {
                XmlNode htmlFormNode = xmlDocument.SelectSingleNode("//Form[@id=\"" + htmlFormNodeUsed.Attributes["formId"].Value + "\"]");

                int newIndex = (FormDesignerPart.RootElement as WebFormNode).AddHTMLFormSection(htmlFormNode.InnerXml);

                htmlFormNodeUsed.Attributes["formId"].Value = newIndex.ToString();
            }
        }

        public override int GetHelpPageId()
        {
            return 19931;
        }
    }
}
