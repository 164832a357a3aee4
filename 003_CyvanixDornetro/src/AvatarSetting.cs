/*
 * Describes one named edit to loaded models (a color, a texture, a shared material or a morph
 * weight) as three strings, and applies it through Apply, which dispatches on Method. Target is a
 * name prefix matched against mesh names, or morph default names, across every model of the
 * document. Source is read per method as an "r,g,b" triple, a single float, a texture and image
 * name, or a mesh-name prefix to take a material from. The static Create methods build
 * diffuse-color and eye-texture settings whose Source uses the same invariant-culture triple
 * format that the color setters parse.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Xml.Serialization;
using System.Globalization;
using Debug=UnityEngine.Debug;
using System.Diagnostics;

namespace Cyvanix.Dornetro
{
    /// <summary>
    /// Sets materials and morphs
    /// </summary>
    public class AvatarSetting
    {
        /// <summary>
        /// Name of the method to apply.
        /// </summary>
        public string Method { get; set; }

        /// <summary>
        /// Target of value.
        /// </summary>
        public string Target { get; set; }

        /// <summary>
        /// Source value or file path.
        /// </summary>
        public string Source { get; set; }

        /// <summary>
        /// Sets the material diffuse color.
        /// </summary>
        /// <param name="document">The document.</param>
        public void SetMaterialDiffuseColor(Document document)
        {
            // Uses Target as the mesh-name prefix; the overload below takes the prefix explicitly.
            SetMaterialDiffuseColor(document, Target);
        }

        /// <summary>
        /// Sets the material diffuse color.
        /// </summary>
        /// <param name="document">The document.</param>
        public void SetMaterialDiffuseColor(Document document, string startsWith)
        {
            // Source must hold at least three comma-separated numbers in invariant culture; for
            // example, "0.5,0.25,1" gives (0.5, 0.25, 1). Fewer parts throw
            // IndexOutOfRangeException, non-numbers throw FormatException, and extra parts are
            // ignored.
            var parts = Source.Split(',');
            var color = new Vector3(float.Parse(parts[0], CultureInfo.InvariantCulture), float.Parse(parts[1], CultureInfo.InvariantCulture), float.Parse(parts[2], CultureInfo.InvariantCulture));
            foreach (var model in document.Models)
            {
                var meshes = model.Meshes;
                // StartsWith(string) compares using the current culture; every matching mesh in
                // every model gets the same color.
                foreach (var item in meshes.Where(item => item.Name.StartsWith(startsWith)))
                {
                    item.Material.DiffuseColor = color;
                    item.Material.Invalidate();
                }
            }
        }

        /// <summary>
        /// Sets the morph amount.
        /// </summary>
        /// <param name="document">The document.</param>
        public void SetMorphAmount(Document document)
        {
            // Source is one invariant-culture float, such as "0.75"; a morph matches when its
            // default name starts with Target, and all matches get the same weight.
            var weight = float.Parse(Source, CultureInfo.InvariantCulture);
            foreach (var model in document.Models)
            {
                var morphs = model.Morphs;
                foreach (var item in from item in morphs
                                     where item.Names.Default.StartsWith(Target)
                                     select item)
                {
                    item.Weight = weight;
                }
            }
        }

        /// <summary>
        /// Sets the material ambient color.
        /// </summary>
        /// <param name="document">The document.</param>
        public void SetMaterialAmbientColor(Document document)
        {
            SetMaterialAmbientColor(document, Target);
        }

        /// <summary>
        /// Sets the material ambient color.
        /// </summary>
        /// <param name="document">The document.</param>
        public void SetMaterialAmbientColor(Document document, string startsWith)
        {
            // Same parsing and prefix matching as the diffuse setter, writing AmbientColor
            // instead.
            var parts = Source.Split(',');
            var color = new Vector3(float.Parse(parts[0], CultureInfo.InvariantCulture), float.Parse(parts[1], CultureInfo.InvariantCulture), float.Parse(parts[2], CultureInfo.InvariantCulture));
            foreach (var model in document.Models)
            {
                var meshes = model.Meshes;
                foreach (var item in meshes.Where(item => item.Name.StartsWith(startsWith)))
                {
                    item.Material.AmbientColor = color;
                    item.Material.Invalidate();
                }
            }
        }

        /// <summary>
        /// Sets the material specular color.
        /// </summary>
        /// <param name="document">The document.</param>
        public void SetMaterialSpecularColor(Document document)
        {
            SetMaterialSpecularColor(document, Target);
        }

        /// <summary>
        /// Sets the material specular color.
        /// </summary>
        /// <param name="document">The document.</param>
        public void SetMaterialSpecularColor(Document document, string startsWith)
        {
            // Same parsing and prefix matching as the diffuse setter, writing SpecularColor
            // instead.
            var parts = Source.Split(',');
            var color = new Vector3(float.Parse(parts[0], CultureInfo.InvariantCulture), float.Parse(parts[1], CultureInfo.InvariantCulture), float.Parse(parts[2], CultureInfo.InvariantCulture));
            foreach (var model in document.Models)
            {
                var meshes = model.Meshes;
                foreach (var item in meshes.Where(item => item.Name.StartsWith(startsWith)))
                {
                    item.Material.SpecularColor = color;
                    item.Material.Invalidate();
                }
            }
        }


        /// <summary>
        /// Sets the material texture.
        /// </summary>
        /// <param name="document">The document.</param>
        public void SetMaterialTexture(Document document, Document sourceDocument)
        {
            var startsWith = Target;

            // Unlike the color setters, this returns early when Models is null. Source serves both
            // as the stored texture name and as the key looked up in sourceDocument.Images.
            if (document.Models == null)
                return;
            document.Models.ForEach(model =>
                {
                    foreach (var item in model.Meshes.Where(
                        item => item.Name.StartsWith(startsWith)))
                    {
                        item.Material.Texture = Source;
                        item.Material.TextureImage = Helper.Find(sourceDocument.Images, Source);
                        item.Material.Invalidate();
                    }
                });
        }

        /// <summary>
        /// Benchmark reports its timings through this wrapper around Unity's Debug.Log.
        /// </summary>
        internal static void Log(string text)
        {
            Debug.Log(text);
        }

        internal static void LogWarning(string text)
        {
            Debug.LogWarning(text);
        }

        /// <summary>
        /// References the material.
        /// </summary>
        /// <param name="document">The document.</param>
        public void ReferenceMaterial(Document document, Document sourceDocument)
        {
            if (document.Models == null)
                return;

            // Source here is a mesh-name prefix in sourceDocument; the material returned for it is
            // assigned to each target mesh whose name starts with Target.
            var material = sourceDocument.FirstMaterialOrDefaultByMeshNameStartsWith(Source);
            if (material == null)
            {
                // ToString supplies Method, Source and Target, so the warning identifies which
                // setting failed.
                LogWarning(String.Format("ReferenceMaterial: Material not found at {0}", ToString()));
                return;
            }
            var totalCount = 0;
            foreach (var model in document.Models)
            {
                var meshes = model.Meshes;
                foreach (var item in meshes.Where(item => item.Name.StartsWith(Target)))
                {
                    item.Material = material;
                    item.Material.Invalidate();
                    totalCount++;
                }
            }
            // A zero count means no mesh name started with Target; this is logged as a warning and
            // does not stop anything.
            if (totalCount == 0)
            {
                LogWarning(String.Format("ReferenceMaterial: target not found at {0}", ToString()));
            }
        }

        /// <summary>
        /// Applies the specified document.
        /// </summary>
        /// <param name="document">The document.</param>
        public void Apply(Document document, Document sourceDocument)
        {
            // A null or unrecognized Method does nothing. ReferenceMaterial receives document for
            // both arguments, so its material is looked up in the document it edits, while
            // SetMaterialTexture reads images from sourceDocument.
            if (Method == null)
                return;
            switch (Method)
            {
                case "SetMaterialAmbientColor": SetMaterialAmbientColor(document); break;
                case "SetMaterialDiffuseColor": SetMaterialDiffuseColor(document); break;
                case "SetMaterialSpecularColor": SetMaterialSpecularColor(document); break;
                case "SetMaterialTexture": SetMaterialTexture(document, sourceDocument); break;
                case "ReferenceMaterial": ReferenceMaterial(document, document); break;
                case "SetMorphAmount": SetMorphAmount(document); break;
                default: break;
            }
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // Doubled braces emit literal braces around the fields.
            return String.Format("AvatarSetting {{ Method=\"{0}\", Source=\"{1}\", Target=\"{2}\" }}", this.Method, this.Source, this.Target);
        }

        /// <summary>
        /// Writes x,y,z in invariant culture so the color setters can parse the result back
        /// regardless of locale.
        /// </summary>
        private static string ToString(ref Vector3 value)
        {
            return String.Format("{0},{1},{2}", value.x.ToString(CultureInfo.InvariantCulture), value.y.ToString(CultureInfo.InvariantCulture), value.z.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Each factory below pairs a fixed mesh-name prefix with the color formatted by
        /// ToString(ref Vector3); the result takes effect when Apply is called on it.
        /// </summary>
        public static AvatarSetting CreateHairColorSettings(Vector3 color)
        {
            return new AvatarSetting
            {
                Method = "SetMaterialDiffuseColor",
                Target = "Hair0",
                Source = ToString(ref color),
            };
        }

        public static AvatarSetting CreateEyebrowColorSettings(Vector3 color)
        {
            return new AvatarSetting
            {
                Method = "SetMaterialDiffuseColor",
                Target = "Eyebrow0",
                Source = ToString(ref color),
            };
        }

        public static AvatarSetting CreateEyelashColorSettings(Vector3 color)
        {
            return new AvatarSetting
            {
                Method = "SetMaterialDiffuseColor",
                Target = "Eyelash0",
                Source = ToString(ref color),
            };
        }

        public static AvatarSetting CreateBodyColorSettings(Vector3 color)
        {
            return new AvatarSetting
            {
                Method = "SetMaterialDiffuseColor",
                Target = "body_",
                Source = ToString(ref color),
            };
        }

        /// <summary>
        /// Source becomes both the texture name and the image key used by SetMaterialTexture.
        /// </summary>
        public static AvatarSetting CreateEyeTextureSettings(string texture)
        {
            return new AvatarSetting
            {
                Method = "SetMaterialTexture",
                Target = "Eye0",
                Source = texture,
            };
        }
    }
}
