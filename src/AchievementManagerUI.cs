/*
 * Shows one of two panels, connected or disconnected, according to the game service connection
 * state. The view is refreshed each time the object is enabled. It is refreshed again when a
 * connection started by ConnectToGameCenter reports a connected player. That handler removes
 * itself after one call, and OnDestroy removes it as well in case the player never connects.
 */
using SA.Common.Pattern;
using UnityEngine;

public class AchievementManagerUI : MonoBehaviour
{
    public GameObject connectedState;

    public GameObject disconnectedState;

    private void OnEnable()
    {
        this.UpdateView();
    }

    private void UpdateView()
    {
        // CONNECTING counts as connected, so the connected panel already shows while a login is
        // still pending.
        this.connectedState.SetActive(Singleton<UM_GameServiceManager>.Instance.ConnectionSate == UM_ConnectionState.CONNECTED || Singleton<UM_GameServiceManager>.Instance.ConnectionSate == UM_ConnectionState.CONNECTING);
        this.disconnectedState.SetActive(!this.connectedState.activeSelf);
    }

    public void ConnectToGameCenter()
    {
        // Connect is only attempted from the DISCONNECTED state, so repeated presses during
        // CONNECTING don't subscribe the handler twice.
        if (Singleton<UM_GameServiceManager>.Instance.ConnectionSate == UM_ConnectionState.DISCONNECTED)
        {
            Singleton<UM_GameServiceManager>.Instance.Connect();
            UM_GameServiceManager.OnPlayerConnected += this.OnPlayerConnected;
        }
    }

    private void OnPlayerConnected()
    {
        UM_GameServiceManager.OnPlayerConnected -= this.OnPlayerConnected;
        this.UpdateView();
    }

    private void OnDestroy()
    {
        UM_GameServiceManager.OnPlayerConnected -= this.OnPlayerConnected;
    }
}
