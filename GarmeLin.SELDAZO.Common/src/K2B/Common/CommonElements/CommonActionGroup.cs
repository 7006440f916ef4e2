/*
 * Defines the abstract base for a group of actions shown together in a grid column. Subclasses
 * provide the name, caption, layout, members and position in the grid, and this class derives the
 * column's CSS class and exposes the members through the grid-column interfaces.
 * CommonAction.GetImplementation looks up its own entry inside such a group by name.
 */
using System.Collections.Generic;
using Artech.Common.Collections;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Objects;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common;
using GarmeLin.SELDAZO.Common;

namespace GarmeLin.SELDAZO.Common.CommonElements
{
	public abstract class CommonActionGroup : IStandardGridActionGroupColumn, IStandardGridColumn
	{
		public abstract string GetName();
		public abstract string GetCaption();
		public abstract string GetLayout();
		public abstract IBaseCollection<CommonAction> GetActionsInGroup();
		public abstract IK2BInstance GetK2BInstance();

		public string GetGridActionColumnClass()
		{
			// The class depends only on the group's position in the grid, as mapped by the shared
			// actions helper.
			return Jalnora.SELDAZO.Common.CommonGenerationHelpers.Actions.GetColumnClassForGridActionsInActionGroup(GetActionGroupPositionInGrid());
		}
		public IEnumerable<IStandardGridActionGroupMember> GetMemberActions()
		{
			// Returns the same collection typed as group members, which works because CommonAction
			// implements IStandardGridActionGroupMember.
			return GetActionsInGroup();
		}

		public bool IsVisible
		{
			get
			{
				// Groups always report visible, unlike individual actions.
				return true;
			}
		}

		public abstract int GetActionGroupPositionInGrid();
	}
}
