/*
 * Builds the web form markup for a user region node, a section whose content is edited by hand.
 * GetWebForm wraps the inner markup of the matching div from the editable content in a section.
 * GetAbstractWebForm builds the layout form in one of three ways: it reuses an existing section,
 * migrates a legacy table or GxMultiForm div, or falls back to a placeholder text block. Both
 * methods read FormDesignerPart.RootElement as a WebFormNode. HTML forms are copied into that root
 * through AddHTMLFormSection, and the ids it returns are written back into the markup.
 */
using System.Text;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Util;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.Genexus.Common.Helpers;
using LanviRa.DesignerServices;
using LanviRa.Resources;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using Jalnora.Common.Diagnostics;
using Jalnora.Architecture.UI.Framework.Helpers;
using Jalnora.Core.UI;
using Jalnora.Genexus.Common.Collections;
using LanviRa.DebugServices;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Attributes;
using Jalnora.Genexus.Common;
using Jalnora.Udm.Framework;
using Jalnora.SELDAZO.WebPanelBuilderGen.Utils;
using System.Linq;
using Jalnora.Common.Variables;
using Jalnora.SELDAZO.ObjectDesigner.Converters;
using System.ComponentModel.Design;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Validation;
using Jalnora.Common.Serializer;
using Jalnora.SELDAZO.ObjectDesigner.System.BuiltIn;
using Jalnora.SELDAZO.ObjectDesigner.Gen.Migration;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.DynamicBlocks;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner.Attributes;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common;
using LanviRa.Utils;
using LanviRa.Utils.UI;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The two design-time placeholder controls declared here use the same ids that
	/// GetAbstractWebForm later passes to GetControlNameFromId.
	/// </summary>
	[NodeDefinition("UserRegion", false, "LanviRa.Resources.Icons, UserRegion", typeof(Icons), InternalNameDescription = "Id", InternalNameVisible = false)]
	[ControlDef("AuxTextBlock", ControlType_Enum.WebfacetHtmlPlaceHolder, visibilityRule: ControlVisibilityType_Enum.DesignTime, templates: "I_UserRegion_TextBlock_{InternalName}")]
	[ControlDef("UserRegion", ControlType_Enum.WebfacetHtmlPlaceHolder, visibilityRule: ControlVisibilityType_Enum.DesignTime, templates: "I_UserRegion_{InternalName}")]
	public class UserRegionNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue
	{
		/// <summary>
		/// The value is stored under the "Theme" key and may be null; both form builders then pass
		/// an empty string as the section class.
		/// </summary>
		[Description("Class")]
		[BaseDesignerNodeDefaultValueResolver("")]
		[ Category("Appearance")]
		[NodePropertyDefinition]
		[BaseClassType(BaseClassTypesEnum.SELDAZOControl)]
		public Jalnora.SELDAZO.ObjectDesigner.Types.ClassType Theme
		{
			get { return GetClassType(this, "Theme"); }
			set { SetPropertyValue("Theme", value); }
		}

		/// <summary>
		/// Only "Theme" gets a default: "Section" when the root web form uses the deprecated
		/// generator, otherwise "Section_UserRegionEdit". Every other property returns false with
		/// value null.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			if (propertyName == "Theme")
			{
				value = ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Deprecated) ? "Section" : "Section_UserRegionEdit";
			}

			return value != null;
		}

		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb;
			XmlNode sectionTable = null;

			sb = new StringBuilder();
			sb.Append(WebFormHelper.BeginSection(InternalName, (Theme != null) ? Theme.ToString() : string.Empty));
			// With no editable content, the section is emitted empty.
			if (webFormPart.EditableContent != null)
			{
				XmlDocument xmlDocument = new XmlDocument();
				xmlDocument.LoadXml(webFormPart.EditableContent);
				// Matches a lower- or upper-case div whose id equals InternalName, for example
				// <DIV id="Region1"> for "Region1". Only the first match is used, and only its
				// inner markup goes into the section.
				sectionTable = xmlDocument.SelectSingleNode(string.Format("//div[@id=\"{0}\"] | //DIV[@id=\"{0}\"]", InternalName));
				if (sectionTable != null)
				{
					sb.Append(sectionTable.InnerXml);
				}
			}
			sb.Append(WebFormHelper.EndSection());
			return sb.ToString();
		}

		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			// The control name is registered as non-deletable on every call, including when an
			// existing section is returned early.
			string controlName = GetControlNameFromId("UserRegion");
			(FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(controlName);
			bool isMigrated = false;
			XmlDocument xmlDocument = new XmlDocument();
			xmlDocument.LoadXml(webFormPart.EditableContent);
			// Content that already holds this control's section is returned unchanged, apart from
			// re-registering its html forms, so repeated calls never wrap it twice.
			XmlNode section = xmlDocument.SelectSingleNode("//section[@controlName=\"" + controlName + "\"]");
			if (section != null)
			{
				AddReferencedHTMLForms(xmlDocument, section);
				return section.OuterXml;
			}

			StringBuilder sb = new StringBuilder();
			sb.Append(WebLayoutHelper.BeginSection(controlName, (Theme != null) ? Theme.ToString() : string.Empty));
			// A table carrying this control name is the legacy form of the region and is migrated
			// into the new section.
			XmlNode table = xmlDocument.SelectSingleNode("//table[@controlName=\"" + controlName + "\"]");
			if (table != null)  // Migración
			{
				isMigrated = true;
				// The table is renamed by appending a suffix, so "R" becomes
				// "RmigratedUserRegionControlName" and no longer clashes with the section that now
				// uses "R".
				table.Attributes["controlName"].Value = controlName + "migratedUserRegionControlName"; // Para que no rompa el control que ahora se llama igual
				//Se agrega la referencia al Html
				AddReferencedHTMLForms(xmlDocument, table);
				sb.Append(WebLayoutHelper.BeginSectionItem());
				sb.Append(table.OuterXml);
				sb.Append(WebLayoutHelper.EndSectionItem());
			}
			else if (xmlDocument.DocumentElement.Name == "GxMultiForm")
			{
				// An empty div counts as no content and leads to the placeholder below.
				XmlNode sectionTable = xmlDocument.SelectSingleNode(string.Format("//div[@id=\"{0}\"] | //DIV[@id=\"{0}\"]", InternalName));
				if (sectionTable != null && !string.IsNullOrEmpty(sectionTable.InnerXml))
				{
					isMigrated = true;
					// The div markup becomes a new HTML form on the root node, and an html item
					// named after the control with "_html" appended refers to it by the returned
					// id.
					int formId = (FormDesignerPart.RootElement as WebFormNode).AddHTMLFormSection(sectionTable.InnerXml);
					sb.Append(WebLayoutHelper.BeginSectionItem());
					sb.Append(WebLayoutHelper.Html(GetControlNameFromId("UserRegion") + "_html", formId));
					sb.Append(WebLayoutHelper.EndSectionItem());
				}
			}

			// Reached when no legacy table and no non-empty div were found, so the region gets a
			// placeholder text block.
			if (isMigrated == false)
			{
				sb.Append(WebLayoutHelper.BeginSectionItem());
				sb.Append(WebLayoutHelper.TextBlock(GetControlNameFromId("AuxTextBlock"), null, "User Region placeholder - Replace this textblock with the section's content"));
				sb.Append(WebLayoutHelper.EndSectionItem());
			}
			sb.Append(WebLayoutHelper.EndSection());
			return sb.ToString();
		}

		/// <summary>
		/// For each html element under node, finds the Form in the same document whose id equals
		/// its formId and copies that form's inner markup into the root node. It then overwrites
		/// formId with the new id, changing node in place, so callers must read OuterXml only after
		/// this runs.
		/// </summary>
		private void AddReferencedHTMLForms(XmlDocument xmlDocument, XmlNode node)
		{
			foreach (XmlNode formNode in node.SelectNodes(".//html"))
			{
				var html = xmlDocument.SelectSingleNode($"//Form[@id=\"{formNode.Attributes["formId"].Value}\"]");
				int idForm = (FormDesignerPart.RootElement as WebFormNode).AddHTMLFormSection(html.InnerXml);
				formNode.Attributes["formId"].Value = idForm.ToString();
			}
		}

		/// <summary>
		/// Fixed help page id for this node type.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 19931;
		}


	}
}
