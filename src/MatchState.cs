/// <summary>
/// Bit flags; HasSymbolAndMatch equals 3, the union of both flags.
/// </summary>
internal enum MatchState{
	HasSymbol		= 1,
	HasMatch		= 2,
	HasSymbolAndMatch = HasSymbol | HasMatch,
}
