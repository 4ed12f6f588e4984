// Stand-in for Firebase.Extensions.TaskExtension (Firebase SDK for Unity): the continuation runs on the main thread, the engine's frame loop.
using System;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase.Extensions
{
    public static class TaskExtension
    {
        public static Task ContinueWithOnMainThread<T>(this Task<T> task, Action<Task<T>> continuation)
        {
            return task.ContinueWith(continuation, Engine.Scheduler);
        }
    }
}
