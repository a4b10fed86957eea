using ObjCRuntime;
using StoreKit;
using Foundation;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway
{
}
