// Stand-in for Photon Unity Networking (PUN classic API); no game server, calls for other clients are only logged.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

/// <summary>Network state; calls for other clients go to sent/onSent.</summary>
public static class PhotonNetwork
{
    public static bool connected, isMasterClient;
    public static Room room = new();
    /// <summary>Host side: calls sent to the other clients, as "METHOD(arg1, arg2)".</summary>
    public static List<string> sent = new();
    public static event Action<string, object[]> onSent;
    public static double time => Time.unscaledTime;
    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group)
    {
        var prefab = Resources.Load<GameObject>(prefabName);
        return prefab == null ? null : (GameObject)UnityEngine.Object.Instantiate(prefab, position, rotation);
    }
    public static void Disconnect() => connected = false;
    internal static void Send(string method, object[] args)
    {
        sent.Add(method + "("
            + string.Join(", ", args.Select(a => a == null ? "null" : Convert.ToString(a, CultureInfo.InvariantCulture)))
            + ")");
        onSent?.Invoke(method, args);
    }
    internal static void Reset()
    {
        connected = isMasterClient = false;
        room = new();
        sent.Clear();
        onSent = null;
    }
}

/// <summary>The joined room.</summary>
public class Room
{
    public int MaxPlayers = 2, PlayerCount = 2;
}

public enum PhotonTargets { All, Others, MasterClient }

/// <summary>Marks methods callable through PhotonView.RPC.</summary>
[AttributeUsage(AttributeTargets.Method)]
public sealed class PunRPC : Attribute { }

/// <summary>Network identity of a GameObject; routes RPCs.</summary>
public class PhotonView : UnityEngine.MonoBehaviour
{
    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        parameters ??= new object[0];
        bool master = target == PhotonTargets.MasterClient, me = master && PhotonNetwork.isMasterClient;
        if (!me)
        {
            PhotonNetwork.Send(methodName, parameters);
        }
        if ((me || target == PhotonTargets.All) && !Run(methodName, parameters))
        {
            Debug.LogError("PhotonView: no [PunRPC] method " + methodName);
        }
    }
    /// <summary>Host side: runs a [PunRPC] method as if from the other client.</summary>
    public void Receive(string methodName, params object[] args)
    {
        if (!Run(methodName, args ?? new object[0]))
        {
            throw new MissingMethodException("No [PunRPC] method " + methodName);
        }
    }
    bool Run(string name, object[] args)
    {
        bool any = false;
        foreach (var c in GetComponents<UnityEngine.MonoBehaviour>())
        {
            var m = Engine.Method(c.GetType(), name, args.Length) ?? Engine.Method(c.GetType(), name, args.Length + 1);
            if (m == null || !m.IsDefined(typeof(PunRPC), true))
            {
                continue;
            }
            any = true;
            Engine.Invoke(m, c, m.GetParameters()
                .Select((p, i) => i < args.Length ? Engine.Conv(args[i], p.ParameterType) : new PhotonMessageInfo())
                .ToArray());
        }
        return any;
    }
}

/// <summary>State stream of OnPhotonSerializeView.</summary>
public class PhotonStream
{
    readonly Queue<object> data = new();
    public bool isWriting;
    public void SendNext(object obj) => data.Enqueue(obj);
    public object ReceiveNext() => data.Dequeue();
}

/// <summary>Information about a received RPC.</summary>
public struct PhotonMessageInfo { }
