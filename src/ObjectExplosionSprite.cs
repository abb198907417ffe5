/*
 * Explodes into newly created sprite pieces. Each explode after the delay builds pieceNumber
 * objects, each with a mesh, this object's shared material and a SpriteTextureMap2D picture named
 * pieceName plus a number. The pieces are placed around the given position or along the sprite's
 * own offset. Each gets an ObjectFallSimple with velocity, spin and lifetime and is parented under
 * getParent(). With killOnExplode, this object raises toKill and hides its renderer and collider.
 */
using UnityEngine;

/** Объект. Взрывается на графические объекты на графической сцене
 * В ыкачестве кусков создаются графические объекты со спрайтом этого объекта
 */
public class ObjectExplosionSprite : ObjectExplosion
{
	public string pieceName;
	/** начинать разброс от центра*/
	public bool startFromCenter;
	/// <summary>
	/// Range of picture numbers; pieceNTo is included.
	/// </summary>
	public int pieceNFrom = 1;
	public int pieceNTo = 2;
	/** кол-во кусков*/
	public int pieceNumber = 20;
	/** Масштаб кусков */
	public float pieceScale = 1f;
	/** Перемешивать куски разных вершин <br>
		если false, то i-ый кусок - i-ая вершина
	*/
	public bool piecesMixed = true;
	/** Смещение эпицентра*/
	public Vector3 epicenter = Vector3.zero;
	

	public ObjectExplosionSprite () {}
	#region работа с кусками
	
	private GameObject getPiece(int id) 
	{
		GameObject piece = new GameObject();
		
		piece.name = name + " piece";
		piece.AddComponent<MeshFilter>();
		piece.AddComponent<MeshRenderer>();
		
		piece.GetComponent<Renderer>().sharedMaterial = GetComponent<Renderer>().sharedMaterial;
		
		piece.AddComponent<SpriteTextureMap2D>();
		
		// An id below 0 or above pieceNTo picks a random number. The int Random.Range excludes its
		// upper bound, so pieceNFrom 1 and pieceNTo 2 gives 1 or 2.
		int texNumber = id;
		if (texNumber < 0 || texNumber>pieceNTo) {
			texNumber = (int)Mathf.Round(Random.Range(pieceNFrom , pieceNTo + 1));
		}

		string numstr = string.Empty;
		// The number is appended only when both bounds are non-negative; otherwise the picture is
		// just pieceName plus ".png".
		if (pieceNFrom >= 0 && pieceNTo >=0) 
		{
			numstr = texNumber.ToString();
		}
		string pieceName_ = pieceName + numstr + ".png";
		
		SpriteTextureMap2D spr = piece.GetComponent<SpriteTextureMap2D>();
		spr.setPictureName(pieceName_);
		TextureMapItem objTex = spr.getTexMap().getItem(pieceName_);
		// The zero offset is the sprite offset as a fraction of the sprite size, e.g. offset
		// (10,5) with size (40,20) gives (0.25,0.25).
		spr.setZeroOffset(new Vector2(
				objTex.spriteOffset.x / objTex.spriteSize.x,
				objTex.spriteOffset.y / objTex.spriteSize.y));
		
		
		if (collidablePieces) {
			piece.AddComponent<Rigidbody>();
			piece.AddComponent<SphereCollider>();
		}
		
		return piece;		
	}
	#endregion
	#region разброс
	
	protected override void generatePieces(Vector3 srcPos) 
	{
		
		for(int i = 0; i < pieceNumber; i++) {
			
			Vector3 pieceDirection = Vector3.zero;
			Vector3 piecePosition = srcPos;
			Quaternion pieceRotate = transform.rotation;
			
			float pSscale = pieceScale;
			
			//номер вершины (для точек)
			int n = -1;
			
			// In centre or unmixed mode, piece i asks for picture i+pieceNFrom. Numbers above
			// pieceNTo fall back to a random picture in getPiece.
			if (startFromCenter || !piecesMixed)
			{
				n = i + pieceNFrom;
			}
			GameObject piece = getPiece(n);
			
			piece.name += i.ToString();
			
			ObjectFallSimple pieceComponent = piece.AddComponent<ObjectFallSimple>();
			
			//направления по вершинам
			if (startFromCenter)
			{ 
				//направление по вершине
				Vector3 sprVec = getSprVector(piece);
				// The direction comes from the sprite offset and is scaled to length 10. A zero
				// offset normalizes to zero and gives the piece no velocity.
				Vector2 dir = (Vector2)(sprVec).normalized;
				pieceDirection = new Vector3(dir.x * 10 , dir.y * 10 , 0);
			} 
			//разлетаются в случайном направлении
			else 
			{
				//случайное направление для кусочка
				pieceDirection = new Vector3(
					Random.Range(-100 , 100), 
					Random.Range(-100 , 100), 
					0);
				// The int Random.Range calls give directions from -100 to 99 per axis and a push
				// of 5 to 39 units along that direction.
				piecePosition += pieceDirection.normalized*Random.Range(5, 40);
				pieceRotate = Random.rotation;
				// Only the z and w components of the random rotation are kept.
				pieceRotate.x=pieceRotate.y=0;
				
				pSscale = Random.Range(pieceScale/2, pieceScale);
				
				
			}
			
			// epicenter is added in world space to every piece.
			piece.transform.position = piecePosition + epicenter;
			
			if (spin == SpinType.ROTATE) 
			{
				if (!startFromCenter) 
				{
				
					// The random rotation is applied only when spinning and not in centre mode.
					piece.transform.rotation = pieceRotate;
				}
				pieceComponent.addTorque(getTorqueSpeed());
			}
			
			piece.transform.parent = getParent();
			
			// The scale is relative to this object's localScale; in mixed mode it is random
			// between half and all of pieceScale.
			piece.transform.localScale = gameObject.transform.localScale*pSscale;

			pieceComponent.addVelocity(pieceDirection.normalized*Random.Range(pieceSpeed/2 , pieceSpeed));
			pieceComponent.spin=spin;
			pieceComponent.lifeTime=pieceLifeTime*(1f+Random.Range(-0.1f, 0.1f));
			pieceComponent.accelerationRate=1000;
			
		}
	}
	
	/** Берёт из спрайта оффсет позиции для вершины */
	private Vector3 getSprVector(GameObject obj) 
	{
		Vector3 sprOffs = Vector3.zero;
		
		SpriteTextureMap2D spr = obj.GetComponent<SpriteTextureMap2D>();
		if (spr != null) 
		{
			sprOffs = spr.getOffset();
		}
		return sprOffs;
	}
	#endregion
	
	protected override void explode(Vector3 pos) 
	{
		if (Time.time-tapTime >= delay) {
			tapTime = Time.time;
			createCrashSprite(transform.position);
			generatePieces(pos);
			// Only with killOnExplode does this object hide itself and ask to be removed;
			// otherwise it stays visible.
			if (killOnExplode) 
			{
				toKill=true;
				if (GetComponent<Renderer>()!=null) {
					GetComponent<Renderer>().enabled = false;
				}
				
				if (GetComponent<Collider>()!=null) {
					GetComponent<Collider>().enabled = false;
				}
				
			}
		}
	}
}
