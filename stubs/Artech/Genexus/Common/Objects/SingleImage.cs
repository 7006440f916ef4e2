// Stand-in for the host IDE SDK: one picture file: its data and options.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Common;
using Artech.Common.Properties;

namespace Artech.Genexus.Common.Objects
{
    public class SingleImage : PropertiesObject
    {
        public SingleImage(KBModel model, byte[] data)
        {
            Model = model;
            Data = new BinaryStream(data);
        }

        public KBModel Model { get; }
        public BinaryStream Data { get; set; }
        public string FileName { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }

        public SingleImage Clone() => new SingleImage(Model, Data.ToArray()) { FileName = FileName, Name = Name, Description = Description };

        public void LoadFile(string path)
        {
            Data = new BinaryStream(System.IO.File.ReadAllBytes(path));
            FileName = path;
        }

        public void SaveToFile(string path) => System.IO.File.WriteAllBytes(path, Data.ToArray());

        public static SingleImage FromFile(KBModel model, string path) => new SingleImage(model, System.IO.File.ReadAllBytes(path)) { FileName = path };

        public static SingleImage FromStream(KBModel model, System.IO.Stream stream)
        {
            using (var ms = new System.IO.MemoryStream())
            {
                stream.CopyTo(ms);
                return new SingleImage(model, ms.ToArray());
            }
        }

        /// <summary>The picture decoded.</summary>
        public SingleImageContent GetImage() => new SingleImageContent(System.Drawing.Image.FromStream(Data.GetStream()));
    }
}
