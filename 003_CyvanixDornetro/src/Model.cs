/*
 * Holds a skinned, morphable mesh model and the operations that build and pose it. Copy fills a
 * model from another, and Join merges one in. Both remap bone indices by bone name and offset the
 * vertex, triangle, morph and mesh indices, and they share Hull objects by name through the target
 * Document. ValidateBones must run before posing: it numbers the bones and builds FlattenedBones
 * with parents before children, which UpdateBones, UpdateSkinTransforms and JoinBones depend on.
 * ValidateMorph sizes MorphVertices, which UpdateMorphs then rewrites from the first morph plus
 * weighted offsets.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using Cyvanix.Dornetro;
using System.Xml.Serialization;

namespace Cyvanix.Dornetro
{
	/// <summary>
	/// Element of Mesh
	/// </summary>
	public class Element
	{
		public string Name { get; set; }
		public string Source { get; set; }
	}

	/// <summary>
	/// Element of Scene
	/// </summary>
	public class SceneElement : Element
	{
		public RefDualQuaternion Transform { get; set; }
		public bool Visible { get; set; }

		public SceneElement()
		{
			Transform = DualQuaternion.Identity;
			Visible = true;
		}
	}

	/// <summary>
	/// Model has Mesh
	/// </summary>
	public class Model : SceneElement
	{
		/// <summary>
		/// Validate Morph 
		/// </summary>
		public void ValidateMorph()
		{
			// Call this after Vertices is filled and before UpdateMorphs, which indexes
			// MorphVertices. Each runtime position starts at the base vertex position.
			MorphVertices = new RuntimeMorphVertex[Vertices.Count];
			for (int i = 0; i < MorphVertices.Length; ++i)
			{
				MorphVertices[i].Position = Vertices[i].Position;
			}
		}

		/// <summary>
		/// A list of Mesh
		/// </summary>
		public List<Mesh> Meshes { get; set; }

		/// <summary>
		/// A list of Morph
		/// </summary>
		public List<Morph> Morphs { get; set; }

		/// <summary>
		/// A list of Bones
		/// </summary>
		public List<Bone> Bones { get; set; }

		/// <summary>
		/// A list of InverseKinematicsGroup
		/// </summary>
		public List<InverseKinematicsGroup> InverseKinematicsGroups { get; set; }

		/// <summary>
		/// A list of Vertices
		/// </summary>
		public List<Vertex> Vertices { get; set; }

		/// <summary>
		/// A list of Indices
		/// </summary>
		public List<int> Indices { get; set; }

		/// <summary>
		/// A number of Triangle
		/// </summary>
		public int NumberTriangles { get { return Indices != null ? (Indices.Count / 3) : 0; } }
		/// <summary>
		/// Style of Drawing 
		/// </summary>
		public DrawingStyle DrawingStyle { get; set; }

		/// <summary>
		/// Create empty model
		/// </summary>
		public static Model CreateEmpty()
		{
			// Every list, plus HullStates, is created here, so Clear, Copy, Join and SetCapacity
			// can run on the result. A model made with new Model() leaves these null.
			return new Model()
			{
				Meshes = new List<Mesh>(),
				Morphs = new List<Morph>(),
				Bones = new List<Bone>(),
				Vertices = new List<Vertex>(),
				Indices = new List<int>(),
				HullStates = new Cyvanix.Dornetro.HullStates(),
				InverseKinematicsGroups = new List<InverseKinematicsGroup>(),
			};
		}

		/// <summary>
		/// Structure has Hulls
		/// </summary>
		public HullStates HullStates { get; set; }

		/// <summary>
		/// Validate Meshes
		/// </summary>
		public void ValidateMeshes(RenderingContext context)
		{
			// Each mesh is validated against the context and is then given this model so it can
			// update its vertex range.
			foreach (var mesh in Meshes)
			{
				mesh.Validate(context);
				mesh.UpdateVertexRange(this);
			}
		}

		/// <summary>
		/// Validate Visible of Hull
		/// </summary>
		public void ValidateHullVisibles()
		{
			HullStates.Validate(this);
		}

		/// <summary>
		/// Clear Model
		/// </summary>
		public void Clear()
		{
			// InverseKinematicsGroups, HullStates and FlattenedBones are left untouched.
			Vertices.Clear();
			Indices.Clear();
			Bones.Clear();
			Morphs.Clear();
			Meshes.Clear();
		}

		/// <summary>
		/// Set Capacity of vertices, indices and meshes 
		/// </summary>
		/// <param name="sources">Source Models</param>
		public void SetCapacity(IEnumerable<Model> sources)
		{
			// AOT Safe
			Vertices.Capacity = AotSafeHelper.SumAotSafe(sources, i => i.Vertices.Count);
			// Each capacity is the sum across all sources; for example, sources with 100 and 50
			// vertices give 150. List.Capacity throws ArgumentOutOfRangeException if the sum is
			// below the current Count.
			Indices.Capacity = AotSafeHelper.SumAotSafe(sources, i => i.Indices.Count);
			Meshes.Capacity = AotSafeHelper.SumAotSafe(sources, i => i.Meshes.Count);
		}

		/// <summary>
		/// Copy Model
		/// </summary>
		/// <param name="targetDocument">Document Container</param>
		/// <param name="source">Source Model</param>
		public void Copy(Document targetDocument, Model source)
		{
			// Copy replaces this model's contents and keeps the same Bone objects as the source.
			// Meshes start at offset 0 for both vertices and indices.
			Clear();
			DrawingStyle = source.DrawingStyle;
			Vertices.AddRange(source.Vertices);
			Indices.AddRange(source.Indices);
			Bones.AddRange(source.Bones);
			Name = source.Name;
			// Only Transform.Value is assigned, so this model keeps its own Transform holder.
			Transform.Value = source.Transform.Value;
			Morphs.AddRange(source.Morphs.Clone());
			AddMeshes(targetDocument, source, 0, 0);
		}

		/// <summary>
		/// Add Meshes
		/// </summary>
		private void AddMeshes(Document targetDocument, Model source, int vertexStart, int indexStart)
		{
			// Each mesh is rebuilt with VertexStart and IndexStart shifted to where the source's
			// data begins in this model. For example, a mesh at IndexStart 30 joined after 600
			// indices gets IndexStart 630.
			Meshes.AddRange(source.Meshes.Select(mesh => new Mesh()
			{
				Name = mesh.Name,
				Material = mesh.Material,
				VertexStart = mesh.VertexStart + vertexStart,
				VertexCount = mesh.VertexCount,
				IndexStart = mesh.IndexStart + indexStart,
				IndexCount = mesh.IndexCount,
				Visible = mesh.Visible,
				HullLayers = CloneHullLayers(targetDocument, mesh.HullLayers),
				ReceiveShadowEnabled = mesh.ReceiveShadowEnabled,
				VisibleHull = mesh.VisibleHull,
			}));
		}

		/// <summary>
		/// Clone Hull Layers into target Document
		/// </summary>
		/// <param name="source">Source</param>
		public static List<HullLayer> CloneHullLayers(Document targetDocument, List<HullLayer> source)
		{
			// Layers are pointed at hulls in the target document, matched by name. A missing name
			// adds a new Hull, so later layers with the same name share that Hull.
			var result = new List<HullLayer>();

			foreach (var hullLayer in source)
			{
				var hull = targetDocument.Hulls.Find(item => item.Name == hullLayer.Name);

				if (hull == null)
				{
					targetDocument.Hulls.Add(hull = new Hull()
					{
						Name = hullLayer.Name,
					});
				}

				result.Add(new HullLayer()
				{
					Hull = hull,
					Level = hullLayer.Level,
					Components = hullLayer.Components,
				});
			}

			return result;
		}

		/// <summary>
		/// Returns int[]
		/// </summary>
		public int[] GetBoneIndexMap(Model source)
		{
			// For each source bone, this finds the index of the first local bone whose Names
			// compares equal with ==, or -1 if there is none.
			return source.Bones.Select(i => Bones.FindIndex(j => j.Names == i.Names)).ToArray();
		}

		/// <summary>
		/// Returns int
		/// </summary>
		public static int MapBoneIndex(short value, int[] boneIndexMap)
		{
			// Out-of-range values, including -1 for no bone, map to -1. With a map of length 3,
			// value 5 gives -1 and value 1 gives map[1].
			if ((value < 0) || (value >= boneIndexMap.Length))
			{
				return -1;
			}

			return boneIndexMap[value];
		}

		/// <summary>
		/// Map bone indices
		/// </summary>
		public static Short4 MapBoneIndices(Short4 value, int[] boneIndexMap)
		{
			// The four packed indices are read as floats through ToVector4, truncated back to
			// short and then mapped one by one.
			var value0 = value.ToVector4();
			return new Short4(
				(short)MapBoneIndex((short)value0.x, boneIndexMap),
				(short)MapBoneIndex((short)value0.y, boneIndexMap),
				(short)MapBoneIndex((short)value0.z, boneIndexMap),
				(short)MapBoneIndex((short)value0.w, boneIndexMap));
		}

		/// <summary>
		/// Map Vertex
		/// </summary>
		public IEnumerable<Vertex> MapVertices(Model source, int[] boneIndexMap)
		{
			// Fields are copied as they are, except that BoneIndices is remapped. The query is
			// lazy, so the mapping runs when the result is enumerated, for example by AddRange in
			// Join.
			return source.Vertices.Select(i => new Vertex()
			{
				Dummy = i.Dummy,
				Normal = i.Normal,
				Position = i.Position,
				TextureCoordinate = i.TextureCoordinate,
				BoneWeights = i.BoneWeights,
				BoneIndices = MapBoneIndices(i.BoneIndices, boneIndexMap),
			});
		}

		/// <summary>
		/// Join Bones
		/// </summary>
		protected int[] JoinBones(Model source)
		{
			// Local bones are renumbered to their list positions so that parent.Index below is the
			// correct ParentIndex for a new child.
			for (var i = 0; i < Bones.Count; ++i)
			{
				Bones[i].Index = i;
			}

			// ValidateBones numbers the source bones and builds source.FlattenedBones. The loop
			// can therefore visit each parent before its children and find it already added.
			source.ValidateBones();

			var result = GetBoneIndexMap(source);

			foreach (var bone in source.FlattenedBones)
			{
				var existingBone = Bones.Find(j => j.Names == bone.Names);

				if (existingBone == null)
				{
					var parent = default(Bone);
					if (bone.ParentIndex >= 0)
					{
						var sourceParent = source.Bones[bone.ParentIndex];
						parent = Bones.Find(j => j.Names == sourceParent.Names);
					}

					// A missing bone is appended only if it is a root or if its parent's name
					// exists here. Otherwise it is dropped and its map entry stays -1 from
					// GetBoneIndexMap.
					if ((parent != null) || (bone.ParentIndex < 0))
					{
						// The map entry and the new Index are both read before Add, so each equals
						// the new bone's position. With 40 bones, the new bone gets index 40.
						result[bone.Index] = Bones.Count;
						Bones.Add(new Bone()
						{
							Index = Bones.Count,
							Names = bone.Names,
							LocalBindPose = bone.LocalBindPose,
							HeadPosition = bone.HeadPosition,
							TailPosition = bone.TailPosition,
							InverseBindPose = bone.InverseBindPose,
							InverseKinematicsUsage = bone.InverseKinematicsUsage,
							ParentIndex = parent != null ? (short)parent.Index : (short)-1,
						});
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Join Model
		/// </summary>
		public void Join(Document targetDocument, Model source)
		{
			// These offsets are captured before anything is appended. Source vertex 0 becomes
			// vertexStart, and source index values are shifted by the same amount.
			var vertexStart = Vertices.Count;
			var indexStart = Indices.Count;
			Vertices.AddRange(MapVertices(source, JoinBones(source)));
			// Non-absolute morph entries index into the absolute morph's vertex list, so they are
			// offset by that list's count taken before the merge, not by vertexStart. For example,
			// with 200 absolute entries, a relative entry with index 5 becomes 205.
			var absoluteMorph = Morphs.Find(item => item.Style == MorphStyle.Absolute);
			var morphVertexStart = (absoluteMorph == null) ? 0 : absoluteMorph.Vertices.Count;

			source.Morphs.ForEach(morph =>
			{
				var vertexStart0 = (morph.Style == MorphStyle.Absolute) ? vertexStart : morphVertexStart;
				// Morphs are matched by Names. A match has the offset entries appended to it, and
				// a match with a different Style throws.
				var existingMorph = Morphs.Find(item => item.Names == morph.Names);
				if (existingMorph == null)
				{
					Morphs.Add(new Morph()
					{
						Names = morph.Names,
						Style = morph.Style,
						Weight = morph.Weight,
						Vertices = morph.Vertices.Select(vertex => new MorphVertex()
						{
							Index = vertex.Index + vertexStart0,
							Position = vertex.Position,
						}).ToList(),
					});
				}
				else
				{
					if (existingMorph.Style != morph.Style)
					{
						throw new System.Exception("2 morph styles not matched.");
					}

					existingMorph.Vertices.AddRange(morph.Vertices.Select(vertex => new MorphVertex()
					{
						Index = vertex.Index + vertexStart0,
						Position = vertex.Position,
					}));
				}
			});

			// Triangle indices are shifted by vertexStart so they point at the appended vertices.
			// Meshes are then added with both offsets.
			Indices.AddRange(source.Indices.Select(index => index + vertexStart));
			AddMeshes(targetDocument, source, vertexStart, indexStart);
		}

		/// <summary>
		/// Reset Bone
		/// </summary>
		public void ResetBones()
		{
			foreach (var bone in Bones)
			{
				// A root's local transform is its BindPose. A child's local transform is its
				// parent's InverseBindPose times its own BindPose, which is its bind pose relative
				// to the parent.
				bone.Transform.Value = (bone.ParentIndex < 0) ?
					bone.BindPose :
					Bones[bone.ParentIndex].InverseBindPose.Value * bone.BindPose;
				// Clearing the flag forces UpdateBones to recompute every world and skin
				// transform.
				bone.ValidWorldTransform = false;
			}
			UpdateBones();
		}

		/// <summary>
		/// UseInverseKinematics
		/// </summary>
		[XmlIgnore]
		public bool UseInverseKinematics { get; set; }

		/// <summary>
		/// InverseKinematicsGroup
		/// </summary>
		[XmlIgnore]
		public InverseKinematicsUsage InverseKinematicsUsage { get; set; }

		/// <summary>
		/// MorphVertices
		/// </summary>
		[XmlIgnore]
		public RuntimeMorphVertex[] MorphVertices { get; protected set; }

		#region ----
		/// <summary>
		/// Filled only by ValidateBones. While it is empty, UpdateBones and UpdateSkinTransforms do
		/// nothing.
		/// </summary>
		private List<Bone> flattenedBones = new List<Bone>();

		/// <summary>
		/// Constructor Model
		/// </summary>
		public Model()
		{
			UseInverseKinematics = true;
		}

		/// <summary>
		/// Update Morph
		/// </summary>
		public int UpdateMorphs()
		{
			int count = 0;
			Vector3 position;
			// The first morph is the absolute base, and its positions overwrite MorphVertices at
			// each vertex.Index. ValidateMorph must have sized the array beforehand.
			var absoluteMorph = Morphs.FirstOrDefault();

			if (absoluteMorph != null)
			{
				absoluteMorph.Vertices.ForEach(vertex =>
				 {
					 MorphVertices[vertex.Index].Position = vertex.Position.Value;
				 });
			}

			// Each later morph with a non-zero weight adds weight × offset to the base position.
			// Its vertex.Index selects an entry in the first morph, and that entry's Index is the
			// model vertex. For example, weight 0.5 and offset (0,2,0) add (0,1,0). The return
			// value counts the offsets applied.
			for (int i = 1; i < Morphs.Count; ++i)
			{
				var morph = Morphs[i];
				if (morph.Weight != 0.0f)
				{
					morph.Vertices.ForEach(vertex =>
					 {
						 var index = Morphs[0].Vertices[vertex.Index].Index;
						 Helper.Multiply(ref vertex.Position.Value, morph.Weight, out position);
						 Helper.Add(ref MorphVertices[index].Position, ref position, out MorphVertices[index].Position);
						 ++count;
					 });
				}
			}
			return count;
		}

		/// <summary>
		/// Reset Inverse Kinematics
		/// </summary>
		public void ResetInverseKinematics()
		{
			foreach (var group in InverseKinematicsGroups)
			{
				group.ResetInverseKinematics(this);
			}
		}

		/// <summary>
		/// Update Inverse Kinematics
		/// </summary>
		/// <param name="usage">InverseKinematicsUsage</param>
		public void UpdateInverseKinematics(InverseKinematicsUsage usage)
		{
			// Only groups whose Usage equals usage are solved, in list order.
			if (!UseInverseKinematics)
			{
				return;
			}

			foreach (var group in InverseKinematicsGroups)
			{
				if (group.Usage == usage)
				{
					group.UpdateInverseKinematics(this);
				}
			}
		}

		/// <summary>
		/// Update Previous Bones
		/// </summary>
		public void UpdatePreviousTransforms()
		{
			// Saves each local Transform so that LimitBonesMovement can measure the change made
			// since this call.
			if (Bones == null)
			{
				return;
			}

			foreach (var bone in Bones)
			{
				bone.PreviousTransform.Value = bone.Transform.Value;
			}
		}

		/// <summary>
		/// Limit Bones' Movement
		/// </summary>
		public void LimitBonesMovement(float boneSpeedLimitPerFrame, float boneAngleChangeLimitPerFrame)
		{
			DualQuaternion change;
			Matrix4x4 matrix;
			Vector3 axis;
			float angle;
			Quaternion rotation;
			Vector3 translation;
			float translationLength;

			foreach (var bone in Bones)
			{
				// change = inverse(previous) × current, which is the local motion since the
				// previous transform was saved.
				DualQuaternion.Invert(ref bone.PreviousTransform.Value, out change);
				DualQuaternion.Multiply(ref change, ref bone.Transform.Value, out change);
				Helper.CreateMatrixFromDualQuaternion(ref change, out matrix);

				Helper.GetAxisAngle(ref change.Real, out axis, out angle);
				// The angle is clamped to ±limit. The rotation is rebuilt from the axis only when
				// the angle reaches the limit; otherwise the original rotation is kept.
				angle = Helper.Clamp(angle, -boneAngleChangeLimitPerFrame, boneAngleChangeLimitPerFrame);
				if ((angle <= -boneAngleChangeLimitPerFrame) || (angle >= boneAngleChangeLimitPerFrame))
				{
					QuaternionHelper.CreateFromAxisAngle(ref axis, angle, out rotation);
				}
				else
				{
					rotation = change.Real;
				}

				translation = Helper.Translation(matrix);
				// The translation length is clamped to [0, limit], and at the limit the vector is
				// rescaled to that length. For example, a move of length 3 with limit 1 becomes
				// length 1 in the same direction.
				translationLength = Helper.Clamp(translation.Length(), 0.0f, boneSpeedLimitPerFrame);
				if (translationLength >= boneSpeedLimitPerFrame)
				{
					if (translationLength > 0.0f)
					{
						translation.Normalize();
					}

					translation *= translationLength;
				}

				change = DualQuaternion.CreateFromRotationPosition(rotation, translation);
				// The limited change is applied on top of the previous transform, and UpdateBones
				// then refreshes the world and skin transforms.
				DualQuaternion.Multiply(ref bone.PreviousTransform.Value, ref change, out bone.Transform.Value);
				bone.ValidWorldTransform = false;
			}

			UpdateBones();
		}

		/// <summary>
		/// Update Skin Transforms
		/// </summary>
		public void UpdateSkinTransforms()
		{
			foreach (var bone in FlattenedBones)
			{
				DualQuaternion.Multiply(ref bone.WorldTransform.Value, ref bone.InverseBindPose.Value, out bone.SkinTransform.Value);
			}
		}

		/// <summary>
		/// Update Bone
		/// </summary>
		public void UpdateBones()
		{
			// A bone whose ParentIndex is outside Bones counts as a root. A child stays valid only
			// if its parent was valid, so one invalid bone forces all its descendants to be
			// recomputed. This relies on parents coming before children in FlattenedBones.
			foreach (var bone in FlattenedBones)
			{
				if (!Helper.HasInRange<Bone>(Bones, bone.ParentIndex))
				{
					if (!bone.ValidWorldTransform)
					{
						bone.WorldTransform.Value = bone.Transform.Value;
						DualQuaternion.Multiply(ref bone.WorldTransform.Value, ref bone.InverseBindPose.Value, out bone.SkinTransform.Value);
					}
				}
				else
				{
					var parent = Bones[bone.ParentIndex];
					bone.ValidWorldTransform &= parent.ValidWorldTransform;
					if (!bone.ValidWorldTransform)
					{
						DualQuaternion.Multiply(ref parent.WorldTransform.Value, ref bone.Transform.Value, out bone.WorldTransform.Value);
						DualQuaternion.Multiply(ref bone.WorldTransform.Value, ref bone.InverseBindPose.Value, out bone.SkinTransform.Value);
					}
				}
			}

			// Every flag is set after the pass, so the next call recomputes only bones marked
			// invalid since then.
			foreach (var bone in FlattenedBones)
			{
				bone.ValidWorldTransform = true;
			}
		}
		#endregion ----

		/// <summary>
		/// Add Bone and its children to Flattened Bones
		/// </summary>
		private void AddBone(Bone bone)
		{
			// Adds bones depth-first: the bone itself first, then each bone that names it as
			// parent, in list order. Bones whose parent chain never reaches a ParentIndex of -1
			// are left out.
			FlattenedBones.Add(bone);
			for (var i = 0; i < Bones.Count; ++i)
			{
				if (bone.Index == Bones[i].ParentIndex)
				{
					AddBone(Bones[i]);
				}
			}
		}

		/// <summary>
		/// Validate Bone
		/// </summary>
		public void ValidateBones()
		{
			// Index is set first because AddBone matches children by Index.
			for (var i = 0; i < Bones.Count; ++i)
			{
				Bones[i].Index = i;
			}

			FlattenedBones.Clear();
			for (var i = 0; i < Bones.Count; ++i)
			{
				if (Bones[i].ParentIndex == -1)
				{
					AddBone(Bones[i]);
				}
			}

			for (var i = 0; i < Bones.Count; ++i)
			{
				Bones[i].Validate();
			}
		}

		/// <summary>
		/// Flattened Bones
		/// </summary>
		public List<Bone> FlattenedBones
		{
			get
			{
				return flattenedBones;
			}
			protected set
			{
				flattenedBones = value;
			}
		}
	}
}
