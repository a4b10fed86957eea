/*
 * Binds a UI control to one property of a source object through reflection, reading and writing
 * it. SetBinding(object, string) fixes the source and property directly, while SetBinding(string)
 * only records a dotted expression that UpdateDataContext later walks from the DataContext to
 * choose the source and property. Each Render first calls UpdateControlStateFromBinding so
 * subclasses can pull the current value. SetBoundValue pushes edits back through the converter set
 * by SetValueConverter, or through Convert.ChangeType when there is none. boundInstance and
 * boundProperty are the state the other members read.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Alvatec.Framework;

namespace Alvatec.InfiniteRunway
{
	public class BindableUIControl : UIControl
	{
        /// <summary>
        /// Created by the constructor and by SetBinding(string). IsBound tests only this handle,
        /// and Dispose swaps it for StateHandle.Invalid.
        /// </summary>
        protected StateHandle _stateBindingHandle;
        /// <summary>
        /// Null until a binding resolves. While it is null, GetBindingValue returns null and
        /// SetBoundValue does nothing.
        /// </summary>
        protected PropertyInfo boundProperty;
        protected object boundInstance;
        protected string bindingExpression;
        /// <summary>
        /// Set only by SetValueConverter. When it is null, SetBoundValue falls back to
        /// Convert.ChangeType.
        /// </summary>
        protected IAlvatecValueConverter converter;

        protected object SourceObj { get { return boundInstance; } }
        protected PropertyInfo BoundProperty { get { return boundProperty; } }

        public object GetBindingValue()
        {
            return boundProperty?.GetValue(boundInstance);
        }
    
        public bool IsDropdownFlyout { get; set; }

        public StateHandle StateBindingHandle
        {
            get { return this._stateBindingHandle; }
            set { this._stateBindingHandle = value; }
        }
    
        /// <summary>
        /// Hook for subclasses to copy the bound value into their display; the base does nothing.
        /// It runs before every Render and right after SetBinding(object, string).
        /// </summary>
        protected virtual void UpdateControlStateFromBinding()
        {
        }

        public override void Render(RenderingContext context)
		{
            // The state is refreshed before drawing, so each frame shows the source's current
            // value.
            this.UpdateControlStateFromBinding();
            base.Render(context);
        }
    
        /// <summary>
        /// The bound property of the bound object, or null when the control is not bound to one.
        /// </summary>
        protected Binding Binding
        {
            get { return this.boundProperty == null ? null : new Binding(this.boundInstance, this.boundProperty.Name); }
        }

        public bool IsBound
        {
            get { return this._stateBindingHandle != null; }
        }
    
        /// <summary>
        /// A null parent throws NullReferenceException. If the type has no public property of that
        /// name, boundProperty stays null and the binding reads as null.
        /// </summary>
        public virtual void SetBinding(object parent, string propertyName)
        {
            this.boundInstance = parent;
            this.boundProperty = parent.GetType().GetProperty(propertyName);
            this.UpdateControlStateFromBinding();
        }
    
        public string BindingStringFormat
        {
            get { return this.bindingStringFormat; }
            set { this.bindingStringFormat = value; }
        }
    
        /// <summary>
        /// Example: a string "42" sent to an int property with no converter is not an int, so
        /// Convert.ChangeType turns it into 42. Null passes through unconverted, and a value
        /// ChangeType cannot convert makes it throw.
        /// </summary>
        internal void SetBoundValue(object newValue)
		{
			if (this.boundProperty != null) {
                if (this.converter != null)
                {
                    newValue = this.converter.ConvertBack(newValue, this.boundProperty.PropertyType, null, System.Globalization.CultureInfo.CurrentCulture);
                }
                else if (!this.boundProperty.PropertyType.IsInstanceOfType(newValue))
                {
                    if (newValue != null)
                        newValue = Convert.ChangeType(newValue, this.boundProperty.PropertyType);
                }

                this.boundProperty.SetValue(this.boundInstance, newValue, null);
			}
		}
	
		/// <summary>
		/// Only records the expression and a fresh handle. The path is resolved later, in
		/// UpdateDataContext, when a DataContext is assigned.
		/// </summary>
		internal void SetBinding(string bindingExpression)
		{
			this.bindingExpression = bindingExpression;
            this._stateBindingHandle = new StateHandle();
		}

		/// <summary>
		/// Resolves bindingExpression in two passes. First it follows each dot-led segment from the
		/// DataContext to collect the chain of objects. Then it walks that chain back from the
		/// deepest level, asking UIControlBindingResolver to bind each property it finds.
		/// </summary>
		protected override void UpdateDataContext()
        {
            // Nothing to do when the control is already bound to a property named exactly like the
            // expression.
            if (this.boundProperty != null && this.boundProperty.Name.Equals(this.bindingExpression))
            {
                return;
            }

            if (this.IsBound)
                return;
            object current = this.DataContext;
            if (current == null)
                return;

            var members = new List<object>();
            members.Add(current);
            // A segment starts at each '.', so any text before the first dot is never looked up.
            // Example: ".Player.Score" yields members [ctx, ctx.Player, ctx.Player.Score].
            int index = 0, length = this.bindingExpression.Length;
            while (index < length)
            {
                if (this.bindingExpression[index] == '.')
                {
                    var member = this.bindingExpression.Substring(index + 1);
                    var next = this.bindingExpression.IndexOf('.', index + 1);
                    if (next >= 0)
                    {
                        member = this.bindingExpression.Substring(index + 1, next - index - 1);
                    }

                    var type = current.GetType();
                    // Properties are tried before fields. If the segment names neither, current
                    // stays as it was but is still added, which keeps one entry per segment.
                    if (type.GetProperty(member) != null)
                        current = type.GetProperty(member).GetValue(current, null);
                    else if (type.GetField(member) != null)
                        current = type.GetField(member).GetValue(current);
                    members.Add(current);
                }

                int i = index;
                index = i + 1;
            }
            // An expression with no dot collects no member, so there is nothing to bind.
            if (members.Count < 2)
            {
                return;
            }
            for (int i = members.Count - 1; i > 0; i--)
            {
                var type = members[i - 1].GetType();
                // Split('.')[i] is the segment that produced members[i]. For ".Player.Score" the
                // split is ["", "Player", "Score"], so i = 2 looks up Score on members[1].
                var member = type.GetProperty(this.bindingExpression.Split('.')[i]);
                if (member != null)
                {
                    var resolved = UIControlBindingResolver.Resolve(members[i - 1], member, this._stateBindingHandle);
                    // The loop runs down to i = 1, so a successful resolve at a shallower level
                    // overwrites one made deeper in the chain.
                    if (resolved)
                    {
                        this.boundProperty = member;
                        this.boundInstance = members[i - 1];
                    }
                }
            }
        }

        public void SetValueConverter(Type converterType)
		{
            // Activator.CreateInstance needs a public parameterless constructor. A type that does
            // not implement IAlvatecValueConverter leaves converter null, so SetBoundValue reverts
            // to Convert.ChangeType.
            var instance = Activator.CreateInstance(converterType);

            converter = instance as IAlvatecValueConverter;
		}

		public override void Dispose()
		{
            base.Dispose();
        
			// Base teardown runs first. A held handle is then replaced by StateHandle.Invalid
			// rather than set to null.
			if (this._stateBindingHandle != null)
				this._stateBindingHandle = StateHandle.Invalid;
        }

        private string bindingStringFormat;
    
        public BindableUIControl()
		{
            // Every new control holds a handle from the start, so IsBound is true before any
            // SetBinding call.
            this._stateBindingHandle = new StateHandle();
		}
	}
}
