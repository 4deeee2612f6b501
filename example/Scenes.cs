// The scenes of the Unity project, built in code for the engine stand-in: just the objects,
// components and children that the scripts reach by field, name, tag and child index. Art is blank.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Scenes
{
    // Panels that a scene starts with hidden.
    static readonly HashSet<string> hidden = new HashSet<string>
    {
        "errorIn", "errorUp", "rewardPanel", "postrewardPanel", "confirmlogout", "leaveRoom", "settingPanel", "passwordPanel",
        "chooseImagePanel", "chatPanel", "handPanel", "noticePanel", "tournamentPanel", "LBPanel", "shopPanel", "storepanel",
        "topupPanel", "profilePanel", "careerPanel", "chatoverlay", "profitlossPanelTerminator", "notificationIcon", "handDetail2",
        "errorPanel", "CareerPanel", "profitlossPanel", "playerStatsPanel", "HandsPanelDetails", "tPlayerRankPanel", "pot",
        "raisePanel", "preControlsPanel", "postControlsPanel", "RewardsImages", "raisImage", "foldImage", "potwin", "voicehead",
        "sidePot", "bet", "Betchips", "name", "slider", "ComCardPair1", "ComCardPair2", "ComCardPair3", "loadingScreen"
    };

    /// <summary>
    /// Array lengths by field name, used by Wire; an array field not listed gets 5 elements.
    /// </summary>
    static readonly Dictionary<string, int> sizes = new Dictionary<string, int>
    {
        ["RewardsImages"] = 7, ["ParentRImages"] = 7, ["ParentR2Images"] = 7, ["voicehead"] = 6, ["sidePot"] = 3, ["handCards"] = 4,
        ["player1HandCards"] = 4, ["player2HandCards"] = 4, ["player3HandCards"] = 4, ["player4HandCards"] = 4, ["activeSeats"] = 5
    };

    // The row each list pool hands out, by "Owner.field".
    static readonly Dictionary<string, Type> rows = new Dictionary<string, Type>
    {
        ["Lobby.buttonObjectPool"] = typeof(LeaderBoard), ["Lobby.noticeObjectPool"] = typeof(noticeItem),
        ["Lobby.tournamentObjectPool"] = typeof(tournamentItem), ["LobbyScrolList.buttonObjectPool"] = typeof(lobbyRooms),
        ["LeaderBoradScrollList.buttonObjectPool"] = typeof(LeaderBoard), ["MyGameManager.buttonObjectPool"] = typeof(chatMessges),
        ["MyGameManager.visitorsObjectPool"] = typeof(visitorListItem), ["MyGameManager.ProfitLossPool"] = typeof(profitlossListItem),
        ["MyGameManager.tPlayerObjectPool"] = typeof(TPlayerRank)
    };

    public static void Register()
    {
        // Several names share a builder: GameType and gamemode build one scene, Lobby_p and Lobby
        // another.
        EngineHost.RegisterScene("Menu_p", BuildMenu);
        EngineHost.RegisterScene("GameType", BuildGameType);
        EngineHost.RegisterScene("gamemode", BuildGameType);
        EngineHost.RegisterScene("Lobby_p", BuildLobby);
        EngineHost.RegisterScene("Lobby", BuildLobby);
        EngineHost.RegisterScene("GamePlay_p", BuildGamePlay);
    }

    /// <summary>A UI object that any script may read as text, image, animator, outline or canvas group.</summary>
    public static GameObject Node(string name, Transform parent, int children = 3, int depth = 2)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent);
        go.AddComponent<Image>().sprite = Resources.Load<Sprite>("Textures/PlayingCards/Back");
        go.AddComponent<Text>();
        go.AddComponent<Animator>();
        go.AddComponent<Outline>().enabled = false;
        go.AddComponent<CanvasGroup>();
        // Trailing digits 0 to 6 are stripped before the hidden check, so sidePot2 and name3 start
        // hidden while ComCard0 stays active.
        go.SetActive(!hidden.Contains(name.TrimEnd('0', '1', '2', '3', '4', '5', '6')));
        // Children are named Text, Text (1), Text (2) and so on; each gets one child of its own
        // while depth allows, so the defaults give three children with one grandchild each.
        if (depth > 0)
            for (int i = 0; i < children; i++) Node(i == 0 ? "Text" : "Text (" + i + ")", go.transform, depth > 1 ? 1 : 0, depth - 1);
        return go;
    }

    static object Make(Type type, string name, Component owner, string field)
    {
        if (type == typeof(SimpleObjectPool))
        {
            // A pool is a childless node on its owner whose prefab is a separate row object; the
            // row type comes from rows by owner class and field, and a missing key throws.
            var pool = Node(name, owner.transform, 0).AddComponent<SimpleObjectPool>();
            Type rowType = rows[owner.GetType().Name + "." + field];
            GameObject row = Node(rowType.Name, null, 0);
            row.AddComponent<AudioSource>();
            // The row's own fields are wired before it becomes the prefab.
            Wire(row.AddComponent(rowType));
            pool.prefab = EngineHost.Prefab(row);
            return pool;
        }
        // One second of mono: 22050 samples at 22050 Hz.
        if (type == typeof(AudioClip)) return AudioClip.Create(name, 22050, 1, 22050, false);
        // Nodes whose name contains content get no children, so list contents start empty; all
        // others get three.
        GameObject go = Node(name, owner.transform, name.ToLower().Contains("content") ? 0 : 3);
        if (type == typeof(GameObject)) return go;
        if (type == typeof(Transform)) return go.transform;
        // Node already added Image, Text, Animator, Outline and CanvasGroup, so those are reused
        // and any other component is added.
        return go.GetComponent(type) ?? go.AddComponent(type);
    }

    /// <summary>
    /// Sprites and textures are left as found rather than built.
    /// </summary>
    static bool Buildable(Type t) => typeof(UnityEngine.Object).IsAssignableFrom(t) && t != typeof(Sprite) && t != typeof(Texture2D);

    /// <summary>Fills every public object field the scene left empty with a fresh child of the owner.</summary>
    public static T Wire<T>(T owner) where T : Component
    {
        // Only public instance fields are filled; ints, strings and arrays of non-Unity types are
        // left alone.
        foreach (FieldInfo f in owner.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            // A field already holding a live object is kept, which is why builders set some fields
            // before calling Wire.
            if (f.GetValue(owner) is UnityEngine.Object o && o) continue;
            // Arrays are filled only when the field is null; elements are named field plus index,
            // e.g. sidePot0 to sidePot2 for the three sidePot slots.
            if (f.FieldType.IsArray && Buildable(f.FieldType.GetElementType()) && f.GetValue(owner) == null)
            {
                Array arr = Array.CreateInstance(f.FieldType.GetElementType(), sizes.TryGetValue(f.Name, out int n) ? n : 5);
                for (int i = 0; i < arr.Length; i++) arr.SetValue(Make(f.FieldType.GetElementType(), f.Name + i, owner, f.Name), i);
                f.SetValue(owner, arr);
            }
            else if (Buildable(f.FieldType)) f.SetValue(owner, Make(f.FieldType, f.Name, owner, f.Name));
        }
        return owner;
    }

    static Lobby Hud()
    {
        // Lobby and LoadingScreen share one HUD object; LBPanel and handDetail2 are set before
        // Wire so they survive it.
        GameObject hud = Node("HUD", null, 0);
        hud.AddComponent<LoadingScreen>();
        var lobby = hud.AddComponent<Lobby>();
        lobby.LBPanel = Node("LBPanel", hud.transform).transform;
        Wire(lobby.LBPanel.gameObject.AddComponent<LeaderBoradScrollList>());
        // One child with depth 3 gives a chain of three nested Text nodes.
        lobby.handDetail2 = Node("handDetail2", hud.transform, 1, 3);
        Wire(hud.GetComponent<LoadingScreen>());
        return Wire(lobby);
    }

    static void BuildMenu()
    {
        // The Client object becomes the prefab MainMenu is given; MainMenu, Login and
        // LoadingScreen each sit on their own object.
        var menu = new GameObject("MainMenu").AddComponent<MainMenu>();
        GameObject client = new GameObject("Client");
        client.AddComponent<Client>();
        menu.clientPrefab = EngineHost.Prefab(client);
        Wire(menu);
        Wire(new GameObject("Login").AddComponent<Login>());
        Wire(new GameObject("HUD").AddComponent<LoadingScreen>());
    }

    static void BuildGameType()
    {
        Hud();
        // The mail panel and its two subject children are reached by name, so they are made but
        // assigned to no field.
        GameObject mail = Node("emailMessagePanel", null, 0);
        Node("subject", mail.transform, 0);
        Node("subject (1)", mail.transform, 0);
    }

    static void BuildLobby()
    {
        Hud();
        var list = new GameObject("LobbyScrolList").AddComponent<LobbyScrolList>();
        list.contentPanel = Node("lobbyContent", list.transform, 0).transform;
        // Set and tagged before Wire, so Wire keeps it and a lookup by the lobbyContent tag finds
        // it.
        list.contentPanel.gameObject.tag = "lobbyContent";
        Wire(list);
    }

    static void BuildGamePlay()
    {
        GameObject camera = new GameObject("Main Camera");
        camera.AddComponent<AudioSource>();
        var game = camera.AddComponent<MyGameManager>();
        Lobby hud = Hud();
        // The table hangs under the camera, so every seat, card and button node below is its
        // child.
        Transform table = camera.transform;
        Transform cards = Node("Cards", table, 0).transform;
        game.cardsDeck = cards.gameObject;
        // Four name forms for each index 0 to 4 give twenty card nodes under Cards.
        for (int i = 0; i < 5; i++)
            foreach (string prefix in new[] { "card", "cards", "cardss", "cardsss" }) Node(prefix + i, cards, 0);
        game.ComCard = Enumerable.Range(0, 5).Select(i => Node("ComCard" + i, cards, 0)).ToArray();
        // Seven children per seat make GetChild(5) below the sixth one, Text (5), which receives
        // three info nodes.
        game.name = Enumerable.Range(0, 5).Select(i => Node("name" + i, table, 7)).ToArray();
        foreach (GameObject seat in game.name)
            for (int k = 0; k < 3; k++) Node("info" + k, seat.transform.GetChild(5), 0);
        game.sitBtns = Enumerable.Range(0, 5).Select(i => Node("sitBtn" + i, table)).ToArray();
        game.chathead = Enumerable.Range(0, 5).Select(i => Node("chathead" + i, table)).ToArray();
        foreach (GameObject head in game.chathead) Node("chathead", head.transform);
        game.standupBtn = Node("btnStandUp", table).AddComponent<Button>();
        game.chatScroll = Node("chatScroll", table, 0);
        game.chatScroll.AddComponent<ScrollRect>();
        Node("winnerText", table, 0);
        Node("tournamentStacks", table, 0);
        // Every array set by hand above is kept by Wire; the manager's remaining fields are
        // generated.
        Wire(game);
        // Player sits on its own node, with buttonPanel set before its Wire.
        var player = Node("player", null, 0).AddComponent<Player>();
        player.buttonPanel = Node("buttonPanel", player.transform);
        Node("MyBetAmountText", player.transform, 0);
        Wire(player);
    }
}
