using Mono.Unix;
using Mono.Unix.Native;

namespace Quadelix
{
    /// <summary>
    /// Starts the music server and keeps it serving until Ctrl+C or SIGTERM.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            Manager manager = new Manager();
            UnixSignal.WaitAny(new[] { new UnixSignal(Signum.SIGINT), new UnixSignal(Signum.SIGTERM) });
            manager.Close();
        }
    }
}
