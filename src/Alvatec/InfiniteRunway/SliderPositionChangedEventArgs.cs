using System;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// A slider's value before and after it moved.
    /// </summary>
    public class SliderPositionChangedEventArgs : EventArgs
    {
        public float OldValue { get; private set; }
        public float Value { get; private set; }
        public float NewValue => Value;

        public SliderPositionChangedEventArgs(float oldValue, float value)
        {
            OldValue = oldValue;
            Value = value;
        }
    }
}
