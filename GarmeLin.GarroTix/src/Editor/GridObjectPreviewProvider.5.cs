/*
 * Supplies preview data for a pattern instance by overriding hooks of GarroTixPreviewProvider. It
 * returns fixed names for the variables and web form DKT, takes action group metadata from the
 * instance element, and lists the controls to hide for filters not marked visible.
 */
using Jalnora.Architecture.UI.Framework.Preview;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts.SDPanel;
using Jalnora.Packages.Patterns.Engine;
using Jalnora.Packages.Patterns.Objects;
using GarmeLin.GarroTix.Resources;
using LanviRa.Utils.Preview;
using System.Collections.Generic;
using System.Linq;

using System.ComponentModel;
using Jalnora.Common;
using Microsoft.Win32;
using Jalnora.SELDAZO.Common.Helpers;

namespace GarmeLin.GarroTix.Editor
{
	public class GridObjectPreviewProvider : GarroTixPreviewProvider
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public GridObjectPreviewProvider(PatternInstanceElement e)
			: base(e)
		{
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string GetVariablesDKT()
		{
			// Constant, whatever the element holds.
			return "AllObjectVariables";
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string GetWebFormDKT()
		{
			return "BaseGridObjectWebForm";
		}

		/// <summary>
		/// The value argument is ignored, so every call gets the same action groups, built from the
		/// whole m_element.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected override IEnumerable<ActionGroupPreviewMetadata> GetActionGroupsForGrid(string value)
		{
			return ExtractActionGroupMetadata(m_element);
		}

		/// <summary>
		/// Filters are matched by the //filterAttribute path, the element name
		/// CommandAddFilterVariable creates, so a filter it adds is hidden here once its visible
		/// property is false.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected override List<string> GetInvisibleControlNames()
		{
			// Each hidden filterAttribute yields two names, the variable "&Name" and its container
			// "LanviRaTable_AttributeContainerName"; a filter named Country hides "&Country"
			// and "LanviRaTable_AttributeContainerCountry". Visible filters add nothing, so
			// no filters gives an empty list.
			return m_element.SelectElements("//filterAttribute").Where(v => !v.Attributes.GetPropertyValue<bool>("visible")).SelectMany(v =>
			{
				return new[] {
					"&" + v.Attributes.GetPropertyValue<string>("name"),
					$"LanviRaTable_AttributeContainer{v.Attributes.GetPropertyValue<string>("name")}"
					};
			}).ToList();
		}
	}
}
