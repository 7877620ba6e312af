/*
 * Lets a task run without being awaited, swallowing any exception it throws.
 */
using System.Threading.Tasks;

namespace BelbeVia.Extensions
{
    public static class TaskExtensions
    {
        /// <summary>
        /// Being async void, the caller returns at the first await; the empty catch keeps a faulted
        /// task from raising an unobserved error.
        /// </summary>
        public static async void FireAndForget(this Task task)
        {
            try
            {
                await task;
            }
            catch
            {
                
            }
        }
    }
}
