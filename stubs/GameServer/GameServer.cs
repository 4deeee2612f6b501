// Stand-in for the poker game server: one TCP line protocol on GAME_PORT and GAME_PORT + room id,
// HTTP on GAME_HTTP, all state in memory, seeded from seed.json. It deals and runs the betting but
// ranks no hands: a pot is split among the players still in at showdown.
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

internal class User
{
    public int id, chips, level, games_played, wins, biggest_pot, highest_chips, day = 1;
    public string email, password, name, country = "", profile_pic = "", created_at = "";
    public bool rewarded;
    public HashSet<int> read = new HashSet<int>();
}

internal class RoomInfo
{
    public int id, min_blind, max_blind, min_buying, max_buying, seat_limit = 5;
    public string name, game_type, country_code = "", start_time = "", end_time = "";
}

internal class Notice
{
    public int id;
    public string title, message, created_at;
}

internal class Seed
{
    public List<User> users = new();
    public List<RoomInfo> rooms = new(), tournaments = new();
    public List<Notice> notices = new();
}

internal class Seat
{
    public int id, seat, bet, money, buyIn;
    public User user;
    public string state = "";
    public List<string> hand = new();
    public bool acted;
    public bool InHand => hand.Count > 0 && state != "fold";
    public bool CanAct => InHand && money > 0;
}

internal class Room
{
    public RoomInfo info;
    public List<Seat> players = new();
    public List<Seat> visitors = new();
    public int roundId, pot, currentBet, active, firstSeat = -1;
    public string roundType = "";
    public List<string> board = new(), deck = new(), winningCards = new();
    public List<int> winners = new();
    public JsonArray sidePotWinners = new(), roundKicker = new();
}

internal class Conn
{
    public StreamWriter writer;
    public User user;
    public Room room;
    public void Send(string line) { try { writer.WriteLine(line); } catch (Exception) { } }
}

public static class GameServer
{
    static readonly object gate = new object();
    static readonly Random random = new Random();
    static Seed seed;
    static readonly Dictionary<string, User> tokens = new();
    static readonly Dictionary<int, Room> rooms = new();
    static readonly List<Conn> conns = new();
    static HttpListener httpListener;
    static int nextRoomPlayerId, nextRound;
    static string host, http, uploads;
    static int port;
    public static int HandPause = 5000;

    public static void Main()
    {
        Start();
        Console.WriteLine("Game server on " + host + ":" + port + " and " + http + " (Ctrl+C ends it)");
        Thread.Sleep(Timeout.Infinite);
    }

    static string Setting(string name, string fallback) =>
        string.IsNullOrEmpty(Environment.GetEnvironmentVariable(name)) ? fallback : Environment.GetEnvironmentVariable(name);

    public static void Start()
    {
        host = Setting("GAME_HOST", "127.0.0.1");
        port = int.Parse(Setting("GAME_PORT", "9000"));
        http = Setting("GAME_HTTP", "http://127.0.0.1:8080/");
        uploads = Directory.CreateTempSubdirectory("gameserver-uploads").FullName;
        seed = JsonSerializer.Deserialize<Seed>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seed.json")), new JsonSerializerOptions { IncludeFields = true });
        foreach (RoomInfo r in seed.rooms) rooms[r.id] = new Room { info = r };
        Listen(port);
        foreach (int id in rooms.Keys) Listen(port + id);
        httpListener = new HttpListener();
        httpListener.Prefixes.Add(http);
        httpListener.Start();
        new Thread(ServeHttp) { IsBackground = true }.Start();
    }

    static void Listen(int p)
    {
        var listener = new TcpListener(IPAddress.Parse(host), p);
        listener.Start();
        new Thread(() =>
        {
            try
            {
                while (true)
                {
                    TcpClient tcp = listener.AcceptTcpClient();
                    new Thread(() => Serve(tcp)) { IsBackground = true }.Start();
                }
            }
            catch (SocketException) { }
        }) { IsBackground = true }.Start();
    }

    static void Serve(TcpClient tcp)
    {
        var conn = new Conn { writer = new StreamWriter(tcp.GetStream()) { AutoFlush = true } };
        lock (gate) conns.Add(conn);
        try
        {
            var reader = new StreamReader(tcp.GetStream());
            string line;
            while ((line = reader.ReadLine()) != null)
                lock (gate)
                {
                    try { Handle(conn, line); }
                    catch (Exception e) { Console.WriteLine("Bad message '" + line + "': " + e.Message); }
                }
        }
        catch (IOException) { }
        lock (gate) conns.Remove(conn);
    }

    static JsonObject Reply(int code, string message = null)
    {
        var o = new JsonObject { ["responseCode"] = code };
        if (message != null) o["responseMessage"] = message;
        return o;
    }

    static JsonObject UserJson(User u) => new JsonObject
    {
        ["id"] = u.id, ["name"] = u.name, ["email"] = u.email, ["level"] = u.level, ["country"] = u.country,
        ["profile_pic"] = u.profile_pic, ["chips"] = u.chips, ["biggest_pot"] = u.biggest_pot, ["biggestPot"] = u.biggest_pot,
        ["highest_chips"] = u.highest_chips, ["games_played"] = u.games_played, ["wins"] = u.wins,
        ["created_at"] = u.created_at, ["updated_at"] = u.created_at
    };

    static JsonObject RoomJson(RoomInfo r, int players) => new JsonObject
    {
        ["id"] = r.id, ["name"] = r.name, ["game_type"] = r.game_type, ["min_blind"] = r.min_blind, ["max_blind"] = r.max_blind,
        ["min_buying"] = r.min_buying, ["max_buying"] = r.max_buying, ["seat_limit"] = r.seat_limit, ["numberOfPlayers"] = players,
        ["country_code"] = r.country_code, ["start_time"] = r.start_time, ["end_time"] = r.end_time
    };

    static JsonObject LeaderBoard()
    {
        var list = new JsonArray();
        int position = 1;
        foreach (User u in seed.users.OrderByDescending(u => u.wins))
            list.Add(new JsonObject
            {
                ["name"] = u.name, ["level"] = u.level, ["profile_pic"] = u.profile_pic, ["games_played"] = u.games_played,
                ["wins"] = u.wins, ["win_percentage"] = u.games_played == 0 ? 0 : 100f * u.wins / u.games_played, ["position"] = position++
            });
        JsonObject o = Reply(200);
        o["leaderBoard"] = list;
        return o;
    }

    static void Handle(Conn conn, string line)
    {
        string[] p = line.Split('|');
        string cmd = p[0];
        if (cmd == "login")
        {
            JsonNode body = JsonNode.Parse(line.Substring(6));
            User u = seed.users.FirstOrDefault(x => x.email == (string)body["email"] && x.password == (string)body["password"]);
            if (u == null) { conn.Send("login|" + Reply(400, "Invalid credentials").ToJsonString()); return; }
            string token = Guid.NewGuid().ToString("N");
            tokens[token] = u;
            JsonObject ok = Reply(200);
            ok["token"] = token;
            ok["token_type"] = "Bearer";
            ok["user"] = UserJson(u);
            conn.Send("login|" + ok.ToJsonString());
            return;
        }
        if (cmd == "connected") return;
        if (cmd == "audio")
        {
            if (conn.room != null) foreach (Conn c in conns.Where(c => c.room == conn.room)) c.Send(line);
            return;
        }
        if (p.Length < 2 || !tokens.TryGetValue(p[1], out User user))
        {
            conn.Send(cmd + "|" + Reply(400, "Unauthenticated").ToJsonString());
            return;
        }
        conn.user = user;
        JsonObject reply = Reply(200);
        Room room = conn.room;
        switch (cmd)
        {
            case "userDetails":
                reply["user"] = UserJson(user);
                break;
            case "getDailyRewards":
                reply["days"] = user.day;
                reply["responseMessage"] = user.rewarded ? 0 : user.day;
                break;
            case "dailyRewards":
                if (user.rewarded) { reply = Reply(400, "Already collected"); break; }
                user.chips += int.Parse(p[2]);
                user.rewarded = true;
                break;
            case "leaderboard":
                reply = LeaderBoard();
                break;
            case "getNotices":
                reply["notices"] = new JsonArray(seed.notices.Select(n => (JsonNode)new JsonObject
                {
                    ["id"] = n.id, ["title"] = n.title, ["message"] = n.message, ["created_at"] = n.created_at,
                    ["is_read"] = user.read.Contains(n.id) ? 1 : 0
                }).ToArray());
                break;
            case "getTournaments":
                reply["rooms"] = new JsonArray(seed.tournaments.Where(t => t.game_type == p[2]).Select(t => (JsonNode)RoomJson(t, 0)).ToArray());
                break;
            case "changePassword":
                if (user.password != p[2]) { reply = Reply(400, "Old password isn't correct"); break; }
                user.password = p[3];
                reply["responseMessage"] = "Password changed";
                break;
            case "getRooms":
                reply["rooms"] = new JsonArray(rooms.Values.Where(r => r.info.game_type == p[3]).Select(r => (JsonNode)RoomJson(r.info, r.players.Count)).ToArray());
                break;
            case "getPort":
                conn.Send("getPort|" + (port + int.Parse(p[2])));
                return;
            case "joinRoom":
                room = conn.room = rooms[int.Parse(p[2])];
                Seat own = room.players.FirstOrDefault(s => s.user == user);
                if (own == null && !room.visitors.Any(v => v.user == user)) room.visitors.Add(new Seat { id = ++nextRoomPlayerId, seat = -1, user = user });
                reply["room_player_id"] = own?.id ?? 0;
                reply["seat_number"] = own?.seat ?? -1;
                break;
            case "getRoomInfo":
                conn.Send("getRoomInfo|" + Snapshot(rooms[int.Parse(p[2])], user).ToJsonString());
                return;
            case "sitInRoom":
                room = conn.room = rooms[int.Parse(p[2])];
                int seatNo = int.Parse(p[3]);
                if (room.players.Any(s => s.seat == seatNo || s.user == user) || seatNo < 0 || seatNo >= room.info.seat_limit) { reply = Reply(400, "Seat taken"); break; }
                if (user.chips < room.info.min_buying) { reply = Reply(400, "Not enough chips"); break; }
                user.chips -= room.info.min_buying;
                var seat = new Seat { id = ++nextRoomPlayerId, seat = seatNo, user = user, money = room.info.min_buying, buyIn = room.info.min_buying, state = room.roundId == 0 ? "" : "idle" };
                room.visitors.RemoveAll(v => v.user == user);
                room.players.Add(seat);
                reply["room_player_id"] = seat.id;
                reply["seat_number"] = seatNo;
                if (room.roundId == 0) StartHand(room);
                break;
            case "standUp":
            case "leaveRoom":
                if (room == null) { reply = Reply(400, "Not in a room"); break; }
                Seat mine = room.players.FirstOrDefault(s => s.user == user);
                if (mine != null)
                {
                    user.chips += mine.money;
                    room.players.Remove(mine);
                    if (cmd == "standUp") room.visitors.Add(new Seat { id = ++nextRoomPlayerId, seat = -1, user = user });
                    AfterLeave(room, mine);
                }
                if (cmd == "leaveRoom") { room.visitors.RemoveAll(v => v.user == user); conn.room = null; }
                break;
            case "topUp":
                Seat topped = room?.players.FirstOrDefault(s => s.user == user);
                if (topped == null) { reply = Reply(400, "Not seated"); break; }
                int amount = Math.Min(int.Parse(p[2]), user.chips);
                user.chips -= amount;
                topped.money += amount;
                topped.buyIn += amount;
                reply["player_money"] = topped.money;
                reply["chips"] = user.chips.ToString();
                break;
            case "sendMessage":
                Room chatRoom = rooms[int.Parse(p[2])];
                JsonObject msg = Reply(200);
                msg["message"] = string.Join("|", p.Skip(3).Take(p.Length - 4));
                msg["messageType"] = p[p.Length - 1];
                msg["seat_id"] = chatRoom.players.FirstOrDefault(s => s.user == user)?.seat ?? -1;
                msg["user_name"] = user.name;
                msg["id"] = user.id;
                foreach (Conn c in conns.Where(c => c.room == chatRoom)) c.Send("sendMessage|" + msg.ToJsonString());
                return;
            case "updateRoomPlayer":
                Seat actor = room?.players.FirstOrDefault(s => s.id == int.Parse(p[3]) && s.user == user);
                if (actor == null || room.active != actor.id || room.roundType == "isShowdown") { reply = Reply(400, "Not your turn"); break; }
                Act(room, actor, p[2], int.Parse(p[4]));
                break;
            default:
                reply = Reply(400, "Unknown command");
                break;
        }
        conn.Send(cmd + "|" + reply.ToJsonString());
        if (room != null && cmd != "userDetails" && !cmd.StartsWith("get")) Broadcast(room);
    }

    static void Broadcast(Room room)
    {
        foreach (Conn c in conns.Where(c => c.room == room && c.user != null))
            c.Send("getRoomInfo|" + Snapshot(room, c.user).ToJsonString());
    }

    static JsonArray Strings(IEnumerable<string> items) => new JsonArray(items.Select(s => (JsonNode)JsonValue.Create(s)).ToArray());

    static JsonObject SeatJson(Room room, Seat s, bool visible) => new JsonObject
    {
        ["id"] = s.id, ["room_id"] = room.info.id, ["user_id"] = s.user.id, ["player_type"] = s.seat >= 0,
        ["hand"] = s.seat >= 0 ? Strings(s.hand.Select(c => visible ? c : "")) : JsonValue.Create(""),
        ["seat_number"] = s.seat, ["player_state"] = s.state, ["bet_amount"] = s.bet, ["player_money"] = s.money,
        ["buy_in"] = s.buyIn, ["winnings"] = s.money - s.buyIn, ["user"] = UserJson(s.user)
    };

    /// <summary>The room as one player sees it: the others' cards stay hidden until showdown.</summary>
    static JsonObject Snapshot(Room room, User viewer)
    {
        JsonObject o = RoomJson(room.info, room.players.Count);
        o["responseCode"] = 200;
        o["room_type"] = 1;
        o["status"] = true;
        bool showdown = room.roundType == "isShowdown";
        o["players"] = new JsonArray(room.players.OrderBy(s => s.seat).Select(s => (JsonNode)SeatJson(room, s, showdown || s.user == viewer)).ToArray());
        o["visitors"] = new JsonArray(room.visitors.Select(s => (JsonNode)SeatJson(room, s, false)).ToArray());
        o["rounds"] = new JsonObject
        {
            ["id"] = room.roundId, ["round_type"] = room.roundType, ["game_state"] = room.roundType, ["pot_amount"] = room.pot,
            ["current_bet_amount"] = room.currentBet, ["active_room_player_id"] = room.active, ["common_cards"] = Strings(room.board),
            ["sidePot"] = new JsonArray(), ["winner_id"] = new JsonArray(room.winners.Select(w => (JsonNode)w).ToArray())
        };
        o["Kicker"] = new JsonObject { ["winningCards"] = Strings(room.winningCards) };
        o["roundKicker"] = room.roundKicker.DeepClone();
        o["sidePotWinners"] = room.sidePotWinners.DeepClone();
        return o;
    }

    static Seat NextToAct(Room room, int afterSeat, Func<Seat, bool> wanted)
    {
        List<Seat> order = room.players.OrderBy(s => s.seat).ToList();
        return order.FirstOrDefault(s => s.seat > afterSeat && wanted(s)) ?? order.FirstOrDefault(wanted);
    }

    static void StartHand(Room room)
    {
        List<Seat> ready = room.players.Where(s => s.money > 0).ToList();
        foreach (Seat s in room.players) { s.hand.Clear(); s.bet = 0; s.acted = false; s.state = s.money > 0 ? "" : "idle"; }
        room.pot = room.currentBet = room.active = 0;
        room.board.Clear(); room.winners.Clear(); room.winningCards.Clear(); room.sidePotWinners.Clear(); room.roundKicker.Clear();
        if (ready.Count < 2) { room.roundId = 0; room.roundType = ""; return; }
        room.roundId = ++nextRound;
        room.roundType = "isPreFlop";
        room.deck = (from rank in new[] { "2", "3", "4", "5", "6", "7", "8", "9", "10", "J", "Q", "K", "A" }
                     from suit in new[] { "C", "D", "H", "S" } select rank + suit).OrderBy(_ => random.Next()).ToList();
        int cards = room.info.game_type == "plo" ? 4 : 2;
        foreach (Seat s in ready) s.hand.AddRange(Deal(room, cards));
        Seat small = NextToAct(room, room.firstSeat, s => s.CanAct);
        room.firstSeat = small.seat;
        Seat big = NextToAct(room, small.seat, s => s.CanAct);
        Move(room, small, room.info.min_blind);
        Move(room, big, room.info.max_blind);
        Advance(room, big.seat);
    }

    /// <summary>Moves chips from a stack to its bet and the pot; the highest bet is the one to match.</summary>
    static void Move(Room room, Seat seat, int amount)
    {
        int moved = Math.Clamp(amount, 0, seat.money);
        seat.money -= moved;
        seat.bet += moved;
        room.pot += moved;
        if (seat.bet > room.currentBet)
        {
            room.currentBet = seat.bet;
            foreach (Seat s in room.players) s.acted = false;
        }
    }

    static List<string> Deal(Room room, int n)
    {
        List<string> cards = room.deck.Take(n).ToList();
        room.deck.RemoveRange(0, n);
        return cards;
    }

    static void Act(Room room, Seat seat, string action, int amount)
    {
        if (action == "fold") seat.state = "fold";
        else if (action == "check") seat.state = "check";
        else
        {
            Move(room, seat, action == "allin" ? seat.money : amount);
            seat.state = action;
        }
        seat.acted = true;
        Advance(room, seat.seat);
    }

    static void AfterLeave(Room room, Seat gone)
    {
        if (room.roundId == 0 || room.roundType == "isShowdown") { if (room.roundId == 0) StartHand(room); return; }
        if (room.active == gone.id) Advance(room, gone.seat);
        else if (room.players.Count(s => s.InHand) < 2) Showdown(room);
    }

    /// <summary>Passes the turn, or closes the street once all still in have acted and matched.</summary>
    static void Advance(Room room, int fromSeat)
    {
        if (room.players.Count(s => s.InHand) < 2) { Showdown(room); return; }
        Seat next = NextToAct(room, fromSeat, s => s.CanAct && (!s.acted || s.bet < room.currentBet));
        if (next != null) { room.active = next.id; return; }
        while (room.roundType != "isShowdown")
        {
            if (room.roundType == "isRiver") { Showdown(room); return; }
            room.roundType = room.roundType == "isPreFlop" ? "isFlop" : room.roundType == "isFlop" ? "isTurn" : "isRiver";
            room.board.AddRange(Deal(room, room.board.Count == 0 ? 3 : 1));
            room.currentBet = 0;
            foreach (Seat s in room.players) { s.bet = 0; s.acted = false; if (s.InHand && s.money > 0) s.state = ""; }
            if (room.players.Count(s => s.CanAct) >= 2)
            {
                room.active = NextToAct(room, room.firstSeat - 1, s => s.CanAct).id;
                return;
            }
        }
    }

    static void Showdown(Room room)
    {
        room.board.AddRange(Deal(room, 5 - room.board.Count));
        room.roundType = "isShowdown";
        room.active = 0;
        List<Seat> winners = room.players.Where(s => s.InHand).ToList();
        foreach (Seat s in room.players.Where(s => s.hand.Count > 0)) s.user.games_played++;
        for (int i = 0; i < winners.Count; i++)
        {
            Seat w = winners[i];
            int share = room.pot / winners.Count + (i == 0 ? room.pot % winners.Count : 0);
            w.money += share;
            w.user.wins++;
            w.user.biggest_pot = Math.Max(w.user.biggest_pot, room.pot);
            room.winners.Add(w.id);
            room.sidePotWinners.Add(new JsonObject { ["id"] = w.id, ["pot_amount"] = share });
            room.roundKicker.Add(new JsonObject { ["id"] = w.id, ["roundWinningHand"] = Strings(w.hand), ["details"] = "Winner" });
        }
        if (winners.Count > 0) room.winningCards.AddRange(winners[0].hand);
        int round = room.roundId;
        Task.Delay(HandPause).ContinueWith(_ =>
        {
            lock (gate)
            {
                if (room.roundId != round) return;
                StartHand(room);
                Broadcast(room);
            }
        });
    }

    static void ServeHttp()
    {
        while (httpListener.IsListening)
        {
            HttpListenerContext ctx;
            try { ctx = httpListener.GetContext(); }
            catch (Exception) { return; }
            try
            {
                string path = ctx.Request.Url.AbsolutePath.Replace("//", "/");
                string body = new StreamReader(ctx.Request.InputStream).ReadToEnd();
                byte[] answer;
                lock (gate) answer = HandleHttp(ctx, path, body);
                if (answer == null) ctx.Response.StatusCode = 404;
                else ctx.Response.OutputStream.Write(answer);
            }
            catch (Exception e) { ctx.Response.StatusCode = 400; Console.WriteLine("HTTP: " + e.Message); }
            ctx.Response.Close();
        }
    }

    static User Bearer(string header) =>
        header != null && tokens.TryGetValue(header.Replace("Bearer ", "").Trim(), out User u) ? u : null;

    static byte[] HandleHttp(HttpListenerContext ctx, string path, string body)
    {
        if (path.StartsWith("/uploads/"))
        {
            string file = Path.Combine(uploads, Path.GetFileName(path));
            return File.Exists(file) ? File.ReadAllBytes(file) : null;
        }
        JsonNode json = body.Length > 0 ? JsonNode.Parse(body) : null;
        User user = Bearer(ctx.Request.Headers["Authorization"]) ?? Bearer((string)json?["token"]);
        JsonObject reply = Reply(200);
        if (user == null) reply = Reply(400, "Unauthenticated");
        else if (path == "/leaderboard") reply = LeaderBoard();
        else if (path == "/updateNotices") user.read.Add(int.Parse((string)json["notice_id"]));
        else if (path == "/updateChips") reply["chips"] = user.chips.ToString();
        else if (path == "/uploadAudio")
        {
            string name = Guid.NewGuid().ToString("N") + ".mp3";
            string data = (string)json["audio"];
            File.WriteAllBytes(Path.Combine(uploads, name), Convert.FromBase64String(data.Substring(data.IndexOf(',') + 1)));
            reply["audioUrl"] = http + "uploads/" + name;
        }
        else return null;
        if (reply["responseCode"].GetValue<int>() == 400) ctx.Response.StatusCode = 400;
        return Encoding.UTF8.GetBytes(reply.ToJsonString());
    }
}
