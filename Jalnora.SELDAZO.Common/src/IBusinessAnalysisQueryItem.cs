/*
 * Describes one query item: its QueryObject, title, icon, code, collapse settings, position and
 * extra conditions; IBusinessAnalysisView.QueryObjectItems returns a sequence of them.
 */
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Report;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common
{
	public interface IBusinessAnalysisQueryItem
	{
		Artech.GXplorer.Common.Objects.QueryObject QueryObject { get; } 
		string Title { get; }
		Image Icon { get; }
		string Code { get; }
		bool Collapsible { get;  }
		bool StartCollapsed { get;  }
		ComponentPosition ComponentPosition { get; }
		string AdditionalConditions { get; }
	}

}
