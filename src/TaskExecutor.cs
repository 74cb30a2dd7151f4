/*
 * Runs coroutines handed over from other threads. ScheduleCoroutine enqueues under a lock, and
 * Update, on the main thread each frame, drains the queue and starts each coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

public class TaskExecutor : MonoBehaviour {

    Queue<IEnumerator> TaskQueue = new Queue<IEnumerator>();
    object _queueLock = new object();

    void Update()
    {
        lock (_queueLock)
        {
            while (TaskQueue.Count > 0)
            {
                var nextTask = TaskQueue.Dequeue();
                try
                {
                    StartCoroutine(nextTask);
                }
                catch (System.Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }

    public void ScheduleCoroutine(IEnumerator newTask)
    {
        lock (_queueLock)
        {
            // At most 100 coroutines wait at once; further ones are logged and dropped until the
            // next Update empties the queue.
            if (TaskQueue.Count < 100)
            {
                TaskQueue.Enqueue(newTask);
            }
            else
            {
                Debug.LogError("too many tasks");
            }
        }
    }

}
