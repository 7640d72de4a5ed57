// Stand-in for System.Threading.UnityTasks (the task library shipped with the Parse SDK): every task is finished when made, continuations run at once.
using System;

namespace System.Threading.UnityTasks
{
	public class Task
	{
		protected Task(AggregateException error) { Exception = error; }

		public bool IsCompleted { get { return true; } }
		public bool IsCanceled { get { return false; } }
		public bool IsFaulted { get { return Exception != null; } }
		public AggregateException Exception { get; private set; }

		public static Task<T> FromResult<T>(T result) { return new Task<T>(result, null); }
		public static Task<T> FromError<T>(Exception error) { return new Task<T>(default(T), new AggregateException(error)); }

		public Task ContinueWith(Action<Task> next) { return Run(() => next(this)); }

		protected static Task Run(Action next)
		{
			try { next(); return new Task(null); }
			catch (Exception e) { return new Task(new AggregateException(e)); }
		}
	}

	public class Task<T> : Task
	{
		readonly T result;

		internal Task(T result, AggregateException error) : base(error) { this.result = result; }

		public T Result { get { if (IsFaulted) throw Exception; return result; } }

		public Task ContinueWith(Action<Task<T>> next) { return Run(() => next(this)); }
	}
}
