using Autofac;
using PelviRen.Startup.Command;
using PelviRen.UI.Prototype;

namespace PelviRen.Startup {
    public static class ContainerConfig {
        /// <summary>
        /// Only LANTELINTestWrapper is registered; resolving any other type from this container fails.
        /// </summary>
        public static IContainer Configure() {
            
            var builder = new ContainerBuilder();

            builder.RegisterType<LANTELINTestWrapper>().AsSelf();

            return builder.Build();
        }
    }
}
