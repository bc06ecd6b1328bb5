using System;

namespace GalriNo
{
    /// <summary>
    /// Base of the classes that hold resources (contexts, workbooks): Dispose releases them once,
    /// through <see cref="DisposeManagedResources"/>, which derived classes override.
    /// </summary>
    public abstract class DisposableObject : IDisposable
    {
        private bool _disposed;

        public void Dispose()
        {
            if (_disposed) return;
            DisposeManagedResources();
            _disposed = true;
            GC.SuppressFinalize(this);
        }

        /// <summary>Releases the managed resources of the derived class; the base holds none of its own.</summary>
        protected virtual void DisposeManagedResources()
        {
        }
    }
}
