// Stand-in for Microsoft.Xna.Framework.Net: the game names it in using lines only.
namespace Microsoft.Xna.Framework.Net
{
}
