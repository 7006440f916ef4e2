// The kind of menu procedure the menu code is generated for, which the element classes take
// as a parameter. Its members are those the elements call; the two kinds are the
// procedures the menu's resolvers name: the static load procedure (procedureName), which builds the
// menu and leaves out the programs the user may not run, and the initialization procedure
// (initializationProcedureName), which builds the whole menu with no security call. Each kind is the template of
// its procedure's parts, as the definition names it: the menu's code, its variables and the rule returning the menu.
using System.Collections.Generic;
using System.Text;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using LanviRa.Utils;

namespace SELDAZO.Patterns.FendaVio
{
	public abstract class MenuProcedure : IPatternTemplate
	{
		public string Generate(InstanceObject instanceObject, string partName)
		{
			FendaVioInstance instance = FendaVioInstance.Load(instanceObject.Instance);
			switch (partName)
			{
				case "Procedure":
					return instance.GetMenuCode(this);
				case "Variables":
					return "<Variables>" + instance.GetMenuVariables(this) + "</Variables>";
				default:
					return "parm(out:&MenuLevel0);";
			}
		}

		/// <summary>Whether the procedure checks the menu's activities (K2BIsAuthorizedActivityList) and adds only the authorized programs.</summary>
		public abstract bool CallSecurityProcedure();

		/// <summary>Whether an included menu instance generates a procedure of this kind, which this one then calls.</summary>
		public abstract bool HasProcedureToCall(FendaVioInstance instance);

		/// <summary>Whether a procedure of this kind calls an included menu's static load procedure.</summary>
		public abstract bool HasProcedureToCall();

		public abstract string GetIncludedMenuProcedureToCall(FendaVioInstance instance);

		/// <summary>The menu property that makes an instance generate a procedure of this kind.</summary>
		public abstract string GetHasProcedurePropertyName();

		public string SDTMainMenuName()
		{
			return BasicObjectNames.SDTNames.MultiLevelMenu;
		}

		public string SDTITemName()
		{
			return BasicObjectNames.SDTNames.MultiLevelMenuItem;
		}

		public string IncludedMenuVariableBasedOn()
		{
			return SDTMainMenuName();
		}

		public string IncludedMenuItemVariableBasedOn()
		{
			return SDTITemName();
		}

		/// <summary>An included menu's procedure returns the level collection itself, so its items are walked directly.</summary>
		public string IncludedMenuCollectionLevel()
		{
			return "";
		}

		/// <summary>The procedure that sets a menu item's visibility on each screen size.</summary>
		public string SetShowInProcedure()
		{
			return "SELDAZOMenuItemSetShowIn";
		}

		public void AddVariables(Dictionary<string, string> variables)
		{
			variables.Add("MenuItem", Artech.Genexus.Common.Helpers.Variables.Sdt("MenuItem", SDTITemName()));
		}

		/// <summary>The menu procedure returns the menu in its parameter, so nothing follows the menu's code.</summary>
		public void AddMenuEndCode(StringBuilder menuCode, string instanceName)
		{
		}

		/// <summary>
		/// Adds the web object's program to the level: its code, title, link with the arguments and image; a
		/// program whose activity is checked is added only when authorized, and one with a condition only when
		/// the condition holds.
		/// </summary>
		public string GetMenuAddProgramCall(WebObjectElement webObject, string linkArg, string args, string menuLevelObject)
		{
			StringBuilder sb = new StringBuilder();
			int conditions = 0;
			if (CallSecurityProcedure() && webObject.SecurityIndex > 0)
			{
				sb.AppendLine(string.Format("If &ActivityList.Item({0}).IsAuthorized", webObject.SecurityIndex));
				conditions++;
			}
			if (!string.IsNullOrEmpty(webObject.Condition))
			{
				sb.AppendLine("If " + webObject.Condition);
				conditions++;
			}
			sb.AppendLine("&MenuItem = new()");
			sb.AppendLine("&MenuItem.Code = !" + LanviRa.Utils.Helpers.Strings.DelimitText(webObject.Code));
			sb.AppendLine("&MenuItem.Title = " + LanviRa.Utils.Helpers.Strings.DelimitText(webObject.Description));
			sb.AppendLine(string.Format("&MenuItem.Link = {0}.Link({1})", webObject.GxobjectName, args));
			sb.AppendLine("&MenuItem.ImageUrl = " + linkArg);
			if (!string.IsNullOrEmpty(webObject.ImageClass))
				sb.AppendLine("&MenuItem.ImageClass = !'" + webObject.ImageClass + "'");
			sb.AppendLine(string.Format("{0}.Call({1}, {2}, {3}, {4}, &MenuItem)", SetShowInProcedure(), webObject.ShowInExtraSmall, webObject.ShowInSmall, webObject.ShowInMedium, webObject.ShowInLarge));
			sb.AppendLine(menuLevelObject + ".Add(&MenuItem)");
			for (int i = 0; i < conditions; i++)
				sb.AppendLine("EndIf");
			return sb.ToString();
		}
	}

	/// <summary>The static load procedure (the menu's procedureName).</summary>
	public class StaticMenuLoadProcedure : MenuProcedure
	{
		public override bool CallSecurityProcedure()
		{
			return true;
		}

		public override bool HasProcedureToCall(FendaVioInstance instance)
		{
			return instance.Menu.GenerateStaticLoadMenuProcedure;
		}

		public override bool HasProcedureToCall()
		{
			return true;
		}

		public override string GetIncludedMenuProcedureToCall(FendaVioInstance instance)
		{
			return instance.Menu.ProcedureName;
		}

		public override string GetHasProcedurePropertyName()
		{
			return InstanceAttributes.Menu.GenerateStaticLoadMenuProcedure;
		}
	}

	/// <summary>The initialization procedure (the menu's initializationProcedureName).</summary>
	public class MenuInitializationProcedure : MenuProcedure
	{
		public override bool CallSecurityProcedure()
		{
			return false;
		}

		public override bool HasProcedureToCall(FendaVioInstance instance)
		{
			return instance.Menu.GenerateInitializationProcedure;
		}

		public override bool HasProcedureToCall()
		{
			return true;
		}

		public override string GetIncludedMenuProcedureToCall(FendaVioInstance instance)
		{
			return instance.Menu.InitializationProcedureName;
		}

		public override string GetHasProcedurePropertyName()
		{
			return InstanceAttributes.Menu.GenerateInitializationProcedure;
		}
	}
}
