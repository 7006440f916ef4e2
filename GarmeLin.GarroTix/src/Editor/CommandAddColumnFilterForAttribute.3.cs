/*
 * Editor command that adds a filter attribute for the selected attribute element and marks it to
 * be shown as a column filter. It reuses the base filter-creation flow through the ConfigureFilter
 * hook, then renames the result and sets its display mode. It also overrides the duplicate check
 * so that only existing column filters block it.
 */
using System;
using System.Linq;

using LanviRa.Resources;

using Artech.Common.Properties;
using Artech.Common.Helpers.Structure;
using Artech.Common.Helpers.Patterns;
using Artech.Common.Framework.Commands;
using Artech.Common.Framework.Selection;
using Artech.Common.Helpers;
using Artech.Common.Helpers.IO;
using Artech.Common.Helpers.Error;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Custom.Actions;
using Artech.Packages.Patterns.UI;
using Artech.Packages.Common;
using Artech.Packages.Common.Utils;
using Artech.Packages.Common.UI;
using Artech.Packages.Common.UI.Presenters;
using Artech.Architecture.Common.Objects;

using Jalnora.SELDAZO.Common;


namespace GarmeLin.GarroTix.Editor
{
	internal class CommandAddColumnFilterForAttribute : CommandAddFilterForAttribute
	{
		#region Constructors

		public CommandAddColumnFilterForAttribute(PatternInstanceElement onElement)
            : base(onElement)
		{
		}

		#endregion

        #region PatternEditorCommand

        public override string Text
        {
            get { return Messages.CmdAddColumnFilterForAttribute; }
        }

        protected override void ConfigureFilter(PatternInstanceElement filterAttElement)
        {
            base.ConfigureFilter(filterAttElement);
            // The suffix keeps this name apart from other filters on the same attribute: a name
            // "X" left by the base becomes "X_Column".
            filterAttElement.Attributes["name"] = filterAttElement.Attributes["name"] + "_Column";
            filterAttElement.Attributes.SetPropertyValue("displayIn", FilterDisplayIn_Enum.ColumnFilter);    
        }

        protected override bool FilterExistsForAttribute()
        {
            // The Filter node is searched among the siblings of the attribute's parent. With no
            // such node, no filter can exist yet, so the method returns false.
            PatternInstanceElement filterel = this.BaseElement.Parent.Parent.Children.FirstOrDefault(c => c.Type == "Filter");
            if (filterel != null)
            {
                KBObjectReference attKey = this.BaseElement.Attributes["attributeReference"] as KBObjectReference;
                // Walks every filterAttribute descendant, keeps only those displayed as column
                // filters, and matches entity id and type of their basedOnReference against the
                // selected attribute's attributeReference. A plain filter on the same attribute
                // therefore does not disable this command.
                return filterel.SelectElements("//filterAttribute").Where(f => ((FilterDisplayIn_Enum)f.Attributes.GetPropertyValue<FilterDisplayIn_Enum>("displayIn") == FilterDisplayIn_Enum.ColumnFilter))
                    .Select(f => (f.Attributes["basedOnReference"]) as KBObjectReference)
                    .Any(k => k.EntityKey.Id == attKey.EntityKey.Id && k.EntityKey.Type == attKey.EntityKey.Type);

            }
            return false;
        }

        #endregion
    }
}
