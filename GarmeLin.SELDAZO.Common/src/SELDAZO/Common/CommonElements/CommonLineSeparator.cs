/*
 * Renders a titled line separator that can collapse the items under it. In HTML, a separator with
 * items gets a clickable header, whose onclick script swaps open and closed classes, and a content
 * section holding the items. A separator without items is only a header section with a text block.
 * The abstract layout always nests a header section and a content section inside an outer
 * container section, starting open. All control names are fixed prefixes plus GetId, and the same
 * names appear in the generated Click event and Start code, so rendering and events must stay in
 * step.
 */
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers;
using GarmeLin.SELDAZO.Common.CommonElements;
using GarmeLin.SELDAZO.Common.Helpers.Form;
using GarmeLin.SELDAZO.Common.Item;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Common.Collections;
using GarmeLin.SELDAZO.Common.ElementInterfaces.IItem;

namespace GarmeLin.SELDAZO.Common.CommonElements
{
    public abstract class CommonLineSeparator : IItemContainer, ILayoutGenerator, ITabularSectionComponent, IK2BInstanceElementContainer
    {
        #region abstract methods
        public abstract string GetLabel();

        public abstract string GetId();

        public abstract bool GetCollapsed();

        public abstract LanviRaResponsiveSizes GetLanviRaResponsiveSizes();

        /// <summary>
        /// Gets a description of the element in the format:
        /// "prefix: name". E.g. "Table: MyTable"
        /// </summary>
        /// <returns>the responsive description</returns>
        public string GetResponsiveSizesDescription()
        {
            return "Line Separator: " + GetId();
        }

        public abstract IBaseCollection<IK2BInstanceElement> IItems
        {
            get;
        }
        #endregion

        #region theme helper
        /// <summary>
        /// Requires this to be an IK2BInstanceElement whose Instance implements IGetItemHelper.
        /// </summary>
        private ITabularSectionThemeHelper GetITabularSectionThemeHelper()
        {
            return ((this as IK2BInstanceElement).Instance as IGetItemHelper).GetItemHelper(this as IK2BInstanceElement);
        }

        /// <summary>
        /// The instance supplies the Model needed when the header section is built from an
        /// attribute dictionary.
        /// </summary>
        private IK2BInstance GetIK2BInstance()
        {
            return (this as IK2BInstanceElement).Instance;
        }
        #endregion

        #region ITabularSectionComponent implementation
        //If the line separator has items, build a title with an expandable content div
        //otherwise, just add the block as a title
        public string ToHtml(ItemInForm itemInForm)
        {
            // With at least one item the separator is collapsible; with none it is only a title.
            if (IItems.Count > 0)
            {
                StringBuilder sb = new StringBuilder();

                ITabularSectionThemeHelper themeHelper = GetITabularSectionThemeHelper();

                // Both the open and the close class pairs are fetched whatever the current state,
                // because the onclick script needs both pairs to toggle.
                String standardOpenSectionThemClass = themeHelper.StandardLineSeparatorColapseOpenSectionThemClass(this as IK2BInstanceElement);
                String standardCloseSectionThemClass = themeHelper.StandardLineSeparatorColapseCloseSectionThemClass(this as IK2BInstanceElement);

                String standardOpenContentThemeClass = themeHelper.StandardLineSeparatorColapseContentOpenThemClass(this as IK2BInstanceElement);
                String standardCloseContentThemeClass = themeHelper.StandardLineSeparatorColapseContentCloseThemClass(this as IK2BInstanceElement);

                String standardInThemClass = null;
                String standardTextBlockThemeClass = null;
                String standardInContentThemeClass = null;

                // The starting classes follow GetCollapsed: collapsed picks the close section,
                // close text block and close content classes, and otherwise the open ones.
                if (GetCollapsed())
                {
                    standardInThemClass = standardCloseSectionThemClass;
                    standardTextBlockThemeClass = themeHelper.StandardLineSeparatorColapseCloseTextBlockThemeClass(this as IK2BInstanceElement);
                    standardInContentThemeClass = standardCloseContentThemeClass;
                }
                else
                {
                    standardInThemClass = standardOpenSectionThemClass;
                    standardTextBlockThemeClass = themeHelper.StandardLineSeparatorColapseOpenTextBlockThemeClass(this as IK2BInstanceElement);
                    standardInContentThemeClass = standardOpenContentThemeClass;
                }

                #region header
                Dictionary<String, String> headerDictionary = new Dictionary<String, String>();
                // The script gets the open section, close section, open content and close content
                // classes in that order, each inside single quotes.
                headerDictionary.Add("onclick", String.Format("ChangeDivClassAndColapseDiv(event, '{0}', '{1}', '{2}', '{3}')", standardOpenSectionThemClass, standardCloseSectionThemClass, standardOpenContentThemeClass, standardCloseContentThemeClass));
                // The id attribute is added only for a non-empty id, so an empty id gives a header
                // without an id. The branch without items passes the header name whatever the id.
                if (!String.IsNullOrEmpty(GetId()))
                {
                    headerDictionary.Add("id", GetLineSeparatorHeaderControlName());
                }
                headerDictionary.Add("class", standardInThemClass);
                // The header is built from an attribute dictionary so it can carry onclick and an
                // optional id, while the content section below uses the plain name and class
                // overload.
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(headerDictionary, GetIK2BInstance().Model));
                sb.Append(WebForm.TextBlock(GetLineSeparatorTitleTextblockControlName(), standardTextBlockThemeClass, GetLabel()));
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
                #endregion

                #region content
                // The content section takes the class that matches the starting state, and the
                // items are rendered inside it.
                sb.Append(WebForm.BeginSection(
                      GetContentContainerControlName(),
                      standardInContentThemeClass
                      ));
                sb.Append(TabularWebFormHelper.PutSection(IItems, itemInForm));
                sb.Append(WebForm.EndSection());
                #endregion

                return sb.ToString();
            }
            else
            {
                StringBuilder sb = new StringBuilder();
                ITabularSectionThemeHelper themeHelper = GetITabularSectionThemeHelper();
                // Without items there is no onclick and no content section, only the plain line
                // separator section and text block classes.
                String standardTextBlockThemeClass = themeHelper.StandardLineSeparatorTextBlockThemeClass(this as IK2BInstanceElement);
                String standardSectionThemClass = themeHelper.StandardLineSeparatorSectionThemClass(this as IK2BInstanceElement);
                
                sb.Append(WebForm.BeginSection(GetLineSeparatorHeaderControlName(), standardSectionThemClass));
                sb.Append(WebForm.TextBlock(GetLineSeparatorTitleTextblockControlName(), standardTextBlockThemeClass, GetLabel()));
                sb.Append(WebForm.EndSection());
                
                return sb.ToString();
            }

        }

        /// <summary>
        /// Gets the associated content container control name
        /// </summary>
        /// <returns>the container name</returns>
        public string GetContentContainerControlName()
        {
            // Id "Main" gives "LineSeparatorContent_Main". The sibling methods give
            // "LineSeparator_Main", "LineSeparatorHeader_Main" and "LineSeparatorTitle_Main". An
            // empty id leaves only the prefix.
            return "LineSeparatorContent_" + GetId();
        }

        /// <summary>
        /// Gets the associated container control name
        /// </summary>
        /// <returns>the container name</returns>
        public string GetLineSeparatorContainerControlName()
        {
            return "LineSeparator_" + GetId();
        }

        /// <summary>
        /// Gets the associated header control name
        /// </summary>
        /// <returns>the header name</returns>
        public string GetLineSeparatorHeaderControlName()
        {
            return "LineSeparatorHeader_" + GetId();
        }

        /// <summary>
        /// Gets the associated textblock control name
        /// </summary>
        /// <returns>the textblock name</returns>
        public string GetLineSeparatorTitleTextblockControlName()
        {
            return "LineSeparatorTitle_" + GetId();
        }

        public string ToAbstractLayout(ItemInForm itemInForm)
        {
            StringBuilder sb = new StringBuilder();

            // Ignores GetCollapsed and the item count: it always emits the outer section, a header
            // with Section_LineSeparatorOpen and TextBlock_LineSeparatorOpen, and a content
            // section. The closed look comes from the Start code.
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSection(GetLineSeparatorContainerControlName(), null));
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSectionItem());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSection(GetLineSeparatorHeaderControlName(), "Section_LineSeparatorOpen"));
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSectionItem());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.TextBlock(GetLineSeparatorTitleTextblockControlName(), "TextBlock_LineSeparatorOpen", GetLabel()));
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndSectionItem());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndSection());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndSectionItem());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSectionItem());

            // The items are laid out with the responsive sizes inside the content container with
            // class Section_LineSeparatorContentOpen. This is the same control that the toggle
            // event and the Start code change.
            TabularWebFormHelper.GenerateResponsiveAttributesInFormSection(GetContentContainerControlName(), GetLanviRaResponsiveSizes(), IItems, sb, itemInForm, "Section_LineSeparatorContentOpen");

            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndSectionItem());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndSection());

            return sb.ToString();
        }
        #endregion

        #region IItemContainer implementation

        public System.Collections.Generic.IList<Item.IElementRelativePositionItem> GetIItems()
        {
            List<IElementRelativePositionItem> result = new List<IElementRelativePositionItem>();

            // The same flattening as in groups: relative-position items are kept, containers are
            // flattened recursively, and other elements are dropped.
            foreach (IK2BInstanceElement element in IItems)
            {

                if (element is IElementRelativePositionItem)
                {
                    result.Add(element as IElementRelativePositionItem);
                }
                else
                {
                    if (element is IItemContainer)
                    {
                        result.AddRange((element as ElementInterfaces.IItem.IItemContainer).GetIItems());
                    }
                }

            }

            return result;
        }

        public IEnumerable<CommonLineSeparator> GetLineSeparators()
        {
            List<CommonLineSeparator> result = new List<CommonLineSeparator>();
            // Adds itself first, then nested separators in item order, depth first. A separator A
            // whose items include a group holding separator B yields [A, B].
            result.Add(this);
            if (IItems != null)
            {
                foreach (IK2BInstanceElement element in IItems)
                {
                    if (element is IItemContainer)
                    {
                        result.AddRange((element as IItemContainer).GetLineSeparators());
                    }
                }
            }
            return result;
        }
        #endregion

        #region initialization and toggle events
        public void AppendLineSeparatorToggleEvent(System.Text.StringBuilder sb)
        {
            // The Click event is emitted only when there are items, matching the HTML branch in
            // which only separators with items have a content section. It toggles Visible and
            // swaps the Open and Close classes used by the abstract layout.
            if (!IItems.IsEmpty())
            {
                sb.AppendLine("Event " + GetLineSeparatorTitleTextblockControlName() + ".Click");
                sb.AppendLine("If " + GetContentContainerControlName() + ".Visible");
                sb.AppendLine(GetContentContainerControlName() + ".Visible = False");
                sb.AppendLine(GetContentContainerControlName() + ".Class = StyleClass:Section_LineSeparatorContentClose");
                sb.AppendLine(GetLineSeparatorHeaderControlName() + ".Class = StyleClass:Section_LineSeparatorClose");
                sb.AppendLine("Else");
                sb.AppendLine(GetContentContainerControlName() + ".Visible = True");
                sb.AppendLine(GetContentContainerControlName() + ".Class = StyleClass:Section_LineSeparatorContentOpen");
                sb.AppendLine(GetLineSeparatorHeaderControlName() + ".Class = StyleClass:Section_LineSeparatorOpen");
                sb.AppendLine("EndIf");
                sb.AppendLine("EndEvent");
            }
        }

        public void AppendStartEventInitializationCode(StringBuilder sb)
        {
            // Only collapsed separators get Start code, because the abstract layout always renders
            // them open. The code hides the content and applies the Close classes.
            if (GetCollapsed())
            {
                sb.AppendLine(GetContentContainerControlName() + ".Visible = False");
                sb.AppendLine(GetContentContainerControlName() + ".Class = StyleClass:Section_LineSeparatorContentClose");
                sb.AppendLine(GetLineSeparatorHeaderControlName() + ".Class = StyleClass:Section_LineSeparatorClose");
            }
        }
        #endregion
    }
}
