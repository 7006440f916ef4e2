/*
 * Builds the markup for a designer node that wraps a user-editable region in a themed section.
 * GetWebForm copies the inner XML of the div whose id equals InternalName out of the part's
 * editable content. GetAbstractWebForm reuses an existing layout section with the node's control
 * name, or migrates a matching table or a GxMultiForm div into a new section. When it finds
 * neither, it inserts a placeholder text block. Both the migrated table and any reused section
 * pass through AddReferencedHTMLForms. That method registers each referenced HTML form with the
 * root WebFormNode and rewrites its id, and the root also records the control name as
 * non-deletable.
 */
using System.Text;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;

using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Xml;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Models;
using Artech.Architecture.UI.Framework.UndoRedoActions;
using Artech.Architecture.UI.Framework;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The two ControlDef attributes declare the "AuxTextBlock" and "UserRegion" ids that
	/// GetControlNameFromId resolves in GetAbstractWebForm.
	/// </summary>
	[NodeDefinition("UserRegion", false, "LanviRa.Resources.Icons, UserRegion", typeof(LanviRa.Resources.Icons), InternalNameDescription = "Id", InternalNameVisible = false)]
	[ControlDef("AuxTextBlock", ControlType_Enum.WebControl, ControlVisibilityType_Enum.SelfHelp, "I_UserRegion_TextBlock_{InternalName}", true)]
	[ControlDef("UserRegion", ControlType_Enum.WebControl, ControlVisibilityType_Enum.SelfHelp, "I_UserRegion_{InternalName}", true)]
	public class UserRegionNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue
	{
        [Description("Class")]
        [BaseDesignerNodeDefaultValueResolver("")]
        [Category("Appearance")]
        [NodePropertyDefinition]
        [BaseClassType(BaseClassTypesEnum.Section)]
        public ClassType Theme
        {
            get { return GetClassType(this, "Theme"); }
            set { base.SetPropertyValue("Theme", value); }
        }

        public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
        {
            value = null;

            if (propertyName == "Theme")
            {
                // The default theme depends on the root form's generator. LayoutBased forms get
                // "Section"; every other generator gets "Section_UserRegionEdit".
                value = ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator) == WebFormGenerators_Enum.LayoutBased ? "Section" : "Section_UserRegionEdit";
            }

            // Returns true only for "Theme"; every other property name yields false and a null
            // value.
            return value != null;
        }

        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder html = new StringBuilder();

            // A null Theme gives an empty class string rather than failing.
            html.Append(WebFormHelper.BeginSection(this.InternalName, (Theme != null) ? Theme.ToString() : string.Empty));

            if (webFormPart.EditableContent != null)
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(webFormPart.EditableContent);
                // XPath is case-sensitive, so the union matches both lowercase and uppercase div
                // tags. If neither matches, the section is emitted empty.
                XmlNode node = xmlDoc.SelectSingleNode(string.Format("//div[@id=\"{0}\"] | //DIV[@id=\"{0}\"]", this.InternalName));

                if (node != null)
                {
                    html.Append(node.InnerXml);
                }
            }

            html.Append(WebFormHelper.EndSection());

            return html.ToString();
        }

        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            // Recording the control name in NonDeletableTables happens before any branch. This
            // means the name is registered even when an existing section is returned early.
            string controlName = (string)this.GetControlNameFromId("UserRegion");
            (this.FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(controlName);

            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(webFormPart.EditableContent);

            XmlNode userRegionCSSNode = xmlDoc.SelectSingleNode("//section[@controlName=\"" + controlName + "\"]");

            // An existing section is reused as-is, except that the formIds of its html elements
            // are replaced by newly registered ids.
            if (userRegionCSSNode != null)
            {
                AddReferencedHTMLForms(xmlDoc, userRegionCSSNode);
                return userRegionCSSNode.OuterXml;
            }

            bool contentAdded = false;
            StringBuilder html = new StringBuilder();

            html.Append(WebLayoutHelper.BeginSection(controlName, (Theme != null) ? Theme.ToString() : string.Empty));

            XmlNode tableNode = xmlDoc.SelectSingleNode("//table[@controlName=\"" + controlName + "\"]");

            if (tableNode != null)
            {
                contentAdded = true;
                // Renaming happens before OuterXml is read, so the copied table no longer carries
                // the section's own control name. For example, "R1" becomes
                // "R1migratedUserRegionControlName".
                tableNode.Attributes["controlName"].Value = controlName + "migratedUserRegionControlName";
                AddReferencedHTMLForms(xmlDoc, tableNode);
                html.Append(WebLayoutHelper.BeginSectionItem());
                html.Append(tableNode.OuterXml);
                html.Append(WebLayoutHelper.EndSectionItem());
            }
            else if (xmlDoc.DocumentElement.Name == "GxMultiForm")
            {
                XmlNode divNode = xmlDoc.SelectSingleNode(string.Format("//div[@id=\"{0}\"] | //DIV[@id=\"{0}\"]", this.InternalName));

                if (divNode != null && !string.IsNullOrEmpty(divNode.InnerXml))
                {
                    contentAdded = true;
                    int webFormId = (this.FormDesignerPart.RootElement as WebFormNode).AddHTMLFormSection(divNode.InnerXml);

                    html.Append(WebLayoutHelper.BeginSectionItem());
                    html.Append(WebLayoutHelper.Html(this.GetControlNameFromId("UserRegion") + "_html", webFormId));
                    html.Append(WebLayoutHelper.EndSectionItem());
                }
            }

            // Placeholder text fills the section when neither a table nor a non-empty div supplied
            // content.
            if (!contentAdded)
            {
                html.Append(WebLayoutHelper.BeginSectionItem());
                html.Append(WebLayoutHelper.TextBlock((string)this.GetControlNameFromId("AuxTextBlock"), null, "User Region placeholder - Replace this textblock with the section's content"));
                html.Append(WebLayoutHelper.EndSectionItem());
            }

            html.Append(WebLayoutHelper.EndSection());

            return html.ToString(); 
        }

        private void AddReferencedHTMLForms(XmlDocument xmlDocument, XmlNode node)
        {
            // Each descendant html element points by formId to a Form element anywhere in the
            // document. That form's inner XML is registered with the root, and the attribute is
            // overwritten in place. For example, formId "3" may become "7" if AddHTMLFormSection
            // returns 7. Callers must read OuterXml only after this runs.
            foreach (XmlNode htmlNode in node.SelectNodes(".//html"))
            {
                XmlNode form = xmlDocument.SelectSingleNode("//Form[@id=\"" + htmlNode.Attributes["formId"].Value + "\"]");
                int value = (this.FormDesignerPart.RootElement as WebFormNode).AddHTMLFormSection(form.InnerXml);
                htmlNode.Attributes["formId"].Value = value.ToString();
            }
        }

		public override int GetHelpPageId()
		{
			return 19931;
		}
	}
}
