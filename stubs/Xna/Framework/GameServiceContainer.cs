// Stand-in for XNA 4.0 (Microsoft.Xna.Framework.GameServiceContainer); own code, written from the callers in this repository.
using System;

namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// The game's services, handed to content managers as their service provider. The stand-in's
    /// content needs no service, so none is registered.
    /// </summary>
    public class GameServiceContainer : IServiceProvider
    {
        public object GetService(Type serviceType)
        {
            return null;
        }
    }
}
