// Named zones, as the zone classes compare them with their mZoneID
public static class Zone
{
	public static class ID
	{
		public const BoardZone.ZoneID FIRST = BoardZone.ZoneID.PrimaryZone;
	}
}
