/*
 * Moves work between threads in a Unity scene: calls from other threads are queued as actions and
 * run in this component's Update. Update also ticks each registered IUpdate every frame.
 * Coroutines, plain actions and delayed calls all pass through MainThread, and ChildThread starts
 * at most one background task at a time.
 */
using UnityEngine;
using System;
using System.Threading;
using System.Collections;
using System.Collections.Generic;

public class ThreadManager : SingleMono<ThreadManager>
{
    private ITask childThreadTask;
    private readonly int mainThreadId;
    private readonly object mainThreadDispatcherQueueLocker = new object();
    private readonly Queue<Action> mainThreadDispatcherQueue = new Queue<Action>();
    private List<IUpdate> listUpdate = new List<IUpdate>();

    public ThreadManager()
    {
        // Records the constructing thread; IsMainThread compares the current thread against this
        // id.
        mainThreadId = Thread.CurrentThread.ManagedThreadId;
    }

    /// <summary>
    /// current running thread is main thread
    /// </summary>
    public bool IsMainThread
    {
        get { return mainThreadId == Thread.CurrentThread.ManagedThreadId; }
    }


    /// <summary>
    /// Start actions Co routine in main thread synchronously
    /// </summary>
    /// <param name="action">enumertor you want to execute</param>
    public void MainThread(IEnumerator action)
    {
        if (action == null)
        {
            return;
        }

        if (IsMainThread)
        {
            StartCoroutine(action);
        }
        else
        {
            lock (mainThreadDispatcherQueueLocker)
            {
                // Deferred: Update dequeues this closure and starts the coroutine on the main
                // thread when it next drains the queue.
                mainThreadDispatcherQueue.Enqueue(() =>
                {
                    StartCoroutine(action);
                });
            }
        }
    }

    /// <summary>
    /// Execute normal action synchronously in main thread
    /// </summary>
    /// <param name="action">normal action you want to execute</param>
    public void MainThread(Action action)
    {
        if (action == null)
        {
            return;
        }

        if (IsMainThread)
        {
            action();
        }
        else
        {
            // Off the main thread the action is wrapped in a coroutine; Unity runs a started
            // coroutine up to its first yield, so the action runs inside Update's drain.
            MainThread(ActionWrapper(action));
        }
    }

    private IEnumerator ActionWrapper(Action action)
    {
        action();
        yield return null;
    }

    public void ChildThread(Action action)
    {
        if (action == null)
        {
            return;
        }

        // Only one background task runs at a time; while an earlier one is unfinished, the new
        // action is dropped rather than queued.
        if (childThreadTask == null || childThreadTask.IsDone)
        {
            childThreadTask = new ThreadRuner().Task(action);
            childThreadTask.Start();
        }
    }

    public void AddUpdate(IUpdate updateObj)
    {
        if (listUpdate.Contains(updateObj) == false)
        {
            listUpdate.Add(updateObj);
        }
    }

    public void RemoveUpdate(IUpdate updateObj)
    {
        listUpdate.Remove(updateObj);
    }

    /// <summary>
    /// check for pending actions that invoked from other threads.
    /// </summary>
    private void Update()
    {
        for (int i = 0; i < listUpdate.Count; i++)
        {
            if (listUpdate[i] != null)
            {
                listUpdate[i].Update();
            }
        }
        
        // Keeps draining until the queue is empty, so actions enqueued during the drain also run
        // in this frame.
        while (mainThreadDispatcherQueue.Count > 0)
        {
            Action normalAction;
            lock (mainThreadDispatcherQueueLocker)
            {
                normalAction = mainThreadDispatcherQueue.Dequeue();
            }

            if (normalAction != null)
            {
                normalAction();
            }
        }
    }
    
    /// <summary>
    /// Can be called from any thread. WaitForSeconds follows scaled game time, and the null check
    /// on action happens only after the wait.
    /// </summary>
    public void DealyCall(float delayTime, Action action)
    {
        this.MainThread(DealyCallWarp(delayTime,action));
    }
    
    IEnumerator DealyCallWarp(float delayTime, Action action)
    {
        yield return new WaitForSeconds(delayTime);
        if(null != action)
            action();
    }
}
