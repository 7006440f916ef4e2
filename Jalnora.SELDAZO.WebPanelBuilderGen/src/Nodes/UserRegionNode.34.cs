/*
 * Defines a designer node for a user-editable section of a generated web panel, and emits it
 * either as classic HTML web form markup or as an abstract layout. Both outputs wrap content in a
 * section whose class comes from Theme, and GetDefaultValue picks that class from the root panel's
 * generator mode. Both outputs read the part's EditableContent XML so that content the user
 * already wrote is kept. GetAbstractWebForm reuses an existing section, wraps a legacy table, or
 * inserts a placeholder text block. HTML forms referenced by that content are registered again on
 * the root WebFormNode.
 */
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Genexus.Common;
using System.Xml;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.Common.Helpers.Structure;
using Jalnora.SELDAZO.Common.Helpers;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("UserRegion", false, "LanviRa.Resources.Icons, UserRegion", typeof(LanviRa.Resources.Icons)
        , InternalNameDescription = "Id", InternalNameVisible = false)]
    [ControlDef("UserRegion", ControlType_Enum.TEXTBLOCK_WITHOUT_OBJ, ControlVisibilityType_Enum.HIDDEN_COMPONENT, "I_UserRegion_{InternalName}", true)]
    [ControlDef("AuxTextBlock", ControlType_Enum.TEXTBLOCK_WITHOUT_OBJ, ControlVisibilityType_Enum.HIDDEN_COMPONENT, "I_UserRegion_TextBlock_{InternalName}", true)]
    public class UserRegionNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue
    {
        /// <summary>
        /// Read and written under the key "Theme", which is the same key GetDefaultValue answers
        /// for.
        /// </summary>
        [NodePropertyDefinition]
        [Description("Class")]
        [BaseClassType(BaseClassTypesEnum.Theme)]
        [BaseDesignerNodeDefaultValueResolver("")]
        [Category("Appearance")]
        public ClassType Theme
        {
            get
            {
                return GetClassType(this, "Theme");
            }
            set
            {
                SetPropertyValue("Theme", value);
            }
        }

        public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
        {
            value = null;

            if (propertyName == "Theme")
            {
                // The default class depends on the root panel's generator mode: "Section" for
                // SELDAZOFlow and "Section_UserRegionEdit" otherwise.
                value = ((WebFormNode)this.FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.SELDAZOFlow ? "Section" : "Section_UserRegionEdit";
            }

            // Only "Theme" yields true; any other property name returns false with value null.
            return value != null;
        }

        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sbWebForm = null;
            XmlNode nodeUserRegion = null;

            sbWebForm = new StringBuilder();

            // A null Theme gives an empty class string rather than failing.
            sbWebForm.Append(WebFormHelper.BeginSection(this.InternalName, (Theme != null) ? Theme.ToString() : string.Empty));

            // With no editable content, the result is just an empty section (begin and end
            // markers).
            if (webFormPart.EditableContent != null)
            {
                XmlDocument xmlDocument = new XmlDocument();
                xmlDocument.LoadXml(webFormPart.EditableContent);

                // XPath names are case-sensitive, so both lowercase and uppercase div elements
                // whose id equals InternalName are matched, and the first one wins.
                nodeUserRegion = xmlDocument.SelectSingleNode(string.Format("//div[@id=\"{0}\"] | //DIV[@id=\"{0}\"]", this.InternalName));

                if (nodeUserRegion != null)
                {
                    sbWebForm.Append(nodeUserRegion.InnerXml);
                }
            }

            sbWebForm.Append(WebFormHelper.EndSection());

            return sbWebForm.ToString();
        }

        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder sbWebForm = null;
            string controlName;
            XmlDocument xmlDocument = null;
            XmlNode nodeUserRegion = null;
            XmlNode nodeElement = null;

            sbWebForm = new StringBuilder();

            controlName = GetControlNameFromId("UserRegion");
            ((WebFormNode)this.FormDesignerPart.RootElement).NonDeletableTables.Add(controlName);

            xmlDocument = new XmlDocument();
            xmlDocument.LoadXml(webFormPart.EditableContent);

            nodeElement = xmlDocument.SelectSingleNode("//section[@controlName=\"" + controlName + "\"]");

            // A section already carrying this controlName is returned as it is, after its
            // referenced forms are registered again; no new wrapper is built.
            if (nodeElement != null)
            {
                AddReferencedHTMLForms(xmlDocument, nodeElement);
                return nodeElement.OuterXml;
            }

            sbWebForm.Append(WebLayoutHelper.BeginSection(controlName, (Theme != null) ? Theme.ToString() : string.Empty));

            nodeUserRegion = xmlDocument.SelectSingleNode("//table[@controlName=\"" + controlName + "\"]");

            if (nodeUserRegion != null)
            {
                // The legacy table is renamed, for example "X" becomes
                // "XmigratedUserRegionControlName", so it no longer shares controlName with the
                // new section that wraps it.
                nodeUserRegion.Attributes["controlName"].Value = controlName + "migratedUserRegionControlName";
                AddReferencedHTMLForms(xmlDocument, nodeUserRegion);

                sbWebForm.Append(WebLayoutHelper.BeginSectionItem());
                // OuterXml is read after the rename and the formId rewrites, so both changes
                // appear in the output.
                sbWebForm.Append(nodeUserRegion.OuterXml);
                sbWebForm.Append(WebLayoutHelper.EndSectionItem());
            }
            else
            {
                sbWebForm.Append(WebLayoutHelper.BeginSectionItem());
                // Used when the user region has no prior layout content at all.
                sbWebForm.Append(WebLayoutHelper.TextBlock(GetControlNameFromId("AuxTextBlock"), null, "User Region placeholder - Replace this textblock with the section's content"));
                sbWebForm.Append(WebLayoutHelper.EndSectionItem());
            }

            sbWebForm.Append(WebLayoutHelper.EndSection());

            return sbWebForm.ToString();
        }

        /// <summary>
        /// For each html element under node, this finds the Form with a matching id anywhere in the
        /// document and registers that Form's inner XML on the root panel. It then overwrites
        /// formId with the number the root returns. The method changes node in place, so callers
        /// must serialize node only after it runs.
        /// </summary>
        private void AddReferencedHTMLForms(XmlDocument xmlDocument, XmlNode node)
        {
            foreach (XmlNode htmlNode in node.SelectNodes(".//html"))
            {
                XmlNode formNode = xmlDocument.SelectSingleNode("//Form[@id=\"" + htmlNode.Attributes["formId"].Value + "\"]");
                int formId = ((WebFormNode)this.FormDesignerPart.RootElement).AddHTMLFormSection(formNode.InnerXml);
                htmlNode.Attributes["formId"].Value = formId.ToString();
            }
        }

        /// <summary>
        /// Fixed help page identifier for this node type.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 19931;
        }
    }
}
