using System;
using System.Collections;
using System.Threading.Tasks;
using UnityEngine;

namespace qualenia
{
    public static class BackgroundInvokeExtensions
    {
        // Runs f off the frame loop; its result, or its exception, comes back on a later frame.
        public static void BackgroundInvoke<T>(this MonoBehaviour mb, Func<T> f, Action<T> onResult, Action<Exception> onError)
        {
            mb.StartCoroutine(WaitFor(Task.Run(f), onResult, onError));
        }

        static IEnumerator WaitFor<T>(Task<T> task, Action<T> onResult, Action<Exception> onError)
        {
            while (!task.IsCompleted)
            {
                yield return null;
            }
            if (task.IsFaulted)
            {
                onError(task.Exception.InnerException);
            }
            else
            {
                onResult(task.Result);
            }
        }
    }
}
