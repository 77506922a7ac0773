using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class GameConfigData
{
    public string itunesFlag;
}

public class ServerInfo
{
    public string id;
    public string name;
    public string areaFlag;
}

// Read from Resources/Config/game_config.json; the Lua side reads and sets it through PlatformUtils.GetServerConfig.
public class GameConfig : UnityEngine.Object
{
    const string DataPath = "Config/game_config";
    const string LastServerKey = "GameConfigLastServerId";

    static GameConfig instance;

    public int channelType;
    public int gameType;
    public bool isNormalAccountLogin;
    public string sAppVersion;
    public string chargeConfigParam;
    public string urlConfigParam;
    public GameConfigData gameConfigData;
    public List<ServerInfo> serverList = new List<ServerInfo>();
    public ServerInfo currentServer;

    public static GameConfig Instance
    {
        get
        {
            if (instance == null)
                instance = Load();
            return instance;
        }
        set { instance = value; }
    }

    static GameConfig Load()
    {
        GameConfig config = JsonHelper.LoadResource<GameConfig>(DataPath);
        if (config.serverList == null)
            config.serverList = new List<ServerInfo>();
        // The last server the player chose (saved by SetCurrentServer), else the first of the list.
        config.currentServer = config.FindServer(PlayerPrefs.GetString(LastServerKey, string.Empty), true);
        return config;
    }

    // The server of that id; orFirst: else the first of the list.
    ServerInfo FindServer(string id, bool orFirst)
    {
        ServerInfo server = serverList.Find(s => s.id == id);
        return server == null && orFirst && serverList.Count > 0 ? serverList[0] : server;
    }

    // Takes the version data (app version and its flags) from the data file again; the server choice stays.
    public static void StartReCheckConfigVersion()
    {
        GameConfig fresh = Load();
        Instance.sAppVersion = fresh.sAppVersion;
        Instance.gameConfigData = fresh.gameConfigData;
        Debug.Log("GameConfig: config version " + Instance.sAppVersion);
    }

    // id: a server of the list; save: remember it as the player's last server.
    public static void SetCurrentServer(string id, bool save)
    {
        ServerInfo server = Instance.FindServer(id, false);
        if (server == null)
        {
            Debug.LogWarning("GameConfig: no server " + id);
            return;
        }
        Instance.currentServer = server;
        if (save)
        {
            PlayerPrefs.SetString(LastServerKey, id);
            PlayerPrefs.Save();
        }
    }

    // json: the server list as a JSON array of {id, name, areaFlag}.
    public static void SetServerList(string json)
    {
        GameConfig config = Instance;
        config.serverList = JsonMapper.ToObject<List<ServerInfo>>(JsonHelper.TrimJson(json));
        string currentId = config.currentServer != null ? config.currentServer.id : string.Empty;
        config.currentServer = config.FindServer(currentId, true);
    }

    public string GetCurrentServerText()
    {
        return currentServer != null ? JsonMapper.ToJson(currentServer) : string.Empty;
    }

    public string GetGameConfigText()
    {
        var data = new Dictionary<string, object>
        {
            { "channelType", channelType },
            { "gameType", gameType },
            { "isNormalAccountLogin", isNormalAccountLogin },
            { "sAppVersion", sAppVersion },
            { "chargeConfigParam", chargeConfigParam },
            { "urlConfigParam", urlConfigParam },
            { "gameConfigData", gameConfigData },
            { "serverList", serverList },
            { "currentServer", currentServer },
        };
        return JsonMapper.ToJson(data);
    }
}
