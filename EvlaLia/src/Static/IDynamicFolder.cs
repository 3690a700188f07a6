/*
 * A disposable object that exposes a Changed event for subscribers.
 */
using System;

namespace EvlaLia.Static {
    public interface IDynamicFolder : IDisposable { 
        event EventHandler Changed;
    }
}
