// Example host: does the host's part and no more. It sets the plug-in context, creates the
// plug-in, pushes the order changes given on the command line, then disposes the plug-in.
// Usage: <terminal name> <restaurant name> <department code> [<order number>=<status> ...]
using System.Reactive.Subjects;
using Resto.Front.Api;

var orders = new Subject<IOrder>();
PluginContext.Log = new ConsoleLog();
PluginContext.Operations = new Operations(new Terminal(Guid.NewGuid(), args[0]), new Restaurant(args[1], args[2]));
PluginContext.Notifications = new Notifications(orders);

using (new Plugin.EntryPoint())
{
    foreach (var change in args.Skip(3))
    {
        var parts = change.Split('=');
        orders.OnNext(new Order(int.Parse(parts[0]), Enum.Parse<OrderStatus>(parts[1])));
    }
}

class ConsoleLog : ILog
{
    public void Info(string message) => Console.WriteLine("INFO  " + message);
    public void Warn(string message) => Console.WriteLine("WARN  " + message);
    public void Error(string message) => Console.WriteLine("ERROR " + message);
    public void Error(string message, Exception exception) => Console.WriteLine($"ERROR {message}: {exception.Message}");
}

record Operations(ITerminal Terminal, IRestaurant Restaurant) : IOperationService
{
    public ITerminal GetHostTerminal() => Terminal;
    public IRestaurant GetHostRestaurant() => Restaurant;
}

record Terminal(Guid Id, string Name) : ITerminal;
record Restaurant(string Name, string DepartmentCode) : IRestaurant;
record Order(int Number, OrderStatus Status) : IOrder;
record Notifications(IObservable<IOrder> OrderChanged) : INotificationService;
