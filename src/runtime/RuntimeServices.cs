/*
 * Global access point for runtime services. The public static fields hold service interfaces that
 * callers read directly. The generic methods forward registration, lazy registration, lookup,
 * disposal and dependency resolution to ServiceContainerBase, keyed by the service type parameter.
 * This class never assigns the fields, so each one holds null until it is assigned from outside.
 */
using com.sap.nw.nwbc.model.landscape;
using com.sap.nw.nwbc.util;

namespace com.sap.nw.nwbc.model.runtime
{
    public static class RuntimeServices
    {
        public static IConnectionService Connections;
        public static ILandscapeAccessService LandscapeAccess;
        public static INodeService Nodes;
        public static IRuntimeContentService RuntimeContent;
        public static ISearchProviderService SearchProviders;
        public static ISessionContextEvents SessionCtxEvents;
        public static IUiCallbackService UiCallbacks;
        public static IFioriService Fiori;
        public static IJouleService Joule;
        public static IRemoteService Remote;
        public static IFioriTestPageService FioriTestPage;

        public static TService Register<TService>(object service)
        {
            return ServiceContainerBase.Register<TService>(service);
        }

        public static void RegisterLazy<TService>()
        {
            ServiceContainerBase.RegisterLazy<TService>();
        }

        public static TService Get<TService>()
        {
            return ServiceContainerBase.Get<TService>();
        }

        public static void Dispose<TService>()
        {
            ServiceContainerBase.Dispose<TService>();
        }

        public static bool ResolveDependencies<TService>()
        {
            return ServiceContainerBase.ResolveDependencies<TService>();
        }

        public static void ResolveDependencies()
        {
            ServiceContainerBase.ResolveDependencies();
        }
    }
}
