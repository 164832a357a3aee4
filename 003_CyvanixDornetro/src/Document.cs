/*
 * Holds a scene document's collections (models, lights, cameras, hulls, animations, avatars,
 * images and others) and builds merged documents from other documents. IntegrateModel rebuilds
 * this document's first model, images and tag from a list of sources, then IntegrateAvatarSettings
 * gathers the sources' avatar settings into one avatar and ApplyAvatarSettings runs each setting
 * against this document. Join and ReplaceModel take model instances from another document, and
 * JoinHull gets or adds a hull by name. The merging methods clear IsValid; RefreshTransforms and
 * UpdateBonePreviousTransforms walk the models to update their bones.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Linq;
using System.Collections.ObjectModel;

namespace Cyvanix.Dornetro
{
    [XmlTypeAttribute("Document")]
    public class Document : Element
    {
        /// <summary>
        /// Avatar document file extension.
        /// </summary>
        public const string Extension = ".fren";

        /// <summary>
        /// Models.
        /// </summary>
        public List<Model> Models { get; set; }

        /// <summary>
        /// Lights.
        /// </summary>
        public List<Light> Lights { get; set; }

        /// <summary>
        /// Cameras.
        /// </summary>
        public List<Camera> Cameras { get; set; }

        /// <summary>
        /// Hulls.
        /// </summary>
        public List<Hull> Hulls { get; set; }

        /// <summary>
        /// Scenes.
        /// </summary>
        public List<SceneElement> Scenes { get; set; }

        /// <summary>
        /// Animations.
        /// </summary>
        public List<Animation> Animations { get; set; }

        /// <summary>
        /// Animation sequences.
        /// </summary>
        public ObservableCollection<AnimationSequence> Sequences { get; set; }

        /// <summary>
        /// Avatars.
        /// </summary>
        public List<Avatar> Avatars { get; set; }

        /// <summary>
        /// Document tag.
        /// </summary>
        public Tag Tag { get; set; }

        /// <summary>
        /// Folder query.
        /// </summary>
        public FolderQuery Folder { get; set; }

        /// <summary>
        /// Images.
        /// </summary>
        public ObservableCollection<Image> Images { get; set; }

        /// <summary>
        /// Embedded items.
        /// </summary>
        public List<Embedded> Embeddeds { get; set; }

        /// <summary>
        /// Creates new empty document.
        /// </summary>
        /// <returns>New empty document.</returns>
        public static Document CreateEmpty()
        {
            return new Document
            {
                Version = new Version(0, 0, 0, 0),
                Id = Guid.NewGuid(),
                NameVisible = true,
                Animations = new List<Animation>(),
                Sequences = new ObservableCollection<AnimationSequence>(),
                Scenes = new List<SceneElement>(),
                Models = new List<Model>(),
                Lights = new List<Light>(),
                Cameras = new List<Camera>(),
                Hulls = new List<Hull>(),
                Avatars = new List<Avatar>(),
                Tag = new Tag(),
                Folder = new FolderQuery(),
                Images = new ObservableCollection<Image>(),
                Embeddeds = new List<Embedded>(),
            };
        }

        /// <summary>
        /// Integrate models in this document.
        /// </summary>
        /// <param name="sourceDocuments">Documents to merging.</param>
        public void IntegrateModel(List<Document> sourceDocuments)
        {
            // Models may be null after loading, so a list is made before the first model is
            // accessed.
            if (Models == null)
            {
                Models = new List<Model>(1);
            }

            // Guarantees that Models[0] exists below; it becomes the target that all source models
            // are merged into.
            if (Models.Count <= 0)
            {
                Models.Add(Model.CreateEmpty());
            }

            // Gives the integrated document a default camera when it has none.
            if (Cameras.Count == 0)
            {
                Cameras.Add(Camera.CreateDefault());
            }

            // Only the first model is rebuilt; any further models already in Models are left as
            // they are.
            Model baseModel = Models[0];

            // The base model is cleared first so that the merged content replaces, rather than
            // adds to, what it held.
            baseModel.Clear();
            // Marks the document as modified so dependent state is rebuilt.
            IsValid = false;
            // Images is rebuilt only from the sources below, so existing entries are dropped.
            if (Images == null)
            {
                Images = new ObservableCollection<Image>();
            }
            else
            {
                Images.Clear();
            }

            //---- Model
            IEnumerable<Model> models = sourceDocuments.Where(item => item.Models != null && item.Models.Count > 0).Select(i => i.Models[0]);
            // The models query is lazy and is evaluated again by SetCapacity and Skip. It takes
            // only the first model of each source and skips sources whose Models is null or empty;
            // the first of these is copied and the rest are joined in source order.
            Model model = models.FirstOrDefault();
            baseModel.SetCapacity(models);
            if (model != null)
            {
                baseModel.Copy(this, model);
            }
            foreach (Model md in models.Skip(1))
            {
                baseModel.Join(this, md);
            }

            //---- Image
            foreach (Image img in sourceDocuments
                .Where(item => item.Images != null).SelectMany(i => i.Images))
            {
                // Each source's images go through Helper.Merge in source order; sources with a
                // null Images list are skipped.
                Helper.Merge(Images, img);
            }

            //---- Tag
            Tag.Gender = (sourceDocuments.Count == 0) ? Gender.None : sourceDocuments.Select(i => i.Tag.Gender).Aggregate((x, y) => (Gender)((byte)x & (byte)y));
            // Each non-empty semantics CSV is split, merged, de-duplicated and sorted; e.g. "b,a"
            // and "a,c" give the elements a, b, c.
            Tag.Semantics = Helper.ToSimpleCsv(
                sourceDocuments.Select(i => i.Tag.Semantics).Where(i => !string.IsNullOrEmpty(i)).SelectMany(i => CsvHelper.DecodeCsvElements(i)).Distinct().OrderBy(i => i)
                );
            // Keywords are merged like the semantics, but "integrated" is always added before
            // de-duplication and sorting.
            Tag.Keywords = Helper.ToSimpleCsv(
                sourceDocuments.Select(i => i.Tag.Keywords).Where(i => !string.IsNullOrEmpty(i)).SelectMany(i => CsvHelper.DecodeCsvElements(i)).Concat(new []{"integrated"}).Distinct().OrderBy(i => i)
                );
            // Runs after Gender and Keywords are rebuilt, so it sees the merged values.
            Helper.FixGenderKeyword(Tag);
            Tag.SearchKeywords = Helper.ToSimpleCsv(
                sourceDocuments.Select(i => i.Tag.SearchKeywords).Where(i => !string.IsNullOrEmpty(i)).SelectMany(i => CsvHelper.DecodeCsvElements(i)).Distinct().OrderBy(i => i)
                );

            Name = "Integrated Avatar";

            //---- Avatar
            using (new Dornetro.BenchmarkVoid("Avatar integration"))
            {
                // The using block times avatar integration; the timer is disposed when the block
                // ends.
                IntegrateAvatarSettings(sourceDocuments);
            }
        }

        /// <summary>
        /// Uses only the first avatar of each source and that avatar's first aspect, skipping null
        /// entries and aspects with null Settings; source.Avatars and avatar.Aspects must be
        /// non-null. All collected settings are concatenated into one aspect of a single new
        /// avatar; e.g. two sources with two settings each give one aspect holding four.
        /// </summary>
        private void IntegrateAvatarSettings(List<Document> sourceDocuments)
        {
            var sourceSettings = sourceDocuments.SelectMany(source => source.Avatars.Take(1).Where(i => i != null), (source, avatar) => new { source, avatar })
                .SelectMany(sourceAvatar => sourceAvatar.avatar.Aspects.Take(1).Where(i => i != null), (sourceAvatar, aspect) => new { sourceAvatar, aspect })
                .Where(i => i.aspect.Settings != null)
                .Select(i => i.aspect.Settings);

            // Materializes the query once so the settings are read a single time.
            var settingLists = sourceSettings.ToList();
            var list = new List<Avatar>();
            list.Add(new Avatar() { Aspects = new List<AvatarAspect>() { new AvatarAspect() { Settings = settingLists.SelectMany(i => i).ToList() } } });
            // Replaces any avatars this document held with the one merged avatar.
            Avatars = list;
            // Unlike the collection above, applying walks every avatar and aspect of each source,
            // not only the first ones.
            ApplyAvatarSettings(sourceDocuments);
        }

        public void ApplyAvatarSettings(List<Document> sourceDocuments)
        {
            // Settings are applied source by source in list order.
            sourceDocuments.ForEach(item => ApplyAvatarSettings(item));
        }

        /// <summary>
        /// Skips null avatar lists, avatars, aspects and settings lists; each setting is applied
        /// with this document as the target and sourceDocument as the source.
        /// </summary>
        public void ApplyAvatarSettings(Document sourceDocument)
        {
            var avatars = sourceDocument.Avatars;
            if (avatars != null)
            {
                foreach (Avatar avatar in avatars)
                {
                    if (avatar != null && avatar.Aspects != null)
                    {
                        foreach (AvatarAspect aspect in avatar.Aspects)
                        {
                            if (aspect != null && aspect.Settings != null)
                            {
                                foreach (AvatarSetting setting in aspect.Settings)
                                {
                                    setting.Apply(this, sourceDocument);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns early, leaving materials untouched, when Images or Models is null. Otherwise
        /// each mesh's texture and normal references are looked up in Images with Helper.Find and
        /// stored on the material; every model's Meshes and every mesh's Material must be non-null.
        /// </summary>
        public void ResolveMaterials()
        {
            if (Images == null || Models == null)
            {
                return;
            }
            
            Models.ForEach(model =>
            {
                model.Meshes.ForEach(mesh =>
                {
                    mesh.Material.TextureImage = Helper.Find(Images, mesh.Material.Texture);
                    mesh.Material.NormalImage = Helper.Find(Images, mesh.Material.Normal);
                });
            });
        }

        /// <summary>
        /// Searches models in list order and returns the material of the first mesh whose name
        /// starts with meshName, e.g. "Hair" matches "HairBack". The default StartsWith is
        /// culture-sensitive, and an empty prefix matches the first mesh. Returns null when Models
        /// is null or nothing matches.
        /// </summary>
        public Material FirstMaterialOrDefaultByMeshNameStartsWith(string meshName)
        {
            if (Models == null)
            {
                return null;
            }

            foreach (Model model in Models)
            {
                Mesh mesh = model.Meshes.FirstOrDefault(item => item.Name.StartsWith(meshName));
                if (mesh != null)
                {
                    return mesh.Material;
                }
            }
            return null;
        }

        /// <summary>
        /// Identifiers.
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Version.
        /// </summary>
        public Version Version { get; set; }

        /// <summary>
        /// Last updated date/time.
        /// </summary>
        public DateTime LastUpdated { get; set; }

        /// <summary>
        /// Display order.
        /// </summary>
        public int Order { get; set; }

        /// <summary>
        /// Do name visible.
        /// </summary>
        public bool NameVisible { get; set; }

        /// <summary>
        /// Joins document.
        /// </summary>
        /// <param name="document">Document to join.</param>
        public void Join(Document document)
        {
            // Appends the other document's model instances, so both documents share them; hulls
            // are not copied.
            this.IsValid = false;

            foreach (Model model in document.Models)
            {
                this.Models.Add(model);
            }
        }

        /// <summary>
        /// Replaces models.
        /// </summary>
        /// <param name="document">Models to replace.</param>
        public void ReplaceModel(Document document)
        {
            // Unlike Join, this replaces the model list and the hull list with the other
            // document's instances.
            this.IsValid = false;

            this.Models.Clear();

            foreach (Model model in document.Models)
            {
                this.Models.Add(model);
            }

            this.Hulls.Clear();
            this.Hulls.AddRange(document.Hulls);
        }

        /// <summary>
        /// Validates hull visibles.
        /// </summary>
        public void ValidateHullVisibles()
        {
            // Delegates hull visibility checks to each model; Models must be non-null here.
            foreach (Model model in Models)
            {
                model.ValidateHullVisibles();
            }
        }

        /// <summary>
        /// Joins hull.
        /// </summary>
        /// <param name="name">Hull name.</param>
        /// <returns>Joined hull.</returns>
        public Hull JoinHull(string name)
        {
            // Matches the name exactly with ordinal equality and returns the existing hull if one
            // is found.
            int hullIndex = this.Hulls.FindIndex(item => item.Name == name);
            if (hullIndex >= 0)
            {
                return this.Hulls[hullIndex];
            }

            Hull hull = new Hull { Name = name };
            // Adding the new hull means a later call with the same name returns this instance.
            this.Hulls.Add(hull);
            return hull;
        }

        /// <summary>
        /// Internal modified flag.
        /// </summary>
        public bool IsValid { get; set; }

        /// <summary>
        /// For each model, runs in a fixed order: bone update, then inverse kinematics using the
        /// model's own setting, then per-frame speed and angle limits, then skin transforms. Skin
        /// transforms are computed last, after movement has been limited. Does nothing when Models
        /// is null.
        /// </summary>
        public void RefreshTransforms(float boneSpeedLimitPerFrame, float boneAngleChangeLimitPerFrame)
        {
            if (Models == null)
            {
                return;
            }

            foreach (Model model in Models)
            {
                model.UpdateBones();
                model.UpdateInverseKinematics(model.InverseKinematicsUsage);
                model.LimitBonesMovement(boneSpeedLimitPerFrame, boneAngleChangeLimitPerFrame);
                model.UpdateSkinTransforms();
            }
        }

        /// <summary>
        /// A separate pass from RefreshTransforms that asks each model to record its previous
        /// transforms; does nothing when Models is null.
        /// </summary>
        public void UpdateBonePreviousTransforms()
        {
            if (Models == null)
            {
                return;
            }

            foreach (Model model in Models)
            {
                model.UpdatePreviousTransforms();
            }
        }
    }
}
