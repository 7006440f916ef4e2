/*
 * Holds one predefined wizard choice (code, name, long description, sample image path) and works
 * out which preview image path to show. When a requested color differs from the accent color the
 * sample PNG was drawn in, the sample is recolored and saved as a PNG in the temp folder. The
 * resulting path is cached, so the color given on the first call decides the image for all later
 * calls.
 */
using LanviRa.Utils.ImageHandling;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace LanviRa.Utils.UI.HtmlWizard.PredefinedOptions
{
    public class WizardPredefinedOption
    {
        /// <summary>
        /// Caches the path returned by ImageToShow; once it is set, later colorValue arguments are
        /// ignored.
        /// </summary>
        private string _imageToShow;

        public const string _wizardImages = "InstanceWizardImages";

        #region Instance Properties

        private readonly string _description;

        public string Description
        {
            get { return _description; }
        }

        private readonly string _longDescription;

        public string LongDescription
        {
            get { return _longDescription; }
        }

        private readonly string _code;

        public string Code
        {
            get { return _code; }
        }

        private string _sampleImagePath;

        public string SampleImagePath
        {
            get { return _sampleImagePath; }
            set { _sampleImagePath = value; }
        }


        #endregion

        #region Instance Methods

        public WizardPredefinedOption(string optionCode, string optionName, string optionLongDescription,
                                      string sampleImageName)
        {
            _longDescription = optionLongDescription;
            _description = optionName;
            _code = optionCode;
            // ImageToShow loads this value directly as a bitmap file, so it must be a readable
            // image path.
            this.SampleImagePath = sampleImageName;
        }

        public string ImageToShow(string colorValue)
        {
            if (String.IsNullOrEmpty(_imageToShow))
            {
                _imageToShow = SampleImagePath;
                // A null color keeps the unmodified sample path.
                if (colorValue != null)
                {
                    Color t = HtmlColorMap.ColorFromRGBA(colorValue);
                    // If the parsed color equals the accent color, the sample already looks right
                    // and is not copied.
                    if (!Constants.ColorsContants.LanviRaAccentColor_PreviewImageValue.Equals(t))
                    {
                        // The temp folder path plus the sample's file name, so options whose
                        // samples share a file name save to the same temp file.
                        string newImagePath = Path.GetTempPath() + Path.GetFileName(this.SampleImagePath);
                        Bitmap image = ImageColorChanger.ChangePngImageColor(new Bitmap(this.SampleImagePath),
                                                                             Constants.ColorsContants
                                                                                      .LanviRaAccentColor_PreviewImageValue,
                                                                             t);
                        image.Save(newImagePath, ImageFormat.Png);
                        _imageToShow = newImagePath;
                    }
                }
            }
            return _imageToShow;
        }

        #endregion
    }
}
