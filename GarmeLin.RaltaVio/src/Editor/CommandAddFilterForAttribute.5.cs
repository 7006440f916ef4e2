/*
 * Adds a filter entry for an attribute that sits in a Prompt's Attributes list in the pattern
 * instance tree. Exec finds the grandparent's "Filter" child, or creates one under a Prompt. It
 * then appends a "filterAttribute" named after the attribute and based on it, lets subclasses
 * adjust it through ConfigureFilter, and applies allValue and filterType defaults. Query shows the
 * command only in that Prompt/Attributes position and disables it once FilterExistsForAttribute
 * finds a displayed filter already based on the same attribute.
 */
using Artech.Packages.Patterns.Custom;
using System.Drawing;
using Artech.Packages.Patterns.Objects;
using GarmeLin.RaltaVio.Resources;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.BusinessComponent;
using Jalnora.SELDAZO.Common;
using Artech.Common.Properties;
using Artech.Common.Framework.Commands;
using Artech.Common.Diagnostics;
using Artech.Architecture.Common.Objects.Properties;
using Artech.Genexus.Common.Properties;
using System.Linq;
using System;
using LanviRa.Resources;
using Artech.Genexus.Common.Resources;
using Jalnora.SELDAZO.Common.UI;

using Artech.Udm.Framework;
using Artech.Genexus.Common.Types;
using System.Runtime.CompilerServices;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace GarmeLin.RaltaVio.Editor
{
    #region Command AddDefAttribute
    internal class CommandAddFilterForAttribute : PatternEditorCommand
    {
        #region overrided
        public override string Text
        {
            get
            {
                return Messages.CmdAddFilterForAttribute;
            }
        }

        public override Image Image
        {
            get
            {
                return Icons.Filters.ToBitmap();
            }
        }

        public override void Exec(CommandData cmdData)
        {
            // The filter container is looked up among the grandparent's children, that is, as a
            // sibling of the Attributes node holding this element.
            PatternInstanceElement filterElement = null;
            if (BaseElement.Parent != null && BaseElement.Parent.Parent != null && BaseElement.Parent.Parent.Children != null)
                filterElement = BaseElement.Parent.Parent.Children.FirstOrDefault((c) => c.Type == "Filter");

            // With no existing Filter node, one is created only when the element is under a
            // Prompt's Attributes; anywhere else the command ends without change.
            if (filterElement == null && BaseElement.Parent.Type == "Attributes" && BaseElement.Parent.Parent.Type == "Prompt")
                filterElement = this.BaseElement.Parent.Parent.Children.AddNewElement("filter");

            if (filterElement == null)
                return;

            // A filter container created just above stays in the tree even when this returns
            // early.
            Attribute att = this.BaseElement.Attributes["attribute"] as Attribute;
            if (att == null)
                return;

            PatternInstanceElement filterAttElement = filterElement.Children.AddNewElement("filterAttribute");
            // An attribute named Price gives a filter named Price_Filter.
            filterAttElement.Attributes["name"] = att.Name + "_Filter";
            filterAttElement.Attributes["basedOn"] = att;

            // Subclass settings come first, so the allValue and filterType values assigned below
            // replace any a subclass set under those keys.
            ConfigureFilter(filterAttElement);

            if (att.GetPropertyValue<int>("ControlType") == 0)
                filterAttElement.Attributes["allValue"] = true;

            if (att.Type == eDBType.DATETIME || att.Type == (eDBType)12)
                filterAttElement.Attributes["filterType"] = "DateRange";

        }

        /// <summary>
        /// Extension point called once per new filterAttribute before the default values are
        /// applied; the base version does nothing.
        /// </summary>
        protected virtual void ConfigureFilter(PatternInstanceElement filterAttElement)
        {
        }

        public override void Query(CommandData cmdData, CommandStatus status)
        {
            base.Query(cmdData, status);

            // The Visible and Enable calls together keep the command hidden outside a Prompt's
            // Attributes list.
            if (BaseElement.Parent.Type == "Attributes" && BaseElement.Parent.Parent.Type == "Prompt")
            {
                status.Visible(true);
                status.Enable(!this.FilterExistsForAttribute());
            }
            else
            {
                status.Visible(false);
                status.Enable(false);
            }

       }

        /// <summary>
        /// Only filterAttribute descendants whose displayIn is Filters count, and they are matched
        /// on both entity key Id and Type against this element's attributeReference. A matching
        /// attribute that is shown elsewhere does not block adding another filter.
        /// </summary>
        protected virtual bool FilterExistsForAttribute()
        {
            PatternInstanceElement childAttribute = this.BaseElement.Parent.Parent.Children.FirstOrDefault((c) => c.Type == "Filter");

            if (childAttribute != null)
            {
                KBObjectReference attKey = this.BaseElement.Attributes["attributeReference"] as KBObjectReference;

                return childAttribute.SelectElements("//filterAttribute").Where((PatternInstanceElement f) => f.Attributes.GetPropertyValue<FilterDisplayIn_Enum>("displayIn") == FilterDisplayIn_Enum.Filters).Select(f => f.Attributes["basedOnReference"] as KBObjectReference)
                        .Any(k => k != null && k.EntityKey.Id == attKey.EntityKey.Id && k.EntityKey.Type == attKey.EntityKey.Type);
            }
            return false;
        }

        #endregion
    }
    #endregion

}
