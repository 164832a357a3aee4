using System.Xml.Serialization;

namespace Cyvanix.Dornetro
{
    /// <summary>
    /// Surface of a mesh. Texture and Normal name images of the document; Validate resolves them
    /// into TextureImage and NormalImage after Invalidate.
    /// </summary>
    public class Material : Element
    {
        public string Texture { get; set; }
        public string Normal { get; set; }
        public RefVector3 DiffuseColor { get; set; }
        public RefVector3 AmbientColor { get; set; }
        public RefVector3 SpecularColor { get; set; }
        public RefVector3 EmissiveColor { get; set; }
        public float SpecularPower { get; set; }
        public float Alpha { get; set; }

        [XmlIgnore]
        public Image TextureImage { get; set; }
        [XmlIgnore]
        public Image NormalImage { get; set; }

        bool valid;

        public Material()
        {
            DiffuseColor = Vector3Helper.One;
            AmbientColor = Vector3Helper.Zero;
            SpecularColor = Vector3Helper.One;
            EmissiveColor = Vector3Helper.Zero;
            SpecularPower = 16;
            Alpha = 1;
        }

        public void Invalidate()
        {
            valid = false;
        }

        /// <summary>
        /// An image the document lacks keeps the one already set.
        /// </summary>
        public void Validate(RenderingContext context)
        {
            if (valid || context == null || context.CurrentDocument == null)
            {
                return;
            }
            TextureImage = Helper.Find(context.CurrentDocument.Images, Texture) ?? TextureImage;
            NormalImage = Helper.Find(context.CurrentDocument.Images, Normal) ?? NormalImage;
            valid = true;
        }
    }
}
