using System.Collections.Generic;
using System.Xml.Serialization;

namespace Cyvanix.Dornetro
{
    /// <summary>
    /// A part of a model drawn with one material: IndexCount indices from IndexStart.
    /// </summary>
    public class Mesh : Element
    {
        public Material Material { get; set; }
        public int VertexStart { get; set; }
        public int VertexCount { get; set; }
        public int IndexStart { get; set; }
        public int IndexCount { get; set; }
        public bool Visible { get; set; }
        public bool ReceiveShadowEnabled { get; set; }
        public List<HullLayer> HullLayers { get; set; }

        /// <summary>
        /// False while meshes of a higher hull level cover all this mesh's hull components.
        /// </summary>
        [XmlIgnore]
        public bool VisibleHull { get; set; }

        public Mesh()
        {
            Visible = true;
            VisibleHull = true;
            ReceiveShadowEnabled = true;
            HullLayers = new List<HullLayer>();
        }

        /// <summary>
        /// Resolves the material's images from the context's document.
        /// </summary>
        public void Validate(RenderingContext context)
        {
            if (Material != null)
            {
                Material.Validate(context);
            }
        }

        /// <summary>
        /// Sets VertexStart and VertexCount to the vertices this mesh's indices use.
        /// </summary>
        public void UpdateVertexRange(Model model)
        {
            int min = int.MaxValue, max = -1;
            for (int i = IndexStart, n = IndexStart + IndexCount; i < n; i++)
            {
                var index = model.Indices[i];
                min = System.Math.Min(min, index);
                max = System.Math.Max(max, index);
            }
            VertexStart = max < 0 ? 0 : min;
            VertexCount = max < 0 ? 0 : max - min + 1;
        }
    }

    /// <summary>
    /// What meshes are validated against: the document whose images they use.
    /// </summary>
    public class RenderingContext
    {
        public Document CurrentDocument { get; set; }
    }

    public enum DrawingStyle
    {
        Default,
        Unlit,
    }
}
