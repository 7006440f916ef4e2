/*
 * Builds a designer node for a user region, which turns hand-edited HTML held in the part's
 * EditableContent into a themed section of the generated web form. GetWebForm wraps the div whose
 * id equals the node's internal name in a section. GetAbstractWebForm returns an existing section
 * with the region's control name, or else wraps a matching table, or a placeholder text block, in
 * a new section. HTML forms referenced inside reused content are re-registered on the root web
 * form node before the XML is serialized.
 */
using System.ComponentModel;
using System.Xml;

using LanviRa.Resources;

using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Common.Properties;
using Artech.Genexus.Common.Parts;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("UserRegion", false, "LanviRa.Resources.Icons, UserRegion", typeof(Icons), InternalNameDescription="Id", InternalNameVisible=false)]
	[ControlDef("UserRegion", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.ReadOnly, "I_UserRegion_{InternalName}", true)]
	[ControlDef("AuxTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.ReadOnly, "I_UserRegion_TextBlock_{InternalName}", true)]
	public class UserRegionNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue
	{
		[BaseClassType(BaseClassTypesEnum.Theme)]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		[Category("Appearance")]
		[Description("Class")]
		public ClassType Theme
		{
			get
			{
				return (ClassType)GetClassType(this, "Theme");
			}
			set
			{
				SetPropertyValue("Theme", value);
			}
		}

		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			// Only Theme has a default: "Section" when the root uses the WebPanel generator,
			// "Section_UserRegionEdit" for any other generator; any other property name gives
			// false with a null value.
			if (propertyName == "Theme")
			{
				value = (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.WebPanel ? "Section" : "Section_UserRegionEdit";
			}
			return value != null;
		}

		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder webForm = new StringBuilder();

			XmlNode foundNode = null;
			webForm.Append(WebFormHelper.BeginSection(this.InternalName, this.Theme != null ? this.Theme.ToString() : string.Empty));
			// The do/while(false) acts as a breakable block, so a null EditableContent or a
			// missing div still yields an empty, correctly closed section.
			do
			{
				if (webFormPart.EditableContent == null) break;
				XmlDocument xmlDocument = new XmlDocument();
				xmlDocument.LoadXml(webFormPart.EditableContent);
				// The union matches the div in either lower or upper case; only its inner content
				// is copied, not the div element itself.
				foundNode = xmlDocument.SelectSingleNode(string.Format("//div[@id=\"{0}\"] | //DIV[@id=\"{0}\"]", this.InternalName));
				if (foundNode == null) break;
				webForm.Append(foundNode.InnerXml);
			}
			while (false);
			webForm.Append(WebFormHelper.EndSection());

			return webForm.ToString();
		}

		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder webForm = new StringBuilder();
			string userRegionControlName = null;
			XmlDocument xmlDocumentWithReferencedSections = null;
			XmlNode foundTable = null, foundSection = null;

			// Get user control name
			userRegionControlName = (string)((BaseDesignerNode)this).GetControlNameFromId("UserRegion");

			// Add non deletable griduserregion tables and sections
			((WebFormNode)this.FormDesignerPart.RootElement).NonDeletableTables.Add(userRegionControlName);

			// Collect Reference User Region html forms
			xmlDocumentWithReferencedSections = new XmlDocument();
			xmlDocumentWithReferencedSections.LoadXml(webFormPart.EditableContent);

			// Search for section
			foundSection = xmlDocumentWithReferencedSections.SelectSingleNode("//section[@controlName=\"" + userRegionControlName + "\"]");
			// A section already carrying the control name is reused as is, with no new wrapper;
			// its forms are remapped first because OuterXml is read afterwards.
			if (foundSection != null)
			{
				AddReferencedHTMLForms(xmlDocumentWithReferencedSections, foundSection);
				return foundSection.OuterXml;
			}

			webForm.Append(WebLayoutHelper.BeginSection(userRegionControlName, this.Theme != null ? this.Theme.ToString() : string.Empty));

			// Search for table 
			foundTable = xmlDocumentWithReferencedSections.SelectSingleNode("//table[@controlName=\"" + userRegionControlName + "\"]");
			if (foundTable != null)
			{
				// The table is renamed so that only the new section built around it carries the
				// region's control name.
				foundTable.Attributes["controlName"].Value = userRegionControlName + "migratedUserRegionControlName";
				AddReferencedHTMLForms(xmlDocumentWithReferencedSections, foundTable);
				webForm.Append(WebLayoutHelper.BeginSectionItem());
				webForm.Append(foundTable.OuterXml);
				webForm.Append(WebLayoutHelper.EndSectionItem());
			}
			else
			{
				webForm.Append(WebLayoutHelper.BeginSectionItem());
				webForm.Append(WebLayoutHelper.TextBlock(GetControlNameFromId("AuxTextBlock"), null, "User Region placeholder - Replace this textblock with the section's content"));
				webForm.Append(WebLayoutHelper.EndSectionItem());
			}

			webForm.Append(WebLayoutHelper.EndSection());

			return webForm.ToString();
		}


		#region Methods
		/// <summary>
		/// Edits the node in place: for each nested html element, finds the Form whose id equals
		/// its formId, adds that form's inner XML to the root web form node as a new HTML form
		/// section, and writes the returned id back into formId. Callers must run this before
		/// serializing the node, or the output keeps the old ids.
		/// </summary>
		private void AddReferencedHTMLForms(XmlDocument xmlDocument, XmlNode node)
		{
			foreach (XmlNode n in node.SelectNodes(".//html"))
			{
				XmlNode foundHtmlFormNode = xmlDocument.SelectSingleNode("//Form[@id=\"" + n.Attributes["formId"].Value + "\"]");

				WebFormNode webFormNode = FormDesignerPart.RootElement as WebFormNode;
				int newHtmlFormId = webFormNode.AddHTMLFormSection(foundHtmlFormNode.InnerXml);

				n.Attributes["formId"].Value = newHtmlFormId.ToString();
			}
		}
		#endregion

        public override int GetHelpPageId()
        {
            return 19931;
        }

	}
}
