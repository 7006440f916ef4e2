/*
 * Builds the markup for a user region node in a web panel designer, for both the plain web form
 * and the abstract (layout) web form. GetWebForm takes the inner XML of the div whose id equals
 * InternalName in the form's editable content and wraps it in a section. GetAbstractWebForm
 * returns a section whose controlName matches. If there is none, it builds a new section around
 * the matching table, or around a placeholder text block if no table matches. On both abstract
 * paths, AddReferencedHTMLForms moves the referenced HTML forms into the root web form node and
 * rewrites their ids. GetDefaultValue picks the Theme default from the root node's generator type.
 */
using System;
using System.Xml;
using System.Text;
using System.Drawing;
using System.ComponentModel;
using Jalnora.Architecture.Common.Objects;

using Jalnora.Common.Properties;

using Jalnora.Genexus.Common.Parts;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("UserRegion", false, "LanviRa.Resources.Icons, UserRegion", typeof(LanviRa.Resources.Icons), InternalNameVisible=false, InternalNameDescription="Id")]
	[ControlDef("UserRegion", ControlType_Enum.Div, ControlVisibilityType_Enum.All, "I_UserRegion_{InternalName}", true)] 
	[ControlDef("AuxTextBlock", ControlType_Enum.Div, ControlVisibilityType_Enum.All, "I_UserRegion_TextBlock_{InternalName}", true)] 

	public class UserRegionNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue
	{
		[NodePropertyDefinition]
		[BaseClassTypeAttribute(BaseClassTypesEnum.SDPanel)]
		[Category("Appearance")]
		[Description("Class")]
		[BaseDesignerNodeDefaultValueResolver("")]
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

		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			// Only Theme has a default; for any other name, value stays null and false is
			// returned. A Transaction generator yields "Section", and any other generator yields
			// "Section_UserRegionEdit".
			if (propertyName == "Theme")
				value = ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Transaction ? "Section" : "Section_UserRegionEdit" );
			return value != null;
		}

		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder stringBuilder = new StringBuilder();
			// A null Theme produces an empty class string.
			stringBuilder.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(InternalName, (Theme != null ? Theme.ToString() : string.Empty)));
			if (webFormPart.EditableContent != null)
			{
				XmlDocument xmlDocument = new XmlDocument();
				xmlDocument.LoadXml(webFormPart.EditableContent);
				// The XPath matches lower- and upper-case div tags. Only the inner XML is copied,
				// so the div itself is replaced by the section wrapper; if nothing matches, the
				// section is emitted empty.
				XmlNode xmlNode = xmlDocument.SelectSingleNode(String.Format("//div[@id=\"{0}\"] | //DIV[@id=\"{0}\"]", this.InternalName));
				if (xmlNode != null)
					stringBuilder.Append(xmlNode.InnerXml);
			}
			stringBuilder.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
			return stringBuilder.ToString();
		}

		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder stringBuilder = new StringBuilder();
			string controlName = GetControlNameFromId("UserRegion");
			(this.FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(controlName);
			XmlDocument xmlDocument = new XmlDocument();
			// With null content the document stays empty, so neither lookup finds anything and the
			// placeholder text block is used.
			if (webFormPart.EditableContent != null)
				xmlDocument.LoadXml(webFormPart.EditableContent);
			XmlNode nodeSection = xmlDocument.SelectSingleNode("//section[@controlName=\"" + controlName + "\"]");
			if (nodeSection != null)
			{
				AddReferencedHTMLForms(xmlDocument, nodeSection);
				// An existing section is returned unchanged except for the rewritten form ids.
				return nodeSection.OuterXml;
			}

			// If there's no section specified it means that we're migrating a WP.
			// The existing table (or a placeholder textblock, if there is none) is embedded in a new section
			stringBuilder.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSection(controlName, (Theme != null ? Theme.ToString() : string.Empty)));
			XmlNode nodeTable = xmlDocument.SelectSingleNode("//table[@controlName=\"" + controlName + "\"]");
			if (nodeTable == null)
			{
				stringBuilder.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSectionItem());
				stringBuilder.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.TextBlock(GetControlNameFromId("AuxTextBlock"), null/*propName*/, "User Region placeholder - Replace this textblock with the section's content"));
			}
			else
			{
				// The table gets a suffixed controlName, so it and the new section no longer share
				// the same name.
				nodeTable.Attributes["controlName"].Value = controlName + "migratedUserRegionControlName";
				AddReferencedHTMLForms(xmlDocument, nodeTable);
				stringBuilder.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSectionItem());
				stringBuilder.Append(nodeTable.OuterXml);
			}
			// Closes the section item opened in either branch above.
			stringBuilder.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndSectionItem());
			stringBuilder.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndSection());
			return stringBuilder.ToString();
		}

		private void AddReferencedHTMLForms(XmlDocument xmlDocument, XmlNode node)
		{
			// For each nested html element, copies the inner XML of the Form with the same id into
			// a new HTML form section on the root node. It then replaces formId with the
			// identifier that call returns.
			foreach (XmlNode htmlNode in node.SelectNodes(".//html"))
			{
				XmlNode formNode = xmlDocument.SelectSingleNode("//Form[@id=\"" + htmlNode.Attributes["formId"].Value + "\"]");
				htmlNode.Attributes["formId"].Value = (this.FormDesignerPart.RootElement as WebFormNode).AddHTMLFormSection(formNode.InnerXml).ToString();
			}
		}

		public override int GetHelpPageId()
		{
			// Returns a fixed help page identifier for this node type.
			return 19931;
		}

	}

}
