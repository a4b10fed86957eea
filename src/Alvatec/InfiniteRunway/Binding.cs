using System;
using System.Reflection;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// A property of a source object, by name; bound to a control, Apply copies the value of the
    /// same-named property of the control's data context into the control's property.
    /// </summary>
    public class Binding
    {
        private readonly object source;
        private readonly UIControl target;
        private readonly string path;
        private readonly Type type;

        public BindingModes Mode { get; private set; }

        public Binding(object source, string path)
        {
            this.source = source;
            this.path = path;
        }

        public Binding(UIControl target, string path, BindingModes mode, Type type)
        {
            this.target = target;
            this.path = path;
            this.type = type;
            Mode = mode;
        }

        private object Source
        {
            get { return target != null ? target.DataContext : source; }
        }

        private PropertyInfo SourceProperty
        {
            get { return Source?.GetType().GetProperty(path); }
        }

        public object GetValue()
        {
            return SourceProperty?.GetValue(Source, null);
        }

        public void SetValue(object value)
        {
            SourceProperty?.SetValue(Source, value == null ? null : System.Convert.ChangeType(value, SourceProperty.PropertyType), null);
        }

        public virtual void Apply()
        {
            if (target != null && SourceProperty != null)
                target.GetType().GetProperty(path).SetValue(target, System.Convert.ChangeType(Convert(GetValue()), type), null);
        }

        /// <summary>
        /// The value as the control shows it; a plain binding shows it as it is.
        /// </summary>
        protected virtual object Convert(object value)
        {
            return value;
        }
    }

    /// <summary>
    /// A binding of a control property of type T; a converter method of the data context, when
    /// named, turns the source value into the shown one.
    /// </summary>
    public class Binding<T> : Binding
    {
        public string ConverterMethodName { get; set; }

        public Binding(UIControl target, string path, BindingModes mode)
            : base(target, path, mode, typeof(T))
        {
            this.target = target;
        }

        private readonly UIControl target;

        protected override object Convert(object value)
        {
            if (string.IsNullOrEmpty(ConverterMethodName) || target.DataContext == null)
                return value;
            return target.DataContext.GetType().GetMethod(ConverterMethodName).Invoke(target.DataContext, new[] { value });
        }
    }
}
