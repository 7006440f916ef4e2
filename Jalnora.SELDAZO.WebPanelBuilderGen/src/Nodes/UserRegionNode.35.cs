/*
 * Builds the markup for a designer node that marks out a user-editable region of a web panel,
 * either as a section (GetWebForm) or as a layout table (GetAbstractWebForm). Both methods find
 * the content the user already edited inside the part's EditableContent XML and copy it back
 * inside their own wrapper. They find it by the node's InternalName or by its resolved control
 * name. The root WebFormNode is shared state: it picks the Theme default, keeps the table name as
 * non-deletable, and stores embedded HTML form sections under new keys.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml;
using System.Windows.Forms;
using System.Drawing;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Smart;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;

using Jalnora.SELDAZO.Common.Helpers;

using Jalnora.SELDAZO.ObjectDesigner.UI;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Entities;
using Artech.UIFramework.Common;
using Artech.Common.Util;
using System.ComponentModel;
using Jalnora.SELDAZO.Common.Properties;
using Artech.Common.Properties;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ids "UserRegion" and "AuxTextBlock" passed to GetControlNameFromId below match the names
	/// in these ControlDef attributes.
	/// </summary>
	[NodeDefinition("UserRegion", false, "LanviRa.Resources.Icons, UserRegion", typeof(LanviRa.Resources.Icons),
		InternalNameDescription = "Id", InternalNameVisible = false)]
	[ControlDef("AuxTextBlock", ControlType_Enum.CustomDefinition, ControlVisibilityType_Enum.Edit,
		"I_UserRegion_TextBlock_{InternalName}", true)]
	[ControlDef("UserRegion", ControlType_Enum.CustomDefinition, ControlVisibilityType_Enum.Edit,
		"I_UserRegion_{InternalName}", true)]
	public class UserRegionNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue
	{

		
		[BaseClassType(BaseClassTypesEnum.References_To_Customizations)]
		[NodePropertyDefinition]
		[Description("Class")]
		[Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("")]
		public ClassType Theme
		{
			get { return GetClassType(this, "Theme"); }
			set { SetPropertyValue("Theme", value); }
		}

		#region IWebFormGenerator Members

		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			if (propertyName == "Theme")
			{
				// With the Standard generator the default class is "Section"; with any other
				// generator it is "Section_UserRegionEdit".
				value = ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Standard) ? "Section" : "Section_UserRegionEdit";
			}
			// Only "Theme" gets a default; any other name returns false and leaves value null.
			return (value != null);
		}

		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			// A null Theme gives the section an empty class.
			sb.Append(WebFormHelper.BeginSection(this.InternalName, (this.Theme != null) ? this.Theme.ToString() : String.Empty));
			// With no editable content the section is emitted empty.
			if (webFormPart.EditableContent != null)
			{
				XmlDocument doc = new XmlDocument();
				doc.LoadXml(webFormPart.EditableContent);
				XmlNode section;
				// Matches a lowercase or uppercase div whose id equals InternalName, and takes
				// only the first match.
				section = doc.SelectSingleNode(String.Format("//div[@id=\"{0}\"] | //DIV[@id=\"{0}\"]", this.InternalName));

				if (section != null)
				{
					// Only the inner XML is copied, because BeginSection and EndSection already
					// supply the wrapper.
					sb.Append(section.InnerXml);
				}
			}
			sb.Append(WebFormHelper.EndSection());
			return sb.ToString();
		}

		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			string controlName;
			XmlDocument doc;

			controlName = this.GetControlNameFromId("UserRegion");
			(this.FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(controlName);
			sb.Append(WebLayoutHelper.BeginTable(controlName, (this.Theme != null) ? this.Theme.ToString() : String.Empty));

			doc = new XmlDocument();
			XmlNode section;
			doc.LoadXml(webFormPart.EditableContent);
			section = doc.SelectSingleNode(String.Format("//table[@controlName=\"{0}\"] | //table[@controlName=\"{0}\"]", controlName));
			if (section == null)
			{
				// With no earlier table for this control, a one-cell placeholder row holding a
				// text block is emitted.
				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell());
				sb.Append(WebLayoutHelper.TextBlock(this.GetControlNameFromId("AuxTextBlock"), null, "User Region PlaceHolder - Replace this textblock with the section's content"));
				sb.Append(WebLayoutHelper.EndTableCell());
				sb.Append(WebLayoutHelper.EndTableRow());
			}
			else
			{
				XmlNodeList nodeList;
				nodeList = section.SelectNodes(".//html");
				int key;
				foreach (XmlNode node in nodeList)
				{
					XmlNode htmlSection;
					// Each html element points through formId to a Form element elsewhere in the
					// document; that Form's content is stored on the root node.
					htmlSection = doc.SelectSingleNode("//Form[@id=\"" + node.Attributes["formId"].Value + "\"]");
					key = (this.FormDesignerPart.RootElement as WebFormNode).AddHTMLFormSection(htmlSection.InnerXml);
					// The formId is rewritten to the returned key, so the inner XML appended below
					// refers to the stored section.
					node.Attributes["formId"].Value = key.ToString();
				}

				sb.Append(section.InnerXml);
			}
			sb.Append(WebLayoutHelper.EndTable());
			return sb.ToString();
		}
		#endregion

		public override int GetHelpPageId()
		{
			return 19931;
		}

	}
}
