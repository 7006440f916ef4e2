/*
 * Defines a user-region node for the web panel designer that emits markup in two forms, a section
 * and a layout table. Its Theme property gets its default from GetDefaultValue, which depends on
 * the generator set on the root WebFormNode. GetWebForm and GetAbstractWebForm each parse the
 * part's editable content and carry over the region's existing inner markup when found. Without a
 * match, the abstract form gets a placeholder text block instead.
 */
using System.ComponentModel;
using System.Text;
using System.Xml;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("UserRegion", false, "LanviRa.Resources.Icons, UserRegion", typeof(Icons), InternalNameDescription = "Id", InternalNameVisible = false)]
	[ControlDef("AuxTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Disabled, "I_UserRegion_TextBlock_{InternalName}", true)]
	[ControlDef("UserRegion", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Disabled, "I_UserRegion_{InternalName}", true)]
	public class UserRegionNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue
	{
		[BaseClassType(BaseClassTypesEnum.Section)]
		[NodePropertyDefinition]
		[Category("Appearance"), Description("Class"), BaseDesignerNodeDefaultValueResolver("")]
		public ClassType Theme
		{
			get { return GetClassType(this, "Theme"); }
			set { SetPropertyValue("Theme", value); }
		}

		/// <summary>
		/// Returns true only for "Theme"; every other property name leaves value null and returns
		/// false.
		/// </summary>
		public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			value = null;
			if (propertyName == "Theme")
			{
				// With generator Jalnora_ApplicationModel_WEB the default is "Section", with any
				// other it is "Section_UserRegionEdit"; the root element must be a WebFormNode or
				// the cast throws.
				value = ((WebFormNode)FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.Jalnora_ApplicationModel_WEB ? "Section": "Section_UserRegionEdit";
			}
			return value != null;
		}

		public string GetWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
		{
			var builder = new StringBuilder();
			XmlNode node = null;

			builder.Append(WebFormHelper.BeginSection(InternalName, Theme != null ? Theme.ToString() : string.Empty));

			if (webFormPart.EditableContent != null)
			{
				var doc = new XmlDocument();
				doc.LoadXml(webFormPart.EditableContent);
				// Matches a div whose id equals InternalName, with either lowercase or uppercase
				// tag; with no content or no match the section is emitted empty.
				node = doc.SelectSingleNode(string.Format("//div[@id=\"{0}\"] | //DIV[@id=\"{0}\"]", InternalName));
			}
			if (node != null)
			{
				builder.Append(node.InnerXml);
			}
			builder.Append(WebFormHelper.EndSection());

			return builder.ToString();
		}

		public string GetAbstractWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
		{
			var builder = new StringBuilder();
			// The table's name is also added to the root's NonDeletableTables on every call.
			var webForm = GetControlNameFromId("UserRegion");
			XmlDocument doc = null;
			XmlNode node = null;

			((WebFormNode)FormDesignerPart.RootElement).NonDeletableTables.Add(webForm);
			builder.Append(WebLayoutHelper.BeginTable(webForm, Theme != null ? Theme.ToString() : string.Empty));

			doc = new XmlDocument();
			if (webFormPart.EditableContent != null)
			{
				doc.LoadXml(webFormPart.EditableContent);
				node = doc.SelectSingleNode(string.Format("//table[@controlName=\"{0}\"] | //table[@controlName=\"{0}\"]", webForm));
			}
			// No existing table with this controlName, so a single placeholder row is written.
			if (node == null)
			{
				builder.Append(WebLayoutHelper.BeginTableRow());
				builder.Append(WebLayoutHelper.BeginTableCell());
				builder.Append(WebLayoutHelper.TextBlock(GetControlNameFromId("AuxTextBlock"), null, "User Region PlaceHolder - Replace this textblock with the section's content"));
				builder.Append(WebLayoutHelper.EndTableCell());
				builder.Append(WebLayoutHelper.EndTableRow());
			}
			else
			{
				// Each embedded html element names a Form by formId; that Form's inner XML is
				// registered as a new HTML form section on the root, and formId is rewritten to
				// the returned id before the markup is copied.
				foreach (XmlNode nodeInHtml in node.SelectNodes(".//html"))
				{
					XmlNode html = doc.SelectSingleNode("//Form[@id=\""+nodeInHtml.Attributes["formId"].Value+"\"]");
					var formId = ((WebFormNode)FormDesignerPart.RootElement).AddHTMLFormSection(html.InnerXml);
					nodeInHtml.Attributes["formId"].Value = formId.ToString();
				}
				builder.Append(node.InnerXml);
			}
			builder.Append(WebLayoutHelper.EndTable());

			return builder.ToString();
		}

		public override int GetHelpPageId()
		{
			return 19931;
		}
	}
}
