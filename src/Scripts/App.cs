/*
 * Builds an Autofac container that hands out one shared VLabCommon as IVLabCommon, and creates a
 * fresh Lua-side object. Each call replaces both.
 */
using Autofac;
using RalvoRo.LabFramework;

namespace RalvoRo
{
    public static class App
    {
        public static void Init()
        {
            var builder = new ContainerBuilder();
            builder.RegisterType<VLabCommon>().As<IVLabCommon>().SingleInstance();
            DependencyInjection.Container = builder.Build();
            VLabApplication.ApplicationImpl = new VLabApplicationImpl();
        }
    }
}
