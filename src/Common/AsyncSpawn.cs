/*
 * Runs a list of callback-style tasks side by side and calls the done action once: with the first
 * failure, or with Success when every task has succeeded. Tasks are added first and Do starts
 * them. Callbacks after the finish are ignored, and an empty list finishes at once.
 */
using System;
using System.Collections.Generic;

namespace quadario.Weather.Common
{
    /// <summary>
    /// 并行任务：全部成功或第一个失败时回调一次
    /// </summary>
    public class AsyncSpawn
    {
        private readonly Action<AsyncResult> _done;
        private readonly List<Action<Action<AsyncResult>>> _tasks = new List<Action<Action<AsyncResult>>>();
        private int _pending;
        private bool _finished;

        public AsyncSpawn(Action<AsyncResult> done) => _done = done;

        public void Add(Action<Action<AsyncResult>> task) => _tasks.Add(task);

        public void Do()
        {
            // Counted before any task starts, since a task may call back at once.
            _pending = _tasks.Count;
            if (_pending == 0)
            {
                Finish(AsyncResult.Success);
                return;
            }
            // Loops over a copy, so a task added while this runs is neither started nor counted.
            foreach (var task in _tasks.ToArray()) task(OnTaskDone);
        }

        private void OnTaskDone(AsyncResult result)
        {
            if (_finished) return;
            if (!result.IsSuccess)
                Finish(result);
            else if (--_pending == 0)
                Finish(AsyncResult.Success);
        }

        private void Finish(AsyncResult result)
        {
            _finished = true;
            _done?.Invoke(result);
        }
    }
}
