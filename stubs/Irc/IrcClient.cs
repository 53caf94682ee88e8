// Stand-in for the Twitch IRC library: a small IRC client over TCP and the event data it reports.
using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;

namespace Irc {
    public class ChannelMessageEventArgs : EventArgs {
        public string Channel { get; }
        public string From { get; }
        public string Message { get; }

        public ChannelMessageEventArgs(string channel, string from, string message) {
            Channel = channel;
            From = from;
            Message = message;
        }
    }

    public class UserJoinedEventArgs : EventArgs {
        public string Channel { get; }
        public string User { get; }

        public UserJoinedEventArgs(string channel, string user) {
            Channel = channel;
            User = user;
        }
    }

    public class UserLeftEventArgs : EventArgs {
        public string Channel { get; }
        public string User { get; }

        public UserLeftEventArgs(string channel, string user) {
            Channel = channel;
            User = user;
        }
    }

    /// <summary>Reads on a background thread and raises its events there.</summary>
    public class IrcClient {
        private TcpClient tcp;
        private StreamWriter writer;

        public event Action Connected;
        public event Action<ChannelMessageEventArgs> ChannelMessage;
        public event Action<UserJoinedEventArgs> UserJoined;
        public event Action<UserLeftEventArgs> UserLeft;
        public event Action<string> ServerMessage;
        public event Action<Exception> ExceptionThrown;

        public void Connect(string host, int port, string user, string password) {
            tcp = new TcpClient(host, port);
            writer = new StreamWriter(tcp.GetStream()) { NewLine = "\r\n", AutoFlush = true };
            var reader = new StreamReader(tcp.GetStream());
            if (!string.IsNullOrEmpty(password)) Send("PASS " + password);
            Send("NICK " + user);
            Send("USER " + user + " 0 * :" + user);
            new Thread(() => Read(reader)) { IsBackground = true }.Start();
        }

        public void JoinChannel(string channel) { Send("JOIN #" + channel); }

        public void SendMessage(string channel, string message) { Send("PRIVMSG #" + channel + " :" + message); }

        public void Disconnect() {
            tcp?.Close();
            tcp = null;
        }

        private void Send(string line) { writer.WriteLine(line); }

        private void Read(StreamReader reader) {
            try {
                string line;
                while ((line = reader.ReadLine()) != null) {
                    if (line.StartsWith("PING ")) {
                        Send("PONG " + line.Substring(5));
                        continue;
                    }
                    // ":nick!user@host COMMAND #channel :text"
                    string[] parts = line.Split(' ', 4);
                    string nick = parts[0].TrimStart(':').Split('!')[0];
                    string command = parts.Length > 1 ? parts[1] : "";
                    string channel = parts.Length > 2 ? parts[2].TrimStart('#') : "";
                    if (command == "001") Connected?.Invoke();
                    else if (command == "PRIVMSG" && parts.Length > 3) ChannelMessage?.Invoke(new ChannelMessageEventArgs(channel, nick, parts[3].Substring(1)));
                    else if (command == "JOIN") UserJoined?.Invoke(new UserJoinedEventArgs(channel, nick));
                    else if (command == "PART") UserLeft?.Invoke(new UserLeftEventArgs(channel, nick));
                    else ServerMessage?.Invoke(line);
                }
            } catch (Exception e) {
                if (tcp != null) ExceptionThrown?.Invoke(e);
            }
        }
    }
}
