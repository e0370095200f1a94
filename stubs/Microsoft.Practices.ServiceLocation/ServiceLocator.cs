// Stand-in for the Microsoft.Practices.ServiceLocation namespace of CommonServiceLocator 1.x:
// the same ServiceLocator, handed on to the served CommonServiceLocator 2.0.5.
using System;
using CommonServiceLocator;

namespace Microsoft.Practices.ServiceLocation
{
    public static class ServiceLocator
    {
        public static IServiceLocator Current => CommonServiceLocator.ServiceLocator.Current;

        public static void SetLocatorProvider(Func<IServiceLocator> newProvider)
        {
            CommonServiceLocator.ServiceLocator.SetLocatorProvider(() => newProvider());
        }
    }
}
