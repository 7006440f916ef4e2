/*
 * Designer node for a user-editable region of a web panel, emitted as a section around content the
 * user has already edited. GetWebForm wraps the inner markup of a matching div in a section.
 * GetAbstractWebForm returns an existing section of the same control name, or else migrates a
 * legacy table of that name, or else adds a placeholder text block. Both read Theme, whose default
 * depends on the root web form's generator version. HTML forms referenced inside carried-over
 * markup are registered again on the root form node.
 */
using System.ComponentModel;
using System.Drawing.Design;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Core.Services;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Common.Properties;
using Artech.Common.Helpers;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.WebForm;
using System.Xml;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("UserRegion", false, "LanviRa.Resources.Icons, UserRegion", typeof(LanviRa.Resources.Icons), InternalNameDescription="Id",InternalNameVisible=false)]
	[ControlDef("UserRegion", ControlType_Enum.Definiton, ControlVisibilityType_Enum.PropertyHolder, "I_UserRegion_{InternalName}", true)]
    [ControlDef("AuxTextBlock", ControlType_Enum.Definiton, ControlVisibilityType_Enum.PropertyHolder, "I_UserRegion_TextBlock_{InternalName}", true)]
    public class UserRegionNode : Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue
    {
        [NodePropertyDefinition]
        [Category("Appearance")]
        [Description("Class")]        
        [BaseClassType(BaseClassTypesEnum.Content)]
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
			{
				// The default depends on the root form's generator: Generator_V1 gives "Section",
				// any other generator gives "Section_UserRegionEdit".
				value = (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Generator_V1 ? "Section" : "Section_UserRegionEdit";				
			}
			// Only "Theme" has a default, so other property names return false with a null value.
			return value != null;
		}

		#region IWebFormGenerator Members

		public string GetWebForm(WebFormPart webFormPart)
		{
            StringBuilder builder = new StringBuilder();
            builder.Append(WebFormHelper.BeginSection(this.InternalName, (this.Theme != null ? this.Theme.ToString() : string.Empty)));
            // Without editable content the section is emitted empty.
            if (webFormPart.EditableContent != null)
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(webFormPart.EditableContent);
                // The union matches a lower- or upper-case div whose id equals InternalName, and
                // only the first match is used.
                XmlNode node = doc.SelectSingleNode(string.Format("//div[@id=\"{0}\"] | //DIV[@id=\"{0}\"]", this.InternalName));

                if (node != null) // For Windows, for Linux there is no SF designer in generation time.
                {
                    builder.Append(node.InnerXml);
                }
            }
            builder.Append(WebFormHelper.EndSection());
			return builder.ToString();
		}

		#endregion


        #region IAbstractWebFormGenerator Members
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder builder = new StringBuilder();

            // The region's control name is also recorded in the root form's NonDeletableTables,
            // and this happens on every call.
            string userRegionTableName = (string)GetControlNameFromId("UserRegion");
            (this.FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(userRegionTableName);

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(webFormPart.EditableContent);

            XmlNode node = doc.SelectSingleNode("//section[@controlName=\"" + userRegionTableName + "\"]");
            // A section that already exists is returned unchanged except that its HTML form
            // references are renumbered.
            if (node != null)
            {
                AddReferencedHTMLForms(doc, node);
                return (string) node.OuterXml;
            }
            else
            {
                builder.Append(WebLayoutHelper.BeginSection(userRegionTableName, (this.Theme != null ? this.Theme.ToString() : string.Empty)));

                XmlNode tableNode = doc.SelectSingleNode("//table[@controlName=\"" + userRegionTableName + "\"]");

                if (tableNode != null)
                {
                    // The new section takes userRegionTableName, so the migrated table is renamed
                    // by appending a suffix to keep the two control names distinct.
                    tableNode.Attributes["controlName"].Value = userRegionTableName + "migratedUserRegionControlName";
                    AddReferencedHTMLForms(doc, tableNode);
                    builder.Append(WebLayoutHelper.BeginSectionItem());
                    builder.Append(tableNode.OuterXml);
                    builder.Append(WebLayoutHelper.EndSectionItem());
                }
                else
                {
                    builder.Append(WebLayoutHelper.BeginSectionItem());
                    // With nothing to migrate, a text block named from the AuxTextBlock control
                    // definition stands in as placeholder content.
                    builder.Append(WebLayoutHelper.TextBlock((string)this.GetControlNameFromId("AuxTextBlock"), null, "User Region placeholder - Replace this textblock with the section's content"));
                    builder.Append(WebLayoutHelper.EndSectionItem());
                }
                builder.Append(WebLayoutHelper.EndSection());
            }
            return builder.ToString();
        }
        #endregion

		#region WWHTML Sections

		private void AddReferencedHTMLForms(XmlDocument xmlDocument, XmlNode node)
		{
            // Each html element below node names, through its formId, a Form element elsewhere in
            // the document. That form's inner XML is added to the root form as a new section, and
            // formId is rewritten to the returned number; for example, formId "3" becomes "7" if
            // AddHTMLFormSection returns 7.
            foreach (XmlNode node1 in node.SelectNodes(".//html"))
            {
                XmlNode wwNode = xmlDocument.SelectSingleNode("//Form[@id=\"" + node1.Attributes["formId"].Value + "\"]");
                
                int formId = (this.FormDesignerPart.RootElement as WebFormNode).AddHTMLFormSection(wwNode.InnerXml);                
                node1.Attributes["formId"].Value = formId.ToString();
            }
		}
		#endregion

		public override int GetHelpPageId() { return 19931; }
	}
}
