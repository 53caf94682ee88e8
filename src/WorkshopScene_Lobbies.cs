/*
 * Delegate signatures for chat events. Each one takes an Irc event-args type, a string, an
 * Exception, or nothing.
 */
using Steamworks;
using System.Collections.Concurrent;
using System;

public delegate void ChannelMessage(Irc.ChannelMessageEventArgs channelMessageArgs);
public delegate void Connected();
public delegate void ExceptionThrown(Exception exeption);
public delegate void ServerMessage(string message);
public delegate void UserJoined(Irc.UserJoinedEventArgs userJoinedArgs);
public delegate void UserLeft(Irc.UserLeftEventArgs userLeftArgs);
