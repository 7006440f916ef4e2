/*
 * Turns a Tabs designer node and its child tab nodes into web-form markup in three shapes.
 * GetWebForm chooses a shape by the Render property. Default emits a strip of header sections,
 * then a container holding each child's own web form, then a text block carrying a hideTabs
 * script. gxui emits one TabPanel element whose titles, bodies and design-time tab list all come
 * from the TabNode children. GetAbstractWebForm ignores Render and wraps each child's abstract
 * form in a tab page styled by Class, while IsVisibleProperty shows Render or Class depending on
 * the root form's generator.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Entities;
using Artech.Architecture.Common.Objects;
using Artech.Core;
using Artech.Common.Helpers;
using Artech.Common.Helpers.UI;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Packaging;
using Artech.Common.Properties;
using Artech.Common.Exceptions;
using Artech.Common.Helpers.Errors;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Objects;
using Artech.Udm.Framework;
using Artech.Udm.Framework.ComponentModel;
using Artech.Udm.Framework.References;
using GXplorer;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.UI.Framework.ContextualMenus;
using Artech.Architecture.UI.Framework.UIModelProvider;
using Artech.Architecture.UI.Framework.UIModelProvider.Sorting;
using Artech.Architecture.UI.Framework.UIModelProvider.Filtering;
using LanviRa.Utils;
using LanviRa.Forms;

using OD = Jalnora.SELDAZO.ObjectDesigner;
using OD_UDM = Jalnora.SELDAZO.ObjectDesigner.UDM;
using OD_Types = Jalnora.SELDAZO.ObjectDesigner.Types;
using OD_Options = Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using OD_Generator = Jalnora.SELDAZO.ObjectDesigner.Generator;
using OD_Interop = Jalnora.SELDAZO.ObjectDesigner.Interop;
using OD_Helpers = Jalnora.SELDAZO.ObjectDesigner.Helpers;
using LanviRa.Utils.Types;
using K2B_Helpers = Jalnora.SELDAZO.Common.Helpers;
using System.IO;
using Artech.Common.UIModel;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Common.Diagnostics.Logging;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [OD_Generator.ControlDef("TabsControl", (OD_Generator.ControlType_Enum)1, (OD_Generator.ControlVisibilityType_Enum)2, "{InternalName}_TabsControl", true)]
    [OD_Generator.ControlDef("TabsTextBlock", (OD_Generator.ControlType_Enum)1, (OD_Generator.ControlVisibilityType_Enum)2, "{InternalName}_TabsTextBlock", true)]
    [OD_Interop.NodeDefinition("Tabs", false, "LanviRa.Resources.Icons, Tabs", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName")]
    public partial class TabsNode : OD_UDM.BaseDesignerNode, OD_Interop.IWebFormGenerator, OD_Interop.IAbstractWebFormGenerator, OD_Interop.INodeIsVisibleProperty
    {

        #region 'Properties'

		/// <summary>
		/// Class is read through GetClassType and cast to ClassType. It defaults to "Tab" and is
		/// limited to TabBase classes. GetAbstractWebForm uses its text as the class of the whole
		/// tab control.
		/// </summary>
		[OD_Interop.NodePropertyDefinition]
		[global::System.ComponentModel.DefaultValue("Tab")]
        [OD_Options.BaseClassType(OD_Options.BaseClassTypesEnum.TabBase)]
		[OD_Interop.BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Appearance")]
		public OD_Types.ClassType Class
		{
			get	{ return (OD_Types.ClassType)GetClassType(this, "Class"); }
			set { SetPropertyValue("Class", value); }
		}


		/// <summary>
		/// Render selects the branch in GetWebForm. A value other than Default or gxui matches no
		/// case in the switch, so the method returns an empty string.
		/// </summary>
		[OD_Interop.NodePropertyDefinition]
		[global::System.ComponentModel.DefaultValue("Default")]
		[OD_Interop.BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Appearance")]
		public RenderEnum Render
		{
			get	{ return (RenderEnum)GetPropertyValue<TabsNode.RenderEnum>("Render"); }
			set { SetPropertyValue("Render", value); }
		}

        #endregion

        #region 'Implementation of IWebFormGenerator'

        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();

            switch (Render)
            {

                case RenderEnum.Default:

                    sb.AppendFormat(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(GetControlNameFromId("TabsControl"), "tabs_control"));

                    // Only the first header gets the "selected" section class; every later header
                    // gets "tab_desc".
                    bool fitstTab = true;

                    // The foreach casts each child to TabNode, so every child must be one. Each
                    // header is a text block of the tab's description inside its own section,
                    // which is closed right after.
                    foreach (TabNode child in Children)
                    {
                        if (fitstTab)
                            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection("selected"));
                        else
                            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection("tab_desc"));
                        fitstTab = false;

                        sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(string.Empty, "", child.Description));
                        sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
                    }

                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection("tabs_container"));
                    // This second pass walks the same children in the same order, so body n lines
                    // up with header n. Each child's form is wrapped in an unnamed section inside
                    // tabs_container.
                    foreach (OD_Interop.IWebFormGenerator child in Children)
                    {
                        sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
                        sb.Append(child.GetWebForm(webFormPart));
                        sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
                    }
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());

                    // This closes the outer TabsControl section opened before the header loop; the
                    // EndSection just above closes tabs_container.
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());

                    Dictionary<string, object> param = new Dictionary<string, object>();
                    param.Add("GxFormat", 2);

                    // The script text block comes after all tab sections are closed. AppendFormat
                    // fills any {0} and {1} placeholders in the returned markup with the node's
                    // internal name and the owning object's name.
                    sb.AppendFormat(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(GetControlNameFromId("TabsTextBlock"), "", "<script type=\"text/javascript\">hideTabs();</script>", param),
                        InternalName, FormDesignerPart.KBObject.Name);

                    break;

                case RenderEnum.gxui:

                    StringBuilder sbTitles = new StringBuilder();
                    StringBuilder sbTab = new StringBuilder();

                    // Titles and bodies are built side by side, one container each per TabNode.
                    // For a tab named General the title container id is TitleGeneral and the body
                    // container id is General.
                    foreach (TabNode tab in GetChildrenByType<TabNode>())
                    {
                        sbTitles.AppendFormat("<container containerId=\"Title{0}\">{1}</container>", tab.InternalName, tab.Description);
                        sbTab.AppendFormat("<container containerId=\"{0}\">{1}</container>", tab.InternalName, tab.GetWebForm(webFormPart));
                    }

                    // The placeholders are filled as follows: {0} is the design-time tab list, {1}
                    // all title containers, {2} all body containers and {3} the control name.
                    // Doubled quotes in the verbatim string come out as single quotes.
                    sb.AppendFormat(@"<gxgxui.TabPanel AutoWidth=""True"" AutoHeight=""True"" DesignTimeTabs=""{0}"" Layout=""Default"" AddToParentGxUIControl=""false"" ControlName=""{3}"">{1}{2}</gxgxui.TabPanel>",
                        getDesignTimeTabsValue(), sbTitles.ToString(), sbTab.ToString(), GetControlNameFromId("TabsControl"));

                    break;

            }

            return sb.ToString();

        }

        #endregion
 
 
        #region 'Implementation of IAbstractWebFormGenerator'

        public string GetAbstractWebForm(WebFormPart webFormPart)
        {

            StringBuilder sb = new StringBuilder();

            {
                // The BeginTab call receives the control name and the ToString text of Class.
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTab(GetControlNameFromId("TabsControl"), ((OD_Types.ClassType)Class).ToString()));

                // Each child must be a TabNode. It becomes a tab page named from its own
                // TabControl id and titled with its description, with its abstract form inside.
                foreach (TabNode tab in Children)
                {
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTabPage(tab.GetControlNameFromId("TabControl"), tab.Description));
                    sb.Append(tab.GetAbstractWebForm(webFormPart));
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTabPage());
                }

                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTab());

            }

            return sb.ToString();

        }
        #endregion


        /// <summary>
        /// Builds a JSON-style array with quotes written as &amp;quot; so it can sit inside the
        /// DesignTimeTabs attribute, and only the first tab is marked selected. For tabs A and B
        /// the result is
        /// [{&amp;quot;id&amp;quot;:&amp;quot;A&amp;quot;,&amp;quot;selected&amp;quot;:&amp;quot;true&amp;quot;},{&amp;quot;id&amp;quot;:&amp;quot;B&amp;quot;,&amp;quot;selected&amp;quot;:&amp;quot;false&amp;quot;}].
        /// With no TabNode children it is [].
        /// </summary>
        private string getDesignTimeTabsValue()
        {

            StringBuilder sb = new StringBuilder();
            bool first = true;

            {

                sb.Append("[");

                foreach (TabNode tab in GetChildrenByType<TabNode>())
                {
                    // A comma goes before every entry but the first, so no trailing comma is left.
                    if (!first)
                        sb.Append(",");

                    string selected = "false";
                    if (first)
                        selected = "true";

                    // The doubled braces are format escapes that produce a literal { and }.
                    sb.AppendFormat("{{&quot;id&quot;:&quot;{0}&quot;,&quot;selected&quot;:&quot;{1}&quot;}}",
                        tab.InternalName, selected);

                    first = false;

                }

                sb.Append("]");

            }

            return sb.ToString();

        }

        public override int GetHelpPageId()
        {
            return 19924;
        }

        #region INodeIsVisibleProperty Members

        /// <summary>
        /// Render is shown only when the root form's generator is not ConstantBased, and Class only
        /// when it is, so exactly one of the two appears. Any other property name throws
        /// WebPanelDesignerException with that name and the node path.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
        {
            if (propertyName == "Render")
                return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != OD_Interop.WebFormGenerators_Enum.ConstantBased;
            if (propertyName == "Class")
                return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == OD_Interop.WebFormGenerators_Enum.ConstantBased;
            else
                throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented,
                    propertyName, this.Path));
        }

        #endregion
    }
}
