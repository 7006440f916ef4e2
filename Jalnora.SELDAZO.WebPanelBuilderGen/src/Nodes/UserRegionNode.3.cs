/*
 * Produces the web form markup for a user region node in a form designer. GetWebForm takes the
 * region's existing div content from the part's editable XML and wraps it in a section.
 * GetAbstractWebForm builds a layout section instead. It first reuses a section already carrying
 * the control name. Failing that, it migrates an old table, moves the div content of a GxMultiForm
 * document into an HTML form section, or falls back to a placeholder text block. Every path that
 * registers HTML forms, and the Theme default, requires FormDesignerPart.RootElement to be a
 * WebFormNode.
 */
using System.Text;
using System.Xml;

using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Generators;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Genexus.Common.Parts;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The control ids "UserRegion" and "AuxTextBlock" declared here are the ones
    /// GetAbstractWebForm resolves through GetControlNameFromId.
    /// </summary>
    [NodeDefinitionAttribute("UserRegion", false, "LanviRa.Resources.Icons, UserRegion", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Id")]
    [ControlDefAttribute("UserRegion", ControlType_Enum.Div, ControlVisibilityType_Enum.Empty, "I_UserRegion_{InternalName}", true)]
    [ControlDefAttribute("AuxTextBlock", ControlType_Enum.Div, ControlVisibilityType_Enum.Empty, "I_UserRegion_TextBlock_{InternalName}", true)]
    public class UserRegionNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue
    {
        [NodePropertyDefinition]
        [System.ComponentModel.Description("Class")]
        [System.ComponentModel.Category("Appearance")]
        [BaseClassType(BaseClassTypesEnum.SectionClass)]
        [BaseDesignerNodeDefaultValueResolverAttribute("")]
        public ClassType Theme
        {
            // Stored under "Theme" in the property bag; when unset, the default comes from
            // GetDefaultValue.
            get { return (ClassType)GetClassType(this, "Theme"); }
            set { SetPropertyValue("Theme", value); }
        }

        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;
            // Only "Theme" gets a default; any other name leaves value null, so the method returns
            // false.
            if (propertyName == "Theme")
            {
                // The root's generator picks the class: Wcp gives "Section", every other generator
                // gives "Section_UserRegionEdit".
                value = (((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Wcp) ? "Section" : "Section_UserRegionEdit");
            }

            return (value != null);
        }

        /// <summary>
        /// Creates a section with a container element to contain the Html associated to the UserRegion
        /// </summary>
        /// <param name="webFormPart"></param>
        /// <returns></returns>
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder stringBuilder = new StringBuilder();

            // A null Theme yields an empty class string rather than "null".
            stringBuilder.Append(WebFormHelper.BeginSection(InternalName, (this.Theme != null) ? this.Theme.ToString() : string.Empty));

            XmlNode node = null;
            // Without editable content no lookup happens, and the result is an empty section.
            if (webFormPart.EditableContent != null)
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(webFormPart.EditableContent);
                // The union matches the id in either lowercase or uppercase div tags; only the
                // first match is used.
                node = doc.SelectSingleNode(string.Format("//div[@id=\"{0}\"] | //DIV[@id=\"{0}\"]", InternalName));
            }

            if (node != null)
            {
                // InnerXml drops the div's own tag, so only its children land inside the section.
                stringBuilder.Append(node.InnerXml);
            }
            stringBuilder.Append(WebFormHelper.EndSection());

            return stringBuilder.ToString();
        }

        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            // The name is registered on the root as a non-deletable table before any branch runs,
            // so even the placeholder path keeps it.
            string controlName = (string)this.GetControlNameFromId("UserRegion");
            (this.FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(controlName);

            XmlDocument origUserRegionHtmlDoc = new XmlDocument();
            // Unlike GetWebForm, this path has no null check, so EditableContent must be set.
            origUserRegionHtmlDoc.LoadXml(webFormPart.EditableContent);

            XmlNode section = origUserRegionHtmlDoc.SelectSingleNode("//section[@controlName=\"" + controlName + "\"]"); //Section containing the Html's that are a UserRegion
            if (section != null)
            {
                AddReferencedHTMLForms(origUserRegionHtmlDoc, section);
                // An existing section is returned unchanged apart from its form ids, with no extra
                // wrapper.
                return section.OuterXml;
            }

            bool wasUserRegion = false;

            StringBuilder stringBuilder = new StringBuilder();

            stringBuilder.Append(WebLayoutHelper.BeginSection(controlName, (this.Theme != null) ? this.Theme.ToString() : string.Empty));
            XmlNode origTable = origUserRegionHtmlDoc.SelectSingleNode("//table[@controlName=\"" + controlName + "\"]");
            if (origTable != null)
            {
                wasUserRegion = true;
                // Appending a suffix (X becomes XmigratedUserRegionControlName) keeps the old
                // table's name distinct from the new section's name X.
                origTable.Attributes["controlName"].Value = controlName + "migratedUserRegionControlName";
                AddReferencedHTMLForms(origUserRegionHtmlDoc, origTable);
                stringBuilder.Append(WebLayoutHelper.BeginSectionItem());
                stringBuilder.Append(origTable.OuterXml);
                stringBuilder.Append(WebLayoutHelper.EndSectionItem());
            }
            else if (origUserRegionHtmlDoc.DocumentElement.Name == "GxMultiForm")
            {
                // If the div is missing or empty, wasUserRegion stays false and the placeholder is
                // emitted.
                XmlNode node = origUserRegionHtmlDoc.SelectSingleNode(string.Format("//div[@id=\"{0}\"] | //DIV[@id=\"{0}\"]", InternalName));
                if (node != null && !string.IsNullOrEmpty(node.InnerXml))
                {
                    wasUserRegion = true;
                    // The div's content becomes a new HTML form section on the root, and the
                    // returned id is what the Html element points to.
                    int tagId = (this.FormDesignerPart.RootElement as WebFormNode).AddHTMLFormSection(node.InnerXml);
                    stringBuilder.Append(WebLayoutHelper.BeginSectionItem());
                    stringBuilder.Append(WebLayoutHelper.Html(GetControlNameFromId("UserRegion") + "_html", tagId));
                    stringBuilder.Append(WebLayoutHelper.EndSectionItem());
                }
            }

            if (!wasUserRegion)
            {
                stringBuilder.Append(WebLayoutHelper.BeginSectionItem());
                stringBuilder.Append(WebLayoutHelper.TextBlock((string)GetControlNameFromId("AuxTextBlock"), null, "User Region placeholder - Replace this textblock with the section's content"));
                stringBuilder.Append(WebLayoutHelper.EndSectionItem());
            }
            stringBuilder.Append(WebLayoutHelper.EndSection());

            return stringBuilder.ToString();
        }

        private void AddReferencedHTMLForms(XmlDocument xmlDocument, XmlNode node)
        {
            XmlNode subformNode;
            int formId;
            foreach (XmlNode multiformNode in node.SelectNodes(".//html"))
            {
                // Each html element needs a formId attribute matching some Form element's id; if
                // none matches, subformNode is null and the next line throws.
                subformNode = (XmlNode)xmlDocument.SelectSingleNode("//Form[@id=\"" + multiformNode.Attributes["formId"].Value + "\"]");
                formId = (this.FormDesignerPart.RootElement as WebFormNode).AddHTMLFormSection(subformNode.InnerXml);
                // The id is rewritten in place, so the XML returned by the caller refers to the
                // section id registered on the root.
                multiformNode.Attributes["formId"].Value = formId.ToString();
            }
        }

        public override int GetHelpPageId()
        {
            return 19931;
        }
    }
}
