using Mono.Unix;
using Mono.Unix.Native;

namespace Quadelix
{
    /// <summary>
    /// Starts the PC player and keeps it playing until Ctrl+C or SIGTERM.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            Controller controller = new Controller();
            UnixSignal.WaitAny(new[] { new UnixSignal(Signum.SIGINT), new UnixSignal(Signum.SIGTERM) });
            controller.Close();
        }
    }
}
