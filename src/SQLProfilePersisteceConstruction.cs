using System.Globalization;
using UnityEngine;

/// <summary>
/// Escapes text placed inside single-quoted SQL literals.
/// </summary>
internal static class SqlLiteralHelper
{
	/// <summary>
	/// Doubles each single quote so text stays inside one literal, e.g. it's becomes it''s. Null
	/// passes through as null.
	/// </summary>
	public static string Escape(string value)
	{
		return (value == null) ? null : value.Replace("'", "''");
	}
}

/// <summary>
/// Static helper for constructing the INSERT query in the Event
/// table of the profile persistence.
/// </summary>
public static class EventInsertHelper
{
	/// <summary>
	/// Constructs the insert query.
	/// </summary>
	public static string ConstructInsertQuery(int OpType, string MapId, double OpDate, int Param1 = 0) 
	{
		// Numbers go in unquoted; only MapId is quoted. A null MapId concatenates as empty, giving
		// ''.
		string ins_event_query = "INSERT INTO Event(" +
			"OpType, " +
			"MapId, " +
			"OpDate, " +
			"Param1)" +
		 	" VALUES (" +
			OpType + ", " +
			"'" + SqlLiteralHelper.Escape(MapId) + "', " +
			OpDate.ToString(CultureInfo.InvariantCulture) + ", " +
			Param1 + " );";
		// This row must be inserted before any Event* or Quests row, because those take their OpId
		// from the highest OpId in Event.
		return ins_event_query;
	}


}

/// <summary>
/// Static helper for constructing the INSERT query in the
/// EventBuilding table of the profile persistence.
/// </summary>
public static class EventBuildingInsertHelper
{
	/// <summary>
	/// Constructs the insert query.
	/// </summary>
	public static string ConstructInsertQuery(int OpType, string BuildingId, string OldBuildingId, string CategoryId, string SubCategoryId)
	{
		// OpId is read with MAX(OpId) at run time, so a child row links to whichever Event row was
		// inserted last; run this right after its Event insert.
		string ins_event_query = "INSERT INTO EventBuilding( " +
			 	"OpId, " +
			 	"OpType, " +
			 	"BuildingId, " +
			 	"OldBuildingId, " +
			 	"CategoryId, " +
			 	"SubCategoryId )" +
			 	" VALUES ((SELECT MAX(OpId) FROM Event), " + 
			 	OpType + ", " +
			 	"'" + SqlLiteralHelper.Escape(BuildingId) + "', " +
			 	((OldBuildingId == null) ? ("NULL, ") : ("'" + SqlLiteralHelper.Escape(OldBuildingId) + "', ")) +
			 	((CategoryId == null) ? ("NULL, ") : ("'" + SqlLiteralHelper.Escape(CategoryId) + "', ")) +
			 	((SubCategoryId == null) ? ("NULL ") : ("'" + SqlLiteralHelper.Escape(SubCategoryId) + "' ")) +
				");";
		return ins_event_query;
	}
}

/// <summary>
/// Static helper for constructing the INSERT query in the
/// EventMinigame table of the profile persistence.
/// </summary>
public static class EventMinigameInsertHelper
{
	/// <summary>
	/// Constructs the insert query.
	/// </summary>
	public static string ConstructInsertQuery(int score, string minigameId, int type)
	{
		// Column order differs from the arguments: MinigameId, Score, then OpType.
		string ins_event_query = "INSERT INTO EventMinigame( " +
			 	"OpId, " +
			 	"MinigameId, " +
			 	"Score, " +
			 	"OpType )" +
			 	" VALUES ((SELECT MAX(OpId) FROM Event), " + 
			 	"'" + SqlLiteralHelper.Escape(minigameId) + "', " +
			 	score + ", " + 
			 	type + " ); ";
		return ins_event_query;
	}
}

/// <summary>
/// Static helper for constructing the INSERT query in the
/// EventProduct table of the profile persistence.
/// </summary>
public static class EventProductInsertHelper
{
	/// <summary>
	/// Constructs the insert query.
	/// </summary>
	public static string ConstructInsertQuery(int OpType, string ProductId, int Amount)
	{
		string ins_event_query = "INSERT INTO EventProduct( " +
			 	"OpId, " +
			 	"OpType, " +
			 	"ProductId, " +
			 	"Amount )" +
			 	" VALUES ((SELECT MAX(OpId) FROM Event), " + 
			 	OpType + ", " +
			 	"'" + SqlLiteralHelper.Escape(ProductId) + "', " +			 	
			 	Amount + " );";
		return ins_event_query;
	}
}

/// <summary>
/// Static helper for constructing the INSERT query in the
/// EventExploring table of the profile persistence.
/// </summary>
public static class EvenExploringInsertHelper
{
	/// <summary>
	/// Constructs the insert query.
	/// </summary>
	public static string ConstructInsertQuery(int OpType, string BuildingName)
	{
		string ins_event_query = "INSERT INTO EventExploring( " +
			 	"OpId, " +
			 	"OpType, " +
			 	"BuildingName )" +
			 	" VALUES ((SELECT MAX(OpId) FROM Event), " + 
			 	OpType + ", " +
			 	"'" + SqlLiteralHelper.Escape(BuildingName) + "' " +
				");";
		return ins_event_query;
	}
}

/// <summary>
/// Static helper for constructing the INSERT query in the
/// EventCharacter table of the profile persistence.
/// </summary>
public static class EvenHeroInsertHelper
{
	/// <summary>
	/// Constructs the insert query.
	/// </summary>
	public static string ConstructInsertQuery(int OpType, string CharacterId, string Param1 = "")
	{
		string ins_event_query = "INSERT INTO EventCharacter( " +
		 	"OpId, " +
		 	"OpType, " +
		 	"CharacterId, " +
		 	"Param1 )" +
		 	" VALUES ((SELECT MAX(OpId) FROM Event), " + 
		 		OpType + ", " + 
		 		"'" + SqlLiteralHelper.Escape(CharacterId) + "', " + 
				"'" + SqlLiteralHelper.Escape(Param1) + "' );";
		return ins_event_query;
	}
}

public static class QuestsInsertHelper
{
	/// <summary>
	/// Constructs the insert query.
	/// </summary>
	public static string ConstructInsertQuery(string QuestId, int QuestType, int OpType, string MapId, double EventEndTime = 0.0, string Params = null)
	{
		// Like the Event* helpers, this links to the last Event row via MAX(OpId).
		string ins_event_query = "INSERT INTO Quests( " +
			"OpId, " +
			"QuestId, " +
			"QuestType, " +
			"OpType, " +
			"MapId, " +	
			"EventEndTime, " +
			"Params )" +
			" VALUES ((SELECT MAX(OpId) FROM Event), " + 
			"'" + SqlLiteralHelper.Escape(QuestId) + "', " + 
			QuestType + ", " +
			OpType + ", " +
			"'" + SqlLiteralHelper.Escape(MapId) + "', " +
			EventEndTime.ToString(CultureInfo.InvariantCulture) + ", " +
			((Params == null) ? ("NULL ") : ("'" + SqlLiteralHelper.Escape(Params) + "' ")) +
			");" +
			"\n";
		return ins_event_query;
	}
}
