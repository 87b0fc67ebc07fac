// Replacement for the third-party UnityMainThreadDispatcher script, written from its callers: Enqueue takes a
// routine or an action from any thread, and the dispatcher's Update starts each queued one as a coroutine on
// the main thread, in order.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UnityMainThreadDispatcher : MonoBehaviour
{
    private static UnityMainThreadDispatcher instance = null;
    private readonly Queue<IEnumerator> queue = new Queue<IEnumerator>();

    /// <summary>
    /// The one dispatcher, made on a persistent object when there is none.
    /// </summary>
    public static UnityMainThreadDispatcher Instance()
    {
        if (instance == null)
        {
            GameObject Obj = new GameObject("UnityMainThreadDispatcher");
            DontDestroyOnLoad(Obj);
            instance = Obj.AddComponent<UnityMainThreadDispatcher>();
        }
        return instance;
    }

    public void Enqueue(IEnumerator action)
    {
        lock (queue) { queue.Enqueue(action); }
    }

    public void Enqueue(System.Action action)
    {
        Enqueue(Run(action));
    }

    private IEnumerator Run(System.Action action)
    {
        action();
        yield return null;
    }

    private void Update()
    {
        lock (queue)
        {
            while (queue.Count > 0) { StartCoroutine(queue.Dequeue()); }
        }
    }
}
