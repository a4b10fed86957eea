/*
 * Holds a POV reading as a Vector2 that callers set directly; the owning IController is bound at
 * construction and can be reassigned later.
 */
using System;
using Alvatec.Input;
using Microsoft.Xna.Framework;

namespace Alvatec.Inputs
{
    public class NetworkPOVController : IControllerPOV
    {
        public int Index { get; set; }
        public IController Controller { get; set; }
        public string Name { get; }

        public Vector2 Value
        {
            get; set;
        }

        public NetworkPOVController(IController controller)
        {
            Controller = controller;
        }

        public void Update()
        {
        }
    }
}
