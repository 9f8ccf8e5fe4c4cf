/*
 * Wraps a delegate and its single argument as an ITaskAction, so a TaskIOManager worker can run it
 * later by calling Run. TaskFunc also keeps the delegate's return value in Result.
 */
using System;

namespace Peldatro.VideoCamRecord.TaskIO
{
    public class TaskFunc<T, TResult> : ITaskAction
    {
        public Func<T, TResult> Func { get; protected set; }
        public T Value { get; protected set; }
        public TResult Result { get; protected set; }

        public TaskFunc(Func<T, TResult> func, T value)
        {
            Func = func;
            Value = value;
        }

        public void Run()
        {
            // Result keeps its default value until Run finishes; if Func throws, the exception
            // propagates and Result is not assigned.
            Result = Func(Value);
        }
    }

    public class TaskAction<T> : ITaskAction
    {
        public Action<T> Action { get; protected set; }
        public T Value { get; protected set; }

        public TaskAction(Action<T> action, T value)
        {
            Action = action;
            Value = value;
        }

        public void Run()
        {
            Action(Value);
        }
    }
}
