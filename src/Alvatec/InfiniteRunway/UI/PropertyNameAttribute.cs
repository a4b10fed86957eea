/*
 * Describes how a property is shown: a name, a description, a sort Index, a Category, disable and
 * enable warnings, and CanShow, which both constructors set to true. Name, description and Index
 * are fixed once constructed. Category, the warnings and CanShow stay settable, including as named
 * arguments where the attribute is applied. AllowMultiple permits several per target.
 */
using System;

namespace Alvatec.InfiniteRunway.UI
{
    [AttributeUsage(AttributeTargets.All, Inherited = false, AllowMultiple = true)]
    internal sealed class PropertyNameAttribute : Attribute
    {
        readonly string name;
        readonly string description;
        int index;
        string category;
        string disableWarning;
        string enableWarning;
        bool canShow;

        public PropertyNameAttribute(string name, string description, int index, string category, string disableWarning = "", string enableWarning = "")
        {
            this.name = name;
            this.description = description;
            Index = index;
            Category = category;
            DisableWarning = disableWarning;
            EnableWarning = enableWarning;
            CanShow = true;
        }

        /// <summary>
        /// Leaves Category and both warnings null, not the empty strings the longer constructor
        /// defaults to.
        /// </summary>
        public PropertyNameAttribute(string name, string description, int index)
        {
            this.name = name;
            this.description = description;
            Index = index;
            CanShow = true;
        }

        public string Name
        {
            get{ return name; }
        }
        public string Description
        {
            get{ return description; }
        }
        public int Index
        {
            get{ return index; }
            // Private, so Index can only be given through a constructor.
            private set{ index = value; }
        }
        public string Category
        {
            get{ return category; }
            set{ category = value; }
        }
        public string DisableWarning
        {
            get{ return disableWarning; }
            set{ disableWarning = value; }
        }
        public string EnableWarning
        {
            get{ return enableWarning; }
            set{ enableWarning = value; }
        }
        public bool CanShow
        {
            get{ return canShow; }
            set{ canShow = value; }
        }
    }
}
