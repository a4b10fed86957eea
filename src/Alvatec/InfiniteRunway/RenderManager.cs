/*
 * A shared RenderManager creates one BaseRenderer for each control type the first time that type
 * is requested, then reuses it and makes it current. Before the first SetRenderer call, the
 * current renderer is a UIControl renderer that is not kept in the dictionary.
 */
using System;
using System.Collections.Generic;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// Keeps one renderer per control type and which one draws now.
    /// </summary>
    public class RenderManager
    {
        public static RenderManager Manager = new RenderManager();

        private Dictionary<Type, BaseRenderer> renderers = new Dictionary<Type, BaseRenderer>();

        public BaseRenderer CurrentRenderer { get; private set; } = new BaseRenderer(typeof(UIControl));

        public void SetRenderer(Type controlType)
        {
            // Because the initial renderer is not in the dictionary, the first
            // SetRenderer(typeof(UIControl)) creates a second one; a null type throws from the
            // lookup.
            if (!renderers.TryGetValue(controlType, out BaseRenderer renderer))
                renderers.Add(controlType, renderer = new BaseRenderer(controlType));
            CurrentRenderer = renderer;
        }
    }
}
