/*
 * Common contract for the menu and its submenus. It lets the scan command read a level's base
 * module, entries and submenus, and add or remove panels and submenus, without knowing which kind
 * of level it holds.
 */
using Artech.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Packages.Patterns.Objects;
using Artech.Genexus.Common.Objects;

namespace SELDAZO.Patterns.FendaVio
{
    public interface MenuLevel
    {
        BaseCollection<WebPanel> GetAllWebObjects();

        BaseCollection<WebObjectElement> GetScanObjects();
        
        Module GetBaseModule();

        void AddWebObjectByScan(WebPanel webPanel);

        IBaseCollection<SubMenuElement> SubMenus();

        void RemoveWebObject(WebObjectElement webObject);

        MenuLevel AddSubMenuByScan(string subMenuCode);
    }
}
