// XNA 3.1 graphics members that MonoGame (XNA 4.0) replaced: SpriteBlendMode and SaveStateMode with
// their SpriteBatch.Begin forms, and GraphicsDevice.RenderState. Each hands on to MonoGame's
// BlendState, DepthStencilState and RasterizerState.
namespace Microsoft.Xna.Framework.Graphics
{
    public enum SpriteBlendMode
    {
        None,
        AlphaBlend,
    }

    public enum SaveStateMode
    {
        None,
        SaveState,
    }

    public static class SpriteBatchExtensions
    {
        public static void Begin(this SpriteBatch spriteBatch, SpriteBlendMode blendMode)
        {
            spriteBatch.Begin(SpriteSortMode.Deferred, ToBlendState(blendMode));
        }

        /// <summary>
        /// MonoGame keeps no device state to save; GameplayScreen sets the 3D states each frame.
        /// </summary>
        public static void Begin(this SpriteBatch spriteBatch, SpriteBlendMode blendMode,
                                 SpriteSortMode sortMode, SaveStateMode stateMode)
        {
            spriteBatch.Begin(sortMode, ToBlendState(blendMode));
        }

        /// <summary>XNA 3.1's AlphaBlend blends straight alpha: MonoGame's NonPremultiplied.</summary>
        static BlendState ToBlendState(SpriteBlendMode blendMode)
        {
            if (blendMode == SpriteBlendMode.None)
                return BlendState.Opaque;
            return BlendState.NonPremultiplied;
        }
    }

    /// <summary>The render states the game sets, each mapped to MonoGame's state objects.</summary>
    public class RenderState
    {
        readonly GraphicsDevice device;

        public RenderState(GraphicsDevice device)
        {
            this.device = device;
        }

        public bool AlphaBlendEnable
        {
            set { device.BlendState = value ? BlendState.AlphaBlend : BlendState.Opaque; }
        }

        public bool DepthBufferEnable
        {
            set { device.DepthStencilState = value ? DepthStencilState.Default : DepthStencilState.None; }
        }

        public CullMode CullMode
        {
            set
            {
                if (value == CullMode.None)
                    device.RasterizerState = RasterizerState.CullNone;
                else if (value == CullMode.CullClockwiseFace)
                    device.RasterizerState = RasterizerState.CullClockwise;
                else
                    device.RasterizerState = RasterizerState.CullCounterClockwise;
            }
        }

        /// <summary>XNA 4.0 has no fixed alpha test; the game only turns it off.</summary>
        public bool AlphaTestEnable
        {
            set { }
        }
    }

    public static class GraphicsDeviceExtensions
    {
        extension(GraphicsDevice device)
        {
            public RenderState RenderState
            {
                get { return new RenderState(device); }
            }
        }
    }
}
