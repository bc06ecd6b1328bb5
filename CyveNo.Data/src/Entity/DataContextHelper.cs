
/*
 * Each read of CurrentContext builds and returns a new data context.
 */
namespace CyveNo.Data.Entity
{
    static class DataContextHelper
    {
        public static CyveNoSuiteDataContext CurrentContext
        {
            get { return new CyveNoSuiteDataContext(); }

        }
    }
}
