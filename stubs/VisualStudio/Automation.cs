// Stand-in for the Visual Studio 2008 automation objects (EnvDTE, EnvDTE80, CommandBars):
// a proxy that answers only the members the add-in calls and refuses any other.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace VisualStudio
{
    /// <summary>
    /// Implements an automation interface with a table of members, keyed by method name
    /// (get_Name and set_Name for properties, get_Item for indexers).
    /// </summary>
    public class Automation : DispatchProxy
    {
        private Dictionary<string, Func<object[], object>> _members;

        /// <summary>
        /// Creates an object of the interface T that answers the given members.
        /// </summary>
        public static T Create<T>(Dictionary<string, Func<object[], object>> members)
        {
            T proxy = DispatchProxy.Create<T, Automation>();
            ((Automation)(object)proxy)._members = members;

            return proxy;
        }

        protected override object Invoke(MethodInfo targetMethod, object[] args)
        {
            Func<object[], object> member;

            if (!_members.TryGetValue(targetMethod.Name, out member))
            {
                throw new NotSupportedException(string.Format("{0}.{1} is not supported.", targetMethod.DeclaringType.Name, targetMethod.Name));
            }

            return member(args);
        }
    }
}
