/*
 * A designer node that renders a region whose content the user edits, carrying that content over
 * each time the form is regenerated. GetWebForm wraps the matching div from the part's
 * EditableContent in a section. GetAbstractWebForm wraps the matching table in a layout table,
 * marks that table non-deletable on the root form and re-registers the HTML forms inside it; with
 * no match, it writes a placeholder text block instead. GetDefaultValue and GetAbstractWebForm
 * both expect FormDesignerPart.RootElement to be a WebFormNode.
 */
using System.CodeDom;
using System.ComponentModel;
using System.Text;
using System.Xml;
using Jalnora.Common.Framework.Events;
using Jalnora.Common.Framework.Properties;
using Jalnora.Common.Properties;
using Jalnora.Core.UI.Enums;
using Jalnora.Core.UI.Framework.MemberView;
using Jalnora.Core.UI.Persistent;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Controller;
using Jalnora.Genexus.Common.Layers;
using Jalnora.Genexus.Common.Nodes;
using Jalnora.Genexus.Common.Options;
using Jalnora.Genexus.Common.Options.Categories;
using Jalnora.Genexus.Common.Options.Nodes;
using Jalnora.Genexus.Common.Options.Options;
using Jalnora.Genexus.Common.Options.Types;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.WorkWithPlusLibrary;
using Jalnora.Genexus.Common.Types;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.References;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{/// <summary> Represents the node UserRegion.
    ///</summary>
	[NodeDefinition("UserRegion",false,"LanviRa.Resources.Icons, UserRegion",typeof(Icons),InternalNameDescription="Id",InternalNameVisible=false)]
	[ControlDef("AuxTextBlock",ControlType_Enum.TextBlock,ControlVisibilityType_Enum.Controls,"I_UserRegion_TextBlock_{InternalName}",true)]
	[ControlDef("UserRegion",ControlType_Enum.TextBlock,ControlVisibilityType_Enum.Controls,"I_UserRegion_{InternalName}",true)]
    public class UserRegionNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue
    {

		[BaseClassType(BaseClassTypesEnum.ThemeClass)]
		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("")]
		[Category("Appearance"), Description("Class")]
		public ClassType Theme
		{
			get
			{
				// Both render methods treat a null result here as an empty class name.
				return GetClassType(this, "Theme");
			}
			set
			{
				this.SetPropertyValue("Theme",value);
			}
		}



        /// <summary>
        /// Only "Theme" gets a default: "Section" when the root form uses the Theme generator,
        /// otherwise "Section_UserRegionEdit". Any other name leaves value null and returns false.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;
            if (propertyName == "Theme")
                value = (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Theme ? "Section" : "Section_UserRegionEdit";

            return value != null;
        }
		#region IWebFormGenerator Implementation

		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder str = new StringBuilder();

			// The section id is InternalName, the same id looked up below, so the regenerated
			// section lines up with the div saved in the editable content.
			str.Append(WebFormHelper.BeginSection(this.InternalName,(Theme == null ? string.Empty : Theme.ToString())));
			if (webFormPart.EditableContent != null)
			{
				XmlDocument xmlDocument = new XmlDocument();
				xmlDocument.LoadXml(webFormPart.EditableContent);
				// Both lowercase and uppercase div tags are matched because XPath is
				// case-sensitive. Only the first match is used, and its inner markup is copied
				// inside the new section.
				XmlNode xmlNode = xmlDocument.SelectSingleNode(string.Format("//div[@id=\"{0}\"] | //DIV[@id=\"{0}\"]",this.InternalName));
				if (xmlNode != null)
				{
					str.Append(xmlNode.InnerXml);
				}
			}
			str.Append(WebFormHelper.EndSection());
			return str.ToString();
		}

		#endregion

		#region IAbstractWebFormGenerator Implementation

		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder str = new StringBuilder();

			// The name follows the "UserRegion" ControlDef pattern I_UserRegion_{InternalName},
			// and it is added to the root form's NonDeletableTables on each call.
			string userRegionTable = (string)GetControlNameFromId("UserRegion");
			(this.FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(userRegionTable);

			str.Append(WebLayoutHelper.BeginTable(userRegionTable, (Theme == null ? string.Empty : Theme.ToString())));

			XmlDocument xmlDocument = new XmlDocument();
			// As in GetWebForm, EditableContent is loaded only when present; without it the
			// placeholder table is written.
			XmlNode node = null;
			if (webFormPart.EditableContent != null)
			{
				xmlDocument.LoadXml(webFormPart.EditableContent);
				// Selects the first table whose controlName equals the region's control name.
				node = xmlDocument.SelectSingleNode(string.Format("//table[@controlName=\"{0}\"] | //table[@controlName=\"{0}\"]",userRegionTable));
			}

			if (node != null)
			{
				// Each html element points to a Form element through formId. That form's markup is
				// registered on the root form, and formId is rewritten to the returned number, so
				// if AddHTMLFormSection returns 5 the attribute becomes "5".
				foreach (XmlNode xmlNode in node.SelectNodes(".//html"))
				{
					XmlNode formNode = xmlDocument.SelectSingleNode(string.Concat("//Form[@id=\"", xmlNode.Attributes["formId"].Value, "\"]"));
					int val = (this.FormDesignerPart.RootElement as WebFormNode).AddHTMLFormSection(formNode.InnerXml);
					xmlNode.Attributes["formId"].Value = val.ToString();
				}
				// This runs after the loop so the copied markup carries the rewritten formId
				// values.
				str.Append(node.InnerXml);
			}
			else
			{
				// The placeholder is one row and one cell holding a text block named from the
				// "AuxTextBlock" ControlDef.
				str.Append(WebLayoutHelper.BeginTableRow());
				str.Append(WebLayoutHelper.BeginTableCell());
				str.Append(WebLayoutHelper.TextBlock((string)GetControlNameFromId("AuxTextBlock"), null, "User Region PlaceHolder - Replace this textblock with the section's content"));
				str.Append(WebLayoutHelper.EndTableCell());
				str.Append(WebLayoutHelper.EndTableRow());
			}

			str.Append(WebLayoutHelper.EndTable());
			return str.ToString();
		}
		#endregion
		/// <summary>
		/// Returns a fixed help page id.
		/// </summary>
		public override int GetHelpPageId()
		{

			return 19931;
		}
	}
}
