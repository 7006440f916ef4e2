/*
 * Turns a user region into web form output in two forms, both wrapped in a section that carries
 * the optional Theme class. GetWebForm copies the inner markup of this region's placeholder div
 * out of the editable HTML. GetAbstractWebForm builds layout XML. It first records the region's
 * control name as non-deletable on the root WebFormNode. It then returns a matching section as it
 * stands, or wraps a table with that control name, or emits a placeholder text block.
 * AddReferencedHTMLForms registers any Forms that the copied markup refers to with that same root
 * node and rewrites the references.
 */
using System;
using System.Xml;
using System.ComponentModel;
using System.Text;

using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Parts;

using Jalnora.SELDAZO.ObjectDesigner.Interop;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.Generator;

using Jalnora.SELDAZO.Common.Helpers;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Both hidden controls get names built from InternalName, and GetAbstractWebForm later looks
	/// them up by the ids "UserRegion" and "AuxTextBlock".
	/// </summary>
	[NodeDefinition("UserRegion", false, "LanviRa.Resources.Icons, UserRegion", typeof(Icons), InternalNameDescription = "Id", InternalNameVisible = false)]
	[ControlDef("UserRegion", ControlType_Enum.TextBox, ControlVisibilityType_Enum.Hidden, "I_UserRegion_{InternalName}", true)]
	[ControlDef("AuxTextBlock", ControlType_Enum.TextBox, ControlVisibilityType_Enum.Hidden, "I_UserRegion_TextBlock_{InternalName}", true)]
	public class UserRegionNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue
	{
		[BaseClassType(BaseClassTypesEnum.Theme)]
		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("")]
		[Description("Class"), Category("Appearance")]
		public ClassType Theme
		{
			get { return (ClassType)GetClassType(this, "Theme"); }
			set { SetPropertyValue("Theme", value); }
		}

        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;

            if (propertyName == "Theme")
            {
                // The default depends on the root form's generator: HTML5_Bootstrap gives
                // "Section", and any other generator gives "Section_UserRegionEdit".
                value = (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.HTML5_Bootstrap ? "Section" : "Section_UserRegionEdit";
            }

            // Only "Theme" gets a default; any other name leaves value null and returns false.
            return value != null;
        }

		public String GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder outputCode = new StringBuilder();

			// A null Theme is passed as an empty string, so the section is opened with no class.
			outputCode.Append(WebFormHelper.BeginSection(this.InternalName, (this.Theme != null ? this.Theme.ToString() : String.Empty)));

			// With no editable content the section is emitted empty.
			if (webFormPart.EditableContent != null)
			{
				// setup an XML document that contains the HTML content of the current Section.
				XmlDocument xmlDocument = new XmlDocument();
				xmlDocument.LoadXml(webFormPart.EditableContent);

				// find the placeholder <div> of this user region
				XmlNode sectionPlaceHolder = xmlDocument.SelectSingleNode(String.Format("//div[@id=\"{0}\"] | //DIV[@id=\"{0}\"]", this.InternalName));

				// XPath names are case-sensitive, so the query matches both div and DIV, and a
				// missing placeholder leaves the section empty.
				if (sectionPlaceHolder != null)
					outputCode.Append(sectionPlaceHolder.InnerXml);
			}

			outputCode.Append(WebFormHelper.EndSection());

			return outputCode.ToString();
		}

        public String GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder outputCode = new StringBuilder();

			// get the 'UserRegion' user property
			String section = (String)GetControlNameFromId("UserRegion");

			(FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(section);

			XmlDocument xmlDocument = new XmlDocument();
			xmlDocument.LoadXml(webFormPart.EditableContent);

			// A section already bound to this control name is returned whole, without the Theme
			// wrapper built below.
			XmlNode sectionNode = xmlDocument.SelectSingleNode("//section[@controlName=\"" + section + "\"]");

			if (sectionNode != null)
			{
				AddReferencedHTMLForms(xmlDocument, sectionNode);

				return sectionNode.OuterXml;
			}

			outputCode.Append(WebLayoutHelper.BeginSection(section, (this.Theme != null ? this.Theme.ToString() : String.Empty)));

			XmlNode tableNode = xmlDocument.SelectSingleNode("//table[@controlName=\"" + section + "\"]");

			if (tableNode != null)
			{
				// The suffix keeps the table's name apart from the new section's name, so a table
				// named "R1" becomes "R1migratedUserRegionControlName".
				tableNode.Attributes["controlName"].Value = section + "migratedUserRegionControlName";

				AddReferencedHTMLForms(xmlDocument, tableNode);

				outputCode.Append(WebLayoutHelper.BeginSectionItem());
				outputCode.Append(tableNode.OuterXml);
				outputCode.Append(WebLayoutHelper.EndSectionItem());
			}
			else
			{
				// check to see if this UserRegion set an AuxTextBlock property
				String textBlockValue = (String)GetControlNameFromId("AuxTextBlock");

				// With no matching table, a text block named by the AuxTextBlock control holds
				// placeholder text.
				outputCode.Append(WebLayoutHelper.BeginSectionItem());
				outputCode.Append(WebLayoutHelper.TextBlock(textBlockValue, null, "User Region placeholder - Replace this textblock with the section's content"));
				outputCode.Append(WebLayoutHelper.EndSectionItem());
			}

			outputCode.Append(WebLayoutHelper.EndSection());

			return outputCode.ToString();
        }

		private void AddReferencedHTMLForms(XmlDocument xmlDocument, XmlNode node)
		{
			// Some <FORM> tags may have references to other Forms as controls, add them as datablocks for generation.
			foreach (XmlNode htmlFormNode in node.SelectNodes(".//html"))
			{
				// Each html node's formId selects a Form element in the same document by id.
				XmlNode htmlForm = xmlDocument.SelectSingleNode("//Form[@id=\"" + htmlFormNode.Attributes["formId"].Value + "\"]");

				// The form's inner XML is registered with the root node, and the id it returns
				// replaces formId so the output points at the registered section.
				int senSectionId = (this.FormDesignerPart.RootElement as WebFormNode).AddHTMLFormSection(htmlForm.InnerXml);

				htmlFormNode.Attributes["formId"].Value = senSectionId.ToString();
			}
		}

        public override int GetHelpPageId()
        {
	        return 19931;
        }
    }
}
