using System;

namespace EvlaLia {
    /// <summary>
    /// Marks the method that raises INotifyPropertyChanged.PropertyChanged, so code analysis knows
    /// its string argument names a property.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class NotifyPropertyChangedInvocatorAttribute : Attribute {
    }
}
