/*
 * Adds a filter for the selected attribute to a pattern instance from the editor. Query shows the
 * command only for an element whose parent is an Attributes node under a WorkWith or SubWorkWith
 * node, and enables it only while FilterExistsForAttribute finds no matching filter. Exec finds or
 * creates the Filter container, appends a filterAttribute element based on the attribute, and lets
 * subclasses adjust it through ConfigureFilter.
 */
using System;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.ControlResolver;
using Artech.Architecture.UI.Framework.Editor;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.UI.Editor;
using Artech.Udm.Framework;
using LanviRa.Resources;



namespace GarmeLin.GarroTix.Editor
{
	class CommandAddFilterForAttribute: PatternEditorCommand
	{
		public override string Text
		{
			get { return Resources.Messages.CmdAddFilterForAttribute; }
		}

		public override System.Drawing.Image Image
		{
			get { return Icons.Filters.ToBitmap(); }
		}

		public override void Exec(CommandData cmdData)
		{
			// The Filter container is a sibling of the Attributes node, so it is searched for
			// among the grandparent's children.
			PatternInstanceElement filtersBase = null;
			if (this.BaseElement.Parent != null && this.BaseElement.Parent.Parent != null && this.BaseElement.Parent.Parent.Children != null)
				filtersBase = this.BaseElement.Parent.Parent.Children.FirstOrDefault(c => c.Type == "Filter");

			if (filtersBase == null && this.BaseElement.Parent.Type == "Attributes" && (this.BaseElement.Parent.Parent.Type == "WorkWith" || this.BaseElement.Parent.Parent.Type == "SubWorkWith"))
				filtersBase = this.BaseElement.Parent.Parent.Children.AddNewElement("filter");

			Jalnora.Genexus.Common.Objects.Attribute attribute;
			// The attribute is read inside the condition. When it is not an Attribute or no
			// container was found, nothing is added.
			if (filtersBase != null && (attribute = this.BaseElement.Attributes["attribute"] as Jalnora.Genexus.Common.Objects.Attribute) != null)
			{
				PatternInstanceElement filter = filtersBase.Children.AddNewElement("filterAttribute");
				filter.Attributes["name"] = attribute.Name;
				filter.Attributes["basedOn"] = attribute;
				// Runs before allValue and filterType are set, so those two values replace
				// whatever an override writes to the same keys.
				this.ConfigureFilter(filter);

				if (attribute.GetPropertyValue<int>("ControlType") == 0)
					filter.Attributes["allValue"] = true;
				// Only DATE and DATETIME attributes get a DateRange filter. Other types keep the
				// element's default filterType.
				switch (attribute.Type)
				{
					case Jalnora.Genexus.Common.eDBType.DATE:
					case Jalnora.Genexus.Common.eDBType.DATETIME:
						filter.Attributes["filterType"] = "DateRange";
						break;
				}
			}
		}
		
		protected virtual void ConfigureFilter(PatternInstanceElement filterAttElement) { }

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			base.Query(cmdData, status);

			if (this.BaseElement.Parent.Type == "Attributes" && (this.BaseElement.Parent.Parent.Type == "WorkWith" || this.BaseElement.Parent.Parent.Type == "SubWorkWith"))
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
		/// A filter matches when its basedOnReference has the same entity key Id and Type as the
		/// element's attributeReference. Filters whose displayIn differs from the enum's default
		/// value are ignored.
		/// </summary>
		protected virtual bool FilterExistsForAttribute()
		{
			PatternInstanceElement filtersBase = this.BaseElement.Parent.Parent.Children.FirstOrDefault(c => c.Type == "Filter");
			if (filtersBase != null)
			{
				Jalnora.Architecture.Common.Objects.KBObjectReference attKey = this.BaseElement.Attributes["attributeReference"] as Jalnora.Architecture.Common.Objects.KBObjectReference;
				return filtersBase.SelectElements("//filterAttribute").Where(f => ((PropertiesObject)f.Attributes).GetPropertyValue<Jalnora.SELDAZO.Common.FilterDisplayIn_Enum>("displayIn") == default(Jalnora.SELDAZO.Common.FilterDisplayIn_Enum)).Select(f => ((PropertiesObject)f.Attributes)["basedOnReference"] as Jalnora.Architecture.Common.Objects.KBObjectReference).Any(k => k.EntityKey.Id == attKey.EntityKey.Id && k.EntityKey.Type==attKey.EntityKey.Type);

			}
			else
				return false;
		}
	}
}
