/*
 * Collects the form-section helpers of a container's items and renders them into one container
 * table per layout (Top, Bottom, Left or Right). It also forwards code-generation calls to each
 * attributes section. GetFormSections builds the helper list from the items that expose
 * IGetHelper<IFormSectionImplementation> and caches it in _formSection, so items added to IItems
 * afterwards are not picked up. HasFormSection, LoadCode and both renderers read that cached list.
 * The rules, variables, start, refresh and load code, and the contextual-help check, come from
 * GetAttributesSections instead.
 */
using Artech.Common.Collections;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using GarmeLin.SELDAZO.Common.Helpers;
using GarmeLin.SELDAZO.Common.Helpers.Form;
using GarmeLin.SELDAZO.Common.Helpers.FormSections;
using GarmeLin.SELDAZO.Common.Item;
using GarmeLin.SELDAZO.Common.SettingInterfaces;
using LanviRa.Resources;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using GarmeLin.SELDAZO.Common.CommonElements;
using WebFormHelper = Jalnora.SELDAZO.Common.Helpers.WebFormHelper;
using WebLayoutHelper = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper;

namespace GarmeLin.SELDAZO.Common.CommonElements
{
    public abstract class CommonFormSection : IK2BInstanceElementContainer
    {
        /// <summary>
        /// GetTableThemeContainer accepts only these four values, matched exactly with ordinal,
        /// case-sensitive comparison.
        /// </summary>
        public static class LayoutValue
        {
            #region constants
            public const string Bottom = "Bottom";
            public const string Top = "Top";
            public const string Right = "Right";
            public const string Left = "Left";
            #endregion
        }

        /// <summary>
        /// This stays null until the first call to GetFormSections fills it, and it is never
        /// rebuilt.
        /// </summary>
        IBaseCollection<IFormSectionImplementation> _formSection;

        public abstract IBaseCollection<CommonWebComponent> GetWebComponents();
        public abstract IBaseCollection<CommonAttributesSection> GetAttributesSections();
        public abstract IBaseCollection<IK2BInstanceElement> IItems
        {
            get;
        }

        /// <summary>
        /// This resolves the theme through the same two casts, so it has the same
        /// IK2BInstanceElement and IGetObjectTheme requirement as the fixed-data theme lookup.
        /// </summary>
        private IFormSectionTheme GetIFormSectionTheme()
        {
            return (((this as IK2BInstanceElement).Instance as IGetObjectTheme).GetObjectTheme<IFormSectionTheme>(this as IK2BInstanceElement));
        }

        public void RulesCode(StringBuilder sb)
        {
            foreach (CommonAttributesSection attSec in GetAttributesSections())
            {
                attSec.GetAttributes().RulesCode(sb);
            }
        }

        IBaseCollection<IFormSectionImplementation> GetFormSections()
        {
            if (_formSection == null)
            {
                _formSection = new BaseCollection<IFormSectionImplementation>();

                // Helpers keep the order of IItems, and that order becomes the row order within
                // each layout's table.
                foreach (IGetHelper<IFormSectionImplementation> itemWithFormSection in IItems.OfType<IGetHelper<IFormSectionImplementation>>())
                {
                    _formSection.Add(itemWithFormSection.GetHelper());
                }
            }
            return _formSection;
        }

        IBaseCollection<IFormSectionImplementation> GetFormSections(string layout)
        {
            // A section belongs to a layout only when GetLayout() equals the layout string
            // exactly.
            return GetFormSections().FindAll(comImpl => comImpl.GetLayout() == layout);
        }

        public bool HasFormSection(string layout)
        {
            return (GetFormSections(layout).Count > 0);
        }

        public void LoadCode(StringBuilder sb)
        {
            // This runs across every layout, with no filtering by layout.
            GetFormSections().ForEach(componentImplementation => componentImplementation.LoadCode(sb));
        }


        public string ToHtml(string layout, ItemInForm itemInForm)
        {
            //We only want to put it in HTML if there are FormSections of that layout
            if (GetFormSections(layout).Count > 0)
            {
                StringBuilder sb = new StringBuilder();

                //Get container theme info
                string tableFormSecitonContainer = GetTableThemeContainer(layout);

                // The container control name embeds the layout, for example
                // SELDAZOTableFormSectionTopContainer.
                sb.Append(WebForm.BeginTable($"SELDAZOTableFormSection{layout}Container", tableFormSecitonContainer));

                // Each form section gets its own row, with a single cell aligned by the section's
                // GetAlign().
                foreach (IFormSectionImplementation formSec in GetFormSections(layout))
                {
                    sb.Append("<TR>");
                    // The cell opened by BeginCell is closed by the literal </TD> below, so the
                    // two must stay paired.
                    sb.Append(WebFormHelper.BeginCell(formSec.GetAlign(), string.Empty));
                    sb.Append(formSec.ToHtml(itemInForm));
                    sb.Append("</TD>");
                    sb.Append("</TR>");
                }

                sb.Append(WebForm.EndTable());

                return sb.ToString();
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// This follows the same steps as ToHtml with responsive layout tags, but the cells take no
        /// alignment from the section.
        /// </summary>
        public string ToAbstractLayout(string layout, ItemInForm itemInForm)
        {
            //We only want to put it in HTML if there are FormSections of that layout
            if (GetFormSections(layout).Count > 0)
            {
                StringBuilder sb = new StringBuilder();

                //Get container theme info
                string tableFormSecitonContainer = GetTableThemeContainer(layout);

                sb.Append(WebLayoutHelper.BeginResponsiveTable(null, $"SELDAZOTableFormSection{layout}Container", tableFormSecitonContainer));

                foreach (IFormSectionImplementation formSec in GetFormSections(layout))
                {
                    sb.Append(WebLayoutHelper.BeginTableRow());
                    sb.Append(WebLayoutHelper.BeginTableCell());
                    sb.Append(formSec.ToAbstractLayout(itemInForm));
                    sb.Append(WebLayoutHelper.EndTableCell());
                    sb.Append(WebLayoutHelper.EndTableRow());
                }

                sb.Append(WebLayoutHelper.EndTable());

                return sb.ToString();

            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// This is reached only when the layout has at least one section. For example, "top" in
        /// lowercase usually finds no sections and yields an empty string, but if a section
        /// reported "top", this method would throw.
        /// </summary>
        string GetTableThemeContainer(string layout)
        {
            IFormSectionTheme fsIForm = GetIFormSectionTheme();

            if (string.Equals(LayoutValue.Bottom, layout))
            {
                return fsIForm.TableFormSectionBottomContainer;
            }
            else if (string.Equals(LayoutValue.Top, layout))
            {
                return fsIForm.TableFormSectionTopContainer;
            }
            else if (string.Equals(LayoutValue.Left, layout))
            {
                return fsIForm.TableFormSectionLeftContainer;
            }
            else if (string.Equals(LayoutValue.Right, layout))
            {
                return fsIForm.TableFormSectionRightContainer;
            }
            else
            {
                throw new Artech.Packages.Patterns.PatternApplicationException("Argument Error");
            }
        }

        /// <summary>
        /// The name is kept as it stands; each attributes section adds its own definitions to the
        /// shared dictionary.
        /// </summary>
        public void DefineVaribles(IDictionary<string, string> varDefinitions)
        {
            foreach (CommonAttributesSection attSec in GetAttributesSections())
            {
                attSec.GetAttributes().DefineVariables(varDefinitions);
            }
        }

        public void ItemsStartCode(StringBuilder sb)
        {
            foreach (CommonAttributesSection attSec in GetAttributesSections())
            {
                attSec.GetAttributes().ItemsStartCode(sb);
            }
        }

        public void ItemsRefreshCode(StringBuilder sb)
        {
            foreach (CommonAttributesSection attSec in GetAttributesSections())
            {
                attSec.GetAttributes().ItemsRefreshCode(sb);
            }
        }

        public void ItemsLoadCode(StringBuilder sb)
        {
            foreach (CommonAttributesSection attSec in GetAttributesSections())
            {
                attSec.GetAttributes().ItemsLoadCode(sb);
            }
        }

        /// <summary>
        /// The check stops at the first section whose attributes report contextual help, and it is
        /// false when there are no attributes sections.
        /// </summary>
        public bool HasContextualHelp
        {
            get
            {
                foreach (CommonAttributesSection attSec in GetAttributesSections())
                {
                    if (attSec.GetAttributes().HasContextualHelp)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

    }
}
