/*
 * Defines a designer node for a user-editable region of a web panel and renders it into two
 * layouts. GetWebForm wraps the region's existing HTML div, found by InternalName in the part's
 * editable content, in a themed section. GetAbstractWebForm reuses an existing section for the
 * region, or converts an older table into a new section, or emits a placeholder text block. In the
 * first two cases, any embedded HTML forms are registered again with the root web form node and
 * renumbered.
 */
using System.Xml;
using System.Text;
using System.ComponentModel;

using Jalnora.Udm.Framework;
using Jalnora.Common.Framework.Storage;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.ToolWindow.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common;
using Jalnora.Common.Classes;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.Interop;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The two label controls declared below get names built from InternalName, and
	/// GetControlNameFromId looks them up by these ids.
	/// </summary>
	[NodeDefinitionAttribute("UserRegion", false, "LanviRa.Resources.Icons, UserRegion", typeof(LanviRa.Resources.Icons), InternalNameDescription = "Id", InternalNameVisible = false)]
	[ControlDefAttribute("AuxTextBlock", ControlType_Enum.Label, ControlVisibilityType_Enum.Read, "I_UserRegion_TextBlock_{InternalName}", true)]
	[ControlDefAttribute("UserRegion", ControlType_Enum.Label, ControlVisibilityType_Enum.Read, "I_UserRegion_{InternalName}", true)]
	public class UserRegionNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue
	{
		#region Properties

		[Description("Class")]
		[NodePropertyDefinition]
		[BaseClassType(BaseClassTypesEnum.UserRegion)]
		[Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("")]
		public ClassType Theme
		{
			get { return GetClassType(this, "Theme"); }
			set { SetPropertyValue("Theme", value); }
		}
		#endregion

		#region INodeGetDefaultValue
		/// <summary>
		/// Gets the default Value of the property
		/// </summary>
		/// <param name="propertyName">Property Name</param>
		/// <param name="properties">Property Container</param>
		/// <param name="value">Default Value for the property</param>
		/// <returns>Returns true if the default value has a value other than empty.</returns>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			if ( propertyName == "Theme")
			{
				// Theme defaults to "Section" when the root web form uses the Aurora generator,
				// otherwise to "Section_UserRegionEdit".
				value = ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Aurora ? "Section": "Section_UserRegionEdit");
			}

			// Only Theme has a default, so every other property name yields false with a null
			// value.
			return (value != null);
		}
		#endregion

		#region IWebFormGenerator Members
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder r_layout = new StringBuilder();

			r_layout.Append(WebFormHelper.BeginSection(this.InternalName, Theme != null ? Theme.ToString() : string.Empty));
			if (webFormPart.EditableContent != null)
			{
				XmlDocument doc = new XmlDocument();
				doc.LoadXml(webFormPart.EditableContent);
				// The union matches the div with either tag casing. Only the first match is used,
				// and if there is none the section is emitted empty.
				XmlNode div = doc.SelectSingleNode(string.Format("//div[@id=\"{0}\"] | //DIV[@id=\"{0}\"]", this.InternalName));

				if (div != null)
				{
					r_layout.Append(div.InnerXml);
				}
			}
			r_layout.Append(WebFormHelper.EndSection());
			return r_layout.ToString();
		}

		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder r_layout = new StringBuilder();

			string userRegion = (string)this.GetControlNameFromId("UserRegion");
			(this.FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(userRegion);
			XmlDocument doc = new XmlDocument();
			// With no editable content the document stays empty, so both lookups below fail and
			// the placeholder branch runs.
			if (webFormPart.EditableContent != null)
				doc.LoadXml(webFormPart.EditableContent);

			XmlNode node = doc.SelectSingleNode("//section[@controlName=\"" + userRegion + "\"]");
			if(node != null)
			{
				AddReferencedHTMLForms(doc, node);
				// An existing section is returned as stored, so the current Theme is not applied
				// again. AddReferencedHTMLForms runs first because OuterXml must include the
				// renumbered formIds.
				return node.OuterXml;
			}

			r_layout.Append(WebLayoutHelper.BeginSection(userRegion, Theme != null ? Theme.ToString() : string.Empty));
			node = doc.SelectSingleNode("//table[@controlName=\"" + userRegion + "\"]");
			if (node != null)
			{
				XmlNode controlNameAttr = node.Attributes["controlName"];
				// The old table is renamed, for example "UR1" becomes
				// "UR1migratedUserRegionControlName", so its controlName no longer equals the name
				// of the new section that wraps it.
				controlNameAttr.Value = userRegion + "migratedUserRegionControlName";
				AddReferencedHTMLForms(doc, node);
				r_layout.Append(WebLayoutHelper.BeginSectionItem());
				r_layout.Append(node.OuterXml);
				r_layout.Append(WebLayoutHelper.EndSectionItem());
			}
			else
			{
				r_layout.Append(WebLayoutHelper.BeginSectionItem());
				r_layout.Append(WebLayoutHelper.TextBlock(this.GetControlNameFromId("AuxTextBlock"), null, "User Region placeholder - Replace this textblock with the section's content"));
				r_layout.Append(WebLayoutHelper.EndSectionItem());
			}

			r_layout.Append(WebLayoutHelper.EndSection());

			return r_layout.ToString();
		}

		private void AddReferencedHTMLForms(XmlDocument xmlDocument, XmlNode node)
		{
			foreach (XmlNode htmlFormNode in node.SelectNodes(".//html"))
			{
				// Each html element's formId is matched to a Form element anywhere in the
				// document. That form's inner XML is added to the root as a new section, and the
				// element is pointed at the returned id.
				XmlNode form = xmlDocument.SelectSingleNode("//Form[@id=\"" + htmlFormNode.Attributes["formId"].Value + "\"]");
				int newId = (this.FormDesignerPart.RootElement as WebFormNode).AddHTMLFormSection(form.InnerXml);
				htmlFormNode.Attributes["formId"].Value = newId.ToString();

			}
		}
		#endregion

		public override int GetHelpPageId()
		{
			return 19931;
		}

	}
}
