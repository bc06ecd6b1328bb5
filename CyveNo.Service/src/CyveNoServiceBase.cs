using GalriNo;
using CyveNo.Data.Entity;

namespace CyveNo.Service
{
    /// <summary>
    /// Base of the background services: the merchant's EntityManager they work through (disposed with the service)
    /// and the name they log under.
    /// </summary>
    public abstract class CyveNoServiceBase : DisposableObject
    {
        protected EntityManager _entityManager;

        protected string ServiceName { get; set; }

        protected override void DisposeManagedResources()
        {
            _entityManager?.Dispose();
            base.DisposeManagedResources();
        }
    }
}
