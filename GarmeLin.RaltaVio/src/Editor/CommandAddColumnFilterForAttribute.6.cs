/*
 * Adds a filter element for an attribute that is displayed as a grid column rather than in the
 * usual filter area. The base command creates the filter; this class then renames it and marks it
 * with the Column display mode. The duplicate check looks only at filters already shown as
 * columns, so the same attribute can still have a filter displayed elsewhere.
 */
using System;
using System.Linq;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Packages.Patterns.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Artech.Common;
using Artech.Udm.Framework;
using LanviRa.Resources;

namespace GarmeLin.RaltaVio.Editor
{
	internal class CommandAddColumnFilterForAttribute : CommandAddFilterForAttribute
	{
		public CommandAddColumnFilterForAttribute(PatternInstanceElement onElement)
			: base(onElement)
		{}

		public override string Text
		{
			get { return Messages.CmdAddColumnFilterForAttribute; }
		}

		protected override void ConfigureFilter(PatternInstanceElement filterAttElement)
		{
			base.ConfigureFilter(filterAttElement);
			// The suffix is appended after base configuration has run, so a name such as
			// CustomerName becomes CustomerName_Column.
			filterAttElement.Attributes["name"] = filterAttElement.Attributes["name"] + "_Column";
			filterAttElement.Attributes.SetPropertyValue("displayIn", FilterDisplayIn_Enum.Column);
		}

		protected override bool FilterExistsForAttribute()
		{
			// The filter container is searched under the grandparent of the base element; when no
			// Filter child exists there, no column filter is reported.
			var contextElement = BaseElement.Parent.Parent.Children.FirstOrDefault( c=>c.Type == "Filter");
			if(contextElement != null){
				var filterList = contextElement.SelectElements("//filterAttribute").Where(f=>f.Attributes.GetPropertyValue<FilterDisplayIn_Enum>("displayIn") == FilterDisplayIn_Enum.Column)
													.Select(f=>f.Attributes["basedOnReference"] as KBObjectReference);
				var att = BaseElement.Attributes["attributeReference"] as KBObjectReference;
				// A match needs both the key Id and the key Type to be equal.
				return (from k in filterList
						where k.EntityKey.Id == att.EntityKey.Id
						&& k.EntityKey.Type == att.EntityKey.Type
						select k).Any();
			}
			return false;
		}
	}
}
