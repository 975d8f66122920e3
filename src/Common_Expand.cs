using UnityEngine;
using System.Collections;

/// <summary>
/// Delayed calls run on a script's coroutines, and named time locks.
/// </summary>
public static class Common_Expand
{
    private static Hashtable s_LockTimes = new Hashtable();

    /// <summary>
    /// Runs the callback after the delay, on the host's coroutines, so it stops with the host.
    /// </summary>
    public static void delayCall(MonoBehaviour host, System.Action callback, float delay)
    {
        host.StartCoroutine(DelayCall(callback, delay));
    }

    private static IEnumerator DelayCall(System.Action callback, float delay)
    {
        yield return new WaitForSeconds(delay);
        callback();
    }

    /// <summary>
    /// True while the key was locked less than the given time ago; otherwise locks it now and
    /// returns false.
    /// </summary>
    public static bool isTimeLock(string key, float seconds)
    {
        if (s_LockTimes.ContainsKey(key) && Time.time - (float)s_LockTimes[key] < seconds)
        {
            return true;
        }
        s_LockTimes[key] = Time.time;
        return false;
    }
}
