/// <summary>
/// The kind of a vehicle seat; seat data carries it as an int (OperableData: 0 is a passenger
/// seat).
/// </summary>
public enum SeatType
{
	Passenger,
	Driver,
	Gunner
}
