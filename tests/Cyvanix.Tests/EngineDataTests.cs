/*
 * Exercises the Dornetro data layer through its public calls, using plain objects and no scene.
 * Small helpers build links, bone transforms and bones. Wardrobe and AvatarParts build fresh
 * fixtures on each call, so no test sees another's changes. The facts cover several areas:
 * writing, reading and merging a registry; searching and picking outfits; merging a body and a
 * hair part into one avatar; and then posing, skinning, inverse kinematics, morphs and the eye
 * morphers on the result.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Cyvanix.Dornetro;
using UnityEngine;
using Xunit;
using Material = Cyvanix.Dornetro.Material;
using Mesh = Cyvanix.Dornetro.Mesh;

namespace Cyvanix.Tests
{
    /// <summary>
    /// Issue 3: the Dornetro engine's data layer (registry, search, outfits, avatar merge, skeleton,
    /// morphs, eyes).
    /// </summary>
    public class EngineDataTests
    {
        /// <summary>
        /// Each call gets a fresh random Id, so two links with the same name are still distinct
        /// entries. Version 1.0 and NameVisible are fixed, so tests vary only name, gender,
        /// semantics, keywords and order. Semantics and keywords are comma-separated lists that
        /// search and outfit rules split on.
        /// </summary>
        static DocumentLink Link(string name, Gender gender, string semantics, string keywords, int order = 0)
        {
            return new DocumentLink { Id = Guid.NewGuid(), Name = name, Gender = gender, Semantics = semantics, Keywords = keywords, Order = order, Version = new Version(1, 0), NameVisible = true };
        }

        /// <summary>
        /// A dual quaternion that carries only a translation and no rotation.
        /// </summary>
        static DualQuaternion At(float x, float y, float z)
        {
            return DualQuaternion.CreateFromPosition(new Vector3(x, y, z));
        }

        /// <summary>
        /// The bind pose is stored as its inverse, so the translation is negated. For example, a
        /// bone bound at (0,10,0) gets an inverse bind pose at (0,-10,0). A parent of -1 marks a
        /// root, and both names are the given one.
        /// </summary>
        static Bone NewBone(string name, short parent, Vector3 bindPosition)
        {
            return new Bone { Names = new Names(name, name), ParentIndex = parent, InverseBindPose = At(-bindPosition.x, -bindPosition.y, -bindPosition.z) };
        }

        /// <summary>
        /// Compares the length of the difference vector, so the tolerance is a distance in space,
        /// not a per-component bound. The failure message shows both vectors.
        /// </summary>
        static void AssertNear(Vector3 expected, Vector3 actual, float tolerance = 1e-3f)
        {
            Assert.True((expected - actual).magnitude < tolerance, string.Format("expected {0}, got {1}", expected, actual));
        }

        [Fact]
        public void RegistryIsWrittenReadBackAndMerged()
        {
            var dir = Directory.CreateTempSubdirectory("registry").FullName;
            var path = Path.Combine(dir, "registry.xml");
            var hair = Link("Hair", Gender.Female, "hair", "default,hair");
            // A fixed time with whole seconds, which must survive the write and read exactly.
            hair.LastUpdated = new DateTime(2015, 3, 4, 5, 6, 7);
            hair.Amount = 2;
            // Only Keywords and ExcludingKeywords of the folder query are checked after the round
            // trip.
            hair.Folder = new FolderQuery { Enabled = true, Keywords = "hair", ExcludingKeywords = "option" };
            var body = Link("Body", Gender.Both, "body", "body,default", order: 1);
            var registry = new DocumentRegistry { Items = new List<DocumentLink> { hair, body } };
            // SetRegistry reports success with true, and the test requires it before reading back.
            Assert.True(PagedAssets.SetRegistry(path, registry));

            var read = DocumentRegistryReader.Load(path);
            // The read keeps the written order of the items.
            Assert.Equal(new[] { hair.Id, body.Id }, read.Items.Select(i => i.Id));
            var h = read.Items[0];
            // One tuple compares seven fields at once. FileName was never set and must come back
            // null.
            Assert.Equal(("Hair", Gender.Female, "default,hair", hair.LastUpdated, new Version(1, 0), 2, (string)null), (h.Name, h.Gender, h.Keywords, h.LastUpdated, h.Version, h.Amount, h.FileName));
            Assert.Equal(("hair", "option"), (h.Folder.Keywords, h.Folder.ExcludingKeywords));
            Assert.Equal(1, read.Items[1].Order);
            // The test pins Result as Error for this load, while both items still came back
            // intact.
            Assert.Equal(DocumentRegistryResult.Error, read.Result);

            // A document is new when absent, of a greater version or updated later.
            var document = Document.CreateEmpty();
            // The document copies body's Id, version and time, so nothing differs and it does not
            // seem new. Raising the version to 1.1 makes it new, and so does a fresh Id that the
            // registry lacks.
            document.Id = body.Id;
            document.Version = new Version(1, 0);
            document.LastUpdated = body.LastUpdated;
            Assert.False(read.SeemsNew(document));
            document.Version = new Version(1, 1);
            Assert.True(read.SeemsNew(document));
            document.Id = Guid.NewGuid();
            Assert.True(read.SeemsNew(document));

            // MergeById replaces in place or appends.
            read.MergeById(new DocumentLink(Document.CreateEmpty()) { Id = hair.Id, Name = "Hair 2" });
            // This link comes from a document with an Id unknown to the registry and no name, so
            // it is appended with a null Name.
            read.MergeById(new DocumentLink(document));
            // Hair was replaced at its old position 0, Body kept position 1, and the new link went
            // to the end.
            Assert.Equal(new[] { "Hair 2", "Body", null }, read.Items.Select(i => i.Name));
            Assert.True(PagedAssets.SetRegistry(path, read));
            // The saved three-item registry reads back with all three items.
            Assert.Equal(3, PagedAssets.GetRegistry(path).Items.Count);
        }

        [Fact]
        public void SearchFiltersByGenderAndKeywordsAndSorts()
        {
            var items = new List<DocumentLink>
            {
                Link("b", Gender.Male, "hair", "hair", order: 2),
                Link("a", Gender.Both, "hair", "default,hair", order: 2),
                Link("c", Gender.Female, "hair", "hair", order: 1),
                Link("d", Gender.Male, "hair", "hair,obsolete"),
                Link("e", Gender.Male, "tops", "tops"),
                Link("f", Gender.Male, "hair", null),
            };
            // Keeps items whose keywords include hair and drops any that carry obsolete. So d is
            // excluded, e (tops only) never matches, and f with null keywords never matches.
            var query = new FolderQuery { Keywords = "hair", ExcludingKeywords = "obsolete" };
            // A male query admits Male and Both items. a and b share order 2, and a comes first.
            Assert.Equal(new[] { "a", "b" }, items.Matches(Gender.Male, query).Select(i => i.Name));
            // A female query admits c and a. c sorts first because its order 1 is lower than a's
            // 2.
            Assert.Equal(new[] { "c", "a" }, items.Matches(Gender.Female, query).Select(i => i.Name));
            // Gender.Both admits every gender, giving c (order 1), then a and b (order 2).
            Assert.Equal(new[] { "c", "a", "b" }, items.Matches(Gender.Both, query).Select(i => i.Name));
            Assert.Empty(items.Matches(Gender.None, query));
            // a carries the default keyword, so it is picked even though c comes first in the
            // list.
            Assert.Equal("a", items.Matches(Gender.Both, query).DefaultOrFirstOrNull().Name);
            // This overload takes a keyword array and null exclusions. With a filtered out, no
            // default is left, so the first remaining item, c, is returned.
            Assert.Equal("c", items.Matches(Gender.Female, new[] { "hair" }, null).Where(i => i.Name != "a").DefaultOrFirstOrNull().Name);
            // No item has the shoes keyword, so the result is null rather than an exception.
            Assert.Null(items.Matches(Gender.Male, new[] { "shoes" }, null).DefaultOrFirstOrNull());
        }

        /// <summary>
        /// Semantics name the slots an item fills. Dress and Tuxedo fill both tops and bottoms. No
        /// hat carries the empty keyword, and Old is a default shoe that is also obsolete.
        /// </summary>
        static DocumentRegistry Wardrobe()
        {
            return new DocumentRegistry
            {
                Items = new List<DocumentLink>
                {
                    Link("Body", Gender.Both, "body", "body,default"),
                    Link("Long hair", Gender.Female, "hair", "default,hair"),
                    Link("Short hair", Gender.Male, "hair", "default,hair"),
                    Link("Bob", Gender.Female, "hair", "hair"),
                    Link("Shirt", Gender.Both, "tops", "default,tops"),
                    Link("Jeans", Gender.Both, "bottoms", "bottoms,default"),
                    Link("Dress", Gender.Female, "tops,bottoms", "suits"),
                    Link("Tuxedo", Gender.Male, "tops,bottoms", "suits"),
                    Link("Cap", Gender.Both, "hat", "hat"),
                    Link("No hat", Gender.Both, "hat", "empty,hat"),
                    Link("Old", Gender.Both, "shoes", "default,obsolete,shoes"),
                },
            };
        }

        [Fact]
        public void OutfitRulesStartFromDefaultsAndReplaceBySemantics()
        {
            var registry = Wardrobe();
            // The names are sorted, so the comparisons ignore the order the aspect lists them in.
            var names = new Func<List<DocumentLink>, string[]>(l => l.Select(i => i.Name).OrderBy(i => i).ToArray());
            // One default item of her gender or of Both fills each slot. Old is default but
            // obsolete, so the shoe slot stays empty.
            var aspect = registry.GetDefaultAspect(Gender.Female);
            Assert.Equal(new[] { "Body", "Jeans", "Long hair", "Shirt" }, names(aspect));

            var link = registry.Items.Find(i => i.Name == "Dress");
            // Dress fills tops and bottoms, so it displaces both Shirt and Jeans.
            aspect = registry.Change(Gender.Female, aspect, link);
            Assert.Equal(new[] { "Body", "Dress", "Long hair" }, names(aspect));
            // Cap fills the empty hat slot and removes nothing.
            aspect = registry.Change(Gender.Female, aspect, registry.Items.Find(i => i.Name == "Cap"));
            Assert.Equal(new[] { "Body", "Cap", "Dress", "Long hair" }, names(aspect));
            // Applying No hat clears the hat slot, and No hat itself is not kept.
            aspect = registry.Change(Gender.Female, aspect, registry.Items.Find(i => i.Name == "No hat"));
            Assert.Equal(new[] { "Body", "Dress", "Long hair" }, names(aspect));
            // Several links can be applied at once. Bob replaces Long hair in the hair slot, and
            // Cap returns.
            aspect = registry.Change(Gender.Female, aspect, new List<DocumentLink> { registry.Items.Find(i => i.Name == "Bob"), registry.Items.Find(i => i.Name == "Cap") });
            Assert.Equal(new[] { "Bob", "Body", "Cap", "Dress" }, names(aspect));
            // The male defaults swap Long hair for Short hair and keep the shared items.
            Assert.Equal(new[] { "Body", "Jeans", "Shirt", "Short hair" }, names(registry.GetDefaultAspect(Gender.Male)));
        }

        [Fact]
        public void RandomOutfitFillsEverySlotOnceFromMatchingItems()
        {
            var registry = Wardrobe();
            // Cap's Id goes into the exclusion list, so a random outfit must never contain it.
            var excluded = registry.Items.Find(i => i.Name == "Cap").Id;
            // Twenty seeded runs are repeatable yet cover several different draws.
            for (var seed = 0; seed < 20; seed++)
            {
                var aspect = registry.CreateAspectAtRandomBasedOnDefault(new System.Random(seed), Gender.Male, new[] { excluded });
                // Multi-slot semantics are split, so a suit counts once in tops and once in
                // bottoms. If the distinct count equals the full count, no slot was filled twice.
                var slots = aspect.SelectMany(i => i.Semantics.Split(',')).ToList();
                Assert.Equal(slots.Distinct().Count(), slots.Count);
                Assert.Contains("body", slots);
                Assert.Contains("hair", slots);
                // Every picked item is male or Both, never excluded, and never a remover.
                Assert.All(aspect, i => Assert.True(i.Gender != Gender.Female && i.Id != excluded && !i.IsRemover()));
            }
        }

        /// <summary>
        /// Body: bones Root and Spine, a triangle, a base morph and a Smile morph. Hair: bones listed
        /// as Root, HairTip, Spine (so its indices need remapping), a triangle on HairTip, its own
        /// base and Smile entries.
        /// </summary>
        static List<Document> AvatarParts()
        {
            var body = Document.CreateEmpty();
            body.Tag = new Tag { Gender = Gender.Both, Semantics = "body", Keywords = "body,both,default" };
            body.Images.Add(new Image(1, 1) { Name = "skin.png" });
            var model = Model.CreateEmpty();
            model.Name = "Body";
            // Root sits at the origin. Spine is bound at (0,10,0) as a child of bone 0.
            model.Bones.AddRange(new[] { NewBone("Root", -1, Vector3.zero), NewBone("Spine", 0, new Vector3(0, 10, 0)) });
            for (var i = 0; i < 3; i++)
            {
                // Vertices (0,10,0), (1,10,0) and (2,10,0) are each fully weighted to bone 1,
                // Spine.
                model.Vertices.Add(new Vertex { Position = new Vector3(i, 10, 0), BoneIndices = new Short4(1, 0, 0, 0), BoneWeights = new Vector3(1, 0, 0) });
            }
            model.Indices.AddRange(new[] { 0, 1, 2 });
            // The body mesh's hull layer keeps the default level and covers components xy of hull
            // Torso.
            model.Meshes.Add(new Mesh { Name = "body_skin", IndexCount = 3, VertexCount = 3, Material = new Material { Texture = "skin.png" }, HullLayers = { new HullLayer { Hull = new Hull { Name = "Torso" }, Components = HullComponents.xy } } });
            // The absolute base morph records every vertex's rest position.
            model.Morphs.Add(new Morph { Names = new Names("Base", "base"), Style = MorphStyle.Absolute, Vertices = model.Vertices.Select((v, i) => new MorphVertex { Index = i, Position = v.Position }).ToList() });
            // The relative Smile morph moves only vertex 1, by +1 in y.
            model.Morphs.Add(new Morph { Names = new Names("Smile", "smile"), Style = MorphStyle.Relative, Vertices = new List<MorphVertex> { new MorphVertex { Index = 1, Position = new Vector3(0, 1, 0) } } });
            body.Models.Add(model);
            // This setting is read from strings: it sets the Smile morph to weight 0.5.
            body.Avatars.Add(new Avatar { Aspects = new List<AvatarAspect> { new AvatarAspect { Settings = new List<AvatarSetting> { new AvatarSetting { Method = "SetMorphAmount", Target = "Smile", Source = "0.5" } } } } });

            var hair = Document.CreateEmpty();
            hair.Tag = new Tag { Gender = Gender.Female, Semantics = "hair", Keywords = "default,female,hair" };
            hair.Images.Add(new Image(1, 1) { Name = "hair.png" });
            model = Model.CreateEmpty();
            // HairTip's parent is 2, Spine in this list. After merging by name, Spine becomes 1
            // and HairTip becomes 2.
            model.Bones.AddRange(new[] { NewBone("Root", -1, Vector3.zero), NewBone("HairTip", 2, new Vector3(0, 15, 0)), NewBone("Spine", 0, new Vector3(0, 10, 0)) });
            for (var i = 0; i < 3; i++)
            {
                // Bone slots (1,2) mean HairTip then Spine, with all weight on the first.
                model.Vertices.Add(new Vertex { Position = new Vector3(i, 15, 0), BoneIndices = new Short4(1, 2, 0, 0), BoneWeights = new Vector3(1, 0, 0) });
            }
            model.Indices.AddRange(new[] { 0, 1, 2 });
            // Level 1 sits above the body's layer on the same hull, but it covers only x.
            model.Meshes.Add(new Mesh { Name = "Hair01", IndexCount = 3, VertexCount = 3, Material = new Material { Texture = "hair.png" }, HullLayers = { new HullLayer { Hull = new Hull { Name = "Torso" }, Level = 1, Components = HullComponents.x } } });
            model.Morphs.Add(new Morph { Names = new Names("Base", "base"), Style = MorphStyle.Absolute, Vertices = model.Vertices.Select((v, i) => new MorphVertex { Index = i, Position = v.Position }).ToList() });
            // Hair's Smile moves its vertex 0 up by 2.
            model.Morphs.Add(new Morph { Names = new Names("Smile", "smile"), Style = MorphStyle.Relative, Vertices = new List<MorphVertex> { new MorphVertex { Index = 0, Position = new Vector3(0, 2, 0) } } });
            hair.Models.Add(model);
            // The setting targets Hair0, and the test expects it to color the mesh named Hair01.
            hair.Avatars.Add(new Avatar { Aspects = new List<AvatarAspect> { new AvatarAspect { Settings = new List<AvatarSetting> { new AvatarSetting { Method = "SetMaterialDiffuseColor", Target = "Hair0", Source = "0.25,0.5,1" } } } } });
            return new List<Document> { body, hair };
        }

        [Fact]
        public void IntegrateModelMergesPartsAndAppliesAvatarSettings()
        {
            var parts = AvatarParts();
            var avatar = Document.CreateEmpty();
            avatar.IntegrateModel(parts);

            var model = avatar.Models.Single();
            // Bones are merged by name. Root and Spine come from the body, and HairTip is appended
            // as 2 with its parent remapped from 2 to 1.
            Assert.Equal(new[] { "Root", "Spine", "HairTip" }, model.Bones.Select(i => i.Names.Default));
            Assert.Equal(1, model.Bones[2].ParentIndex);
            Assert.Equal(6, model.Vertices.Count);
            // Hair vertex 0 becomes merged vertex 3. Its bone slots (1,2) are renumbered to (2,1).
            Assert.Equal((short)2, model.Vertices[3].BoneIndices.X);
            Assert.Equal((short)1, model.Vertices[3].BoneIndices.Y);
            // Hair's indices 0..2 are offset by the body's 3 vertices, becoming 3..5.
            Assert.Equal(new[] { 0, 1, 2, 3, 4, 5 }, model.Indices);
            // Each mesh's IndexStart follows the indices before it, so the hair mesh starts at 3.
            Assert.Equal(new[] { ("body_skin", 0), ("Hair01", 3) }, model.Meshes.Select(i => (i.Name, i.IndexStart)));
            // Morphs are merged by name. Base gathers 3+3 vertices and Smile 1+1. Hair's Smile
            // vertex 0 is shifted to 3.
            Assert.Equal(new[] { 6, 2 }, model.Morphs.Select(i => i.Vertices.Count));
            Assert.Equal(new[] { 1, 3 }, model.Morphs[1].Vertices.Select(i => i.Index));

            // Body is Both and hair is Female, so the merged gender is Female. The keywords are a
            // sorted union that drops both and adds integrated.
            Assert.Equal(("Integrated Avatar", Gender.Female, "body,hair", "body,default,female,hair,integrated"), (avatar.Name, avatar.Tag.Gender, avatar.Tag.Semantics, avatar.Tag.Keywords));
            // Images are appended in the order of the parts.
            Assert.Equal(new[] { "skin.png", "hair.png" }, avatar.Images.Select(i => i.Name));
            // The settings of both parts are collected into one aspect.
            Assert.Equal(2, avatar.Avatars.Single().Aspects.Single().Settings.Count);
            // The Smile weight of 0.5 is applied on the merged model. The part's own morph keeps
            // weight 0, as checked below.
            Assert.Equal(0.5f, model.Morphs[1].Weight);
            Assert.Equal(new Vector3(0.25f, 0.5f, 1), (Vector3)model.Meshes[1].Material.DiffuseColor);
            // The body mesh, which no setting targets, keeps a white diffuse color.
            Assert.Equal(Vector3.one, (Vector3)model.Meshes[0].Material.DiffuseColor);
            Assert.Equal(0f, parts[0].Models[0].Morphs[1].Weight);

            // A higher hull level hides a mesh only where it covers all of that mesh's components.
            Assert.Equal("Torso", avatar.Hulls.Single().Name);
            // Hair's level-1 layer covers only x of the body's xy, so the body mesh stays visible.
            avatar.ValidateHullVisibles();
            Assert.True(model.Meshes[0].VisibleHull);
            // Widening hair's layer to xyz covers all of the body's xy, so the body mesh becomes
            // hidden and the hair mesh stays visible.
            model.Meshes[1].HullLayers[0].Components = HullComponents.xyz;
            avatar.ValidateHullVisibles();
            Assert.Equal(new[] { false, true }, model.Meshes.Select(i => i.VisibleHull));

            avatar.ResolveMaterials();
            // The texture name hair.png resolves to that very image object, Images[1].
            Assert.Same(avatar.Images[1], model.Meshes[1].Material.TextureImage);

            model.ValidateMorph();
            // The test expects 2 here, matching the two morphs.
            Assert.Equal(2, model.UpdateMorphs());
            // Trace for vertex 1: the base (1,10,0) plus 0.5 times (0,1,0) gives (1,10.5,0).
            AssertNear(new Vector3(1, 10.5f, 0), model.MorphVertices[1].Position);
            // Trace for vertex 3, hair's vertex 0: the base (0,15,0) plus 0.5 times (0,2,0) gives
            // (0,16,0).
            AssertNear(new Vector3(0, 16, 0), model.MorphVertices[3].Position);
            // Vertex 5 has no Smile entry, so it stays at its base position.
            AssertNear(new Vector3(2, 15, 0), model.MorphVertices[5].Position);
        }

        [Fact]
        public void AvatarSettingsReadTheirNumbersAlikeWhereTheDecimalSeparatorIsAComma()
        {
            // The thread's culture is saved so the finally block can restore it for later tests.
            var culture = CultureInfo.CurrentCulture;
            var comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
            // With comma decimals and dot grouping, a culture-sensitive parse of "0.5" would not
            // give one half.
            comma.NumberFormat.NumberDecimalSeparator = ",";
            comma.NumberFormat.NumberGroupSeparator = ".";
            CultureInfo.CurrentCulture = comma;
            try
            {
                var parts = AvatarParts();
                // The hair color setting is built from a vector under the comma culture, so both
                // writing and reading its numbers are covered.
                parts[1].Avatars[0].Aspects[0].Settings[0] = AvatarSetting.CreateHairColorSettings(new Vector3(0.75f, 0.5f, 0));
                var avatar = Document.CreateEmpty();
                avatar.IntegrateModel(parts);

                // The body's "0.5" Smile setting must still read as one half.
                Assert.Equal(0.5f, avatar.Models[0].Morphs[1].Weight);
                Assert.Equal(new Vector3(0.75f, 0.5f, 0), (Vector3)avatar.Models[0].Meshes[1].Material.DiffuseColor);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void SkeletonPosesSkinsAndLimitsBones()
        {
            var avatar = Document.CreateEmpty();
            avatar.IntegrateModel(AvatarParts());
            var model = avatar.Models[0];
            // Validates the bone links, then puts every bone back at its bind pose.
            model.ValidateBones();
            model.ResetBones();
            // At bind, HairTip stands at (0,15,0) and its skin transform moves nothing.
            AssertNear(new Vector3(0, 15, 0), model.Bones[2].WorldTransform.Position);
            AssertNear(Vector3.zero, model.Bones[2].SkinTransform.Position);

            // Turning the spine 90° about z swings the hair tip from (0,15,0) to (-5,10,0).
            avatar.UpdateBonePreviousTransforms();
            var spine = model.Bones[1];
            // HairTip is 5 above Spine. Turning 90° about z maps (0,5,0) to (-5,0,0), which adds
            // to Spine's (0,10,0).
            spine.Transform.RotationZDegrees = 90;
            // The last argument is the per-frame rotation limit. At 180° it lets the whole 90°
            // turn through.
            avatar.RefreshTransforms(100, Helper.ToRadians(180));
            AssertNear(new Vector3(-5, 10, 0), model.Bones[2].WorldTransform.Position);
            var skin = model.Bones[2].SkinTransform.Value.AsMatrix;
            // Transforms the bind position (0,15,0) by the skin matrix: y times the second row,
            // plus the fourth row as translation. The result must land on the posed tip.
            AssertNear(new Vector3(-5, 10, 0), new Vector3(15 * skin.m10 + skin.m30, 15 * skin.m11 + skin.m31, 15 * skin.m12 + skin.m32));

            // Limited to 10° a frame, the same turn stops at 10°.
            model.ResetBones();
            avatar.UpdateBonePreviousTransforms();
            spine.Transform.RotationZDegrees = 90;
            // A 10° limit cuts the 90° request down to 10° in one refresh.
            avatar.RefreshTransforms(100, Helper.ToRadians(10));
            Assert.Equal(10f, spine.Transform.RotationZDegrees, 2);
            // A rotation does not move the bone's own origin, so Spine stays at (0,10,0).
            AssertNear(new Vector3(0, 10, 0), spine.WorldTransform.Position);
        }

        [Fact]
        public void InverseKinematicsBringsTheEffectorToTheTarget()
        {
            // A chain along y with Elbow at 5 and Wrist at 10. WristTarget is a separate root bone
            // bound where the wrist is.
            var model = Model.CreateEmpty();
            model.Bones.AddRange(new[]
            {
                NewBone("Shoulder", -1, Vector3.zero),
                NewBone("Elbow", 0, new Vector3(0, 5, 0)),
                NewBone("Wrist", 1, new Vector3(0, 10, 0)),
                NewBone("WristTarget", -1, new Vector3(0, 10, 0)),
            });
            // The solver turns Elbow, then Shoulder, for at most 30 iterations to bring Wrist onto
            // WristTarget.
            model.InverseKinematicsGroups.Add(new InverseKinematicsGroup { Target = 3, Effector = 2, Links = new List<int> { 1, 0 }, Iterations = 30 });
            model.ValidateBones();
            model.ResetBones();
            // The target (5,5,0) is about 7.07 from the shoulder, within the chain's reach of 10.
            model.Bones[3].Transform.Position = new Vector3(5, 5, 0);
            // Clearing the flag makes UpdateBones recompute the target's world transform from its
            // new local position.
            model.Bones[3].ValidWorldTransform = false;
            model.UpdateBones();

            model.UpdateInverseKinematics(model.InverseKinematicsUsage);
            // The iterative solver only gets close, so the tolerance is 0.05.
            AssertNear(new Vector3(5, 5, 0), model.Bones[2].WorldTransform.Position, 0.05f);
            AssertNear(Vector3.zero, model.Bones[0].WorldTransform.Position);

            // Resetting inverse kinematics brings the wrist back to its bind position.
            model.ResetInverseKinematics();
            AssertNear(new Vector3(0, 10, 0), model.Bones[2].WorldTransform.Position);
            model.UseInverseKinematics = false;
            // With inverse kinematics switched off, the same update leaves the wrist at rest.
            model.UpdateInverseKinematics(model.InverseKinematicsUsage);
            AssertNear(new Vector3(0, 10, 0), model.Bones[2].WorldTransform.Position);
        }

        [Fact]
        public void EyesLookAroundAndBlink()
        {
            // Six bare morphs. Each is used only by the role it is given below.
            var morphs = new[] { "Left", "Right", "Down", "Up", "Blink", "Brow" }.Select(i => new Morph { Names = new Names(i, i) }).ToArray();
            var player = new AnimationPlayer
            {
                Model = Model.CreateEmpty(),
                MorphEye = new MorphEye { LeftMorph = morphs[0], RightMorph = morphs[1], DownMorph = morphs[2], UpMorph = morphs[3], Random = new System.Random(3) },
                MorphWinker = new MorphBlinker { Morph = morphs[4], EyebrowMorph = morphs[5], Random = new System.Random(3) },
            };
            var blink = new List<float>();
            var horizontal = new List<float>();
            // Twenty seconds at 60 steps per second.
            for (var frame = 0; frame < 60 * 20; frame++)
            {
                player.UpdateMorphers(1 / 60f);
                // A direction pair never has both morphs weighted at once.
                Assert.True(morphs[0].Weight == 0 || morphs[1].Weight == 0);
                Assert.True(morphs[2].Weight == 0 || morphs[3].Weight == 0);
                // The eyebrow morph follows the blink weight exactly, every frame.
                Assert.Equal(morphs[4].Weight, morphs[5].Weight);
                blink.Add(morphs[4].Weight);
                // Signed gaze: positive toward Right, negative toward Left.
                horizontal.Add(morphs[1].Weight - morphs[0].Weight);
            }
            Assert.All(blink.Concat(morphs.Select(i => i.Weight)), w => Assert.InRange(w, 0f, 1f));
            // The lid closes fully within a few frames and is open again within a quarter second.
            var closed = blink.IndexOf(1f);
            Assert.InRange(closed, 0, 5);
            // FindIndex searches from the first full close, so the difference counts frames until
            // the lid is fully open again.
            Assert.InRange(blink.FindIndex(closed, w => w == 0f) - closed, 1, 15);
            // Over the run the gaze must swing past 0.2 both ways.
            Assert.True(horizontal.Min() < -0.2f && horizontal.Max() > 0.2f);
        }
    }
}
