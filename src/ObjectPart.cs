using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
#if UNITY_EDITOR
using UnityEditor;
#endif

public class ObjectPart : ObjBase
{
	public string okMessage = null;
	public Vector2 okDXY = Vector2.zero;
	public string partKey = "PART-KEY";

	ArrayList parts = null;

	void Start()
	{
		if ( okDXY.x < 0 )
		{
			okDXY.x = 100000;
		}
		if ( okDXY.y < 0 )
		{
			okDXY.y = 100000;
		}
		if ( okMessage != null && okMessage.Length > 0 )
		{
			
			ObjectPart[] o = FindObjectsOfType( typeof(ObjectPart) ) as ObjectPart[];
			if ( o != null )
			{
				for ( int i = 0; i < o.Length; i ++ )
				{
					ObjectPart op = o[i];
					if ( op != null && op.partKey == partKey && op.gameObject.GetInstanceID() != gameObject.GetInstanceID() )
					{
						if ( parts == null )
						{
							parts = new ArrayList();
						}
						parts.Add( op.transform );
					}
				}
			}

		}
	}

	void Update()
	{
		Vector3 pos = transform.position;
		Vector2 okd = Vector2.zero;
		if ( okMessage != null && okMessage.Length > 0 )
		{
			if ( parts != null )
			{
				for ( int i = 0; i < parts.Count; i ++ )
				{
					if ( ( Transform )parts[i] != null )
					{
						Transform trans = ( Transform )parts[i];
						Vector3 posO = trans.position;
						okd.x = Mathf.Max( okd.x, Mathf.Abs(pos.x - posO.x) );
						okd.y = Mathf.Max( okd.y, Mathf.Abs(pos.y - posO.y) );
					}
				}
			}
			if ( okd.x <= okDXY.x && okd.y <= okDXY.y )
			{
				SendMessage( okMessage );
				okMessage = null;
			}
		}
	}

}
