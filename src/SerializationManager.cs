using System;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using ICSharpCode.SharpZipLib.Zip;

/// <summary>
/// Links a request id to the provider that owns it. DataProvider.Init sets dataProvider.
/// </summary>
public class DataRequestTemplate
{
    public DataRequestIdEnum id;
    public DataProvider dataProvider;
}

public class DataRequest
{
    protected DataTable dataTable;
    public DataRequestTemplate template;
    public OnRetrieveDataDelegate onRetrieveDelegate;
    public Dictionary<string, string> values;

    /// <summary>
    /// The fields are set before RunDataRequest, which may read them at once.
    /// </summary>
    public void StartRequest (DataRequestTemplate _template, Dictionary<string, string> _values, OnRetrieveDataDelegate _onRetrieveDelegate)
    {
        template = _template;
        values = _values;
        onRetrieveDelegate = _onRetrieveDelegate;
        SerializationManager.Instance.RunDataRequest(this);
    }

    public virtual void OnStart ()
    {
    }

    public virtual bool FinalizeRequest ()
    {
        return true;
    }

    public virtual void DispatchResults ()
    {
        // The callback may be null. dataTable stays null unless a subclass fills it.
        if ( onRetrieveDelegate != null )
        {
            onRetrieveDelegate(dataTable);
        }
    }
}

public abstract class DataProvider
{
    /// <summary>
    /// One slot per enum value, indexed by (int)id. Slots stay null until a subclass fills them.
    /// </summary>
    protected DataRequestTemplate[] m_requestArr = new DataRequestTemplate[Enum.GetValues(typeof(DataRequestIdEnum)).Length];

    /// <summary>
    /// Subclasses fill m_requestArr first and then call this, so each template points back to its
    /// provider. Null slots are skipped.
    /// </summary>
    public virtual void Init ()
    {
        int iSize = Enum.GetValues(typeof(DataRequestIdEnum)).Length;
        for( int i =  0; i < iSize; i++ )
        {
            if ( m_requestArr[i] != null )
            {
                m_requestArr[i].dataProvider = this;
            }
        }
    }

    public abstract void RequestData (DataRequestIdEnum requestId, Dictionary<string, string> values, OnRetrieveDataDelegate onRetrieveDelegate);
}

/// <summary>
/// Keeps the park in the profile database: the buildings of each map, the stored products, the
/// heroes and the missions, beside the Event and Quests tables that Statistics, QuestManager and
/// UnlockedManager write. A new database is a copy of the original one shipped in the streaming
/// assets, else the empty schema; SerializationManager and Statistics name the same file.
/// </summary>
public class SerializationManager
{
    public const string databaseFileName = "profile.db";

    /// <summary>
    /// Kept in PRAGMA user_version; a database of another version is started over.
    /// </summary>
    const int DatabaseVersion = 1;

    static readonly string Schema =
        "CREATE TABLE IF NOT EXISTS Event (OpId INTEGER PRIMARY KEY, OpType INTEGER, MapId TEXT, OpDate REAL, Param1 INTEGER);" +
        "CREATE TABLE IF NOT EXISTS EventBuilding (OpId INTEGER, OpType INTEGER, BuildingId TEXT, OldBuildingId TEXT, CategoryId TEXT, SubCategoryId TEXT);" +
        "CREATE TABLE IF NOT EXISTS EventProduct (OpId INTEGER, OpType INTEGER, ProductId TEXT, Amount INTEGER);" +
        "CREATE TABLE IF NOT EXISTS EventMinigame (OpId INTEGER, MinigameId TEXT, Score INTEGER, OpType INTEGER);" +
        "CREATE TABLE IF NOT EXISTS EventExploring (OpId INTEGER, OpType INTEGER, BuildingName TEXT);" +
        "CREATE TABLE IF NOT EXISTS EventCharacter (OpId INTEGER, OpType INTEGER, CharacterId TEXT, Param1 TEXT);" +
        "CREATE TABLE IF NOT EXISTS Quests (OpId INTEGER, QuestId TEXT, QuestType INTEGER, OpType INTEGER, MapId TEXT, EventEndTime REAL, Params TEXT);" +
        "CREATE TABLE IF NOT EXISTS UnlockedObjects (Type INTEGER, Id TEXT);" +
        "CREATE TABLE IF NOT EXISTS Buildings (MapId TEXT, Id INTEGER, DatabaseId INTEGER, Name TEXT, AssetId TEXT, CategId TEXT, PosX REAL, PosY REAL, Rotation INTEGER, CompData TEXT, StateId TEXT, PRIMARY KEY (MapId, Id));" +
        "CREATE TABLE IF NOT EXISTS Storage (ProductId TEXT PRIMARY KEY, Amount INTEGER, MaxAmount INTEGER, DatabaseId INTEGER);" +
        "CREATE TABLE IF NOT EXISTS Heroes (HeroId TEXT PRIMARY KEY, DatabaseId INTEGER, Data TEXT);" +
        "CREATE TABLE IF NOT EXISTS Missions (MissionId INTEGER PRIMARY KEY, AssetId TEXT, StartTime REAL, EndTime REAL, GenTime REAL, Details TEXT, Status INTEGER);" +
        "PRAGMA user_version = " + DatabaseVersion + ";";

    static SerializationManager ms_instance;
    public static SerializationManager Instance
    {
        get
        {
            if (ms_instance == null)
            {
                ms_instance = new SerializationManager();
            }
            return ms_instance;
        }
    }

    /// <summary>
    /// When set, the next OpenDatabase starts the save over from the original database.
    /// ValidateDatabaseVersion sets it for a database of another version.
    /// </summary>
    public bool UseOriginalDB;

    static string DatabasePath
    {
        get { return System.IO.Path.Combine(Application.persistentDataPath, databaseFileName); }
    }

    /// <summary>
    /// A new player has no database yet, or one without any event.
    /// </summary>
    public static bool IsNewPlayer()
    {
        if (!System.IO.File.Exists(DatabasePath))
        {
            return true;
        }
        try
        {
            DataTable table = new SqliteDatabase(databaseFileName).ExecuteQuery("SELECT COUNT(*) Value FROM Event;");
            return ToInt(table.Rows[0]["Value"]) == 0;
        }
        catch (SqliteException)
        {
            return true;
        }
    }

    /// <summary>
    /// Deletes the database; the next OpenDatabase makes it anew.
    /// </summary>
    public static void ResetData()
    {
        SqliteDatabase.Flush(true);
        System.IO.File.Delete(DatabasePath);
    }

    /// <summary>
    /// The original database shipped with the game: the starter park a new save begins with.
    /// </summary>
    static string OriginalDatabasePath
    {
        get { return System.IO.Path.Combine(Application.streamingAssetsPath, databaseFileName); }
    }

    /// <summary>
    /// A handle on the database. With bOriginal, or UseOriginalDB set, the save is started over
    /// first. A new file (missing or empty) is a copy of the original database, or has only the
    /// empty schema when the game ships none.
    /// </summary>
    public SqliteDatabase OpenDatabase(bool bOriginal)
    {
        if (bOriginal || UseOriginalDB)
        {
            UseOriginalDB = false;
            ResetData();
        }
        System.IO.FileInfo file = new System.IO.FileInfo(DatabasePath);
        bool bNew = !file.Exists || file.Length == 0;
        if (bNew && System.IO.File.Exists(OriginalDatabasePath))
        {
            System.IO.File.Copy(OriginalDatabasePath, DatabasePath, true);
            bNew = false;
        }
        SqliteDatabase db = new SqliteDatabase(databaseFileName);
        if (bNew)
        {
            db.ExecuteScript(Schema);
        }
        return db;
    }

    public void ValidateDatabaseVersion()
    {
        SqliteDatabase db = OpenDatabase(false);
        int version = ToInt(db.ExecuteQuery("PRAGMA user_version;").Rows[0]["user_version"]);
        if (version != DatabaseVersion)
        {
            Debug.LogWarning("[DB] version " + version + " instead of " + DatabaseVersion + ": the save starts over");
            UseOriginalDB = true;
            OpenDatabase(false);
        }
    }

    /// <summary>
    /// Runs the request at once: its template reads or writes, then its callback gets the table.
    /// </summary>
    public void RunDataRequest(DataRequest request)
    {
        request.OnStart();
        if (request.FinalizeRequest())
        {
            request.DispatchResults();
        }
    }

    public void SerializeData(SerializationData data)
    {
        data.OnSerializeData();
    }

    public List<BuildingInfo> LoadBuildings(string mapId)
    {
        List<BuildingInfo> list = new List<BuildingInfo>();
        foreach (DataRow row in Query("SELECT * FROM Buildings WHERE MapId = @p0 ORDER BY Id;", mapId).Rows)
        {
            BuildingInfo info = new BuildingInfo();
            info.id = ToInt(row["Id"]);
            info.databaseId = ToInt(row["DatabaseId"]);
            info.name = row["Name"] as string;
            info.assetId = row["AssetId"] as string;
            info.categId = row["CategId"] as string;
            info.posX = (float)ToDouble(row["PosX"]);
            info.posY = (float)ToDouble(row["PosY"]);
            info.rotation = ToInt(row["Rotation"]);
            info.compData = row["CompData"] as string;
            info.stateId = row["StateId"] as string;
            list.Add(info);
        }
        return list;
    }

    /// <summary>
    /// Writes the building's row (its id within the map is the key); buildings whose asset is not
    /// serialized are not kept.
    /// </summary>
    public void UpdateBuilding(string mapId, BuildingInstance building)
    {
        if (!building.buildingAsset.serializeObject)
        {
            return;
        }
        Vector3 position = building.transform.localPosition;
        Execute("INSERT OR REPLACE INTO Buildings (MapId, Id, DatabaseId, Name, AssetId, CategId, PosX, PosY, Rotation, CompData, StateId) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10);",
            mapId, building.id, building.databaseId, building.name, building.buildingAsset.id, building.buildingAsset.categoryId,
            position.x, position.z, building.model == null ? 0 : building.model.GetRotation(), building.SaveToString(), building.GetCurrentStateId());
    }

    public void RemoveBuilding(string mapId, BuildingInstance building)
    {
        Execute("DELETE FROM Buildings WHERE MapId = @p0 AND Id = @p1;", mapId, building.id);
    }

    public void UpdateProduct(string productId, int amount, int maxAmount, int databaseId)
    {
        Execute("INSERT OR REPLACE INTO Storage (ProductId, Amount, MaxAmount, DatabaseId) VALUES (@p0, @p1, @p2, @p3);", productId, amount, maxAmount, databaseId);
    }

    public List<SerializationData_Storage> LoadProducts()
    {
        List<SerializationData_Storage> list = new List<SerializationData_Storage>();
        foreach (DataRow row in Query("SELECT * FROM Storage;").Rows)
        {
            SerializationData_Storage data = new SerializationData_Storage(row["ProductId"] as string, ToInt(row["Amount"]));
            data.maxAmount = ToInt(row["MaxAmount"]);
            data.databaseId = ToInt(row["DatabaseId"]);
            list.Add(data);
        }
        return list;
    }

    public void SaveHeroes(List<HeroActor> heroList)
    {
        foreach (HeroActor hero in heroList)
        {
            HeroActor.HeroData data = hero.GetData();
            Execute("INSERT OR REPLACE INTO Heroes (HeroId, DatabaseId, Data) VALUES (@p0, @p1, @p2);", data.id, data.databaseId, data.data);
        }
    }

    public List<HeroActor.HeroData> LoadHeroes()
    {
        List<HeroActor.HeroData> list = new List<HeroActor.HeroData>();
        foreach (DataRow row in Query("SELECT * FROM Heroes;").Rows)
        {
            list.Add(new HeroActor.HeroData { id = row["HeroId"] as string, databaseId = ToInt(row["DatabaseId"]), data = row["Data"] as string });
        }
        return list;
    }

    /// <summary>
    /// A mission is saved as available only when it is generated, so GenTime is renewed then and
    /// kept for its later states.
    /// </summary>
    public void SaveMission(Mission mission)
    {
        Execute("INSERT OR IGNORE INTO Missions (MissionId, GenTime) VALUES (@p0, @p1);" +
            "UPDATE Missions SET AssetId = @p2, StartTime = @p3, EndTime = @p4, Details = @p5, Status = @p6, GenTime = CASE WHEN @p6 = @p7 THEN @p1 ELSE GenTime END WHERE MissionId = @p0;",
            mission.id, TimeManager.UtcTime, mission.asset.id, mission.startTime, mission.startTime + mission.duration,
            mission.SaveDetailsToString(), (int)mission.status, (int)MissionStatusEnum.available);
    }

    /// <summary>
    /// The missions still in play: not finished, and when available, generated since the last
    /// regeneration. MissionManager's id counter is moved past every saved id, so a new mission
    /// never takes the row of an old one.
    /// </summary>
    public List<MissionInfo> GetMissions()
    {
        List<MissionInfo> list = new List<MissionInfo>();
        DataTable table = Query("SELECT * FROM Missions WHERE Status <> @p0 AND (Status <> @p1 OR GenTime >= @p2) ORDER BY MissionId;",
            (int)MissionStatusEnum.finished, (int)MissionStatusEnum.available, Statistics.GetLastMissionRegenTime());
        foreach (DataRow row in table.Rows)
        {
            MissionInfo info = new MissionInfo();
            info.missionId = ToInt(row["MissionId"]);
            info.assetId = row["AssetId"] as string;
            info.startTime = ToDouble(row["StartTime"]);
            info.endTime = ToDouble(row["EndTime"]);
            info.genTime = ToDouble(row["GenTime"]);
            info.details = row["Details"] as string;
            info.status = (MissionStatusEnum)ToInt(row["Status"]);
            list.Add(info);
        }
        if (MissionManager.Instance != null)
        {
            int nextId = ToInt(Query("SELECT MAX(MissionId) + 1 Value FROM Missions;").Rows[0]["Value"]);
            MissionManager.Instance.currentId = Mathf.Max(MissionManager.Instance.currentId, nextId);
        }
        return list;
    }

    /// <summary>
    /// Runs a query with its values as @p0, @p1...; an SQL error is logged and gives no rows.
    /// </summary>
    public DataTable Query(string sql, params object[] args)
    {
        try
        {
            return OpenDatabase(false).ExecuteQuery(sql, args);
        }
        catch (SqliteException e)
        {
            Debug.LogError("[DB Exception]: " + e + "\n" + sql);
            return new DataTable();
        }
    }

    /// <summary>
    /// Runs statements with their values as @p0, @p1...; an SQL error is logged.
    /// </summary>
    public void Execute(string sql, params object[] args)
    {
        try
        {
            OpenDatabase(false).ExecuteNonQuery(sql, args);
        }
        catch (SqliteException e)
        {
            Debug.LogError("[DB Exception]: " + e + "\n" + sql);
        }
    }

    public static int ToInt(object value)
    {
        return value == null ? 0 : Convert.ToInt32(value);
    }

    public static double ToDouble(object value)
    {
        return value == null ? 0.0 : Convert.ToDouble(value);
    }
}
