// Plain stand-in for the host's view library (Awesome.Iiko.ViewSession), which no registry
// serves: the plug-in shows no view, so starting and ending the session does nothing here.
namespace Awesome.Iiko.ViewSession
{
    public static class ViewSession
    {
        public static void Initialize()
        {
        }

        public static void Shutdown()
        {
        }
    }
}
