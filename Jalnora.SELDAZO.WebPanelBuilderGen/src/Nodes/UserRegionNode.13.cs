/*
 * Builds the markup for a user region node in a web panel designer and gives its Theme class
 * property a default. GetWebForm wraps the inner XML of the matching div from the editable content
 * in a section. GetAbstractWebForm builds a layout section named by the region's control name. It
 * returns an existing section as it is, wraps a table migrated under that name, or inserts a
 * placeholder text block. It and GetDefaultValue cast the root element to WebFormNode, and the
 * abstract path records non-deletable names and HTML form sections on it.
 */
using System;
using System.Drawing.Design;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.Helpers;
using System.Xml;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Genexus.Common.Parts;
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.Udm.Framework;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The two control definitions supply the ids passed to GetControlNameFromId: "UserRegion" for
	/// the section name and "AuxTextBlock" for the placeholder text block.
	/// </summary>
	[NodeDefinition("UserRegion", false, @"LanviRa.Resources.Icons, UserRegion", typeof(LanviRa.Resources.Icons), InternalNameDescription = "Id", InternalNameVisible = false)]
	[ControlDefAttribute("AuxTextBlock", ControlType_Enum.RadTextBlock, ControlVisibilityType_Enum.Visible, "I_UserRegion_TextBlock_{InternalName}", true)]
	[ControlDef("UserRegion", ControlType_Enum.RadTextBlock, ControlVisibilityType_Enum.Visible, "I_UserRegion_{InternalName}", true)]
	public class UserRegionNode : Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue
	{
		#region Node / DataItemNode Properties

		[Category("Appearance"), NodePropertyDefinition, Description("Class")]
		[BaseClassType(BaseClassTypesEnum.Class)]
		[BaseDesignerNodeDefaultValueResolver("")]
		public Jalnora.SELDAZO.ObjectDesigner.Types.ClassType Theme
		{
			get { return base.GetClassType("Theme"); }
			set { base.SetPropertyValue("Theme", value); }
		}

		#endregion

		#region INodeGetDefaultValue Methods
		public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			value = null;		
			
			if(propertyName == "Theme")
			{
				// A root form generated by FormBuilder gives the default "Section"; any other
				// generator gives "Section_UserRegionEdit".
				value = (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.FormBuilder ? "Section" : "Section_UserRegionEdit";
			}
			// Any property other than Theme leaves value null, so the method returns false.
			return (value != null);
		}
		#endregion

		#region IWebFormGenerator Interface Methods

		/// <summary>
		/// Gets the html to put a webpanel in a form (get "Section" part of web form) 
		/// </summary>
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder htmlBuilder;
			XmlNode divNode;

			htmlBuilder = new StringBuilder();

			htmlBuilder.Append(WebFormHelper.BeginSection(this.InternalName, (Theme != null) ? Theme.ToString() : string.Empty));

			// Without editable content the section is emitted with nothing inside it.
			if (webFormPart.EditableContent != null)
			{
				XmlDocument doc = new XmlDocument();
				doc.LoadXml(webFormPart.EditableContent);
				// XPath element names are case-sensitive, so both div spellings are matched; only
				// the first match is used, and only its children are copied, not the div itself.
				divNode = doc.SelectSingleNode(String.Format(@"//div[@id=""{0}""] | //DIV[@id=""{0}""]", this.InternalName));
				if (divNode != null)
				{
					htmlBuilder.Append(divNode.InnerXml);
				}
			}
			htmlBuilder.Append(WebFormHelper.EndSection());
				
			return htmlBuilder.ToString();
		}

		/// <summary>
		/// Gets the html for webpanel's abstract web form
		/// </summary>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder htmlBuilder;
			XmlDocument doc;
			XmlNode section, contentNode;
			string controlName;

			htmlBuilder = new StringBuilder();
			// The name is registered as non-deletable before any lookup, so it is added even when
			// an existing section is returned.
			controlName = this.GetControlNameFromId("UserRegion");

			(this.FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(controlName);

			doc = new XmlDocument();

			doc.LoadXml(webFormPart.EditableContent);

			// A section that already has the User Region's control name is kept as it is
			section = doc.SelectSingleNode(String.Format(@"//section[@controlName=""{0}""]", controlName));
			if (section != null)
			{
				// Referenced HTML forms are still registered here, and their formId attributes
				// inside the returned markup are rewritten.
				AddReferencedHTMLForms(doc, section);
				return section.OuterXml;
			}

			htmlBuilder.Append(WebLayoutHelper.BeginSection(controlName, (Theme != null) ? Theme.ToString() : string.Empty));

			// In KBs created with FB 14.0.2, the control names were migrated to table elements, not to section elements.
			contentNode = doc.SelectSingleNode(String.Format(@"//table[@controlName=""{0}""]", controlName));

			if (contentNode != null)
			{
				// Rename content with the same ControlName as the User Region
				contentNode.Attributes["controlName"].Value = controlName + "migratedUserRegionControlName";
				// The rename keeps the table's name from clashing with the new section; for
				// example "UR1" becomes "UR1migratedUserRegionControlName".
				AddReferencedHTMLForms(doc, contentNode);

				htmlBuilder.Append(WebLayoutHelper.BeginSectionItem());
				htmlBuilder.Append(contentNode.OuterXml);
				htmlBuilder.Append(WebLayoutHelper.EndSectionItem());
			}
			else
			{
				htmlBuilder.Append(WebLayoutHelper.BeginSectionItem());
				// When no migrated content exists, the section gets a named text block so that it
				// is never empty.
				htmlBuilder.Append(WebLayoutHelper.TextBlock(this.GetControlNameFromId("AuxTextBlock"), null, "User Region placeholder - Replace this textblock with the section's content"));
				htmlBuilder.Append(WebLayoutHelper.EndSectionItem());
			}

			htmlBuilder.Append(WebLayoutHelper.EndSection());
			return htmlBuilder.ToString();
		}

		/// <summary>
		/// For each html element under node, finds the Form whose id equals its formId anywhere in
		/// the document and passes that form's inner XML to the root WebFormNode. It then
		/// overwrites formId with the returned number, so the emitted markup refers to the newly
		/// added form section.
		/// </summary>
		private void AddReferencedHTMLForms(XmlDocument xmlDocument, XmlNode node)
		{
			int count;

			foreach (XmlNode htmlNode in node.SelectNodes(".//html"))
			{
				count = (this.FormDesignerPart.RootElement as WebFormNode).AddHTMLFormSection(xmlDocument.SelectSingleNode(String.Format(@"//Form[@id=""{0}""]", htmlNode.SelectSingleNode(@"@formId").Value)).InnerXml);
				htmlNode.SelectSingleNode(@"@formId").Value = count.ToString();
			}

		}

		#endregion IWebFormGenerator Interface Methods

		public override int GetHelpPageId()
		{
			return 19931;
		}
	}
}
