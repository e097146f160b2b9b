/*
 * Builds a two-bone, one-clip SkinningData by hand and checks that AnimationPlayer's skin
 * transforms follow the keyframes and wrap at the clip's end.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SkinnedModel;
using Xunit;

namespace JoustingGame.Tests
{
    public class AnimationPlayerTests
    {
        [Fact]
        public void BoneTransformsFollowTheClipsKeyframesAndLoop()
        {
            Matrix up = Matrix.CreateTranslation(0, 1, 0);
            // Bone 1 hangs off bone 0, one unit up; its keyframes move it sideways at 0.5 s.
            List<Keyframe> keyframes = new List<Keyframe>
            {
                new Keyframe(1, TimeSpan.Zero, up),
                new Keyframe(1, TimeSpan.FromSeconds(0.5), Matrix.CreateTranslation(2, 0, 0) * up),
            };
            // Bone 1's inverse bind pose undoes up, so its skin translation is just its keyframe's
            // sideways offset plus the root's (0,0,5).
            SkinningData data = new SkinningData(
                new Dictionary<string, AnimationClip> { { "run", new AnimationClip(TimeSpan.FromSeconds(1), keyframes) } },
                new List<Matrix> { Matrix.Identity, up },
                new List<Matrix> { Matrix.Identity, Matrix.Invert(up) },
                new List<int> { -1, 0 });

            AnimationPlayer player = new AnimationPlayer(data);
            player.StartClip(data.AnimationClips["run"]);

            Matrix root = Matrix.CreateTranslation(0, 0, 5);
            // The updates are relative, so time runs 0.25, 0.75 and then 1.25 s; only the keyframe
            // at 0.5 s moves the bone.
            player.Update(TimeSpan.FromSeconds(0.25), true, root);
            Assert.Equal(new Vector3(0, 0, 5), player.GetSkinTransforms()[1].Translation);

            // At 0.75 s the second keyframe applies: its offset (2,0,0) plus the root gives
            // (2,0,5).
            player.Update(TimeSpan.FromSeconds(0.5), true, root);
            Assert.Equal(new Vector3(2, 0, 5), player.GetSkinTransforms()[1].Translation);

            // Past the end the clip starts again from its first keyframe.
            player.Update(TimeSpan.FromSeconds(0.5), true, root);
            Assert.Equal(new Vector3(0, 0, 5), player.GetSkinTransforms()[1].Translation);
        }
    }
}
