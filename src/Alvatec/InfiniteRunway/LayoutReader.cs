using System;
using System.IO;
using System.Xml.Linq;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// Reads a layout file under Content/ into a control tree: the root element is the returned
    /// container, with the root's own settings, and every named child element becomes a control
    /// of the element's type.
    /// </summary>
    public static class LayoutReader
    {
        public static Grid Read(string path)
        {
            return Read<Grid>(path);
        }

        public static T Read<T>(string path) where T : ContainerControl, new()
        {
            XElement root;
            using (Stream stream = TitleContainer.OpenStream(Path.Combine("Content", path)))
                root = XDocument.Load(stream).Root;

            var container = new T();
            container.Name = (string)root.Attribute("Name");
            XamlLoader.FillProperties(root, container);
            XamlLoader.ProcessElement(container, root);
            return container;
        }
    }
}
