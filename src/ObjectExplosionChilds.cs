/*
 * Explodes this object into its own child objects. An explode call made after the delay has passed
 * shows a crash sprite. It then detaches every child under getParent(), gives each child an
 * ObjectFallSimple with an outward velocity and a lifetime, and starts the fall. Each piece
 * reports its end through onKillPiece, and once the number of reports reaches the number of
 * pieces, toKill is raised. In onExplodeComplete, when pieces are not killed, every piece is sent
 * back to its base position and toKill is lowered.
 */
using UnityEngine;
using System.Collections.Generic;

/** Объект. Взрывается на куски объектов на графической сцене
 * В ыкачестве кусков используются дочерние объекты
 */
public class ObjectExplosionChilds : ObjectExplosion
{
	/// <summary>
	/// Filled on the first generatePieces and then kept, so later explosions reuse the same
	/// children even after they were moved under getParent().
	/// </summary>
	private List<GameObject> pieces;
	private int pieceKilledCount = 0;

	public ObjectExplosionChilds() {}
	#region коррекция объекта
	
	private void clearObject(GameObject obj) 
	{
		TouchObject[] components = obj.GetComponents<TouchObject>();
		if (components != null) 
		{
			for (int i = 0; i < components.Length; i++) {
				if (components[i].GetInstanceID() != this.GetInstanceID()) {
					Destroy(components[i]);
				}
			}
		}
	}
	#endregion
	
	#region разброс
	protected override void generatePieces(Vector3 srcPos) {
		if (pieces==null) {
			pieces = GetChildsList();
		}
		
		for (int i = 0; i < pieces.Count; i++) 
		{
			//настройка объекта
			GameObject pieceObj = pieces[i];
			
			ObjectFallSimple pieceComponent = pieceObj.GetComponent<ObjectFallSimple>();
			if (pieceComponent==null) {
				pieceComponent = pieceObj.AddComponent<ObjectFallSimple>();
			}
			
			if (spin == SpinType.ROTATE) 
			{
			pieceComponent.addTorque(getTorqueSpeed());
		}
		pieceObj.transform.parent = getParent();
		
		// The direction runs from this object's centre to the piece. A piece lying exactly on the
		// centre normalizes to zero, so it gets a random direction in the XY plane instead.
		Vector3 impulse = (pieceObj.transform.position - transform.position).normalized;
		if (impulse.magnitude==0) {
			impulse = new Vector3(Random.Range(-1f,1f), Random.Range(-1f,1f)).normalized;
		}
		// The speed is random between half and all of pieceSpeed, e.g. pieceSpeed 10 gives 5 to
		// 10.
		pieceComponent.addVelocity(impulse*Random.Range(pieceSpeed/2 , pieceSpeed));
		pieceComponent.spin=spin;
		// The lifetime varies by up to ten percent either way, e.g. pieceLifeTime 2 gives 1.8 to
		// 2.2.
		pieceComponent.lifeTime=pieceLifeTime*(1f+Random.Range(-0.1f, 0.1f));
		pieceComponent.accelerationRate=1000;
		pieceComponent.killOnFinish=killOnExplode;
		pieceComponent.onKillAction = onKillPiece;
			
		pieceComponent.StartFall();
		
		Debug.Log(pieceComponent.name + " started");
	}
			
	}

	protected override void explode(Vector3 pos) 
	{
		// Reset only when a new explosion starts, so a tap inside the delay keeps the count of
		// finished pieces.
		if (Time.time-tapTime >= delay) {
			pieceKilledCount = 0;
			tapTime = Time.time;
			createCrashSprite(transform.position);
			generatePieces(pos);
			if (explodeOnTap && GetComponent<Collider>()!=null) {
				GetComponent<Collider>().enabled = false;
			}
		}
	}
	#endregion
	private void onKillPiece(int id) 
	{
		pieceKilledCount++;
		// The id is not checked, so every report counts, including repeated ones from the same
		// piece.
		if (pieceKilledCount >= pieces.Count) 
		{
			toKill = true;
		}
	}
	
	protected override void onExplodeComplete() {
		base.onExplodeComplete();
		if (!killOnExplode) {
			if (pieces!=null) {
				foreach(GameObject piece in pieces) {
					ObjectFallSimple fall = piece.GetComponent<ObjectFallSimple>();
					fall.GoToBasePosition();
				}
				
			}
			toKill = false;
		}
	}
}
