using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Delayed calls run on a script's coroutines, and named time locks.
/// </summary>
public static class Common_Expand
{
    private static readonly Dictionary<string, float> s_LockTimes = new Dictionary<string, float>();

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
        float lockTime;
        if (s_LockTimes.TryGetValue(key, out lockTime) && Time.time - lockTime < seconds)
        {
            return true;
        }
        s_LockTimes[key] = Time.time;
        return false;
    }
}
