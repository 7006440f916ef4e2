/*
 * Read-only grid settings that extend IGridDisplaySettings with paging options and with how the
 * search button and the four paging buttons look. Each button has a caption, a tooltip and an
 * image, and the image is given both as an Image object and as an image name.
 */
using Artech.Genexus.Common.Objects;

namespace GarmeLin.SELDAZO.Common.SettingInterfaces
{
	public interface IGridSettings : IGridDisplaySettings
	{
		int Page { get; }
		bool SaveGridState { get; }
		bool DisplayPageCount { get; }
		bool AutomaticRefresh { get; }
		string SearchButtonCaption { get; }
		string SearchButtonTooltip { get; }
		Image SearchButtonImage { get; }
		string SearchButtonImageName { get; }
		string FirstButtonCaption { get; }
		string FirstButtonTooltip { get; }
		Image FirstButtonImage { get; }
		string FirstButtonImageName { get; }
		/// <summary>
		/// Only the four paging buttons add a second image and name pair for their disabled state;
		/// the search button has none.
		/// </summary>
		Image FirstButtonDisableImage { get; }
		string FirstButtonDisableImageName { get; }
		string LastButtonCaption { get; }
		string LastButtonTooltip { get; }
		Image LastButtonImage { get; }
		string LastButtonImageName { get; }
		Image LastButtonDisableImage { get; }
		string LastButtonDisableImageName { get; }
		string NextButtonCaption { get; }
		string NextButtonTooltip { get; }
		Image NextButtonImage { get; }
		string NextButtonImageName { get; }
		Image NextButtonDisableImage { get; }
		string NextButtonDisableImageName { get; }
		string PreviousButtonCaption { get; }
		string PreviousButtonTooltip { get; }
		Image PreviousButtonImage { get; }
		string PreviousButtonImageName { get; }
		Image PreviousButtonDisableImage { get; }
		string PreviousButtonDisableImageName { get; }

		string ActionsLayout { get; }
	}
}
