// Stand-in for Microsoft.Xna.Framework.Storage: the game names it in using lines only.
namespace Microsoft.Xna.Framework.Storage
{
}
