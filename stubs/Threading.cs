// Stand-in for Thread.SetProcessorAffinity, an Xbox 360 member of XNA 3.1 that pins a thread to
// one of the console's hardware threads. A PC leaves placing threads to the operating system.
using System.Threading;

namespace Microsoft.Xna.Framework
{
    public static class ThreadExtensions
    {
        public static void SetProcessorAffinity(this Thread thread, params int[] hardwareThreads)
        {
        }
    }
}
