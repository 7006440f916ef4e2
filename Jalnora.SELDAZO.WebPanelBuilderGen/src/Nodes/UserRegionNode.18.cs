/*
 * Generates the markup for a user region, in one of two forms. GetWebForm wraps the contents of
 * the matching div from the part's editable content in section markers. GetAbstractWebForm returns
 * an existing layout section with this control name, or builds a new section around either a
 * migrated table with the same control name or a placeholder text block. Both methods parse the
 * part's EditableContent as XML. Any embedded html form references are registered again on the
 * root WebFormNode and their formId attributes are rewritten.
 */
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Genexus.Common.Parts;
using LanviRa.Resources;
using System.ComponentModel;
using System.Text;
using System.Xml;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The two ControlDef entries name the region's section control and the auxiliary text block
    /// that GetAbstractWebForm uses as a placeholder.
    /// </summary>
    [NodeDefinition("UserRegion", false, "LanviRa.Resources.Icons, UserRegion", typeof(LanviRa.Resources.Icons), InternalNameDescription = "Id", InternalNameVisible = false)]
    [ControlDef("UserRegion", ControlType_Enum.TEXTBLOCK, ControlVisibilityType_Enum.LAYOUT, "I_UserRegion_{InternalName}", true)]
    [ControlDef("AuxTextBlock", ControlType_Enum.TEXTBLOCK, ControlVisibilityType_Enum.LAYOUT, "I_UserRegion_TextBlock_{InternalName}", true)]
    public class UserRegionNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue
    {
        #region Properties
        [Description("Class")]
        [NodePropertyDefinition]
        [BaseClassType(BaseClassTypesEnum.HTMLClass)]
        [BaseDesignerNodeDefaultValueResolver("")]
        [Category("Appearance")]
        public ClassType Theme
        {
            // GetClassType may return null, so both generators fall back to an empty class string.
            get { return (ClassType)GetClassType(this, "Theme"); }
            set { SetPropertyValue("Theme", value); }
        }
        #endregion
        #region INodeGetDefaultValue implementation
        /// <summary>
        /// Returns the property default value.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="properties">The properties.</param>
        /// <param name="value">The value.</param>
        /// <returns>
        ///   <c>true</c> if to be assigned, <c>false</c> if not.
        /// </returns>
        public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
        {
            value = null;
            if (propertyName == "Theme")
            {
                // Under the Classes_3 generator the default class is "Section"; under any other
                // generator it is "Section_UserRegionEdit".
                value = ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Classes_3 ? "Section" : "Section_UserRegionEdit");
            }
            // Only "Theme" gets a default; any other property name leaves value null and returns
            // false.
            return value != null;
        }
        #endregion

        #region IWebFormGenerator implementation

        /// <summary>
        /// Returns the portion of the web form corresponding to the node.
        /// </summary>
        /// <param name="webFormPart">The web form part.</param>
        /// <returns>
        /// The portion of the web form corresponding to the node.
        /// </returns>
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(WebFormHelper.BeginSection(this.InternalName, (Theme != null ? (this.Theme).ToString() : string.Empty)));

            // With no editable content, the output is an empty section.
            if (webFormPart.EditableContent != null)
            {
                XmlDocument xmlDocument = new XmlDocument();
                xmlDocument.LoadXml(webFormPart.EditableContent);
                // XML matching is case-sensitive, so both div and DIV are tried; for InternalName
                // "R1" the query is //div[@id="R1"] | //DIV[@id="R1"].
                XmlNode node = xmlDocument.SelectSingleNode(string.Format("//div[@id=\"{0}\"] | //DIV[@id=\"{0}\"]", this.InternalName)) as XmlNode;
                if (node != null)
                {
                    sb.Append(node.InnerXml);
                }
            }

            sb.Append(WebFormHelper.EndSection());

            return sb.ToString();
        }

        /// <summary>
        /// Returns the portion of the abstract web form corresponding to the node.
        /// </summary>
        /// <param name="webFormPart">The web form part.</param>
        /// <returns>
        /// The portion of the abstract web form corresponding to the node.
        /// </returns>
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            string controlName = (string)GetControlNameFromId("UserRegion");
            (this.FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(controlName);

            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.LoadXml(webFormPart.EditableContent);
            // A section that already exists is returned whole, after its form references are
            // renumbered, so edits made inside it are kept.
            XmlNode node = xmlDocument.SelectSingleNode("//section[@controlName=\"" + controlName + "\"]");
            if (node != null)
            {
                AddReferencedHTMLForms(xmlDocument, node);
                return node.OuterXml;
            }

            sb.Append(WebLayoutHelper.BeginSection(controlName, (Theme != null ? Theme.ToString() : string.Empty)));

            // A table carrying the section's control name is content from an older layout, and it
            // is moved inside the new section.
            XmlNode table = xmlDocument.SelectSingleNode("//table[@controlName=\"" + controlName + "\"]");
            if (table == null)
            {
                sb.Append(WebLayoutHelper.BeginSectionItem());
                sb.Append(WebLayoutHelper.TextBlock((string)GetControlNameFromId("AuxTextBlock"), null, "User Region placeholder - Replace this textblock with the section's content"));
                sb.Append(WebLayoutHelper.EndSectionItem());
            }
            else
            {
                // The suffix keeps the moved table's name distinct from the enclosing section, so
                // control "X" becomes "XmigratedUserRegionControlName". Only the parsed copy is
                // changed, and that copy is what gets appended.
                table.Attributes["controlName"].Value = controlName + "migratedUserRegionControlName";
                AddReferencedHTMLForms(xmlDocument, table);
                sb.Append(WebLayoutHelper.BeginSectionItem());
                sb.Append(table.OuterXml);
                sb.Append(WebLayoutHelper.EndSectionItem());
            }

            sb.Append(WebLayoutHelper.EndSection());

            return sb.ToString();
        }
        #endregion

        #region Private methods

        /// <summary>
        /// For each html descendant, finds the Form element whose id equals its formId and hands
        /// that form's inner XML to AddHTMLFormSection. The number it returns is written back as
        /// the new formId, so the output points at the newly registered form section.
        /// </summary>
        private void AddReferencedHTMLForms(XmlDocument xmlDocument, XmlNode node)
        {
            foreach (XmlNode node2 in node.SelectNodes(".//html"))
            {
                XmlNode footer = xmlDocument.SelectSingleNode("//Form[@id=\"" + node2.Attributes["formId"].Value + "\"]");
                int num = (this.FormDesignerPart.RootElement as WebFormNode).AddHTMLFormSection(footer.InnerXml);
                node2.Attributes["formId"].Value = num.ToString();
            }
        }
        #endregion

        #region Overrides


        /// <summary>
        /// Overrides the base help lookup with a fixed page identifier for this node type.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 19931;
        }
        #endregion
    }
}
