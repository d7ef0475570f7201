// Stand-in for Android Native's GooglePlayConnection: sign-in succeeds one frame after Connect unless SignInFails is set.
using System;
using System.Collections;
using UnityEngine;

public enum GPConnectionState { STATE_DISCONNECTED, STATE_CONNECTING, STATE_CONNECTED }

public enum GP_ConnectionResultCode { SUCCESS, SIGN_IN_FAILED }

public class GooglePlayConnectionResult
{
    public GP_ConnectionResultCode code;
    public bool IsSuccess { get { return code == GP_ConnectionResultCode.SUCCESS; } }
}

public class GooglePlayConnection : SA.Common.Pattern.Singleton<GooglePlayConnection>
{
    public static bool SignInFails = false;
    public static event Action<GooglePlayConnectionResult> ActionConnectionResultReceived;

    GPConnectionState state = GPConnectionState.STATE_DISCONNECTED;
    bool connecting;

    public static GPConnectionState State
    {
        get { return HasInstance ? Instance.state : GPConnectionState.STATE_DISCONNECTED; }
    }

    public void Connect()
    {
        if (connecting) return;
        connecting = true;
        if (state != GPConnectionState.STATE_CONNECTED) state = GPConnectionState.STATE_CONNECTING;
        StartCoroutine(CoConnect());
    }

    IEnumerator CoConnect()
    {
        yield return null;
        connecting = false;
        GooglePlayConnectionResult result = new GooglePlayConnectionResult();
        // Unlike the plugin, no account picker or network call happens; SignInFails alone decides
        // the result.
        result.code = SignInFails ? GP_ConnectionResultCode.SIGN_IN_FAILED : GP_ConnectionResultCode.SUCCESS;
        state = result.IsSuccess ? GPConnectionState.STATE_CONNECTED : GPConnectionState.STATE_DISCONNECTED;
        if (ActionConnectionResultReceived != null) ActionConnectionResultReceived(result);
    }

    public void Disconnect()
    {
        StopAllCoroutines();
        connecting = false;
        state = GPConnectionState.STATE_DISCONNECTED;
    }
}
