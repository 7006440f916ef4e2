/*
 * Builds the markup for a user region in a web panel from the form's editable XML. GetWebForm
 * wraps the content of the matching div in a section. GetAbstractWebForm reuses an existing
 * section with this node's control name, or moves an old table with that name into a new section,
 * or emits a placeholder text block. On the reuse and table paths, AddReferencedHTMLForms copies
 * the embedded html forms into the root WebFormNode and points them at the new copies.
 * GetDefaultValue picks the Theme default from the root form's generator.
 */
using System.Xml;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.Text;

using Artech.Architecture.Common.Services;
using Artech.Packages.UI;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.WinFormControls;
using Notifications = Jalnora.SELDAZO.Common.Notifications;

using LanviRa.Resources;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Interop;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Packages.Patterns.UI;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ControlDef ids UserRegion and AuxTextBlock are the ids that GetAbstractWebForm passes to
	/// GetControlNameFromId.
	/// </summary>
	[NodeDefinition("UserRegion", false, "LanviRa.Resources.Icons, UserRegion", typeof(Icons), InternalNameDescription = "Id", InternalNameVisible = false)]
	[ControlDef("UserRegion", ControlType_Enum.INTERNAL, ControlVisibilityType_Enum.VISIBLE_TO_THEMER, "I_UserRegion_{InternalName}", true)]
	[ControlDef("AuxTextBlock", ControlType_Enum.INTERNAL, ControlVisibilityType_Enum.VISIBLE_TO_THEMER, "I_UserRegion_TextBlock_{InternalName}", true)]
	public class UserRegionNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue
	{
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		[BaseClassType(BaseClassTypesEnum.THEME_CLASS)]
		[Category("Appearance")]
		[Description("Class")]
		public ClassType Theme { get { return GetClassType(this, "Theme"); } set { SetPropertyValue("Theme", value); } }
		
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value  = null;
			
			if (propertyName == "Theme")
			{
				// Bootstrap root forms get "Section" and every other generator gets
				// "Section_UserRegionEdit". The root element is cast with as, so it is expected to
				// be a WebFormNode.
				value = ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.BOOTSTRAP) ? "Section" : "Section_UserRegionEdit";
			}
			// Only Theme has a default; for any other name, value stays null and the method
			// returns false.
			return value != null;
		}
		
		public string GetWebForm(WebFormPart webFormPart)
		{
			System.Text.StringBuilder html = new StringBuilder();
			
			html.Append(WebFormHelper.BeginSection(this.InternalName, this.Theme != null ? this.Theme.ToString() : string.Empty));
			
			// With no editable content, the result is an empty section.
			if (webFormPart.EditableContent != null)
			{
				XmlDocument xmlDocument = new XmlDocument();
				xmlDocument.LoadXml(webFormPart.EditableContent);
				
				// Matches the div in either lower or upper case with id equal to InternalName.
				// Only the first match's InnerXml is used, so the div's children are copied but
				// not the div itself.
				XmlNode node = xmlDocument.SelectSingleNode(string.Format("//div[@id=\"{0}\"] | //DIV[@id=\"{0}\"]", this.InternalName));
				
				if (node != null)
				{
					html.Append(node.InnerXml);
				}
			}
			
			html.Append(WebFormHelper.EndSection());
			
			return html.ToString();
		}
		
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			System.Text.StringBuilder html = new StringBuilder();
			string controlName = this.GetControlNameFromId("UserRegion");
			(this.FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(controlName);
			XmlDocument webformXmlDocument = new XmlDocument();
			webformXmlDocument.LoadXml(webFormPart.EditableContent);
			XmlNode sectionNode = webformXmlDocument.SelectSingleNode("//section[@controlName=\"" + controlName + "\"]");
			XmlNode tableNode = null;
			
			if (sectionNode == null)
			{
				html.Append(WebLayoutHelper.BeginSection(controlName, this.Theme != null ? this.Theme.ToString() : string.Empty));
				
				tableNode = webformXmlDocument.SelectSingleNode("//table[@controlName=\"" + controlName + "\"]");
				
				if (tableNode != null)
				{
					// Renaming the old table frees the original name for the new section, so
					// "Region1" becomes "Region1migratedUserRegionControlName". The rename happens
					// before OuterXml is read, so the output carries the new name.
					tableNode.Attributes["controlName"].Value = controlName + "migratedUserRegionControlName";
					AddReferencedHTMLForms(webformXmlDocument, tableNode);
					
					html.Append(WebLayoutHelper.BeginSectionItem());
					
					html.Append(tableNode.OuterXml);
					
					html.Append(WebLayoutHelper.EndSectionItem());
				}
				else
				{
					html.Append(WebLayoutHelper.BeginSectionItem());
					
					html.Append(WebLayoutHelper.TextBlock(this.GetControlNameFromId("AuxTextBlock"), null, "User Region placeholder - Replace this textblock with the section's content"));
					
					html.Append(WebLayoutHelper.EndSectionItem());
				}
				
				html.Append(WebLayoutHelper.EndSection());
			}
			else
			{
				// An existing section is returned as it is, without being wrapped again, once its
				// forms have been remapped.
				AddReferencedHTMLForms(webformXmlDocument, sectionNode);
				return sectionNode.OuterXml;
			}
			return html.ToString();
		}
		
		private void AddReferencedHTMLForms(XmlDocument xmlDocument, XmlNode node)
		{
			// Each html descendant's formId names a Form element anywhere in the same document.
			// That form's inner XML is added to the root as a new section, and formId is replaced
			// with the returned id.
			foreach (XmlNode htmlNode in node.SelectNodes(".//html"))
			{
				XmlNode copyFormNode = xmlDocument.SelectSingleNode("//Form[@id=\"" + htmlNode.Attributes["formId"].Value + "\"]");
				int id = (this.FormDesignerPart.RootElement as WebFormNode).AddHTMLFormSection(copyFormNode.InnerXml);
				htmlNode.Attributes["formId"].Value = id.ToString();
			}
		}
		
		public override int GetHelpPageId()
		{
			// Fixed help page number for this node type.
			return 19931;
		}
	}
}
