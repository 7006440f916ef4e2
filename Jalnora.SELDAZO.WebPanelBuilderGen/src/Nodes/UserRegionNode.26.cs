/*
 * Renders a user-editable web panel region in two forms. GetWebForm wraps the stored div content
 * in a section. GetAbstractWebForm builds a layout section in one of three ways: it reuses a
 * stored section, moves a matching table into a new section, or inserts a placeholder text block.
 * Both read the section's class from Theme, whose default GetDefaultValue picks from the root web
 * form's generator. Every path that reads the root casts FormDesignerPart.RootElement to
 * WebFormNode.
 */
using System.ComponentModel;
using System.Text;
using System.Xml;
using Artech.Common.Properties;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("UserRegion", false, "LanviRa.Resources.Icons, UserRegion", typeof(Icons), InternalNameDescription = "Id", InternalNameVisible = false)]
    [ControlDef("UserRegion", ControlType_Enum.Other, ControlVisibilityType_Enum.Other, "I_UserRegion_{InternalName}", true)]
    [ControlDef("AuxTextBlock", ControlType_Enum.Other, ControlVisibilityType_Enum.Other, "I_UserRegion_TextBlock_{InternalName}", true)]
    public class UserRegionNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue
    {
        [BaseClassType(BaseClassTypesEnum.WEB_THEME)]
        [NodePropertyDefinition]
        [Category("Appearance")]
        [Description("Class")]
        [BaseDesignerNodeDefaultValueResolver("")]
        public ClassType Theme
        {
            get { return GetClassType(this, "Theme"); }
            set { SetPropertyValue("Theme", value); }
        }

        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;
            if (propertyName == "Theme")
                value = ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.WebPanel) ? "Section" : "Section_UserRegionEdit";
            return value != null;
        }

        public string GetWebForm(WebFormPart webFormPart)
        {
            //stored section wrapper
            StringBuilder webForm = new StringBuilder();
            // An unset Theme gives an empty class name.
            webForm.Append(WebFormHelper.BeginSection(InternalName, Theme != null ? Theme.ToString() : string.Empty));
            //get stored section's control stored value
            if (webFormPart.EditableContent != null)
            {
                XmlDocument htmlDocument = new XmlDocument();
                htmlDocument.LoadXml(webFormPart.EditableContent);

                // The union matches a lowercase or uppercase div whose id equals InternalName, and
                // only the first match is used.
                var divNode = htmlDocument.SelectSingleNode(string.Format("//div[@id=\"{0}\"] | //DIV[@id=\"{0}\"]", InternalName));
                if (divNode != null)
                {
                    // InnerXml leaves out the div element itself, so only its children go inside
                    // the section.
                    webForm.Append(divNode.InnerXml);
                }
            }
            webForm.Append(WebFormHelper.EndSection());
            return webForm.ToString();
        }

        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            //stored section wrapper
            StringBuilder webForm = new StringBuilder();
            // The name is added to the root's list before any lookup, so it is recorded even when
            // a stored section is returned early.
            string storedSectionTable = GetControlNameFromId("UserRegion");
            (FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(storedSectionTable);

            //get stored section's control stored value
            XmlDocument htmlDocument = new XmlDocument();
            htmlDocument.LoadXml(webFormPart.EditableContent);
            // A stored section with this control name is returned as it is, after its forms are
            // registered again, and Theme is not applied to it.
            var sectionNode = htmlDocument.SelectSingleNode("//section[@controlName=\"" + storedSectionTable + "\"]");
            if (sectionNode != null)
            {
                AddReferencedHTMLForms(htmlDocument, sectionNode);
                return sectionNode.OuterXml;
            }

            webForm.Append(WebLayoutHelper.BeginSection(storedSectionTable, Theme != null ? Theme.ToString() : string.Empty));
            var tableNode = htmlDocument.SelectSingleNode("//table[@controlName=\"" + storedSectionTable + "\"]");
            if (tableNode != null)
            {
                // Appending the suffix keeps the moved table from sharing its control name with
                // the new section, so "X" becomes "XmigratedUserRegionControlName".
                tableNode.Attributes["controlName"].Value = storedSectionTable + "migratedUserRegionControlName";
                AddReferencedHTMLForms(htmlDocument, tableNode);
                webForm.Append(WebLayoutHelper.BeginSectionItem());
                webForm.Append(tableNode.OuterXml);
                webForm.Append(WebLayoutHelper.EndSectionItem());
            }
            else
            {
                webForm.Append(WebLayoutHelper.BeginSectionItem());
                // Used only when no section or table with this name exists, so the layout is never
                // empty.
                webForm.Append(WebLayoutHelper.TextBlock(GetControlNameFromId("AuxTextBlock"), null, "User Region placeholder - Replace this textblock with the section's content"));
                webForm.Append(WebLayoutHelper.EndSectionItem());
            }
            webForm.Append(WebLayoutHelper.EndSection());

            //return the processed output
            return webForm.ToString();
        }

        private void AddReferencedHTMLForms(XmlDocument xmlDocument, XmlNode node)
        {
            // Each html element should carry a formId that matches a Form element with the same id
            // in the same document.
            foreach (XmlNode htmlNode in node.SelectNodes(".//html"))
            {
                var formNode = xmlDocument.SelectSingleNode("//Form[@id=\"" + htmlNode.Attributes["formId"].Value + "\"]");
                // The root registers the form's content and returns a new id. Writing that id back
                // points the html element at the registered copy.
                int formId = (FormDesignerPart.RootElement as WebFormNode).AddHTMLFormSection(formNode.InnerXml);
                htmlNode.Attributes["formId"].Value = formId.ToString();
            }
        }

        public override int GetHelpPageId()
        {
            // Fixed help page id for this node type.
            return 19931;
        }
    }
}
