/*
 * Builds a two-bone model in memory with one clip named "Take 001", loads it into a SceneryModel
 * and checks that an animation percentage poses a Skeleton. A graphics device is created first
 * because Model takes one. Each test creates a named animation over a list of bone names and sets
 * the instance's percentage. It then lets UpdateAnimationPercentage write the bone pose and runs
 * skeleton.Update to compute the absolute transforms that it asserts on.
 */
using System;
using System.Collections.Generic;
using Alvatec.Framework;
using Alvatec.InfiniteRunway;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace InfiniteRunway.Tests
{
    /// <summary>
    /// Tests in the "Instruments" collection run one at a time with respect to each other.
    /// </summary>
    [Collection("Instruments")]
    public class SceneryModelTests
    {
        // Needs a display: the tests run under xvfb-run.
        [Fact]
        public void SceneryAnimationPosesTheInstanceSkeleton()
        {
            using var game = new Game();
            ((IGraphicsDeviceManager)new GraphicsDeviceManager(game)).CreateDevice();
            var root = new ModelBone { Name = "root", Index = 0, Transform = Matrix.Identity };
            var door = new ModelBone { Name = "door", Index = 1, Transform = Matrix.Identity, Parent = root };
            // The link is set on both sides: door.Parent above, and root's child list here.
            root.AddChild(door);
            var model = new Model(game.GraphicsDevice, new List<ModelBone> { root, door }, new List<ModelMesh>()) { Root = root };
            // Packed keyframes (scale row, rotation and pre-rotation quaternions, translation row): the door slides 2 m in 2 s.
            Matrix Key(float x) => new Matrix(1, 1, 1, 0, 0, 0, 0, 1, 0, 0, 0, 1, x, 0, 0, 1);
            // Both keyframes target bone index 1, the door, at 0 s and 2 s.
            var keys = new List<ModelKeyframe> { new ModelKeyframe(1, TimeSpan.Zero, Key(0)), new ModelKeyframe(1, TimeSpan.FromSeconds(2), Key(2)) };
            var clip = new ModelAnimationClip(TimeSpan.FromSeconds(2), new List<BoneAnimation> { new BoneAnimation(1, TimeSpan.FromSeconds(2), keys) });
            model.Tag = new ModelData { ModelAnimationClips = new Dictionary<string, ModelAnimationClip> { ["Take 001"] = clip } };

            var sceneryModel = new SceneryModel();
            sceneryModel.Load(model);
            int animation = sceneryModel.CreateAnimation(new[] { "door" }, "open");
            var skeleton = new Skeleton(model, null, Skeleton.Flags.Default);
            // 0.75 of the 2 s clip is 1.5 s, midway through the span between the keys at 0 and 2
            // s.
            var instance = new AnimationInstance { animationPercent = 0.75f };
            sceneryModel.UpdateAnimationPercentage(animation, skeleton, ref instance);
            skeleton.Update();

            // The root is the identity, so the door's absolute X equals its own interpolated X: 0
            // + 0.75 × 2 = 1.5.
            Assert.Equal(1.5f, skeleton.AbsoluteTransforms[1].Translation.X, 3);
            // The instance's currentTime is the percentage applied to the clip length: 0.75 × 2 s
            // = 1.5 s.
            Assert.Equal(1.5f, instance.currentTime, 3);
        }

        [Fact]
        public void SceneryAnimationOfTheRootBoneMovesTheWholeModel()
        {
            using var game = new Game();
            ((IGraphicsDeviceManager)new GraphicsDeviceManager(game)).CreateDevice();
            var root = new ModelBone { Name = "root", Index = 0, Transform = Matrix.Identity };
            var mast = new ModelBone { Name = "mast", Index = 1, Transform = Matrix.Identity, Parent = root };
            root.AddChild(mast);
            var model = new Model(game.GraphicsDevice, new List<ModelBone> { root, mast }, new List<ModelMesh>()) { Root = root };
            // The whole model slides 2 m in 2 s.
            Matrix Key(float x) => new Matrix(1, 1, 1, 0, 0, 0, 0, 1, 0, 0, 0, 1, x, 0, 0, 1);
            // Here the keyframes target bone index 0, the root, so the motion applies above every
            // child.
            var keys = new List<ModelKeyframe> { new ModelKeyframe(0, TimeSpan.Zero, Key(0)), new ModelKeyframe(0, TimeSpan.FromSeconds(2), Key(2)) };
            var clip = new ModelAnimationClip(TimeSpan.FromSeconds(2), new List<BoneAnimation> { new BoneAnimation(0, TimeSpan.FromSeconds(2), keys) });
            model.Tag = new ModelData { ModelAnimationClips = new Dictionary<string, ModelAnimationClip> { ["Take 001"] = clip } };

            var sceneryModel = new SceneryModel();
            sceneryModel.Load(model);
            int animation = sceneryModel.CreateAnimation(new[] { "root" }, "slide");
            var skeleton = new Skeleton(model, null, Skeleton.Flags.Default);
            var instance = new AnimationInstance { animationPercent = 0.5f };
            sceneryModel.UpdateAnimationPercentage(animation, skeleton, ref instance);
            skeleton.Update();

            // Half of the 2 m slide puts the root at X = 1.
            Assert.Equal(1f, skeleton.AbsoluteTransforms[0].Translation.X, 3);
            // The mast's own transform is the identity. Its absolute transform is composed with
            // the root's, so it also ends up at X = 1.
            Assert.Equal(1f, skeleton.AbsoluteTransforms[1].Translation.X, 3);
        }
    }
}
