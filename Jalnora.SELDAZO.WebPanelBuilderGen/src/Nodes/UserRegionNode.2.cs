/*
 * Renders a user-editable region of a web panel in two forms, keeping whatever the user already
 * wrote there. GetWebForm wraps the inner XML of the matching div from the editable content in a
 * section named by InternalName. GetAbstractWebForm builds the layout form and tries each source
 * in turn: an existing section with the region's control name, then a table with that name, then
 * the matching div, and finally a placeholder textblock. The last three paths register the control
 * name in the root WebFormNode's NonDeletableTables. The table and div paths, and the section path
 * through AddReferencedHTMLForms, may add HTML form sections to the root node. The Theme default
 * depends on the root node's generator, through GetDefaultValue.
 */
using System.Text;
using System.ComponentModel;

using Artech.Common.Framework;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.Attributes;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Properties;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common.Model;
using Artech.Common.Framework.ObjectEditors;
using Jalnora.SELDAZO.Common;
using Artech.Common.Helpers.Structure;

using System.Xml;
using Artech.Common;
using Artech.Genexus.Common.Objects;
using Artech.Udm.Framework;
using LanviRa.Utils;

using LanviRa.Resources;
using Artech.Genexus.Common.Exceptions;
using Artech.Common.Properties.CommonProperties;
using System.ComponentModel.Design;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;



namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("UserRegion", false, "UserRegion", InternalNameDescription = "Id", InternalNameVisible = false)]
    [ControlDef("UserRegion", ControlType_Enum.Div, ControlVisibilityType_Enum.VisibleAndEnabled, "I_UserRegion_{InternalName}", true)]
    [ControlDef("AuxTextBlock", ControlType_Enum.Div, ControlVisibilityType_Enum.VisibleAndEnabled, "I_UserRegion_TextBlock_{InternalName}", true)]
    public class UserRegionNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue
    {
        [Category("Appearance")]
        [Description("Class")]
        [NodePropertyDefinition]
        [BaseClassType(BaseClassTypesEnum.Class)]
        [BaseDesignerNodeDefaultValueResolver("")]
        public ClassType Theme
        {
            get { return (ClassType)GetClassType(this, "Theme"); }
            set { SetPropertyValue("Theme", value); }
        }

        /// <summary>
        /// Only "Theme" gets a default: "Section" when the root generator is WorkWithPlus, and
        /// "Section_UserRegionEdit" for any other generator. Every other property name leaves value
        /// null and returns false.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;

            if(propertyName == "Theme")
            {
                value = (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.WorkWithPlus ? "Section" : "Section_UserRegionEdit";
            }

            return value != null;
        }

        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder result = new StringBuilder();
            // A null Theme gives the section an empty class instead of failing.
            result.Append(WebFormHelper.BeginSection(this.InternalName, (Theme != null) ? Theme.ToString() : string.Empty));

            // With no editable content, the section is emitted empty between its begin and end
            // markers.
            if (webFormPart.EditableContent != null)
            {
                XmlDocument xmlDocument = new XmlDocument();
                xmlDocument.LoadXml(webFormPart.EditableContent);
                // The XPath matches both lowercase and uppercase div tags whose id equals
                // InternalName, and only the first match is used.
                XmlNode divSectionNode = xmlDocument.SelectSingleNode(string.Format("//div[@id=\"{0}\"] | //DIV[@id=\"{0}\"]", this.InternalName));

                if (divSectionNode != null)
                {
                    result.Append(divSectionNode.InnerXml);
                }
            }

            result.Append(WebFormHelper.EndSection());
            return result.ToString();
        }
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            // The control name is registered as non-deletable on the root node before any path is
            // chosen, so it is recorded whichever source supplies the content.
            string localUserRegionControlName = (string)GetControlNameFromId("UserRegion");
            (FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(localUserRegionControlName);

            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.LoadXml(webFormPart.EditableContent);

            // When the content already holds a section for this control name, that section is
            // returned unchanged apart from the formId values rewritten by AddReferencedHTMLForms.
            XmlNode section = xmlDocument.SelectSingleNode("//section[@controlName=\"" + localUserRegionControlName + "\"]");
            if (section != null)
            {
                AddReferencedHTMLForms(xmlDocument, section);
                return section.OuterXml;
            }

            bool sectionFound = false;
            StringBuilder result = new StringBuilder();
            result.Append(WebLayoutHelper.BeginSection(localUserRegionControlName, (Theme != null) ? Theme.ToString() : string.Empty));

            XmlNode table = xmlDocument.SelectSingleNode("//table[@controlName=\"" + localUserRegionControlName + "\"]");
            if (table != null)
            {
                sectionFound = true;
                // The old table is renamed so its name does not clash with the new section's name.
                // For a control name N, the table becomes N + "migratedUserRegionControlName".
                table.Attributes["controlName"].Value = localUserRegionControlName + "migratedUserRegionControlName";
                AddReferencedHTMLForms(xmlDocument, table);

                result.Append(WebLayoutHelper.BeginSectionItem());
                result.Append(table.OuterXml);
                result.Append(WebLayoutHelper.EndSectionItem());
            }
            else if (xmlDocument.DocumentElement.Name != "GxMultiForm")
            {
                XmlNode divSectionNode = xmlDocument.SelectSingleNode(string.Format("//div[@id=\"{0}\"] | //DIV[@id=\"{0}\"]", this.InternalName));
                // A div that exists but has empty inner XML counts as not found, so it falls
                // through to the placeholder.
                if (divSectionNode != null && !string.IsNullOrEmpty(divSectionNode.InnerXml))
                {
                    sectionFound = true;
                    // The div's markup is stored as a new HTML form section on the root node. The
                    // returned id is what the html element below points to, under the control name
                    // plus "_html".
                    int idHtml = (FormDesignerPart.RootElement as WebFormNode).AddHTMLFormSection(divSectionNode.InnerXml);

                    result.Append(WebLayoutHelper.BeginSectionItem());
                    result.Append(WebLayoutHelper.Html(GetControlNameFromId("UserRegion") + "_html", idHtml));
                    result.Append(WebLayoutHelper.EndSectionItem());
                }
            }

            // Reached when no table matched and no usable div was found, so the section never
            // comes out empty.
            if (!sectionFound)
            {
                result.Append(WebLayoutHelper.BeginSectionItem());
                result.Append(WebLayoutHelper.TextBlock((string)GetControlNameFromId("AuxTextBlock"), null, "User Region placeholder - Replace this textblock with the section's content"));
                result.Append(WebLayoutHelper.EndSectionItem());
            }

            result.Append(WebLayoutHelper.EndSection());
            return result.ToString();
        }
        /// <summary>
        /// For each html element under node, finds the Form element anywhere in the document whose
        /// id equals that element's formId. It registers the Form's inner XML as a new HTML form
        /// section and rewrites formId to the new id. The node is changed in place, so callers must
        /// run this before reading OuterXml.
        /// </summary>
        private void AddReferencedHTMLForms(XmlDocument xmlDocument, XmlNode node)
        {
            foreach (XmlNode htmlNode in node.SelectNodes(".//html"))
            {
                XmlNode labelsTable = xmlDocument.SelectSingleNode("//Form[@id=\"" + htmlNode.Attributes["formId"].Value + "\"]");
                int idHtml = (FormDesignerPart.RootElement as WebFormNode).AddHTMLFormSection(labelsTable.InnerXml);

                htmlNode.Attributes["formId"].Value = idHtml.ToString();
            }
        }

        public override int GetHelpPageId()
        {
            return 19931;
        }
    }
}
