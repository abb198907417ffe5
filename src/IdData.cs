/// <summary>
/// A touched object's instance id with the time of the press, for telling a tap from a hold.
/// </summary>
public class IdData
{
	public int id;
	public float time;

	public IdData(){ }
}
