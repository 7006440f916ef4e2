/*
 * Builds the markup for a user region section in a web panel design. GetWebForm emits the classic
 * form: the div whose id matches the internal name, wrapped in a section. GetAbstractWebForm emits
 * the layout form in one of three ways: it reuses an existing section with this control name,
 * wraps a table that has that name, or inserts a placeholder text block. In the first two cases,
 * AddReferencedHTMLForms registers the nested HTML forms on the root WebFormNode and rewrites
 * their ids. The Theme default depends on which generator the root uses.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using System.ComponentModel;
using System.Text;
using System.Xml;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// GetAbstractWebForm resolves the control names of both the section and its fallback text
	/// block from these ids.
	/// </summary>
	[ControlDef("UserRegion", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Default, "I_UserRegion_{InternalName}", true)]
	[NodeDefinition("UserRegion", false, "LanviRa.Resources.Icons, UserRegion", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Id")]
	[ControlDef("AuxTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Default, "I_UserRegion_TextBlock_{InternalName}", true)]
	public class UserRegionNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue
	{
		[BaseClassType(BaseClassTypesEnum.Section)]
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("")]
		[Category("Appearance")]
		[Description("Class")]
        public ClassType Theme
		{
			get { return GetClassType(this, "Theme"); }
			set { SetPropertyValue("Theme", value); }
		}

		/// <summary>
		/// Only "Theme" gets a default; any other name leaves value null and returns false. The
		/// cast assumes the root element is a WebFormNode.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			if (propertyName == "Theme")
			{
				value = (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.KB20_HTML_STYLESHEET ? "Section" : "Section_UserRegionEdit";
			}
			return value != null;
		}

		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(WebFormHelper.BeginSection(this.InternalName, (this.Theme != null) ? this.Theme.ToString() : string.Empty));
			if (webFormPart.EditableContent != null)
			{
				XmlDocument xmlDocument = new XmlDocument();
				xmlDocument.LoadXml(webFormPart.EditableContent);
				// The union matches both lowercase and uppercase tags, because XPath is case
				// sensitive. If nothing matches, the section is emitted empty.
				XmlNode xmlNode = xmlDocument.SelectSingleNode(string.Format("//div[@id=\"{0}\"] | //DIV[@id=\"{0}\"]", this.InternalName));
				if (xmlNode != null)
				{
					sb.Append(xmlNode.InnerXml);
				}
			}
			sb.Append(WebFormHelper.EndSection());
			return sb.ToString();
		}

		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder stringBuilder = new StringBuilder();
			string name = (string)base.GetControlNameFromId("UserRegion");
			(base.FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(name);
			XmlDocument xmlDocument = new XmlDocument();
			xmlDocument.LoadXml(webFormPart.EditableContent);
			XmlNode node = xmlDocument.SelectSingleNode("//section[@controlName=\"" + name + "\"]");
			// An existing section is returned whole, after its form ids are rewritten, and no new
			// wrapper is built.
			if (node != null)
			{
				AddReferencedHTMLForms(xmlDocument, node);
				return node.OuterXml;
			}
			stringBuilder.Append(WebLayoutHelper.BeginSection(name, (this.Theme != null) ? this.Theme.ToString() : string.Empty));
			XmlNode xmlNode2 = xmlDocument.SelectSingleNode("//table[@controlName=\"" + name + "\"]");
			if (xmlNode2 != null)
			{
				// The table's controlName gets a fixed suffix before it is copied. For example,
				// "UR1" becomes "UR1migratedUserRegionControlName".
				xmlNode2.Attributes["controlName"].Value = name + "migratedUserRegionControlName";
				AddReferencedHTMLForms(xmlDocument, xmlNode2);
				stringBuilder.Append(WebLayoutHelper.BeginSectionItem());
				stringBuilder.Append(xmlNode2.OuterXml);
				stringBuilder.Append(WebLayoutHelper.EndSectionItem());
			}
			else
			{
				stringBuilder.Append(WebLayoutHelper.BeginSectionItem());
				stringBuilder.Append(WebLayoutHelper.TextBlock((string)base.GetControlNameFromId("AuxTextBlock"), null, "User Region placeholder - Replace this textblock with the section's content"));
				stringBuilder.Append(WebLayoutHelper.EndSectionItem());
			}
			stringBuilder.Append(WebLayoutHelper.EndSection());
			return stringBuilder.ToString();
		}

		/// <summary>
		/// Works on node in place, so the OuterXml its callers read afterwards carries the new ids.
		/// Every html element must have a formId that matches a Form element.
		/// </summary>
		private void AddReferencedHTMLForms(XmlDocument xmlDocument, XmlNode node)
		{
			foreach (XmlNode item in node.SelectNodes(".//html"))
			{
				XmlNode xmlNode = xmlDocument.SelectSingleNode("//Form[@id=\"" + item.Attributes["formId"].Value + "\"]");
				// Copies the inner XML of the referenced Form into a new section on the root and
				// takes back the number that becomes its new formId.
				int num = (FormDesignerPart.RootElement as WebFormNode).AddHTMLFormSection(xmlNode.InnerXml);
				item.Attributes["formId"].Value = num.ToString();
			}
		}

		/// <summary>
		/// Returns a fixed help page id for this node type.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 19931;
		}
	}
}
