/*
 * A Grid subclass whose only member is a public parameterless constructor. It adds no fields of
 * its own to Grid.
 */
namespace Alvatec.InfiniteRunway
{
    using System.Runtime.CompilerServices;

    using Alvatec.Framework;
    using Alvatec.RenleLix;
    using Alvatec.InfiniteRunway.Core;
    using Alvatec.InfiniteRunway.UI;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework;

    public class CameraSwitcher : Grid
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public CameraSwitcher()
        {
        }
    }
}
