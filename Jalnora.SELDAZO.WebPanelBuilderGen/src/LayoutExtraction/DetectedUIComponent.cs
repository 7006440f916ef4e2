/*
 * Holds four plain values describing one detected UI component: its type, control name, internal
 * name and a flag for whether it is used in layout.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.LayoutExtraction
{
	public class DetectedUIComponent
	{
		private string type;

		private string controlName;

		private bool useInLayout;

		private string internalName;

		public string Type
		{
			get
			{
				return type;
			}
			set
			{
				type = value;
			}
		}

		public string ControlName
		{
			get
			{
				return controlName;
			}
			set
			{
				controlName = value;
			}
		}

		public bool UseInLayout
		{
			get
			{
				return useInLayout;
			}
			set
			{
				useInLayout = value;
			}
		}

		public string InternalName
		{
			get
			{
				return internalName;
			}
			set
			{
				internalName = value;
			}
		}

		/// <summary>
		/// Assigns each argument through its property without checks, so null or empty strings are
		/// stored as given, and any value can be replaced later through the setters.
		/// </summary>
		public DetectedUIComponent(string type, string controlName, bool useInLayout, string internalName)
		{
			UseInLayout = useInLayout;
			ControlName = controlName;
			InternalName = internalName;
			Type = type;
		}
	}
}
