// Stand-in for the host's plug-in API (Resto.Front.Api), which no registry serves: only the
// members this plug-in calls. The host, or a test or the example in its place, implements them.
using System;

namespace Resto.Front.Api
{
    public interface IFrontPlugin : IDisposable
    {
    }

    /// <summary>
    /// Set by the host before it creates the plug-in.
    /// </summary>
    public static class PluginContext
    {
        public static ILog Log { get; set; }
        public static IOperationService Operations { get; set; }
        public static INotificationService Notifications { get; set; }
    }

    public interface ILog
    {
        void Info(string message);
        void Warn(string message);
        void Error(string message);
        void Error(string message, Exception exception);
    }

    public interface IOperationService
    {
        ITerminal GetHostTerminal();
        IRestaurant GetHostRestaurant();
    }

    public interface ITerminal
    {
        Guid Id { get; }
        string Name { get; }
    }

    public interface IRestaurant
    {
        string Name { get; }
        string DepartmentCode { get; }
    }

    public interface INotificationService
    {
        IObservable<IOrder> OrderChanged { get; }
    }

    public interface IOrder
    {
        int Number { get; }
        OrderStatus Status { get; }
    }

    public enum OrderStatus
    {
        New,
        Bill,
        Closed,
        Deleted
    }
}

namespace Resto.Front.Api.Attributes
{
    /// <summary>
    /// Read by the host, which checks the licence before it creates the plug-in.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class PluginLicenseModuleIdAttribute : Attribute
    {
        public PluginLicenseModuleIdAttribute(int moduleId)
        {
        }
    }
}
