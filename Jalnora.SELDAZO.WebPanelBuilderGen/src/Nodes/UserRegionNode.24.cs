/*
 * Builds the content of a user-editable region of a web panel in two forms: the classic HTML web
 * form and the abstract layout form. Both generators look for the region's earlier content in the
 * part's editable XML and re-emit it inside a fresh section, so user edits carry over when the
 * panel is regenerated. The default theme depends on the root WebFormNode's generator setting. The
 * abstract path also marks the region's control as non-deletable and re-registers any referenced
 * HTML forms with that root node.
 */
using System.ComponentModel;
using System.Text;
using System.Xml;

using Artech.Common.Properties;
using Artech.Genexus.Common.Parts;
using LanviRa.Resources;

using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("UserRegion", false, "LanviRa.Resources.Icons, UserRegion", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Id")]
	[ControlDef("AuxTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Hidden, "I_UserRegion_TextBlock_{InternalName}", true)]
	[ControlDef("UserRegion", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Hidden, "I_UserRegion_{InternalName}", true)]
	public class UserRegionNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue
	{
		#region [+] Properties

		[BaseClassType(BaseClassTypesEnum.SECTION)]
		[NodePropertyDefinition()]
		[Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("")]
		[Description("Class")]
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
		#endregion

		/// <summary>
		/// Only "Theme" gets a default: "Section" when the root web form uses OVERRIDE_WEBFORM,
		/// otherwise "Section_UserRegionEdit". Any other property name leaves value null and
		/// returns false.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			if (propertyName == "Theme")
			{
				value =  ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.OVERRIDE_WEBFORM) ? "Section" : "Section_UserRegionEdit";
			}
			return value != null;
		}

		#region IWebFormGenerator Members
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder builder = new StringBuilder();
			XmlNode node = null;
			builder.Append(WebFormHelper.BeginSection(InternalName, this.Theme != null ? this.Theme.ToString() : string.Empty));
			if (webFormPart.EditableContent != null)
			{
				XmlDocument doc = new XmlDocument();
				doc.LoadXml(webFormPart.EditableContent);

				// Matches a div or DIV whose id equals InternalName. If none matches, the section
				// is emitted with nothing inside it.
				node = doc.SelectSingleNode(string.Format("//div[@id=\"{0}\"] | //DIV[@id=\"{0}\"]", InternalName));
			}

			if (node != null)
			{
				builder.Append(node.InnerXml);
			}
			builder.Append(WebFormHelper.EndSection());
			return builder.ToString();
		}
		#endregion

		#region IAbstractWebFormGenerator Members

		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = null;
			XmlDocument doc = null;
			XmlNode node = null, table = null;
			string userRegionControl = null;

			sb = new StringBuilder();
			userRegionControl = GetControlNameFromId("UserRegion");
			(this.FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(userRegionControl);

			if (webFormPart.EditableContent != null)
			{
				// Preserve user modifications
				doc = new XmlDocument();
				doc.LoadXml(webFormPart.EditableContent);

				// A section already carrying this control name is returned unchanged, without a
				// new wrapper, once its referenced HTML forms have been re-registered.
				node = doc.SelectSingleNode("//section[@controlName=\"" + userRegionControl + "\"]");
				if (node != null)
				{
					AddReferencedHTMLForms(doc, node);
					return node.OuterXml;
				}

				// A table carrying the region's control name is wrapped in a new section below. It
				// is renamed first, so the table and the new section do not share a control name.
				table = doc.SelectSingleNode("//table[@controlName=\"" + userRegionControl + "\"]");
			}

			sb.Append(WebLayoutHelper.BeginSection(userRegionControl, this.Theme != null ? this.Theme.ToString() : string.Empty));
			sb.Append(WebLayoutHelper.BeginSectionItem());
			if (table != null)
			{
				table.Attributes["controlName"].Value = userRegionControl + "migratedUserRegionControlName";
				AddReferencedHTMLForms(doc, table);
				sb.Append(table.OuterXml);
			}
			else
			{
				// When there is no earlier content, a placeholder text block keeps the section
				// item from being empty.
				sb.Append(WebLayoutHelper.TextBlock(GetControlNameFromId("AuxTextBlock"), null, "User Region placeholder - Replace this textblock with the section's content"));
			}
			sb.Append(WebLayoutHelper.EndSectionItem());
			sb.Append(WebLayoutHelper.EndSection());
			return sb.ToString();
		}

		/// <summary>
		/// For each html element under node, this copies the inner XML of the Form whose id matches
		/// its formId into a new HTML form section on the root node. It then rewrites formId to the
		/// returned id. Both callers run this before reading OuterXml, so the emitted markup
		/// carries the new ids.
		/// </summary>
		private void AddReferencedHTMLForms(XmlDocument xmlDocument, XmlNode node)
		{
			foreach (XmlNode referencedNode in node.SelectNodes(".//html"))
			{
				XmlNode destNode =
					xmlDocument.SelectSingleNode("//Form[@id=\"" + referencedNode.Attributes["formId"].Value + "\"]");
				int newFormId = (FormDesignerPart.RootElement as WebFormNode).AddHTMLFormSection(destNode.InnerXml);
				referencedNode.Attributes["formId"].Value = newFormId.ToString();
			}
		}

		#endregion

		public override int GetHelpPageId()
		{
			return 19931;
		}
	}
}
