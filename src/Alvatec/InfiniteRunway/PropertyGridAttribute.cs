/*
 * Attribute that stores an exclude flag and an optional name, both fixed at construction and
 * defaulting to false and null.
 */
using System;

namespace Alvatec.InfiniteRunway
{
  public class PropertyGridAttribute : Attribute
  {
    public bool Exclude { get; }
    public string Name { get; }

    public PropertyGridAttribute(bool exclude = false, string name = null)
    {
      this.Exclude = exclude;
      this.Name = name;
    }
  }
}
