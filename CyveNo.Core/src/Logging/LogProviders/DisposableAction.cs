/*
 * Runs an optional callback when disposed, so a using block can trigger it on exit. A null
 * callback makes Dispose do nothing.
 */
using System;

namespace CyveNo.Core.Logging.LogProviders
{
    internal class DisposableAction : IDisposable
    {
        private readonly Action _onDispose;

        public DisposableAction(Action onDispose = null)
        {
            _onDispose = onDispose;
        }

        public void Dispose()
        {
            if (_onDispose != null)
            {
                _onDispose();
            }
        }
    }
}
