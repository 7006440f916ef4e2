/*
 * Designer node for a user region, a section of a web panel whose content is carried over from
 * existing form markup rather than generated. GetWebForm wraps, in a section, the div whose id
 * equals the node's internal name. GetAbstractWebForm builds the layout form in one of three ways:
 * it reuses an existing section with the region's control name, migrates a legacy table of that
 * name, or lifts the region's div out of a GxMultiForm document into an HTML form section. Both
 * abstract paths register HTML forms with the root WebFormNode, which is shared across nodes, and
 * write the indices it returns into the output. GetDefaultValue supplies the Theme default, which
 * depends on the root's generator.
 */
using Artech.Common.Properties;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System.ComponentModel;
using System.Xml;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner;
using CommonWebFormHelper = Jalnora.SELDAZO.Common.Helpers.WebFormHelper;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("UserRegion", false, "UserRegion", InternalNameDescription="Id", InternalNameVisible=false)]
    [ControlDef("AuxTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.ReadOnly, "I_UserRegion_TextBlock_{InternalName}", true)]
    [ControlDef("UserRegion", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.ReadOnly, "I_UserRegion_{InternalName}", true)]
    public class UserRegionNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue
    {
        public UserRegionNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
            : base(parent, formDesignerPart)
        {
        }

        [Category("Appearance")]
        [Description("Class")]
        [BaseClassType(BaseClassTypesEnum.HyperlinkComponent)]
        [BaseDesignerNodeDefaultValueResolver("")]
        [NodePropertyDefinition]
        public ClassType Theme
        {
            get { return GetClassType(this, "Theme"); }
            set { SetPropertyValue("Theme", value); }
        }

        /// <summary>The region's own HTML (the web form conversion keeps a user control here).</summary>
        [NodePropertyDefinition]
        public string Html
        {
            get { return GetPropertyValue<string>("Html"); }
            set { SetPropertyValue("Html", value); }
        }

        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;

            // Only Theme has a default: "Section" with the GXUITv1 generator and
            // "Section_UserRegionEdit" with any other. For every other property, value stays null
            // and the method returns false.
            if (propertyName == "Theme")
                value = (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.GXUITv1 ?
                "Section" : "Section_UserRegionEdit";

            return value != null;
        }

        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();

            // A null Theme becomes an empty class name.
            sb.Append(CommonWebFormHelper.BeginSection(InternalName, Theme != null ? Theme.ToString() : string.Empty));

            // With no editable content, the section is emitted empty.
            if (webFormPart.EditableContent != null)
            {
                XmlDocument xmlDocument = new XmlDocument();
                xmlDocument.LoadXml(webFormPart.EditableContent);

                // Both lower- and upper-case div tags are matched because XPath names are
                // case-sensitive. Only the inner markup of the first match is copied, so the div
                // element itself is replaced by the section.
                XmlNode tableNode = xmlDocument.SelectSingleNode(string.Format("//div[@id=\"{0}\"] | //DIV[@id=\"{0}\"]", InternalName));

                if (tableNode != null)
                {
                    sb.Append(tableNode.InnerXml);
                }
            }

            sb.Append(CommonWebFormHelper.EndSection());

            return sb.ToString();
        }

        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            string tableContainerControlName = GetControlNameFromId("UserRegion");

            //Persist the GUID of the table being replaced by the user region contents, so that during generation it can be protected from deletion.
            (FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(tableContainerControlName);

            XmlDocument xmlDocument = new XmlDocument();

            // Null content leaves the document empty, so every lookup below returns null and the
            // placeholder path is taken.
            if (webFormPart.EditableContent != null)
                xmlDocument.LoadXml(webFormPart.EditableContent);

            // A section with the region's control name is already in layout form. It is returned
            // as is, after its referenced HTML forms are registered, and the wrapping below is
            // skipped.
            XmlNode tableNode = xmlDocument.SelectSingleNode("//section[@controlName=\"" + tableContainerControlName + "\"]");

            if (tableNode != null)
            {
                // This must run before OuterXml is read, because it rewrites formId attributes in
                // place.
                AddReferencedHTMLForms(xmlDocument, tableNode);
                return tableNode.OuterXml;
            }

            bool contentFound = false;
            StringBuilder content = new StringBuilder();

            content.Append(WebLayoutHelper.BeginSection(tableContainerControlName, Theme != null ? Theme.ToString() : string.Empty));

            XmlNode legacyTableNode = xmlDocument.SelectSingleNode("//table[@controlName=\"" + tableContainerControlName + "\"]");

            if (legacyTableNode != null)
            {
                contentFound = true;

                // The legacy table is nested inside the new section, which takes the original
                // control name. Appending a suffix to the table's name keeps the two elements from
                // sharing one name.
                legacyTableNode.Attributes["controlName"].Value = tableContainerControlName + "migratedUserRegionControlName";
                AddReferencedHTMLForms(xmlDocument, legacyTableNode);

                content.Append(WebLayoutHelper.BeginSectionItem());
                content.Append(legacyTableNode.OuterXml);
                content.Append(WebLayoutHelper.EndSectionItem());
            }
            else if (xmlDocument.DocumentElement != null && xmlDocument.DocumentElement.Name == "GxMultiForm")
            {
                XmlNode divNode = xmlDocument.SelectSingleNode(string.Format("//div[@id=\"{0}\"] | //DIV[@id=\"{0}\"]", InternalName));

                if (divNode != null && !string.IsNullOrEmpty(divNode.InnerXml))
                {
                    contentFound = true;

                    // The div markup is stored on the root as an HTML form section, and the
                    // returned index is what the Html element refers to.
                    int auxIndex = (FormDesignerPart.RootElement as WebFormNode).AddHTMLFormSection(divNode.InnerXml);

                    content.Append(WebLayoutHelper.BeginSectionItem());
                    content.Append(WebLayoutHelper.Html(GetControlNameFromId("UserRegion") + "_html", auxIndex));
                    content.Append(WebLayoutHelper.EndSectionItem());
                }
            }

            // Any case without content yields a single placeholder text block, so the section is
            // never left empty.
            if (!contentFound)
            {
                content.Append(WebLayoutHelper.BeginSectionItem());
                content.Append(WebLayoutHelper.TextBlock(GetControlNameFromId("AuxTextBlock"), null, "User Region placeholder - Replace this textblock with the section's content"));
                content.Append(WebLayoutHelper.EndSectionItem());
            }

            content.Append(WebLayoutHelper.EndSection());

            return content.ToString();
        }

        /// <summary>
        /// Copies each HTML form that the node's html elements point to into the root WebFormNode,
        /// then repoints each element at the index the root returns. For example, an html element
        /// with formId "F1" whose Form is registered at index 3 ends up with formId "3".
        /// </summary>
        private void AddReferencedHTMLForms(XmlDocument xmlDocument, XmlNode node)
        {
            XmlNodeList sectionNodes = node.SelectNodes(".//html");

            foreach (XmlNode sectionNode in sectionNodes)
            {
                // The lookup spans the whole document, so the referenced Form may sit anywhere,
                // not only inside node.
                XmlNode referencedHTMLFormNode =
                    xmlDocument.SelectSingleNode("//Form[@id=\"" + sectionNode.Attributes["formId"].Value + "\"]");

                //Send the Referenced Form to the Form Node so that the engine manages to include it in the generation process.
                int index = (FormDesignerPart.RootElement as WebFormNode).AddHTMLFormSection(referencedHTMLFormNode.InnerXml);

                //Adapt the Html node in the main provider, so that it points to the correct index in th form object.
                sectionNode.Attributes["formId"].Value = index.ToString();
            }
        }


        public override int GetHelpPageId()
        {
            return 19931;
        }
    }
}
