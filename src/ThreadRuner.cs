/*
 * Runs an action once on a background thread. Task only wraps the action in a ThreadTask, Start
 * creates and starts the thread, and IsDone turns true once the action returns or throws, because
 * the flag is set in the finally block.
 */
using System;
using System.Threading;
using UnityEngine;

/// <summary>
/// 子线程执行器：Task(action) 返回一个任务，Start 时在新的后台线程上执行 action。
/// action 抛出的异常写进日志（与 Unity 里子线程异常一样），不会结束进程。
/// </summary>
public class ThreadRuner
{
    public ThreadRuner()
    {

    }

    public ITask Task(Action action)
    {
        return new ThreadTask(action);
    }

    private class ThreadTask : ITask
    {
        private readonly Action m_action;
        private Thread m_thread;
        /// <summary>
        /// Volatile so that a caller polling IsDone sees the write made on the worker thread.
        /// </summary>
        private volatile bool m_done;

        public bool IsDone
        {
            get { return m_done; }
        }

        public ThreadTask(Action action)
        {
            m_action = action;
        }

        public void Start()
        {
            m_thread = new Thread(Run);
            m_thread.IsBackground = true;
            m_thread.Start();
        }

        private void Run()
        {
            try
            {
                if (m_action != null)
                {
                    m_action();
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e.ToString());
            }
            finally
            {
                m_done = true;
            }
        }
    }
}
