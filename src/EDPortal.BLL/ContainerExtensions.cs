/*
 * Forwards RegisterSingle to RegisterInstance, so the container returns that same instance on
 * every resolve of TService.
 */
using SimpleInjector;

namespace EDPortal.BLL
{
    /// <summary>
    /// SimpleInjector 2 的单例注册方法名（新版本为RegisterInstance）
    /// </summary>
    public static class ContainerExtensions
    {
        public static void RegisterSingle<TService>(this Container container, TService instance) where TService : class
        {
            container.RegisterInstance(instance);
        }
    }
}
