/*
 * Computes an absolute transform for each bone of a model by chaining local animation transforms
 * down the bone hierarchy, optionally combined with per-bone pivot matrices. SetAnimationTime
 * samples a bone animation by blending two keyframes, and SetTransform writes a local transform
 * directly. Update then walks the bones in index order. With the Cached flag, Update recomputes
 * only the bones that TouchHierarchy has marked. Callers set local transforms, call Update, then
 * read AbsoluteTransforms.
 */
using System.Collections.Generic;
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;


namespace Alvatec.Framework
{
	public class Skeleton
	{
		#region Flags

		[Flags]
		public enum Flags {
			None = 0x00,
			Seek = 0x01,
			Cached = 0x02,
			Transparent = 0x04,
			Visible = 0x08,
			KeepFrameTransforms = 0x10,
			Default = None,
			DefaultFlags = Default
		}
		#endregion

		#region Fields

		Matrix[] absoluteTransforms, pivotTransforms, animationTransforms, boneTransforms;
		bool[] nodeChanged;

		long[] previousTime;
		int[] previousIndex;

		Model model;

		bool cached;
		bool seek;

		int boneCount;

		#endregion

		#region Lifecycle

		/// <summary>
		/// Pivots are kept only when there is one per bone and at least one is not identity;
		/// otherwise pivotTransforms and boneTransforms stay null and Update skips the pivot path.
		/// </summary>
		public Skeleton(Model model, List<Matrix> pivots, Flags flags)
		{
			boneCount = model.BoneCount;

			bool pivoted = false;

			if (pivots != null && pivots.Count == boneCount) {
				
				// Early out if identity. Check for it.
				for (int i = 0; i < boneCount; i++) {
					if (pivots[i] != Matrix.Identity) {
						pivoted = true;
						break;
					}
				}
			}
			
			absoluteTransforms = new Matrix[boneCount];
 			pivotTransforms = pivoted ? pivots.ToArray() : null;
			animationTransforms = new Matrix[boneCount];
			boneTransforms = pivoted ? new Matrix[boneCount] : null;
			nodeChanged = new bool[boneCount];

			previousTime = new long[boneCount];
			previousIndex = new int[boneCount];
			
			this.model = model;
			cached = (flags & Flags.Cached) == Flags.Cached;
			seek = (flags & Flags.Seek) == Flags.Seek;
			
			// Init loads the model's bone transforms into every array and marks every bone
			// changed, so the first Update computes all bones even when cached.
			Init();
			Update();
		}

		public void Init() 
		{
			for (int i = 0; i < boneCount; i++) {

				nodeChanged[i] = true;

				Matrix matrix = model.BoneTransforms[i];

				animationTransforms[i] = matrix;
				if (boneTransforms != null) {
					boneTransforms[i] = matrix;
				}
				absoluteTransforms[i] = matrix;

				// -1 is below any non-negative tick count, so the first seeking call scans forward
				// from key 0.
				previousTime[i] = -1;
				previousIndex[i] = 0;
			}
		}

		public void Update() {

			for (int i = 0; i < boneCount; i++) {
				
				if (cached && !nodeChanged[i]) {
					continue;
				}
				
				nodeChanged[i] = false;
				
				// Reading the parent's result in the same pass requires every parent to have a
				// lower index than its children.
				int parentIndex = model.Bones[i].Parent?.Index ?? -1;
				
				if (pivotTransforms != null) {
				
					// A root bone takes its boneTransforms value directly from its animation transform.
					if (parentIndex != -1) {
						Matrix.Multiply(ref animationTransforms[i], ref boneTransforms[parentIndex], out boneTransforms[i]);
					}
					else {
						boneTransforms[i] = animationTransforms[i];
					}
					
					// Children chain from boneTransforms, so a bone's pivot reaches only its own
					// absolute transform.
					Matrix.Multiply(ref pivotTransforms[i], ref boneTransforms[i], out absoluteTransforms[i]);
				}
				else if (parentIndex != -1) {
					
					Matrix.Multiply(ref animationTransforms[i], ref absoluteTransforms[parentIndex], out absoluteTransforms[i]);
				}
				else {
					absoluteTransforms[i] = animationTransforms[i];
				}
			}
		}

		#endregion

		#region BoneAnimation

		/// <summary>
		/// These are scratch values that every SetAnimationTime call overwrites; they carry nothing
		/// between calls.
		/// </summary>
		Matrix tmpMatrix0 = Matrix.Identity;
		Matrix tmpMatrix1 = Matrix.Identity;

		Matrix scalingMatrix = Matrix.Identity; 

		Matrix rotationMatrix = Matrix.Identity; 

		Matrix preRotationMatrix = Matrix.Identity; 

		Matrix translationMatrix = Matrix.Identity; 

		Quaternion rotationQuaternion = Quaternion.Identity;
		Quaternion preRotationQuaternion = Quaternion.Identity;

		public void SetAnimationTime(BoneAnimation animation, float time) 
		{
			int boneIndex = animation.BoneID;

			// Seconds become TimeSpan ticks to compare with keyframe times; in seek mode an
			// unchanged tick count skips the whole update.
			long ticks = (long)((double)TimeSpan.TicksPerSecond * time);

			int kf2;
			if (seek) {
				long previous = previousTime[boneIndex];
				if (ticks == previous) {
					return;
				}
				kf2 = SeekKeyFrameIndex(animation, ticks, previous, previousIndex[boneIndex]);

				previousIndex[boneIndex] = kf2;
				previousTime[boneIndex] = ticks;
			}
			else {
				kf2 = GetKeyFrameIndex(animation, ticks);
			}

			// kf2 is the first key later than the time. With keys at 0, 1 and 2 s and time 1.25,
			// kf2=2, kf1=1 and w2=0.25. Past the last key both indices end on the last key and w2
			// is 0.
			int kf1 = Math.Max(0, kf2 - 1);
			kf2 = Math.Min(animation.KeyFrames.Count - 1, kf2);

			ModelKeyframe k0 = animation.KeyFrames[kf1];
			ModelKeyframe k1 = animation.KeyFrames[kf2];

			Matrix k0mtx = k0.Transform;
			Matrix k1mtx = k1.Transform;

			float prevTime = (float)k0.Time.TotalSeconds;
			float nextTime = (float)k1.Time.TotalSeconds;
			
			float w2 = nextTime > prevTime ? (time - prevTime) / (nextTime - prevTime) : 0;
			float w1 = 1f - w2;

			tmpMatrix0 = k0mtx;
			tmpMatrix1 = k1mtx;

			// Row 2 of a keyframe matrix is read as the rotation quaternion and row 3 as the
			// pre-rotation quaternion, each blended component by component.
			float aQ = k0mtx.M21;
			float aR = k0mtx.M22;
			float aS = k0mtx.M23;
			float aT = k0mtx.M24;

			float pQ = k0mtx.M31;
			float pR = k0mtx.M32;
			float pS = k0mtx.M33;
			float pT = k0mtx.M34;

			rotationQuaternion.X = aQ = w1 * aQ + w2 * k1mtx.M21;
			rotationQuaternion.Y = aR = w1 * aR + w2 * k1mtx.M22;
			rotationQuaternion.Z = aS = w1 * aS + w2 * k1mtx.M23;
			rotationQuaternion.W = aT = w1 * aT + w2 * k1mtx.M24;

			preRotationQuaternion.X = pQ = w1 * pQ + w2 * k1mtx.M31;
			preRotationQuaternion.Y = pR = w1 * pR + w2 * k1mtx.M32;
			preRotationQuaternion.Z = pS = w1 * pS + w2 * k1mtx.M33;
			preRotationQuaternion.W = pT = w1 * pT + w2 * k1mtx.M34;

			// interpolation correction
			if ((aQ * k0mtx.M21 + aR * k0mtx.M22 + aS * k0mtx.M23 + aT * k0mtx.M24) < 0)
			{
				rotationQuaternion.X = -aQ;
				rotationQuaternion.Y = -aR;
				rotationQuaternion.Z = -aS;
				rotationQuaternion.W = -aT;
			}
			if ((pQ * k0mtx.M31 + pR * k0mtx.M32 + pS * k0mtx.M33 + pT * k0mtx.M34) < 0)
			{
				preRotationQuaternion.X = -pQ;
				preRotationQuaternion.Y = -pR;
				preRotationQuaternion.Z = -pS;
				preRotationQuaternion.W = -pT;
			}

			// Row 1 xyz is blended as scale and row 4 xyz as translation.
			Matrix.CreateScale(
				w1 * tmpMatrix0.M11 + w2 * tmpMatrix1.M11,
				w1 * tmpMatrix0.M12 + w2 * tmpMatrix1.M12,
				w1 * tmpMatrix0.M13 + w2 * tmpMatrix1.M13,
				out scalingMatrix
			);
			Matrix.CreateFromQuaternion(ref rotationQuaternion, out rotationMatrix);
			Matrix.CreateFromQuaternion(ref preRotationQuaternion, out preRotationMatrix);
			Matrix.CreateTranslation(
				w1 * tmpMatrix0.M41 + w2 * tmpMatrix1.M41,
				w1 * tmpMatrix0.M42 + w2 * tmpMatrix1.M42,
				w1 * tmpMatrix0.M43 + w2 * tmpMatrix1.M43,
				out translationMatrix
			);
			
			// The local transform is composed as scale, rotation, pre-rotation, then translation,
			// in XNA's row-vector order.
			Matrix.Multiply(ref scalingMatrix, ref rotationMatrix, out tmpMatrix0);
			Matrix.Multiply(ref preRotationMatrix, ref translationMatrix, out tmpMatrix1);
			Matrix.Multiply(ref tmpMatrix0, ref tmpMatrix1, out animationTransforms[boneIndex]);

			if (cached) {
				TouchHierarchy(boneIndex);
			}
		}

		/// <summary>
		/// Scans from the index found for the previous time, so steady playback checks only a few
		/// keys; the result lies in 0..keyCount.
		/// </summary>
		private static int SeekKeyFrameIndex(BoneAnimation animation, long time, long previousTime, int previousIndex) {

			List<ModelKeyframe> keys = animation.KeyFrames;

			int keyCount = keys.Count;

			if (time > previousTime) {

				// Forward test.
				for (int i = previousIndex; i < keyCount; i++) {
					ModelKeyframe key = keys[i];
					if (key.Time.Ticks > time) {
						return i;
					}
				}
				return keyCount;
			}
			else if (time < previousTime) {

				// Backward test.
				for (int i = Math.Min(keyCount - 1, previousIndex); i >= 0; i--) {
					ModelKeyframe key = keys[i];
					if (key.Time.Ticks < time) {
						return i + 1;
					}
				}
				return 0;
			}
			else {
				return previousIndex;
			}
		}

		/// <summary>
		/// Linear scan from the first key; returns keyCount when no key is later than time.
		/// </summary>
		private static int GetKeyFrameIndex(BoneAnimation animation, long time) {

			List<ModelKeyframe> keys = animation.KeyFrames;

			int keyCount = keys.Count;

			for (int i = 0; i < keyCount; i++) {
				ModelKeyframe key = keys[i];
				if (key.Time.Ticks > time) {
					return i;
				}
			}

			return keyCount;
		}

		/// <summary>
		/// Children are searched only at higher indices, matching Update's parent-before-child
		/// order.
		/// </summary>
		public void TouchHierarchy(int boneIndex) {

			this.nodeChanged[boneIndex] = true;

			for (int i = boneIndex + 1; i < boneCount; i++) {
				
				if (model.Bones[i].Parent?.Index == boneIndex) {
					TouchHierarchy(i);
				}
			}
		}

		/// <summary>
		/// Exact comparison of all 16 components; the ref SetTransform uses it to skip marking when
		/// the value is unchanged.
		/// </summary>
		public static bool Equals(ref Matrix m0, ref Matrix m1) {
			return m0.M11 == m1.M11 && m0.M12 == m1.M12 && m0.M13 == m1.M13 && m0.M14 == m1.M14 &&
			m0.M21 == m1.M21 && m0.M22 == m1.M22 && m0.M23 == m1.M23 && m0.M24 == m1.M24 &&
			m0.M31 == m1.M31 && m0.M32 == m1.M32 && m0.M33 == m1.M33 && m0.M34 == m1.M34 &&
			m0.M41 == m1.M41 && m0.M42 == m1.M42 && m0.M43 == m1.M43 && m0.M44 == m1.M44;
		}

		public void SetTransform(int bone, ref Matrix transform) {
			
			bool changed = !Equals(ref animationTransforms[bone], ref transform);
			
			animationTransforms[bone] = transform;

			if (changed) {
				TouchHierarchy(bone);
			}
		}

		public void SetTransform(ModelKeyframe keyframe) {
			
			int boneID = keyframe.Bone;

			animationTransforms[boneID] = keyframe.Transform;
			
			TouchHierarchy(boneID);
		}

		#endregion

		#region Properties

		/// <summary>
		/// Returns the live array itself, which the next Update overwrites.
		/// </summary>
		public Matrix[] AbsoluteTransforms { 
			get { 
				return absoluteTransforms;
			}
		}

		#endregion
	}
}
