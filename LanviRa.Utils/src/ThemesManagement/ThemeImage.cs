/*
 * Pairs an image name with a color name, as read from Image elements by Definitions.Images.
 */
namespace LanviRa.Utils.ThemesManagement
{
    public class ThemeImage
    {
        public string Name { get; set; }
        public string Color { get; set; }

        public ThemeImage(string name, string color)
        {
            Name = name;
            Color = color;
        }
    }
}
