/*
 * A static reachability watcher shared by the whole app and independent of any socket. Run checks
 * the network once and starts polling only if that check finds no problem. Polling runs as a
 * coroutine on ThreadManager.Instance, checks Unity's reachability every interval, and broadcasts
 * changes without a socket id. Stop ends the polling, and either RunOnce overload can be used
 * alone for a single check.
 */
using UnityEngine;
using System.Collections;
using System.Net.NetworkInformation;

public sealed class NetworkMonitor
{
    /// <summary>
    /// Read by the single polling coroutine on every wait, so a new Run changes its pace.
    /// </summary>
    static float intervalTime = 1;
    static bool isStart = false;
    static NetworkReachability lastNetwrokType;
    static Coroutine updateCheckCoroutine;
    static bool notWifiTip = false;

    public static bool NotReachable
    {
        get
        {
            return Application.internetReachability == NetworkReachability.NotReachable;
        }
    }

    public static bool CarrierDataNet
    {
        get
        {
            return Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork;
        }
    }

    public static bool WifiNet
    {
        get
        {
            return Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork;
        }
    }

    /// <summary>
    /// 无网络以及无wifi提示
    /// </summary>
    /// <returns></returns>
    public static bool RunOnce(bool notWifiTip)
    {
        // Returns true when it found and broadcast a problem, the opposite of the callback
        // overload. The carrier-data warning applies only on mobile with notWifiTip set.
        UpdateLastNetType();
        if (NotReachable)
        {
            Messenger.Broadcast(NetworkEvents.notReachableNet);
            return true;
        }
        else
        {
            if (notWifiTip && CarrierDataNet && Application.isMobilePlatform)
            {
                Messenger.Broadcast(NetworkEvents.netnotWifi);
                return true;
            }
        }
        return false;
    }

    public static bool RunOnce(bool notWifiTip, System.Action noNetCall, System.Action nowifiCall)
    {
        // Returns true when the network is usable; otherwise it calls noNetCall or nowifiCall and
        // returns false.
        UpdateLastNetType();
        if (NotReachable)
        {
            if (noNetCall != null)
                noNetCall();
            return false;
        }
        else
        {
            if (notWifiTip && CarrierDataNet && Application.isMobilePlatform)
            {
                if (nowifiCall != null)
                    nowifiCall();
                return false;
            }
        }
        return true;
    }

    public static void Run(float intervalTime ,bool notWifiTip)
    {
        NetworkMonitor.intervalTime = intervalTime;
        // If the first check finds no network, Run returns and nothing polls for the network
        // coming back.
        if (RunOnce(notWifiTip))
        {
            return;
        }
        // Stopping any earlier coroutine keeps at most one poller running.
        Stop();
        isStart = true;
        NetworkMonitor.notWifiTip = notWifiTip;
        updateCheckCoroutine = ThreadManager.Instance.StartCoroutine(UpdateCheck());
    }

    public static void Run()
    {
        Run(1);
    }

    public static void Run(float intervalTime)
    {
        Run(intervalTime, false);
    }

    static IEnumerator UpdateCheck()
    {
        // The first poll comes at the end of a frame plus one full interval after Run.
        yield return new WaitForEndOfFrame();
        while (true)
        {
            yield return new WaitForSeconds(intervalTime);
            Debug.Log("---------------------- UpdateCheck  lastNetwrokType\t=\t" + lastNetwrokType + "\t----------------------");
            if (lastNetwrokType == NetworkReachability.NotReachable && !NotReachable)
            {
                UpdateLastNetType();
                Messenger.Broadcast(NetworkEvents.reachableNet);
            }
            else if (lastNetwrokType != NetworkReachability.NotReachable && NotReachable)
            {
                UpdateLastNetType();
                Messenger.Broadcast(NetworkEvents.notReachableNet);
            }
            else if (NotReachable == false && lastNetwrokType != Application.internetReachability && Application.isMobilePlatform)
            {
                UpdateLastNetType();
                // When switching onto carrier data with notWifiTip set, netnotWifi is broadcast
                // before netTypeChange.
                if (notWifiTip && CarrierDataNet)
                {
                    Messenger.Broadcast(NetworkEvents.netnotWifi);
                }
                Messenger.Broadcast(NetworkEvents.netTypeChange);
            }
            // Ends the loop if Stop cleared the flag while the coroutine was still running.
            if (isStart == false)
            {
                yield break;
            }
        }
    }

    public static void Stop()
    {
        notWifiTip = false;
        isStart = false;
        if (updateCheckCoroutine != null)
            ThreadManager.Instance.StopCoroutine(updateCheckCoroutine);
    }

    static void UpdateLastNetType()
    {
        lastNetwrokType = Application.internetReachability;
    }


}
