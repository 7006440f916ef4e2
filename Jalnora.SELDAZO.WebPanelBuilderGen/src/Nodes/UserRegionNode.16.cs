/*
 * A designer node for a user region that is emitted as a section when web forms are generated.
 * GetWebForm wraps the inner markup of the matching div from the editable HTML in a themed
 * section. GetAbstractWebForm builds a layout section: it returns an existing section with this
 * control name, or moves an old table into a new section, or falls back to a placeholder text
 * block. Both generators read Theme, and the layout path copies any embedded HTML forms into the
 * root WebFormNode through AddReferencedHTMLForms.
 */
using System.ComponentModel;
using System.Drawing.Design;
using System.Text;
using System.Xml;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.WebForm;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.Common.Helpers;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The two ControlDef templates are resolved from InternalName by
    /// GetControlNameFromId("UserRegion") and GetControlNameFromId("AuxTextBlock") in
    /// GetAbstractWebForm.
    /// </summary>
    [NodeDefinition("UserRegion", false, "LanviRa.Resources.Icons, UserRegion", typeof(LanviRa.Resources.Icons),
            InternalNameDescription = "Id",
            InternalNameVisible = false)]
    [ControlDef("UserRegion", ControlType_Enum.Composite, ControlVisibilityType_Enum.Editor, "I_UserRegion_{InternalName}", true)]
    [ControlDef("AuxTextBlock", ControlType_Enum.Composite, ControlVisibilityType_Enum.Editor, "I_UserRegion_TextBlock_{InternalName}", true)]
    public class UserRegionNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue
    {
        [NodePropertyDefinition, BaseClassType(BaseClassTypesEnum.WebComponent), Description("Class"), Category("Appearance"), BaseDesignerNodeDefaultValueResolver("")]
        public ClassType Theme
        {
            get { return (ClassType)GetClassType(this, "Theme"); }
            set { SetPropertyValue("Theme", value); }
        }

        /// <summary>
        /// Supplies a default only for Theme and returns true only then: "Section" when the root
        /// form uses the Section generator, otherwise "Section_UserRegionEdit".
        /// </summary>
        public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
        {
            value = null;

            if( propertyName == "Theme" )
                value = ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Section) ? "Section" : "Section_UserRegionEdit";


            return value != null;
        }

        #region IWebFormGenerator Members
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder htmlSection = new StringBuilder();
            htmlSection.Append(WebFormHelper.BeginSection(InternalName, Theme == null ? string.Empty : Theme.ToString()));

            if (webFormPart != null && webFormPart.EditableContent != null)
            {
                XmlDocument xml = new XmlDocument();
                xml.LoadXml(webFormPart.EditableContent);
                // XPath matching is case-sensitive, so both div spellings are tried; for
                // InternalName "R1" this selects the first //div[@id="R1"] or //DIV[@id="R1"] in
                // document order.
                XmlNode node = xml.SelectSingleNode(string.Format("//div[@id=\"{0}\"] | //DIV[@id=\"{0}\"]", InternalName));

                // With no matching div the result is an empty section, holding only the
                // BeginSection and EndSection markup.
                if (node != null)
                    htmlSection.Append(node.InnerXml);
            }

            htmlSection.Append(WebFormHelper.EndSection());

            return htmlSection.ToString();
        }
        #endregion IWebFormGenerator Members

        #region IAbstractWebFormGenerator Members
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder htmlSection = new StringBuilder();
            // Registering the name as non-deletable happens before any branch, so it applies
            // whichever path returns.
            string controlName = (string)GetControlNameFromId("UserRegion");

            (FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(controlName);

            XmlDocument xml = new XmlDocument();
            // Unlike GetWebForm, webFormPart itself is not checked for null here; with null
            // content the document stays empty, both lookups fail and the placeholder path runs.
            if (webFormPart.EditableContent != null)
                xml.LoadXml(webFormPart.EditableContent);

            // An already migrated section is returned as stored, without the Theme wrapper added
            // below.
            XmlNode node2 = xml.SelectSingleNode(string.Concat("//section[@controlName=\"", controlName, "\"]"));
            if (node2 != null)
            {
                AddReferencedHTMLForms(xml, node2);
                return (string)node2.OuterXml;
            }

            htmlSection.Append(WebLayoutHelper.BeginSection(controlName, Theme == null ? string.Empty : Theme.ToString()));

            XmlNode node = xml.SelectSingleNode(string.Concat("//table[@controlName=\"", controlName, "\"]"));
            if (node != null)
            {
                // The old table keeps its markup but gets a new controlName, for example "UR1"
                // becomes "UR1migratedUserRegionControlName", so it no longer shares the name
                // given to the new section.
                node.Attributes["controlName"].Value = string.Concat(controlName, "migratedUserRegionControlName");
                // The form ids are rewritten in place, so this must run before OuterXml is read.
                AddReferencedHTMLForms(xml, node);

                htmlSection.Append(WebLayoutHelper.BeginSectionItem());
                htmlSection.Append(node.OuterXml);
                htmlSection.Append(WebLayoutHelper.EndSectionItem());
            }
            else
            {
                htmlSection.Append(WebLayoutHelper.BeginSectionItem());
                htmlSection.Append(WebLayoutHelper.TextBlock((string)GetControlNameFromId("AuxTextBlock"), null, "User Region placeholder - Replace this textblock with the section's content"));
                htmlSection.Append(WebLayoutHelper.EndSectionItem());
            }

            htmlSection.Append(WebLayoutHelper.EndSection());
            return htmlSection.ToString();
        }
        #endregion IAbstractWebFormGenerator Members

        /// <summary>
        /// Each descendant html element needs a formId attribute and a Form with that id elsewhere
        /// in the same document; that form's inner XML is added to the root web form, and the
        /// returned id replaces the old formId.
        /// </summary>
        private void AddReferencedHTMLForms(XmlDocument xmlDocument, XmlNode node)
        {
            foreach (XmlNode child in node.SelectNodes(".//html"))
            {
                XmlNode referencedForm = xmlDocument.SelectSingleNode(string.Concat("//Form[@id=\"", child.Attributes["formId"].Value, "\"]"));
                int newFormId = (FormDesignerPart.RootElement as WebFormNode).AddHTMLFormSection(referencedForm.InnerXml);

                child.Attributes["formId"].Value = newFormId.ToString();
            }
        }

        public override int GetHelpPageId()
        {
            return 19931;
        }
    }
}
