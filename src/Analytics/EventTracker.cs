namespace Analytics {

/// <summary>
/// Status after recording event
/// </summary>
public enum EventRecordStatus {
	Failed = 0,
	Recorded = 1,
	UniqueCountExceeded = 2,
	ParamsCountExceeded = 3,
	LogCountExceeded = 4,
	LoggingDelayed = 5,
}

/// <summary>
/// Specifies the level of logging
/// </summary>
public enum LogLevel {
	None = 0,
	CriticalOnly = 1,
    Debug = 2,
	All = 3,
};

/// <summary>
/// Specifies user's gender
/// </summary>
public enum UserGender {
	None = 0,
	Male = 1,
	Female = 2
};

}
