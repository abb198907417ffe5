/*
 * Amount in three currencies that can be summed and compared.
 */
using UnityEngine;

[System.Serializable]
public class Money  {

	public int ingame=0;
	public int real=0;
	public int special=0;
	
	public Money(){
	}

	/// <summary>
	/// Returns a new sum and leaves both operands unchanged.
	/// </summary>
	public Money Add(Money money)
	{

		return new Money() { 
			ingame=ingame+money.ingame,
			real=real+money.real,
			special=special+money.special
		};
	}

    public bool More(Money money)
    {
        // The weights make real count before special, and special before ingame. For example,
        // special 2 gives 2,000,000, which is above special 1 with ingame 999 at 1,000,999.
        float sum = real * 100000000000f + special * 1000000f + ingame;
        float summoney = money.real * 100000000000f + money.special * 1000000f + money.ingame;
        if (sum > summoney    )
            return true;
        return false;
    }

	public override string ToString()
	{
		return "Money[ ingame="+ingame
			+" real="+real
			+" special="+special
			+"]";
	}
}
