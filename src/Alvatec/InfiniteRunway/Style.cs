using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// Property values for controls of a type, given to every control the style is applied to;
    /// Named holds the styles controls ask for by name.
    /// </summary>
    public class Style
    {
        public static readonly Dictionary<string, Style> Named = new Dictionary<string, Style>
        {
            { "TextBlack", new Style().Add<TextBlock>("Foreground", Color.Black) },
            { "ButtonText", new Style().Add<TextBlock>("Foreground", Color.White) },
            { "DescriptionBlack", new Style().Add<TextBlock>("Foreground", Color.Black) },
            { "ContextMenuExStyle", new Style().Add<UIControl>("Background", Theme.ModalBlueColor) }
        };

        /// <summary>
        /// The glyph font of the icons the styled controls draw.
        /// </summary>
        public int IconFont { get; set; }

        readonly List<(Type Type, string Property, object Value)> setters = new List<(Type, string, object)>();

        public Style Add<T>(string property, object value) where T : UIControl
        {
            setters.Add((typeof(T), property, value));
            return this;
        }

        public void Apply(UIControl control)
        {
            foreach (var setter in setters)
                if (setter.Type.IsInstanceOfType(control))
                    control.AddProperty(setter.Property, setter.Value);
        }
    }
}
