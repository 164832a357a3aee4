/*
 * A Unity component that turns a loaded Model into a skinned Unity mesh, with one submesh and
 * material per model mesh and one GameObject per bone, and then animates it each frame. Convert
 * builds the mesh, triangles, materials, textures, bone hierarchy, eye and blink morphers and
 * vertex-corner tables, and sets player.Model. Until that happens, UpdateInternal returns early.
 * Each frame, Update scales the delta time and runs UpdateInternal, which samples or blends
 * animations, plays queued phonetic morph animations, copies bone poses to transforms and writes
 * changed morphed vertices back into the mesh. Unload destroys what the component created, both on
 * destroy and before a new conversion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Collections;
using System.Text;
using UnityEngine.Assertions;

namespace Cyvanix.Dornetro
{
    [ExecuteInEditMode]
    [RequireComponent(typeof(SkinnedMeshRenderer), typeof(MeshFilter))]
    public class DornetroModel : MonoBehaviour
    {
        /// <summary>
        /// Static, so it is shared by every instance. It gates the diagnostic strings built in
        /// Convert and in the vertex-corner helpers, plus a few direct Debug calls.
        /// </summary>
        public static bool Logging = false;

        /// <summary>
        /// ApplyMorphs does nothing while this is false. It sets this to false itself after any
        /// exception, so a failing morph update is logged once and not retried every frame.
        /// </summary>
        public bool applyMorph = true;

        /// <summary>
        /// When set, Convert disables the renderer while it builds.
        /// </summary>
        public bool AutoInvisible = true;

        /// <summary>
        /// When set, Convert re-enables the renderer after the material and bone stage, even if
        /// that stage threw, because its exceptions are logged and not rethrown.
        /// </summary>
        public bool AutoVisible = true;

        public Animation dornetroAnimation;
        /// <summary>
        /// Blending happens only while this is non-null and dornetroAnimationBlendAmount is below
        /// 1. The amount is the weight passed to Pose.Lerp between the previous pose and the
        /// current pose.
        /// </summary>
        public Animation dornetroPreviousAnimation;
        public float dornetroAnimationBlendAmount;

        /// <summary>
        /// Written into each material's _Gamma at conversion, and again by ApplyGammaValue.
        /// </summary>
        public float GammaValue = 0.9f;

        /// <summary>
        /// When Important, the blinker's pose is applied again at the end of UpdateInternal, after
        /// the main and phonetic updates, so it is applied last.
        /// </summary>
        public MorpherPriority MorphWinkerPriority;

        public MorpherPriority MorphEyePriority;

        /// <summary>
        /// Initialize wires these three into player. phoneticsPlayer gets its own morph sampler and
        /// sequencer but no animation sampler.
        /// </summary>
        readonly AnimationSampler sampler = new AnimationSampler();
        readonly MorphSampler morphSampler = new MorphSampler();
        readonly AnimationSequencer sequencer = new AnimationSequencer();
        readonly AnimationPlayer player = new AnimationPlayer();
        readonly AnimationPlayer phoneticsPlayer = new AnimationPlayer();

        public AnimationPlayer Player { get { return player; } }

        /// <summary>
        /// Multiplies Time.deltaTime in Update. A value of 0 freezes animation and phonetics.
        /// </summary>
        public float LocalTimeScale = 1f;

        /// <summary>
        /// Per-submesh triangle index arrays, indexed like model.Meshes. They are kept after
        /// Convert so UpdateUnityMeshVisible can restore a hidden submesh's triangles.
        /// </summary>
        int[][] meshTriangles;

        public Shader unlitShader;
        public Shader defaultShader;
        /// <summary>
        /// With ExecuteInEditMode this also runs in the editor, so shaders and players are wired in
        /// edit mode as well.
        /// </summary>
        void Awake()
        {
            Initialize();
        }

        /// <summary>
        /// Scratch poses reused by BlendAnimation every frame, which avoids allocating per frame.
        /// </summary>
        readonly Pose pose0 = new Pose();
        readonly Pose pose1 = new Pose();

        /// <summary>
        /// FIFO queue of phonetic morph animations consumed by UpdatePhonetics.
        /// </summary>
        readonly List<Animation> says = new List<Animation>();
        /// <summary>
        /// Carries the current document into model.ValidateMeshes during Convert.
        /// </summary>
        readonly RenderingContext context = new RenderingContext();

        /// <summary>
        /// Keyed by source Image, so submeshes sharing an image share one texture.
        /// </summary>
        Dictionary<Image, Texture> textures;
        UnityEngine.Material[] materials;
        UnityEngine.Mesh mesh;

        /// <summary>
        /// Working copies of positions and normals. ApplyMorphs compares new morph positions
        /// against vertices to detect changes.
        /// </summary>
        Vector3[] vertices;
        Vector3[] normals;

        /// <summary>
        /// Parallel arrays indexed like model.Bones. A rigidbodies entry is null where the bone has
        /// no Rigidbody.
        /// </summary>
        Transform[] bones;
        Rigidbody[] rigidbodies;

        /// <summary>
        /// Selects recomputed normals for morphed vertices (true) or the model's stored normals
        /// (false) in UpdateVertexNormals.
        /// </summary>
        public bool UseMorphNormals;
        VertexCorners[] vertexCorners;
        /// <summary>
        /// Times at which BlendAnimation samples the previous and current animations.
        /// </summary>
        private float previousAnimationTime;
        private float animationTime;

        void UnloadMaterials()
        {
            if (materials != null)
            {
                Unload(materials);
                materials = null;
            }
        }

        void UnloadTextures()
        {
            if (textures != null)
            {
                Unload(textures.Values.ToArray());
                textures = null;
            }
        }

        /// <summary>
        /// Destroy is deferred to the end of the frame and can only be used in play mode. In edit
        /// mode, DestroyImmediate is used instead.
        /// </summary>
        static void Unload(UnityEngine.Object item)
        {
            if (Application.isPlaying)
            {
                UnityEngine.Object.Destroy(item);
            }
            else
            {
                UnityEngine.Object.DestroyImmediate(item);
            }
        }

        static void Unload(IEnumerable<UnityEngine.Object> items)
        {
            foreach (var item in items)
            {
                Unload(item);
            }
        }
        /// <summary>
        /// Destroys the generated mesh, materials and textures, then whatever mesh and materials
        /// the renderers still reference, and finally clears the mesh filters.
        /// </summary>
        void Unload()
        {
            if (this.mesh != null)
            {
                Unload(this.mesh);
                this.mesh = null;
            }
            UnloadMaterials();
            UnloadTextures();
            DornetroHelper.Apply(this, (SkinnedMeshRenderer i) =>
            {
                UnityEngine.Mesh sharedMesh = i.sharedMesh;
                i.sharedMesh = null;
                Unload(sharedMesh);
                foreach (var sharedMaterial in i.sharedMaterials)
                {
                    if (sharedMaterial != null)
                    {
                        Unload(sharedMaterial);
                    }
                }

                // In play mode, Renderer.materials returns per-renderer material instances, so
                // those are destroyed as well.
                if (Application.isPlaying)
                {
                    foreach (var material in i.materials)
                    {
                        if (material != null)
                        {
                            Unload(material);
                        }
                    }
                }

                // Empty arrays keep the renderer from referencing destroyed materials.
                i.materials = i.sharedMaterials = new UnityEngine.Material[0];
            });

            DornetroHelper.Apply(this, (MeshFilter i) =>
            {
                i.mesh = i.sharedMesh = null;
            });
        }

        void OnDestroy()
        {
            Unload();
        }

        public SkinnedMeshRenderer SkinnedMeshRenderer { get; protected set; }

        /// <summary>
        /// A missing shader is only logged. Initialization continues, and Convert would then pass
        /// that null shader to new Material. The players must be wired before Load and before any
        /// Update.
        /// </summary>
        public void Initialize()
        {
            SkinnedMeshRenderer = GetComponent<SkinnedMeshRenderer>();
            defaultShader = Shader.Find("Dornetro/Basic");
            if (defaultShader == null)
            {
                Debug.LogError("Dornetro/Basic shader not found.");
                Debug.DebugBreak();
            }

            unlitShader = Shader.Find("Dornetro/Unlit");
            if (unlitShader == null)
            {
                Debug.LogError("Dornetro/Unlit shader not found.");
                Debug.DebugBreak();
            }

            player.Sequencer = sequencer;
            player.AnimationSampler = sampler;
            player.MorphSampler = morphSampler;
            phoneticsPlayer.MorphSampler = new MorphSampler();
            phoneticsPlayer.Sequencer = new AnimationSequencer();

            Load();
        }

        public void Load()
        {
            // Only marks the player as playing. Nothing is shown until Convert supplies a model.
            player.IsPlaying = true;
        }

        /// <summary>
        /// Runs every frame, and also in the editor because of ExecuteInEditMode.
        /// </summary>
        public void Update()
        {
            var elapsedTime = Time.deltaTime * LocalTimeScale;

            UpdateInternal(elapsedTime);
        }

        /// <summary>
        /// Poses the model with the previous animation at previousAnimationTime into pose0, then
        /// with the current one at animationTime into pose1, and lerps the two into player.Model.
        /// It returns true so the caller skips the normal timed update. As a side effect,
        /// player.Time is left at animationTime and the sampler on dornetroAnimation.
        /// </summary>
        private bool BlendAnimation()
        {
            if (dornetroPreviousAnimation == null || dornetroAnimationBlendAmount >= 1.0f)
            {
                return false;
            }

            ApplyPose(player, dornetroPreviousAnimation, previousAnimationTime);
            pose0.ReadFrom(player.Model);

            ApplyPose(player, dornetroAnimation, animationTime);
            pose1.ReadFrom(player.Model);

            Pose.Lerp(pose0, pose1, dornetroAnimationBlendAmount, player.Model);
            return true;
        }

        /// <summary>
        /// Update(0, 0) evaluates the pose at the given time without advancing it. The parameter
        /// shadows the player field.
        /// </summary>
        private void ApplyPose(AnimationPlayer player, Animation animation, float time)
        {
            player.Time = time;
            player.AnimationSampler.Animation = animation;
            player.Update(0f, 0f);
        }

        /// <summary>
        /// With immediate, the queue is emptied and the playing animation dropped, so the next
        /// UpdatePhonetics starts this one at once. Otherwise it waits behind the queued ones.
        /// </summary>
        public void Say(Animation animation, bool immediate = false)
        {
            if (immediate)
            {
                says.Clear();
                phoneticsPlayer.MorphSampler.Animation = null;
            }
            says.Add(animation);
        }

        /// <summary>
        /// Starts the next queued animation when none is loaded or the current one has reached its
        /// Duration. For example, with a Duration of 1.2 and Time 1.25, the next one is dequeued at
        /// Time 0 and the 0.05 overshoot is discarded. With a finished animation and an empty
        /// queue, it returns without updating.
        /// </summary>
        public void UpdatePhonetics(float elapsedTime)
        {
            if (phoneticsPlayer.MorphSampler == null)
            {
                return;
            }

            if (player.Model == null)
            {
                return;
            }

            // Shares the main model, so phonetic morph weights act on the same model that
            // ApplyMorphs later writes out.
            phoneticsPlayer.Model = player.Model;

            if (phoneticsPlayer.MorphSampler.Animation == null || phoneticsPlayer.Time >= phoneticsPlayer.MorphSampler.Animation.Duration)
            {
                if (says.Count <= 0)
                {
                    return;
                }
                var say = says.First();
                says.RemoveAt(0);

                phoneticsPlayer.MorphSampler.Animation = say;
                phoneticsPlayer.Time = 0f;
            }

            phoneticsPlayer.Update(elapsedTime, elapsedTime);
        }

        /// <summary>
        /// The samplers are reassigned from dornetroAnimation on every call, so changing that field
        /// takes effect on the next update. The order is fixed: pose, phonetics, bone copy,
        /// priority morphers, then mesh write.
        /// </summary>
        public void UpdateInternal(float elapsedTime)
        {
            if (player.AnimationSampler == null)
            {
                return;
            }
            player.AnimationSampler.Animation = dornetroAnimation;
            player.MorphSampler.Animation = dornetroAnimation;

            if (player.Model == null)
            {
                return;
            }

            if (!BlendAnimation())
            {
                player.Update(elapsedTime, elapsedTime);
            }
            else
            {
                // When blending has already posed the skeleton, only the morphers advance.
                player.UpdateMorphers(elapsedTime);
            }

            UpdatePhonetics(elapsedTime);
            
            UpdateUnityBones();

            // While the sequencer is enabled it owns time, so the time is left alone. Otherwise
            // the time loops by subtracting one Duration. For example, with Duration 2 and Time
            // 2.3, it becomes 0.3.
            if (player.Sequencer != null && player.Sequencer.Enabled)
            {
            }
            else if (player.AnimationSampler.Animation != null && player.Time >= player.AnimationSampler.Animation.Duration)
            {
                player.Time -= player.AnimationSampler.Animation.Duration;
            }
            // Re-applying at zero time after phonetics lets the blinker's weights override earlier
            // morph results before ApplyMorphs reads them.
            if (MorphWinkerPriority == MorpherPriority.Important)
            {
                DornetroHelper.Apply(player.MorphWinker, i =>
                {
                    i.ApplyPose(TimeSpan.Zero);
                });
            }
            if (MorphEyePriority == MorpherPriority.Important)
            {
                DornetroHelper.Apply(player.MorphEye, i =>
                {
                    i.ApplyPose(TimeSpan.Zero);
                });
            }
            ApplyMorphs();
        }

        /// <summary>
        /// Reads the mesh through the MeshFilter, which Convert points at the same mesh as the
        /// renderer. A submesh that is hidden, or whose hull is hidden, gets null triangles. A
        /// visible one gets its stored triangles back.
        /// </summary>
        void UpdateUnityMeshVisible(Model model)
        {
            var m = GetComponent<MeshFilter>().sharedMesh;
            for (int n = model.Meshes.Count, i = 0; i < n; i++)
            {
                var mesh = model.Meshes[i];
                if (mesh.VisibleHull && mesh.Visible)
                {
                    m.SetTriangles(meshTriangles[i], i);
                }
                else
                {
                    m.SetTriangles(null, i);
                }
            }
        }

        /// <summary>
        /// Copies model bone rotation and position to each transform only when the bone has no
        /// Rigidbody or a kinematic one, so physics-driven bones are left alone. rigidBodies must
        /// be at least as long as bones.
        /// </summary>
        static void UpdateUnityBones(Transform[] bones, Rigidbody[] rigidBodies, Model model)
        {
            for (int i = 0; i < bones.Length; i++)
            {
                var bone = bones[i];
                var rigidBody = rigidBodies[i];
                if (rigidBody == null || rigidBody.isKinematic)
                {
                    var transform = model.Bones[i].Transform;
                    bone.localRotation = transform.Value.Real;
                    bone.localPosition = transform.Position;
                }
            }
        }

        void UpdateUnityBones()
        {
            UpdateUnityBones(bones, rigidbodies, player.Model);
        }
        /// <summary>
        /// Rewrites the mesh only when at least one morphed position differs, and refreshes normals
        /// only then. It relies on vertices having the same length as model.MorphVertices, as set
        /// up in Convert.
        /// </summary>
        public void ApplyMorphs()
        {
            if (!applyMorph)
            {
                return;
            }

            var model = player.Model;
            try
            {
                model.UpdateMorphs();

                var m = SkinnedMeshRenderer.sharedMesh;

                var changeCount = 0;
                for (int i = 0, n = model.MorphVertices.Length; i < n; i++)
                {
                    var position = model.MorphVertices[i].Position;
                    if (vertices[i] != position)
                    {
                        vertices[i] = position;
                        changeCount++;
                    }
                }

                if (changeCount > 0)
                {
                    m.vertices = vertices;
                    UpdateVertexNormals(m);
                }
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
                applyMorph = false;
            }
        }

        /// <summary>
        /// Convert fills rigidbodies with nulls. Call this after adding or removing Rigidbody
        /// components on the bone objects so UpdateUnityBones sees them.
        /// </summary>
        public void RefreshRigidbodies()
        {
            rigidbodies = bones.Select(i => i.GetComponent<Rigidbody>()).ToArray();
        }

        /// <summary>
        /// Throws on the first index outside [0, vertexCount). For example, with vertexCount 100,
        /// index 100 fails and index 99 passes.
        /// </summary>
        public static void ValidateTriangles(int[] indices, int vertexCount)
        {
            for(int i = 0; i < indices.Length; i++)
            {
                var index = indices[i];
                if (index >= 0 && index < vertexCount)
                {
                    continue;
                }

                throw new Exception(String.Format("Triangle index is out of range: vertexCount = {0}, indices[{1}] = {2}", vertexCount, i, index));
            }
        }

        /// <summary>
        /// An iterator with no yield before its end. Nothing runs until it is enumerated, for
        /// example by StartCoroutine, and then the whole conversion runs in the first step.
        /// </summary>
        public IEnumerator Convert(Document document, Model model, Texture2D defaultTexture)
        {
            context.CurrentDocument = document;

            var gameObject = this.gameObject;
            var tr = gameObject.transform;

            var meshRenderer = gameObject.GetComponent<SkinnedMeshRenderer>();
            if (AutoInvisible)
            {
                meshRenderer.enabled = false;
            }
            var meshFilter = gameObject.GetComponent<MeshFilter>();	
            var shader = model.DrawingStyle == DrawingStyle.Unlit ? unlitShader : defaultShader;

            // The model is validated and its bones reset before anything is built from it.
            model.ValidateBones();
            model.ResetBones();
            model.ValidateMeshes(context);
            model.ValidateHullVisibles();
            model.ValidateMorph();
            var morphVertexCount = model.UpdateMorphs();
            LogFormat("Active morph vertices: {0}", morphVertexCount);

            // Frees the previous conversion's mesh, materials and textures before new ones are
            // made.
            Unload();

            mesh = new UnityEngine.Mesh()
            {
                name = model.Name,
                hideFlags = HideFlags.DontSave
            };
            // Marked dynamic because ApplyMorphs rewrites vertices and normals at runtime.
            mesh.MarkDynamic();

            var vertexCount = model.Vertices.Count;
            LogFormat("v={0} i={1}", vertexCount, model.Indices.Count);

            LogFormat("bones = {0}", model.Bones.Count);

            // Positions come from the morphed vertices, so the first frame already shows active
            // morphs. Normals start from the base vertices.
            mesh.vertices = vertices = AotSafeHelper.ToSelectedArray(model.MorphVertices, v => v.Position);
            mesh.normals = normals = model.Vertices.Select(v => v.Normal).ToArray();
            mesh.uv = model.Vertices.Select(v => v.TextureCoordinate).ToArray();
            // The fourth weight is derived so the four sum to 1. For example, x 0.5, y 0.3 and z
            // 0.2 give w 0.
            mesh.boneWeights = model.Vertices.Select(v => new BoneWeight
            {
                boneIndex0 = (int)v.BoneIndices.X,
                boneIndex1 = (int)v.BoneIndices.Y,
                boneIndex2 = (int)v.BoneIndices.Z,
                boneIndex3 = (int)v.BoneIndices.W,
                weight0 = v.BoneWeights.x,
                weight1 = v.BoneWeights.y,
                weight2 = v.BoneWeights.z,
                weight3 = 1.0f - v.BoneWeights.x - v.BoneWeights.y - v.BoneWeights.z
            }).ToArray();
            if (Logging && mesh.boneWeights.Any(i => i.boneIndex0 < 0 || i.boneIndex1 < 0 || i.boneIndex2 < 0 || i.boneIndex3 < 0))
            {
                Debug.LogWarning("An invalid bone index found.");
            }

            // Slices the shared index list per submesh. FlipFace reverses the whole slice, which
            // flips each triangle's winding. For example, [0,1,2,3,4,5] becomes [5,4,3,2,1,0],
            // that is, triangles (5,4,3) and (2,1,0).
            meshTriangles = model.Meshes.Select(sourceMesh =>
            {
                var materialIndices = model.Indices.Skip(sourceMesh.IndexStart).Take(sourceMesh.IndexCount);
                if (CoordinateHelper.FlipFace)
                {
                    materialIndices = materialIndices.Reverse();
                }
                return materialIndices.ToArray();
            }).ToArray();

            var subMeshCount = model.Meshes.Count;
            mesh.subMeshCount = subMeshCount;
            // The rethrown exception names the submesh. Because this loop is outside the try block
            // below, the exception leaves Convert, and the renderer stays disabled when
            // AutoInvisible is set.
            for (var i = 0; i < subMeshCount; i++)
            {
                try
                {
                    ValidateTriangles(meshTriangles[i], vertexCount);
                }
                catch (Exception ex)
                {
                    throw new Exception("Mesh " + i + " : " + ex.Message);
                }
                mesh.SetTriangles(meshTriangles[i], i);
            }

            UnloadTextures();
            textures = new Dictionary<Image, Texture>();

            var sb = !Logging ? null : new StringBuilder();
            if (Logging)
            {
                sb.AppendFormat("Images[{0}] {{ ", document.Images.Count);

                document.Images.ForEach((image) =>
                {
                    sb.Append("\"");
                    sb.Append(image.Name);
                    sb.Append("\", ");
                });

                sb.AppendLine("}");
            }

            try
            {
                UnloadMaterials();
                materials = new UnityEngine.Material[model.Meshes.Count];
                for (int i = 0; i < materials.Length; i++)
                {
                    var modelMesh = model.Meshes[i];
                    var meshMaterial = modelMesh.Material;
                    Texture texture = null;

                    // A material without a resolved image gets no texture and falls back to
                    // defaultTexture. An image is converted to a texture once, and later submeshes
                    // reuse it from the dictionary.
                    if (meshMaterial.TextureImage == null)
                    {
                        if (!string.IsNullOrEmpty(meshMaterial.Texture))
                        {
                            LogFormat("Texture {0} was not resolved.", meshMaterial.Texture);
                        }
                    }
                    else if (!textures.TryGetValue(meshMaterial.TextureImage, out texture)
                        && !textures.ContainsKey(meshMaterial.TextureImage))
                    {
                        texture = DornetroHelper.ToTexture2DDirect(meshMaterial.TextureImage);
                        textures.Add(meshMaterial.TextureImage, texture);
                    }

                    var material = new UnityEngine.Material(shader)
                    {
                        name = modelMesh.Name,
                        hideFlags = HideFlags.DontSave,
                        mainTexture = texture ?? defaultTexture,
                    };

                    material.SetColor("_Color", DornetroHelper.ToColor(meshMaterial.DiffuseColor.Value));
                    material.SetColor("_SpecColor", DornetroHelper.ToColor(meshMaterial.SpecularColor.Value));
                    // Maps specular power to the shader's 0–1 range. For example, 64 gives 0.5.
                    material.SetFloat("_Shininess", meshMaterial.SpecularPower * 1.0f / 128.0f);
                    material.SetColor("_AmbientColor", DornetroHelper.ToColor(meshMaterial.AmbientColor.Value));
                    material.SetColor("_Emission", DornetroHelper.ToColor(meshMaterial.EmissiveColor.Value));
                    material.SetFloat("_Alpha", meshMaterial.Alpha);
                    material.SetFloat("_Gamma", GammaValue);
                    materials[i] = material;
                }

                if (Logging)
                {
                    sb.AppendFormat("Textures[{0}] {{ ", textures.Count);
                    foreach (var image in textures.Keys)
                    {
                        sb.Append("\"");
                        sb.Append(image.Name);
                        sb.Append("\", ");
                    }
                    sb.Append("}");

                    Log(sb);
                }

                meshRenderer.materials = meshRenderer.sharedMaterials = materials;
                mesh.RecalculateBounds();

                // Bind poses are transposed before use and keep model.Bones order, which matches
                // the bones array assigned to the renderer.
                var bindposes = model.Bones.Select(bone => bone.InverseBindPose.Value.AsMatrix.transpose).ToArray();

                // Clears bone objects from a previous conversion before new ones are created. In
                // play mode Destroy is deferred, so they are detached first: until the end of the
                // frame, lookups by bone name under the model find the new bones only.
                for (int i = tr.childCount - 1; i >= 0; i--)
                {
                    var child = tr.GetChild(i).gameObject;
                    child.transform.SetParent(null);
                    Unload(child);
                }

                // All bone objects are created before any parenting, because a parent index may
                // refer to a bone later in the list. Roots (ParentIndex < 0) hang under this
                // transform.
                bones = model.Bones.Select(bone => new GameObject(bone.Names == null ? null : bone.Names.Default) { hideFlags = HideFlags.DontSave })
                    .Select(i => i.transform).ToArray();
                rigidbodies = new Rigidbody[bones.Length];
                for (int i = 0; i < bones.Length; i++)
                {
                    var modelBone = model.Bones[i];
                    bones[i].parent = modelBone.ParentIndex < 0 ? gameObject.transform : bones[(int)modelBone.ParentIndex];
                }
                // Every rigidbodies entry is still null here, so every bone gets the model's
                // initial pose.
                UpdateUnityBones(bones, rigidbodies, model);

                mesh.bindposes = bindposes;
                meshRenderer.bones = bones;
                if (meshRenderer.sharedMesh != null)
                {
                    Unload(meshRenderer.sharedMesh);
                }
                // One mesh is shared by renderer and filter. ApplyMorphs reaches it through the
                // renderer and UpdateUnityMeshVisible through the filter.
                meshRenderer.sharedMesh = meshFilter.mesh = meshFilter.sharedMesh = mesh;

                UpdateUnityMeshVisible(model);

                // Setting the model is what lets UpdateInternal and UpdatePhonetics run.
                player.Model = model;
                // Gaze and blink run over the model's eye and blink morphs; a morph it lacks is left out.
                player.MorphEye = new MorphEye { LeftMorph = FindMorph(model, "Eye_Left"), RightMorph = FindMorph(model, "Eye_Right"), UpMorph = FindMorph(model, "Eye_Up"), DownMorph = FindMorph(model, "Eye_Down") };
                // The blinker drives the morph named Blink, if the model has one.
                player.MorphWinker = new MorphBlinker { Morph = FindMorph(model, "Blink") };

                Log(mesh.bounds);

                // Built before UpdateInternal(0), whose ApplyMorphs may recompute normals from
                // vertexCorners.
                ValidateVertexCorners(vertexCount, meshTriangles, document);

                // Poses and morphs the model once at its current time without advancing it.
                UpdateInternal(0);
            }
            catch (Exception ex)
            {
                Log(ex);
            }
            if (AutoVisible)
            {
                meshRenderer.enabled = true;
            }

            Log("converted");
            yield break;
        }

        /// <summary>
        /// Matches on either the default or the alternative name. Returns null when no morph
        /// matches.
        /// </summary>
        static Morph FindMorph(Model model, string name)
        {
            return model.Morphs.Find(i => i.Names.Default == name || i.Names.Alternative == name);
        }

        /// <summary>
        /// On failure the exception is logged and vertexCorners keeps whatever it held before.
        /// </summary>
        private void ValidateVertexCorners(int vertexCount, int[][] meshTriangles, Document document)
        {
            try
            {
                vertexCorners = GetNonBoundaryVertexCorners(vertexCount, meshTriangles, document).ToArray();
                LogFormat("Vertex Corners: {0}", vertexCorners.Length);
            }
            catch (Exception ex)
            {
                Log(ex);
                Debug.DebugBreak();
            }
        }

        /// <summary>
        /// These overloads return true without writing anything. Only the Exception overload
        /// reaches the Unity console.
        /// </summary>
        static bool Log(string message)
        {
            return true;
        }

        static bool LogFormat(string message, params object[] args)
        {
            return true;
        }

        static bool Log(object message)
        {
            return true;
        }

        public static void Log(Exception ex)
        {
            Debug.LogException(ex);
        }

        /// <summary>
        /// With UseMorphNormals, only vertices listed in vertexCorners get recomputed normals, and
        /// all others keep their values in normals. Otherwise, every normal is reset to the model's
        /// stored one.
        /// </summary>
        void UpdateVertexNormals(UnityEngine.Mesh mesh)
        {
            var model = player.Model;
            if (UseMorphNormals)
            {
                for (var i = 0; i < vertexCorners.Length; i++)
                {
                    vertexCorners[i].ApplyNormal(vertices, normals);
                }
                mesh.normals = normals;
            }
            else
            {
                var ns = mesh.normals;
                for (var i = 0; i < model.Vertices.Count; i++)
                {
                    ns[i] = model.Vertices[i].Normal;
                }
                mesh.normals = ns;
            }
        }

        /// <summary>
        /// Corners holds index pairs, one pair per triangle touching Center, in the order
        /// AddCorners gives them: the vertex before Center, then the one after it in the triangle's
        /// winding.
        /// </summary>
        public sealed class VertexCorners
        {
            public int Center;
            public readonly List<int> Corners = new List<int>();
            /// <summary>
            /// Angle-weighted normal: each corner adds its unit face normal times the angle between
            /// its two edges. Clamping the dot product to [0,1] caps the weight at π/2. For
            /// example, a 60° corner has dot 0.5 and weight π/3, and any obtuse corner counts as
            /// π/2.
            /// </summary>
            public void GetNormal(Vector3[] vertices, out Vector3 result)
            {
                Vector3 center = vertices[Center];
                result = Vector3.zero;
                // 外積は右ねじ法則により、左回りで計算しないと面が裏向きになる
                for (int i = 0, n = Corners.Count; i < n; i += 2)
                {
                    var a = vertices[Corners[i]] - center;
                    var b = vertices[Corners[i + 1]] - center;
                    a.Normalize();
                    b.Normalize();
                    result += Vector3.Cross(b, a).normalized * Mathf.Acos(Mathf.Clamp(Vector3.Dot(a, b), 0f, 1f));
                }
                result.Normalize();
            }

            public void ApplyNormal(Vector3[] vertices, Vector3[] normals)
            {
                // Writes the result straight into normals[Center].
                GetNormal(vertices, out normals[Center]);
            }

            public override string ToString()
            {
                var o = new StringBuilder();
                o.AppendFormat("VertexCorners {{ {0}: ", Center);
                Corners.ForEach(c =>
                {
                    o.AppendFormat("{0}, ", c);
                });
                o.Append("}");
                return o.ToString();
            }
        }

        /// <summary>
        /// Marks each vertex index referenced by the first Intact-style morph of every model in the
        /// document. Every index must be below vertexCount.
        /// </summary>
        public static bool[] GetMorphVertexFlags(int vertexCount, Document document)
        {
            var result = new bool[vertexCount];

            document.Models.ForEach(model =>
            {
                var morph = model.Morphs.Find(m => m.Style == MorphStyle.Intact);
                if (morph != null)
                {
                    morph.Vertices.ForEach(v => { result[v.Index] = true; });
                }
            });

            return result;
        }

        /// <summary>
        /// Lazy: the body runs when the result is enumerated, as in ValidateVertexCorners. It
        /// builds corner lists from every submesh, then yields only flagged vertices that belong to
        /// at least one triangle (two corners per triangle). Flagged vertices with no triangle are
        /// counted as errors, which are logged after enumeration finishes.
        /// </summary>
        public static IEnumerable<VertexCorners> GetNonBoundaryVertexCorners(int vertexCount, int[][] meshTriangles, Document document)
        {
            var nonBoundaryVertices = GetNonBoundaryVertexFlags(vertexCount, meshTriangles, document);

            var vertexCorners = new VertexCorners[vertexCount];
            for (int i = 0; i < vertexCorners.Length; i++)
            {
                vertexCorners[i] = new VertexCorners { Center = i };
            }
            int n = meshTriangles.Length;
            int count = 0;
            var s = new StringBuilder();
            for (int i = 0; i < n; i++)
            {
                var indices = meshTriangles[i];
                if (Logging)
                {
                    s.AppendFormat("mesh[{0}] {{", i);
                }
                for (int j = 0, v = indices.Length; j < v; j += 3, count++)
                {
                    AddCorners(vertexCorners, indices[j], indices[j + 1], indices[j + 2]);
                    if (Logging)
                    {
                        s.AppendFormat("{0}-{1}-{2}, ", indices[j], indices[j + 1], indices[j + 2]);
                    }
                }
                if (Logging)
                {
                    s.AppendLine("}");
                }
            }
            LogFormat("corners {0} : {1}", count, s.ToString());

            int errors = 0;
            int candidates = 0;
            for (int i = 0; i < vertexCorners.Length; i++)
            {
                if (!nonBoundaryVertices[i])
                {
                    continue;
                }
                ++candidates;

                if (vertexCorners[i].Corners.Count < 2)
                {
                    ++errors;
                    continue;
                }

                yield return vertexCorners[i];
            }

            if (errors > 0)
            {
                Debug.LogErrorFormat("Invalid VertexCorners: {0} error(s) in {1} item(s).", errors, candidates);
                Debug.LogFormat("Meshes: {0}", n);
            }
            else
            {
                LogFormat("VertexCorners: {0} item(s).", candidates);
            }
        }
        /// <summary>
        /// For triangle a→b→c, each vertex receives its previous and next vertex in winding order:
        /// b gets (a,c), c gets (b,a) and a gets (c,b). This keeps GetNormal's cross products
        /// facing one way.
        /// </summary>
        public static void AddCorners(VertexCorners[] vertices, int a, int b, int c)
        {
            vertices[b].Corners.Add(a);
            vertices[b].Corners.Add(c);
            vertices[c].Corners.Add(b);
            vertices[c].Corners.Add(a);
            vertices[a].Corners.Add(c);
            vertices[a].Corners.Add(b);
        }

        /// <summary>
        /// An edge between two vertex indices. EdgeEqualityComparer makes its direction irrelevant.
        /// </summary>
        public struct Edge
        {
            public int a, b;
        }

        /// <summary>
        /// Starts from the morph vertices and clears every vertex lying on an open edge, so only
        /// interior morph vertices remain flagged.
        /// </summary>
        public static bool[] GetNonBoundaryVertexFlags(int vertexCount, int[][] meshTriangles, Document document)
        {
            var flags = GetMorphVertexFlags(vertexCount, document);

            foreach (var item in GetVertices(GetBoundaryEdges(meshTriangles)))
            {
                // 境界線上のモーフ頂点は取り除く
                flags[item] = false;
            }

            if (Logging)
            {
                int n = 0;
                var sb = new StringBuilder();
                for (int i = 0; i < flags.Length; i++)
                {
                    if (flags[i])
                    {
                        ++n;
                        sb.Append("*");
                    }
                    else
                    {
                        sb.Append("-");
                    }
                }
                Debug.LogFormat("GetNonBoundaryVertexFlags: non boundary {0} in {1} vertices. {2}", n, flags.Length, sb);
            }

            return flags;
        }

        /// <summary>
        /// Every vertex index not on an open edge, whether or not it is morphed. Except also drops
        /// duplicates.
        /// </summary>
        public static IEnumerable<int> GetNonBoundaryVertices(int vertexCount, int[][] meshTriangles)
        {
            return Enumerable.Range(0, vertexCount).Except(GetVertices(GetBoundaryEdges(meshTriangles)));
        }

        /// <summary>
        /// Yields both endpoints of each edge, so shared vertices appear more than once.
        /// </summary>
        public static IEnumerable<int> GetVertices(IEnumerable<Edge> edges)
        {
            foreach (var item in edges)
            {
                yield return item.a;
                yield return item.b;
            }
        }

        // 境界線
        public static IEnumerable<Edge> GetBoundaryEdges(int[][] meshTriangles)
        {
            // Counts each undirected edge across all submeshes together. Edges used exactly once
            // are boundary edges. For example, triangles (0,1,2) and (2,1,3) share 1–2, which is
            // counted twice, leaving four boundary edges. An edge used three or more times is not
            // boundary.
            var edgeCounts = new Dictionary<Edge, int>(EdgeEqualityComparer.Instance);
            foreach (var item in GetEdges(meshTriangles))
            {
                int count;
                edgeCounts[item] = edgeCounts.TryGetValue(item, out count) ? count + 1 : 1;
            }
            return edgeCounts.Where(g => g.Value == 1).Select(g => g.Key);
        }

        /// <summary>
        /// Equality ignores direction. XOR is symmetric, so (a,b) and (b,a) hash alike.
        /// </summary>
        public sealed class EdgeEqualityComparer : IEqualityComparer<Edge>
        {
            public static readonly EdgeEqualityComparer Instance = new EdgeEqualityComparer();
            public bool Equals(Edge x, Edge y)
            {
                return x.a == y.a && x.b == y.b || x.b == y.a && x.a == y.b;
            }

            public int GetHashCode(Edge obj)
            {
                return obj.a ^ obj.b;
            }
        }

        /// <summary>
        /// Yields the three directed edges of every triangle. Each index array's length must be a
        /// multiple of 3, or indexing runs past its end.
        /// </summary>
        public static IEnumerable<Edge> GetEdges(int[][] meshTriangles)
        {
            int n = meshTriangles.Length;
            for (int i = 0; i < n; i++)
            {
                var indices = meshTriangles[i];
                for (int j = 0, v = indices.Length; j < v; j += 3)
                {
                    yield return new Edge
                    {
                        a = indices[j + 0],
                        b = indices[j + 1]
                    };
                    yield return new Edge
                    {
                        a = indices[j + 1],
                        b = indices[j + 2]
                    };
                    yield return new Edge
                    {
                        a = indices[j + 2],
                        b = indices[j + 0]
                    };
                }
            }
        }

		/// <summary>
		/// Does nothing before Convert has set a model.
		/// </summary>
		public void ResetBones ()
		{
			if (player.Model != null)
			{
				player.Model.ResetBones ();
			}
		}
		
		/// <summary>
		/// Read only by BlendAnimation, for sampling dornetroPreviousAnimation.
		/// </summary>
		public void SetPreviousAnimationTime(float time)
		{
            previousAnimationTime = time;
        }
		
		/// <summary>
		/// player.Time drives the unblended path, while animationTime is what BlendAnimation
		/// samples, so both are kept.
		/// </summary>
		public void SetAnimationTime(float time)
		{
            if (player.Model != null)
			{
				player.Time = time;
			}
            animationTime = time;
        }
		
        /// <summary>
        /// Updates the renderer's shared materials, that is, the ones Convert created, without
        /// instancing them.
        /// </summary>
        public void ApplyGammaValue()
        {
            foreach (var material in GetComponent<Renderer>().sharedMaterials)
            {
                material.SetFloat("_Gamma", GammaValue);
            }
        }

        /// <summary>
        /// Needs player.Model, so it must run after Convert. Picks the shader by DrawingStyle, as
        /// Convert does.
        /// </summary>
        public void ApplyShader()
        {
            var shader = player.Model.DrawingStyle == DrawingStyle.Unlit ? unlitShader : defaultShader;

            foreach (var material in GetComponent<Renderer>().sharedMaterials)
            {
                material.shader = shader;
            }
        }
        /// <summary>
        /// Enables the sequencer and clears both samplers. UpdateInternal assigns dornetroAnimation
        /// to the samplers again on its next call, and while the sequencer is enabled it skips the
        /// time wrap.
        /// </summary>
        public void SetSequence(AnimationSequence sequence)
        {
            Player.Sequencer.SetAnimationSequence(sequence, Player);
            Player.Sequencer.Enabled = true;
            Player.AnimationSampler.Animation = null;
            Player.MorphSampler.Animation = null;
        }
    }
}
