/*
 * A designer node for a user region renders its content two ways: as a classic HTML section and as
 * an abstract layout section. Both read the web form part's editable XML and find this node's
 * markup by id or by control name. Abstract generation adds the control name to the root web form
 * node's non-deletable tables and, through AddReferencedHTMLForms, copies referenced HTML forms
 * into the root while rewriting their form ids.
 */
using System;
using System.Text;
using System.ComponentModel;
using System.Xml;

using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.Core.UI.Framework.Services;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("UserRegion"
	   , false
	   , "LanviRa.Resources.Icons, UserRegion"
	   , typeof(Icons)
	   , InternalNameDescription = "Id"
	   , InternalNameVisible = false
	)]

	[ControlDef("UserRegion", ControlType_Enum.Container, ControlVisibilityType_Enum.DesignAndServer, "I_UserRegion_{InternalName}", true)]
	
	[ControlDef("AuxTextBlock", ControlType_Enum.Container, ControlVisibilityType_Enum.DesignAndServer, "I_UserRegion_TextBlock_{InternalName}", true)]
	
	public class UserRegionNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue
	{
		[BaseClassType(BaseClassTypesEnum.CSSAttributionClassFunction)]
		[NodePropertyDefinition]
		[Category("Appearance")]
		[Description("Class")]
		[BaseDesignerNodeDefaultValueResolver("")]
		public ClassType Theme
		{
			get { return (ClassType)GetClassType(this, "Theme"); }
			set { SetPropertyValue("Theme", value); }
		}

		/// <summary>
		/// Only "Theme" yields a value; any other property name returns false with value left null.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;

			if (propertyName == "Theme")
			{
				// Root forms using the v109upg generator default to "Section", every other
				// generator to "Section_UserRegionEdit".
				value = (((WebFormNode)this.FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.v109upg) ? "Section" : "Section_UserRegionEdit";
			}

			return (value != null);
		}

		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder build = new StringBuilder();
			build.Append(WebFormHelper.BeginSection(this.InternalName, this.Theme != null ? this.Theme.ToString() : string.Empty));
			if (webFormPart.EditableContent != null)
			{
				XmlDocument xml = new XmlDocument();
				xml.LoadXml(webFormPart.EditableContent);
				// Matches a lower- or upper-case div whose id equals InternalName; only the first
				// match is used, and with no match the section is emitted empty.
				XmlNode node = xml.SelectSingleNode(String.Format("//div[@id=\"{0}\"] | //DIV[@id=\"{0}\"]", this.InternalName));
				if (node != null)
				{
					build.Append(node.InnerXml);
				}
			}
			build.Append(WebFormHelper.EndSection());
			return build.ToString();
		}

		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder build = new StringBuilder();
			string controlName = (string)this.GetControlNameFromId("UserRegion");

			(this.FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(controlName);

			XmlDocument xml = new XmlDocument();
			XmlNode node = null;

			xml.LoadXml(webFormPart.EditableContent);
			node = xml.SelectSingleNode("//section[@controlName=\"" + controlName + "\"]");

			if (node != null)
			{
				// Form ids are rewritten in place first, so the OuterXml returned next carries the
				// new ids.
				AddReferencedHTMLForms(xml, node);
				return (string)node.OuterXml;
			}

			build.Append(WebLayoutHelper.BeginSection(controlName, this.Theme != null ? this.Theme.ToString() : string.Empty));
			// No section exists yet, so a table under the same control name is wrapped in a new
			// section.
			XmlNode temp = xml.SelectSingleNode("//table[@controlName=\"" + controlName + "\"]");
			if (temp != null)
			{
				// The suffix keeps the wrapped table from carrying the same controlName as its new
				// section.
				temp.Attributes["controlName"].Value = controlName + "migratedUserRegionControlName";
				AddReferencedHTMLForms(xml, temp);
				build.Append(WebLayoutHelper.BeginSectionItem());
				build.Append(temp.OuterXml);
				build.Append(WebLayoutHelper.EndSectionItem());
			}
			else
			{
				build.Append(WebLayoutHelper.BeginSectionItem());
				// With no prior content, the section holds a placeholder text block named from the
				// AuxTextBlock control definition.
				build.Append(WebLayoutHelper.TextBlock((string)this.GetControlNameFromId("AuxTextBlock"), null, "User Region placeholder - Replace this textblock with the section's content"));
				build.Append(WebLayoutHelper.EndSectionItem());
			}
			build.Append(WebLayoutHelper.EndSection());
			return build.ToString();
		}

		/// <summary>
		/// For each html element under node, takes the Form with the matching id anywhere in the
		/// document, hands its inner XML to the root node, and writes the returned id back into
		/// formId.
		/// </summary>
		private void AddReferencedHTMLForms(XmlDocument xmlDocument, XmlNode node)
		{
			XmlNode sectionNode;
			foreach (XmlNode htmlNode in node.SelectNodes(".//html"))
			{
				sectionNode = xmlDocument.SelectSingleNode("//Form[@id=\"" + htmlNode.Attributes["formId"].Value + "\"]");
				int htmlId = ((WebFormNode)this.FormDesignerPart.RootElement).AddHTMLFormSection(sectionNode.InnerXml);
				htmlNode.Attributes["formId"].Value = htmlId.ToString();
			}
		}

		public override int GetHelpPageId()
		{
			return 19931;
		}
	}
}
