/*
 * Keeps one TCP connection to the game server that survives scene loads. A background thread reads
 * lines into a queue; Update drains it on the main thread and routes each line by its first pipe
 * field, most to a handler coroutine on the current scene's script instance. send writes one line
 * at a time and does nothing until connectToServer has succeeded.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;

/// <summary>
/// Socket connection to the game server: one pipe-separated line a message. Replies are read on a
/// background thread and handed, in Update, to the handler coroutine of the script that asked.
/// </summary>
public class Client : MonoBehaviour
{
    public int id;
    public bool isHost;
    public bool isConnected;
    public List<Client> players = new List<Client>();

    private TcpClient socket;
    private StreamWriter writer;
    private readonly ConcurrentQueue<string> incoming = new ConcurrentQueue<string>();
    /// <summary>
    /// Set by the reader thread and read in Update, hence volatile.
    /// </summary>
    private volatile bool closed;

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    public void connectToServer(string host, int port)
    {
        try
        {
            // The TcpClient constructor connects before returning, so this call blocks the frame
            // until the server answers or fails.
            socket = new TcpClient(host, port);
            // AutoFlush sends each line as soon as it is written.
            writer = new StreamWriter(socket.GetStream()) { AutoFlush = true };
            StreamReader reader = new StreamReader(socket.GetStream());
            new Thread(() =>
            {
                try
                {
                    string line;
                    while ((line = reader.ReadLine()) != null) incoming.Enqueue(line);
                }
                catch (Exception) { }
                // End of stream and read errors both end the thread and mark the connection
                // closed.
                closed = true;
            }) { IsBackground = true }.Start();
            isConnected = true;
        }
        catch (Exception e)
        {
            // On failure isConnected stays false, so later sends are dropped.
            Debug.Log("Socket error : " + e.Message);
        }
    }

    public void send(string data)
    {
        if (!isConnected) return;
        try { writer.WriteLine(data); }
        catch (Exception e) { Debug.Log("Socket error : " + e.Message); isConnected = false; }
    }

    void Update()
    {
        string line;
        while (incoming.TryDequeue(out line)) onIncomingData(line);
        // isConnected is cleared only after the last queued lines are handled, so replies that
        // arrived before the close still run.
        if (closed && incoming.IsEmpty) isConnected = false;
    }

    private void onIncomingData(string data)
    {
        string[] parts = data.Split('|');
        // The body is everything after the first pipe, or empty when there is none: getPort|9001
        // gives 9001, and a bare login gives an empty body.
        string body = data.Substring(Math.Min(parts[0].Length + 1, data.Length));
        switch (parts[0])
        {
            case "login": run(Login.instance, r => Login.instance.loginResponse(r), body); break;
            case "userDetails": run(Lobby.instance, r => Lobby.instance.userDetailResponse(r), body); break;
            case "getDailyRewards": run(Lobby.instance, r => Lobby.instance.isRewardResponse(r), body); break;
            case "dailyRewards": run(Lobby.instance, r => Lobby.instance.reward(r), body); break;
            case "leaderboard": run(Lobby.instance, r => Lobby.instance.leaderBoardList(r), body); break;
            case "getNotices": run(Lobby.instance, r => Lobby.instance.emailResponse(r), body); break;
            case "getTournaments": run(Lobby.instance, r => Lobby.instance.getTournament(r), body); break;
            case "changePassword": run(Lobby.instance, r => Lobby.instance.changePass(r), body); break;
            case "topUp": run(Lobby.instance, r => Lobby.instance.topUp(r), body); break;
            case "getRooms": run(LobbyScrolList.instance, r => LobbyScrolList.instance.roomResponse(r), body); break;
            // Handled here, not by a scene script: the port is stored in GameState and MainMenu's
            // connect coroutine runs on this object.
            case "getPort":
                GameState.roomPort = int.Parse(body);
                StartCoroutine(MainMenu.instance.connectToServer(GameState.roomPort));
                break;
            case "joinRoom": run(MyGameManager.instance, r => MyGameManager.instance.joinRoomResponse(r), body); break;
            case "getRoomInfo": run(MyGameManager.instance, r => MyGameManager.instance.getRoomDetails(r), body); break;
            case "sitInRoom": run(MyGameManager.instance, r => MyGameManager.instance.sitToPlayResponse(r), body); break;
            case "standUp": run(MyGameManager.instance, r => MyGameManager.instance.standupPlayer(r), body); break;
            case "leaveRoom": run(MyGameManager.instance, r => MyGameManager.instance.removePlayerResponse(r), body); break;
            case "sendMessage": run(MyGameManager.instance, r => MyGameManager.instance.sendMessageResponse(r), body); break;
            case "updateRoomPlayer": run(Player.instance, r => Player.instance.updateActivePlayer(r), body); break;
            case "audio":
                // Needs at least four fields; audio|a|b|c calls audioResponse(b, c, a).
                if (parts.Length > 3) run(MyGameManager.instance, r => MyGameManager.instance.audioResponse(parts[2], parts[3], parts[1]), body);
                break;
            default: Debug.Log("Unknown message " + data); break;
        }
    }

    /// <summary>
    /// Starts the handler on its script's live instance; a reply for a scene that is gone is dropped.
    /// </summary>
    private static void run(MonoBehaviour target, Func<string, IEnumerator> handler, string body)
    {
        // Unity's bool test makes a destroyed or never-created instance count as missing.
        if (target) target.StartCoroutine(handler(body));
        else Debug.Log("No handler for " + body);
    }

    void OnDestroy()
    {
        isConnected = false;
        // Closing the socket ends the reader thread's blocked read.
        if (socket != null) socket.Close();
    }
}
