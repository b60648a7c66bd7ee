/// <summary>
/// Analytics data points. The value goes out as the data point id and the name as its label (and
/// as the text of the master server's anti-hack report), so names are spelled as the server knows
/// them.
/// </summary>
public enum DataPointType
{
	Launched_App,
	ClientData,
	ClientData2,
	ProfileData,
	JoinLowLevels,
	VoteKick_Yes,
	VoteKick_No,
	Auto_Banning,
	antiHackValue1,
	antiHackValue2,
	antiHackValue3,
	antiHackValue4,
	antiHackValue5,
	antiHackValue6,
	KnifeRadius,
	ControlPointHack
}
