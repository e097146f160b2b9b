using System;
using Microsoft.Xna.Framework;

namespace SkinnedModel
{
    /// <summary>
    /// Plays one clip of a SkinningData: the keyframes up to the current time set the bones'
    /// local transforms, which are then combined down the hierarchy and with the inverse bind pose
    /// into the matrices a skinned effect takes.
    /// </summary>
    public class AnimationPlayer
    {
        AnimationClip currentClipValue;
        TimeSpan currentTimeValue;
        int currentKeyframe;

        Matrix[] boneTransforms;
        Matrix[] worldTransforms;
        Matrix[] skinTransforms;

        SkinningData skinningDataValue;

        public AnimationPlayer(SkinningData skinningData)
        {
            skinningDataValue = skinningData;

            boneTransforms = new Matrix[skinningData.BindPose.Count];
            worldTransforms = new Matrix[skinningData.BindPose.Count];
            skinTransforms = new Matrix[skinningData.BindPose.Count];
        }

        /// <summary>
        /// Starts the clip from its beginning, with the bones in the bind pose until its first
        /// keyframes apply.
        /// </summary>
        public void StartClip(AnimationClip clip)
        {
            currentClipValue = clip;
            currentTimeValue = TimeSpan.Zero;
            currentKeyframe = 0;

            skinningDataValue.BindPose.CopyTo(boneTransforms, 0);
        }

        public void Update(TimeSpan time, bool relativeToCurrentTime, Matrix rootTransform)
        {
            UpdateBoneTransforms(time, relativeToCurrentTime);
            UpdateWorldTransforms(rootTransform);
            UpdateSkinTransforms();
        }

        /// <summary>
        /// Moves the clock, looping past the clip's end, and applies every keyframe up to it.
        /// </summary>
        void UpdateBoneTransforms(TimeSpan time, bool relativeToCurrentTime)
        {
            if (relativeToCurrentTime)
            {
                time += currentTimeValue;

                while (time >= currentClipValue.Duration && currentClipValue.Duration > TimeSpan.Zero)
                    time -= currentClipValue.Duration;
            }

            // Going back in time replays the keyframes from the start.
            if (time < currentTimeValue)
            {
                currentKeyframe = 0;
                skinningDataValue.BindPose.CopyTo(boneTransforms, 0);
            }

            currentTimeValue = time;

            var keyframes = currentClipValue.Keyframes;

            while (currentKeyframe < keyframes.Count)
            {
                Keyframe keyframe = keyframes[currentKeyframe];

                if (keyframe.Time > currentTimeValue)
                    break;

                boneTransforms[keyframe.Bone] = keyframe.Transform;
                currentKeyframe++;
            }
        }

        /// <summary>
        /// A bone's world transform is its local transform times its parent's; the root takes
        /// rootTransform as its parent.
        /// </summary>
        void UpdateWorldTransforms(Matrix rootTransform)
        {
            worldTransforms[0] = boneTransforms[0] * rootTransform;

            for (int bone = 1; bone < worldTransforms.Length; bone++)
            {
                int parentBone = skinningDataValue.SkeletonHierarchy[bone];

                worldTransforms[bone] = boneTransforms[bone] * worldTransforms[parentBone];
            }
        }

        void UpdateSkinTransforms()
        {
            for (int bone = 0; bone < skinTransforms.Length; bone++)
            {
                skinTransforms[bone] = skinningDataValue.InverseBindPose[bone] * worldTransforms[bone];
            }
        }

        public Matrix[] GetSkinTransforms()
        {
            return skinTransforms;
        }
    }
}
