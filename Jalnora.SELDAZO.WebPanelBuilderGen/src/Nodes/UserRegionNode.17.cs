/*
 * Defines a user region node for the web form designer and builds two kinds of output from a web
 * form part's editable XML. GetWebForm produces an HTML section and GetAbstractWebForm produces an
 * abstract layout section. Both wrap whatever matching content they find between begin and end
 * section markup, using the Theme class name. The default for Theme depends on the root web form
 * node's generator setting. GetAbstractWebForm also registers its control name with the root node.
 * Through AddReferencedHTMLForms it copies referenced Form elements into the root node and
 * rewrites the formId references to match.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Security.Permissions;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Genexus.Common.Parts;
using System.Xml;
using Artech.Common.Properties;
using Artech.Common.Helpers;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("UserRegion"
		, false
		, "LanviRa.Resources.Icons, UserRegion"
		, typeof(Icons)
		, InternalNameDescription = "Id"
		, InternalNameVisible = false)]
	[ControlDef("AuxTextBlock", ControlType_Enum.Control, ControlVisibilityType_Enum.Always, "I_UserRegion_TextBlock_{InternalName}", true)]
	[ControlDef("UserRegion", ControlType_Enum.Control, ControlVisibilityType_Enum.Always, "I_UserRegion_{InternalName}", true)]
	public class UserRegionNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue
	{
		[Description("Class")]
		[NodePropertyDefinition]
		[BaseClassType(BaseClassTypesEnum.VisualElementsSection)]
		[Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("")]
		public ClassType Theme
		{
			[global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return (ClassType)GetClassType(this, "Theme"); }
			[global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set { SetPropertyValue("Theme", value); }
		}

		[global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// The method returns true only when a value was produced, which happens only for
			// "Theme"; any other property name leaves value null and returns false.
			value = null;

			if (propertyName == "Theme")
			{
				// The Layout3 generator gets "Section"; every other generator value gets
				// "Section_UserRegionEdit".
				value = (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Layout3 ? "Section" : "Section_UserRegionEdit";
			}

			return value != null;
		}

		[global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder webForm = new StringBuilder();
			// A null Theme yields an empty class string rather than failing.
			webForm.Append(WebFormHelper.BeginSection(InternalName, (Theme != null ? Theme.ToString() : String.Empty)));

			// With no editable content, the result is just the begin and end section markup with
			// nothing between.
			if (webFormPart.EditableContent != null)
			{
				XmlDocument tempDoc = new XmlDocument();
				tempDoc.LoadXml(webFormPart.EditableContent);

				// XPath is case-sensitive, so both div and DIV element names are tried; only the
				// first match is used, and its wrapper element is dropped by copying InnerXml.
				XmlNode div = tempDoc.SelectSingleNode(String.Format("//div[@id=\"{0}\"] | //DIV[@id=\"{0}\"]", InternalName));
				if (div != null)
				{
					webForm.Append(div.InnerXml);
				}
			}

			webForm.Append(WebFormHelper.EndSection());
			return webForm.ToString();
		}

		[global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder webLayout = new StringBuilder();

			// The control name is registered as non-deletable before any branch, so it is recorded
			// whether the method returns early or not.
			String controlName = (string)GetControlNameFromId("UserRegion");
			(FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(controlName);
			
			XmlDocument doc = new XmlDocument();
			// When there is no content, doc stays empty, both lookups below return null, and the
			// placeholder text block is emitted.
			if (webFormPart.EditableContent != null)
			{
				doc.LoadXml(webFormPart.EditableContent);
			}

			// A section already carrying this control name is returned as it stands, after its
			// form references are rewritten, so it is not wrapped a second time.
			XmlNode section = doc.SelectSingleNode("//section[@controlName=\"" + controlName + "\"]");
			if (section != null)
			{
				AddReferencedHTMLForms(doc, section);
				return section.OuterXml;
			}

			webLayout.Append(WebLayoutHelper.BeginSection(controlName, (Theme != null ? Theme.ToString() : String.Empty)));

			XmlNode table = doc.SelectSingleNode("//table[@controlName=\"" + controlName + "\"]");
			if (table == null)
			{
				webLayout.Append(WebLayoutHelper.BeginSectionItem());
				webLayout.Append(WebLayoutHelper.TextBlock(GetControlNameFromId("AuxTextBlock"), null, "User Region placeholder - Replace this textblock with the section's content"));
				webLayout.Append(WebLayoutHelper.EndSectionItem());
			}
			else
			{
				// The table is renamed so its name differs from the new section's; for example,
				// "UR1" becomes "UR1migratedUserRegionControlName".
				table.Attributes["controlName"].Value = controlName + "migratedUserRegionControlName";
				AddReferencedHTMLForms(doc, table);

				webLayout.Append(WebLayoutHelper.BeginSectionItem());
				webLayout.Append(table.OuterXml);
				webLayout.Append(WebLayoutHelper.EndSectionItem());
			}

			webLayout.Append(WebLayoutHelper.EndSection());
			return webLayout.ToString();
		}

		[global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AddReferencedHTMLForms(XmlDocument xmlDocument, XmlNode node)
		{
			// For each html element under node, the Form whose id equals its formId is looked up
			// anywhere in the document. That Form's inner XML is handed to the root node, and
			// formId is replaced with the number the root returns.
			foreach (XmlNode html in node.SelectNodes(".//html"))
			{
				XmlNode form = xmlDocument.SelectSingleNode("//Form[@id=\"" + html.Attributes["formId"].Value + "\"]");
				int num = (FormDesignerPart.RootElement as WebFormNode).AddHTMLFormSection(form.InnerXml);
				html.Attributes["formId"].Value = num.ToString();
			}
		}

		[global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override int GetHelpPageId()
		{
			return 19931;
		}
	}
}
