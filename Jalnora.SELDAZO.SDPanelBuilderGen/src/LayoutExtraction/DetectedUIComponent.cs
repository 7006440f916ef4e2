/*
 * Holds one detected UI component's type, control name, internal name and a layout-use flag, all
 * set by the constructor and still writable afterwards.
 */
namespace Jalnora.SELDAZO.SDPanelBuilderGen.LayoutExtraction
{
    public class DetectedUIComponent
    {
        public string Type { get; set; }
        public string ControlName { get; set; }
        public bool UseInLayout { get; set; }
        public string InternalName { get; set; }

        /// <summary>
        /// Copies each argument as given, with no null or empty checks.
        /// </summary>
        public DetectedUIComponent(string type, string controlName, bool useInLayout, string internalName)
        {
            Type = type;
            ControlName = controlName;
            UseInLayout = useInLayout;
            InternalName = internalName;
        }
    }
}
