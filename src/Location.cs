// A grid cell the AI picks as its next step.
public class Location {
	public int x;
	public int y;
}
