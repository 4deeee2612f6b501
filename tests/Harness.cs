using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using UnityEngine;
using Object = UnityEngine.Object;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the program as the start does: the game server stand-in on its own ports, the scenes of
/// the start, frames in real time and the start's typed commands.
/// </summary>
public abstract class Harness : IDisposable
{
    [ModuleInitializer]
    internal static void Setup()
    {
        Environment.SetEnvironmentVariable("GAME_PORT", "9400");
        Environment.SetEnvironmentVariable("GAME_HTTP", "http://127.0.0.1:8480/");
        Environment.SetEnvironmentVariable("GAME_DATA", Directory.CreateTempSubdirectory("game-tests").FullName);
        GameServer.HandPause = 1500;
        GameServer.Start();
        Scenes.Register();
    }

    protected Harness()
    {
        EngineHost.Reset();
        PlayerPrefs.DeleteAll();
        PlayerPrefs.Save();
        Login.isBusy = false;
        EngineHost.LoadScene("Menu_p");
    }

    public void Dispose()
    {
        if (Cmd("scene") == "GamePlay_p" && Object.FindObjectOfType<Client>()) AppConst.sendData("leaveRoom|" + AppSharedPreferences.getAccessToken());
        EngineHost.Reset();
    }

    /// <summary>The last room snapshot the table drew.</summary>
    protected static RootObject Table =>
        (RootObject)typeof(MyGameManager).GetField("json", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(MyGameManager.instance);

    /// <summary>Runs one typed command and gives its printed answer.</summary>
    protected static string Cmd(string line) => Commands.Run(line);

    /// <summary>Runs frames until the condition holds; fails after the timeout.</summary>
    protected static void Until(Func<bool> condition, double seconds = 8)
    {
        DateTime end = DateTime.Now.AddSeconds(seconds);
        while (!Safe(condition))
        {
            Assert.True(DateTime.Now < end, "timed out");
            EngineHost.Step();
            Thread.Sleep(10);
        }
    }

    protected static void Frames(double seconds)
    {
        DateTime end = DateTime.Now.AddSeconds(seconds);
        while (DateTime.Now < end) { EngineHost.Step(); Thread.Sleep(10); }
    }

    static bool Safe(Func<bool> condition)
    {
        try { return condition(); }
        catch (Exception) { return false; }
    }

    protected static void LogIn(string email, string password)
    {
        Until(() => Cmd("Client.isConnected") == "True");
        Cmd("Login.inputPlayerEmail.text = \"" + email + "\"");
        Cmd("Login.inputPlayerPassword.text = \"" + password + "\"");
        Cmd("Login.loginToDBWrapper()");
        Until(() => Cmd("scene") == "GameType" && Lobby.instance);
    }

    /// <summary>Logs in, picks the game and clicks the room's row, so the table is loaded.</summary>
    protected static void EnterRoom(string email, string password, string game, string room)
    {
        LogIn(email, password);
        Cmd("Lobby.chooseGameType(\"" + game + "\")");
        Until(() => LobbyScrolList.itemList.Count > 0 && Object.FindObjectOfType<lobbyRooms>() != null);
        foreach (Transform row in Object.FindObjectOfType<LobbyScrolList>().contentPanel)
            if (row.GetComponent<lobbyRooms>().item.name == room) row.GetComponent<lobbyRooms>().HandleClick();
        Until(() => Cmd("scene") == "GamePlay_p" && MyGameManager.instance && Cmd("MyGameManager.visitorcontentPanel.childCount") != "0");
    }

    /// <summary>Another player on a plain socket speaking the protocol.</summary>
    protected sealed class Peer : IDisposable
    {
        readonly TcpClient tcp = new TcpClient("127.0.0.1", 9400);
        readonly StreamReader reader;
        readonly StreamWriter writer;
        public string Token;

        public Peer(string email, string password)
        {
            reader = new StreamReader(tcp.GetStream());
            writer = new StreamWriter(tcp.GetStream()) { AutoFlush = true };
            Token = Json("login|{\"email\":\"" + email + "\",\"password\":\"" + password + "\"}", "login").token;
        }

        public void Send(string line) => writer.WriteLine(line);

        /// <summary>Sends a line and reads replies until the named one.</summary>
        public JSON Json(string line, string reply) => JsonUtility.FromJson<JSON>(Ask(line, reply));

        public string Read(string reply)
        {
            tcp.ReceiveTimeout = 8000;
            string line;
            while (!(line = reader.ReadLine()).StartsWith(reply + "|")) { }
            return line.Substring(reply.Length + 1);
        }

        /// <summary>Joins the room and sits at the seat.</summary>
        public Peer Sit(int room, int seat)
        {
            Json("joinRoom|" + Token + "|" + room, "joinRoom");
            RoomPlayerId = JsonUtility.FromJson<RootObject>(Ask("sitInRoom|" + Token + "|" + room + "|" + seat, "sitInRoom")).room_player_id;
            return this;
        }

        public int RoomPlayerId;

        public string Ask(string line, string reply)
        {
            Send(line);
            return Read(reply);
        }

        /// <summary>Puts in what the table's snapshot says this player owes.</summary>
        public void Call()
        {
            int owed = Table.rounds.current_bet_amount - Table.players.Find(x => x.id == RoomPlayerId).bet_amount;
            Send("updateRoomPlayer|" + Token + "|" + (owed > 0 ? "call" : "check") + "|" + RoomPlayerId + "|" + owed);
        }

        public void Dispose()
        {
            Send("leaveRoom|" + Token);
            Read("leaveRoom");
            tcp.Close();
        }
    }
}
