/*
 * Renders a user region as markup, either as a classic web form section or as an abstract layout
 * section. GetWebForm wraps the inner XML of the div whose id equals InternalName in begin and end
 * section markup. GetAbstractWebForm marks the region's table name as non-deletable on the root
 * WebFormNode. It then reuses a section with that controlName, or else builds a section around a
 * matching table or a placeholder text block. Both abstract paths pass through
 * AddReferencedHTMLForms, which copies embedded forms into the root node and renumbers their
 * formId. The default for Theme depends on which generator the root node uses.
 */
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Parts.WebForm;
using System;
using System.Linq;
using System.Text;
using System.ComponentModel;
using System.Xml;
using System.Runtime.CompilerServices;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("UserRegion", false, "LanviRa.Resources.Icons, UserRegion", typeof(LanviRa.Resources.Icons), InternalNameDescription = "Id", InternalNameVisible = false)]
	[ControlDef("AuxTextBlock", ControlType_Enum.WinEdit, ControlVisibilityType_Enum.Read, "I_UserRegion_TextBlock_{InternalName}", true)]
	[ControlDef("UserRegion", ControlType_Enum.WinEdit, ControlVisibilityType_Enum.Read, "I_UserRegion_{InternalName}", true)]
	public class UserRegionNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue
	{
		[NodePropertyDefinition]
		[BaseClassType(BaseClassTypesEnum.UserControl)]
		[Category("Appearance")]
		[Description("Class")]
		[BaseDesignerNodeDefaultValueResolver("")]
		public ClassType Theme
		{
			get { return (ClassType)GetClassType(this, "Theme"); }
			set { SetPropertyValue("Theme", value); }
		}

		/// <summary>
		/// Only "Theme" gets a default: "Section" when the root uses the WebForm generator,
		/// otherwise "Section_UserRegionEdit". For any other property, value stays null and the
		/// method returns false.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			if (propertyName == "Theme")
				value = (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.WebForm ? "Section" : "Section_UserRegionEdit";
			return value != null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder newFormFragment = new StringBuilder();

			newFormFragment.Append(WebFormHelper.BeginSection(this.InternalName, this.Theme != null ? this.Theme.ToString() : string.Empty));
			// With no editable content, the result is just an empty section with begin and end
			// markup.
			if (webFormPart.EditableContent != null)
			{
				XmlDocument xmlDocument = new XmlDocument();
				xmlDocument.LoadXml(webFormPart.EditableContent);
				// The XPath names both "div" and "DIV" because XML matching is case-sensitive. If
				// neither matches, the section stays empty.
				XmlNode root = xmlDocument.SelectSingleNode(String.Format("//div[@id=\"{0}\"] | //DIV[@id=\"{0}\"]", this.InternalName));
				if (root != null)
				{
					newFormFragment.Append(root.InnerXml);
				}
			}
			newFormFragment.Append(WebFormHelper.EndSection());

			return newFormFragment.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder newFormFragment = new StringBuilder();
			// The table name comes from the UserRegion ControlDef. It is added to the root's
			// NonDeletableTables before the content is parsed.
			string tableName = (string)GetControlNameFromId("UserRegion");
			(FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(tableName);
			XmlDocument xmlDocument = new XmlDocument();
			XmlNode table, section = null;
			xmlDocument.LoadXml(webFormPart.EditableContent);
			section = (XmlNode)xmlDocument.SelectSingleNode("//section[@controlName=\"" + tableName + "\"]");
			// A section with this controlName is returned unchanged apart from its renumbered html
			// forms, so it gets no extra wrapping.
			if (section != null)
			{
				AddReferencedHTMLForms(xmlDocument, section);
				return section.OuterXml;
			}
			newFormFragment.Append(WebLayoutHelper.BeginSection(tableName, this.Theme != null ? this.Theme.ToString() : string.Empty));
			table = (XmlNode)xmlDocument.SelectSingleNode("//table[@controlName=\"" + tableName + "\"]");
			if (table != null)
			{
				// The control in the generator of UserRegion change to div but the migrator for the control name continues looking for a section
				table.Attributes["controlName"].Value = tableName + "migratedUserRegionControlName";
				// Renumbering happens before OuterXml is read, so the copied table carries the new
				// formId values.
				AddReferencedHTMLForms(xmlDocument, table);
				newFormFragment.Append(WebLayoutHelper.BeginSectionItem());
				newFormFragment.Append(table.OuterXml);
				newFormFragment.Append(WebLayoutHelper.EndSectionItem());
			}
			else
			{
				// When no table matches, the section holds a text block named after the
				// AuxTextBlock control, telling the user to replace it.
				newFormFragment.Append(WebLayoutHelper.BeginSectionItem());
				newFormFragment.Append(WebLayoutHelper.TextBlock((string)GetControlNameFromId("AuxTextBlock"), null, "User Region placeholder - Replace this textblock with the section's content"));
				newFormFragment.Append(WebLayoutHelper.EndSectionItem());
			}
			newFormFragment.Append(WebLayoutHelper.EndSection());

			return newFormFragment.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AddReferencedHTMLForms(XmlDocument xmlDocument, XmlNode node)
		{
			// For each html element under the node, the inner XML of the Form whose id equals its
			// formId is added to the root as a new section. The formId is then set to the returned
			// id; for example, "3" becomes "7" if the root returns 7.
			foreach (XmlNode section in node.SelectNodes(".//html"))
			{
				int newHTMLFormId;
				XmlNode form = (XmlNode)xmlDocument.SelectSingleNode("//Form[@id=\"" + section.Attributes["formId"].Value + "\"]");
				newHTMLFormId = (FormDesignerPart.RootElement as WebFormNode).AddHTMLFormSection(form.InnerXml);
				section.Attributes["formId"].Value = newHTMLFormId.ToString();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int GetHelpPageId()
		{
			// Fixed help page id for this node type.
			return 19931;
		}
	}
}
