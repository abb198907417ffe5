/// <summary>
/// Holds a pair of integer indices, printed as {i=…, j=…}.
/// </summary>
public class Index {
	public int i;
	public int j;
	
	
	public Index(){
	}
	
	public override string ToString(){
		return "{i=" + i + ", j="  + j + "}";
	}
}
