/// <summary>
/// One of three operation modes: NONE, DTPLAYER or ARPLAYER.
/// </summary>
public enum OperationMode
{
	NONE,
	DTPLAYER,
	ARPLAYER
}
