/*
 * Builds markup for a user region, a themed section whose content is taken from the part's
 * editable XML. GetWebForm wraps the inner XML of the div whose id equals InternalName.
 * GetAbstractWebForm marks the region's control name as non-deletable on the root web form node.
 * It then returns an existing section with that name, or migrates a matching table or a
 * GxMultiForm div into a new section, or falls back to a placeholder text block. HTML forms met on
 * the way are registered on the root node, and the index it returns replaces the form reference.
 */
using System.Linq;
using System.Text;
using System.Drawing;
using System.Xml;
using System.ComponentModel;
using System.ComponentModel.Design;
using Jalnora.Udm.Framework;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.Common.Helpers;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("UserRegion", false, "LanviRa.Resources.Icons, UserRegion", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Id")]
	[ControlDefAttribute("AuxTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Invisible, "I_UserRegion_TextBlock_{InternalName}", true)]
	[ControlDefAttribute("UserRegion", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Invisible, "I_UserRegion_{InternalName}", true)]
	public class UserRegionNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue
	{
		#region Properties

		[NodePropertyDefinition]
		[Category("Appearance")]
		[Description("Class")]
		[BaseClassType(BaseClassTypesEnum.Section)]
		[BaseDesignerNodeDefaultValueResolver("")]
		public ClassType Theme
		{
			get { return GetClassType(this, "Theme"); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set { SetPropertyValue("Theme", value); }
		}

		#endregion

		/// <summary>
		/// Only "Theme" gets a default. It is "Section" when the root web form node uses the
		/// GeneXusX generator and "Section_UserRegionEdit" otherwise. Any other name leaves value
		/// null and returns false.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			if(propertyName == "Theme")
			{
				value = ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.GeneXusX)? "Section": "Section_UserRegionEdit";
			}
			return value != null;
		}

		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

			sb.Append(WebFormHelper.BeginSection(this.InternalName, (Theme != null) ? Theme.ToString() : string.Empty));
			// With no editable content, the result is an empty themed section.
			if (webFormPart.EditableContent != null)
			{
				XmlDocument xmlDoc = new XmlDocument();
				xmlDoc.LoadXml(webFormPart.EditableContent);
				// Both div and DIV are matched so either tag case is found. Only the first match's
				// inner XML is copied; its own tag is left out.
				XmlNode begin = xmlDoc.SelectSingleNode(string.Format("//div[@id=\"{0}\"] | //DIV[@id=\"{0}\"]", this.InternalName));
				if (begin != null)
				{
					sb.Append(begin.InnerXml);
				}
			}
			sb.Append(WebFormHelper.EndSection());

			return sb.ToString();
		}

		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			// The resolved name serves as the section's control name and is added to
			// NonDeletableTables on every call, before any branch runs.
			string ucName = (string)GetControlNameFromId("UserRegion");
			const string DummyText = "User Region placeholder - Replace this textblock with the section's content";
			(this.FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(ucName);

			XmlDocument xmlDoc = new XmlDocument();
			xmlDoc.LoadXml(webFormPart.EditableContent);

			// This records whether real content was placed. Only the table branch or the div
			// branch can set it back to true after the else.
			bool addUserRegion = true;
			// An existing section with this control name is returned as is, apart from its html
			// form ids being renumbered by AddReferencedHTMLForms.
			var userRegionBlock = (XmlNode)xmlDoc.SelectSingleNode("//section[@controlName=\"" + ucName + "\"]");
			if (userRegionBlock != null)
			{
				AddReferencedHTMLForms(xmlDoc, userRegionBlock);
				return userRegionBlock.OuterXml;
			}
			else
				addUserRegion = false;


			StringBuilder sb = new StringBuilder();
			sb.Append(WebLayoutHelper.BeginSection(ucName, (Theme != null) ? Theme.ToString() : string.Empty));
			var table = (XmlNode)xmlDoc.SelectSingleNode("//table[@controlName=\"" + ucName + "\"]");
			if (table != null)
			{
				addUserRegion = true;
				// The migrated table is renamed so it no longer shares the section's name; for
				// example, "X" becomes "XmigratedUserRegionControlName".
				table.Attributes["controlName"].Value = ucName + "migratedUserRegionControlName";
				AddReferencedHTMLForms(xmlDoc, table);
				sb.Append(WebLayoutHelper.BeginSectionItem());
				sb.Append(table.OuterXml);
				sb.Append(WebLayoutHelper.EndSectionItem());
			}
			else if ("GxMultiForm" == xmlDoc.DocumentElement.Name)
			{
				// This path runs only when the root element is GxMultiForm, and only non-empty div
				// content is stored as a new HTML form section. The value returned by
				// AddHTMLFormSection is passed to the Html item.
				var begin = (XmlNode)xmlDoc.SelectSingleNode(string.Format("//div[@id=\"{0}\"] | //DIV[@id=\"{0}\"]", this.InternalName));

				if (begin != null && !string.IsNullOrEmpty(begin.InnerXml))
				{
					addUserRegion = true;
					var formsCount = (this.FormDesignerPart.RootElement as WebFormNode).AddHTMLFormSection(begin.InnerXml);
					sb.Append(WebLayoutHelper.BeginSectionItem());
					sb.Append(WebLayoutHelper.Html(ucName + "_html", formsCount));
					sb.Append(WebLayoutHelper.EndSectionItem());
				}
			}

			// When neither an existing table nor div content was found, the section holds a single
			// placeholder text block under the "AuxTextBlock" control name.
			if (!addUserRegion)
			{
				sb.Append(WebLayoutHelper.BeginSectionItem());
				sb.Append(WebLayoutHelper.TextBlock((string)GetControlNameFromId("AuxTextBlock"), null, DummyText));
				sb.Append(WebLayoutHelper.EndSectionItem());
			}
			sb.Append(WebLayoutHelper.EndSection());

			return sb.ToString();
		}

		/// <summary>
		/// For each html element under node, this finds the Form whose id equals its formId,
		/// registers that form's inner XML on the root node and overwrites formId with the returned
		/// index. The node is changed in place, so callers must run this before reading OuterXml
		/// for the new ids to appear.
		/// </summary>
		private void AddReferencedHTMLForms(XmlDocument xmlDocument, XmlNode node)
		{
			foreach (XmlNode xmlHtmlForm in node.SelectNodes(".//html"))
			{
				XmlNode form = xmlDocument.SelectSingleNode("//Form[@id=\"" + xmlHtmlForm.Attributes["formId"].Value + "\"]");
				int formIndex = (this.FormDesignerPart.RootElement as WebFormNode).AddHTMLFormSection(form.InnerXml);
				xmlHtmlForm.Attributes["formId"].Value = formIndex.ToString();
			}
		}

		public override int GetHelpPageId()
		{
			return 19931;
		}
	}
}
