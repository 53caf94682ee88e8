// Stand-in for the TwitchIrc component: chat over the Irc client to Server:Port, only once Connect is called; events arrive in Update.
using System;
using System.Collections.Concurrent;
using Irc;
using UnityEngine;

public class TwitchIrc : MonoBehaviour {
    public string Server = "localhost";
    public int Port = 6667;
    public string Username = "";
    public string OauthToken = "";
    public string Channel = "";

    public event Action OnConnected;
    public event Action<ChannelMessageEventArgs> OnChannelMessage;
    public event Action<UserJoinedEventArgs> OnUserJoined;
    public event Action<UserLeftEventArgs> OnUserLeft;
    public event Action<string> OnServerMessage;
    public event Action<Exception> OnExceptionThrown;

    private readonly ConcurrentQueue<Action> received = new ConcurrentQueue<Action>();
    private IrcClient client;

    public void Connect() {
        Disconnect();
        client = new IrcClient();
        client.Connected += () => received.Enqueue(() => {
            client.JoinChannel(Channel);
            OnConnected?.Invoke();
        });
        client.ChannelMessage += e => received.Enqueue(() => OnChannelMessage?.Invoke(e));
        client.UserJoined += e => received.Enqueue(() => OnUserJoined?.Invoke(e));
        client.UserLeft += e => received.Enqueue(() => OnUserLeft?.Invoke(e));
        client.ServerMessage += m => received.Enqueue(() => OnServerMessage?.Invoke(m));
        client.ExceptionThrown += e => received.Enqueue(() => OnExceptionThrown?.Invoke(e));
        try {
            client.Connect(Server, Port, Username, OauthToken);
        } catch (Exception e) {
            client = null;
            OnExceptionThrown?.Invoke(e);
        }
    }

    public void Disconnect() {
        client?.Disconnect();
        client = null;
    }

    public void Message(string message) {
        client?.SendMessage(Channel, message);
    }

    private void Update() {
        while (received.TryDequeue(out Action action)) action();
    }

    private void OnDestroy() {
        Disconnect();
    }
}
