/*
 * Keeps at most one controller per concrete runtime type and hands it back by type parameter. Add
 * ignores a controller whose exact type is already registered, so the first instance stays.
 * GetController returns null when nothing is registered under exactly T.
 */
using System;
using System.Collections.Generic;
using Common.Controllers;

namespace Common.Classes
{
    /// <summary>
    /// Manages controllers, which are inherited from BaseController
    /// </summary>
    public class ControllerManager
    {
        public ControllerManager()
        {
            Controllers = new Dictionary<Type, BaseController>();
        }

        public T GetController<T>() where T : BaseController
        {
            // The key is the exact type, so asking for a base class of a registered controller
            // returns null.
            Type type = typeof(T);
            if (!Controllers.ContainsKey(type))
            {
                return null;
            }
            return (T)Controllers[type];
        }
        public Dictionary<Type, BaseController> Controllers { get; private set; }
        public void Add(BaseController controller)
        {
            Type controllerType = controller.GetType();
            if (!Controllers.ContainsKey(controllerType))
            {
                Controllers.Add(controllerType, controller);
            }
        }
    }
}
