/*
 * Turns an imported scene into a skinned model at build time. Process checks for a skeleton, bakes
 * every transform outside it into the geometry, and flattens the skeleton into one indexed bone
 * list. That list fixes the index used by the bind pose, the inverse bind pose, the parent table
 * and every keyframe, so all four stay aligned. Clips are gathered and converted against that list
 * before the base ModelProcessor builds the meshes, and the base processor hands materials to
 * ConvertMaterial along the way. The finished model carries the SkinningData in its Tag. A missing
 * skeleton, no clips, a keyframe for an unknown bone, or a clip without keyframes or duration
 * stops the build.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Graphics;
using Microsoft.Xna.Framework.Content.Pipeline.Processors;
using SkinnedModel;

namespace JoustingGame.Pipeline
{
    /// <summary>
    /// Builds a skinned model: the meshes get MonoGame's SkinnedEffect, and the model's Tag gets
    /// the SkinningData (bind pose, inverse bind pose, hierarchy and every animation by name) that
    /// the game's AnimationPlayer plays.
    /// </summary>
    [ContentProcessor(DisplayName = "Skinned Model - JoustingGame")]
    public class SkinnedModelProcessor : ModelProcessor
    {
        [DefaultValue(MaterialProcessorDefaultEffect.SkinnedEffect)]
        public override MaterialProcessorDefaultEffect DefaultEffect
        {
            // The getter always answers SkinnedEffect and the empty setter drops any value a build
            // sets, so this default cannot be switched off.
            get { return MaterialProcessorDefaultEffect.SkinnedEffect; }
            set { }
        }

        public override ModelContent Process(NodeContent input, ContentProcessorContext context)
        {
            // Nothing in the scene has been changed yet, so a scene without bones fails before any
            // transform is baked or the base processor runs.
            BoneContent skeleton = MeshHelper.FindSkeleton(input);

            if (skeleton == null)
                throw new InvalidContentException("Input skeleton not found.");

            // Bake everything but the skeleton, so the mesh sits in the skeleton's space.
            FlattenTransforms(input, skeleton);

            // The order of this list is the bone index everywhere below, depth first from the
            // skeleton root.
            IList<BoneContent> bones = MeshHelper.FlattenSkeleton(skeleton);

            List<Matrix> bindPose = new List<Matrix>();
            List<Matrix> inverseBindPose = new List<Matrix>();
            List<int> skeletonHierarchy = new List<int>();

            foreach (BoneContent bone in bones)
            {
                // The bind pose keeps each bone's transform relative to its parent. The inverse
                // bind pose inverts the absolute one, so a vertex in skeleton space is brought
                // into that bone's own space.
                bindPose.Add(bone.Transform);
                inverseBindPose.Add(Matrix.Invert(bone.AbsoluteTransform));
                // The root's parent is not a BoneContent, so the cast yields null and IndexOf
                // returns -1, which marks the root. Every other bone gets its parent's position in
                // this same list.
                skeletonHierarchy.Add(bones.IndexOf(bone.Parent as BoneContent));
            }

            // Clips are converted against the same bones list, so keyframe bone indices match the
            // three lists above.
            Dictionary<string, AnimationClip> animationClips =
                ProcessAnimations(CollectAnimations(input), bones);

            ModelContent model = base.Process(input, context);

            // Setting Tag after base.Process is what carries the skinning data out with the built
            // model.
            model.Tag = new SkinningData(animationClips, bindPose, inverseBindPose, skeletonHierarchy);

            return model;
        }

        /// <summary>
        /// The importer's materials become SkinnedMaterialContent, which the game reads back as
        /// SkinnedEffect, keeping any texture they carry. DefaultEffect alone does not serve:
        /// MonoGame writes OpenAssetImporter's plain MaterialContent as it is, which the game
        /// cannot read.
        /// </summary>
        protected override MaterialContent ConvertMaterial(MaterialContent material,
                                                           ContentProcessorContext context)
        {
            // Every texture slot is copied into the one Texture property, so when the importer
            // gives several, the last one enumerated is kept; with none, the material has no
            // texture.
            SkinnedMaterialContent skinnedMaterial = new SkinnedMaterialContent();

            foreach (KeyValuePair<string, ExternalReference<TextureContent>> texture in material.Textures)
                skinnedMaterial.Texture = texture.Value;

            // The base conversion then works from the skinned material rather than the importer's.
            return base.ConvertMaterial(skinnedMaterial, context);
        }

        /// <summary>The importer may hang a clip on the root or on the skeleton; both count.</summary>
        static AnimationContentDictionary CollectAnimations(NodeContent input)
        {
            AnimationContentDictionary animations = new AnimationContentDictionary();

            // The root is read first, so a clip name found on both nodes keeps the root's clip;
            // when the root is itself the skeleton, the second pass finds only names already
            // taken.
            foreach (NodeContent node in new[] { input, MeshHelper.FindSkeleton(input) })
            {
                foreach (KeyValuePair<string, AnimationContent> animation in node.Animations)
                {
                    if (!animations.ContainsKey(animation.Key))
                        animations.Add(animation.Key, animation.Value);
                }
            }

            return animations;
        }

        static Dictionary<string, AnimationClip> ProcessAnimations(
            AnimationContentDictionary animations, IList<BoneContent> bones)
        {
            // Names map to positions in the flattened list; a repeated bone name keeps the later
            // index.
            Dictionary<string, int> boneMap = new Dictionary<string, int>();

            for (int i = 0; i < bones.Count; i++)
                boneMap[bones[i].Name] = i;

            Dictionary<string, AnimationClip> animationClips = new Dictionary<string, AnimationClip>();

            foreach (KeyValuePair<string, AnimationContent> animation in animations)
                animationClips.Add(animation.Key, ProcessAnimation(animation.Value, boneMap));

            // Checked after conversion, so a file with no clips fails at build time rather than in
            // the game.
            if (animationClips.Count == 0)
                throw new InvalidContentException("Input file does not contain any animations.");

            return animationClips;
        }

        static AnimationClip ProcessAnimation(AnimationContent animation,
                                              Dictionary<string, int> boneMap)
        {
            List<Keyframe> keyframes = new List<Keyframe>();

            // Each channel carries one bone's keyframes, keyed by the bone's name, and all
            // channels are merged into one list.
            foreach (KeyValuePair<string, AnimationChannel> channel in animation.Channels)
            {
                int boneIndex;

                // A channel for a node outside the skeleton has no index, so the build fails and
                // names it.
                if (!boneMap.TryGetValue(channel.Key, out boneIndex))
                    throw new InvalidContentException(string.Format(
                        "Found animation for bone '{0}', which is not part of the skeleton.",
                        channel.Key));

                foreach (AnimationKeyframe keyframe in channel.Value)
                    keyframes.Add(new Keyframe(boneIndex, keyframe.Time, keyframe.Transform));
            }

            // The player applies keyframes in time order.
            keyframes.Sort((a, b) => a.Time.CompareTo(b.Time));

            // Emptiness and a non-positive duration are checked only after every channel is read;
            // either one fails the build.
            if (keyframes.Count == 0)
                throw new InvalidContentException("Animation has no keyframes.");

            if (animation.Duration <= TimeSpan.Zero)
                throw new InvalidContentException("Animation has a zero duration.");

            return new AnimationClip(animation.Duration, keyframes);
        }

        /// <summary>
        /// Bakes each non-skeleton node's own transform into the content below it, depth first,
        /// leaving only the input's own transform and the skeleton's transforms in place. For
        /// example, a group translated by (0,0,5) has that shift moved into its content and is then
        /// left at identity.
        /// </summary>
        static void FlattenTransforms(NodeContent node, BoneContent skeleton)
        {
            foreach (NodeContent child in node.Children)
            {
                // The skeleton and everything under it are skipped, so bone transforms stay as the
                // animations expect them.
                if (child == skeleton)
                    continue;

                MeshHelper.TransformScene(child, child.Transform);
                // Once the transform is in the content, leaving it on the node would apply it
                // twice.
                child.Transform = Matrix.Identity;

                // Recursing after the reset means each deeper node bakes only its own transform.
                FlattenTransforms(child, skeleton);
            }
        }
    }
}
