/*
 * Drives the plug-in's entry point through the host API's static PluginContext, with a recording
 * host log and fake operations and notifications, then checks the lines that reach that log. xUnit
 * builds a new instance for each test, so the constructor resets the log and operations each time.
 * Start sets the notification source and only then creates the entry point. The tests cover start
 * and stop, Serilog level mapping, a startup failure, and a release that emits a late change and
 * then throws.
 */
using System.Reactive.Subjects;
using System.Runtime.InteropServices;
using Plugin;
using Plugin.Extensions;
using Resto.Front.Api;
using Serilog;
using Xunit;

// Serilog's Log.Logger, the Sentry SDK and PluginContext are global.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class EntryPointTests
{
    private readonly HostLog log = new();

    public EntryPointTests()
    {
        PluginContext.Log = log;
        PluginContext.Operations = new Operations(false);
    }

    private EntryPoint Start(IObservable<IOrder> orderChanged)
    {
        PluginContext.Notifications = new Notifications(orderChanged);
        return new EntryPoint();
    }

    [Fact]
    public void StartsLogsOrderChangesAndStops()
    {
        var orders = new Subject<IOrder>();
        var plugin = Start(orders);
        orders.OnNext(new Order(7, OrderStatus.Closed));
        plugin.Dispose();
        // Sent after Dispose, so the test expects no line for order 8.
        orders.OnNext(new Order(8, OrderStatus.New));

        Assert.Contains(log.Lines, line => line.StartsWith("Info ") && line.Contains("5.0.1") && line.EndsWith("started."));
        Assert.Contains("Info Order 7 changed: Closed.", log.Lines);
        Assert.DoesNotContain(log.Lines, line => line.Contains("Order 8"));
        Assert.Equal("Info Plugin stopped.", log.Lines.Last());
        // No observers left shows that disposing the entry point released its subscription.
        Assert.False(orders.HasObservers);
    }

    [Fact]
    public void SinkMapsLevelsToHostLog()
    {
        var logger = new LoggerConfiguration().MinimumLevel.Verbose().WriteTo.IikoSink().CreateLogger();
        var exception = new InvalidOperationException("boom");
        logger.Information("a");
        logger.Error(exception, "b");
        logger.Error("c");
        logger.Warning("d");
        logger.Debug("e");
        logger.Fatal(exception, "f");

        // Each Serilog level lands on one host method: Debug goes to Warn ("Warn e"), and Fatal
        // with an exception goes to the two-argument Error, which appends the exception message
        // ("Error f boom").
        Assert.Equal(new[] { "Info a", "Error b boom", "Error c", "Warn d", "Warn e", "Error f boom" }, log.Lines);
    }

    [Fact]
    public void StartupFailureIsLoggedAndSwallowed()
    {
        PluginContext.Operations = new Operations(true);
        Start(new Subject<IOrder>());

        // "no host" appears twice because the two-argument Error adds the exception message to the
        // message. No "started" line is expected.
        Assert.Equal(new[] { "Error no host no host" }, log.Lines);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void DisposeDropsLateChangesAndLogsAllButInvalidComObjectFailures(bool comObjectGone)
    {
        Exception failure = comObjectGone ? new InvalidComObjectException("gone") : new InvalidOperationException("failed");
        // The subscription handed out is this object itself, so disposing the entry point runs its
        // Dispose.
        Start(new ReleasingOrderChanges(failure)).Dispose();

        // The test expects an InvalidOperationException to be logged and an
        // InvalidComObjectException to be dropped.
        Assert.Equal(!comObjectGone, log.Lines.Contains("Error failed failed"));
        Assert.DoesNotContain(log.Lines, line => line.Contains("gone") || line.Contains("Order 9"));
        Assert.Equal("Info Plugin stopped.", log.Lines.Last());
    }

    private class HostLog : ILog
    {
        public readonly List<string> Lines = new();
        public void Info(string message) => Lines.Add("Info " + message);
        public void Warn(string message) => Lines.Add("Warn " + message);
        public void Error(string message) => Lines.Add("Error " + message);
        public void Error(string message, Exception exception) => Lines.Add($"Error {message} {exception.Message}");
    }

    private record Operations(bool Fail) : IOperationService
    {
        /// <summary>
        /// With Fail set, GetHostTerminal throws, which drives the startup failure test.
        /// </summary>
        public ITerminal GetHostTerminal() => Fail ? throw new InvalidOperationException("no host") : new Terminal(Guid.NewGuid(), "T1");
        public IRestaurant GetHostRestaurant() => new Restaurant("Main", "D-01");
    }

    /// <summary>
    /// Host order changes that send one more change while their subscription is released, then fail.
    /// </summary>
    private class ReleasingOrderChanges(Exception failure) : IObservable<IOrder>, IDisposable
    {
        private IObserver<IOrder> observer;

        public IDisposable Subscribe(IObserver<IOrder> observer)
        {
            this.observer = observer;
            return this;
        }

        public void Dispose()
        {
            // Order 9 arrives while the subscription is being released, and the test expects it
            // never to be logged.
            observer.OnNext(new Order(9, OrderStatus.New));
            throw failure;
        }
    }

    private record Terminal(Guid Id, string Name) : ITerminal;
    private record Restaurant(string Name, string DepartmentCode) : IRestaurant;
    private record Order(int Number, OrderStatus Status) : IOrder;
    private record Notifications(IObservable<IOrder> OrderChanged) : INotificationService;
}
