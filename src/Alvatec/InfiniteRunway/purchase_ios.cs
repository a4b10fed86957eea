using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway
{
}
