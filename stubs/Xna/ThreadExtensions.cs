// XNA 3.1 (Xbox 360) Thread.SetProcessorAffinity: a no-op here, the OS schedules threads.
namespace System.Threading
{
    public static class ThreadExtensions
    {
        extension(Thread lThread)
        {
            public void SetProcessorAffinity(int[] lanProcessors)
            {
            }
        }
    }
}
