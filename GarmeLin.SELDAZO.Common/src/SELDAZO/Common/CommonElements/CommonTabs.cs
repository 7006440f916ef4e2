/*
 * Renders a set of tabs in one of two HTML styles or as abstract-layout tab pages, and gathers
 * positioned items and line separators from all tabs. GetBaseTabs is enumerated several times per
 * rendering, and indexes assigned in separate loops must line up. So it has to return the tabs in
 * the same order each time.
 */
using Artech.Common.Collections;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers;
using GarmeLin.SELDAZO.Common.Helpers.Form;
using GarmeLin.SELDAZO.Common.Item;
using System.Collections.Generic;
using System.Text;
using GarmeLin.SELDAZO.Common.ElementInterfaces;
using GarmeLin.SELDAZO.Common.ElementInterfaces.IItem;

namespace GarmeLin.SELDAZO.Common.CommonElements
{
	public abstract class CommonTabs : IItemContainer, ILayoutGenerator, ITabularSectionComponent
	{
		public abstract string GetRender();
		public abstract string GetControlName();
		public abstract IBaseCollection<CommonTab> GetBaseTabs();

		public string GetResponsiveSizesDescription()
		{
			return "Tabs: " + GetControlName();
		}

		public string ToHtml(ItemInForm itemInForm)
		{
			StringBuilder sb = new StringBuilder();

			// Render values other than "Default" and "gxui" match no case and produce an empty
			// string.
			switch (GetRender())
			{
				// Builds a header section with one description per tab, marking the first as
				// selected, followed by a container holding each tab's body. The last two
				// EndSection calls close that container and then the outer tabs_control.
				case "Default":
					sb.Append(WebFormHelper.BeginSection("tabs_control"));

					bool first = true;
					foreach (CommonTab tab in GetBaseTabs())
					{
						if (first)
						{
							sb.Append(WebFormHelper.BeginSection("selected"));
							first = false;
						}
						else
						{
							sb.Append(WebFormHelper.BeginSection("tab_desc"));
						}

						sb.Append(WebForm.TextBlock(string.Empty, "", tab.GetDescription()));

						sb.Append(WebFormHelper.EndSection());
					}

					sb.Append(WebFormHelper.BeginSection("tabs_container"));
					foreach (CommonTab tab in GetBaseTabs())
					{
						sb.Append(WebFormHelper.BeginSection());
						sb.Append(tab.ToHtml(itemInForm));
						sb.Append(WebFormHelper.EndSection());
					}
					sb.Append(WebFormHelper.EndSection());
					sb.Append(WebFormHelper.EndSection());
					break;

				// Titles and bodies are gathered separately and then placed inside one TabPanel
				// tag. The loop index gives the ids TitleTab0, Tab0, TitleTab1, Tab1 and so on,
				// and the content ids match those in the design-time list.
				case "gxui":
					StringBuilder sbTabsTitles = new StringBuilder();
					StringBuilder sbTabsContent = new StringBuilder();
					int i = 0;

					foreach (CommonTab tab in GetBaseTabs())
					{
						sbTabsTitles.AppendFormat(@"<container containerId=""TitleTab{0}"">{1}</container>", i.ToString(), tab.GetDescription());
						sbTabsContent.AppendFormat(@"<container containerId=""Tab{0}"">{1}</container>", i.ToString(), tab.ToHtml(itemInForm));
						i++;
					}

					sb.AppendFormat(@"<gxgxui.TabPanel AutoWidth=""True"" AutoHeight=""True"" DesignTimeTabs=""{0}"" Layout=""Default"" AddToParentGxUIControl=""false"">{1}{2}</gxgxui.TabPanel>", GetDesignTimeTabsValue(), sbTabsTitles.ToString(), sbTabsContent.ToString());
					break;
			}

			return sb.ToString();
		}

		/// <summary>
		/// Builds a JSON array with quotes written as &amp;quot; so it fits in an attribute value.
		/// With two tabs it holds {"id":"Tab0","selected":"true"} and
		/// {"id":"Tab1","selected":"false"} in encoded form. An empty tab set gives "[]".
		/// </summary>
		private string GetDesignTimeTabsValue()
		{
			StringBuilder sbDesignTimeTabs = new StringBuilder();
			int i = 0;

			sbDesignTimeTabs.Append("[");
			foreach (CommonTab tab in GetBaseTabs())
			{
				if (i != 0)
				{
					sbDesignTimeTabs.Append(",");
				}
				string selected = (i == 0) ? "true" : "false";
				sbDesignTimeTabs.AppendFormat("{{&quot;id&quot;:&quot;Tab{0}&quot;,&quot;selected&quot;:&quot;{1}&quot;}}", i.ToString(), selected);
				i++;
			}
			sbDesignTimeTabs.Append("]");

			return sbDesignTimeTabs.ToString();
		}

		public string ToAbstractLayout(ItemInForm itemInForm)
		{
			StringBuilder sb = new StringBuilder();

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTab(this.GetControlName()));

			int i = 0;
			foreach (CommonTab tab in GetBaseTabs())
			{
				// The placeholders are swapped: {1} is the control name and {0} the index, so
				// control "Main" and index 1 give "TabsMainTab1".
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTabPage(string.Format("Tabs{1}Tab{0}", i.ToString(), GetControlName()), tab.GetDescription()));

				sb.Append(tab.ToAbstractLayout(itemInForm));

				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTabPage());
				i++;
			}

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTab());

			return sb.ToString();
		}

		/// <summary>
		/// Concatenates every tab's flattened items in tab order.
		/// </summary>
		public IList<IElementRelativePositionItem> GetIItems()
		{
			List<IElementRelativePositionItem> items = new List<IElementRelativePositionItem>();

			foreach (CommonTab tab in GetBaseTabs())
			{
				items.AddRange(tab.GetIItems());
			}

			return items;
		}

		public IEnumerable<CommonLineSeparator> GetLineSeparators()
		{
			var result = new List<CommonLineSeparator>() { };

			if (GetBaseTabs() != null)
			{
				foreach (CommonTab tab in GetBaseTabs())
				{
					result.AddRange(tab.GetLineSeparators());
				}
			}

			return result;
		}
	}
}
