/*
 * Designer node for a user region in a web panel. It supplies a default theme class that depends
 * on the root form's generator. It builds two outputs from the editable content. The web form
 * wraps the matching div's inner markup in a section. The abstract web form reuses an existing
 * section with the node's control name, or else wraps a same-named table or a placeholder text
 * block in a new section. In the abstract paths, HTML forms referenced by the reused markup are
 * re-registered on the root web form node and their formId references are rewritten.
 */
using System;
using System.Text;
using System.Xml;
using System.ComponentModel;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Helpers;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.Interop;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("UserRegion", false, "LanviRa.Resources.Icons, UserRegion", typeof(LanviRa.Resources.Icons), InternalNameDescription = "Id", InternalNameVisible = false)]
    [ControlDef("UserRegion", ControlType_Enum.Panel, ControlVisibilityType_Enum.Always, "I_UserRegion_{InternalName}", true)]
    [ControlDef("AuxTextBlock", ControlType_Enum.Panel, ControlVisibilityType_Enum.Always, "I_UserRegion_TextBlock_{InternalName}", true)]
	public class UserRegionNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue
	{
		[BaseClassType(BaseClassTypesEnum.Theme)]
		[NodePropertyDefinition]
        [Description("Class")]
        [Category("Appearance")]
        [BaseDesignerNodeDefaultValueResolver("")]
        public ClassType Theme
		{
			get { return (ClassType)GetClassType(this, "Theme"); }
			set { SetPropertyValue("Theme", value); }
		}
		public bool GetDefaultValue(String propertyName, IPropertyBag properties, out Object value)
        {
            value = null;
			if (propertyName == "Theme")
			{
                // The KUF generator gets the "Section" class and any other generator gets
                // "Section_UserRegionEdit". Only "Theme" yields a value, so the method returns
                // true only for that property.
                value = ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.KUF ? "Section"
					: "Section_UserRegionEdit");
			}
			return (value != null);
		}

		public string GetWebForm(WebFormPart webFormPart)
    	{
    		StringBuilder sb = new StringBuilder();
			// A null Theme gives an empty class string, not a null.
			sb.Append(WebFormHelper.BeginSection(this.InternalName, (this.Theme!=null ? this.Theme.ToString() : string.Empty)));
        	if (webFormPart.EditableContent != null)
        	{
				XmlNode node=null;
				XmlDocument xmlWebForm = new XmlDocument();
				xmlWebForm.LoadXml(webFormPart.EditableContent);
				// The union matches lower- and upper-case div tags, and only the first match's
				// inner XML is copied into the section.
				node = xmlWebForm.SelectSingleNode(String.Format("//div[@id=\"{0}\"] | //DIV[@id=\"{0}\"]", this.InternalName));
				if (node != null)
				{
        			sb.Append(node.InnerXml);
				}
			}
        	sb.Append(WebFormHelper.EndSection());
        	return sb.ToString();
    	}

		///<summary>
        ///Generates the Abstract WebForm
        ///</summary>
        public string GetAbstractWebForm(WebFormPart webFormPart)
    	{
			StringBuilder sb = new StringBuilder();
			string layout = (string)this.GetControlNameFromId("UserRegion");
			(this.FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(layout);
			XmlDocument xmlWebForm = new XmlDocument();
			XmlNode node=null;
			// With no editable content the document stays empty, every query finds nothing, and
			// the placeholder path runs.
			if (webFormPart.EditableContent != null)
				xmlWebForm.LoadXml(webFormPart.EditableContent);
			node = xmlWebForm.SelectSingleNode("//section[@controlName=\"" + layout + "\"]");
			if (node != null)
			{
				AddReferencedHTMLForms(xmlWebForm, node);
				// An existing section is returned as it stands, so the builder and the theme are
				// not used.
				return node.OuterXml;
			}
			else
			{
				//La sección no está como sección web en el 
				//Agrego el textblock para indicar al usuario donde debería dekarrollar la "user region"
				sb.Append(WebLayoutHelper.BeginSection(layout, (this.Theme != null ? this.Theme.ToString() : string.Empty)));
				node = xmlWebForm.SelectSingleNode("//table[@controlName=\"" + layout + "\"]");
				// The table's controlName gets a suffix, so the new section keeps the plain layout
				// name and the table gets a distinct one.
				if (node != null)
				{
					//hook name
					node.Attributes["controlName"].Value = layout + "migratedUserRegionControlName";
					AddReferencedHTMLForms(xmlWebForm, node);
					sb.Append(WebLayoutHelper.BeginSectionItem());
					sb.Append(node.OuterXml);
					sb.Append(WebLayoutHelper.EndSectionItem());
				}
				else
				{
					sb.Append(WebLayoutHelper.BeginSectionItem());
					// Without any prior content, a text block tells the user where to build the
					// region.
					sb.Append(WebLayoutHelper.TextBlock((string)this.GetControlNameFromId("AuxTextBlock"), null, "User Region placeholder - Replace this textblock with the section's content"));
					sb.Append(WebLayoutHelper.EndSectionItem());
				}
				sb.Append(WebLayoutHelper.EndSection());
			}
        	return sb.ToString();
    	}
		/// <summary>
        /// Agrega los formulario web a la web form
        /// </summary>
        /// <param name="xmlDocument"></param>
        /// <param name="node"></param>
		private void AddReferencedHTMLForms(XmlDocument xmlDocument, XmlNode node)
		{
			int formSection;
			XmlNode child;
			foreach (XmlNode html in node.SelectNodes(".//html"))
			{
				// Looks up the Form element anywhere in the document whose id equals the html
				// element's formId.
				child = xmlDocument.SelectSingleNode("//Form[@id=\"" + html.Attributes["formId"].Value + "\"]");
				formSection = (this.FormDesignerPart.RootElement as WebFormNode).AddHTMLFormSection(child.InnerXml);
				// The number returned for the new section replaces formId. For example, if
				// AddHTMLFormSection returns 2, formId becomes "2".
				html.Attributes["formId"].Value = formSection.ToString();
			}
		}

		public override int GetHelpPageId()
		{
			// Fixed help page id for this node type.
			return 19931;
		}
	}
}
