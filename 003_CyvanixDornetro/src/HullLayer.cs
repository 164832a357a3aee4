using System;
using System.Collections.Generic;
using System.Linq;

namespace Cyvanix.Dornetro
{
    /// <summary>
    /// Places a mesh on a hull (a body region such as the torso) at a level: a mesh of a higher
    /// level on the same hull component covers those below it.
    /// </summary>
    public class HullLayer
    {
        public Hull Hull { get; set; }
        public int Level { get; set; }
        public HullComponents Components { get; set; }

        public string Name { get { return Hull == null ? null : Hull.Name; } }
    }

    /// <summary>
    /// Parts of a hull, as flags.
    /// </summary>
    [Flags]
    public enum HullComponents
    {
        x = 1,
        y = 2,
        xy = 3,
        z = 4,
        xz = 5,
        yz = 6,
        xyz = 7,
        w = 8,
        xw = 9,
        yw = 10,
        xyw = 11,
        zw = 12,
        xzw = 13,
        yzw = 14,
        xyzw = 15,
    }

    /// <summary>
    /// Works out which meshes hulls hide.
    /// </summary>
    public class HullStates
    {
        /// <summary>
        /// A mesh stays visible when, on some hull component it covers, no visible mesh has a
        /// higher level; a mesh with no hull layers is always visible. Hulls are told apart by name.
        /// </summary>
        public void Validate(Model model)
        {
            var top = new Dictionary<Tuple<string, int>, int>();
            foreach (var layer in model.Meshes.Where(i => i.Visible).SelectMany(i => i.HullLayers))
            {
                foreach (var bit in Bits(layer.Components))
                {
                    var key = Tuple.Create(layer.Name, bit);
                    int level;
                    top[key] = top.TryGetValue(key, out level) ? Math.Max(level, layer.Level) : layer.Level;
                }
            }
            foreach (var mesh in model.Meshes)
            {
                mesh.VisibleHull = mesh.HullLayers.Count == 0 || mesh.HullLayers.Any(layer => Bits(layer.Components).Any(bit => top.GetValueOrDefault(Tuple.Create(layer.Name, bit), int.MinValue) <= layer.Level));
            }
        }

        static IEnumerable<int> Bits(HullComponents components)
        {
            return Enumerable.Range(0, 4).Where(i => ((int)components & (1 << i)) != 0);
        }
    }
}
