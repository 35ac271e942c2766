/*
 * View contract: ThreadSafeExecute takes a parameterless callback, and GetFilter returns the
 * current ViewFilterInfo.
 */
using Common.Classes;

namespace Common.Controllers
{
    public interface IView
    {
        void ThreadSafeExecute(NoParamsDelegate method);
        ViewFilterInfo GetFilter();
    }
}
