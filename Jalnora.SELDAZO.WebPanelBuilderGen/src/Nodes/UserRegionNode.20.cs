/*
 * Builds the markup for a user region, either as web form HTML or as abstract layout XML, and
 * reuses content the user has already edited in the form part. GetWebForm wraps the inner markup
 * of the div whose id equals InternalName in a section styled with the theme class.
 * GetAbstractWebForm first marks the region's control name as non-deletable on the root
 * WebFormNode. It then returns an existing section with that name unchanged, or otherwise wraps
 * either a legacy table of the same name or a placeholder text block in a new section. Nested html
 * elements have their formId remapped through the root node's HTML form sections, and the default
 * Theme depends on the root's generator.
 */
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Objects;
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
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [ControlDef("UserRegion", ControlType_Enum.GROUP, ControlVisibilityType_Enum.SUBFORM_ONLY, "I_UserRegion_{InternalName}", true)]
    [ControlDef("AuxTextBlock", ControlType_Enum.GROUP, ControlVisibilityType_Enum.SUBFORM_ONLY, "I_UserRegion_TextBlock_{InternalName}", true)]
    [NodeDefinition("UserRegion", false, "LanviRa.Resources.Icons, UserRegion", typeof(Icons), InternalNameDescription = "Id", InternalNameVisible = false)]
    public class UserRegionNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue
    {
        /// <summary>
        /// Supplies a default only for "Theme": "Section" when the root WebFormNode generates a
        /// view panel, and "Section_UserRegionEdit" otherwise. Any other property leaves value
        /// null, so the method returns false.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;
            if (propertyName == "Theme")
                value = (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.ViewPanel ? "Section" : "Section_UserRegionEdit";

            return value != null;
        }

        [BaseClassType(BaseClassTypesEnum.USERREGION)]
        [BaseDesignerNodeDefaultValueResolver("")]
        [NodePropertyDefinition]
        [Category("Appearance")]
        [Description("Class")]
        public ClassType Theme
        {
            // GetClassType may yield null, and both generators then pass an empty class name.
            get { return GetClassType(this, "Theme"); }
            set { SetPropertyValue("Theme", value); }
        }

        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder generatedWebForm = new StringBuilder();

            generatedWebForm.Append(WebFormHelper.BeginSection(this.InternalName, (Theme != null) ? Theme.ToString() : string.Empty));

            if (webFormPart.EditableContent != null)
            {
                XmlDocument xmldoc = new XmlDocument();
                xmldoc.LoadXml(webFormPart.EditableContent);
                // The XPath matches the id on a lowercase or uppercase div tag, and only the first
                // match is used.
                XmlNode container = xmldoc.SelectSingleNode(string.Format("//div[@id=\"{0}\"] | //DIV[@id=\"{0}\"]", this.InternalName));

                // With no matching container, or no edited content at all, the section is emitted
                // empty.
                if (container != null)
                    generatedWebForm.Append(container.InnerXml);
            }

            generatedWebForm.Append(WebFormHelper.EndSection());

            return generatedWebForm.ToString();
        }

        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder generatedWebForm = new StringBuilder();

            string userRegionControlName = (string)this.GetControlNameFromId("UserRegion");
            (FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(userRegionControlName);

            XmlDocument xmldoc = new XmlDocument();
            // With no edited content the document stays empty, both lookups find nothing, and the
            // placeholder branch runs.
            if (webFormPart.EditableContent != null)
                xmldoc.LoadXml(webFormPart.EditableContent);
            XmlNode node = xmldoc.SelectSingleNode("//section[@controlName=\"" + userRegionControlName + "\"]");
            if (node != null)
            {
                AddReferencedHTMLForms(xmldoc, node);
                // An existing section is returned whole after its html references are remapped, so
                // earlier edits survive regeneration.
                return node.OuterXml;
            }

            generatedWebForm.Append(WebLayoutHelper.BeginSection(userRegionControlName, (Theme != null) ? Theme.ToString() : string.Empty));

            XmlNode tableNode = xmldoc.SelectSingleNode("//table[@controlName=\"" + userRegionControlName + "\"]");
            if (tableNode != null)
            {
                //Some WebPanels don't use sections by default. We add it then modfied the id with the correct value
                tableNode.Attributes["controlName"].Value = userRegionControlName + "migratedUserRegionControlName";
                // The table was just renamed so that it no longer shares the new section's name;
                // for example, "Region1" becomes "Region1migratedUserRegionControlName".
                AddReferencedHTMLForms(xmldoc, tableNode);
                generatedWebForm.Append(WebLayoutHelper.BeginSectionItem());
                generatedWebForm.Append(tableNode.OuterXml);
                generatedWebForm.Append(WebLayoutHelper.EndSectionItem());
            }
            else
            {
                //Text block with message, will be replaced with the section's content in the clasif.
                //Even though not all themes require it, we leave it because this WebPanel is to be used with standard themes.
                generatedWebForm.Append(WebLayoutHelper.BeginSectionItem());
                generatedWebForm.Append(WebLayoutHelper.TextBlock(this.GetControlNameFromId("AuxTextBlock"), null, "User Region placeholder - Replace this textblock with the section's content"));
                generatedWebForm.Append(WebLayoutHelper.EndSectionItem());
            }

            generatedWebForm.Append(WebLayoutHelper.EndSection());

            return generatedWebForm.ToString();

        }

        /// <summary>
        /// For each html element under node, finds the Form element whose id equals its formId
        /// anywhere in the document. It passes that form's inner XML to the root node's
        /// AddHTMLFormSection and writes the returned value back as the new formId. The document is
        /// changed in place, which is why callers read OuterXml afterwards.
        /// </summary>
        private void AddReferencedHTMLForms(System.Xml.XmlDocument xmlDocument, XmlNode node)
        {
            XmlNode referencedDoc;
            foreach (XmlNode n in node.SelectNodes(".//html"))
            {
                referencedDoc = xmlDocument.SelectSingleNode("//Form[@id=\"" + n.Attributes["formId"].Value + "\"]");

                n.Attributes["formId"].Value = ((FormDesignerPart.RootElement as WebFormNode).AddHTMLFormSection(referencedDoc.InnerXml)).ToString();
            }
        }

        public override int GetHelpPageId()
        {
            return 19931;
        }
    }
}
