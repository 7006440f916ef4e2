/*
 * Renders a group of form items, either as HTML between a group begin/end pair or as an abstract
 * layout group. The group's theme class is the subclass's class merged with the class from the
 * instance's item helper. Subclasses supply the items, control name, caption, class and responsive
 * sizes. This class walks those items to collect relative-position items and line separators from
 * nested containers. When a subclass has no control name, the name comes from a static counter
 * shared by every group, so generated names depend on how many were handed out since the last
 * ResetIndex call.
 */
using Artech.Common.Collections;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers;
using GarmeLin.SELDAZO.Common.CommonElements;
using GarmeLin.SELDAZO.Common.Helpers.Form;
using GarmeLin.SELDAZO.Common.Item;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using GarmeLin.SELDAZO.Common.ElementInterfaces.IItem;

namespace GarmeLin.SELDAZO.Common.CommonElements
{
    public abstract class CommonGroup : IK2BInstanceElementContainer, IItemContainer, ILayoutGenerator, ITabularSectionComponent
    {
        #region abstract methods
        public abstract LanviRaResponsiveSizes GetLanviRaResponsiveSizes();

        /// <summary>
        /// Gets a description of the element in the format:
        /// "prefix: name". E.g. "Table: MyTable"
        /// </summary>
        /// <returns>the responsive description</returns>
        public string GetResponsiveSizesDescription()
        {
            return "Group: " + GetControlName();
        }

        public abstract string GetControlName();

        public abstract string GetCaption();

        public abstract string GetThemeClass();

        public abstract IBaseCollection<IK2BInstanceElement> IItems
        {
            get;
        } 
        #endregion

        #region theme helper
        /// <summary>
        /// Casts this to IK2BInstanceElement and its Instance to IGetItemHelper, so a subclass must
        /// implement that interface and its instance must provide the helper.
        /// </summary>
        private ITabularSectionThemeHelper GetITabularSectionThemeHelper()
        {
            return ((this as IK2BInstanceElement).Instance as IGetItemHelper).GetItemHelper(this as IK2BInstanceElement);
        }
        #endregion

        #region ITabularSectionComponent implementation
        public string ToHtml(ItemInForm itemInForm)
        {
            ITabularSectionThemeHelper themeHelper = GetITabularSectionThemeHelper();
            StringBuilder sb = new StringBuilder();

            // Both the subclass class and the helper's group class apply to the group, and the
            // items rendered by PutSection sit between BeginGroup and EndGroup.
            sb.Append(WebForm.BeginGroup(GetGroupControlName(),Helper.MergeProperty(GetThemeClass(),themeHelper.GroupThemeClass(this as IK2BInstanceElement)), GetCaption()));
            sb.Append(HtmlContent(itemInForm));
            sb.Append(WebForm.EndGroup());

            return sb.ToString();
        }

        public string ToAbstractLayout(ItemInForm itemInForm)
        {
            ITabularSectionThemeHelper themeHelper = GetITabularSectionThemeHelper();
            StringBuilder sb = new StringBuilder();

            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginGroup(GetGroupControlName(), Helper.MergeProperty(GetThemeClass(), themeHelper.GroupThemeClass(this as IK2BInstanceElement)), GetCaption()));
            
            TabularWebFormHelper.GenerateResponsiveAttributesInFormSection(GetArtificialControlName() + "TableContent", GetLanviRaResponsiveSizes(), IItems, sb, itemInForm);

            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndGroup());

            return sb.ToString();
        }

        private string HtmlContent(ItemInForm itemInForm)
        {
            return TabularWebFormHelper.PutSection(IItems, itemInForm);
        }

        /// <summary>
        /// Gets the control name associated with the group
        /// </summary>
        /// <returns>the control name</returns>
        private string GetGroupControlName()
        {
            // Uses the subclass's control name when it is non-empty. Otherwise it takes a
            // generated name, which also advances the counter: with the counter at 0 this returns
            // "Group0" and leaves the counter at 1.
            if (!String.IsNullOrEmpty(GetControlName()))
            {
                return GetControlName();
            }

            return GetArtificialControlName();
        }
        #endregion

        #region artificial control name
        /// <summary>
        /// Static, so it is shared by all subclasses and instances, and only ResetIndex sets it
        /// back to zero.
        /// </summary>
        private static int _groupIndex = 0;

        private static string GetArtificialControlName()
        {
            // The post-increment returns the current value before advancing: a counter of 4 gives
            // "Group4" and becomes 5.
            return "Group" + (_groupIndex++).ToString();
        }
        #endregion

        #region IItemsContainer implementation
        public IList<IElementRelativePositionItem> GetIItems()
        {
            List<IElementRelativePositionItem> result = new List<IElementRelativePositionItem>();

            // Flattens the items: a relative-position item is kept as is, and a nested container
            // contributes its own flattened list recursively. Elements that are neither are
            // dropped. IItems must be non-null here.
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
                        result.AddRange((element as IItemContainer).GetIItems());
                    }
                }

            }

            return result;
        }

        /// <summary>
        /// The group does not add itself, only the separators found in nested containers. A null
        /// IItems gives an empty list.
        /// </summary>
        public IEnumerable<CommonLineSeparator> GetLineSeparators()
        {
            List<CommonLineSeparator> result = new List<CommonLineSeparator>();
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

        public static void ResetIndex()
        {
            // The next generated name is "Group0" again.
            _groupIndex = 0;
        }

    }
}
