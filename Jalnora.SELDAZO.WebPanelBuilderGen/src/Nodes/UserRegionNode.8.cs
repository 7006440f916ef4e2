/*
 * Defines a web panel designer node for a user region, which carries a Theme class property and
 * renders itself in two ways. The Theme default depends on the root web form's generator setting.
 * GetWebForm wraps the inner markup of the matching div from the part's editable content in a
 * section. GetAbstractWebForm first registers its control name as non-deletable on the root form.
 * It then returns an existing section as is, moves a matching table into a new section, or emits a
 * placeholder text block; the first two paths also copy referenced HTML forms into the root form
 * under new numbers.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using System.ComponentModel;
	using System.Text;
	using Jalnora.SELDAZO.Common.Helpers;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.Types;
	using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using LanviRa.Resources;
	using Jalnora.Common.Properties;
	using Jalnora.Common.Helpers;
	using Jalnora.Genexus.Common.Helpers;
	using Jalnora.Genexus.Common.Parts;
	using Jalnora.Genexus.Common.Parts.WebForm;
	using System.Xml;
	
	[NodeDefinition(
			"UserRegion",
			false, // supportsModules
			"LanviRa.Resources.Icons, UserRegion", typeof(Icons),
			InternalNameDescription = "Id",
			InternalNameVisible = false
		)]
	[ControlDef("AuxTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.AccessibleFromNode, "I_UserRegion_TextBlock_{InternalName}", true)]
	[ControlDef("UserRegion", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.AccessibleFromNode, "I_UserRegion_{InternalName}", true)]
	public class UserRegionNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue
	{
		[BaseClassType(BaseClassTypesEnum.GXThemeWithoutTemplates)]
		[NodePropertyDefinition]
		[Description("Class")]
		[System.ComponentModel.Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("")]
		public ClassType Theme
		{
			get { return GetClassType(this, nameof(Theme)); }
			set { SetPropertyValue(nameof(Theme), value); }
		}

		#region INodeGetDefaultValue Members
		
		/// <summary>
		/// Only Theme gets a default here; for any other name, value stays null and the method
		/// returns false. For example, a root generator of 0 gives "Section", and any other value
		/// gives "Section_UserRegionEdit".
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			if (propertyName == nameof(Theme))
			{
				value = (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == 0 ? "Section" : "Section_UserRegionEdit";
			}
			return value != null;
		}
		#endregion
		
		#region IWebFormGenerator Members
		
		/// <summary>
		/// Returns the web form html corresponding to a node in the layout.
		/// </summary>
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder htmlCode = new StringBuilder();
			// A null Theme yields an empty class, so the section is still opened.
			htmlCode.Append(WebFormHelper.BeginSection(this.InternalName, Theme != null ? Theme.ToString() : string.Empty));
			if (webFormPart.EditableContent != null)
			{
				XmlDocument document = new XmlDocument();
				document.LoadXml(webFormPart.EditableContent);
				// XML matching is case-sensitive, so both the lowercase and the uppercase div tag
				// are tried against the node's InternalName.
				XmlNode userRegionNode = document.SelectSingleNode(string.Format("//div[@id=\"{0}\"] | //DIV[@id=\"{0}\"]", this.InternalName));
				if (userRegionNode != null)
				{
					// Only the div's children are copied, because the surrounding section begun
					// above takes the div's place.
					htmlCode.Append(userRegionNode.InnerXml);
				}
			}
			htmlCode.Append(WebFormHelper.EndSection());
			return htmlCode.ToString();
		}

		/// <summary>
		/// Returns the abstract web form corresponding to a node in the layout.
		/// </summary>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder htmlCode = new StringBuilder();
			string controlName = (string)this.GetControlNameFromId("UserRegion");
			(FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(controlName);
			XmlDocument document = new XmlDocument();
			// With no editable content the document stays empty, so both lookups below find
			// nothing and the placeholder path is taken.
			if (webFormPart.EditableContent != null)
			{
				document.LoadXml(webFormPart.EditableContent);
			}
			// A section that already has this control name is reused whole, with only its form
			// references renumbered.
			XmlNode section = document.SelectSingleNode("//section[@controlName=\"" + controlName + "\"]");
			if (section != null)
			{
				AddReferencedHTMLForms(document, section);
				return section.OuterXml;
			}

			htmlCode.Append(WebLayoutHelper.BeginSection(controlName, Theme != null ? Theme.ToString() : string.Empty));
			XmlNode table = document.SelectSingleNode("//table[@controlName=\"" + controlName + "\"]");
			if (table != null)
			{
				// The suffix frees the original control name for the section that now wraps the
				// table.
				table.Attributes["controlName"].Value = controlName + "migratedUserRegionControlName";
				AddReferencedHTMLForms(document, table);
				htmlCode.Append(WebLayoutHelper.BeginSectionItem());
				htmlCode.Append(table.OuterXml);
				htmlCode.Append(WebLayoutHelper.EndSectionItem());
			}
			else
			{
				htmlCode.Append(WebLayoutHelper.BeginSectionItem());
				htmlCode.Append(WebLayoutHelper.TextBlock((string)this.GetControlNameFromId("AuxTextBlock"), null, "User Region placeholder - Replace this textblock with the section's content"));
				htmlCode.Append(WebLayoutHelper.EndSectionItem());
			}
			htmlCode.Append(WebLayoutHelper.EndSection());
			return htmlCode.ToString();
		}

		/// <summary>
		/// For each html element under the node, copies the Form whose id matches its formId into
		/// the root form and rewrites formId to the returned number. For example, formId "3"
		/// becomes the new section number, such as "7". The changes are made in place, so the
		/// caller's later OuterXml carries the new ids.
		/// </summary>
		private void AddReferencedHTMLForms(XmlDocument xmlDocument, XmlNode node)
		{
			foreach (XmlNode webFormNode in node.SelectNodes(".//html"))
			{
				XmlNode referencedFormNode = xmlDocument.SelectSingleNode("//Form[@id=\"" + webFormNode.Attributes["formId"].Value + "\"]");
				int newFormNumber = (FormDesignerPart.RootElement as WebFormNode).AddHTMLFormSection(referencedFormNode.InnerXml);
				webFormNode.Attributes["formId"].Value = newFormNumber.ToString();
			}
		}

		
		#endregion

		public override int GetHelpPageId()
		{
			return 19931;
		}
	}
}
