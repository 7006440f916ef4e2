/*
 * Builds the markup for a user-region node in two forms: a classic web-form section and an
 * abstract layout section. Both read the part's editable content as XML and copy the user's
 * existing markup into the output. The abstract form reuses a matching section as is; otherwise it
 * moves a matching table into a new section or inserts a placeholder text block. Referenced HTML
 * forms are re-registered as sections on the root web form node, which this node shares with the
 * rest of the form.
 */
using System.Text;

using System.ComponentModel;

using Jalnora.Genexus.Common.Parts;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.Common.Properties;

using Jalnora.SELDAZO.ObjectDesigner.UDM;

using System.Xml;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region Class UserRegionNode

	[NodeDefinition("UserRegion", false, "LanviRa.Resources.Icons, UserRegion", typeof(Icons), InternalNameDescription = "Id", InternalNameVisible = false)]
	[ControlDef("UserRegion", ControlType_Enum.Label, ControlVisibilityType_Enum.AlwaysVisible, "I_UserRegion_{InternalName}", true)]
	[ControlDef("AuxTextBlock", ControlType_Enum.Label, ControlVisibilityType_Enum.AlwaysVisible, "I_UserRegion_TextBlock_{InternalName}", true)]
	public class UserRegionNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue
	{
		#region Properties

		[Description("Class")]
		[NodePropertyDefinition]
		[BaseClassType(BaseClassTypesEnum.Theme)]
		[System.ComponentModel.Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolverAttribute("")]
		public ClassType Theme
		{
			get { return GetClassType(this, "Theme"); }
			set { base.SetPropertyValue("Theme", value); }
		}

		#endregion

        #region Template methods

		/// <summary>
		/// Only "Theme" gets a default, and the method returns true only then; the Advantage
		/// generator yields "Section", and any other generator yields "Section_UserRegionEdit".
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			if (propertyName == "Theme")
                value = (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Advantage ? "Section" : "Section_UserRegionEdit";
			return value != null;
		}

		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(WebFormHelper.BeginSection(this.InternalName, (Theme != null) ? Theme.ToString() : string.Empty));
			if (webFormPart.EditableContent != null)
			{
				XmlDocument xmlDocument = new XmlDocument();
				xmlDocument.LoadXml(webFormPart.EditableContent);
				// The XPath union matches both "div" and "DIV", because XML names are
				// case-sensitive; only the first match in document order is copied.
				XmlNode node = xmlDocument.SelectSingleNode(string.Format("//div[@id=\"{0}\"] | //DIV[@id=\"{0}\"]", this.InternalName));
				if (node != null)
					sb.Append(node.InnerXml);
			}
			sb.Append(WebFormHelper.EndSection());
            return sb.ToString();
		}

		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			string controlName = this.GetControlNameFromId("UserRegion");
			(this.FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(controlName);
			XmlDocument xmlDocument = new XmlDocument();
			// As in GetWebForm, editable content is loaded only when present.
			if (webFormPart.EditableContent != null)
				xmlDocument.LoadXml(webFormPart.EditableContent);
			// With no editable content the document stays empty, so both lookups find nothing and
			// the placeholder branch runs.
			XmlNode section = xmlDocument.SelectSingleNode("//section[@controlName=\"" + controlName + "\"]");
			if (section != null)
			{
				AddReferencedHTMLForms(xmlDocument, section);
				return section.OuterXml;
			}
			sb.Append(WebLayoutHelper.BeginSection(controlName, (Theme != null) ? Theme.ToString() : string.Empty));
			XmlNode node = xmlDocument.SelectSingleNode("//table[@controlName=\"" + controlName + "\"]");
			if (node != null)
			{
				// Appending the suffix changes a name such as "X" to
				// "XmigratedUserRegionControlName", so the moved table no longer shares the name
				// of the section that now wraps it.
				node.Attributes["controlName"].Value = controlName + "migratedUserRegionControlName";
				AddReferencedHTMLForms(xmlDocument, node);
				sb.Append(WebLayoutHelper.BeginSectionItem());
				sb.Append(node.OuterXml);
				sb.Append(WebLayoutHelper.EndSectionItem());
			}
			else
			{
				sb.Append(WebLayoutHelper.BeginSectionItem());
				sb.Append(WebLayoutHelper.TextBlock(this.GetControlNameFromId("AuxTextBlock"), null, "User Region placeholder - Replace this textblock with the section's content"));
				sb.Append(WebLayoutHelper.EndSectionItem());
			}
			sb.Append(WebLayoutHelper.EndSection());
			return sb.ToString();
		}

        /// <summary>
        /// Edits the given node in place, so callers must call this before taking OuterXml. Each
        /// nested html element's Form is added to the root as a new section, and its formId is
        /// rewritten to the returned section number.
        /// </summary>
        private void AddReferencedHTMLForms(XmlDocument xmlDocument, XmlNode node)
        {
            foreach (XmlNode htmlNode in node.SelectNodes(".//html"))
            {
                XmlNode formNode = xmlDocument.SelectSingleNode("//Form[@id=\"" + htmlNode.Attributes["formId"].Value + "\"]");
                int idSection = (this.FormDesignerPart.RootElement as WebFormNode).AddHTMLFormSection(formNode.InnerXml);
                htmlNode.Attributes["formId"].Value = idSection.ToString();
            }
        }

		public override int GetHelpPageId()
		{
			return 19931;
		}
        #endregion
    }

    #endregion
}
