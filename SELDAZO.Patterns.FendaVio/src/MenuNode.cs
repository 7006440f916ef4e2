/*
 * Base for nodes of the menu tree that produce menu code, security code and subroutines for a
 * MenuProcedure at a given nesting level.
 */
using Artech.Common.Collections;

namespace SELDAZO.Patterns.FendaVio
{
	public abstract class MenuNode
	{
		public abstract int GetSecurityCode(out string securityCode, out string securitySubroutine, int currentSecurityIndex, BaseCollection<string> allSubroutines);

		public abstract string GetMenuCode(int currentLevel, MenuProcedure menuProcedure);

		/// <summary>
		/// Returns no subroutines unless a subclass overrides it.
		/// </summary>
		public virtual string GetMenuSubroutines(int currentLevel, MenuProcedure menuProcedure)
		{
			return string.Empty;
		}
	}
}
